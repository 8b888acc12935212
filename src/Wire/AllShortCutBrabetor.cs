/*
 * Builds the short-circuit process cards for a drawing and then groups them into paged outer
 * frames. Draw asks for two construct tables, extracts the wire ends and two descriptor lists, and
 * turns each descriptor into a ShortCutBrabetor card placed along one row, filling _shortCuts
 * first and _mshortCuts second. Pack reads both lists, so it must run after Draw. It passes each
 * non-empty list with its category label to PackOperating, which fits the cards' entities into
 * EntityPack frames stacked downward and numbers their pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
namespace Wire
{
    public class AllShortCutBrabetor : AllShortCut
    {
        public WireColor colorDict { get; set; }
        public StringTable wireConstruct; //---------0606新增项
        public StringTable shortcutConstruct; //---------0606新增项
        /// <summary>
        /// Creates one card from a descriptor and a position, and stores its sequence number and
        /// category label so both kinds of card can come from this factory.
        /// </summary>
        protected  override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint, int shortnum, string leibie)
        {
            ShortCut OneShort = new ShortCutBrabetor();
            OneShort.wireContent = wireContent;
            OneShort.sourceContent = sourceContent;
            OneShort.wireEnds = this._wireEnds;
            OneShort.shortDescrib = shortDescrib;
            OneShort.center = insertPoint;
            OneShort.curshortnum = shortnum;//--0807新增
            OneShort.curleibie = leibie;//--0807新增
            return OneShort;
        }
        protected List<ShortCut> _mshortCuts { get; set; }
        
        public override void Draw()
        {
            //截取单支线和短路点构成号表
            try { wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表"); } catch { wireConstruct = new StringTable(); }
            try { shortcutConstruct = TableProcess.ParseDrawingTable("\n请框选短路点构成号表"); } catch { shortcutConstruct = new StringTable(); }
            this._extract_wire_ends();
            StringTable suoyinbiao = this._extract_short_describ();
            // Both loops advance the same pt2, so the merge cards continue the row after the first
            // kind. Each card starts 150 units right of the one before it, for example at x, x+150
            // and x+300.
            Point3d PiontTemp = this._get_point();
            Point2d pt2 = new Point2d(PiontTemp.X, PiontTemp.Y);
            if (suoyinbiao.Count() > 0)
            {
                foreach (StringPair dayou in suoyinbiao)
                {
                    // The counter goes up before it is used, so each card gets the number after
                    // the one drawn last.
                    this.shortnum++;
                    this.leibie = "打卡";
                    // The cast holds because the factory always creates a ShortCutBrabetor. The
                    // shared tables and title data are handed over before the card draws itself.
                    ShortCutBrabetor twoTests = (ShortCutBrabetor)_init_one_short(this.wireContent, this.sourceContent, this._wireEnds, dayou, pt2, this.shortnum, this.leibie);
                    twoTests.colorDict = this.colorDict;
                    twoTests.wireConstruct = this.wireConstruct;
                    twoTests.shortcutConstruct = this.shortcutConstruct;
                    twoTests.tilesContent = this.tilesContent; //---------0709新增
                    twoTests.Draw();
                    this._shortCuts.Add(twoTests);
                    pt2 = pt2 + new Vector2d(150, 0);
                }
            }
            //mshort
            this._mshortCuts = new List<ShortCut>();
            StringTable mshortnumlist = this._extract_merge_describ();
            if (mshortnumlist.Count() > 0)
            {
                foreach (StringPair dayou in mshortnumlist)
                {
                    // Merge cards use their own counter, so their numbering runs separately from
                    // the first kind.
                    this.mshortnum++;
                    this.leibie = "共压";
                    ShortCutBrabetor twoTests = (ShortCutBrabetor)_init_one_short(this.wireContent, this.sourceContent, this._wireEnds, dayou, pt2, this.mshortnum, this.leibie);
                    twoTests.colorDict = this.colorDict;
                    twoTests.wireConstruct = this.wireConstruct;
                    twoTests.shortcutConstruct = this.shortcutConstruct;
                    twoTests.tilesContent = this.tilesContent; //---------0709新增
                    twoTests.Draw();
                    this._mshortCuts.Add(twoTests);
                    pt2 = pt2 + new Vector2d(150, 0);
                }
            }
        }
        public override void Pack()
        {
            if (this._shortCuts.Count() > 0)
            {
                // Each list becomes its own set of frames under its own category, so the two kinds
                // never share a frame.
                PackOperating(this._shortCuts, "中接点压接");
            }
            if (this._mshortCuts.Count() > 0)
            {
                PackOperating(this._mshortCuts, "端子共压");
            }
        }
        public void PackOperating(List<ShortCut> _shortCuts, string name)
        {
            List<List<ObjectId>> _pack_route = new List<List<ObjectId>>();
            foreach (ShortCut one in _shortCuts)
            {
                _pack_route.Add(one.entitys);
            }
            Point3d basePoint = this._get_point();
            StringPair seppkuang;
            if (this.tilesContent != null)
            {
                // Without title data the frame gets only its block name. With title data, the
                // title values are kept but the block name and insertion point are replaced, so
                // the frame uses the fixed outer block and takes its position from the packing
                // below.
                seppkuang = new StringPair(this.tilesContent.Keys, this.tilesContent ^ this.tilesContent.Keys);//从表头信息分离出短路外框
                seppkuang.Remove("块名");
                seppkuang.Remove("插入点X");
                seppkuang.Remove("插入点Y");
                seppkuang.Add("块名", "短路工艺卡外");
            }
            else
            {
                seppkuang = new StringPair(new string[] { "块名" }, new string[] { "短路工艺卡外" });
            }
            if (name != "")
            {
                seppkuang.Remove("类别");//若有“类别”项，则替换掉表头中的“类别”项
                seppkuang.Add("类别", name);
            }
            int i = 0;
            List<EntityPack> packs = new List<EntityPack>();
            // The loop ends only when _pack_route is empty, so it relies on each successful Pack
            // taking its routes out of the list. When Pack fails, the first route is dropped with
            // an alert so the loop can move on.
            while (_pack_route.Count > 0)
            {
                EntityPack eachPack = new EntityPack();
                eachPack.outFrame = seppkuang;
                eachPack.minShift = new Point2d(9.11, -240.18); //工艺卡左、下与短路点最小空间
                eachPack.maxShift = new Point2d(250, 0);
                eachPack.insertPoint = new Point2d(basePoint.X, basePoint.Y);   //第一个短路点分隔表插入点
                if (eachPack.Pack(_pack_route))
                {
                    packs.Add(eachPack);
                    basePoint = basePoint - new Vector3d(0, 300, 0); //工序卡之间的间隔                      
                }
                else
                {
                    Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (_pack_route.Count > 0) _pack_route.RemoveAt(0);
                }
            }
            // Pages are numbered only after every frame exists, so each frame knows the total;
            // three frames become pages 1, 2 and 3 of 3.
            for (i = 0; i < packs.Count; i++)
            {
                packs[i].SetPage(1 + i);
                packs[i].TotalPage(packs.Count);
            }
        }
    }
}
