/*
 * Lays out a row of short-circuit cards and then packs them into framed pages. Draw gathers the
 * wire ends and the short and merge descriptions, creates one ShortCutObvobex per description,
 * gives each the shared colour table and tile content, draws it and stores it in _shortCuts. Pack
 * must run after Draw: it reads each stored card's entities, fits them into EntityPack frames
 * stacked downward, then stamps page number, work code and total page count on every frame.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wire
{
    public class AllShortCutObvobex:AllShortCut
    {
        public WireColor colorDict
        {
            get;
            set;
        }
        protected List<ShortCut> _mshortCuts
        {
            get;
            set;
        }
        /// <summary>
        /// Always returns a ShortCutObvobex, which is what lets Draw cast the result to set
        /// colorDict and tilesContent.
        /// </summary>
        protected override ShortCut _init_one_short(Fenbevia.StringTable wireContent, Fenbevia.StringTable sourceContent,Fenbevia.StringTable wireEnds, Fenbevia.StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut newShort = new ShortCutObvobex();
            newShort.wireContent = wireContent;
            newShort.sourceContent = sourceContent;
            newShort.wireEnds = _wireEnds;
            newShort.shortDescrib = shortDescrib;
            newShort.center = insertPoint;
            return newShort;
        }
        public override void Draw()
        {
            _extract_wire_ends();
            // Merge descriptions are appended after the short descriptions, so their cards come
            // last in the row.
            Fenbevia.StringTable shortDescrible= _extract_short_describ();
            shortDescrible.AddRange(_extract_merge_describ());
            Point3d startPoint = _get_point();
            Point2d insertPoint=new Point2d(startPoint.X,startPoint.Y);
            ShortCut singleShort;
            // Cards are placed 200 units apart along X from the picked point, e.g. the third card
            // sits at startX + 400.
            foreach (Fenbevia.StringPair describ in shortDescrible)
            {
                singleShort = _init_one_short(wireContent, sourceContent, _wireEnds, describ, insertPoint);
                
                ((ShortCutObvobex)singleShort).colorDict = colorDict;
                ((ShortCutObvobex)singleShort).tilesContent=this.tilesContent;
                singleShort.Draw();
                _shortCuts.Add(singleShort);
                insertPoint = insertPoint + new Vector2d(200, 0);
            }
        }
        public override void Pack()
        {
            //打包后每一列内为一张卡   
            List<List<ObjectId>> totalEntitys = new List<List<ObjectId>>();
            foreach (ShortCut singleShort in _shortCuts)
            {
                totalEntitys.Add(singleShort.entitys);
            }
            //增加框体，定义框体格式
            Point3d insertPoint = _get_point();
            Fenbevia.StringPair outFrame;
            if (tilesContent != null)
            {
                // The frame carries every key of tilesContent with its value, minus the block name
                // and the insert coordinates, and the block name is then replaced by the fixed
                // frame block name.
                outFrame = new Fenbevia.StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "压接图外框");
            }
            else
            {
                outFrame = new Fenbevia.StringPair(new string[] { "块名" }, new string[] { "压接图外框" });
            }
            //放入列表
            int index = 0;
            List<Fenbevia.EntityPack> packs = new List<Fenbevia.EntityPack>();
            Fenbevia.EntityPack singlePack;
            // The loop ends only when totalEntitys is empty, so it depends on EntityPack.Pack
            // taking away the lists it places; on failure the first list is dropped so the loop
            // still advances.
            while (totalEntitys.Count > 0)  
            {
                singlePack = new Fenbevia.EntityPack();
                singlePack.outFrame=outFrame;
                singlePack.minShift = new Point2d(0, -176.7);
                singlePack.maxShift = new Point2d(280, -17.8);
                singlePack.insertPoint = new Point2d(insertPoint.X, insertPoint.Y);
                if(!singlePack.Pack(totalEntitys))
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (totalEntitys.Count > 0)
                    {
                        totalEntitys.RemoveAt(0);
                    }
                }
                else
                {
                    packs.Add(singlePack);
                    insertPoint = insertPoint - new Vector3d(0, 300, 0);
                }
            }

            //修改插入块页数与对应工作内容
            for (index = 0; index < packs.Count; index++)
            {
                packs[index].SetPage(index + 1);
                packs[index].SetWorkCode(index + 1);
                packs[index].TotalPage(packs.Count);
            }
        }
    }
}
