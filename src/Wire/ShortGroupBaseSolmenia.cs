/*
 * Lays out and packs the short-circuit groups for this variant. ProcessShortCut fetches the groups
 * and draws each through DrawOneGroup, at a middle point that moves 400 units right per group, and
 * it remembers the first point. DrawOneGroup turns a group's rows into ShortNodeSolmenia nodes
 * under a ShortGroupSolmenia and records the drawn group in allShortGroup. Pack then reads the
 * recorded groups' entities and places them with EntityPack from the remembered point, so it
 * depends on ProcessShortCut having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;




namespace Wire
{
    public class ShortGroupBaseSolmenia : ShortGroupBase
    {
        protected StringTable constructContent;
        protected StringTable shortConstruct;
        protected StringPair _tilesContent;
        public WireColor colorDict { get; set; }
        public List<ShortGroupSolmenia> allShortGroup { get; set; }

        /// <summary>
        /// Stays at the origin until ProcessShortCut stores the first middle point; each packing
        /// pass in Pack then advances it 300 units in X.
        /// </summary>
        Point3d firstpoint = new Point3d();

        public ShortGroupBaseSolmenia()
        {
            allShortGroup = new List<ShortGroupSolmenia>();
            // The base constructor has already run, so sourceContent holds the base's value here.
            // The title row is the first one with 车型 plus either 线束名称 or 线束编码.
            _tilesContent = sourceContent.Find(p => p.Keys.Contains("车型") && (p.Keys.Contains("线束名称") || p.Keys.Contains("线束编码")));
        }

        
        protected override void DrawOneGroup(StringTable oneGroup, StringTable wireTable, Point3d middlePoint)
        {
            SpliceSpliter spliter = new SpliceSpliter(wireTable, oneGroup);
            spliter.sourceContent = sourceContent;
            // _one_group_info receives spliter by ref and may replace it, so arrow gets the
            // spliter as it stands after this call.
            List<List<string>> oneGroupInfo = _one_group_info(oneGroup, wireTable, middlePoint, ref spliter);
            ShortGroup arrow = new ShortGroupSolmenia(wireTable);
            arrow.spliter = spliter;

            ShortNode shortObj;
            foreach (var line in oneGroupInfo)
            {
                shortObj = new ShortNodeSolmenia(line.ToArray());
                (shortObj as ShortNodeSolmenia).colorDict = colorDict;
                arrow.Add(shortObj);
            }

            // A group that yields no rows is neither drawn nor recorded, so Pack never sees it.
            if (oneGroupInfo.Count() > 0)
            {
                arrow.TryParent();
                arrow.Draw();
                allShortGroup.Add(arrow as ShortGroupSolmenia);
                arrow.Shift(middlePoint);
            }
             
        }


        public override void ProcessShortCut()
        {
            //get all string tables with shortcode
            List<StringTable> allGroup = _get_short_group();

            //create the middle point
            Point3d middlePoint = _get_point();
            firstpoint = middlePoint;


            foreach (StringTable oneGroup in allGroup)
            {
                //process one short group
                DrawOneGroup(oneGroup, wireContent, middlePoint);

                // Example: a first point of (0,0) places the groups at (0,0), (400,0), (800,0) and
                // so on.
                middlePoint += new Vector3d(400, 0, 0);
            }
        }

        public override void Pack()
        { 
        
            //packing
            List<List<ObjectId>> allShortGroupEnities = new List<List<ObjectId>>();
            foreach (ShortGroupSolmenia yy in allShortGroup)
            {
                allShortGroupEnities.Add(yy.spentitys);
            }


            //1.packing
            while (allShortGroupEnities.Count > 0)
            {
                // The loop ends only when Pack leaves the list empty or returns false. Each
                // further pass starts 300 units further right, for example (0,0) and then (300,0).
                if (!new EntityPack()
                {
                    minShift = new Point2d(25, -3000000),
                    maxShift = new Point2d(3000000, -20),
                    vertShift = new Point2d(100, 0),
                    insertPoint = new Point2d(firstpoint.X, firstpoint.Y)
                }.Pack(allShortGroupEnities))
                {
                    // On failure the alert is shown and packing stops without trying another
                    // insert point.
                    Application.ShowAlertDialog("当前短路组超出预设边界，请核查！");
                    return;
                }
                firstpoint += new Vector3d(300, 0, 0);
            }
        }
    }

}
