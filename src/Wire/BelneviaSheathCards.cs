/*
 * Builds sheath-wire process cards. BelneviaSheathCards checks the input, splits the wire table
 * into groups using the "ht"/"HT" prefixes, and creates one BelneviaSheathCard per group, stacked
 * downward. Each card turns its wires into numbered attribute keys, translates colour, terminal
 * and seal codes, and adds title-block fields, outer stripping values and the cut length. It then
 * inserts the "护套线工艺卡" block. All cards share one tilesContent object, and its page number is
 * rewritten before each card draws, so each card must draw before the next iteration changes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;

using System.Data;
using System.Data.OleDb;
using Fenbevia;

namespace Wire
{
    public class BelneviaSheathCard : SheathCard
    {
        /// <summary>
        /// Chooses the colour translation in _get_wire_info: "1" uses ecColorTrans2, "2" uses
        /// ecColorTrans, and any other value, including the empty default, leaves colours
        /// untouched.
        /// </summary>
        public string curys { get; set; }
        public WireColor colorDict { get; set; }
        public BelneviaSheathCard()
        {
            curys = "";
            // Order matters here: _get_wire_info edits values by index, so positions 5, 6, 9, 14
            // and 15 must stay at "防水栓1", "端子1", "颜色", "端子2" and "防水栓2".
            wireInfo = new string[] { "位置1", "孔位1", "位置2", "孔位2", "辅助1", "防水栓1", "端子1", "线号", "线种", "颜色", "线径", "剥皮1", "裁线长度", "剥皮2", "端子2", "防水栓2", "辅助2", "剪短尺寸1", "剪短尺寸2" }.ToList();
        }
        protected override StringPair _get_wire_info()
        {
            StringPair retValue;
            List<string> spinWireCopy;

            retValue = new StringPair();
            int i = 0;
            foreach (var item in SheathWire)
            {
                // The extracted values are used as a list aligned with wireInfo. Both the index
                // edits below and the key list built further down rely on that alignment.
                spinWireCopy = item ^ wireInfo;


                // Colour is translated only when a dictionary is set and the wire has a colour;
                // otherwise the raw value is kept.
                if (colorDict != null && spinWireCopy[9] != "")
                {
                    if (curys == "1")
                    {
                        spinWireCopy[9] = colorDict.ecColorTrans2(spinWireCopy[9]);
                    }
                    else if (curys == "2")
                    {
                        spinWireCopy[9] = colorDict.ecColorTrans(spinWireCopy[9]);
                    }
                }
                string newCode = "";
                // Each non-empty terminal or seal code is replaced through _get_dwgterminalcode
                // with the matching "端子" or "防水栓" category. Empty cells stay empty and trigger no
                // lookup.
                if (spinWireCopy[6] != "")
                {
                    newCode = "";
                    // 修改代码(dwg 中端子 -> 图中端子)
                    newCode = this._get_dwgterminalcode("端子", spinWireCopy[6]);
                    spinWireCopy[6] = newCode;

                }


                if (spinWireCopy[14] != "")
                {
                    newCode = "";
                    // 修改代码(dwg 中端子 -> 图中端子)
                    newCode = this._get_dwgterminalcode("端子", spinWireCopy[14]);
                    spinWireCopy[14] = newCode;
                }

                if (spinWireCopy[5] != "")
                {
                    newCode = "";
                    // 修改代码(dwg 中防水栓 -> 图中防水栓)
                    newCode = this._get_dwgterminalcode("防水栓", spinWireCopy[5]);
                    spinWireCopy[5] = newCode;
                }

                if (spinWireCopy[15] != "")
                {
                    newCode = "";
                    // 修改代码(dwg 中防水栓 -> 图中防水栓)
                    newCode = this._get_dwgterminalcode("防水栓", spinWireCopy[15]);
                    spinWireCopy[15] = newCode;
                }

                // The counter is incremented before the keys are built, so wire numbering starts
                // at 1.
                i++;
                // Keys are the wireInfo names renumbered per wire. A trailing "1" becomes the wire
                // number plus "A", a trailing "2" becomes the number plus "B", and other names get
                // the number appended. For the second wire, "位置1" gives "位置2A", "端子2" gives
                // "端子2B", "线号" gives "线号2" and "剪短尺寸1" gives "剪短尺寸2A".
                List<string> keys = wireInfo.Select(p =>
                {
                    if (p.Substring(p.Length - 1, 1) == "1")
                    {
                        return p.Substring(0, p.Length - 1) + i.ToString() + "A";
                    }
                    else if (p.Substring(p.Length - 1, 1) == "2")
                    {
                        return p.Substring(0, p.Length - 1) + i.ToString() + "B";
                    }
                    else
                    {
                        return p + i.ToString();
                    }
                }).ToList();

                // Each wire's pairs are appended to one combined StringPair, which later supplies
                // the block attributes.
                retValue += new StringPair(keys, spinWireCopy);
            }
            return retValue;
        }
        public override void Draw()
        {
            // An empty group is an error rather than a blank card; BelneviaSheathCards catches it
            // and shows the message in a message box.
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new System.Exception("护套线组内没有一根电线");
            }

            StringPair valuePair = _get_wire_info();

            // Title-block fields are merged after the wire fields, and only when the object exists
            // and has entries.
            if (tilesContent != null && tilesContent.Count != 0)
            {
                valuePair += tilesContent;
            }

            // 生产线束信息
            string wireGroupInfo = "";

            // The harness text is the number followed directly by the name with no separator, or
            // either one alone; number "A1" with name "B" gives "A1B". A "线束信息" value already in
            // the title block is kept.
            if (valuePair.Keys.Contains("线束编号") && valuePair["线束编号"] != "")
            {
                wireGroupInfo = valuePair["线束编号"];
            }

            if (valuePair.Keys.Contains("线束名称") && valuePair["线束名称"] != "")
            {
                if (wireGroupInfo != "")
                {
                    wireGroupInfo += valuePair["线束名称"];
                }
                else
                {
                    wireGroupInfo = valuePair["线束名称"];
                }
            }
            if (!valuePair.Keys.Contains("线束信息"))
            {
                valuePair.Add("线束信息", wireGroupInfo);
            }

            // Outer stripping values for both ends come from the analysis table through
            // _get_xxfx_sheath_infor, keyed by the shield stripping names.
            string xxfxInfor = _get_xxfx_sheath_infor("屏蔽外剥皮1");
            valuePair.Add("外被剥皮1", xxfxInfor);

            string xxfxInfor_ = _get_xxfx_sheath_infor("屏蔽外剥皮2");
            valuePair.Add("外被剥皮2", xxfxInfor_);

            // The group-wide cut length goes under the plain "裁线长度" key, separate from the
            // numbered per-wire keys such as "裁线长度1".
            string wireLength = _get_sheath_wire_length();
            valuePair.Add("裁线长度", wireLength);

            // Block name and zero insertion-point attributes travel with the values; the real
            // position is the insertPoint passed to InsertBlock.
            valuePair.Add("块名", "护套线工艺卡");
            valuePair.Add("插入点X", "0.0");
            valuePair.Add("插入点Y", "0.0");
            entitys.Add(AttribBlock.InsertBlock(valuePair, insertPoint));
        }
    }
    public class BelneviaSheathCards : SheathCards
    {

        public string curys { get; set; }

        /// <summary>
        /// Base checks run first and their message takes precedence. The analysis table is then
        /// required because each card reads its stripping values from it.
        /// </summary>
        protected override string _precheck()
        {
            string retValue = base._precheck();
            if (retValue != "")
            {
                return retValue;
            }

            if (xxfxContent == null || xxfxContent.Count == 0)
            {
                return "\n没有选中下线分析表";
            }

            return "";
        }
        public override void Draw()
        {
            string precheckValue = _precheck();
            if (precheckValue != "")
            {
                ed.WriteMessage("\n" + precheckValue);
                return;
            }
            // Wires are grouped by SpinSheathGroup using the "ht"/"HT" prefixes; each resulting
            // table becomes one card and one page.
            SpinSheathWire wireGroups = new SpinSheathWire();
            wireGroups.wireContent = wireContent;
            wireGroups.prefix = new string[] { "ht", "HT" }.ToList();
            wireGroups.SpinSheathGroup();

            Point3d inPoint = this.startPoint + new Vector3d(0, 0, 0);

            // "页码" and "总页" are removed and re-added so values left from an earlier run are
            // replaced. The total is the number of groups.
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
            }
            tilesContent.Add("页码", "");
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
            }
            tilesContent.Add("总页", wireGroups.wireGroups.Count.ToString());
            int pageNumb = 0;
            try
            {
                foreach (var wireTable in wireGroups.wireGroups)
                {
                    pageNumb++;
                    // Every card holds this same tilesContent object, and the page number is
                    // overwritten here just before each Draw merges it.
                    tilesContent["页码"] = pageNumb.ToString();

                    // The card is typed as SheathCard, so the Belnevia-only settings are assigned
                    // through casts.
                    SheathCard temp = new BelneviaSheathCard();
                    temp.SheathWire = wireTable;
                    temp.tilesContent = tilesContent;
                    (temp as BelneviaSheathCard).xxfxContent = this.xxfxContent;
                    (temp as BelneviaSheathCard).colorDict = this.colorDict;
                    (temp as BelneviaSheathCard).curys = this.curys;
                    temp.dwgterminalData = this.dwgterminalData;
                    temp.dwgfssData = this.dwgfssData;

                    // Cards stack downward 100 units apart; for example, the third card sits at
                    // startPoint minus (0, 200, 0).
                    temp.insertPoint = inPoint + new Vector3d(0, 0, 0);
                    inPoint = inPoint + new Vector3d(0, -100, 0);
                    temp.Draw();
                    // A card is added only after Draw returns, so a card that throws is not kept.
                    cards.Add(temp);
                }
            }
            catch (System.Exception e)
            {
                // Any exception stops the remaining groups; cards already drawn stay in cards.
                MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }
}
