/*
 * Draws one short-circuit card per short or merge description, then lays the cards out on frame
 * pages. Draw must run before Pack: it reads the wire ends, creates each card through
 * _init_one_short at a point that moves 200 units right per card, and adds every drawn card to
 * _shortCuts. Pack reads _shortCuts and hands the cards' entity lists to EntityPack objects one
 * page at a time, each page 300 units below the last. It numbers the pages only once all of them
 * are known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    //@设计思路：  1、对单个短路点表进行拆分   2、将短路工艺卡绘制到图面上   3、对图面上的图框进行排版

    /// <summary>
    /// 绘制所有的短路表   新绘制代码
    /// </summary>
    public class AllShortCutBelratia : AllShortCut
    {
        /// <summary>
        /// Colour mapping that Draw hands to each card it creates.
        /// </summary>
        public WireColor colorDict { get; set; }
        protected List<ShortCut> _mshortCuts { get; set; }


        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent,
                                                StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut worker = new ShortCutBelratia();
            worker.wireContent = wireContent;
            worker.sourceContent = sourceContent;
            worker.wireEnds = _wireEnds;
            worker.shortDescrib = shortDescrib;
            worker.center = insertPoint;

            return worker;
        }

        public override void Draw()
        {
            // Runs first because _init_one_short gives each card _wireEnds.
            _extract_wire_ends();
            StringTable _shortSplit = this._extract_short_describ();
            // Short descriptions come first and merge descriptions after them, so the cards are
            // drawn from left to right in that order.
            _shortSplit.AddRange(this._extract_merge_describ());
            Point3d _start = this._get_point();
            Point2d _point2d = new Point2d(_start.X, _start.Y);

            foreach (StringPair item in _shortSplit)
            {
                // The casts depend on _init_one_short always creating ShortCutBelratia.
                ShortCut _atom = this._init_one_short(this.wireContent, this.sourceContent, this._wireEnds, item, _point2d);     //真正的绘制核心！
                ((ShortCutBelratia)_atom).colorDict = colorDict;
                ((ShortCutBelratia)_atom).tilesContent = this.tilesContent;

                _atom.Draw();
                _shortCuts.Add(_atom);
                _point2d += new Vector2d(200, 0);       //X向增加200       没有做检测是否绘制合法。    
            }
        }

        /// <summary>
        /// 排布图框
        /// </summary>
        public override void Pack()
        {
            List<List<ObjectId>> lstS = new List<List<ObjectId>>();
            foreach (var item in this._shortCuts)
            {
                lstS.Add(item.entitys);
            }

            Point3d start = this._get_point() ;

            StringPair outFrame;


            if (tilesContent != null)
            {
                // Keeps the title fields but replaces the block name and insertion point keys, so
                // every page uses the fixed card block whatever tilesContent held.
                outFrame = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "康木短路工艺卡");
            }
            else
            {
                outFrame = new StringPair(new[] { "块名" }, new[] { "康木短路工艺卡" });
            }

            int index = 0;

            List<EntityPack> packs = new List<EntityPack>();

            // The loop ends only when lstS is empty. When a page cannot be filled, an alert is
            // shown and the first card's entities are dropped, so the next attempt starts with the
            // remaining cards.
            while (lstS.Count > 0)
            {
                EntityPack pack = new EntityPack();
                pack.outFrame = outFrame;   //带块名tilesContent

                //左下点和大卡内左下点挨着。
                pack.minShift = new Point2d(50.2, -170.1);
                //右上点和大卡内右上点挨着
                pack.maxShift = new Point2d(282.0, -29.4);

                pack.insertPoint = new Point2d(start.X, start.Y);
                if (pack.Pack(lstS) == false)       //可能会出现塞不下场景
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (lstS.Count > 0)
                        lstS.RemoveAt(0);
                }
                else
                {
                    packs.Add(pack);
                    start = start - new Vector3d(0, 300, 0);
                }
            }
            // Numbering waits for the loop because each page needs the final count: with three
            // pages they get page and work code 1, 2 and 3, and a total of 3.
            for (index = 0; index < packs.Count; index++)
            {
                packs[index].SetPage(1 + index);
                packs[index].SetWorkCode(1 + index);
                packs[index].TotalPage(packs.Count);
            }
        }
    }
}
