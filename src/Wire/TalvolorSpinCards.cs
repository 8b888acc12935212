/*
 * Draws the twisted-wire cards for a whole harness. Draw runs the precheck, groups the wires
 * through SpinSheathWire, and builds one TalvolorSpinCard per group, copying in the shared tables
 * the card needs. Cards are stacked 100 units apart and collected in cards. Pack reads those
 * cards, so it must run after Draw. It packs each card's entities into numbered outer frames
 * placed 230 units apart, starting 320 units right of startPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 定制工艺图生成
    /// </summary>
    public class TalvolorSpinCards : SpinCards
    {
        //颜色字典
        public WireColor colorDict { get; set; }
        //分叉长度
        public double fccd { get; set; }
        public StringTable dwgdxData { get; set; }
        public StringTable wcpgcContent { get; set; }

        protected override string _precheck()
        {
            // Any non-empty message from the base check is returned, and Draw then stops.
            string check = base._precheck();
            if (check != "")
                return check;
            return "";
        }

        public override void Draw()
        {
            string check = _precheck();
            // A failed precheck is reported and drawing stops.
            if (check != "")
            {
                ed.WriteMessage("\n" + check);
                return;
            }
            SpinSheathWire ssw = new SpinSheathWire();
            ssw.wireContent = wireContent;
            // Wire-number prefixes handed to the grouping step, in both cases.
            ssw.prefix = new List<string>() { "jx", "JX" };
            ssw.SpinSheathGroup();
            Point3d insertPnt = this.startPoint + new Vector3d(0, 0, 0);
            try
            {
                foreach (StringTable spinWire in ssw.wireGroups)
                {
                    // Every table must be set before card.Draw, because the card's wire processing
                    // reads them.
                    SpinCard card = new TalvolorSpinCard();
                    card.spinWire = spinWire;
                    card.tilesContent = this.tilesContent;
                    ((TalvolorSpinCard)card).colorDict = this.colorDict;
                    ((TalvolorSpinCard)card).dwgterminalData = this.dwgterminalData;
                    ((TalvolorSpinCard)card).sourceContent = this.sourceContent;
                    ((TalvolorSpinCard)card).xxfxContent = this.xxfxContent;
                    ((TalvolorSpinCard)card).dwgdxData = this.dwgdxData;
                    ((TalvolorSpinCard)card).fccd = this.fccd;
                    ((TalvolorSpinCard)card).wcpgcContent = this.wcpgcContent;
                    card.insertPoint = insertPnt + new Vector3d(0, 0, 0);
                    // Each next card is placed 100 units below the previous one.
                    insertPnt = insertPnt + new Vector3d(0, -100, 0);
                    card.Draw();
                    this.cards.Add(card);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> allpack = new List<List<ObjectId>>();
            foreach (SpinCard card in this.cards)
            {
                allpack.Add(card.entitys);
            }
            StringPair pregcInfo;
            if (tilesContent != null)
            {
                // The frame gets a copy of the title attributes, minus block name and insertion
                // point, under the 绞线工艺卡外 block. Without a title row, only the block name is set.
                pregcInfo = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                pregcInfo.Remove("块名");
                pregcInfo.Remove("插入点X");
                pregcInfo.Remove("插入点Y");
                pregcInfo.Add("块名", "绞线工艺卡外");
            }
            else
            {
                pregcInfo = new StringPair(new List<string>() { "块名" }, new List<string>() { "绞线工艺卡外" });
            }
            //外框所需打包
            int i = 0;
            List<EntityPack> allprecardEp = new List<EntityPack>();
            Point3d firstPoint = new Point3d(this.startPoint.X + 320, this.startPoint.Y, this.startPoint.Z);
            // Each pass fills one frame page 230 units below the last. A failed Pack alerts and
            // stops adding pages.
            while (allpack.Count > 0)
            {
                EntityPack pregcEP = new EntityPack();
                pregcEP.outFrame = pregcInfo;
                pregcEP.minShift = new Point2d(4.9, -175.1);
                pregcEP.maxShift = new Point2d(285.7, -15.1);
                pregcEP.insertPoint = new Point2d(firstPoint.X, firstPoint.Y);
                if (!pregcEP.Pack(allpack))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                    break;
                }
                allprecardEp.Add(pregcEP);
                firstPoint = firstPoint - new Vector3d(0, 230, 0);
            }
            //预加工视图多页处理
            for (i = 0; i < allprecardEp.Count; i++)
            {
                // Page numbers are set only after all frames exist, so the total is known.
                // Example: 3 frames give pages 1, 2 and 3, each with total 3.
                allprecardEp[i].SetPage(1 + i);
                allprecardEp[i].TotalPage(allprecardEp.Count);
            }
        }
    }
}
