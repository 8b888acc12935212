/*
 * Draws one spin card per wire group. Once the base precheck passes, 构成号 values from wireConstruct
 * are merged into wireContent by 线号, and SpinSheathWire splits the wires into groups using the jx
 * and JX prefixes. Each group then becomes a SeldanorSpinCard placed below the previous one and
 * kept in cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Fenbevia;


namespace Wire
{
    public class SeldanorSpinCards : SpinCards
    {
        /// <summary>
        /// Rows matched to wireContent on 线号 to supply 构成号.
        /// </summary>
        public  StringTable wireConstruct { set; get; }

        /// <summary>
        /// Passed unchanged to every card this class draws.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { set; get; }
        
        /// <summary>
        /// Adds no checks of its own; an empty string means the base checks passed.
        /// </summary>
        protected override string _precheck()
        {
            string status = base._precheck();
            if (status != "")
                return status;   
            return "";
        }

        /// <summary>
        /// Copies 构成号 from the first wireConstruct row with the same 线号 into each wireContent row,
        /// changing the rows in place; rows without a match stay as they are.
        /// </summary>
        private void _merge_wire_construct()
        {
            StringTable.Enumerator enumerator = wireContent.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string Code = enumerator.Current["线号"];
                StringPair item = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);

                // A row that already holds "构成号" keeps it.
                if (item != null && !enumerator.Current.Keys.Contains("构成号"))
                {
                    enumerator.Current.Add("构成号", item["构成号"]);
                }
            }
        }

        public override void Draw()
        {
            // A failed precheck prints a message and drawing stops.
            string tipInfo = this._precheck();
            if (tipInfo != "")
            {
                ed.WriteMessage("\n" + tipInfo);
                return;
            }

            this._merge_wire_construct();


            SpinSheathWire objOfnetCard = new SpinSheathWire();
            objOfnetCard.wireContent = wireContent;
            objOfnetCard.prefix = new List<string> { "jx", "JX" };
            objOfnetCard.SpinSheathGroup();
            // The first card goes at startPoint and each later one 100 units lower, so cards sit
            // at Y offsets 0, -100, -200 and so on.
            Autodesk.AutoCAD.Geometry.Point3d tmpInsert = startPoint + new Vector3d(0, 0, 0);

            // An exception from any group ends the loop and is shown in a message box instead of
            // propagating; cards drawn before it stay in cards and in the drawing.
            try
            {
                foreach (StringTable g in objOfnetCard.wireGroups)
                {
                    SpinCard objOfSpinCard = new SeldanorSpinCard();
                    objOfSpinCard.spinWire = g; //预分析的组电线
                    objOfSpinCard.tilesContent = this.tilesContent;
                    ((SeldanorSpinCard)objOfSpinCard).spinConstruct = this.spinConstruct;
                    ((SeldanorSpinCard)objOfSpinCard).dwgterminalData = this.dwgterminalData;
                    objOfSpinCard.insertPoint = tmpInsert + new Vector3d(0, 0, 0); //图框坐标
                    tmpInsert = tmpInsert + new Vector3d(0, -100, 0);
                    objOfSpinCard.Draw();
                    cards.Add(objOfSpinCard);
                }
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }


    }
}
