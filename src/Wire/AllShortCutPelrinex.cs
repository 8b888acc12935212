/*
 * Lays out a row of short-cut diagrams, one per short description, then packs them into numbered
 * frame pages. Draw collects the descriptions from _extract_short_describ and
 * _extract_merge_describ. It builds a ShortCutPelrinex for each one, gives it the shared
 * colorDict, draws it and stores it in _shortCuts. Pack then reads the entity lists of those
 * stored short cuts, so Draw must run first. Pages start at the point _get_point returns and each
 * further page sits 300 units lower.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core;

using System.Linq;
using System;
using System.Collections.Generic;

namespace Wire
{
    public class AllShortCutPelrinex : AllShortCut
    {

        public WireColor colorDict {get;set;}

        protected List<ShortCut> _mshortCuts{get;set;}




        /// <summary>
        /// Builds a ShortCutPelrinex from one description. Its wire ends come from this instance's
        /// _wireEnds field, which Draw fills through _extract_wire_ends before it calls this
        /// method.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut temp = new ShortCutPelrinex();
            temp.wireContent = wireContent;
            temp.sourceContent = sourceContent;
            temp.wireEnds = this._wireEnds;
            temp.shortDescrib = shortDescrib;
            temp.center = insertPoint;
            return temp;
        }

        public override void Draw()
        {
            _extract_wire_ends();

            StringTable shortDescribs = _extract_short_describ();
            shortDescribs.AddRange(_extract_merge_describ());

            Point3d point3 = this._get_point();
            Point2d insertPoint = new Point2d(point3.X, point3.Y);
            foreach (StringPair st in shortDescribs)
            {
                // The cast that follows this call works because _init_one_short returns a
                // ShortCutPelrinex. Every short cut receives the same colorDict.
                ShortCut temp = _init_one_short(this.wireContent, this.sourceContent, this._wireEnds, st, insertPoint);
                ((ShortCutPelrinex)(object)temp).colorDict = colorDict;
                temp.Draw();
                this._shortCuts.Add(temp);
                // Each diagram is placed 150 units right of the previous one. With three
                // descriptions the centers are at x, x+150 and x+300, where x comes from
                // _get_point.
                insertPoint += new Vector2d(150.0, 0.0);
            }
        }



        public override void Pack()
        {
            //工艺卡纵向放置，一页一夹打印
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach (ShortCut s in this._shortCuts)
            {
                entitys.Add(s.entitys);
            }
            Point3d nextInsert = this._get_point();

            //取得外框的数据
            StringPair frame = this.sourceContent.Find(p => p.Keys.Contains("图号") || p.Keys.Contains("线束名称") || p.Keys.Contains("产品编码"));
            if (frame != null)
            {
                frame = new StringPair(frame.Keys, frame ^ frame.Keys);
                frame.Remove("块名");
                frame.Remove("插入点X");
                frame.Remove("插入点Y");
                frame.Add("块名", "铰接工艺卡外框");
            }
            else
            {
                string[] keys1 = new string[] { "块名" };
                frame = new StringPair(keys1, new string[] { "铰接工艺卡外框" });
            }
            List<EntityPack> packs = new List<EntityPack>(); 
            // The loop ends only when entitys is empty, so each successful Pack must remove the
            // lists it placed. When Pack fails, the first remaining list is dropped and the loop
            // retries at the same insertion point, so an oversized short cut is skipped and
            // packing continues.
            while (entitys.Count > 0)
            {
                //根据坐标放置这些图元，如果越界，弹出窗口，并跳过当前图元
                EntityPack oneOne = new EntityPack();
                oneOne.outFrame = frame;
                oneOne.minShift = new Point2d(5, -245);
                oneOne.maxShift = new Point2d(205, -5);
                oneOne.insertPoint = new Point2d(nextInsert.X, nextInsert.Y);
                if (oneOne.Pack(entitys) == false)
                {
                    AcAp.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (entitys.Count > 0)
                        entitys.RemoveAt(0);
                    continue;
                }
                packs.Add(oneOne);
                // Each filled page moves the next page 300 units down.
                nextInsert = nextInsert - new Vector3d(0, 300, 0);
            }
            //画页码
            for (int j = 0; j < packs.Count; j++)
            {
                packs[j].SetPage(1 + j);
                packs[j].TotalPage(packs.Count);
            }
        }
    }
}
