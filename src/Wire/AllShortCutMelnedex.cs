/*
 * Draws the Melnedex short-cut cards and then lays them out on numbered card frames. Draw reads
 * the wire ends, the splice rows and the merge rows. For each row it builds a ShortCutMelnedex,
 * passes it the colour table, terminal data and curys value, and draws it. Splice cards are stored
 * in _shortCuts and merge cards in _mshortCuts. Pack then hands each non-empty list to
 * PackOperating under its own card title. Pack reads _mshortCuts, which only Draw creates, so Draw
 * has to run before Pack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Melnedex variant of the short-cut set; splice cards and co-crimp (merge) cards are drawn and
    /// packed as two separate lists.
    /// </summary>
    public class AllShortCutMelnedex : AllShortCut
    {
        protected List<ShortCut> _mshortCuts;
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Builds one card from a description row. The card's wire ends come from this instance's
        /// _wireEnds field, not from the wireEnds argument, so _extract_wire_ends must already have
        /// run.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut rst = new ShortCutMelnedex();
            rst.wireContent = wireContent;
            rst.sourceContent = sourceContent;
            rst.wireEnds = this._wireEnds;
            rst.shortDescrib = shortDescrib;
            rst.center = insertPoint;
            return rst;
        }
        public override void Draw()
        {
            // This must run before any card is built, because _init_one_short copies _wireEnds
            // into each card.
            _extract_wire_ends();
            StringTable sh_table = _extract_short_describ();
            StringTable mr_table = _extract_merge_describ();
            Point3d insertPoint = _get_point();
            Point2d insert2d = new Point2d(insertPoint.X, insertPoint.Y);
            if (sh_table.Count() > 0)
            {
                foreach (StringPair sh in sh_table)
                {
                    // The factory returns the ShortCut base type, so the Melnedex-only properties
                    // are set through casts. They are set before Draw because the card's drawing
                    // methods read colorDict, dwgterminalData and curys.
                    ShortCut oneShort = this._init_one_short(this.wireContent, this.sourceContent, this._wireEnds, sh, insert2d);
                    (oneShort as ShortCutMelnedex).colorDict = this.colorDict;
                    (oneShort as ShortCutMelnedex).dwgterminalData = this.dwgterminalData;
                    (oneShort as ShortCutMelnedex).curys = this.curys;
                    oneShort.Draw();
                    this._shortCuts.Add(oneShort);
                    // Cards are placed 150 units apart along X. The same insert2d carries on into
                    // the merge loop, so with two splice rows the first merge card starts 300
                    // units right of the base point.
                    insert2d = insert2d + new Vector2d(150, 0);
                }
            }
            // This list is created anew on every Draw. Pack needs it to be non-null.
            _mshortCuts = new List<ShortCut>();
            if (mr_table.Count() > 0)
            {
                foreach (StringPair mr in mr_table)
                {
                    ShortCut oneShort = this._init_one_short(this.wireContent, this.sourceContent, this._wireEnds, mr, insert2d);
                    (oneShort as ShortCutMelnedex).colorDict = this.colorDict;
                    (oneShort as ShortCutMelnedex).dwgterminalData = this.dwgterminalData;
                    (oneShort as ShortCutMelnedex).curys = this.curys;
                    oneShort.Draw(); ;
                    this._mshortCuts.Add(oneShort);
                    insert2d = insert2d + new Vector2d(150, 0);
                }
            }
        }
        public override void Pack()
        {
            if (this._shortCuts.Count() > 0)
            {
                // Each list gets its own card title. PackOperating writes the title into the
                // frame's 工艺卡名称 field.
                this.PackOperating(this._shortCuts, "打卡点工艺卡");
            }
            //兼容共压的卡片

            if (this._mshortCuts.Count() > 0)
            {
                this.PackOperating(this._mshortCuts, "共压工艺卡");
            }
        }

        /// <summary>
        /// Spreads the cards' entity groups over as many frames as needed. Frames are stacked
        /// downward from the base point and are numbered once all of them are filled.
        /// </summary>
        public void PackOperating(List<ShortCut> _shortCuts, string name)
        {
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach (ShortCut shortCut in _shortCuts)
            {
                entitys.Add(shortCut.entitys);
            }

            Point3d basePoint = this._get_point();
            // The frame's attribute data comes from the first source row that has the 客户编码, 线束名称
            // and 产品编码 keys.
            StringPair picData = this.sourceContent.Find(
                p => p.Keys.Contains("客户编码") && p.Keys.Contains("线束名称") && p.Keys.Contains("产品编码")
            );
            if (picData != null)
            {
                // Rebuilds the pair from that row's keys and values. It then drops the block name
                // and insertion point keys and sets the frame block name.
                picData = new StringPair(picData.Keys, picData ^ picData.Keys);
                picData.Remove("块名");
                picData.Remove("插入点X");
                picData.Remove("插入点Y");
                picData.Add("块名", "打卡共压工艺卡外框");
            }
            else
            {
                // With no matching row, the frame gets only its block name.
                picData = new StringPair(new string[] { "块名" }, new string[] { "打卡共压工艺卡外框" });
            }
            if (name != "")
            {
                // Removing before adding replaces any title that is already there.
                picData.Remove("工艺卡名称");
                picData.Add("工艺卡名称", name);
            }
            int i;
            List<Fenbevia.EntityPack> entsPacks = new List<Fenbevia.EntityPack>();
            // The loop stops only once entitys is empty. This method itself removes a group only
            // after a failed pack.
            while (entitys.Count > 0)
            {
                Fenbevia.EntityPack entsPack = new EntityPack();
                entsPack.outFrame = picData;
                // These offsets from insertPoint are the bounds handed to EntityPack for placing
                // groups inside the frame.
                entsPack.minShift = new Point2d(25, -245);
                entsPack.maxShift = new Point2d(205, -20);
                entsPack.insertPoint = new Point2d(basePoint.X, basePoint.Y);
                if (!entsPack.Pack(entitys))
                {
                    // On a failed pack an alert is shown and the first group is dropped, so the
                    // loop can still move on.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (entitys.Count > 0)
                    {
                        entitys.RemoveAt(0);
                    }
                }
                else
                {
                    entsPacks.Add(entsPack);
                    // Each filled frame moves the next one 300 units lower.
                    basePoint = basePoint - new Vector3d(0, 300, 0);
                }
            }
            // Page numbers start at 1, and every frame is given the final page total.
            for (i = 0; i < entsPacks.Count; i++)
            {
                entsPacks[i].SetPage(i + 1);
                entsPacks[i].TotalPage(entsPacks.Count);
            }
        }
    }
}
