/*
 * Draws short-circuit groups from a wire table in AutoCAD and lays them out on numbered frame
 * pages. ProcessShortCut loads a table the user picks into xxfxContent, draws each group through
 * DrawOneGroup in columns 400 units apart, and records the drawn groups in allShortGroup. Packdlz
 * then sorts those groups by width and tests each one alone against the frame area. It packs the
 * groups that fit onto successive pages and hands the rest to one extra frame filled by Packall.
 * Nodes copy colorDict and xxfxContent when they are created, so replacing either afterwards does
 * not reach existing nodes.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    public class ShortGroupBaseTeltador : ShortGroupBase
    {
        public WireColor colorDict
        {
            get;
            set;
        }
        public List<ShortGroupTeltador> allShortGroup
        {
            get;
            set;
        }
        protected StringTable constructContent;
        protected StringTable shortConstruct;
        public StringTable xxfxContent
        {
            get;
            set;
        }
        protected StringPair _tilesContent;
        public StringPair tilesContent
        {
            get;
            set;
        }
        public string curys
        {
            get;
            set;
        }
      

        public ShortGroupBaseTeltador()
        {
            allShortGroup = new List<ShortGroupTeltador>();
            xxfxContent = new StringTable();
            // Takes the first sourceContent row that has the key 车型 and also 线束名称 or 线束编码; Find
            // yields null when no row matches.
            _tilesContent = sourceContent.Find(p => p.Keys.ToList().Contains("车型") && (p.Keys.ToList().Contains("线束名称") || p.Keys.ToList().Contains("线束编码")));
        }

        protected override void DrawOneGroup(StringTable oneGroup, StringTable wireTable, Point3d middlePoint)
        {
            SpliceSpliter theSpliter = new SpliceSpliter(wireTable, oneGroup);
            // sourceContent is assigned before _one_group_info runs, which receives the spliter by
            // ref and may replace it.
            theSpliter.sourceContent = sourceContent;
            //resultList为短路分组图块之间的连接信息
            List<List<string>> resultList = _one_group_info(oneGroup, wireTable, middlePoint, ref theSpliter);
            ShortGroupTeltador shortGroup = new ShortGroupTeltador(wireTable);
            shortGroup.spliter = theSpliter;
            ShortNode newNode; 
            foreach (List<string> lst in resultList)
            {
                newNode = new ShortNodeTeltador(lst.ToArray());
                ((ShortNodeTeltador)newNode).colorDict = this.colorDict;
                ((ShortNodeTeltador)newNode).xxfxContent = this.xxfxContent;
                shortGroup.Add(newNode);
            }

            // An empty result draws nothing and leaves the group out of allShortGroup, so Packdlz
            // never sees it.
            if (resultList.Count() > 0)
            {
                // TryParent runs before Draw, and the group is recorded before Shift moves it to
                // middlePoint.
                shortGroup.TryParent();
                shortGroup.Draw();
                this.allShortGroup.Add(shortGroup);
                shortGroup.Shift(middlePoint);
            }
        }
        public override void ProcessShortCut()
        {
            // This must run before any DrawOneGroup call, because nodes copy xxfxContent at
            // creation.
            xxfxContent = TableProcess.ParseDrawingTable("\n请框下线分析表");
            var shortGroupTables = _get_short_group();

            Point3d columnPoint = _get_point();

            // insertP keeps the first column point as the packing origin; columnPoint advances by
            // 400 in X for each group (0, 400, 800, …).
            var insertP = columnPoint;
            foreach (var table in shortGroupTables)
            {
                DrawOneGroup(table, wireContent, columnPoint);
                columnPoint = columnPoint + new Vector3d(400, 0, 0);
            }
            Packdlz(allShortGroup, insertP);
  
    }
    public double GroupGetWidth(ShortGroupTeltador ShortGroup)
    {
        // The width is the X span of the group's entity corners, e.g. minimum 100 and maximum 350
        // give 250; a group with no entities gives 0.
        double groupwidth = 0;
        List<ObjectId> ids = ShortGroup.spentitys;
        if (ids.Count() > 0)
        {
            Point3d minpoint = Fenbevia.EntityQuery.MinCorner(ids);
            groupwidth =  Fenbevia.EntityQuery.MaxCorner(ids).X - minpoint.X;
        }
        return groupwidth;
    }
    public void Packdlz(List<ShortGroupTeltador> ShortGroups, Point3d insertpoint)
    {
        // Sorts by ascending width so narrower groups are packed first; ProcessShortCut passes
        // allShortGroup, so the iteration below sees this order.
        ShortGroups.Sort((p, q) =>
{
    if (GroupGetWidth(p).CompareTo(GroupGetWidth(q)) > 0)
        return 1;
    if (GroupGetWidth(p).CompareTo(GroupGetWidth(q)) < 0)
        return -1;
    return 0;
        });
        List<List<ObjectId>> allshortids = new List<List<ObjectId>>();
        foreach (ShortGroupTeltador SG in allShortGroup)
        {
            allshortids.Add(SG.spentitys);
        }
        StringPair tempframe = new StringPair();
        // Copies the title attributes, drops their block-name and insertion-point entries, and
        // names the block 短路组外框; without tilesContent, only the block name is set.
        if (tilesContent != null)
        {
            tempframe += tilesContent;
            tempframe.Remove("块名");
            tempframe.Remove("插入点X");
            tempframe.Remove("插入点Y");
            tempframe.Add("块名", "短路组外框");
        }
        else
        {
            tempframe = new StringPair(
                new string[]
                {
                    "块名"
                }
                , new string[]
                {
                    "短路组外框"
                });
        }
        List<List<ObjectId>> tempshorts = new List<List<ObjectId>>();
        List<List<ObjectId>> Noinshorts = new List<List<ObjectId>>();
        List<List<ObjectId>> inshorts = new List<List<ObjectId>>();
        // Each group is test-packed alone in the frame's area, 10 to 414.9 in X and −244.8 to −10
        // in Y. A group that fits goes to Noinshorts; one that does not goes to inshorts.
        for (int j = 0; j < allshortids.Count(); j++)
        {
            EntityPack ep;
            tempshorts.Add(allshortids[j]);
            ep = new EntityPack();
            ep.minShift = new Point2d(10, -244.8);
            ep.maxShift = new Point2d(414.9, -10);
            ep.vertical = true;
            ep.vertShift = new Point2d(0, 15);
            ep.insertPoint = new Point2d(insertpoint.X, insertpoint.Y);
            if (ep.Pack(tempshorts))
            {
                Noinshorts.Add(allshortids[j]);
            }
            else 
            {
                inshorts.Add(allshortids[j]);
            }
            // Clearing keeps every trial to a single group.
            tempshorts.Clear();
        }

        int k = 0;
        List<EntityPack> Epaks = new List<EntityPack>();
        EntityPack NoEp;
        // Each successful pack adds one page and moves the next frame 310 units down. The loop
        // ends when Noinshorts is empty; the failure branch moves the first group of Noinshorts to
        // the groups that did not fit.
        while (Noinshorts.Count() > 0)
       {
            // Real pages are packed horizontally with 15-unit gaps and draw tempframe as their
            // outline.
            NoEp = new EntityPack();
            NoEp.outFrame = tempframe;
            NoEp.minShift = new Point2d(10, -244.8);
            NoEp.maxShift = new Point2d(414.9, -10);
            NoEp.vertical = false;
            NoEp.vertShift = new Point2d(15, 15);
            NoEp.insertPoint = new Point2d(insertpoint.X, insertpoint.Y);
            if (NoEp.Pack(Noinshorts))
            {
                Epaks.Add(NoEp);
                // Successive pages start at Y offsets 0, −310, −620, and so on.
                insertpoint = insertpoint - new Vector3d(0, 310, 0);
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                if (Noinshorts.Count > 0)
                {
                    inshorts.Add(Noinshorts[0]);
                    Noinshorts.RemoveAt(0);
                }
            }
        }
        // When overflow exists, one more page is counted. For example, three packed pages get
        // totals of 4, and the overflow frame becomes page 4 of 4.
        for (k = 0; k < Epaks.Count(); k++)
        {
            Epaks[k].SetPage(1 + k);
            if (inshorts.Count() > 0)
            {
                Epaks[k].TotalPage(Epaks.Count() + 1);
            }
            else
            {
                Epaks[k].TotalPage(Epaks.Count());
            }
         }
            // Existing page keys are removed before being re-added with Epaks.Count + 1. The
            // overflow frame goes below the last page, and Packall places its groups 320 units
            // lower.
            if (inshorts.Count() > 0)
            {
                if (tempframe.Keys.Contains("页码"))
                {
                    tempframe.Remove("页码");
                }
                tempframe.Add("页码", (Epaks.Count() + 1).ToString());
                if (tempframe.Keys.Contains("总页"))
                {
                    tempframe.Remove("总页");
                }
                tempframe.Add("总页", (Epaks.Count() + 1).ToString());
                AttribBlock.InsertBlock(tempframe, insertpoint);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                insertpoint = insertpoint - new Vector3d(0, 320, 0);
                Packall(inshorts, insertpoint);
            }
     }
    }
}
