/*
 * Builds a bill of materials from drawing rows (SourceContent) and wire rows (WireContent).
 * Caculate copies both into RemainSourceContent and RemainWireContent, then runs a fixed sequence
 * of steps that edit or remove rows in those copies. Terminal, seal and cascade-terminal rows are
 * derived separately from SourceContent, and wires whose number starts with HT or JX are merged
 * into one row per group by spinSheathMergeGroup. All rows are offered to bomAccumulator instances
 * keyed by primeKeys and accumulated, and BomPostProcess then sets units and rescales tube totals.
 * matNames and detailNames must be filled before Caculate, because the constructor leaves them
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    /// <summary>
    /// The virtual members let a subclass replace single stages, while Caculate keeps the order in
    /// which they run.
    /// </summary>
    public class BomCacu
    {
        /// <summary>
        /// Drawing rows as key/value pairs. The extractors read it directly, while Caculate works
        /// on its copy in RemainSourceContent.
        /// </summary>
        public StringTable SourceContent { get; set; }
        /// <summary>
        /// Wire rows. Caculate copies them into RemainWireContent and uses 裁线长度 as each wire's 数量.
        /// </summary>
        public StringTable WireContent { get; set; }
        /// <summary>
        /// Option flags. Only the keys 绞线外购 and 级联端子外购 are read, and only the exact value "1"
        /// switches them on.
        /// </summary>
        public StringPair MiscSetting { get; set; }

        /// <summary>
        /// Working copies, rebuilt at the start of each Caculate. Later steps edit or remove rows
        /// here, not in the public tables.
        /// </summary>
        private StringTable RemainWireContent { get; set; }
        private StringTable RemainSourceContent { get; set; }

        /// <summary>
        /// Replaced only when _extract_sheath_wire or _extract_spin_wire finds at least one group.
        /// Otherwise these stay as the tables set by default_init.
        /// </summary>
        private StringTable SheathWires { get; set; }
        private StringTable SpinWires { get; set; }

        /// <summary>
        /// Handed to every new bomAccumulator, which decides which rows group together.
        /// </summary>
        public List<String> primeKeys { get; set; }
        /// <summary>
        /// Whitelist for _remain_mat_filt: every source row whose 名称 is missing or not listed is
        /// removed, so an empty list drops every source row.
        /// </summary>
        public List<String> matNames { get; set; }
        /// <summary>
        /// Names counted per piece: BomPostProcess gives them unit EA and _bom_group marks their
        /// accumulators as detail.
        /// </summary>
        public List<String> detailNames { get; set; }

        /// <summary>
        /// Edits the accumulated rows in place and copies them into a new table. Zero-length wire
        /// rows are removed first; each remaining row then gets a 单位 from the first matching
        /// branch.
        /// </summary>
        protected virtual StringTable BomPostProcess(StringTable bomResult)
        {
            StringTable result = new StringTable();

            // Drops wire rows whose cut length is exactly the text "0" or "0.0". These are the
            // values written by _socket_self_attach_wire and by the default in
            // spinSheathMergeGroup. Other zero spellings such as "0.00" are kept.
            bomResult.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "电线" && p.Keys.Contains("裁线长度") && (p["裁线长度"] == "0.0" || p["裁线长度"] == "0"));

            List<string> tubeTags = new List<string> { "管", "电线" };

            foreach (StringPair p in bomResult)
            {
                // The detail check comes first, so a name in detailNames gets EA even if it is
                // also 电线 or a tube name.
                if ((p.Keys.Contains("名称") && detailNames.Contains(p["名称"])))
                {
                    p.Remove("单位");
                    p.Add("单位", "EA");

                    result.Add(p);
                }
                else if ((p.Keys.Contains("名称") && tubeTags.Contains(p["名称"])) || (p.Keys.Contains("块名") && p["块名"] == "管"))
                {
                    // Rows named 管 or 电线, or from block 管, are measured goods with unit M.
                    p.Remove("单位");
                    p.Add("单位", "M");

                    //计算长度
                    double length = 0;
                    // If 汇总 is missing or not a number, the exception is swallowed and length
                    // stays 0, so the row is written with 汇总 "0".
                    try
                    {
                        length = System.Double.Parse(p["汇总"]);

                    }
                    catch
                    {


                    }
                    // Divides the summed length by 1000, e.g. 汇总 "2500" becomes "2.5".
                    length /= 1000;

                    // Values are replaced by Remove then Add, the same pattern used throughout
                    // this class.
                    p.Remove("汇总");
                    p.Add("汇总", length.ToString());

                    result.Add(p);
                }
                else
                {
                    // Any other row gets unit EA.
                    p.Remove("单位");
                    p.Add("单位", "EA");
                    result.Add(p);
                }
            }

            return result;
        }

        /// <summary>
        /// Gives each 管 block row in RemainSourceContent that has no 编码, or an empty one, a code
        /// built from 名称, 内径 and L. Caculate runs it after _expression_to_number.
        /// </summary>
        public virtual void _tube_default_code()
        {
            //定义默认编码规则
            RemainSourceContent.ForEach(p =>
            {
                if (p.Keys.Contains("块名"))
                {
                    if (p["块名"] == "管")
                    {
                        {
                            //当默认编码没有指定时采取默认规则
                            if (!p.Keys.Contains("编码") || string.IsNullOrEmpty(p["编码"]))
                            {
                                // Drops an empty 编码 entry so that the Add below does not meet an
                                // existing key.
                                p.Remove("编码");

                                List<string> codes = new List<string>();
                                //名称
                                if (p.Keys.Contains("名称") && !string.IsNullOrEmpty(p["名称"]))
                                {
                                    codes.Add(p["名称"]);
                                }
                                //内径
                                if (p.Keys.Contains("内径") && !string.IsNullOrEmpty(p["内径"]))
                                {
                                    codes.Add(p["内径"]);
                                }
                                //长度
                                if (p.Keys.Contains("L") && !string.IsNullOrEmpty(p["L"]))
                                {
                                    codes.Add(p["L"]);
                                }

                                // If 名称, 内径 and L are all missing or empty, no 编码 is added at all.
                                if (codes.Count > 0)
                                {
                                    string code = "";
                                    // Aggregate seeds with the first element, which is never empty
                                    // here, so the "&" branch joins every later part. For example
                                    // 名称 "波纹管", 内径 "10" and L "500" give "波纹管&10&500", and a
                                    // single part stays as it is.
                                    code = codes.Aggregate((m, n) =>
                                    {
                                        if (string.IsNullOrEmpty(m))
                                        {
                                            return m += n;
                                        }
                                        else
                                        {
                                            return m += "&" + n;
                                        }
                                    });

                                    p.Add("编码", code);
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Gives every table and list a non-null empty value, so the steps in Caculate can run even
        /// if a caller sets nothing.
        /// </summary>
        private void default_init()
        {
            SourceContent = new StringTable();
            WireContent = new StringTable();
            MiscSetting = new StringPair();

            RemainWireContent = new StringTable();
            RemainSourceContent = new StringTable();

            SheathWires = new StringTable();
            SpinWires = new StringTable();
            primeKeys = new List<string>();
            matNames = new List<string>();
            detailNames = new List<string>();
        }

        /// <summary>
        /// Replaces the empty primeKeys from default_init with the caller's list. matNames and
        /// detailNames stay empty until the caller assigns them.
        /// </summary>
        public BomCacu(List<string> primeKeys) : base()
        {
            default_init();

            this.primeKeys = primeKeys;
        }

        /// <summary>
        /// Merges a sheathed or twisted group into one row. Colours are joined by "&amp;" and
        /// diameters by "+", in descending diameter order, and the cut length, which is also the
        /// quantity summed, is the largest one.
        /// The first row after sorting supplies every other field. The group must not be empty,
        /// because mergeWires[0] is read.
        /// </summary>
        protected virtual StringPair spinSheathMergeGroup(StringTable mergeWires)
        {
            string colorDelimiter = "&";
            string diaDelimiter = "+";

            //进行线径从大到小排列
            mergeWires.Sort((p, q) =>
            {
                // A missing or unparseable 线径 compares as 0, so such rows sort after every
                // positive diameter.
                double qx = 0;
                if (p.Keys.Contains("线径") && !string.IsNullOrEmpty(p["线径"]))
                {
                    try
                    {
                        qx = double.Parse(p["线径"]);
                    }
                    catch
                    {


                    }

                }

                double qy = 0;
                if (q.Keys.Contains("线径") && !string.IsNullOrEmpty(q["线径"]))
                {
                    try
                    {
                        qy = double.Parse(q["线径"]);
                    }
                    catch
                    {


                    }
                }

                // Returns 1 when p is thinner, which puts larger diameters first. For example
                // "0.5" and "1.5" end up ordered 1.5 then 0.5, so the joined diameter is
                // "1.5+0.5".
                if (qx < qy)
                {
                    return 1;
                }
                else if (qx == qy)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            });

            //把颜色列表加总，用&连起来
            string color = "";
            mergeWires.ForEach(p =>
            {
                // Rows with an empty colour are skipped without adding a delimiter, so "红", "" and
                // "蓝" give "红&蓝".
                if (color == "" && p.Keys.Contains("颜色") && !string.IsNullOrEmpty(p["颜色"]))
                {
                    color += p["颜色"];
                }
                else
                {
                    if (p.Keys.Contains("颜色") && !string.IsNullOrEmpty(p["颜色"]))
                    {
                        color += colorDelimiter + p["颜色"];
                    }
                }
            });

            //把线径加总，用+连起来
            string dia = "";
            mergeWires.ForEach(p =>
            {
                if (dia == "" && p.Keys.Contains("线径") && !string.IsNullOrEmpty(p["线径"]))
                {
                    dia += p["线径"];
                }
                else
                {
                    if (p.Keys.Contains("线径") && !string.IsNullOrEmpty(p["线径"]))
                    {
                        dia += diaDelimiter + p["线径"];
                    }
                }
            });

            //把裁线长度求取最大值
            string length = "0.0";
            mergeWires.ForEach(p =>
            {
                // Compares numerically but keeps the original string, e.g. "980" and "1200" give
                // "1200". This parse has no try, so a non-numeric cut length throws out of the
                // merge.
                if (p.Keys.Contains("裁线长度") && !string.IsNullOrEmpty(p["裁线长度"]) && double.Parse(p["裁线长度"]) > double.Parse(length))
                {
                    length = p["裁线长度"];
                }
            });

            //进行集合
            StringPair result = mergeWires[0];
            // A new StringPair is built from the first row's keys and values before four fields
            // are replaced.
            result = new StringPair(result.Keys, result.Values);

            result.Remove("颜色");
            result.Remove("线径");
            result.Remove("裁线长度");
            result.Remove("数量");
            result.Add("颜色", color);
            result.Add("线径", dia);
            result.Add("裁线长度", length);
            // The merged quantity equals the longest cut length, matching the way Caculate uses
            // 裁线长度 as a wire's 数量.
            result.Add("数量", length);

            return result;
        }
        /// <summary>
        /// Groups wires whose 线号 has a dot and whose first segment starts with HT or ht, e.g.
        /// "HT1.1" and "HT1.2" under HT1, and merges each group into one row in SheathWires. Other
        /// wires stay in RemainWireContent.
        /// </summary>
        private void _extract_sheath_wire()
        {
            List<string> sheathHead = new List<string>();

            StringTable mergedContent = new StringTable();
            foreach (StringPair wire in RemainWireContent)
            {
                // Only rows with a 线号 reach mergedContent, so when a group is found, wires without
                // a 线号 are also left out of RemainWireContent.
                if (wire.Keys.Contains("线号"))
                {
                    string wireCode = wire["线号"];
                    List<string> pair = wireCode.Split('.').ToList();
                    if (pair.Count >= 2)
                    {
                        // A number without a dot, such as "HT1", has one segment and stays an
                        // ordinary wire.
                        if (pair[0].Length >= 2 && (pair[0].Substring(0, 2) == "HT" || pair[0].Substring(0, 2) == "ht"))
                        {
                            sheathHead.Add(pair[0]);
                            continue;
                        }
                    }
                    mergedContent.Add(wire);
                }
            }

            StringTable temp = new StringTable();
            if (sheathHead.Count > 0)
            {
                // Several wires share one head, so duplicates are removed to merge each group
                // once.
                sheathHead = sheathHead.Distinct().ToList();
                foreach (string group in sheathHead)
                {
                    // Membership needs an exact match of the first segment, so "HT1" and "ht1"
                    // form separate groups. Each group holds at least the wire its head came from,
                    // which satisfies spinSheathMergeGroup's non-empty precondition.
                    StringTable mergeWires = new StringTable(RemainWireContent.FindAll(p =>
                    {
                        if (p.Keys.Contains("线号"))
                        {
                            if (p["线号"].Split('.').Count() >= 2)
                            {
                                return p["线号"].Split('.')[0] == group;
                            }
                        }
                        return false;
                    }));

                    StringPair mergedWire = spinSheathMergeGroup(mergeWires);

                    temp.Add(mergedWire);
                }
            }

            // Both tables change together, so merged wires are never counted both singly and
            // merged.
            if (temp.Count != 0)
            {
                SheathWires = temp;
                RemainWireContent = mergedContent;
            }
        }

        /// <summary>
        /// Same grouping as _extract_sheath_wire for JX/jx heads, storing results in SpinWires. It
        /// runs after sheath extraction, so it sees only the wires left by that step.
        /// </summary>
        private void _extract_spin_wire()
        {
            // Twisted wires are merged only when 绞线外购 is "1". Otherwise they stay as separate wire
            // rows.
            if (!MiscSetting.Keys.Contains("绞线外购") || MiscSetting["绞线外购"] != "1")
            {
                return;
            }

            List<string> sheathHead = new List<string>();

            StringTable mergedContent = new StringTable();
            foreach (StringPair wire in RemainWireContent)
            {
                if (wire.Keys.Contains("线号"))
                {
                    string wireCode = wire["线号"];

                    List<string> pair = wireCode.Split('.').ToList();
                    if (pair.Count >= 2)
                    {
                        if (pair[0].Length >= 2 && (pair[0].Substring(0, 2) == "JX" || pair[0].Substring(0, 2) == "jx"))
                        {
                            sheathHead.Add(pair[0]);
                            continue;
                        }
                    }
                    mergedContent.Add(wire);
                }
            }

            StringTable temp = new StringTable();
            if (sheathHead.Count > 0)
            {
                sheathHead = sheathHead.Distinct().ToList();
                foreach (string group in sheathHead)
                {
                    StringTable mergeWires = new StringTable(RemainWireContent.FindAll(p =>
                    {
                        if (p.Keys.Contains("线号"))
                        {
                            if (p["线号"].Split('.').Count() >= 2)
                            {
                                return p["线号"].Split('.')[0] == group;
                            }
                        }
                        return false;
                    }));

                    StringPair mergedWire = spinSheathMergeGroup(mergeWires);

                    temp.Add(mergedWire);
                }
            }

            if (temp.Count != 0)
            {
                SpinWires = temp;
                RemainWireContent = mergedContent;
            }
        }

        /// <summary>
        /// Builds one 级联端子 row per position and cascade group from wire rows whose 级联 field has the
        /// form group-count-index. It also warns in the editor about inconsistent groups.
        /// </summary>
        private StringTable _extract_cascade_spring()
        {
            StringTable result = new StringTable();

            // The active document is fetched before the flag check, so this step needs an open
            // drawing even when it returns early.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            // When 级联端子外购 is "1", no cascade-terminal rows are produced.
            if (MiscSetting.Keys.Contains("级联端子外购") && MiscSetting["级联端子外购"] == "1")
            {
                return result;
            }


            //获取级联
            StringTable findCascades = new StringTable(SourceContent.FindAll(p =>
            {
                if (p.Keys.Contains("线号") && p.Keys.Contains("级联"))
                {
                    // Exactly three '-' parts are required. Rows with another count are ignored
                    // here, and _extract_spring also ignores them only when there are three.
                    if (p["级联"].Split('-').Count() == 3)
                    {
                        return true;
                    }
                }
                return false;
            }));

            //进行级联分割
            foreach (StringPair list in findCascades)
            {
                // For example 级联 "A-4-2" sets 端子组号 "A", 端子数量 "4" and 端子序号 "2" on the row.
                List<string> tempList = list["级联"].Split('-').ToList();
                list.Remove("端子组号");
                list.Remove("端子数量");
                list.Remove("端子序号");

                list.Add("端子组号", tempList[0]);
                list.Add("端子数量", tempList[1]);
                list.Add("端子序号", tempList[2]);
            }

            //找到共同的位置与级联编组
            List<StringTable> pieces = new List<StringTable>();
            // Combines the rows with the key list 位置 and 端子组号 to get one entry per distinct
            // position and group pair, and each entry then selects its piece below.
            StringTable posAndGroup = findCascades / new List<string> { "位置", "端子组号" };

            //拆分成多个
            foreach (StringPair group in posAndGroup)
            {
                StringTable piece = findCascades ^ group;
                pieces.Add(piece);
            }

            //进行格式整理（每个单独一行）
            foreach (StringTable piece in pieces)
            {
                // Every wire in one group should state the same terminal count. Counts "4" and "3"
                // in one piece trigger the first warning.
                List<string> nums = piece.Select(p => p["端子数量"]).ToList();
                nums = nums.Distinct().ToList();
                if (nums.Count > 1)
                {
                    editor.WriteMessage("\n" + "在位置" + piece[0]["位置"] + "级联端子编组" + piece[0]["端子组号"] + "中各电线端标示的端子数量不同, 请检查。");
                }

                // A repeated 端子序号 means two wires claim the same slot. This only warns, and the
                // row is still produced.
                nums = piece.Select(p => p["端子序号"]).ToList();
                if (nums.Count > nums.Distinct().Count())
                {
                    editor.WriteMessage("\n" + "在位置" + piece[0]["位置"] + "级联端子编组" + piece[0]["端子组号"] + "中有两根电线占用了同一序号位置的级联端子, 请检查。");
                }

                StringPair tempPair = new StringPair();

                // Code and position come from the first row of the piece, so a piece is assumed to
                // be non-empty.
                StringPair cur = piece[0];
                tempPair.Add("名称", "级联端子");
                if (cur.Keys.Contains("对应簧片") && !string.IsNullOrEmpty(cur["对应簧片"]))
                {
                    tempPair.Add("编码", cur["对应簧片"]);
                }
                else
                {
                    tempPair.Add("编码", "");
                }
                // Each group counts as one cascade terminal, however many wires share it.
                tempPair.Add("数量", "1");

                result.Add(tempPair);
            }

            return result;
        }

        private StringTable _extract_thermal_tube()
        {
            return new StringTable();
        }

        private void _wire_content_attach_supply_code()
        {
            WireContent.ForEach(p =>
            {
                if (!p.Keys.Contains("线号"))
                {
                    return;
                }

                string wireCode = p["线号"];

                StringPair pair = SourceContent.Find(q =>
                {
                    return q.Keys.Contains("线号") && q.Keys.Contains("供方编码") && q["线号"] == wireCode;
                });

                if (pair != null)
                {
                    p.Add("供方编码", pair["供方编码"]);
                }
            });
        }

        /// <summary>
        /// Turns a wire row into a terminal row whose 编码 is the row's 对应簧片. Descriptive fields are
        /// taken from the first matching 附件 or 虚拟连接器 row in SourceContent, after removing placement
        /// and quantity keys. The row must contain 对应簧片.
        /// </summary>
        private StringPair _append_spring_factory(StringPair row)
        {
            //根据编码连接
            string code = row["对应簧片"];

            StringPair factInfo = null;
            // Only the first match in SourceContent order is used.
            foreach (StringPair pair in SourceContent)
            {
                if (pair.Keys.Contains("块名"))
                {
                    if (pair["块名"] == "附件" || pair["块名"] == "虚拟连接器")
                    {
                        if (pair.Keys.Contains("编码") && pair["编码"] == code)
                        {
                            factInfo = new StringPair(pair);
                            break;
                        }
                    }

                }
            }

            // 名称 and 编码 are reset, so the output always reads 名称 "端子" with the requested code,
            // even if the matched row had another name.
            if (factInfo != null)
            {
                factInfo.Remove("插入点X");
                factInfo.Remove("插入点Y");
                factInfo.Remove("块名");
                factInfo.Remove("Ha-Dl");
                factInfo.Remove("位置");
                factInfo.Remove("数量");

                factInfo.Remove("名称");
                factInfo.Remove("编码");

                factInfo.Add("名称", "端子");
                factInfo.Add("编码", code);
            }
            else
            {

                // With no matching accessory, the row carries only name and code.
                factInfo = new StringPair();
                factInfo.Add("名称", "端子");
                factInfo.Add("编码", code);
            }

            return factInfo;
        }

        /// <summary>
        /// Collects one terminal row per wire end that needs a loose terminal, plus one per
        /// short-circuit wire entry. Terminals already supplied by the connector, cascade entries
        /// and repeated entries in the same cavity are removed first.
        /// </summary>
        private StringTable _extract_spring()
        {
            //第一步，寻找所有布线中的电线
            StringTable wireContent = SourceContent ^ new List<string> { "线号", "对应簧片" };

            //筛选所有的连接器
            StringTable socketContent = new StringTable(SourceContent.FindAll(p =>
            {
                return p.Keys.Contains("块名") && (p["块名"] == "连接器" || p["块名"] == "虚拟连接器");
            }));

            // Reduces the connectors to their 位置 and 编码 pairs, which build the position-to-code
            // lookup below.
            socketContent = socketContent / new List<string> { "位置", "编码" };

            //接下来删除所有簧片已经提供的条目
            if (socketContent.Count != 0)
            {
                // Built from a list of positions and a list of codes, so posCode[position] gives
                // the connector code at that position.
                StringPair posCode = new StringPair(socketContent.Select(p => p["位置"]).ToList(), socketContent.Select(p => p["编码"]).ToList());

                // A wire whose 对应簧片 equals the code of the connector at its position needs no
                // extra terminal, so it is removed.
                wireContent.RemoveAll(p =>
                {
                    return p.Keys.Contains("位置") && posCode.Keys.Contains(p["位置"]) && posCode[p["位置"]] == p["对应簧片"];
                });
            }

            // Cascade terminals are counted by _extract_cascade_spring, so these rows are removed
            // here to avoid double counting.
            wireContent.RemoveAll(p =>
            {
                return p.Keys.Contains("级联") && !string.IsNullOrEmpty(p["级联"]) && (p["级联"].Split('-').Count() == 3);
            });

            //还要删除所有集中在同一个孔位的条目
            StringTable tempContent = new StringTable();
            foreach (StringPair cur in wireContent)
            {
                StringPair temp = cur * new List<string> { "位置", "孔位" };
                // A row is kept when nothing has been kept yet, when it lacks 位置 or 孔位, or when
                // (tempContent ^ temp) is empty, i.e. no kept row matches its position and cavity.
                // This is how two wires in one cavity count as one terminal.
                if (tempContent.Count == 0 || temp.Keys.Count != 2 || (tempContent ^ temp).Count == 0)
                {
                    tempContent.Add(cur);
                }
            }

            //最后统计短路线对应连接器的簧片
            StringTable shortWire = SourceContent ^ new List<string> { "短路线号", "对应簧片" };

            // Short-circuit rows are added after the cavity filter, so they are never merged by
            // cavity.
            wireContent = tempContent + shortWire;

            //进行格式整理
            StringTable springs = new StringTable();
            foreach (StringPair p in wireContent)
            {
                // Each remaining entry counts as exactly one piece.
                StringPair fact = _append_spring_factory(p);
                fact.Add("数量", "1");

                springs.Add(fact);
            }

            return springs;
        }

        /// <summary>
        /// Same as _append_spring_factory for the 防水栓 key, except that only 附件 rows are searched.
        /// </summary>
        private StringPair _append_water_seal_factory(StringPair row)
        {
            //根据编码连接
            string plug = row["防水栓"];

            StringPair factInfo = SourceContent.Find(p =>
            {
                return p.Keys.Contains("块名") && p["块名"] == "附件" && p.Keys.Contains("编码") && p["编码"] == plug;
            });

            if (factInfo == null)
            {
                factInfo = new StringPair();
                factInfo.Add("名称", "防水栓");
                factInfo.Add("编码", plug);
            }
            else
            {
                // The edits are made on a new StringPair built from the match, not on the matched
                // row itself.
                factInfo = new StringPair(factInfo);
                factInfo.Remove("插入点X");
                factInfo.Remove("插入点Y");
                factInfo.Remove("块名");
                factInfo.Remove("Ha-Dl");
                factInfo.Remove("位置");
                factInfo.Remove("数量");

                factInfo.Remove("名称");
                factInfo.Remove("编码");

                factInfo.Add("名称", "防水栓");
                factInfo.Add("编码", plug);
            }

            return factInfo;
        }

        /// <summary>
        /// Produces one seal row per wire entry with a 防水栓, one per cavity, plus one per
        /// short-circuit entry with a seal. Unlike _extract_spring, seals supplied by connectors
        /// and cascade rows are not removed.
        /// </summary>
        private StringTable _extract_plug()
        {
            //第一步，寻找所有布线中的电线
            StringTable wireContent = SourceContent ^ new List<string> { "线号", "防水栓" };

            //找到所有没有针对短路绕的防水栓索引
            StringTable shortWire = SourceContent ^ new List<string> { "短路线号", "防水栓" };

            //还要删除所有集中在同一个孔位的条目
            StringTable tempContent = new StringTable();
            foreach (StringPair cur in wireContent)
            {
                StringPair temp = cur * new List<string> { "位置", "孔位" };
                if (tempContent.Count == 0 || temp.Keys.Count != 2 || (tempContent ^ temp).Count == 0)
                {
                    tempContent.Add(cur);
                }
            }

            // As in _extract_spring, short-circuit rows skip the cavity filter.
            wireContent = tempContent + shortWire;

            //进行格式整理
            StringTable plugs = new StringTable();
            foreach (StringPair p in wireContent)
            {
                StringPair fact = _append_water_seal_factory(p);
                fact.Add("数量", "1");

                plugs.Add(fact);
            }

            return plugs;
        }

        bool _is_detail(StringPair row)
        {
            if (row.Keys.Contains("线号") && !string.IsNullOrEmpty(row["线号"]) && detailNames.Contains("电线"))
            {
                return true;
            }
            else if (row.Keys.Contains("名称"))
            {
                if (detailNames.Contains(row["名称"]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates 数量 as an expression in every RemainSourceContent row. Wire rows are not
        /// touched.
        /// </summary>
        protected virtual void _expression_to_number()
        {
            RemainSourceContent.ForEach(p =>
            {
                if (p.Keys.Contains("数量"))
                {
                    if (!string.IsNullOrEmpty(p["数量"]))
                    {
                        try
                        {
                            CalculateExpression calculator = new CalculateExpression();
                            // A result is written back only when it is non-empty. If the
                            // calculator throws, the exception is swallowed and the original text
                            // stays.
                            string count = calculator.Caculate(p["数量"]);
                            if (!string.IsNullOrEmpty(count))
                            {
                                p.Remove("数量");
                                p.Add("数量", count);
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
            });
        }

        /// <summary>
        /// For connectors that come with their own wires, zeroes every wire touching those
        /// positions. It also removes accessory data from wire-routing rows and drops loose
        /// accessory rows at those positions.
        /// </summary>
        protected virtual void _socket_self_attach_wire(List<string> locations)
        {
            //首先把电线清除
            RemainWireContent.ForEach(p =>
            {
                // && binds tighter than ||, so a wire matches if either end, 位置1 or 位置2, is one of
                // the locations.
                if (p.Keys.Contains("位置1") && locations.Contains(p["位置1"]) || p.Keys.Contains("位置2") && locations.Contains(p["位置2"]))
                {
                    p.Remove("长度");
                    p.Add("长度", "0");

                    p.Remove("裁线长度");
                    p.Add("裁线长度", "0");

                    p.Remove("数量");
                    p.Add("数量", "0");
                }
            });

            //清除布线条目信息
            RemainSourceContent.ForEach(p =>
            {
                // The extractors read SourceContent, not this table, so the terminals and seals
                // they count are not affected by these removals.
                if (p.Keys.Contains("线号") && !string.IsNullOrEmpty(p["线号"]) && p.Keys.Contains("位置") && locations.Contains(p["位置"]))
                {
                    List<string> tags = new List<string> { "辅助", "防水栓", "对应簧片", "标识管编码" };
                    foreach (string tag in tags)
                    {
                        p.Remove(tag);
                    }
                }
            });

            //清除附件信息
            RemainSourceContent.RemoveAll(p =>
            {
                // Accessories at those positions are removed, except rows named 管, which stay in
                // the bill.
                return p.Keys.Contains("块名") && p["块名"] == "附件" && p.Keys.Contains("位置") && locations.Contains(p["位置"]) && (!p.Keys.Contains("名称") || p["名称"] != "管");
            });
        }
        /// <summary>
        /// Marks rows at positions whose connector has 自带线 "是" in SourceContent. Connector rows
        /// that already have 备注 get "&amp;自带线" appended, and every other row with 块名 at those
        /// positions has 备注 overwritten with "自带线".
        /// </summary>
        protected virtual void _socket_self_attach_remark()
        {
            //先找出所有带线束的连接器
            StringTable LinkHasWire = new StringTable(SourceContent.FindAll(p =>
            {
                if (p.Keys.Contains("块名") && p.Keys.Contains("位置"))
                {
                    if (p["块名"] == "连接器" || p["块名"] == "虚拟连接器")
                    {
                        if (p.Keys.Contains("自带线") && p["自带线"] == "是")
                        {
                            return true;
                        }
                    }
                }
                return false;
            }));

            // Distinct positions, so a connector listed twice is handled once.
            List<string> locations = LinkHasWire.Select(p => p["位置"]).Distinct().ToList();

            RemainSourceContent.ForEach(p =>
            {
                // For example, a connector with 备注 "A" ends up with "A&自带线", and an empty 备注
                // becomes "自带线".
                if (p.Keys.Contains("块名") && p.Keys.Contains("位置") && locations.Contains(p["位置"]) && p.Keys.Contains("备注"))
                {
                    if (p["块名"] == "连接器" || p["块名"] == "虚拟连接器")
                    {
                        string temp = p["备注"];
                        p.Remove("备注");
                        if (string.IsNullOrEmpty(temp))
                        {
                            p.Add("备注", "自带线");
                        }
                        else
                        {
                            p.Add("备注", temp +  "&自带线" );
                        }
                        return;
                    }
                }
                // This also covers connector rows that have no 备注 key. Any earlier remark on
                // non-connector rows at these positions is lost.
                if (p.Keys.Contains("块名") && p.Keys.Contains("位置") && locations.Contains(p["位置"]))
                {
                    p.Remove("备注");
                    p.Add("备注", "自带线");
                }
            });
        }
        /// <summary>
        /// Remarks are added first, and the positions used for zeroing wires are then taken from
        /// RemainSourceContent instead of SourceContent.
        /// </summary>
        protected virtual void _bom_self_attach_wire()
        {
            //连接器自带线束处理
            _socket_self_attach_remark();

            //备注信息中是否包含“自带线束”
            StringTable LinkHasWire = new StringTable(RemainSourceContent.FindAll(p =>
            {
                if (p.Keys.Contains("块名"))
                {
                    if (p["块名"] == "连接器" || p["块名"] == "虚拟连接器")
                    {
                        if (p.Keys.Contains("自带线") && p.Keys.Contains("位置") && p["自带线"] == "是")
                        {
                            return true;
                        }
                    }
                }
                return false;
            }));

            List<string> locations = LinkHasWire.Select(p => p["位置"]).Distinct().ToList();

            _socket_self_attach_wire(locations);
        }

        /// <summary>
        /// Greedy grouping: each row goes to the first existing accumulator whose AddItem accepts
        /// it, in creation order. Otherwise a new accumulator is started.
        /// </summary>
        protected virtual List<bomAccumulator> _bom_group(StringTable allMat)
        {
            List<bomAccumulator> boms = new List<bomAccumulator>();
            foreach (StringPair row in allMat)
            {
                bool groupFlag = false;

                foreach (bomAccumulator an in boms)
                {
                    if (an.AddItem(row))
                    {
                        groupFlag = true;
                        break;
                    }
                }

                if (!groupFlag)
                {
                    bomAccumulator newBom = new bomAccumulator(primeKeys);

                    // Detail status is decided only by the row that opens the group.
                    if (row.Keys.Contains("名称") && detailNames.Contains(row["名称"]))
                    {
                        newBom.isDetail = true;
                    }

                    // If even a fresh accumulator rejects the row, the row is silently dropped
                    // from the bill.
                    if (newBom.AddItem(row))
                    {
                        boms.Add(newBom);
                    }
                }
            }

            return boms;
        }

        /// <summary>
        /// Five removal passes over RemainSourceContent. They drop drawing helper blocks, terminal
        /// and seal rows (counted by the extractors instead), the 防水堵 and 雨塞 rows of the 梅花球 block,
        /// names not in matNames, and any row with a 线号.
        /// </summary>
        protected virtual void _remain_mat_filt()
        {
            RemainSourceContent.RemoveAll(p =>
            {
                if (p.Keys.Contains("块名"))
                {
                    // Regex.Match searches anywhere in the string, so these patterns match
                    // whenever they occur inside 块名.
                    if (p["块名"] == "分支点" || p["块名"] == "节点长度" ||
                        System.Text.RegularExpressions.Regex.Match(p["块名"], "图框").Success ||
                        System.Text.RegularExpressions.Regex.Match(p["块名"], "电线*").Success ||
                        System.Text.RegularExpressions.Regex.Match(p["块名"], "短路点*").Success)
                    {

                        return true;
                    }
                }
                return false;
            });

            // Terminals and seals come from _extract_spring and _extract_plug, so drawn copies are
            // removed to avoid counting them twice.
            RemainSourceContent.RemoveAll(p =>
            {
                if (p.Keys.Contains("名称"))
                {
                    if (p["名称"] == "端子" || p["名称"] == "防水栓")
                    {
                        return true;
                    }
                }

                return false;
            });

            RemainSourceContent.RemoveAll(p =>
            {
                if (p.Keys.Contains("块名"))
                {
                    if (p["块名"] == "梅花球")
                    {
                        if (p.Keys.Contains("名称"))
                        {
                            if (p["名称"] == "防水堵" || p["名称"] == "雨塞")
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            });

            // This whitelist pass runs after the specific passes, so it alone decides on every row
            // the earlier passes kept.
            RemainSourceContent.RemoveAll(p =>
            {
                if (!p.Keys.Contains("名称") || !matNames.Contains(p["名称"]))
                {
                    return true;
                }

                return false;
            });

            // Wire data is counted through RemainWireContent, so wire-routing rows in the source
            // table are dropped.
            RemainSourceContent.RemoveAll(p =>
            {
                if (p.Keys.Contains("线号"))
                {
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// Runs the whole pipeline and returns the final bill. The order matters: wire zeroing
        /// comes before extraction, quantity evaluation comes before tube codes, sheath extraction
        /// comes before twisted-wire extraction, and filtering comes last before the tables are
        /// combined.
        /// </summary>
        public virtual StringTable Caculate()
        {
            // Each call starts from fresh copies of the public tables.
            RemainSourceContent = new StringTable(SourceContent);
            RemainWireContent = new StringTable(WireContent);

            // A wire's quantity is its cut length, and unnamed wires are named 电线 so that
            // BomPostProcess treats them as measured goods.
            RemainWireContent.ForEach(p =>
            {
                if (p.Keys.Contains("裁线长度"))
                {
                    p.Remove("数量");
                    p.Add("数量", p["裁线长度"]);
                }

                if (!p.Keys.Contains("名称"))
                {
                    p.Add("名称", "电线");
                }
            });

            // A tube's quantity is its length L.
            RemainSourceContent.ForEach(p =>
            {
                if (p.Keys.Contains("块名"))
                {
                    if (p["块名"] == "管")
                    {
                        if (p.Keys.Contains("L"))
                        {
                            p.Remove("数量");
                            p.Add("数量", p["L"]);
                        }
                    }
                }
            });

            //带线表格的处理
            _bom_self_attach_wire();

            //拿出簧片对应关系
            StringTable springs = _extract_spring();
            StringTable plugs = _extract_plug();
            // Springs, plugs and cascade terminals are taken from SourceContent before filtering,
            // so _remain_mat_filt does not affect them.
            StringTable cascadeSprings = _extract_cascade_spring();

            //对数量，长度数据进行表达式处理
            _expression_to_number();

            //管类物料进行默认编码
            _tube_default_code();

            //如果需要套管分开
            _extract_sheath_wire();

            //如果需要绞线分开
            _extract_spin_wire();

            //一些物料需要从列表中去掉
            _remain_mat_filt();

            //把需要勾选的物料添加到列表中
            StringTable allMat = RemainSourceContent + RemainWireContent + springs + plugs + cascadeSprings + SheathWires + SpinWires;
            // Source rows come first, then wires, terminals, seals, cascade terminals, sheathed
            // wires and twisted wires, and this order decides which accumulator each row opens or
            // joins.
            List<bomAccumulator> result = _bom_group(allMat);

            //进行Bom表聚合
            StringTable finalResult = new StringTable(result.Select(p => p.Accumulate()).ToList());

            // Units and tube length scaling are applied only after accumulation.
            finalResult = BomPostProcess(finalResult);

            return finalResult;
        }


    }
}
