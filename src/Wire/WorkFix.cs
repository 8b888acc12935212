/*
 * Lays out one workstation's drawing by collecting its connector positions, ordering them, and
 * drawing one connector per position down a column. Draw resets the insertion point to startPoint,
 * builds _all_posit through _get_connector, calls DrawTable, and then calls DrawConnector for each
 * position, each call moving _current_insert_point below the connector just drawn. An exception
 * from any connector is shown in a message box and stops the remaining positions, but pack still
 * runs. pack then places the entity groups in workfixlist with EntityPack, starting at firstpoint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using Fenbevia;

namespace Wire
{
    public class WorkFix
    {
        
        //***工位编码
        public string workCode { get; set; }
        //***该工位下继电器的原始数据
        public StringTable sourceContent { get; set; }
        //***该工位下继电器与瓷珠的对应关系
        public StringPair tilesContent { get; set; }
        //***该工位下线材数据得到的线束架构
        public StringTable workwireContent;
        //***颜色字典
        public StringTable colorDict { get; set; }
        //***拉簧表
        public StringTable ljqtable { get; set; }
        //***陶瓷拉簧表
        public StringTable tsljqtable { get; set; }

        //***工位所有的连接器的位置索引
        protected List<String> _all_posit;
        //***插入点
        public Point3d startPoint { get; set; }
        protected Point3d _current_insert_point;
        protected Point3d newstartPoint;
        //***CAD总页数
        public int totalPage { get; set; }
        /// <summary>
        /// Origin for pack: only the five-argument constructor sets it, so after the parameterless
        /// one it stays at (0,0,0).
        /// </summary>
        public Point3d firstpoint;
        public int currentPage { get; set; }
        //***图框对象
        public List<ObjectId> allDwg { get; set; }
        //***从左到右绘制预装图
        public bool mirror { get; set; }
        //***正负颜色设置变量
        public string curys { get; set; }
        //***正负颜色设置变量
        public string curyztx { get; set; }

        /// <summary>
        /// pack hands this same list, not a copy, to EntityPack.Pack, so whatever Pack does to the
        /// list changes this field.
        /// </summary>
        public List<List<ObjectId>> workfixlist = new List<List<ObjectId>>();

        /// <summary>
        /// 线索架构初始化函数
        /// </summary>
        public WorkFix()
        {
            workCode = "";
            sourceContent = new StringTable();
            tilesContent = new StringPair();
            workwireContent = new StringTable();
            startPoint = new Point3d(0D, 0D, 0D);
            allDwg = new List<ObjectId>();
            mirror = true;
            totalPage = 0;
            currentPage = 0;
        }

        /// <summary>
        /// 节点和线索架构初始化函数
        /// </summary>
        /// <param name="WorkCode">作业代码</param>
        /// <param name="SourceContent">需要绘制的数据信息</param>
        /// <param name="TilesContent">该线索架构对应的瓷珠对象</param>
        public WorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
        {
            // workwireContent and colorDict stay null here, so DrawConnector skips colour unless
            // colorDict is set later.
            workCode = WorkCode;
            sourceContent = SourceContent;
            tilesContent = TilesContent;
            startPoint = StartPoint;
            firstpoint = StartPoint;
            allDwg = AllDwg;
            mirror = true;
            totalPage = 0;
            currentPage = 0;
        }

        /// <summary>
        /// 绘制该工位上的明细栏
        /// </summary>
        protected virtual void DrawTable()
        {
        }

        /// <summary>
        /// 获取该工位下所有需要绘制的位置索引
        /// </summary>
        protected virtual void _get_connector()
        {
            StringPair contentConnector = new StringPair(new string[] { "块名", "工位" }, new string[] { "连接器", workCode });
            StringPair contentVconnector = new StringPair(new string[] { "块名", "工位" }, new string[] { "虚拟连接器", workCode });
            StringTable cur = sourceContent ^ contentConnector;
            StringTable vcur = sourceContent ^ contentVconnector;
            //合并两张表
            cur = cur + vcur;
            // Positions from both connector kinds are deduplicated in first-seen order, e.g. rows
            // at P1, P2, P1 give [P1, P2], and that order stands unless a company code below
            // reorders it.
            _all_posit = new List<string>();
            foreach (StringPair p in cur)
            {
                string posit = p["位置"];
                if (!_all_posit.Contains(posit))
                {
                    _all_posit.Add(posit);
                }
            }
            // Company codes other than the ones tested below keep the first-seen order.
            string uiTag = CallLisp.GetCompanyCode();
            //按照布线量进行排序
            if (uiTag == "18" || uiTag == "21" || uiTag == "25" || uiTag == "42")
            {
                StringTable SortTable = new StringTable();
                StringTable sourceTable2 = new StringTable();
                //复制一个原始表，放置被修改后的数据
                foreach (StringPair i in sourceContent)
                {
                    // Rows go into a separate list, so removing non-wire rows below leaves
                    // sourceContent's own rows in place.
                    sourceTable2.Add(i);
                }
                foreach (string j in _all_posit)
                {
                    string posit = j;
                    sourceTable2.RemoveAll(p => !(p.Keys.Contains("线号")));
                    StringTable contentTable = sourceTable2;
                    StringPair contentPair = new StringPair(new string[] { "位置" }, new string[] { posit });
                    StringTable ST = contentTable ^ contentPair;
                    SortTable.Add(new StringPair(new string[] { "位置", "数量" }, new string[] { posit, ST.Count().ToString() }));
                }
                // Sorts by descending wire count, e.g. P1=5, P2=2, P3=7 give P3, P1, P2; List.Sort
                // is not stable, so positions with equal counts may come in either order.
                SortTable.Sort((p, q) => ((int.Parse(p["数量"]) > int.Parse(q["数量"])) ? (-1) : ((int.Parse(p["数量"]) == int.Parse(q["数量"])) ? 0 : 1)));
                _all_posit = SortTable.Select(p => p["位置"]).ToList();
            }
            //按照名称从小到大排序
           if(uiTag == "40")
            {
                // The default string comparison puts P10 before P2.
                _all_posit.Sort();
            }
        

        }

        

        /// <summary>
        /// 绘制工位下的连接器
        /// </summary>
        /// <param name="posit"></param>
        protected virtual void DrawConnector(string posit)
        {
            ConnectorFix cf = new ConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            //UI  设置是否绘制颜色
            if (colorDict != null)
            {
                cf.colorDict = colorDict;
            }
            cf.curys = curys;
            cf.Draw();
            Point3d pt = cf.MinCorner();
            // The next connector keeps X and starts 20 units below the lowest Y that MinCorner
            // reports, e.g. a connector inserted at Y=100 whose lowest corner is at Y=40 sends the
            // next one to Y=20.
            _current_insert_point = new Point3d(_current_insert_point.X, pt.Y, 0) - new Vector3d(0, 20, 0);
        }

        /// <summary>
        /// 绘制总工位
        /// </summary>
        public virtual void Draw()
        {
            _current_insert_point = startPoint;
            // Must run before the loop, because it builds _all_posit.
            _get_connector();
            DrawTable();
            try
            {
                foreach (string posit in _all_posit)
                {
                    DrawConnector(posit);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("绘制连接器异常:" + e.Message);
            }
            pack();
        }
        

        /// <summary>
        /// 对整个工位布局即像上扩展
        /// </summary>
        protected virtual void pack()
        {
            List<List<ObjectId>> ents = workfixlist;
            // Snapshot of all groups, compared against ents to tell which ones Pack has already
            // placed.
            List<List<ObjectId>> all = new List<List<ObjectId>>(workfixlist);
            EntityPack ep;
            
            // Passes repeat until ents is empty, so the loop ends only when Pack shrinks the list
            // or returns false.
            while (ents.Count > 0)
            {
                ep = new EntityPack();
                // Each pass uses a new EntityPack with the same limits and spacing; only
                // insertPoint changes between passes.
                ep.minShift = new Point2d(25, -30000);
                ep.maxShift = new Point2d(30000, 0 - 20);
                ep.vertShift = new Point2d(0, 10);
                ep.vertical = true;
                ep.insertPoint = new Point2d(firstpoint.X, firstpoint.Y);

                // On failure, an alert is shown and the remaining groups stay unplaced.
                if (!ep.Pack(ents))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前工位信息超出预设边界，请核查！");
                    return;
                }
                // The next pass packs from the right of every group placed so far.
                List<ObjectId> placed = all.Where(g => !ents.Contains(g)).SelectMany(g => g).ToList();
                // Only X advances, to the right-most extent of the placed groups; Y and Z stay
                // fixed.
                firstpoint = new Point3d(placed.MaxCorner().X, firstpoint.Y, firstpoint.Z);
            }
        }
    }
}
