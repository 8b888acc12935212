/*
 * Draws one node of a wire or short-circuit diagram in AutoCAD: its name, the line to its parent,
 * a label for the wire on that line, and terminal, seal and gauge notes around it. ExtractWireRow
 * and ExtractShortRow look up this node's wire or short-circuit record by its _name and _parent,
 * trying a fixed series of key combinations, and store the first hit in _wire_info or _short_info.
 * Draw then reads those two pairs together with wireContent, colorDict and curys to build the
 * text. Every drawing helper commits its own CadSimpleSkitch and records the new entity's ObjectId
 * in allEntity. The extract methods read _name, which _draw_name rewrites, so they must run before
 * Draw.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wire
{
    /// <summary>
    /// _wire_info and _short_info start empty and stay empty unless an extract method finds a
    /// record, so each piece of Draw that depends on them can be skipped independently.
    /// </summary>
    public class ShortNodeBelnevia : ShortNode
    {
        /// <summary>
        /// 用于保存线 列表中一个字典
        /// </summary>
        private Fenbevia.StringPair _wire_info;

        /// <summary>
        /// 用于保存短路 列表中一个字典
        /// </summary>
        private Fenbevia.StringPair _short_info;

        /// <summary>
        /// 用于绘制这行文字的坐标
        /// </summary>
        public List<string> _all_posit;

        /// <summary>
        /// 临时表
        /// </summary>
        public Fenbevia.StringTable wireContent { set; get; } = new Fenbevia.StringTable();
        /// <summary>
        /// 颜色表
        /// </summary>
        public WireColor colorDict { get; set; }
        /// <summary>
        /// 颜色表的序号
        /// </summary>
        public string curys { get; set; } = "";

        /// <summary>
        /// 组名称相同的一组短路线
        /// </summary>
        public Fenbevia.StringTable onegroup { get; set; } = new Fenbevia.StringTable();
        /// <summary>
        /// 初始化节点绘图几何特性信息
        /// 用于规定节点绘图位置
        /// </summary>
        public override void _init_geo()
        {
            // Overrides the base geometry with this node type's box width, box height and spacing
            // values.
            _node_width = 20;
            _node_height = 7;
            _this_hor = 15;
            _slop_width = 10;
        }

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ShortNodeBelnevia() : base()
        {
            // Both info pairs start empty rather than null, so the Count checks in Draw and
            // _draw_line_text work even when no extraction ran or nothing matched.
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
        }

        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="str"></param>
        public ShortNodeBelnevia(string[] str) : base(str)
        {
            // Same empty start as the parameterless constructor; the string array goes only to the
            // base constructor.
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
        }

        /// <summary>
        /// 用于提取线的信息
        /// </summary>
        /// <param name="wireTable"></param>
        public void ExtractWireRow(Fenbevia.StringTable wireTable)
        {
            // Searches spliter.pseudoWireContent for the wire that connects this node to its
            // parent, trying one key combination after another and stopping at the first that
            // returns rows; only the first row of that result is used.
            Fenbevia.StringPair wireOne = new Fenbevia.StringPair();

            Fenbevia.StringTable dictwires;

            // Only the spliter's wire table is searched here; the wireTable argument is not read.
            dictwires = spliter.pseudoWireContent;

            //这是一条导线 存一起
            //去对应表寻找这里的对应关系
            if (_parent.Length == 0)
            {
                //退出 部分节点没有父节点
                return;
            }
            //_parent='213-2' //连接点名称
            string pzhi = "";
            string pkuang = "";
            // For a parent of "213-2", pzhi becomes "213" and pkuang becomes "2"; anything after a
            // second '-' is dropped. Without a '-', both stay empty and the queries that use them
            // search with empty strings.
            if (_parent.IndexOf('-') > -1)
            {
                //节点
                pzhi = _parent.Split('-')[0];
                pkuang = _parent.Split('-')[1];
            }

            //_name='214-23' 线名称
            string pzhi2 = "";
            string pkuang2 = "";

            // Same split for this node's own name, used by the later queries that treat the name
            // as a connector and hole.
            if (_name.IndexOf('-') > -1)
            {
                //节点
                pzhi2 = _name.Split('-')[0];
                pkuang2 = _name.Split('-')[1];
            }
            if (wireOne.Count == 0)
            {
                // First try: wire number equals _name and end 1 equals the whole parent string.
                // The parent then sits at end 1, so this node is end 2, and 端子2 and 防水栓2 are
                // copied under the neutral keys 对应簧片 and 防水栓 that Draw reads. Existing keys are
                // not overwritten, because Add would fail on a duplicate key.
                var pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置1" }, new List<string> { _name, _parent });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                    if ((wireOne.Keys).Contains("端子2") && wireOne["端子2"] != "" && !(wireOne.Keys).Contains("对应簧片"))
                    {
                        wireOne.Add("对应簧片", wireOne["端子2"]);
                    }

                    if ((wireOne.Keys).Contains("防水栓2") && wireOne["防水栓2"] != "" && !(wireOne.Keys).Contains("防水栓"))
                    {
                        wireOne.Add("防水栓", wireOne["防水栓2"]);
                    }

                }
            }
            if (wireOne.Count == 0)
            {
                // Mirror of the first try with the parent at end 2, so this node's terminal and
                // seal come from end 1.
                var pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置2" }, new List<string> { _name, _parent });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                    if ((wireOne.Keys).Contains("端子1") && wireOne["端子1"] != "" && !(wireOne.Keys).Contains("对应簧片"))
                    {
                        wireOne.Add("对应簧片", wireOne["端子1"]);
                    }

                    if ((wireOne.Keys).Contains("防水栓1") && wireOne["防水栓1"] != "" && !(wireOne.Keys).Contains("防水栓"))
                    {
                        wireOne.Add("防水栓", wireOne["防水栓1"]);
                    }
                }
            }
            if (wireOne.Count == 0)
            {
                // Same as the first try, but the parent is matched as separate connector and hole
                // columns, for tables that store them apart.
                var pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置1", "孔位1" }, new List<string> { _name, pzhi, pkuang });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                    if ((wireOne.Keys).Contains("端子2") && wireOne["端子2"] != "" && !(wireOne.Keys).Contains("对应簧片"))
                    {
                        wireOne.Add("对应簧片", wireOne["端子2"]);
                    }

                    if ((wireOne.Keys).Contains("防水栓2") && wireOne["防水栓2"] != "" && !(wireOne.Keys).Contains("防水栓"))
                    {
                        wireOne.Add("防水栓", wireOne["防水栓2"]);
                    }
                }
            }
            if (wireOne.Count == 0)
            {
                // Parent as end 2 by connector and hole, so end 1's terminal and seal are copied.
                var pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置2", "孔位2" }, new List<string> { _name, pzhi, pkuang });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                    if ((wireOne.Keys).Contains("端子1") && wireOne["端子1"] != "" && !(wireOne.Keys).Contains("对应簧片"))
                    {
                        wireOne.Add("对应簧片", wireOne["端子1"]);
                    }

                    if ((wireOne.Keys).Contains("防水栓1") && wireOne["防水栓1"] != "" && !(wireOne.Keys).Contains("防水栓"))
                    {
                        wireOne.Add("防水栓", wireOne["防水栓1"]);
                    }
                }
            }
            if (wireOne.Count == 0)
            {
                // From here on the wire number is not used: the name and the parent are matched as
                // the two end positions. These matches copy no terminal or seal, so Draw shows no
                // T: or S: note for them unless the record already has those keys.
                var pstt = new Fenbevia.StringPair(new List<string> { "位置1", "位置2" }, new List<string> { _name, _parent });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }

            if (wireOne.Count == 0)
            {
                // Reversed roles: name at end 2, parent at end 1.
                var pstt = new Fenbevia.StringPair(new List<string> { "位置2", "位置1" }, new List<string> { _name, _parent });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }
            if (wireOne.Count == 0)
            {
                // Name as end 1 and the parent split into end 2's connector and hole.
                var pstt = new Fenbevia.StringPair(new List<string> { "位置1", "位置2", "孔位2" }, new List<string> { _name, pzhi, pkuang });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }
            if (wireOne.Count == 0)
            {
                // Name as end 2 and the parent split into end 1's connector and hole.
                var pstt = new Fenbevia.StringPair(new List<string> { "位置2", "位置1", "孔位1" }, new List<string> { _name, pzhi, pkuang });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }
            if (wireOne.Count == 0)
            {
                // The name is treated as a connector and hole as well, e.g. "214-23" becomes 位置1
                // "214", 孔位1 "23", with the whole parent at end 2.
                var pstt = new Fenbevia.StringPair(new List<string> { "位置1", "孔位1", "位置2" }, new List<string> { pzhi2, pkuang2, _parent });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }
            if (wireOne.Count == 0)
            {
                var pstt = new Fenbevia.StringPair(new List<string> { "位置2", "孔位2", "位置1" }, new List<string> { pzhi2, pkuang2, _parent });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }
            if (wireOne.Count == 0)
            {
                // Last tries: both ends fully split, first with this node at end 1, then at end 2.
                var pstt = new Fenbevia.StringPair(new List<string> { "位置1", "孔位1", "位置2", "孔位2" }, new List<string> { pzhi2, pkuang2, pzhi, pkuang });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }
            if (wireOne.Count == 0)
            {
                var pstt = new Fenbevia.StringPair(new List<string> { "位置2", "孔位2", "位置1", "孔位1" }, new List<string> { pzhi2, pkuang2, pzhi, pkuang });
                var wirets = dictwires ^ pstt;
                if ((wirets).Count >= 1)
                {
                    wireOne = (wirets)[0];
                }
            }
            // _wire_info is replaced only on a hit, so a failed search leaves the previous value,
            // empty after construction.
            if (wireOne.Count != 0)
            {
                _wire_info = wireOne;
            }
        }

        /// <summary>
        /// 用于提取短路的信息
        /// </summary>
        public void ExtractShortRow(Fenbevia.StringTable wireTable)
        {
            // Builds this node's short-circuit record in shortPair1: first finds its row in
            // wireTable for the terminal and auxiliary values, then adds the short-circuit number
            // and overlap from the spliter's short-circuit rows.
            string staa = _name;
            List<string> nameinfors = new List<string> { };
            if (staa.IndexOf("-") != -1)
            {
                // A name such as "214-23" gives ["214", "23"]; without a '-' the list stays empty
                // and the connector-and-hole steps are skipped.
                nameinfors = staa.Split('-').ToList();
            }
            Fenbevia.StringPair shortOne = new Fenbevia.StringPair();

            Fenbevia.StringTable dictshorts = new Fenbevia.StringTable();
            Fenbevia.StringPair shortPair1 = new Fenbevia.StringPair();
            // Rows carrying a 短路线号 key are appended to the inherited allshortDescribs list on
            // every call.
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(p =>
            {
                return p.Keys.Contains("短路线号");
            }));
            List<string> allnamelist = new List<string> { };
            if (allshortDescribs.Count() > 0)
            {
                // Collects the non-empty E1 values of those rows; the first two lookups run only
                // when _name is one of them.
                foreach (var pairinfor in allshortDescribs)
                {
                    if ((pairinfor.Keys.Contains("E1")) && (pairinfor["E1"] != ""))
                    {
                        allnamelist.Add(pairinfor["E1"]);
                    }
                }

            }
            if (allnamelist.Count() > 0)
            {
                allnamelist.Distinct();
            }

            // Unlike ExtractWireRow, the terminal and auxiliary values come from the same side
            // that matched: a match on 位置1 takes 端子1 and 辅助1.
            if (shortPair1.Count() == 0 && (allnamelist.Contains(_name)))
            {
                List<string> pstt = new List<string> { "位置1" };
                var shortPair = new Fenbevia.StringPair(pstt, new List<string> { _name });
                dictshorts = wireTable ^ shortPair;
                if (dictshorts.Count() > 0)
                {
                    shortOne = dictshorts[0];
                    if (shortOne.Keys.Contains("端子1") && (!shortPair1.Keys.Contains("对应簧片")))
                    {
                        shortPair1.Add("对应簧片", shortOne["端子1"]);
                    }

                    if (shortOne.Keys.Contains("辅助1") && (!shortPair1.Keys.Contains("辅助")))
                    {
                        shortPair1.Add("辅助", shortOne["辅助1"]);
                    }

                }
            }
            // shortPair1 stays empty when a row matched but lacked 端子 and 辅助 keys, so the next
            // step is still tried.
            if (shortPair1.Count() == 0 && allnamelist.Contains(_name))
            {
                List<string> pstt = new List<string> { "位置2" };
                var shortPair = new Fenbevia.StringPair(pstt, new List<string> { _name });
                dictshorts = wireTable ^ shortPair;
                if (dictshorts.Count() > 0)
                {
                    shortOne = dictshorts[0];
                    if (shortOne.Keys.Contains("端子2") && (!shortPair1.Keys.Contains("对应簧片")))
                    {
                        shortPair1.Add("对应簧片", shortOne["端子2"]);
                    }

                    if (shortOne.Keys.Contains("辅助2") && (!shortPair1.Keys.Contains("辅助")))
                    {
                        shortPair1.Add("辅助", shortOne["辅助2"]);
                    }

                }
            }
            // nameinfors holds at least two parts whenever it is non-empty, so index 1 exists.
            if (shortPair1.Count() == 0 && nameinfors.Count() != 0)
            {
                List<string> pstt = new List<string> { "位置1", "孔位1" };
                var shortPair = new Fenbevia.StringPair(pstt, new List<string> { nameinfors[0], nameinfors[1] });
                dictshorts = wireTable ^ shortPair;
                if (dictshorts.Count > 0)
                {
                    shortOne = dictshorts[0];
                    if ((shortOne.Keys.Contains("端子1")) && (!shortPair1.Keys.Contains("对应簧片")))
                    {
                        shortPair1["对应簧片"] = shortOne["端子1"];
                    }

                    if ((shortOne.Keys.Contains("辅助1")) && (!shortPair1.Keys.Contains("辅助")))
                    {
                        shortPair1["辅助"] = shortOne["辅助1"];
                    }

                }
            }
            if ((shortPair1.Count() == 0) && (nameinfors.Count() != 0))
            {
                List<string> pstt = new List<string> { "位置2", "孔位2" };
                var shortPair = new Fenbevia.StringPair(pstt, new List<string> { nameinfors[0], nameinfors[1] });
                dictshorts = wireTable ^ shortPair;
                if (dictshorts.Count() > 0)
                {
                    shortOne = dictshorts[0];
                    if (shortOne.Keys.Contains("端子2") && (!shortPair1.Keys.Contains("对应簧片")))
                    {
                        shortPair1["对应簧片"] = shortOne["端子2"];
                    }


                    if (shortOne.Keys.Contains("辅助2") && (!shortPair1.Keys.Contains("辅助")))
                    {
                        shortPair1["辅助"] = shortOne["辅助2"];
                    }

                }


            }
            // The short-circuit number and overlap are added only after a terminal or auxiliary
            // value was found; otherwise _short_info keeps its previous value.
            if (shortPair1.Count() != 0)
            {
                Fenbevia.StringTable stst = new Fenbevia.StringTable();

                stst.AddRange(spliter.sourceContent.FindAll(p =>
                {
                    return p.Keys.Contains("短路线号");
                }));

                if (stst.Count() > 0)
                {
                    List<string> pstr = new List<string> { "E1" };
                    Fenbevia.StringPair stpr = new Fenbevia.StringPair(pstr, new List<string> { _name });
                    // Selects the short-circuit row whose E1 equals this node's name; only the
                    // first one is used.
                    Fenbevia.StringTable tshortcc = stst ^ stpr;
                    if (tshortcc.Count() > 0)
                    {
                        Fenbevia.StringPair stpr1 = tshortcc[0];
                        if (stpr1.Keys.Contains("短路线号") && (stpr1["短路线号"] != ""))
                        {
                            // The indexer assignment replaces any existing value instead of
                            // failing on a duplicate key.
                            shortPair1["短路线号"] = stpr1["短路线号"];
                        }

                        if (stpr1.Keys.Contains("搭接") && (stpr1["搭接"] != ""))
                        {
                            shortPair1.Add("搭接", stpr1["搭接"]);
                        }
                    }
                }
                // Fallback for the short-circuit number: it is taken from the first row of
                // onegroup, but only if that row's 位置 and 孔位 equal this node's name parts and no
                // number was set above.
                if (nameinfors.Count() != 0 && onegroup.Count() > 0)
                {
                    var oneshort = onegroup[0];
                    if (oneshort.Keys.Contains("位置") && oneshort.Keys.Contains("孔位"))
                    {
                        if (oneshort["位置"] == nameinfors[0] && oneshort["孔位"] == nameinfors[1])
                        {
                            if (!(shortPair1.Keys.Contains("短路线号")))
                            {
                                if (oneshort.Keys.Contains("短路线号") && oneshort["短路线号"] != "")
                                {
                                    shortPair1.Add("短路线号", oneshort["短路线号"]);
                                }
                            }
                        }
                    }
                }
                _short_info = shortPair1;
            }


        }


        /// <summary>
        /// 绘制名称名称名称信息
        /// </summary>
        public override void _draw_name()
        {
            // Replaces _name with the far end of this node's wire before drawing it, using the
            // same first four queries as ExtractWireRow. For example, with the parent at end 1 and
            // a row whose 位置2 is "214" and 孔位2 is "23", the drawn name is "214-23"; without a hole
            // it is just "214".
            string pzhi = "";
            string pkuang = "";

            if (_parent.IndexOf('-') > -1)
            {
                pzhi = _parent.Split('-')[0];
                pkuang = _parent.Split('-')[1];
            }
            var wirenow = spliter.pseudoWireContent;
            var cutTable = new Fenbevia.StringTable();

            var pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置1" }, new List<string> { _name, _parent });

            // Each later query runs only when the one before found no rows, and _name changes only
            // when rows were found, so every query still uses the original name.
            if (cutTable.Count() == 0)
            {
                pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置1" }, new List<string> { _name, _parent });
                cutTable = wirenow ^ pstt;
                if (cutTable.Count() > 0)
                {
                    var cutOne = cutTable[0];
                    // If the matching row has no far-end position, _name stays unchanged and the
                    // remaining queries are skipped, since cutTable is no longer empty.
                    if (cutOne.Keys.Contains("位置2") && cutOne["位置2"] != "")
                    {
                        if (cutOne.Keys.Contains("孔位2") && cutOne["孔位2"] != "")
                        {
                            _name = cutOne["位置2"] + "-" + cutOne["孔位2"];
                        }
                        else
                        {
                            _name = cutOne["位置2"];
                        }
                    }

                }

            }
            if (cutTable.Count() == 0)
            {
                pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置2" }, new List<string> { _name, _parent });

                cutTable = wirenow ^ pstt;
                if (cutTable.Count() > 0)
                {

                    var cutOne = cutTable[0];
                    if (cutOne.Keys.Contains("位置1") && cutOne["位置1"] != "")
                    {
                        cutOne = cutTable[0];
                        if (cutOne.Keys.Contains("孔位1") && cutOne["孔位1"] != "")
                        {
                            _name = cutOne["位置1"] + "-" + cutOne["孔位1"];
                        }
                        else
                        {
                            _name = cutOne["位置1"];

                        }

                    }
                }
            }
            if (cutTable.Count() == 0)
            {
                pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置1", "孔位1" }, new List<string> { _name, pzhi, pkuang });

                cutTable = wirenow ^ pstt;
                if (cutTable.Count > 0)
                {

                    var cutOne = cutTable[0];
                    if (cutOne.Keys.Contains("位置2") && cutOne["位置2"] != "")
                    {
                        if (cutOne.Keys.Contains("孔位2") && cutOne["孔位2"] != "")
                        {
                            _name = cutOne["位置2"] + "-" + cutOne["孔位2"];
                        }
                        else
                        {
                            _name = cutOne["位置2"];

                        }
                    }
                }
            }
            if (cutTable.Count() == 0)
            {

                pstt = new Fenbevia.StringPair(new List<string> { "线号", "位置2", "孔位2" }, new List<string> { _name, pzhi, pkuang });
                cutTable = wirenow ^ pstt;
                if (cutTable.Count() > 0)
                {
                    var cutOne = cutTable[0];
                    if (cutOne.Keys.Contains("位置1") && cutOne["位置1"] != "")
                    {
                        if (cutOne.Keys.Contains("孔位1") && cutOne["孔位1"] != "")
                        {
                            _name = cutOne["位置1"] + "-" + cutOne["孔位1"];
                        }
                        else
                        {
                            _name = cutOne["位置1"];
                        }
                    }
                }
            }
            // The name is drawn centered, one unit below the node's coordinate.
            var a = new Point2d(_coord.X, _coord.Y - 1);
            Fenbevia.CadSimpleSkitch o = new Fenbevia.CadSimpleSkitch();
            char align = 'C';
            if (!string.IsNullOrEmpty(_name))
            {

                ObjectId drawtext = o.DrawText(_name, a, a, 2.5, 0.8, align);
                o.Commit();
                allEntity.Add(drawtext);
            }
            else
            {
                // The sketch is committed even when there is no text.
                o.Commit();
            }
        }

        /// <summary>
        /// 绘制线信息的文本
        /// </summary>
        public void _draw_line_text()
        {
            // Writes the wire label at the middle of the segment between the second and third
            // alignment points, ordered by X so cursorpos1 is the left one.
            List<Point2d> posits = _get_align_coord();
            Point2d cursorpos1, cursorpos2;
            Point2d corpos = posits[1];
            if (corpos.X > posits[2].X)
            {

                cursorpos1 = posits[2];
                cursorpos2 = posits[1];
            }
            else
            {
                cursorpos1 = posits[1];
                cursorpos2 = posits[2];
            }

            List<string> value = new List<string> { };
            if (_wire_info.Keys.Count() > 0)
            {
                if (_wire_info.Keys.Contains("线号") && _wire_info["线号"] != "")
                {
                    if (_wire_info.Keys.Contains("原线号") && _wire_info["原线号"] != "")
                    {
                        // The values come in the order number, gauge, color, cut length; 原线号 takes
                        // precedence over 线号 when it is set. Without a non-empty 线号, value stays
                        // empty and nothing is drawn.
                        value = _wire_info ^ new List<string> { "原线号", "线径", "颜色", "裁线长度" };
                    }
                    else
                    {
                        value = _wire_info ^ new List<string> { "线号", "线径", "颜色", "裁线长度" };
                    }
                }

                // curys selects how the color code is translated: "1" uses ecColorTrans2, "2" uses
                // ecColorTrans, and any other value leaves the code as stored.
                if (colorDict != null && value.Count() > 2 && value[2] != "")
                {
                    if (curys == "1")
                    {
                        value[2] = colorDict.ecColorTrans2(value[2]);
                    }
                    else if (curys == "2")
                    {
                        value[2] = colorDict.ecColorTrans(value[2]);
                    }

                }
                // A cut length on spliceDescribe overrides the wire's own.
                if (value.Count() > 3 && spliceDescribe != null && spliceDescribe.Keys.Contains("裁线长度") && spliceDescribe["裁线长度"] != "")
                {
                    value[3] = spliceDescribe["裁线长度"];
                }
                string textdraw = "";
                // Parts are joined with spaces, except that the color is appended straight after
                // the gauge: ["W5", "0.5", "R", "300"] gives "W5 0.5R 300".
                for (int i = 0; i < (value.Count()); i++)
                {
                    var textone = value[i];

                    if (textdraw != "")
                    {
                        if (i == 2)
                        {
                            textdraw = textdraw + textone;
                        }
                        else
                        {
                            textdraw = textdraw + " " + textone;
                        }

                    }
                    else
                    {
                        textdraw = textone;
                    }
                }
                var o = new Fenbevia.CadSimpleSkitch();
                // The X is the midpoint and the Y is the average of the two points, raised by one
                // unit.
                Point2d pos = new Point2d(cursorpos1.X + (cursorpos2.X - cursorpos1.X) / 2, cursorpos1.Y - (cursorpos1.Y - cursorpos2.Y) / 2 + 1);
                char align = 'C';
                if (!string.IsNullOrEmpty(textdraw))
                {
                    {
                        ObjectId drawtext = o.DrawText(textdraw, pos, pos, 2.5, 0.8, align);
                        o.Commit();
                        allEntity.Add(drawtext);
                    }
                }

            }


        }

        /// <summary>
        /// 在节点附近绘制附加信息
        /// </summary>
        /// <param name="infor"></param>
        /// <param name="Flag"></param>
        /// <param name="align"></param>
        public void _draw_infor(string infor, string Flag, char align)
        {
            // Placement around the node: "up" is 4.5 above, "down" is 6.5 below, and any other
            // flag is 8 above, so "up" and "other" notes sit on separate rows. Left alignment also
            // moves the text 13 units left, which keeps left and centered notes on the same row
            // apart.
            Point2d pos = new Point2d();

            if (Flag == "up")
            {
                if (align == 'L')
                {
                    pos = new Point2d(_coord.X - 13, _coord.Y + 4.5);
                }
                else
                {
                    pos = new Point2d(_coord.X, _coord.Y + 4.5);
                }
            }
            else if (Flag == "down")
            {
                pos = new Point2d(_coord.X, _coord.Y - 1 - 5.5);
            }
            else
            {
                if (align == 'L')
                {
                    pos = new Point2d(_coord.X - 13, _coord.Y + 4.5 + 3.5);
                }
                else
                {
                    pos = new Point2d(_coord.X, _coord.Y + 4.5 + 3.5);
                }
            }
            // Empty text draws nothing, so callers can pass an empty result from a failed code
            // lookup.
            if (!string.IsNullOrEmpty(infor))
            {
                var o = new Fenbevia.CadSimpleSkitch();
                ObjectId drawtext = o.DrawText(infor, pos, pos, 2.5, 0.8, align);
                o.Commit();
                allEntity.Add(drawtext);
            }
        }

        /// <summary>
        /// 绘制两节点之间的线
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        protected void _draw_interline(Point3d start, Point3d end)
        {
            // Draws a straight segment between the two points and records it like the text
            // entities.
            var o = new Fenbevia.CadSimpleSkitch();
            ObjectId drawline = o.DrawLine(start, end);
            o.Commit();
            allEntity.Add(drawline);
        }

        /// <summary>
        /// 绘图
        /// </summary>
        public override void Draw()
        {
            // Drawing order: split-back when a spliter exists, the node box, the name, which may
            // rewrite _name, the parent line when there is a parent, the wire label, and then the
            // notes from _wire_info and _short_info.
            if (spliter != null)
            {
                _split_back();
            }

            //绘制节点
            _draw_node();
            //用于绘制名称的
            _draw_name();
            //绘制节点到父节点之间的线
            if (!string.IsNullOrEmpty(_parent))
            {
                _draw_line();
            }

            //绘制线的文本
            _draw_line_text();
            //绘制导线和短接线的外部信息

            string xxdcgc = "";
            string dzcd = "";
            // Wire notes are left aligned: the terminal code with a "T:" prefix on the upper row
            // and the seal code with an "S:" prefix on the row above it. An empty code lookup
            // draws nothing.
            if (_wire_info.Count != 0)
            {
                if ((_wire_info.Keys).Contains("对应簧片") && _wire_info["对应簧片"] != "")
                {
                    xxdcgc = _wire_info["对应簧片"].ToString();
                    dzcd = _get_dwgterminalcode("端子", xxdcgc);
                    if (dzcd != "")
                    {
                        dzcd = "T:" + dzcd;
                    }
                    _draw_infor(dzcd, "up", 'L');
                }

                if ((_wire_info.Keys).Contains("防水栓") && _wire_info["防水栓"] != "")
                {
                    xxdcgc = _wire_info["防水栓"].ToString();
                    dzcd = _get_dwgterminalcode("防水栓", xxdcgc);
                    if (dzcd != "")
                    {
                        dzcd = "S:" + dzcd;
                    }
                    _draw_infor(dzcd, "other", 'L');
                }
            }
            // Short-circuit notes are centered: the terminal code on the upper row and the
            // auxiliary text on the row above it.
            if (_short_info.Count() != 0)
            {
                if ((_short_info.Keys).Contains("对应簧片") && _short_info["对应簧片"] != "")
                {
                    xxdcgc = _short_info["对应簧片"].ToString();
                    dzcd = _get_dwgterminalcode("端子", xxdcgc);
                    if (dzcd != "")
                    {
                        dzcd = "T:" + dzcd;
                    }
                    _draw_infor(dzcd, "up", 'C');
                }

                string xxdcgc1 = "";
                double xccc = 0;
                if ((_short_info.Keys).Contains("辅助") && _short_info["辅助"] != "")
                {
                    xxdcgc = _short_info["辅助"].ToString();
                    _draw_infor(xxdcgc, "other", 'C');
                }
                if ((_short_info.Keys).Contains("短路线号") && _short_info["短路线号"] != "")
                {
                    xxdcgc1 = _short_info["短路线号"];
                    // The short-circuit number may list several wires separated by '/'; the
                    // overlap wire is added, and empty and duplicate names are removed. The gauges
                    // of those wires in wireContent are summed and drawn below the node, e.g.
                    // "W1/W2" with overlap "W3" and gauges 0.5, 0.5 and 1 gives "2mm²". Wires not
                    // found, or with an empty gauge, add nothing, and a total of zero draws
                    // nothing.
                    List<string> slist = xxdcgc1.Split('/').ToList();
                    if ((_short_info.Keys).Contains("搭接"))
                    {
                        slist.Add(_short_info["搭接"]);
                    }
                    slist.RemoveAll(p => p == "");
                    slist = slist.Distinct().ToList();
                    foreach (var wirename in slist)
                    {
                        var cutTablethiswire = wireContent ^ new Fenbevia.StringPair(new List<string> { "线号" }, new List<string> { wirename });
                        if (cutTablethiswire.Count() > 0)
                        {
                            var cutTablethiswireone = cutTablethiswire[0];
                            if (cutTablethiswireone.Keys.Contains("线径"))
                            {
                                if (cutTablethiswireone["线径"] != "")
                                {
                                    // double.Parse uses the current culture and throws a
                                    // FormatException on a gauge that is not a number, which stops
                                    // Draw.
                                    xccc = xccc + double.Parse(cutTablethiswireone["线径"]);
                                }
                            }
                        }
                    }
                    if (xccc != 0)
                    {
                        _draw_infor(xccc.ToString() + "mm²", "down", 'C');
                    }

                }
            }
        }
    }
}
