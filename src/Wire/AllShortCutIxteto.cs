/*
 * Builds the short-circuit process cards. Draw asks the user to select a wire construction table,
 * and uses an empty table if that selection throws. It then gathers the short and merge
 * descriptions and draws one ShortCutIxteto per description, in a row from a picked point. Pack
 * gathers each card's entities into outer frames stacked downward from that same point, then
 * numbers the pages once every frame exists. Draw must run before Pack, because Draw sets
 * currentpoint and fills _shortCuts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

using Fenbevia;

namespace Wire
{
    public class AllShortCutIxteto : AllShortCut
    {
        /// <summary>
        /// Filled by Draw and handed to every card that Draw creates.
        /// </summary>
        public StringTable wireConstruct;
        public WireColor colorDict
        {
            get;
            set;
        }
        /// <summary>
        /// Draw sets this to the picked point, and Pack moves it down 300 units for each frame it
        /// packs.
        /// </summary>
        public Point3d currentpoint
        {
            get;
            set;
        }

        public AllShortCutIxteto()
        {
            currentpoint = default(Point3d);
        }

        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            // Fills the card from the given values; the card is not drawn until Draw calls its own
            // Draw.
            ShortCut shortCut = new ShortCutIxteto();
            shortCut.wireContent = wireContent;
            shortCut.sourceContent = sourceContent;
            shortCut.wireEnds = _wireEnds;
            shortCut.shortDescrib = shortDescrib;
            shortCut.center = insertPoint;
            return shortCut;
        }

        public override void Draw()
        {
            try
            {
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                wireConstruct = new StringTable();
            }
            _extract_wire_ends();
            StringTable ret = _extract_short_describ();
            ret.AddRange(_extract_merge_describ());
            var ptT = _get_point();
            currentpoint = ptT;
            Point2d ptS = new Point2d(ptT.X, ptT.Y);
            foreach (var shortDescrib in ret)
            {
                // The card comes back as the base type, so it is cast to ShortCutIxteto to receive
                // the colour, construction and title data before it is drawn.
                var t = _init_one_short(wireContent, sourceContent, _wireEnds, shortDescrib, ptS);
                ((ShortCutIxteto)t).colorDict = colorDict;
                ((ShortCutIxteto)t).wireConstruct = wireConstruct;
                ((ShortCutIxteto)t).tilesContent = tilesContent;
                t.Draw();
                _shortCuts.Add(t);
                // Cards sit 150 units apart in X, so the third card starts at the picked X plus
                // 300.
                ptS += new Vector2d(150, 0);
            }
        }

        public override void Pack()
        {
            var entitys = new List<List<ObjectId>>();
            foreach (var shortCut in _shortCuts)
            {
                entitys.Add(shortCut.entitys);
            }

            StringPair outF;
            if (tilesContent != null)
            {
                // Frame attributes come from the title table with the block name and insert point
                // removed and the block name replaced, so title values do not set the frame's own
                // name or position.
                outF = new StringPair(tilesContent.Keys, (IEnumerable<string>)(tilesContent ^ tilesContent.Keys));
                outF.Remove("块名");
                outF.Remove("插入点X");
                outF.Remove("插入点Y");
                outF.Add("块名", "短路工艺卡外");
            }
            else
            {
                outF = new StringPair(new string[] { "块名" }, new string[] { "短路工艺卡外" });
            }
            int i = 0;
            List<EntityPack> eps = new List<EntityPack>();
            // Runs until entitys is empty; a group that does not fit is dropped after an alert so
            // the loop moves on instead of retrying it.
            while (entitys.Count > 0)
            {
                EntityPack ep = new EntityPack();
                ep.outFrame = outF;

                ep.minShift = new Point2d(0, -289.7);
                ep.maxShift = new Point2d(210, -49.7);


                ep.insertPoint = new Point2d(currentpoint.X, currentpoint.Y);
                bool judge_pack = ep.Pack(entitys);
                if (!judge_pack)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (entitys.Count > 0)
                    {
                        entitys.RemoveAt(0);
                    }
                    continue;
                }
                eps.Add(ep);
                currentpoint -= new Vector3d(0, 300, 0);
            }
            // Pages are numbered only after packing ends, since the total is the count of frames
            // that packed.
            for (i = 0; i < eps.Count; i++)
            {
                eps[i].SetPage(1 + i);
                eps[i].TotalPage(eps.Count);
            }
        }
    }
}
