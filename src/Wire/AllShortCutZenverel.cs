/*
 * Lays out a row of short-circuit cards and then packs them onto framed pages. Draw builds one
 * ShortCutZenverel per description, short descriptions first and merge descriptions after, gives
 * each the shared tables and colour map, draws it and keeps it in _shortCuts. Pack must run after
 * Draw: it collects each card's entity list, builds one set of frame attributes, and fills pages
 * from that list until nothing is left. Each page goes 300 units below the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;

namespace Wire
{
    public class AllShortCutZenverel : AllShortCut
    {
        public WireColor colorDict { get; set; }

        protected List<ShortCut> _mshortCuts { get; set; }


        /// <summary>
        /// Draw casts the result to ShortCutZenverel, so an override of this method must keep
        /// returning that type.
        /// </summary>
        protected override ShortCut _init_one_short(
            StringTable wireContent,
            StringTable sourceContent,
            StringTable wireEnds,
            StringPair shortDescrib,
            Point2d insertPoint
            )
        {
            return new ShortCutZenverel
            {
                wireContent = wireContent,
                sourceContent = sourceContent,
                wireEnds = _wireEnds,
                shortDescrib = shortDescrib,
                center = insertPoint
            };
        }

        public override void Draw()
        {
            _extract_wire_ends();
            // Merge descriptions are appended after the short ones, so their cards come last in
            // the row and last in packing order.
            StringTable ZlkshortDescrib = _extract_short_describ();
            ZlkshortDescrib.AddRange(_extract_merge_describ());


            Point3d insertPoint = _get_point();
            Point2d zzInikPoint = new Point2d(insertPoint.X, insertPoint.Y);
            foreach (StringPair n in ZlkshortDescrib)
            {
                ShortCutZenverel _m_short_cut = (ShortCutZenverel)_init_one_short(
                    wireContent,
                    sourceContent,
                    _wireEnds,
                    n,
                    zzInikPoint
                    );
                // The card's Draw reads colorDict and hlbContent while labelling, so they are
                // assigned before it runs.
                _m_short_cut.colorDict = colorDict;
                _m_short_cut.tilesContent = tilesContent;
                _m_short_cut.hlbContent = hlbContent;
                _m_short_cut.sourceContent = sourceContent;
                _m_short_cut.Draw();
                _shortCuts.Add(_m_short_cut);
                // Each card starts 200 units to the right of the previous one; e.g. a pick at
                // (0,0) places cards at x = 0, 200, 400.
                zzInikPoint += new Vector2d(200, 0);
            }
        }

        public override void Pack()
        {
            //打包点线段用于生成实体边框
            List<List<ObjectId>> short_ents = new List<List<ObjectId>>();
            // One entity list per card, in drawing order; a whole list is the unit that pages are
            // filled with.
            foreach (ShortCut mshort in _shortCuts)
            {
                short_ents.Add(mshort.entitys);
            }

            Point3d insertPoint = _get_point();
            StringPair outFrame;
            if (tilesContent != null)
            {
                // Copies the tile attributes, then swaps in the frame's own block name and drops
                // the insertion point keys.
                outFrame = new StringPair(
                                        tilesContent.Keys, tilesContent ^ tilesContent.Keys
                                                                          );
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "短路工艺卡外框");
            }
            else
            {
                outFrame = new StringPair(new string[] { "块名" }, new string[] { "短路工艺卡外框" });
            }
            // Any date taken from the tiles is replaced by today's date in yyyy-MM-dd form.
            if (outFrame.Keys.Contains("日期")) outFrame.Remove("日期");
            outFrame.Add("日期", DateTime.Now.ToString("yyyy-MM-dd"));
            List<EntityPack> total_packpages = new List<EntityPack>();
            // The loop ends only as mpack.Pack takes lists out of short_ents or a failed page
            // drops the first one; every page shares the same outFrame instance and the same shift
            // bounds.
            while (short_ents.Count > 0)
            {
                EntityPack mpack = new EntityPack();
                mpack.outFrame = outFrame;
                mpack.minShift = new Point2d(26, 25.24);
                mpack.maxShift = new Point2d(201.44, 261);
                mpack.insertPoint = new Point2d(insertPoint.X, insertPoint.Y);
                // On failure the first card is dropped after the alert and packing retries with
                // the rest, so that card gets no page and insertPoint does not move.
                if (!mpack.Pack(short_ents))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(
                        string.Format("当前短路点超出短路工艺卡外框，请核查！")
                        );
                    if (short_ents.Count > 0) short_ents.RemoveAt(0);
                    continue;
                }

                total_packpages.Add(mpack);
                insertPoint -= new Vector3d(0, 300, 0);
            }
            // Page numbers run from 1 to n, and each page gets the final count, which is known
            // only once packing has finished.
            for (int i = 0; i < total_packpages.Count; i++)
            {
                total_packpages[i].SetPage(i + 1);
                total_packpages[i].TotalPage(total_packpages.Count);
            }
            return;
        }
    }
}
