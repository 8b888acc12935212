/*
 * Draws the sheath-wire cards for a wiring table. After the base precheck, it copies each wire's
 * 构成号 from wireConstruct into wireContent. SpinSheathWire then splits the rows into groups using
 * the ht/HT prefixes, and one SolmeniaSheathCard is drawn per group, each 100 units below the
 * previous one. The title pair gets 页码 and 总页 entries, with 页码 rewritten before each card is
 * drawn.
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
    public class SolmeniaSheathCards:SheathCards
    {
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        protected override string _precheck()
        {
            // Only the base checks apply, and any non-empty message makes Draw stop after printing
            // it.
            string precheckResult = base._precheck();
            if (precheckResult != "")
            {
                return precheckResult;
            }
            return "";
        }

        private void _merge_wire_construct()
        {
            //找到接线表中所有线号对应的构成号
            //构成业务上是一一对应的关系
            IEnumerator<StringPair> ss = wireContent.GetEnumerator();
            StringPair aa;
            while (ss.MoveNext())
            {
                string Code = ss.Current["线号"];
                aa = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                // A match fills 构成号 only when the row lacks it. A value already present, such as
                // one added by the spin cards working on the same wireContent, is kept.
                if (aa != null && (!ss.Current.Keys.Contains("构成号")))
                {
                    ss.Current.Add("构成号", aa["构成号"]);
                }
            }
        }

        public override void Draw()
        {
            string prechechetResult = _precheck();
            if (prechechetResult != "")
            { ed.WriteMessage("\n" + prechechetResult); return; }

            //1.对于接线表添加构成号部分
            _merge_wire_construct();

            //2.按照绞线组调用 护套线组类
            SpinSheathWire helper = new SpinSheathWire();
            helper.wireContent = wireContent;
            helper.prefix = new List<string>() { "ht", "HT" };

            helper.SpinSheathGroup();

            Point3d tempPoint = startPoint + new Vector3d(0, 0, 0);
            if (!tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Add("页码", "");
            }
            if (!tilesContent.Keys.Contains("总页"))
            {
                // 总页 is the number of groups, so 3 groups give "3"; an existing 总页 is left as is.
                tilesContent.Add("总页", (helper.wireGroups.Count).ToString());
            }

            int pageNumber = 0;
            try
            {
                foreach (StringTable oneGroup in helper.wireGroups)
                {
                    pageNumber++;
                    // Every card receives this one tilesContent pair, so 页码 must be set right
                    // before card.Draw merges it in. Cards 1, 2 and 3 get 页码 1, 2 and 3.
                    tilesContent["页码"] = pageNumber.ToString();
                    SheathCard card = new SolmeniaSheathCard();
                    card.SheathWire = oneGroup;
                    card.tilesContent = tilesContent;
                    (card as SolmeniaSheathCard).spinConstruct = spinConstruct;
                    // Example: a start point of (0,0) puts cards at (0,0), (0,-100), (0,-200).
                    card.insertPoint = tempPoint + new Vector3d(0, 0, 0);
                    tempPoint = tempPoint + new Vector3d(0, -100, 0);
                    card.Draw();
                    cards.Add(card);
                }
            }
            catch (System.Exception e)
            {
                // An exception ends the loop. Cards drawn before it stay in cards, and the message
                // is shown in a dialog.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }
}
