/*
 * Groups the wiring table through SpinSheathWire with the "ht" prefixes and draws one
 * BrarenixSheathCard per group, stacked 100 units apart downward from startPoint. Before grouping,
 * construct numbers from wireConstruct are copied into the wire rows. During drawing, the shared
 * tilesContent carries the running page number and the total page count into each card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;
using System.Windows.Forms;
using Aspose.Cells;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;


namespace Wire
{
    public class BrarenixSheathCards : SheathCards
    {

        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        protected override string _precheck() 
        {
            string ret = base._precheck();
            if (ret != "")
            {
                return ret;
            }
            return "";
            
        }

        /// <summary>
        /// Copies each wire row's construct number from the first wireConstruct row with the same
        /// "线号". Rows that already have "构成号", or that have no match, are left unchanged.
        /// </summary>
        private void _merge_wire_construct() 
        {
            IEnumerator<StringPair> ieSp = wireContent.GetEnumerator();
            while (ieSp.MoveNext())
            {
                String Code = ieSp.Current["线号"];

                StringPair sp = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (sp != null && !ieSp.Current.Keys.Contains("构成号"))
                {
                    ieSp.Current.Add("构成号", sp["构成号"]);

                }
                 
            }
        }


        public override void Draw()
        {
            string r = _precheck();
            if (r != "")
            {
                ed.WriteMessage("\n" + r);
                return;
            }
            _merge_wire_construct();
            SpinSheathWire ssw = new SpinSheathWire();
            ssw.wireContent = wireContent;
            ssw.prefix = new List<string> { "ht", "HT" };
            ssw.SpinSheathGroup();
            Point3d point = startPoint + new Vector3d(0, 0, 0);

            // These defaults are added only when missing. The page number is overwritten for each
            // card below, and the total is the group count, so three groups give "3".
            if (!tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Add("页码", "");
            }
            if (!tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Add("总页", ssw.wireGroups.Count.ToString());
            }
            int i = 0;
            try
            {
                foreach (StringTable iespt in ssw.wireGroups)
                {
                    i++;
                    // Every card receives the same tilesContent object, so the page number must be
                    // set right before that card's Draw reads it.
                    tilesContent["页码"] = i.ToString();
                    SheathCard fsc = new BrarenixSheathCard();
                    fsc.SheathWire = iespt;
                    fsc.tilesContent = tilesContent;
                    ((BrarenixSheathCard)fsc).spinConstruct = spinConstruct;
                    // Replaces the card's default column list; this one also lists "线径".
                    fsc.wireInfo = new List<string> {"构成号", "线号", "颜色", "线径", "裁线长度", "剥皮1", "端子1", "内刀高度1", "内刀宽度1",
                "外刀高度1", "外刀宽度1", "剥皮2", "端子2", "内刀高度2", "内刀宽度2", "外刀高度2", "外刀宽度2" }.ToList();
                    fsc.insertPoint = point + new Vector3d(0, 0, 0);
                    point = point + new Vector3d(0, -100, 0);

                    fsc.Draw();
                    cards.Add(fsc);



                }
            }

            catch (System.Exception e)
            {
                // A failing card stops the loop; cards already drawn stay in cards.
                MessageBox.Show("应用程序发生异常:" + e.Message);
            }
            
        }

    }
}
