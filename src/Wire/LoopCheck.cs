/*
 * Holds an undirected graph as a list of start/end string pairs and answers two questions.
 * connectCheck reports whether all edges form one connected group. getBreakDist finds which edges
 * must be taken out so that the rest can be peeled away entirely. Peeling repeatedly removes a
 * node touching at most one edge, together with that edge, which strips branches and leaves edges
 * such as cycles untouched. Edges are added with addDist first, and getBreakDist empties nodeDist
 * as it works.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    /// <summary>
    /// 最高合法回路检查
    /// </summary>
    public class LoopCheck
    {
        /// <summary>
        /// Node names rebuilt from the edges by generatePositions. Peeling removes names from here
        /// as it goes.
        /// </summary>
        private List<String> positions { get; set; }//存储所有的交点位置

        /// <summary>
        /// Each entry is a two-item list [start, end].
        /// </summary>
        private List<List<String>> nodeDist { get; set; }//存储节点距离

        public LoopCheck()
        {
            this.positions = new List<string>();
            this.nodeDist = new List<List<string>>();
        }

        /// <summary>添加一个节点</summary>
        public void addDist(string start, string end)
        {
            List<string> ss_list = new List<string>();//起，始
            ss_list.Add(start);
            ss_list.Add(end);
            this.nodeDist.Add(ss_list);
        }

        /// <summary>
        /// 进行连通性测试
        /// </summary>
        /// <returns></returns>
        public bool connectCheck()
        {
            List<List<String>> nd_list = new List<List<string>>();
            if (nodeDist.Count==0)
            {
                return true;
            }
            foreach (List<String> p in this.nodeDist){
                List<String> t_list = new List<string>();
                t_list.Add(p[0]);
                t_list.Add(p[1]);
                nd_list.Add(t_list);
            }
            nd_list = Fenbevia.StringList.RollMerge(nd_list);//对列表进行循环纳入合并，剩下独立子集
            if (nd_list.Count <= 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 重置position
        /// </summary>
        void generatePositions()
        {
            List<string> tempPos = new List<string>();
            nodeDist.ForEach(delegate(List<string> p)//每一步生成的新的交叉点集
            {
                tempPos.Add(p[0]);
                tempPos.Add(p[1]);
            });
            tempPos.Distinct();
            this.positions = tempPos;
        }

        /// <summary>
        /// 去除指定节点(只在有效的节点)下使用
        /// </summary>
        bool remove_fur(string position)
        {
            // Counts the edges touching the node. With one or none, those edges and the node's
            // name are removed. For example, with edges A-B and B-C, node A is peeled along with
            // A-B, while B, with two edges, stays.
            List<List<string>> sli=nodeDist.FindAll(p => p[0]==position||p[1]==position);
            if (sli.Count<=1){
                nodeDist.RemoveAll(p => p[0]==position||p[1]==position);
                positions.RemoveAll(p => p==position);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 找到并去除一个节点下的所有连线(有效节点)
        /// </summary>
        bool remove_one_fur()
        {
            if (positions.Count>0&&nodeDist.Count>0)
            {
                // The method returns right after a successful removal, so this loop never
                // continues over positions once it has changed.
                foreach (string s in positions){
                    if (remove_fur(s))
                    {
                        return true;
                    }
                }
                return false;

            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 循环执行remove_one_fur直到不能执行，返回是否成功(有效节点
        /// </summary>
        bool remove_all_loop()
        {
            int i = 0;
            // The 10000-round cap bounds the loop. The result is true only when every edge has
            // been peeled away.
            while (positions.Count>0&&nodeDist.Count>0&&remove_one_fur()==true)
            {
                i++;
                if (i>10000)
                {
                    break;
                }
            }
            if (nodeDist.Count>0)
            {
                return false;
            }
            else
            {
                return true;
            }
            
        }
        /// <summary>
        /// 获取交叉断点(有效节点)
        /// </summary>
        public List<List<String>> getBreakDist()
        {

            //更新节点约束
            generatePositions();

            List<List<String>>tmp_li=new List<List<string>>();
            while (!remove_all_loop())
            {
                if (this.nodeDist.Count>0){
                    tmp_li.Add(nodeDist[0]);
                    nodeDist.RemoveRange(0, 1);
                }
                else{
                    return tmp_li;
                }
            }
            return tmp_li;
        }
    }
}
