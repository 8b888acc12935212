/*
 * Groups the wiring rows with SpinSheathWire using the prefixes ht and HT, and draws one
 * ZalvevanSheathCard per group. Draw runs _precheck first, which adds the need for a non-empty
 * xxfx table to the base checks. If a check fails, Draw writes the reason to the editor and draws
 * nothing. Cards stack downward from startPoint, and the page fields in the shared tilesContent
 * are rewritten for each card.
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
    public class ZalvevanSheathCards : SheathCards
    {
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
            spinWire.prefix = new List<string> { "ht", "HT" };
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
                    // Every card gets the same tilesContent object. Each card draws right after
                    // its page fields are set, so it picks up its own number; with 3 groups the
                    // cards see 1/3, 2/3 and 3/3.
                    tilesContent["页码"] = i.ToString();
                    tilesContent["总页"] = spinWire.wireGroups.Count.ToString();
                    SheathCard sheathCard = new ZalvevanSheathCard();
                    sheathCard.SheathWire = tableInfo;
                    sheathCard.tilesContent = tilesContent;
                    ((ZalvevanSheathCard)sheathCard).xxfxContent = this.xxfxContent;
                    sheathCard.insertPoint = ptIns + new Vector3d(0, 0, 0);
                    // Each following card is placed 100 units lower.
                    ptIns += new Vector3d(0, -1 * 100, 0);
                    sheathCard.Draw();
                    cards.Add(sheathCard);
                }
            }
            catch (System.Exception e)
            {
                // An exception stops the remaining cards. Cards drawn before it stay in cards, but
                // the card that threw is not added.
                MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }
}
