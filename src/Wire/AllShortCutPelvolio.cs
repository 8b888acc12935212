/*
 * Lays out one short-circuit process card per short point, then packs the drawn cards into
 * numbered outer frames. Draw builds one list from the short descriptions and the merge
 * descriptions. For each entry it creates a ShortCutPelvolio through _init_one_short, hands it the
 * shared color, title, wire-analysis and short tables, draws it and keeps it in _shortCuts. Pack
 * must run after Draw, because it reads the entity lists those cards collected. It fills frames
 * stacked downward and then stamps each frame with its page number and the page total.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.Colors;
using Newtonsoft.Json;
using System.Windows.Forms;
namespace Wire
{
    public class AllShortCutPelvolio : AllShortCut
    {
        /// <summary>
        /// Handed unchanged to every card that Draw creates.
        /// </summary>
        public WireColor colorDict
        {
            get;
            set;
        }

        protected List<ShortCut> _mshortCuts { get; set; }

        /// <summary>
        /// 初始化单个短路
        /// </summary>
        /// <param name="wireContent"></param>
        /// <param name="sourceContent"></param>
        /// <param name="wireEnds"></param>
        /// <param name="shortDescrib"></param>
        /// <returns></returns>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            // Returns a ShortCutPelvolio, so Draw can cast the result back to that type to set its
            // extra fields.
            ShortCut sc = new ShortCutPelvolio();
            sc.wireContent = wireContent;
            sc.sourceContent = sourceContent;
            sc.wireEnds = _wireEnds;
            sc.shortDescrib = shortDescrib;
            // center gets the same X and Y that Draw later also sets as the card's 3D insertPoint.
            sc.center = insertPoint;
            return sc;
        }

        public override void Draw()
        {
            _extract_wire_ends();
            StringTable pointsToPins = _extract_short_describ();

            // Merge descriptions are appended after the short descriptions, so merged points get
            // the later page numbers.
            pointsToPins.AddRange(_extract_merge_describ());

            Point3d insertPoint = _get_point();
            Point2d pos = new Point2d(insertPoint.X, insertPoint.Y);

            // If the page keys are present, they are reset to empty before the loop writes each
            // card's own values.
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
                tilesContent.Add("页码", "");
            }

            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
                tilesContent.Add("总页", "");
            }

            int k = 0;
            foreach (var item in pointsToPins)
            {
                k++;

                // tilesContent is one object shared by every card, so these values only come out
                // right because each card draws at once, before the next pass overwrites them;
                // three cards read 1/3, 2/3 and 3/3.
                tilesContent["页码"] = k.ToString();
                tilesContent["总页"] = pointsToPins.Count.ToString();

                ShortCut sc = _init_one_short(wireContent, sourceContent, _wireEnds, item, pos);
                ((ShortCutPelvolio)sc).colorDict = colorDict;
                ((ShortCutPelvolio)sc).tilesContent = tilesContent;
                ((ShortCutPelvolio)sc).xxfxContent = xxfxContent;
                ((ShortCutPelvolio)sc).shortContent = shortContent;
                ((ShortCutPelvolio)sc).insertPoint = new Point3d(pos.X, pos.Y, 0.0) + new Vector3d(0.0, 0.0, 0.0);
                sc.Draw();
                _shortCuts.Add(sc);

                // Cards sit side by side, each 230 units right of the previous one.
                pos += new Vector2d(230.0, 0.0);
            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> entis = new List<List<ObjectId>>();
            foreach (var item in _shortCuts)
            {
                entis.Add(item.entitys);
            }

            Point3d startPoint = _get_point();
            // The frame's attributes come from the first source row that has customer code,
            // harness name and product code; without such a row the frame gets only a block name.
            StringPair pf = sourceContent.Find(p => { return p.Keys.Contains("客户编码") && p.Keys.Contains("线束名称") && p.Keys.Contains("产品编码"); });
            if (pf != null)
            {
                // Rebuilt as a new StringPair from the row's keys and the values returned for
                // them; then the insertion point keys are dropped and the block name is replaced
                // with the frame block.
                pf = new StringPair(pf.Keys, pf ^ pf.Keys);
                pf.Remove("块名");
                pf.Remove("插入点X");
                pf.Remove("插入点Y");
                pf.Add("块名", "结合图工艺卡外框");
            }
            else
                pf = new StringPair(new string[] { "块名" }, new string[] { "结合图工艺卡外框" });

            List<EntityPack> lep = new List<EntityPack>();
            // The loop relies on ep.Pack taking the lists it places out of entis; when Pack fails,
            // the first list is dropped after the alert so the loop still moves on.
            while (entis.Count > 0)
            {
                EntityPack ep = new EntityPack();

                ep.outFrame = pf;
                // These two shifts bound a region 210 units wide and 290 units tall, relative to
                // the frame's insertion point.
                ep.minShift = new Point2d(5.0, -295.0);
                ep.maxShift = new Point2d(215.0, -5.0);
                ep.vertShift = new Point2d(0.0, 5.0);
                ep.insertPoint = new Point2d(startPoint.X, startPoint.Y);

                if (!ep.Pack(entis))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (entis.Count > 0)
                        entis.RemoveAt(0);
                    continue;
                }

                lep.Add(ep);
                // Each further frame is placed 300 units below the previous one.
                startPoint -= new Vector3d(0.0, 300.0, 0.0);
            }

            for (int i = 0; i < lep.Count; i++)
            {
                // Pages run from 1 to n in frame order, and each page also gets the total n.
                lep[i].SetPage(1 + i);
                lep[i].TotalPage(lep.Count);
            }
        }
    }
}
