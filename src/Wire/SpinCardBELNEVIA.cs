/*
 * Builds twisted-wire process cards. BelneviaSpinCards checks the input, groups the wire table
 * using the "jx"/"JX" prefixes and creates one BelneviaSpinCard per group, stacked 100 units
 * apart. All cards share one tilesContent whose page number is rewritten before each card draws.
 * Each card turns its wires into numbered attribute keys with translated colour, terminal and seal
 * codes, and adds harness text and three twist values read from the analysis table. It then
 * inserts a card block chosen by wire count.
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
    public class BelneviaSpinCard : SpinCard
    {
        /// <summary>
        /// Not set by the constructor, so it stays null unless assigned. Null, or any value other
        /// than "1" or "2", leaves colours untranslated.
        /// </summary>
        public string curys { get; set; }
        public WireColor colorDict { get; set; }
        public BelneviaSpinCard()
        {
            
            // Same layout as the sheath card without the "剪短尺寸" fields; indices 5, 6, 9, 14 and 15
            // used below must keep pointing at the seal, terminal and colour names.
            wireInfo = new string[] { "位置1", "孔位1", "位置2", "孔位2", "辅助1", "防水栓1", "端子1", "线号", "线种", "颜色", "线径", "剥皮1", "裁线长度", "剥皮2", "端子2", "防水栓2", "辅助2" }.ToList();
        }

        protected override StringPair _get_wire_info()
        {
            StringPair retValue;
            List<string> spinWireCopy;
            // An empty wireInfo only produces a warning naming the group's wire codes; processing
            // carries on.
            if (wireInfo == null || wireInfo.Count == 0)
            {
                ed.WriteMessage("\n绞线组" + _get_all_wire_code() + "从电线中提取的预定义信息为空！");
            }

            retValue = new StringPair();
            int i = 0;
            foreach (var item in spinWire)
            {
                // Values come out aligned with wireInfo, so the index edits and the renumbered
                // keys below match up.
                spinWireCopy = item ^ wireInfo;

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
                // Non-empty terminal and seal codes are swapped through _get_dwgterminalcode using
                // the "端子" or "防水栓" category; empty ones are left as they are.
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

                i++;
                // Keys get the 1-based wire number: a trailing "1" becomes the number plus "A", a
                // trailing "2" the number plus "B", and other names just the number. For wire 3,
                // "剥皮2" gives "剥皮3B" and "线径" gives "线径3".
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

                retValue += new StringPair(keys, spinWireCopy);
            }
            return retValue;
        }
        public override void Draw()
        {
            // An empty group throws; BelneviaSpinCards catches this and reports it in a message
            // box.
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }

            StringPair valuePair = _get_wire_info();
            // Unlike the sheath card, title-block fields are merged whenever the object exists,
            // even when it is empty.
            if (tilesContent != null)
            {
                valuePair += tilesContent;
            }

            // 生产线束信息
            string wireGroupInfo = "";

            // Number and name are joined without a separator, or either one is used alone. A
            // "线束信息" already supplied by the title block is kept.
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

            // 进行赋值
            valuePair.Add("开叉长度", _get_xxfx_spin_infor("开叉长度"));
            // The three twist values are read from the analysis table via _get_xxfx_spin_infor,
            // stored under the same key names they are read with.
            valuePair.Add("绞距", _get_xxfx_spin_infor("绞距"));
            valuePair.Add("绞后长度", _get_xxfx_spin_infor("绞后长度"));

            // The block variant follows the wire count: one or two wires use "绞线工艺卡2", three use
            // "绞线工艺卡3", and four or more use "绞线工艺卡4". Five wires therefore also get the four-wire
            // block.
            if (spinWire.Count <= 2)
            {
                valuePair.Add("块名", "绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                valuePair.Add("块名", "绞线工艺卡3");
            }
            else
            {
                valuePair.Add("块名", "绞线工艺卡4");
            }
            // The insertion-point attributes are fixed at zero; the block itself is placed at
            // insertPoint.
            valuePair.Add("插入点X", "0.0");
            valuePair.Add("插入点Y", "0.0");
            entitys.Add(AttribBlock.InsertBlock(valuePair, insertPoint));
        }
    }

    public class BelneviaSpinCards : SpinCards
    {

        public string curys { get; set; }
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Base checks come first; after that the analysis table must be selected, because each
        /// card reads its twist values from it.
        /// </summary>
        protected override string _precheck()
        {
            string retValue = base._precheck();
            if (retValue != "")
            {
                return retValue;
            }

            if(xxfxContent == null || xxfxContent.Count == 0)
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
            SpinSheathWire wireGroups = new SpinSheathWire();
            wireGroups.wireContent = wireContent;
            // Grouping uses the "jx"/"JX" prefixes; each resulting table is one card and one page,
            // and the group count becomes "总页".
            wireGroups.prefix = new string[] { "jx", "JX" }.ToList();
            wireGroups.SpinSheathGroup();

            Point3d inPoint = this.startPoint + new Vector3d(0, 0, 0);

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
                    // All cards hold this same tilesContent object, so its page number is set here
                    // just before this card's Draw reads it.
                    tilesContent["页码"] = pageNumb.ToString();

                    // Typed as SpinCard, so the Belnevia-only properties are set through casts.
                    SpinCard temp = new BelneviaSpinCard();
                    temp.spinWire = wireTable;

                    (temp as BelneviaSpinCard).xxfxContent = this.xxfxContent;

                    (temp as BelneviaSpinCard).colorDict = this.colorDict;
                    (temp as BelneviaSpinCard).curys = this.curys;

                    temp.dwgterminalData = this.dwgterminalData;
                    temp.dwgfssData = this.dwgfssData;
                    temp.tilesContent = this.tilesContent;


                    temp.insertPoint = inPoint + new Vector3d(0, 0, 0);
                    // Each following card sits 100 units lower.
                    inPoint = inPoint + new Vector3d(0, -100, 0);
                    temp.Draw();
                    // Only cards whose Draw returned are added; an exception ends the loop and
                    // leaves earlier cards in place.
                    cards.Add(temp);
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }
}
