/*
 * Draws one twisted-wire card for each group. After the precheck, SpinSheathWire groups
 * wireContent by the jx/JX prefixes. Each group gets a PrinemexSpinCard with the shared header
 * data, placed 100 units below the previous card and collected in cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using Exception = System.Exception;

namespace Wire
{
    public class PrinemexSpinCards : SpinCards
    {
        /// <summary>
        /// Adds no checks of its own: it returns the base message, or an empty string when the base
        /// check passes.
        /// </summary>
        protected override string _precheck()
        {
            string msg = base._precheck();
            if (msg != "")
            {
                return msg;
            }


            return "";
        }

        public override void Draw()
        {
            string errorInfo = _precheck();
            if (errorInfo != "")
            {
                ed.WriteMessage("\n" + errorInfo);
                return;
            }

            //绞线分组
            SpinSheathWire ssw = new SpinSheathWire();
            ssw.wireContent = wireContent;
            ssw.prefix = new List<string> { "jx", "JX" };
            ssw.sourceContent = sourceContent;
            ssw.SpinSheathGroup();

            Point3d _startPoint = startPoint + new Vector3d(0, 0, 0);
            try
            {
                if (ssw.wireGroups.Count() > 0)
                {
                    foreach (Fenbevia.StringTable st in ssw.wireGroups)
                    {
                        SpinCard spinCard = new PrinemexSpinCard();
                        spinCard.spinWire = st;
                        spinCard.tilesContent = tilesContent;
                        spinCard.insertPoint = _startPoint + new Vector3d(0, 0, 0);

                        //为下一个工艺卡移动到合适的位置
                        _startPoint += new Vector3d(0, -100, 0);
                        spinCard.Draw();
                        cards.Add(spinCard);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error stops the remaining groups and is shown in a message box instead of
                // propagating.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

    }
}
