/*
 * Groups the wiring rows with SpinSheathWire using the prefixes jx and JX, and draws one
 * ZalvevanSpinCard per group. Draw calls _precheck first and stops with an editor message if the
 * base checks fail or the xxfx table is empty. Cards stack 100 units apart downward from
 * startPoint. The shared tilesContent has its page fields renumbered for each card, and every card
 * receives the xxfx table for its spin lookups.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Fenbevia;

namespace Wire
{
    public class ZalvevanSpinCards : SpinCards
    {
        public StringTable wireConstruct { get; set; }

        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        protected override string _precheck()
        {
            // The base checks run first, and an empty string means every check passed.
            string result = base._precheck();
            if (result != "")
            {
                return result;
            }

            if (xxfxContent == null || xxfxContent.Count == 0)
            {
                return "\n没有选中下线分析表";
            }

            return "";
        }

        //重写
        public override void Draw()
        {
            string drop_reason = _precheck();
            //0 precheck is faild.
            if (drop_reason != "")
            {
                ed.WriteMessage("\n" + drop_reason);
                return;
            }

            SpinSheathWire spinWire = new SpinSheathWire();
            spinWire.wireContent = this.wireContent;
            spinWire.prefix = new List<string> { "jx", "JX" };
            spinWire.SpinSheathGroup();

            //点定义到第一个插入点
            Point3d ptIns = startPoint + new Vector3d(000, 0000, 0);
            // Any existing 页码 and 总页 entries are blanked before numbering starts.
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
                tilesContent.Add("页码", "");
            }
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
                tilesContent.Add("总页", "");
            }
            int i = 0;
            try
            {
                foreach (StringTable tableInfo in spinWire.wireGroups)
                {
                    i++;
                    // Every card shares this tilesContent and draws right after its page fields
                    // are set; with 2 groups the cards read 1/2 and 2/2.
                    tilesContent["页码"] = i.ToString();
                    tilesContent["总页"] = spinWire.wireGroups.Count.ToString();
                    SpinCard spinCard = new ZalvevanSpinCard();
                    spinCard.spinWire = tableInfo;
                    ((ZalvevanSpinCard)spinCard).xxfxContent = xxfxContent;
                    spinCard.tilesContent = tilesContent;
                    spinCard.insertPoint = ptIns + new Vector3d(0, 0, 0);
                    // Each following card is placed 100 units lower.
                    ptIns += new Vector3d(0, -1 * 100, 0);
                    spinCard.Draw();
                    cards.Add(spinCard);
                }
            }
            catch (System.Exception e)
            {
                // An exception ends the loop. Only cards that finished Draw were added to cards.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }
}
