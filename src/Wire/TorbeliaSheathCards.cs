/*
 * Builds sheath cards page by page. Once the base check passes, each wire row gets its "构成号" from
 * the construct table, SpinSheathWire groups the wires, and one TorbeliaSheathCard is drawn per
 * group, each 100 units below the last. The shared title data carries the page number and uses the
 * group count as the total. A failed check is written to the editor, and an exception while
 * drawing is shown in a message box, which leaves any cards already drawn in place.
 */
namespace Wire
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using Fenbevia;
    using Autodesk.AutoCAD.Windows;
    using System.Collections.Generic;
    using WinForm = System.Windows.Forms;

    public class TorbeliaSheathCards : SheathCards
    {
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        /// <summary>
        /// Passes the base message through unchanged; an empty string means the input can be drawn.
        /// </summary>
        protected override string _precheck()
        {
            string ModelStr = base._precheck();
            if (ModelStr != "")
            {
                return ModelStr;
            }
            else
            {
                return "";
            }            
        }

        /// <summary>
        /// Fills "构成号" on wire rows that lack it, taking the first construct row with the same
        /// "线号". Rows without a match, or that already hold a value, are left as they are.
        /// </summary>
        private void _merge_wire_construct()
        {
            var enu = wireContent.GetEnumerator();
            while (enu.MoveNext())
            {
                string Code = enu.Current["线号"];
                var result = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (result != null && (!enu.Current.Keys.Contains("构成号")))
                {
                    enu.Current.Add("构成号", result["构成号"]);
                }
            }
        }

        public override void Draw()
        {
            string error = _precheck();
            if (error != "")
            {
                ed.WriteMessage("\n" + error);
                return;
            }
            this._merge_wire_construct();
            SpinSheathWire txy = new SpinSheathWire();
            txy.wireContent = this.wireContent;
            txy.prefix = new List<string> { "ht", "HT" };
            txy.SpinSheathGroup();
            Point3d InsPt = this.startPoint + new Vector3d(0.0, 0.0, 0.0);
            // "页码" is reset to empty and "总页" is set to the group count. For example, 3 groups
            // give "总页" = "3", and the loop then sets the pages to "1", "2" and "3".
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
                tilesContent.Add("页码", "");
            }
            else
            {
                tilesContent.Add("页码", "");
            }
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
                tilesContent.Add("总页", txy.wireGroups.Count.ToString());
            }
            else
            {
                tilesContent.Add("总页", txy.wireGroups.Count.ToString());
            }
            int fy = 0;
            try
            {
                foreach (var item in txy.wireGroups) // 按花线数量分页
                {                
                    fy++;
                    tilesContent["页码"] = fy.ToString();
                    
                    TorbeliaSheathCard cssc = new TorbeliaSheathCard();
                    cssc.SheathWire = item;
                    cssc.tilesContent = tilesContent;
                    cssc.spinConstruct = this.spinConstruct;
                    cssc.insertPoint = InsPt + new Vector3d(0.0, 0.0, 0.0);
                    InsPt += new Vector3d(0.0, -100.0, 0.0);

                    // Drawn inside the loop while "页码" still holds this card's number, since every
                    // card is given the same tilesContent.
                    cssc.Draw();
                    cards.Add(cssc);
                }
            }
            catch (Exception ex)
            {
                WinForm.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

    }
}
