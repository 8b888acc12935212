/*
 * Lays out splice groups in a row and later packs them into columns. ProcessShortCut starts from
 * _get_point, remembers that point for Pack, and calls DrawOneGroup for each group 400 units
 * further along X. Each DrawOneGroup call turns the group's rows into nodes that share the color
 * and terminal tables, draws the group and records it in allShortGroup. Pack then hands the entity
 * lists of the recorded groups to EntityPack, so it only sees groups drawn earlier by the same
 * object.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Draws each splice group as ShortNodeSeldanor nodes and keeps the drawn groups so Pack can
    /// lay them out afterwards.
    /// </summary>
    public class ShortGroupBaseSeldanor:ShortGroupBase
    {
         protected StringTable constructContent;
         protected StringTable shortConstruct;
         public WireColor colorDict { get; set; }
         public List<ShortGroupSeldanor> allShortGroup { get; set; }
         protected StringPair _tilesContent;
         /// <summary>
         /// Start of the first group's row. ProcessShortCut sets it, and Pack advances it on each
         /// packing pass; it stays at the origin if Pack runs first.
         /// </summary>
         private Point3d firstpoint=new Point3d();
         public ShortGroupBaseSeldanor()
         {
             allShortGroup = new List<ShortGroupSeldanor>();
             // Keeps the first row of sourceContent that carries "车型" together with "线束名称" or
             // "线束编码", read at construction time.
             _tilesContent = sourceContent.Find(p => p.Keys.Contains("车型") && (p.Keys.Contains("线束名称") || p.Keys.Contains("线束编码")));
         }
        protected override void DrawOneGroup(StringTable oneGroup, StringTable wireTable, Point3d middlePoint)
        {
            SpliceSpliter spliceSpliter = new SpliceSpliter(wireTable, oneGroup);
            spliceSpliter.sourceContent = sourceContent;
            // The splitter is passed by ref, so _one_group_info may replace it; the group below
            // takes whatever instance comes back.
            List<List<string>> contents = _one_group_info(oneGroup, wireTable,middlePoint,ref spliceSpliter);

            // The group is built with the wire table, and the node loop below casts it to
            // ShortNodeSeldanor, so any group added here must be that subtype.
            ShortGroup shortGroup = new ShortGroupSeldanor(wireTable);
            shortGroup.spliter = spliceSpliter;
            foreach (List<string> lstr in contents)
            {
                ShortNode node = new ShortNodeSeldanor(lstr.ToArray());
                ((ShortNodeSeldanor)node).colorDict = colorDict;
                ((ShortNodeSeldanor)node).dwgterminalData = dwgterminalData;
                ((ShortNodeSeldanor)node).dwgfssData = dwgfssData;
                shortGroup.Add(node);
            }
            // A group with no rows is neither drawn nor recorded, so Pack never receives an entity
            // list for it.
            if (contents.Count() > 0)
            {
                shortGroup.TryParent();
                shortGroup.Draw();
                allShortGroup.Add((ShortGroupSeldanor)shortGroup);
                shortGroup.Shift(middlePoint);
            }
        }

        public  override void ProcessShortCut()
        {
            List<StringTable> allGroup = _get_short_group();
            Point3d point = _get_point();
            firstpoint = point;
            foreach (StringTable oneGroup in allGroup)
            {
                DrawOneGroup(oneGroup, wireContent, point);
                // From a start point at (0, 0), the first three groups sit at X = 0, 400 and 800.
                point += new Vector3d(400, 0, 0);
            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> packEntitys = new List<List<ObjectId>>();
            foreach (ShortGroupSeldanor shortGroup in allShortGroup)
            {
                packEntitys.Add(shortGroup.spentitys);
            }
            // The loop relies on pack.Pack taking entries out of packEntitys, which it receives as
            // the same list object. Each successful pass moves the insert point 300 units right
            // for the next column; a failed pass shows the alert and abandons the remaining
            // groups.
            while (packEntitys.Count > 0)
            {
                EntityPack pack = new EntityPack()
                {
                    minShift = new Point2d(25, -30000),
                    maxShift = new Point2d(30000, -20),
                    vertShift = new Point2d(100, 0),
                    insertPoint = new Point2d(firstpoint.X, firstpoint.Y)
                };
                if (!pack.Pack(packEntitys))
                {
                    Application.ShowAlertDialog("当前短路组超出预设边界，请核查！");
                    return;
                }
                firstpoint += new Vector3d(300, 0, 0);
            }
        }
    }
}
