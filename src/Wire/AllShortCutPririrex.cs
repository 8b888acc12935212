/*
 * Builds the short-circuit process cards and the co-crimp cards from the drawing's tables, then
 * packs them into framed, numbered pages. Draw asks the user to select a construction table and
 * extracts wire ends, short-circuit descriptions and merge descriptions. It then draws one
 * ShortCutPririrex per description in a single row to the right of a picked point. Pack must run
 * after Draw, because _mshortCuts is only created there. Pack hands each card list to
 * PackOperating, which fills page frames from a second picked point and then numbers the pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    //按线工艺卡差异处理
    public class AllShortCutPririrex : AllShortCut
    {
        //附属构成号处理
        public StringTable wireConstruct;

        public WireColor colorDict { get; set; }

        /// <summary>
        /// Holds the cards built from merge descriptions, kept apart from _shortCuts so they are
        /// packed under their own card name.
        /// </summary>
        protected List<ShortCut> _mshortCuts { get; set; }

        /// <summary>
        /// The card's wireEnds comes from the _wireEnds field, which Draw fills through
        /// _extract_wire_ends before any card is built.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut result = new ShortCutPririrex();
            result.wireContent = wireContent;
            result.sourceContent = sourceContent;
            result.wireEnds = _wireEnds;
            result.shortDescrib = shortDescrib;
            result.center = insertPoint;
            return result;
        }

        public override void Draw()
        {
            // If selecting or parsing the table fails, wireConstruct is left as an empty table, so
            // drawing carries on without construction numbers.
            try
            {
                //框选构成表
                wireConstruct = Fenbevia.TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                //防止报错
                wireConstruct = new StringTable();
            }

            //提取线端的值
            this._extract_wire_ends();
            //提取短路线数据
            var doscribs = this._extract_short_describ();
            var mehs = this._extract_merge_describ();

            // Cards are spaced 150 units apart along X, and merged cards continue the same row;
            // with two short descriptions and one merged one, the cards sit at X offsets 0, 150
            // and 300.
            var tempPoint = _get_point();
            var insertPoint = new Point2d(tempPoint.X, tempPoint.Y);
            if (doscribs.Count() > 0)
            {
                foreach (var p in doscribs)
                {
                    ShortCut sc;
                    sc = _init_one_short(wireContent, sourceContent, _wireEnds, p, insertPoint);
                    ((ShortCutPririrex)sc).colorDict = this.colorDict;
                    ((ShortCutPririrex)sc).wireConstruct = this.wireConstruct;
                    sc.Draw();
                    _shortCuts.Add(sc);

                    insertPoint += new Vector2d(150, 0);
                }
            }
            // 对合并的短路线进行绘制
            _mshortCuts = new List<ShortCut>();
            if (mehs.Count() > 0)
            {
                foreach (var p in mehs)
                {
                    ShortCut sc;
                    sc = _init_one_short(wireContent, sourceContent, _wireEnds, p, insertPoint);
                    ((ShortCutPririrex)sc).colorDict = this.colorDict;
                    ((ShortCutPririrex)sc).wireConstruct = this.wireConstruct;
                    sc.Draw();
                    _mshortCuts.Add(sc);

                    insertPoint += new Vector2d(150, 0);
                }
            }
        }

        public override void Pack()
        {
            //装配打卡工艺卡外框
            if (_shortCuts.Count() > 0)
            {
                PackOperating(_shortCuts, "打卡点工艺卡");
            }
            if (_mshortCuts.Count() > 0)
            {
                PackOperating(_mshortCuts, "共压工艺卡");
            }
        }

        public void PackOperating(List<ShortCut> _shortCuts, string name)
        {
            List<List<ObjectId>> allDrwaings = new List<List<ObjectId>>();

            foreach (var p in _shortCuts)
            {
                allDrwaings.Add(p.entitys);
            }

            var startPoint = _get_point();

            // The first source row with any customer, harness, product or vehicle key supplies the
            // page frame's values; its block name and insertion point are then replaced with the
            // frame block's.
            var outFrame = sourceContent.Find(p => p.Keys.Contains("客户编码") ||
                p.Keys.Contains("线束名称") ||
                p.Keys.Contains("产品编码") ||
                p.Keys.Contains("车型"));

            //准备数据
            if (outFrame != null)
            {
                outFrame = new StringPair(outFrame.Keys, outFrame ^ outFrame.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "打卡共压工艺卡外框");
            }
            else
            {
                outFrame = new StringPair(new string[] { "块名" }, new string[] { "打卡共压工艺卡外框" });
            }

            // A non-empty name replaces the card-name field, so the same frame data can title both
            // card kinds.
            if (name != "")
            {
                outFrame.Remove("工艺卡名称");
                outFrame.Add("工艺卡名称", name);
            }

            List<EntityPack> workshortCuts = new List<EntityPack>();
            // The loop ends only once allDrwaings is empty. When a page cannot be packed, an alert
            // is shown and the first remaining drawing is dropped so the loop still makes
            // progress.
            while (allDrwaings.Count > 0)
            {
                var p = new EntityPack();
                // Every page shares the same outFrame instance.
                p.outFrame = outFrame;
                p.minShift = new Point2d(25, -245);
                p.maxShift = new Point2d(205, -20);
                p.insertPoint = new Point2d(startPoint.X, startPoint.Y);

                if (!p.Pack(allDrwaings))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (allDrwaings.Count > 0)
                    {
                        allDrwaings.RemoveAt(0);
                    }
                }
                else
                {
                    workshortCuts.Add(p);
                    // Each packed page sits 300 units below the previous one.
                    startPoint += new Vector3d(0, -300, 0);
                }
            }

            // Pages are numbered only after packing, because the total is known only then; three
            // pages get 1, 2 and 3, each with a total of 3.
            for (int i = 0; i < workshortCuts.Count; i++)
            {
                workshortCuts[i].SetPage(1 + i);
                workshortCuts[i].TotalPage(workshortCuts.Count);
            }
        }
    }
}
