/*
 * Produces the sheath-wire cards. After a base precheck, construct numbers from the separate
 * construct table are copied into the wiring rows. SpinSheathWire then splits the rows into groups
 * using the prefixes ht and HT. One SeldanorSheathCard is drawn per group, stacked downward from
 * startPoint, with page numbers set in the shared title data.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Wire
{
    public class SeldanorSheathCards : SheathCards
    {
        public Fenbevia.StringTable wireConstruct { get; set; }   // 单线构成号与护套线构成号的对应表
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; } // 绞线构成

        protected override string _precheck()
        {
            // Only the base class checks run; their message is returned unchanged, or empty when
            // they pass.
            string mseg = base._precheck();
            if (mseg != "") { return mseg; }

            return "";
        }

        private void _merge_wire_construct() // 单线构成号只导出的接线表中并没有，整合到接线表中
        {
            IEnumerator<Fenbevia.StringPair> wc = this.wireContent.GetEnumerator();
            while (wc.MoveNext())
            {
                string Code = wc.Current["线号"];
                // The first construct-table row with the same 线号 is used.
                Fenbevia.StringPair tp = this.wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (tp != null)
                {
                    // An existing 构成号 on the wire row is never overwritten; otherwise the value is
                    // added to the row in place.
                    if (!wc.Current.Keys.Contains("构成号"))
                    {
                        wc.Current.Add("构成号", tp["构成号"]);
                    }
                }
            }
        }

        public override void Draw()
        {
            string mseg = this._precheck();
            // The message is printed and drawing stops, e.g. on an empty wiring table.
            if (mseg != "")
            {
                this.ed.WriteMessage("\n" + mseg);
                return;
            }

            _merge_wire_construct();

            SpinSheathWire spinSheathWire = new SpinSheathWire();
            spinSheathWire.wireContent = this.wireContent;
            spinSheathWire.prefix = new string[] { "ht", "HT" }.ToList();
            spinSheathWire.SpinSheathGroup();

            Autodesk.AutoCAD.Geometry.Point3d insertPoint = this.startPoint + new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 0);

            if (!tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Add("页码", "");
            }
            // A 总页 already present in the title data is kept; otherwise it is set to the number of
            // groups.
            if (!tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Add("总页", spinSheathWire.wireGroups.Count.ToString());
            }

            int i = 0;

            try
            {
                foreach (Fenbevia.StringTable sw in spinSheathWire.wireGroups)
                {
                    i++;
                    // Every card shares the same tilesContent object, so the page number is
                    // overwritten here and read by that card's Draw before the next group changes
                    // it.
                    tilesContent["页码"] = i.ToString();

                    SeldanorSheathCard sheathCard = new SeldanorSheathCard();
                    sheathCard.SheathWire = sw;
                    sheathCard.tilesContent = this.tilesContent;
                    sheathCard.spinConstruct = this.spinConstruct;

                    sheathCard.dwgterminalData = this.dwgterminalData;

                    sheathCard.insertPoint = insertPoint + new Vector3d(0, 0, 0);
                    // Cards are spaced 100 units apart downward, with the first at startPoint.
                    insertPoint = insertPoint + new Autodesk.AutoCAD.Geometry.Vector3d(0, -100, 0);
                    sheathCard.Draw();
                    this.cards.Add(sheathCard);
                }

            }
            catch (System.Exception videException)
            {
                // An exception stops the loop, but cards drawn before it remain in cards.
                MessageBox.Show("应用程序发生异常:" + videException.Message);
            }
        }
    }
}
