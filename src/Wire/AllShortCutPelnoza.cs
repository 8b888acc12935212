/*
 * Lays out the short-circuit process cards. Draw collects the short and merge descriptions, sorts
 * them, and draws one ShortCutPelnoza per description; the first starts at the point returned by
 * _get_point and each next one sits 150 units to the right. Pack then gathers the entity lists of
 * the drawn cards into frame blocks named 短路工艺卡外框. The frames are stacked 300 units apart downward
 * from the same start point and numbered as pages. Pack reads curinsertpoint and _shortCuts as
 * Draw leaves them, so Draw must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    public class AllShortCutPelnoza:AllShortCut
    {
        #region 属性成员
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Start point saved by Draw for Pack to use; until Draw runs it is the default Point3d at
        /// the origin.
        /// </summary>
        public Point3d curinsertpoint { get; set; }
        #endregion

        #region 处理短路线信息
        /// <summary>
        /// Only builds the card's data and draws nothing. The wire-end table is taken from
        /// _wireEnds, which Draw fills through _extract_wire_ends before any card is built.
        /// </summary>
        protected override ShortCut _init_one_short(Fenbevia.StringTable wireContent, Fenbevia.StringTable sourceContent, Fenbevia.StringTable wireEnds, Fenbevia.StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut shortCut = new ShortCutPelnoza();
            shortCut.wireContent = wireContent;
            shortCut.sourceContent = sourceContent;
            shortCut.wireEnds = this._wireEnds;
            shortCut.shortDescrib = shortDescrib;
            shortCut.center = insertPoint;
            return shortCut;
        }
        #endregion

        #region 绘图方法
        public override void Draw()
        {
            //1.0 预处理数据信息
            _extract_wire_ends();
            Fenbevia.StringTable shortDescribTable = this._extract_short_describ();
            // Merge descriptions join the same table, so they are sorted and drawn in one run with
            // the short descriptions.
            shortDescribTable.AddRange(this._extract_merge_describ());

            Point3d startPoint = this._get_point();
            curinsertpoint = startPoint;
            Point2d initPoint = new Point2d(startPoint.X, startPoint.Y);
            if (shortDescribTable.Count() > 0)
            {
                //1.2 短路描述信息排序
                this.shortsSort(ref shortDescribTable);
                // The casts below hold because _init_one_short creates a ShortCutPelnoza.
                // colorDict and curys must be set before Draw, since the card reads them when it
                // writes wire text.
                foreach (Fenbevia.StringPair shortDescrib in shortDescribTable)
                {
                    //2.2 遍历单个短路信息，绘制短路工艺卡
                    ShortCut shortCut = this._init_one_short(this.wireContent, this.sourceContent, this._wireEnds, shortDescrib, initPoint);
                    ((ShortCutPelnoza)shortCut).colorDict = colorDict;
                    ((ShortCutPelnoza)shortCut).tilesContent = this.tilesContent;
                    ((ShortCutPelnoza)shortCut).dwgterminalData = this.dwgterminalData;
                    ((ShortCutPelnoza)shortCut).curys = curys;
                    shortCut.Draw();
                    this._shortCuts.Add(shortCut);
                    // Cards sit side by side: from a start of (0,0), the third card is placed at
                    // (300,0).
                    initPoint = initPoint + new Vector2d(150, 0);
                }
            }
        }

        public override void Pack()
        {
            //将所有工艺卡实体包装
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach(ShortCut sc in this._shortCuts)
            {
                entitys.Add(sc.entitys);
            }
            {
                Point3d curPoint = curinsertpoint;
                //外框块属性   
                Fenbevia.StringPair outFrame;
                if (tilesContent != null)
                {
                    // Frame attributes start from the title data. Its 块名 and insert-point keys are
                    // removed and 块名 is set to the frame block, so each frame's position comes
                    // from insertPoint.
                    outFrame = new Fenbevia.StringPair(tilesContent.Keys, tilesContent^tilesContent.Keys);
                    outFrame.Remove("块名");
                    outFrame.Remove("插入点X");
                    outFrame.Remove("插入点Y");
                    outFrame.Add("块名", "短路工艺卡外框");
                }
                else
                {
                    outFrame = new Fenbevia.StringPair(new string[]{"块名"},new string[]{"短路工艺卡外框"});
                }
                //循环打包对象
                List<Fenbevia.EntityPack> eps = new List<Fenbevia.EntityPack>();
                while (entitys.Count > 0)
                {
                    Fenbevia.EntityPack ep = new Fenbevia.EntityPack();
                    ep.outFrame = outFrame;
                    ep.minShift = new Point2d(10, -231.00);
                    ep.maxShift = new Point2d(200, -10);
                    ep.insertPoint = new Point2d(curPoint.X, curPoint.Y);
                    // entitys shrinks only through ep.Pack or this failure branch. The failure
                    // branch drops the first card's entities after the alert, so the loop keeps
                    // advancing.
                    if (ep.Pack(entitys) == false)
                    {
                        Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                        if (entitys.Count > 0)
                            entitys.RemoveAt(0);
                        continue;
                    }

                    eps.Add(ep);
                    // Each further frame is placed 300 units below the previous one.
                    curPoint = curPoint - new Vector3d(0, 300, 0);
                }
                // Page numbers are set once the frame count is known; with three frames they
                // become 1, 2 and 3, each of 3.
                for (int i = 0; i < eps.Count; i++)
                {
                    eps[i].SetPage(1 + i);
                    eps[i].TotalPage(eps.Count);
                }
            }
        }
        #endregion
    }
}
