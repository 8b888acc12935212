/*
 * Holds one drawn node of a wire group and the text drawn around it. The group calls
 * ExtractWireRow and ExtractShortRow first. They search the spliter's tables and the wire table
 * through a fixed order of key combinations and keep the first matching row in _wire_info and
 * _short_info. Draw later turns that state into entities: the node, its name rewritten to the
 * matching row's other end, the connecting line, a wire description at the line's midpoint, and
 * the 对应簧片 and 辅助 values above and below the node. Each text drawn here is appended to allEntity.
 */
using System;
using System.Collections.Generic;

using Fenbevia;
using Newtonsoft.Json.Linq;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class ShortNodeTeltador : ShortNode
    {
        /// <summary>
        /// Row matched by ExtractWireRow; _draw_line_text reads the wire description from it. It
        /// keeps its previous value when no row matches.
        /// </summary>
        private StringPair _wire_info;
        /// <summary>
        /// Built by ExtractShortRow with at most the keys 对应簧片 and 辅助; Draw prints them above and
        /// below the node.
        /// </summary>
        private StringPair _short_info;
        public List<string> _all_posit;

        /// <summary>
        /// Assigned by the group in TryParent before the extraction calls run.
        /// </summary>
        public StringTable wireContent
        {
            get;
            set;
        }

        /// <summary>
        /// Optional; when null, the colour value in the wire text is printed untranslated.
        /// </summary>
        public Wire.WireColor colorDict
        {
            get;
            set;
        }

        /// <summary>
        /// Searched by 线号 in _draw_line_text for a 序号 value that is printed under the wire text.
        /// </summary>
        public StringTable xxfxContent
        {
            get;
            set;
        }

        /// <summary>
        /// loadConfig runs only when the runtime type is exactly ShortNodeTeltador, so constructing
        /// a derived type skips it here.
        /// </summary>
        public ShortNodeTeltador()
        {
            this._wire_info = new StringPair();
            this._short_info = new StringPair();
            this.wireContent = new StringTable();
            this.xxfxContent = new StringTable();
            if (this.GetType() != typeof(ShortNodeTeltador))
            {
                return;
            }
            this.loadConfig();
        }

        /// <summary>
        /// Passes str to the base constructor; loadConfig is again limited to the exact type, and
        /// xxfxContent is not assigned here.
        /// </summary>
        public ShortNodeTeltador(string[] str)
            : base(str)
        {
            this._wire_info = new StringPair();
            this._short_info = new StringPair();
            this.wireContent = new StringTable();
            if (this.GetType() != typeof(ShortNodeTeltador))
            {
                return;
            }
            this.loadConfig();
        }

        /// <summary>
        /// Tries twelve key combinations against spliter.pseudoWireContent in a fixed order and
        /// keeps the first row any of them returns. Each later step runs only while nothing has
        /// matched, so the order decides which row wins when several could match.
        /// </summary>
        public void ExtractWireRow(StringTable wireTable)
        {
            StringPair stringPair = new StringPair();
            // Read before the _parent check, so spliter must be set even when _parent is empty.
            StringTable stringTable = this.spliter.pseudoWireContent;
            // With no parent there is nothing to match, and _wire_info keeps its current value.
            if (this._parent.Length == 0)
            {
                return;
            }
            string empty = "";
            string empty2 = "";
            string empty3 = "";
            string empty4 = "";
            // Splits on '-' and keeps only the first two segments, e.g. _parent "X3-5" gives "X3"
            // and "5". Without a '-', both stay empty strings, and those empty strings still take
            // part in the three- and four-key searches below.
            if (this._parent.IndexOf('-') > -1)
            {
                empty = this._parent.Split('-')[0];
                empty2 = this._parent.Split('-')[1];
            }
            if (this._name.IndexOf('-') > -1)
            {
                empty3 = this._name.Split('-')[0];
                empty4 = this._name.Split('-')[1];
            }
            // Steps 1 and 2 treat _name as the 线号 and _parent as the whole position of one end.
            // When the parent is end 1, the row's non-empty 端子2 and 防水栓2 are copied into 对应簧片 and
            // 防水栓 if those keys are absent.
            if (stringPair.Count == 0)
            {
                StringPair otherParam = new StringPair(new string[2] { "线号", "位置1" }, new string[2] { this._name, this._parent });
                if ((stringTable ^ otherParam).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam)[0];
                    if (stringPair.Keys.Contains("端子2") && stringPair["端子2"] != "" && !stringPair.Keys.Contains("对应簧片"))
                    {
                        stringPair.Add("对应簧片", stringPair["端子2"]);
                    }
                    if (stringPair.Keys.Contains("防水栓2") && stringPair["防水栓2"] != "" && !stringPair.Keys.Contains("防水栓"))
                    {
                        stringPair.Add("防水栓", stringPair["防水栓2"]);
                    }
                }
            }
            // Mirror of the previous step with the parent as end 2, so 端子1 and 防水栓1 are copied
            // instead.
            if (stringPair.Count == 0)
            {
                StringPair otherParam2 = new StringPair(new string[2] { "线号", "位置2" }, new string[2] { this._name, this._parent });
                if ((stringTable ^ otherParam2).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam2)[0];
                    if (stringPair.Keys.Contains("端子1") && stringPair["端子1"] != "" && !stringPair.Keys.Contains("对应簧片"))
                    {
                        stringPair.Add("对应簧片", stringPair["端子1"]);
                    }
                    if (stringPair.Keys.Contains("防水栓1") && stringPair["防水栓1"] != "" && !stringPair.Keys.Contains("防水栓"))
                    {
                        stringPair.Add("防水栓", stringPair["防水栓1"]);
                    }
                }
            }
            // Steps 3 and 4 match the parent as a separate position and hole; e.g. _parent "X3-5"
            // needs 位置1 "X3" and 孔位1 "5".
            if (stringPair.Count == 0)
            {
                StringPair otherParam3 = new StringPair(new string[3] { "线号", "位置1", "孔位1" }, new string[3] { this._name, empty, empty2 });
                if ((stringTable ^ otherParam3).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam3)[0];
                    if (stringPair.Keys.Contains("端子2") && stringPair["端子2"] != "" && !stringPair.Keys.Contains("对应簧片"))
                    {
                        stringPair.Add("对应簧片", stringPair["端子2"]);
                    }
                    if (stringPair.Keys.Contains("防水栓2") && stringPair["防水栓2"] != "" && !stringPair.Keys.Contains("防水栓"))
                    {
                        stringPair.Add("防水栓", stringPair["防水栓2"]);
                    }
                }
            }
            if (stringPair.Count == 0)
            {
                StringPair otherParam4 = new StringPair(new string[3] { "线号", "位置2", "孔位2" }, new string[3] { this._name, empty, empty2 });
                if ((stringTable ^ otherParam4).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam4)[0];
                    if (stringPair.Keys.Contains("端子1") && stringPair["端子1"] != "" && !stringPair.Keys.Contains("对应簧片"))
                    {
                        stringPair.Add("对应簧片", stringPair["端子1"]);
                    }
                    if (stringPair.Keys.Contains("防水栓1") && stringPair["防水栓1"] != "" && !stringPair.Keys.Contains("防水栓"))
                    {
                        stringPair.Add("防水栓", stringPair["防水栓1"]);
                    }
                }
            }
            if (stringPair.Count == 0)
            {
                // Steps 5 and 6 treat _name as one end's position and the whole parent as the
                // other end's position; 线号 is not checked, and no extra keys are copied.
                StringPair otherParam5 = new StringPair(new string[2] { "位置1", "位置2" }, new string[2] { this._name, this._parent });
                if ((stringTable ^ otherParam5).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam5)[0];
                }
            }
            if (stringPair.Count == 0)
            {
                StringPair otherParam6 = new StringPair(new string[2] { "位置2", "位置1" }, new string[2] { this._name, this._parent });
                if ((stringTable ^ otherParam6).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam6)[0];
                }
            }
            if (stringPair.Count == 0)
            {
                // Steps 7 and 8 put the parent's split halves into the opposite end's position and
                // hole.
                StringPair otherParam7 = new StringPair(new string[3] { "位置1", "位置2", "孔位2" }, new string[3] { this._name, empty, empty2 });
                if ((stringTable ^ otherParam7).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam7)[0];
                }
            }
            if (stringPair.Count == 0)
            {
                StringPair otherParam8 = new StringPair(new string[3] { "位置2", "位置1", "孔位1" }, new string[3] { this._name, empty, empty2 });
                if ((stringTable ^ otherParam8).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam8)[0];
                }
            }
            if (stringPair.Count == 0)
            {
                // Steps 9 and 10 split _name into position and hole for one end and use the whole
                // parent as the other end's position; e.g. _name "X1-2" gives 位置1 "X1" and 孔位1
                // "2".
                StringPair otherParam9 = new StringPair(new string[3] { "位置1", "孔位1", "位置2" }, new string[3] { empty3, empty4, this._parent });
                if ((stringTable ^ otherParam9).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam9)[0];
                }
            }
            if (stringPair.Count == 0)
            {
                StringPair otherParam10 = new StringPair(new string[3] { "位置2", "孔位2", "位置1" }, new string[3] { empty3, empty4, this._parent });
                if ((stringTable ^ otherParam10).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam10)[0];
                }
            }
            if (stringPair.Count == 0)
            {
                // Steps 11 and 12 need both strings split; with no '-' in either, all four values
                // are empty strings.
                StringPair otherParam11 = new StringPair(new string[4] { "位置1", "孔位1", "位置2", "孔位2" }, new string[4] { empty3, empty4, empty, empty2 });
                if ((stringTable ^ otherParam11).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam11)[0];
                }
            }
            if (stringPair.Count == 0)
            {
                StringPair otherParam12 = new StringPair(new string[4] { "位置2", "孔位2", "位置1", "孔位1" }, new string[4] { empty3, empty4, empty, empty2 });
                if ((stringTable ^ otherParam12).Count >= 1)
                {
                    stringPair = (stringTable ^ otherParam12)[0];
                }
            }
            // A match replaces _wire_info; no match leaves whatever it held before.
            if (stringPair.Count != 0)
            {
                this._wire_info = stringPair;
            }
        }

        /// <summary>
        /// Fills _short_info from the group's wireTable. A name listed as E1 in the spliter's rows
        /// carrying 短路线号 is looked up as a whole position. Any name containing '-' is also tried as
        /// a position and hole. The first step that yields a 端子 or 辅助 key wins.
        /// </summary>
        public void ExtractShortRow(StringTable wireTable)
        {
            string text = this._name;
            List<string> list = new List<string>();
            // list stays empty without a '-'. With one, it has at least two items, so list[0] and
            // list[1] below are in range; "A-1-2" gives three items, and only the first two are
            // used.
            if (text.IndexOf("-") != -1)
            {
                list = text.Split('-').ToList();
            }
            StringPair stringPair = new StringPair();
            StringTable stringTable = new StringTable();
            StringPair stringPair2 = new StringPair();
            StringTable list2 = this.spliter.sourceContent;
            // allshortDescribs is appended to on every call, so calling this twice adds the same
            // rows again.
            this.allshortDescribs.AddRange((from p in list2
                                            where p.Keys.Contains("短路线号")
                                            select p).ToList());
            // Collects the non-empty E1 values of those rows; a node whose name is among them is
            // tried as a whole position.
            List<string> list3 = new List<string>();
            if (this.allshortDescribs.Count() > 0)
            {
                foreach (StringPair allshortDescrib in this.allshortDescribs)
                {
                    if (allshortDescrib.Keys.Contains("E1") && allshortDescrib["E1"] != "")
                    {
                        list3.Add(allshortDescrib["E1"]);
                    }
                }
            }
            if (list3.Count() > 0)
            {
                list3.Distinct();
            }
            // A matched row adds nothing if it lacks both 端子1 and 辅助1, so stringPair stays empty
            // and the next step still runs. A present key is copied even when its value is empty.
            if (stringPair.Count() == 0)
            {
                if (list3.Contains(this._name))
                {
                    StringPair otherParam = new StringPair(new String[1] { "位置1" }, new string[1] { this._name });
                    stringTable = wireTable ^ otherParam;
                    if (stringTable.Count() > 0)
                    {
                        stringPair2 = stringTable[0];
                        if (stringPair2.Keys.Contains("端子1") && !stringPair.Keys.Contains("对应簧片"))
                        {
                            stringPair.Add("对应簧片", stringPair2["端子1"]);
                        }
                        if (stringPair2.Keys.Contains("辅助1") && !stringPair.Keys.Contains("辅助"))
                        {
                            stringPair.Add("辅助", stringPair2["辅助1"]);
                        }
                    }
                }
            }
            // Same as the previous step with the name as end 2, reading 端子2 and 辅助2.
            if (stringPair.Count() == 0)
            {
                if (list3.Contains(this._name))
                {
                    StringPair otherParam2 = new StringPair(new String[1] { "位置2" }, new string[1] { this._name });
                    stringTable = wireTable ^ otherParam2;
                    if (stringTable.Count() > 0)
                    {
                        stringPair2 = stringTable[0];
                        if (stringPair2.Keys.Contains("端子2") && !stringPair.Keys.Contains("对应簧片"))
                        {
                            stringPair.Add("对应簧片", stringPair2["端子2"]);
                        }
                        if (stringPair2.Keys.Contains("辅助2") && !stringPair.Keys.Contains("辅助"))
                        {
                            stringPair.Add("辅助", stringPair2["辅助2"]);
                        }
                    }
                }
            }
            // Reached for any name containing '-', whether or not it is an E1 value; e.g. "X4-6"
            // searches 位置1 "X4" and 孔位1 "6".
            if (stringPair.Count() == 0)
            {
                if (list.Count() != 0)
                {
                    StringPair otherParam3 = new StringPair(new String[2] { "位置1", "孔位1" }, new string[2] { list[0], list[1] });
                    stringTable = wireTable ^ otherParam3;
                    if (stringTable.Count() > 0)
                    {
                        stringPair2 = stringTable[0];
                        if (stringPair2.Keys.Contains("端子1") && !stringPair.Keys.Contains("对应簧片"))
                        {
                            stringPair.Add("对应簧片", stringPair2["端子1"]);
                        }
                        if (stringPair2.Keys.Contains("辅助1") && !stringPair.Keys.Contains("辅助"))
                        {
                            stringPair.Add("辅助", stringPair2["辅助1"]);
                        }
                    }
                }
            }
            if (stringPair.Count() == 0)
            {
                if (list.Count() != 0)
                {
                    StringPair otherParam4 = new StringPair(new String[2] { "位置2", "孔位2" }, new string[2] { list[0], list[1] });
                    stringTable = wireTable ^ otherParam4;
                    if (stringTable.Count() > 0)
                    {
                        stringPair2 = stringTable[0];
                        if (stringPair2.Keys.Contains("端子2") && !stringPair.Keys.Contains("对应簧片"))
                        {
                            stringPair.Add("对应簧片", stringPair2["端子2"]);
                        }
                        if (stringPair2.Keys.Contains("辅助2") && !stringPair.Keys.Contains("辅助"))
                        {
                            stringPair.Add("辅助", stringPair2["辅助2"]);
                        }
                    }
                }
            }
            // Only a non-empty result replaces _short_info.
            if (stringPair.Count() != 0)
            {
                this._short_info = stringPair;
            }
        }

        /// <summary>
        /// Overrides the base geometry with constant values for this node type.
        /// </summary>
        public override void _init_geo()
        {
            this._node_width = 20.0;
            this._node_height = 7.0;
            this._this_hor = 15.0;
            this._slop_width = 11.5;
        }

        /// <summary>
        /// Rewrites _name before drawing it. The same first four searches as ExtractWireRow run
        /// against pseudoWireContent, and a matching row's opposite end replaces the name. The
        /// search stops at the first step that returns rows, even if that row lacks the opposite
        /// position, and then _name stays unchanged.
        /// </summary>
        public override void _draw_name()
        {
            string text = "";
            string left = "";
            StringTable stringTable = new StringTable();
            StringPair stringPair = new StringPair();
            if (this._parent.IndexOf('-') > -1)
            {
                text = this._parent.Split('-')[0];
                left = this._parent.Split('-')[1];
            }
            StringTable stringTable2 = this.spliter.pseudoWireContent;
            StringTable stringTable3 = this.wireContent;
            if (stringTable.Count() == 0)
            {
                // E.g. _name "W12", _parent "X3-5" and a row with 位置1 "X3-5", 位置2 "X7" and 孔位2 "3"
                // turn _name into "X7-3"; with 孔位2 empty it becomes "X7".
                StringPair otherParam = new StringPair(new string[2] { "线号", "位置1" }, new string[2] { this._name, this._parent });
                stringTable = stringTable2 ^ otherParam;
                if (stringTable.Count() > 0)
                {
                    stringPair = stringTable[0];
                    if (stringPair.Keys.Contains("位置2") && stringPair["位置2"] != "")
                    {
                        if (stringPair.Keys.Contains("孔位2") && stringPair["孔位2"] != "")
                        {
                            this._name = stringPair["位置2"] + "-" + stringPair["孔位2"];
                        }
                        else
                        {
                            this._name = stringPair["位置2"];
                        }
                    }
                }
            }
            // Reached only when the previous search returned nothing, so _name still holds its
            // original value here.
            if (stringTable.Count() == 0)
            {
                StringPair otherParam2 = new StringPair(new string[2] { "线号", "位置2" }, new string[2] { this._name, this._parent });
                stringTable = stringTable2 ^ otherParam2;
                if (stringTable.Count() > 0)
                {
                    stringPair = stringTable[0];
                    if (stringPair.Keys.Contains("位置1") && stringPair["位置1"] != "")
                    {
                        stringPair = stringTable[0];
                        if (stringPair.Keys.Contains("孔位1") && stringPair["孔位1"] != "")
                        {
                            this._name = stringPair["位置1"] + "-" + stringPair["孔位1"];
                        }
                        else
                        {
                            this._name = stringPair["位置1"];
                        }
                    }
                }
            }
            if (stringTable.Count() == 0)
            {
                StringPair otherParam3 = new StringPair(new string[3] { "线号", "位置1", "孔位1" }, new string[3] { this._name, text, left });
                stringTable = stringTable2 ^ otherParam3;
                if (stringTable.Count > 0)
                {
                    stringPair = stringTable[0];
                    if (stringPair.Keys.Contains("位置2") && stringPair["位置2"] != "")
                    {
                        if (stringPair.Keys.Contains("孔位2") && stringPair["孔位2"] != "")
                        {
                            this._name = stringPair["位置2"] + "-" + stringPair["孔位2"];
                        }
                        else
                        {
                            this._name = stringPair["位置2"];
                        }
                    }
                }
            }
            if (stringTable.Count() == 0)
            {
                StringPair otherParam4 = new StringPair(new string[3] { "线号", "位置2", "孔位2" }, new string[3] { this._name, text, left });
                stringTable = stringTable2 ^ otherParam4;
                if (stringTable.Count > 0)
                {
                    stringPair = stringTable[0];
                    if (stringPair.Keys.Contains("位置1") && stringPair["位置1"] != "")
                    {
                        if (stringPair.Keys.Contains("孔位1") && stringPair["孔位1"] != "")
                        {
                            this._name = stringPair["位置1"] + "-" + stringPair["孔位1"];
                        }
                        else
                        {
                            this._name = stringPair["位置1"];
                        }
                    }
                }
            }
            // The name sits 1 unit below the node's coordinate, centred. Because _name was
            // overwritten above, later readers and a second Draw see the rewritten value.
            Point2d position = new Point2d(this._coord.X, this._coord.Y - 1.0);
            CadSimpleSkitch cadSimpleSkitch = this.create_css();
            char alignment = 'C';
            if (!string.IsNullOrEmpty(this._name))
            {
                ObjectId item = cadSimpleSkitch.DrawText(this._name, position, position, alignment);
                cadSimpleSkitch.Commit();
                this.allEntity.Add(item);
            }
        }

        /// <summary>
        /// Draws the wire description at the midpoint of the second and third alignment points,
        /// with a 序号 line below it. The two points are ordered by X so the left one comes first;
        /// with equal X the second point leads.
        /// </summary>
        public void _draw_line_text()
        {
            List<Point2d> _get_align_coord = this._get_align_coord();
            Point2d point2d2;
            Point2d point2d3;
            double x = _get_align_coord[1].X;
            Point2d point2d4 = _get_align_coord[2];
            if (x > point2d4.X)
            {
                point2d2 = _get_align_coord[2];
                point2d3 = _get_align_coord[1];
            }
            else
            {
                point2d2 = _get_align_coord[1];
                point2d3 = _get_align_coord[2];
            }
            List<string> list = new List<string>();
            // Nothing is drawn when no wire row was matched.
            if (this._wire_info.Count > 0)
            {
                if (this._wire_info.Keys.Contains("线号") && this._wire_info["线号"] != "")
                {
                    // A non-empty 原线号 is shown in place of 线号. Below, index 3 is read as the
                    // colour and index 4 as 裁线长度, following the order of the key array.
                    if (this._wire_info.Keys.Contains("原线号") && this._wire_info["原线号"] != "")
                    {
                        list = (this._wire_info ^ new string[5] { "原线号", "线种", "线径", "颜色", "裁线长度" }.ToList()).ToList();
                    }
                    else
                    {
                        list = (this._wire_info ^ new string[5] { "线号", "线种", "线径", "颜色", "裁线长度" }.ToList()).ToList();
                    }
                }
                // list stays empty when _wire_info has no usable "线号" value, and then no wire
                // text is drawn.
                if (list.Count == 0)
                {
                    return;
                }
                if (this.colorDict != null && list.Count > 3)
                {
                    // Translation happens only when colorDict is set and at least four values were
                    // picked.
                    list[3] = this.colorDict.ecColorTrans(list[3]);
                }
                // A non-empty 裁线长度 in spliceDescribe overrides the row's own value.
                if (this.spliceDescribe != null && this.spliceDescribe.Keys.Contains("裁线长度") && this.spliceDescribe["裁线长度"] != "")
                {
                    list[4] = this.spliceDescribe["裁线长度"];
                }
                string text = "";
                // 序号 is looked up by the first displayed value, which is 原线号 when that was chosen.
                if (list[0] != "")
                {
                    StringTable otherParam = this.xxfxContent ^ new StringPair(new string[1] { "线号" }, new string[1] { list[0] });
                    if (otherParam.Count() > 0)
                    {
                        StringPair stringPair = otherParam[0];
                        if (stringPair.Keys.Contains("序号") && stringPair["序号"] != "")
                        {
                            text = stringPair["序号"];
                        }
                    }
                }
                // Values are joined with single spaces, e.g. W12, T1, 0.5, R and 300 give "W12 T1
                // 0.5 R 300".
                string text2 = list.Aggregate((string n, string c) => n + " " + c);
                CadSimpleSkitch cadSimpleSkitch = this.create_css();
                // Example: a left point (0, 10) and a right point (20, 4) give X 10 and Y (10 + 4)
                // / 2 + 1 = 8; the 序号 text then goes 4.5 lower, at (10, 3.5).
                Point2d position = new Point2d(point2d2.X + (point2d3.X - point2d2.X) / 2.0, point2d2.Y - (point2d2.Y - point2d3.Y) / 2.0 + 1.0);
                Point2d point2d5 = position - new Vector2d(0.0, 4.5);
                char alignment = 'C';
                if (!string.IsNullOrEmpty(text2))
                {
                    ObjectId item = cadSimpleSkitch.DrawText(text2, position, position, alignment);
                    this.allEntity.Add(item);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    ObjectId item2 = cadSimpleSkitch.DrawText(text, point2d5, point2d5, 3, 0.8,alignment);
                    cadSimpleSkitch.Commit();
                    this.allEntity.Add(item2);
                }
            }
        }

        /// <summary>
        /// Draws one centred line of text 4.5 above the node for Flag "up" and 6.5 below it for any
        /// other flag; empty text draws nothing.
        /// </summary>
        public void _draw_infor(string infor, string Flag)
        {
            Point2d position = default(Point2d);
            if (Flag == "up")
            {
                position = new Point2d(this._coord.X, this._coord.Y + 4.5);
            }
            else
            {
                position = new Point2d(this._coord.X, this._coord.Y - 6.5);
            }
            char alignment = 'C';
            if (!string.IsNullOrEmpty(infor))
            {
                CadSimpleSkitch cadSimpleSkitch = this.create_css();
                ObjectId item = cadSimpleSkitch.DrawText(infor, position, position, alignment);
                cadSimpleSkitch.Commit();
                this.allEntity.Add(item);
            }
        }

        /// <summary>
        /// _draw_name rewrites _name before any later step runs. The connecting line is drawn only
        /// when there is a parent, while the wire text and the short info are attempted regardless.
        /// </summary>
        public override void Draw()
        {
            if (this.spliter != null)
            {
                this._split_back();
            }
            this._draw_node();
            this._draw_name();
            if (!string.IsNullOrEmpty(this._parent))
            {
                this._draw_line();
            }
            this._draw_line_text();
            string text = "";
            int count = this._wire_info.Count;
            // 对应簧片 goes above the node and 辅助 below it; each is skipped when missing or empty.
            if (this._short_info.Count != 0)
            {
                if (this._short_info.Keys.Contains("对应簧片") && this._short_info["对应簧片"] != "")
                {
                    text = this._short_info["对应簧片"].ToString();
                    this._draw_infor(text, "up");
                }
                if (this._short_info.Keys.Contains("辅助") && this._short_info["辅助"] != "")
                {
                    text = this._short_info["辅助"].ToString();
                    this._draw_infor(text, "down");
                }
            }
        }
    }
}
