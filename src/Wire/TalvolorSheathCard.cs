/*
 * Builds the attribute values for one sheathed-cable processing or crimping card and inserts the
 * card block. _get_wire_info walks the wires of SheathWire and reads each wire's values by
 * position, in step with the key list wireInfo. It replaces terminal codes with supplier codes
 * from dwgterminalData and appends crimp data from xxfxContent and the wire spec from
 * sourceContent. The values of every wire are merged into one pair under per-wire numbered keys,
 * together with comma-joined summaries, and an alert is shown when the wires of one group
 * disagree. Draw1 and Draw2 call it, add the cut length, block name and insertion values, and add
 * the inserted block to entitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Cable 加工/压着 工艺卡片类
    /// </summary>
    public class TalvolorSheathCard : SheathCard
    {
        /// <summary>
        /// 护套线组
        /// </summary>
        public StringTable newSheathWire { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TalvolorSheathCard()
        {
            // Both tables start empty, so lookups and adds never meet null; TalvolorSheathCards
            // replaces dwgterminalData with its shared table before drawing.
            dwgterminalData = new StringTable();
            newSheathWire = new StringTable();
        }

        /// <summary>
        /// 获得护套线信息的函数
        /// </summary>
        protected override StringPair _get_wire_info()
        {
            // Collects the merged values of every wire in the group and is returned at the end.
            StringPair sheath_wire_info = new StringPair();
            string sheath_name = "";

            // Outer-strip lengths at end A and end B from all wires; after the loop they are
            // checked for disagreement and joined into 外被剥皮A and 外被剥皮B.
            List<double> waijiebopi1 = new List<double>();
            List<double> waijiebopi2 = new List<double>();

            // Terminal codes for each end are recorded before they are swapped for supplier codes,
            // so the uniformity check compares the codes as read from the wire table.
            List<string> duanzi1 = new List<string>();
            List<string> duanzi2 = new List<string>();

            // Per-wire comma-joined values from positions 8–11 (end A) and 12–15 (end B).
            List<string> diaoxian_1 = new List<string>();
            List<string> diaoxian_2 = new List<string>();

            // Position of each end, taken from the last wire that has one; used only in alert
            // texts.
            string zw1 = "";
            string zw2 = "";

            // Distinct wire specs from sourceContent and distinct suppliers from xxfxContent
            // across the group.
            List<string> wireModel = new List<string>();
            List<string> wireSupplier = new List<string>();

            // Strip specs for each end, gathered for 剥皮A and 剥皮B.
            List<string> yzal1 = new List<string>();
            List<string> yzal2 = new List<string>();

            // Becomes 1 for the first wire after the increment at the end of the loop, and numbers
            // that wire's keys.
            int index = 0;

            foreach (StringPair wire_info in SheathWire)
            {

                // Values are read by position in step with wireInfo; with the key list set by
                // TalvolorSheathCards, 0 is 线号, 1–3 are strip, terminal and position of end A, 4–6
                // the same for end B, and 7 is colour.
                List<string> newwireInfo = wire_info ^ wireInfo;

                if (newwireInfo[0] != "")
                {
                    // The group name is the wire number up to its first dot, e.g. 'HT3.2' gives
                    // 'HT3'; the last wire that has a number wins.
                    sheath_name = newwireInfo[0].Split('.')[0];
                }
                //外被剥皮A
                if (newwireInfo[1] != "")
                {
                    // A non-numeric value only raises an alert and is left out of the list; the
                    // loop goes on with the next field.
                    try
                    {
                        waijiebopi1.Add(Convert.ToDouble(newwireInfo[1].ToString()));
                    }
                    catch
                    {
                        Application.ShowAlertDialog("\n接线表中线号" + newwireInfo[0] + "外被剥皮1为非数值类型！");
                    }
                }
                //外被剥皮B
                if (newwireInfo[4] != "")
                {
                    try
                    {
                        waijiebopi2.Add(Convert.ToDouble(newwireInfo[4].ToString()));
                    }
                    catch
                    {
                        Application.ShowAlertDialog("\n接线表中线号" + newwireInfo[0] + "外被剥皮2为非数值类型！");
                    }
                }

                // A later wire with a position overwrites the value from an earlier one.
                if (newwireInfo[3] != "")
                {
                    zw1 = newwireInfo[3];
                }
                if (newwireInfo[6] != "")
                {
                    zw2 = newwireInfo[6];
                }

                // Empty terminal codes are added as well, so one blank among filled codes counts
                // as a disagreement.
                duanzi1.Add(newwireInfo[2]);
                duanzi2.Add(newwireInfo[5]);

                // Positions 8–15 are read only when the value list has more than the eight base
                // entries.
                if (newwireInfo.Count() > 8)
                {
                    string dx1 = "";
                    // Non-empty values are joined with commas, e.g. 'a', '', 'b', 'c' gives
                    // 'a,b,c'; if all four are empty, an empty string is still added.
                    for (int i = 8; i < 12; i++)
                    {
                        if (newwireInfo[i] != "")
                        {
                            if (dx1 == "")
                            {
                                dx1 = newwireInfo[i];
                            }
                            else
                            {
                                dx1 = dx1 + "," + newwireInfo[i];
                            }
                        }
                    }
                    diaoxian_1.Add(dx1);
                    string dx2 = "";
                    // Same joining for end B at positions 12–15.
                    for (int i = 12; i < 16; i++)
                    {
                        if (newwireInfo[i] != "")
                        {
                            if (dx2 == "")
                            {
                                dx2 = newwireInfo[i];
                            }
                            else
                            {
                                dx2 = dx2 + "," + newwireInfo[i];
                            }
                        }
                    }
                    diaoxian_2.Add(dx2);
                }


                // End A's terminal code is replaced by the 供方编码 of the first dwgterminalData row
                // whose 编码 matches; with no match, or with an empty supplier code, the value
                // becomes empty.
                if (newwireInfo[2] != "")
                {
                    string pinfan = newwireInfo[2];
                    StringTable target1 = dwgterminalData ^ new StringPair(new string[1] { "编码" }, new string[1] { pinfan });
                    if (target1.Count() > 0)
                    {
                        StringPair sp = target1[0];
                        if (sp["供方编码"] != "")
                        {
                            newwireInfo[2] = sp["供方编码"];
                        }
                        else
                        {
                            newwireInfo[2] = "";
                        }
                    }
                    else
                    {
                        newwireInfo[2] = "";
                    }
                }

                // Same lookup for end B's terminal code.
                if (newwireInfo[5] != "")
                {
                    string pinfan = newwireInfo[5];
                    StringTable target1 = dwgterminalData ^ new StringPair(new string[1] { "编码" }, new string[1] { pinfan });
                    if (target1.Count() > 0)
                    {
                        StringPair sp = target1[0];
                        if (sp["供方编码"] != "")
                        {
                            newwireInfo[5] = sp["供方编码"];
                        }
                        else
                        {
                            newwireInfo[5] = "";
                        }
                    }
                    else
                    {
                        newwireInfo[5] = "";
                    }
                }


                string couponNO = "";
                //当前回路使用端子信息
                StringTable terminal_ym = new StringTable();
                //回路包含的端子圧着规格
                StringPair hlTerminalGui = new StringPair();

                // The crimp and wire-spec lookups use the 线号 of wire_info as it stands, and a wire
                // without one skips both.
                if (wire_info.Keys.Contains("线号"))
                {
                    if (wire_info["线号"] != "")
                    {
                        couponNO = wire_info["线号"];
                        // xxfxContent rows are matched on 回路号 equal to the wire number, and only
                        // the first matching row is used.
                        terminal_ym = xxfxContent ^ new StringPair(new string[] { "回路号" }, new string[] { couponNO });
                        if (terminal_ym.Count() > 0)
                        {
                            hlTerminalGui = terminal_ym[0];
                            if (hlTerminalGui.Keys.Contains("A端 压着强度") && hlTerminalGui["A端 压着强度"] != "")
                            {
                                // Each key is appended to wireInfo together with its value on
                                // newwireInfo, so the two lists stay aligned for the pair built
                                // below; wireInfo is the shared base list, so these keys are
                                // removed again after this wire.
                                wireInfo.Add("拉力1");
                                newwireInfo.Add(hlTerminalGui["A端 压着强度"]);
                            }
                            if (hlTerminalGui.Keys.Contains("B端 压着强度") && hlTerminalGui["B端 压着强度"] != "")
                            {
                                wireInfo.Add("拉力2");
                                newwireInfo.Add(hlTerminalGui["B端 压着强度"]);
                            }
                            //剥皮尺寸
                            string bojibopi1 = "";
                            string bojibopi2 = "";
                            if (hlTerminalGui.Keys.Contains("A端 剥皮规格") && hlTerminalGui["A端 剥皮规格"] != "")
                            {
                                //获得端子信息
                                wireInfo.Add("剥皮1");
                                // The tolerance is appended directly to the spec, e.g. '5' and
                                // '±0.5' give '5±0.5'.
                                if (hlTerminalGui.Keys.Contains("A端 剥皮公差") && hlTerminalGui["A端 剥皮公差"] != "")
                                {
                                    bojibopi1 = hlTerminalGui["A端 剥皮规格"] + hlTerminalGui["A端 剥皮公差"];
                                }
                                else
                                {
                                    bojibopi1 = hlTerminalGui["A端 剥皮规格"];
                                }
                                newwireInfo.Add(bojibopi1);
                                yzal1.Add(bojibopi1);
                            }
                            if (hlTerminalGui.Keys.Contains("B端 剥皮规格") && hlTerminalGui["B端 剥皮规格"] != "")
                            {
                                //获得端子信息
                                wireInfo.Add("剥皮2");
                                if (hlTerminalGui.Keys.Contains("B端 剥皮公差") && hlTerminalGui["B端 剥皮公差"] != "")
                                {
                                    bojibopi2 = hlTerminalGui["B端 剥皮规格"] + hlTerminalGui["B端 剥皮公差"];
                                }
                                else
                                {
                                    bojibopi2 = hlTerminalGui["B端 剥皮规格"];
                                }
                                newwireInfo.Add(bojibopi2);
                                yzal2.Add(bojibopi2);
                            }

                            // Suppliers are collected only for wires that have a crimp row, and
                            // duplicates are skipped.
                            if (hlTerminalGui.Keys.Contains("电线厂家") && hlTerminalGui["电线厂家"] != "" && !wireSupplier.Contains(hlTerminalGui["电线厂家"]))
                            {
                                wireSupplier.Add(hlTerminalGui["电线厂家"]);
                            }

                            // Blade heights and widths for each end get keys ending in 1 or 2,
                            // which the renaming below turns into an A or B suffix.
                            if (hlTerminalGui.Keys.Contains("A端 C/H规格") && hlTerminalGui["A端 C/H规格"] != "")
                            {
                                wireInfo.Add("内刀高度1");
                                newwireInfo.Add(hlTerminalGui["A端 C/H规格"]);
                            }
                            if (hlTerminalGui.Keys.Contains("A端 C/W规格") && hlTerminalGui["A端 C/W规格"] != "")
                            {
                                wireInfo.Add("内刀宽度1");
                                newwireInfo.Add(hlTerminalGui["A端 C/W规格"]);
                            }
                            if (hlTerminalGui.Keys.Contains("A端 I/H规格") && hlTerminalGui["A端 I/H规格"] != "")
                            {
                                wireInfo.Add("外刀高度1");
                                newwireInfo.Add(hlTerminalGui["A端 I/H规格"]);
                            }
                            if (hlTerminalGui.Keys.Contains("A端 I/W规格") && hlTerminalGui["A端 I/W规格"] != "")
                            {
                                wireInfo.Add("外刀宽度1");
                                newwireInfo.Add(hlTerminalGui["A端 I/W规格"]);
                            }
                            if (hlTerminalGui.Keys.Contains("B端 C/H规格") && hlTerminalGui["B端 C/H规格"] != "")
                            {
                                wireInfo.Add("内刀高度2");
                                newwireInfo.Add(hlTerminalGui["B端 C/H规格"]);
                            }
                            if (hlTerminalGui.Keys.Contains("B端 C/W规格") && hlTerminalGui["B端 C/W规格"] != "")
                            {
                                wireInfo.Add("内刀宽度2");
                                newwireInfo.Add(hlTerminalGui["B端 C/W规格"]);
                            }
                            if (hlTerminalGui.Keys.Contains("B端 I/H规格") && hlTerminalGui["B端 I/H规格"] != "")
                            {
                                wireInfo.Add("外刀高度2");
                                newwireInfo.Add(hlTerminalGui["B端 I/H规格"]);
                            }
                            if (hlTerminalGui.Keys.Contains("B端 I/W规格") && hlTerminalGui["B端 I/W规格"] != "")
                            {
                                wireInfo.Add("外刀宽度2");
                                newwireInfo.Add(hlTerminalGui["B端 I/W规格"]);
                            }

                        }
                        //工程编成表을 통하여 전선에 대한 정보
                        StringTable wireTb = sourceContent ^ new StringPair(new string[] { "线号" }, new string[] { couponNO });
                        // The spec comes from the first sourceContent row with this 线号, and it is
                        // looked up even when no crimp row was found.
                        if (wireTb.Count() > 0)
                        {
                            StringPair wireSp = wireTb[0];
                            if (wireSp.Keys.Contains("规格") && wireSp["规格"] != "" && !wireModel.Contains(wireSp["规格"]))
                            {
                                wireModel.Add(wireSp["规格"]);
                            }
                        }
                    }
                }
                // newSheathWire keeps each wire under its unnumbered keys and grows on every call,
                // so drawing twice with one card records each wire twice.
                newSheathWire.Add(new StringPair(wireInfo, newwireInfo));

                index++;

                // Makes per-wire keys: a trailing 1 becomes index+'A', a trailing 2 becomes
                // index+'B', and any other key gets index appended. For the second wire, '端子1'
                // gives '端子2A', '位置2' gives '位置2B' and '颜色' gives '颜色2'.
                List<string> values = wireInfo.Select(p => p.Substring(p.Length - 1, 1) != "1" ? (p.Substring(p.Length - 1, 1) != "2" ? p + index : p.Substring(0, p.Length - 1) + index + "B") : p.Substring(0, p.Length - 1) + index + "A").ToList();

                // This wire's values are merged into the group pair under those numbered keys.
                sheath_wire_info = sheath_wire_info + new StringPair(values, newwireInfo);

                // Removing the appended keys returns wireInfo to its base list before the next
                // wire; left in place, the next wire's keys would no longer line up with its
                // values.
                if(wireInfo.Contains("拉力1"))
                {
                    wireInfo.Remove("拉力1");
                }
                if (wireInfo.Contains("拉力2"))
                {
                    wireInfo.Remove("拉力2");
                }

                if (wireInfo.Contains("剥皮1"))
                {
                    wireInfo.Remove("剥皮1");
                }
                if (wireInfo.Contains("剥皮2"))
                {
                    wireInfo.Remove("剥皮2");
                }

                if (wireInfo.Contains("内刀高度1"))
                {
                    wireInfo.Remove("内刀高度1");
                }
                if (wireInfo.Contains("内刀宽度1"))
                {
                    wireInfo.Remove("内刀宽度1");
                }
                if (wireInfo.Contains("外刀高度1"))
                {
                    wireInfo.Remove("外刀高度1");
                }
                if (wireInfo.Contains("外刀宽度1"))
                {
                    wireInfo.Remove("外刀宽度1");
                }

                if (wireInfo.Contains("内刀高度2"))
                {
                    wireInfo.Remove("内刀高度2");
                }
                if (wireInfo.Contains("内刀宽度2"))
                {
                    wireInfo.Remove("内刀宽度2");
                }
                if (wireInfo.Contains("外刀高度2"))
                {
                    wireInfo.Remove("外刀高度2");
                }
                if (wireInfo.Contains("外刀宽度2"))
                {
                    wireInfo.Remove("外刀宽度2");
                }

            }

            // More than one spec means the group mixes wire specs; this only raises an alert.
            wireModel = wireModel.Distinct().ToList();

            if (wireModel.Count() > 1)
            {
                Application.ShowAlertDialog("\n当前屏蔽线" + sheath_name + " 规格 信息不统一，请检查！");
            }


            // Each check below only alerts, and the card is still drawn with all distinct values
            // joined.
            waijiebopi1 = waijiebopi1.Distinct().ToList();
            waijiebopi2 = waijiebopi2.Distinct().ToList();

            if (waijiebopi1.Count() >1)
            {
                Application.ShowAlertDialog("\n当前屏蔽线" + sheath_name + "在位置" + zw1 + " 外被剥皮 不统一，请检查！");
            }
            if (waijiebopi2.Count() >1)
            {
                Application.ShowAlertDialog("\n当前屏蔽线" + sheath_name + "在位置" + zw2 + " 外被剥皮 不统一，请检查！");
            }
            duanzi1 = duanzi1.Distinct().ToList();
            duanzi2 = duanzi2.Distinct().ToList();
            if (duanzi1.Count() >1)
            {
                Application.ShowAlertDialog("\n当前屏蔽线" + sheath_name + "在位置" + zw1 + " 端子 不统一，请检查！");
            }
            if (duanzi2.Count() >1)
            {
                Application.ShowAlertDialog("\n当前屏蔽线" + sheath_name + "在位置" + zw2 + " 端子 不统一，请检查！");
            }

            diaoxian_1 = diaoxian_1.Distinct().ToList();
            diaoxian_2 = diaoxian_2.Distinct().ToList();
            if (diaoxian_1.Count() >1)
            {
                Application.ShowAlertDialog("\n当前屏蔽线" + sheath_name + "在位置" + zw1 + " 端子压着数据 不统一，请检查！");
            }
            if (diaoxian_2.Count() >1)
            {
                Application.ShowAlertDialog("\n当前屏蔽线" + sheath_name + "在位置" + zw2 + " 端子压着数据 不统一，请检查！");
            }

            string wj = "";
            string wjB = "";
            // The summary key is added only if the merged pair lacks it; distinct lengths are
            // comma-joined, e.g. 30 and 35 give '30,35', and with no lengths the value is empty.
            if (!sheath_wire_info.Keys.Contains("外被剥皮A"))
            {
                foreach (double d in waijiebopi1)
                {
                    if (d.ToString() != "")
                    {
                        if (wj == "")
                        {
                            wj = d.ToString();
                        }
                        else
                        {
                            wj = wj + "," + d.ToString();
                        }
                    }
                }
                sheath_wire_info.Add("外被剥皮A", wj);
            }
            // Same summary for end B.
            if (!sheath_wire_info.Keys.Contains("外被剥皮B"))
            {
                foreach (double d in waijiebopi2)
                {
                    if (d.ToString() != "")
                    {
                        if (wjB == "")
                        {
                            wjB = d.ToString();
                        }
                        else
                        {
                            wjB = wjB + "," + d.ToString();
                        }
                    }
                }
                sheath_wire_info.Add("外被剥皮B", wjB);
            }

            string pA = "";
            string pB = "";

            // Strip specs are deduplicated before they are joined into 剥皮A and 剥皮B.
            yzal1 = yzal1.Distinct().ToList();
            yzal2 = yzal2.Distinct().ToList();

            if (!sheath_wire_info.Keys.Contains("剥皮A"))
            {
                foreach (string str in yzal1)
                {
                    if (pA == "")
                    {
                        pA = str.ToString();
                    }
                    else
                    {
                        pA = pA + "," + str.ToString();
                    }
                }
                sheath_wire_info.Add("剥皮A", pA);
            }
            if (!sheath_wire_info.Keys.Contains("剥皮B"))
            {
                foreach (string str in yzal2)
                {
                    if (pB == "")
                    {
                        pB = str.ToString();
                    }
                    else
                    {
                        pB = pB + "," + str.ToString();
                    }
                }
                sheath_wire_info.Add("剥皮B", pB);
            }

            string cx = "";
            string gf = "";

            // Wire specs and suppliers are joined the same way into 电线品番 and 供应商; with none found,
            // the value is empty.
            if (!sheath_wire_info.Keys.Contains("电线品番"))
            {
                foreach (string str in wireModel)
                {
                    if (cx == "")
                    {
                        cx = str;
                    }
                    else
                    {
                        cx = cx + "," + str;
                    }
                }
                sheath_wire_info.Add("电线品番", cx);
            }

            if (!sheath_wire_info.Keys.Contains("供应商"))
            {
                foreach (string str in wireSupplier)
                {
                    if (gf == "")
                    {
                        gf = str;
                    }
                    else
                    {
                        gf = gf + "," + str;
                    }
                }
                sheath_wire_info.Add("供应商", gf);
            }



            return sheath_wire_info;
        }

        /// <summary>
        /// 集成绘制函数1
        /// </summary>
        public void Draw1()
        {
            // An empty group is rejected with an exception, which the drawing loop in
            // TalvolorSheathCards catches.
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new Exception("护套线组内没有一根电线");
            }
            StringPair sheath_wire_info = _get_wire_info();
            // The cut length and the block name are added to the merged pair; 插入点X and 插入点Y are
            // set to 0.0, while the block itself is placed at insertPoint, and the result is kept
            // in entitys for packing.
            sheath_wire_info.Add("裁线长度",_get_sheath_wire_length_talvolor());

            sheath_wire_info.Add("块名", "Cable加工工艺卡");
            sheath_wire_info.Add("插入点X", "0.0");
            sheath_wire_info.Add("插入点Y", "0.0");
            entitys.Add(AttribBlock.InsertBlock(sheath_wire_info, insertPoint));
        }

        /// <summary>
        /// 集成绘制函数2
        /// </summary>
        public void Draw2()
        {
            // Same as Draw1 but inserts the crimping card block; calling both on one card runs
            // _get_wire_info twice.
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new Exception("护套线组内没有一根电线");
            }
            StringPair sheath_wire_info = _get_wire_info();
            sheath_wire_info.Add("裁线长度", _get_sheath_wire_length_talvolor());
            sheath_wire_info.Add("块名", "Cable压着工艺卡");
            sheath_wire_info.Add("插入点X", "0.0");
            sheath_wire_info.Add("插入点Y", "0.0");
            entitys.Add(AttribBlock.InsertBlock(sheath_wire_info, insertPoint));
        }
    }
}
