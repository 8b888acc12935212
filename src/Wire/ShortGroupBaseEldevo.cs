/*
 * Lays out the short-circuit drawings. ProcessShortCut gets group tables from _get_short_group and
 * sorts them with shortgroupSort. For each group it draws a page card at an anchor and the group
 * 220 units below it, then moves the anchor right by the larger of the group's width and 400.
 * DrawOneGroup builds ShortNodeEldevo nodes that share this object's source content, color
 * dictionary, replacement tables and header format. It then parents, draws and shifts the group,
 * keeps it in allShortGroup, and stores it in curshortgroup, which the spacing step reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using IApp = Autodesk.AutoCAD.ApplicationServices.Application;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{/// <summary>
/// 配短路图作品文件
/// </summary>
    public class ShortGroupBaseEldevo : ShortGroupBase
    {
        public WireColor colorDict { get; set; }
        protected Fenbevia.StringTable constructContent;//施工重新解析文件结果
        protected Fenbevia.StringTable shortConstruct;//施工短路重新解析文件结果
        public Fenbevia.StringPair tilesContent;
        public List<ShortGroupEldevo> allShortGroup { get; set; }
        public string curys { get; set; }//网页端传过来的页眉格式

        /// <summary>
        /// Holds the last group drawn by DrawOneGroup; ProcessShortCut reads it right after each
        /// DrawOneGroup call to space the next card.
        /// </summary>
        private ShortGroupEldevo curshortgroup { get; set; }
        public Fenbevia.StringTable colorchange { get; set; }
        public Fenbevia.StringTable gfbmchange { get; set; }
        private Point3d firstpoint = new Point3d();
        public ShortGroupBaseEldevo()
        {
            this.allShortGroup = new List<ShortGroupEldevo>();
            tilesContent = new Fenbevia.StringPair();
            curshortgroup = new ShortGroupEldevo();
            this.colorchange= new Fenbevia.StringTable();
            gfbmchange = new Fenbevia.StringTable();

        }
        protected override void DrawOneGroup(Fenbevia.StringTable oneGroup, Fenbevia.StringTable wireTable, Point3d middlePoint)
        {//配合图纸上存在的属性块绘制配短路图
            //oneGroup不会为null(调用时已判断)，如果根本未找到该块则进入下一个。
            //获取线的信息，绘图作品里添加自己的，调用为类型修改parent类型
            SpliceSpliter s = new SpliceSpliter(wireTable, oneGroup);
            s.sourceContent = this.sourceContent;
            // s is passed by ref, so sg.spliter below gets whatever SpliceSpliter _one_group_info
            // leaves in it.
            List<List<string>> stringGroup = _one_group_info(oneGroup, wireTable, middlePoint, ref s);
            ShortGroup sg = new ShortGroupEldevo(wireTable);
            sg.spliter = s;
            foreach (List<string> list in stringGroup)
            {
                // Each node is created as ShortNodeEldevo because ShortGroupEldevo.TryParent casts
                // every node to that type.
                ShortNode shortNode= new ShortNodeEldevo(list.ToArray());   //修改parent类型
             
                ((ShortNodeEldevo)shortNode).sourceContent = this.sourceContent;//将作品中解析pdf文件后的结果传至短路线中
                ((ShortNodeEldevo)shortNode).colorDict = this.colorDict;//将作品中须处理的字典颜色信息传至短路线中
                ((ShortNodeEldevo)shortNode).colorchange = this.colorchange;
                ((ShortNodeEldevo)shortNode).gfbmchange = this.gfbmchange;
                ((ShortNodeEldevo)shortNode).curys = this.curys;//将作品中页眉格式传至短路线中
                sg.Add(shortNode);
            }
            // A group with no rows is not drawn or recorded; curshortgroup then keeps the previous
            // group, so the next spacing uses that group's width.
            if (stringGroup.Count()>0)
            {
                // TryParent runs before Draw so that each node has its wire and short rows loaded
                // before it draws.
                sg.TryParent();
                sg.Draw();
                curshortgroup = (ShortGroupEldevo)sg;
                this.allShortGroup.Add((ShortGroupEldevo)sg);
                // GroupGetWidth uses only the X span of the group's entities, so this shift does
                // not change the measured width.
                sg.Shift(middlePoint);

            }
        }
        public override void ProcessShortCut()
        {
            //获取组信息至字典中，
            List<StringTable> allShortGroup = _get_short_group();
            allShortGroup = shortgroupSort(allShortGroup);

            Point3d anchorPoint = _get_point();//获取图片插入点
            firstpoint = anchorPoint;
            int count = 0;
            int Allcount =allShortGroup.Count();
            foreach (StringTable pair in allShortGroup)
            {
                count++;
                //画图卡
                ShortCutTableEldevo shortCutTable = new ShortCutTableEldevo(tilesContent, anchorPoint,count,Allcount);
                shortCutTable.Draw();

                DrawOneGroup(pair, this.wireContent, anchorPoint + new Vector3d(0, -220, 0));
                // For example, a width of 520 moves the next anchor 520 to the right, while a
                // width of 150 moves it 400.
                if (GroupGetWidth(curshortgroup) > 400)
                {
                    double temp = GroupGetWidth(curshortgroup);
                    anchorPoint = anchorPoint + new Vector3d(temp, 0, 0);
                }
                else
                {
                    anchorPoint = anchorPoint + new Vector3d(400, 0, 0);
                }
            }
        }
        /// <summary>
        /// Returns the X distance between the min and max corners of every entity id the group
        /// collected while drawing; a group with no entities measures 0.
        /// </summary>
        public double GroupGetWidth(ShortGroupEldevo ShortGroup)
        {

            double temp = 0;
            List<ObjectId> GroupList = ShortGroup.spentitys;
            if (GroupList.Count() > 0)
            {
                Point3d Minpoint = EntityQuery.MinCorner(GroupList);
                Point3d Maxpoint = EntityQuery.MaxCorner(GroupList);
                temp = Maxpoint.X - Minpoint.X;
            }
            else
            {
                temp = 0;
            }
            return temp;
        }
        /// <summary>
        /// 短端线的生成像接线表一样根据线的颜色生成多条带图卡的短端线
        /// 对获取到的所有的短端线进行排序(插入点传过来时floor函数会导致精度丢失小数点后两位导致不准，现在都是出来之后进行排序)
        /// </summary>
        /// <param name="allshortgroups"></param>
        /// <returns></returns>
        public List<StringTable> shortgroupSort(List<StringTable> allshortgroups)
        {
            List<StringTable> newShortgroups=new List<StringTable>();

            if (allshortgroups.Count() > 0)
            {
                // The sort key is the E1 value of the first row without 孔位; a group with no such
                // row, or whose row lacks E1, gets the key "" and sorts before any non-empty key.
                allshortgroups.Sort(delegate(StringTable p, StringTable q)
                {
                    StringPair str1 = p.Find(r=>!r.Keys.Contains("孔位"));
                    StringPair str2 = q.Find(r => !r.Keys.Contains("孔位"));
                    string pstr1 = "";
                    string pstr2 = "";

                    if(str1!=null&& str1.Keys.Contains("E1"))
                    {
                        pstr1 = str1["E1"];
                    }
                    if (str2 != null && str2.Keys.Contains("E1"))
                    {
                        pstr2 = str2["E1"];
                    }
                    // String.CompareTo compares using the current culture.
                    return pstr1.CompareTo(pstr2);
                });
            }
            // This second pass keeps the sorted order but moves every single-row group whose only
            // row has 孔位 to the end; multi-row groups stay in place.
            List<StringTable> temp2 = new List<StringTable>();
            foreach (StringTable pair in allshortgroups)
            {
                if(pair.Count==1)
                {
                    StringPair temppair=pair[0];
                    if(!temppair.Keys.Contains("孔位"))
                    {
                        newShortgroups.Add(pair);
                    }
                    else
                    {

                        temp2.Add(pair);
                    }
                }
                else
                {
                    newShortgroups.Add(pair);    
                }
            }
            foreach (StringTable temppair in temp2)
            {
                if (temppair.Count > 0)
                {
                    newShortgroups.Add(temppair);
                }
            }
            return newShortgroups;
        }
    }

}
