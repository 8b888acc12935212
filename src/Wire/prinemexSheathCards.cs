/*
 * Draws one sheath process card for each sheath-wire group. After the base precheck,
 * SpinSheathWire groups wireContent by the ht/HT prefixes. Each group gets a PrinemexSheathCard
 * that shares the header data, analysis table, terminal table and color dictionary. Cards are
 * stacked 100 units apart downward from startPoint and collected in cards.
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
    public class PrinemexSheathCards : SheathCards
    {
        /// <summary>
        /// 串行工艺卡制作代码
        /// </summary>
        public override void Draw()
        {
            string errorInfo = _precheck();
            if (errorInfo != "")
            {
                ed.WriteMessage("\n" + errorInfo);
                return;
            }
            //首先为绞线分组,这里是护套线组
            SpinSheathWire ssw = new SpinSheathWire();
            ssw.wireContent = wireContent;
            ssw.prefix = new List<string> { "ht", "HT" };
            ssw.sourceContent = sourceContent;
            ssw.SpinSheathGroup();

            Point3d _startPoint = startPoint + new Vector3d(0, 0, 0);

            //大连工艺卡要在表格中给出页码与总页数
            if (tilesContent.Keys.Contains("页码") != true)
            {
                tilesContent.Add("页码", "");
            }
            if(tilesContent.Keys.Contains("总页")!=true)
            {
                // 总页 is set to the group count unless the caller already set it, and 页码 starts
                // empty.
                tilesContent.Add("总页", ssw.wireGroups.Count.ToString());
            }
            int i = 0;
            try
            {
                foreach (Fenbevia.StringTable st in ssw.wireGroups)
                {
                    i++;
                    // tilesContent is a single shared pair, so the page number must be set just
                    // before this card's Draw reads it. After the loop it holds the last page
                    // number.
                    tilesContent["页码"] = i.ToString();
                    SheathCard sheathCard = new PrinemexSheathCard();
                    sheathCard.SheathWire = st;
                    sheathCard.tilesContent = tilesContent;
                    ((PrinemexSheathCard)sheathCard).xxfxContent = xxfxContent;
                    ((PrinemexSheathCard)sheathCard).dwgterminalData = dwgterminalData;
                    ((PrinemexSheathCard)sheathCard).colorDict = colorDict;
                    sheathCard.insertPoint = _startPoint + new Vector3d(0, 0, 0);

                    //为下一个工艺卡移动到合适的位置
                    _startPoint += new Vector3d(0, -100, 0);
                    sheathCard.Draw();
                    cards.Add(sheathCard);
                }
            }
            catch (Exception ex)
            {
                // The first failing card stops the loop; cards drawn before it stay in the
                // drawing.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }
    }
}
