/*
 * Places short-circuit cards from left to right. Single-record groups go 200 units apart and
 * multi-record groups 400 apart, with each multi-record group's splice drawing 400 units below its
 * card. The constructor asks the user to select two tables and looks up the title data among the
 * source records. Splice drawings are collected in allShortGroup in the order the large cards are
 * drawn. Packdlz then lays them out starting from the point after the last card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using winform = System.Windows.Forms;



namespace Wire
{
    /// <summary>
    /// Talladex short-circuit cards: single-wire groups become small cards, multi-wire groups
    /// become large cards plus a split bus drawing that is packed after all cards.
    /// </summary>
    public class ShortGroupBaseTalladex : ShortGroupBase
    {
        protected StringTable constructContent; //构成号
        protected StringTable shortConstruct;   //短路点构成号
        /// <summary>
        /// Set from the source record found with 车型 and either 线束名称 or 线束编码.
        /// </summary>
        protected StringPair _tilesContent; //工艺卡后续常用参数

        public WireColor colorDict { get; set; }
        /// <summary>
        /// Filled by DrawOneGroup in drawing order and read by Packdlz.
        /// </summary>
        public List<ShortGroupTalladex> allShortGroup { get; set; }
        /// <summary>
        /// 名称对照表
        /// </summary>
        protected string singleName = "TALLADEX-短路点工艺卡小";
        protected string multiName = "TALLADEX-短路工艺卡大";

        public ShortGroupBaseTalladex()
        {
            // Any exception while reading the selection leaves an empty table, so construction
            // continues.
            try
            {
                this.constructContent = TableProcess.ParseDrawingTable("\n请框选单支线构成号表"); //构成号
            }
            catch (System.Exception)
            {
                this.constructContent = new StringTable();
            }
            try
            {
                this.shortConstruct = TableProcess.ParseDrawingTable("\n请框选短路点构成号表");   //短路点构成号
            }
            catch (System.Exception)
            {
                this.shortConstruct = new StringTable();
            }
            this._tilesContent = this.sourceContent.Find((p) 
                => { return p.Keys.Contains("车型") && (p.Keys.Contains("线束名称") ||p.Keys.Contains("线束编码")); });
                //根据车型，线束名称/编码直接获取工艺卡后续。
            allShortGroup = new List<ShortGroupTalladex>();
        }

        protected override void DrawOneGroup(StringTable oneGroup, StringTable wireTable, Point3d middlePoint)
        {
            SpliceSpliter splitSplice = new SpliceSpliter(wireTable, oneGroup);
            splitSplice.sourceContent = sourceContent;

            // _one_group_info takes splitSplice by ref and may replace it, so the spliter is
            // assigned to the group only after the call.
            List<List<string>> cuttedGroup = _one_group_info(oneGroup, wireTable, middlePoint, ref splitSplice);
            ShortGroup tempShortGroup = new ShortGroupTalladex(wireTable);
            tempShortGroup.spliter = splitSplice;
            foreach (List<string> one in cuttedGroup)
            {
                ShortNode node = new ShortNodeTalladex(one.ToArray());
                ((ShortNodeTalladex)node).colorDict = this.colorDict;
                tempShortGroup.Add(node);
            }

            // An empty cut result draws nothing and adds no group. Otherwise TryParent runs before
            // Draw, and Shift is given middlePoint once drawing is done.
            if (cuttedGroup.Count() > 0)
            {
                tempShortGroup.TryParent(); //解析       
                tempShortGroup.Draw();      //搜索所有线头即圈起来
                // The cast holds because tempShortGroup was created as ShortGroupTalladex above.
                allShortGroup.Add((ShortGroupTalladex)tempShortGroup);
                tempShortGroup.Shift(middlePoint);
            }
        }

        /// <summary>
        /// 这是最开始两本工艺卡绘制的函数
        /// </summary>
        public override void ProcessShortCut()
        {
            List<StringTable> allGroups = _get_short_group();

            // Groups are split by record count. An empty group matches neither list and gets no
            // card.
            List<StringTable> smallList1 = allGroups.FindAll((p) => p.Count == 1);    //小卡列表
            List<StringTable> smallList2 = allGroups.FindAll((p) => p.Count > 1);     //大卡列表

            // Example: start at (0,0) with two single-wire groups and one multi-wire group. The
            // small cards go at (0,0) and (200,0), and the large card at (400,0) with its splice
            // drawing at (400,-400). Packing then starts at (800,-220).
            Point3d starPoint = _get_point();
            Point3d worklocation = starPoint;

            foreach (StringTable oneSmall in smallList1)    //单线短路点工艺卡，先排布。
            {
                ShortCutTableTalladex shortTable = new ShortCutTableTalladex(oneSmall, worklocation, sourceContent, wireContent, constructContent, shortConstruct, singleName); //模板名

                if (this.colorDict != null)
                {
                    shortTable.colorDict = this.colorDict;
                }
                shortTable.Draw();
                worklocation += new Vector3d(200, 0, 0);
            }

            foreach (StringTable ones in smallList2)       //多线短路点工艺卡，接着排布
            {
                ShortCutTableTalladex shortTable = new ShortCutTableTalladex(ones, worklocation, sourceContent, wireContent, constructContent, shortConstruct, multiName);
                if (this.colorDict != null)
                {
                    shortTable.colorDict = this.colorDict;
                }

                shortTable.Draw();
                DrawOneGroup(ones, wireContent, worklocation + new Vector3d(0, -400, 0));
                worklocation += new Vector3d(400, 0, 0);
            }
            Point3d basef = worklocation;
            Packdlz(allShortGroup, basef);
        }  

        public double GroupGetWidth(ShortGroupTalladex ShortGroup)
        {
            // Width is the X extent of the bounding box of the bus entities. A group with no bus
            // entities counts as 0.
            double groupwidth = 0;

            List<ObjectId> spentitys = ShortGroup.spentitys;    //得到总线的块
            if (spentitys.Count() > 0)
            {
                Point3d min = EntityQuery.MinCorner(spentitys);  //左下角    
                groupwidth = EntityQuery.MaxCorner(spentitys).X - min.X;    //得到线束多段线的宽度
            }
            return groupwidth;
        }

        //按一定要求排布这只排布拆分出来的一个总线分成的多个子总线，用于短路工艺卡大卡的排布
        public void Packdlz(List<ShortGroupTalladex> ShortGroups, Point3d insertpoint)
        {
            // Sorts narrowest first. The width is recomputed from the drawing on every comparison.
            ShortGroups.Sort(delegate (ShortGroupTalladex p, ShortGroupTalladex q)
            {
                if (GroupGetWidth(p).CompareTo(GroupGetWidth(q)) > 0)
                    return 1;
                else if (GroupGetWidth(p).CompareTo(GroupGetWidth(q)) < 0)
                    return -1;
                else
                    return 0;
            });

            List<List<ObjectId>> entss = new List<List<ObjectId>>();    //放置多个块列表（列表）

            // ProcessShortCut passes allShortGroup itself, so this loop reads the list that was
            // just sorted.
            foreach (ShortGroupTalladex ShortGroup in allShortGroup)
            {
                entss.Add(ShortGroup.spentitys);
            }

            if (entss.Count() > 0)
            {
                // The packed buses start 220 units below the given point.
                insertpoint -= new Vector3d(0, 220, 0);
                Packall(entss, insertpoint);
            }
            
        }

    }
}
