/*
 * Splits the loaded wire rows into twisted-wire groups, draws one BrabetorSpinCard per group down
 * a column, and then packs the drawn cards into numbered outer frames. Draw must run before Pack,
 * since Pack works from the cards list that Draw fills. Before grouping, each wire row without a
 * 构成号 takes it from the wireConstruct row with the same 线号.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class BrabetorSpinCards:SpinCards
    {
        public Fenbevia.StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        protected override string _precheck()
        {
            string pc = base._precheck();
            if (pc != "")
            {
                return pc;
            }
            return "";
        }
        /// <summary>
        /// Only rows that have no 构成号 are filled, and rows with no matching 线号 in wireConstruct are
        /// left as they are.
        /// </summary>
        private void _merge_wire_construct()
        {
            foreach (Fenbevia.StringPair wc in this.wireContent)
            {
                string Code = wc["线号"];
                Fenbevia.StringPair cons = this.wireConstruct.Find(p=>p.Keys.Contains("线号")&&p["线号"]==Code);
                if (cons != null && !wc.Keys.Contains("构成号"))
                {
                    wc.Add("构成号", cons["构成号"]);
                }
            }
        }
        public override void Draw()
        {
            string msg = this._precheck();
            // A precheck message is printed and drawing stops.
            if (msg != "")
            {
                ed.WriteMessage("\n" + msg);
                return;
            }

            this._merge_wire_construct();
            SpinSheathWire wireGrouper = new SpinSheathWire();
            wireGrouper.wireContent = wireContent;
            // The prefixes jx and JX are handed to the grouper, which produces the wire groups
            // iterated below.
            wireGrouper.prefix = new List<string> { "jx", "JX" };
            wireGrouper.SpinSheathGroup();

            Point3d start_point = this.startPoint + new Vector3d(0, 0, 0);
            try
            {
                SpinCard cardMain;
                foreach (Fenbevia.StringTable wireGroup in wireGrouper.wireGroups)
                {
                    cardMain = new BrabetorSpinCard();
                    cardMain.spinWire = wireGroup;
                    cardMain.tilesContent = this.tilesContent;
                    ((BrabetorSpinCard)cardMain).spinConstruct = this.spinConstruct;
                    cardMain.wireInfo = new List<string> { "线号", "端子1", "端子2", "颜色1", "颜色2","构成号" };

                    cardMain.insertPoint = start_point + new Vector3d(0, 0, 0);
                    // Each card is placed 100 units below the previous one.
                    start_point = start_point + new Vector3d(0, -100, 0);
                    cardMain.Draw();
                    this.cards.Add(cardMain);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
        
        public override void Pack()
        {
            List<List<ObjectId>> packs = new List<List<ObjectId>>();
            foreach (SpinCard card in this.cards)
            {
                packs.Add(card.entitys);
            }
            Fenbevia.StringPair outFrame;
            if (this.tilesContent != null)
            {
                // The frame copies the title content without its block name and insert point, then
                // names the outer frame block.
                outFrame = new Fenbevia.StringPair(this.tilesContent.Keys, this.tilesContent ^ this.tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "山东时风绞线工艺卡外");
            }
            else
            {
                outFrame = new Fenbevia.StringPair(new[] { "块名" }, new[] { "山东时风绞线工艺卡外" });
            }

            int i = 0;
            List<Fenbevia.EntityPack> packers = new List<Fenbevia.EntityPack>();
            Autodesk.AutoCAD.Geometry.Point3d pack_insert = new Point3d(this.startPoint.X, this.startPoint.Y, this.startPoint.Z);
            // The loop ends only when packs is empty or a Pack call fails, so Pack is relied on to
            // take the lists it places out of packs. Each frame accepts shifts from (0, -260) to
            // (210, 0), and each next page starts 300 units lower.
            while (packs.Count > 0)
            {
                var p = new Fenbevia.EntityPack();
                p.outFrame = outFrame;
                p.minShift = new Point2d(0 * 74, -26 * 10);
                p.maxShift = new Point2d(21 * 10, 0 * 74);
                p.insertPoint = new Point2d(pack_insert.X, pack_insert.Y);
                if (p.Pack(packs) == false)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                    break;
                }
                packers.Add(p);

                pack_insert = pack_insert - new Vector3d(0, 2 * 150, 0);
            }
            // Pages are numbered from 1 only after all are packed, so each one carries its own
            // number and the final page count.
            for (i = 0; i < packers.Count; i++)
            {
                packers[i].SetPage(1 + i);
                packers[i].TotalPage(packers.Count);
            }
        }
    }
}
