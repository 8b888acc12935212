/*
 * Builds the short-circuit process cards for a harness. Draw reads a user-picked drawing table
 * into xxfxContent, gathers the short-point descriptions and the merge descriptions, and draws one
 * ShortCutIxnotix per description, each placed 300 units to the right of the previous one. Pack
 * then takes each drawn cut's entity list, fits the lists onto as many outer frames as needed and
 * numbers the pages. Pack only sees the cuts that Draw added to _shortCuts, so Draw must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class AllShortCutIxnotix : AllShortCut
    {
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Copies the table contents, the description, the centre point and the running number onto
        /// a new ShortCutIxnotix. The caller still sets the Ixnotix-only fields (colours, title
        /// fields, totals, drawing table) before calling Draw.
        /// </summary>
        protected override ShortCut _init_one_short(Fenbevia.StringTable wireContent, Fenbevia.StringTable sourceContent, Fenbevia.StringTable wireEnds, Fenbevia.StringPair shortDescrib, Point2d insertPoint, int shortnum)
        {
            ShortCut shortCut = new ShortCutIxnotix();
            shortCut.wireContent = wireContent;
            shortCut.sourceContent = sourceContent;
            shortCut.wireEnds = _wireEnds;
            shortCut.shortDescrib = shortDescrib;
            shortCut.center = insertPoint;
            shortCut.curshortnum = shortnum;

            return shortCut;
       }

        public override void Draw()
        {
            xxfxContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选下线表");
            _extract_wire_ends();
            Fenbevia.StringTable shortDescribs = _extract_short_describ();
            shortDescribs.AddRange(_extract_merge_describ());
            Point3d basePoint = _get_point();
            Point2d insertPoint = new Point2d(basePoint.X, basePoint.Y);
            // allcut is counted before the loop because every cut writes the same total into its
            // total-page field. shortnum is incremented before each use, so the first cut gets one
            // more than the value shortnum held on entry.
            int allcut = shortDescribs.Count();

            foreach (Fenbevia.StringPair shortDesc in shortDescribs)
            {
                shortnum += 1;
                ShortCut onecut = _init_one_short(wireContent, sourceContent, _wireEnds, shortDesc, insertPoint, shortnum);
                ((ShortCutIxnotix)onecut).colorDict = colorDict;
                ((ShortCutIxnotix)onecut).tilesContent = tilesContent;
                ((ShortCutIxnotix)onecut).allcuts = allcut;
                ((ShortCutIxnotix)onecut).xxfxContent = xxfxContent;
                onecut.Draw();
                _shortCuts.Add(onecut);
                insertPoint += new Vector2d(300, 0);

            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> entityGroups = new List<List<ObjectId>>();
            foreach (ShortCut shortCut in _shortCuts)
            {
                entityGroups.Add(shortCut.entitys);
            }
            Point3d insertPoint = _get_point();      //初始化工艺卡外形片的插入位置
            Fenbevia.StringPair outFrame;
            // The outer frame reuses the title-block fields from tilesContent but drops its block
            // name and insertion coordinates, then names its own frame block. Without
            // tilesContent, the frame carries only the block name.
            if (tilesContent != null)
            {
                outFrame = new Fenbevia.StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "短路工艺卡外框");
            }
            else
            {
                outFrame = new Fenbevia.StringPair(new string[] { "块名" }, new string[] { "短路工艺卡外框" });
            }

            List<Fenbevia.EntityPack> processCards = new List<Fenbevia.EntityPack>();
            while (entityGroups.Count > 0)
            {
                Fenbevia.EntityPack processCard = new Fenbevia.EntityPack();
                processCard.outFrame = outFrame;
                // Each frame covers 210 units to the right of its insert point and 290 units down
                // from it.
                processCard.minShift = new Point2d(0, -290); //确定左下角坐标和右上角坐标
                processCard.maxShift = new Point2d(210, 0);
                processCard.vertShift = new Point2d(0, 10);
                processCard.insertPoint = new Point2d(insertPoint.X, insertPoint.Y);
                // When the remaining groups cannot be placed in a new frame, that frame is not
                // kept and no page is produced for it.
                if (!processCard.Pack(entityGroups))
                {
                    Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    //万一图很差就会死循环，所以此种情况弹窗后有限移除一个短路点
                    if (entityGroups.Count > 0)
                    {
                        entityGroups.RemoveAt(0);
                    }
                }
                else 
                {
                    processCards.Add(processCard);
                    // The next frame goes 300 units lower, 10 more than the frame's 290-unit
                    // height, so pages do not overlap.
                    insertPoint -= new Vector3d(0, 300, 0);
                }
            }

            // Page numbers are set only after every frame exists, because the total is known only
            // then. For example, three frames become 1/3, 2/3 and 3/3.
            for (int iP = 0; iP < processCards.Count; iP++)
            {
                processCards[iP].SetPage(1 + iP);
                processCards[iP].TotalPage(processCards.Count);
            }
        }
    }
}
