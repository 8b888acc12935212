/*
 * Draws the twisted-wire cards for a wiring table, following the same steps as the sheath cards.
 * It runs the base precheck, copies 构成号 from wireConstruct into the shared wireContent rows, and
 * groups the rows with SpinSheathWire using the jx/JX prefixes. It then draws one SolmeniaSpinCard
 * per group, stacked downwards from startPoint. Unlike the sheath cards, it adds no page
 * attributes to the title pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class SolmeniaSpinCards : SpinCards
    {
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct {get; set;}

        protected override string _precheck()
        {
            string precheckResult = base._precheck();
            if (precheckResult != "")
            {
                return precheckResult;
            }
            return "";
        }

        /// <summary>
        /// Changes the shared wireContent rows in place; the sheath cards later read the same rows.
        /// Every row has to contain 线号. As in the sheath version, a row that already has 构成号
        /// keeps it.
        /// </summary>
        private void _merge_wire_construct()
        {
            //找到接线表中所有线号对应的构成号
            //构成业务上是一一对应的关系
            IEnumerator<StringPair> ss = wireContent.GetEnumerator();
            StringPair aa;
            while (ss.MoveNext())
            {
                string Code = ss.Current["线号"];
                // The first row with a matching 线号 wins, and that row must contain 构成号.
                aa = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"]==Code);
                if (aa != null && !ss.Current.Keys.Contains("构成号"))
                {
                    ss.Current.Add("构成号", aa["构成号"]);
                }
            }
        }

        public override void Draw()
        {
            // Precheck problems are reported and drawing stops.
            string prechechetResult = _precheck();
            if (prechechetResult != "")
            { ed.WriteMessage("\n" + prechechetResult); return; }

            //1.对于接线表添加构成号部分
            _merge_wire_construct();

            //2.调用绞线组类
            SpinSheathWire helper = new SpinSheathWire();
            helper.wireContent = wireContent;
            helper.prefix = new List<string>() { "jx", "JX" };

            helper.SpinSheathGroup();

            // Each card goes in at tempPoint, which then moves down 100: a start of (0,0) gives
            // (0,0), (0,-100), (0,-200).
            Point3d tempPoint = startPoint + new Vector3d(0,0, 0);
            try
            {
                foreach (StringTable oneGroup in helper.wireGroups)
                {
                    SpinCard card = new SolmeniaSpinCard();
                    card.spinWire = oneGroup;
                    // Every card gets the same tilesContent pair, unchanged between cards.
                    card.tilesContent = tilesContent;
                    (card as SolmeniaSpinCard).spinConstruct = spinConstruct;
                    card.insertPoint = tempPoint + new Vector3d(0, 0, 0);
                    tempPoint = tempPoint + new Vector3d(0, -100, 0);
                    card.Draw();
                    cards.Add(card);
                }
            }
            catch(System.Exception e)
            {
                // An exception stops the remaining groups, and cards drawn earlier remain in
                // cards.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }
}
