/*
 * Looks up wire and short-point rows for the nodes of a short-circuit drawing in AutoCAD, then
 * draws them as text labels and fills a block with the collected attributes. ShortNodeTalladex
 * finds a matching row for its name and parent in the splitter's tables, and its Draw writes that
 * row as text. ShortGroupTalladex runs the base TryParent and then both lookups on each node, so
 * TryParent must come before Draw. Its Draw gathers each node's entity ids into spentitys.
 * ShortCutTableTalladex takes the wire rows named by a set of shortcut rows and flattens them into
 * numbered attribute keys, adding summed diameters, construct numbers and title fields before
 * inserting a block.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
/// <summary>
/// A node that carries two looked-up rows besides its base drawing. Both rows start empty and are
/// replaced only when an Extract method finds a match. Draw adds labels only from rows that are
/// non-empty.
/// </summary>
public class ShortNodeTalladex: ShortNode
    {
        /// <summary>
        /// Optional; when it is set, _draw_line_text passes the color value through ecColorTrans
        /// before drawing it.
        /// </summary>
        public WireColor colorDict { get; set; }
        /// <summary>
        /// The row matched by ExtractWireRow, possibly extended with 对应簧片 and 防水栓 copied from the
        /// opposite end's columns.
        /// </summary>
        private StringPair _wire_info;
        private StringPair _short_info;
        /// <summary>
        /// Both constructors start the two rows empty, so the Count checks in Draw need no null
        /// tests.
        /// </summary>
        public ShortNodeTalladex()
            : base()
        {
            _wire_info = new StringPair();
            _short_info = new StringPair();
        }
        public ShortNodeTalladex(string[] str)
            : base(str)
        {
            _wire_info = new StringPair();
            _short_info = new StringPair();
        }
        /// <summary>
        /// Tries six queries against spliter.pseudoWireContent in a fixed order and keeps the first
        /// row returned by the first query that finds anything. If _parent is empty it returns at
        /// once and leaves _wire_info unchanged.
        /// </summary>
        public void ExtractWireRow(StringTable wireTable)
        {
            StringPair foundResult = new StringPair();
            // spliter must be non-null here.
            StringTable pseudoWireTable = spliter.pseudoWireContent;
            if (_parent.Length == 0) return;
            string start_end_name = "";
            string start_end_hole = "";
            // A parent such as "X12-3" splits into connector "X12" and hole "3", and only the
            // first two pieces are used. Without a '-', both stay empty, so the third and fourth
            // queries match on empty values.
            if (_parent.IndexOf('-') > -1)
            {
                start_end_name = _parent.Split('-')[0];
                start_end_hole = _parent.Split('-')[1];
            }
            // foundResult starts empty, so this first query always runs: the wire number plus 位置1
            // equal to the full parent.
            if (foundResult.Count == 0)
            {
                var find = new StringPair(new[] { "线号", "位置1" },
                                          new[] { this._name, this._parent });
                var tmp_wires = pseudoWireTable ^ find;
                if ((tmp_wires).Count >= 1)
                {
                    foundResult = (tmp_wires)[0];
                    // The match is on end 1, so the far end's 端子2 and 防水栓2 become the generic 对应簧片
                    // and 防水栓 keys that Draw reads. Existing keys are never overwritten and empty
                    // values are not copied.
                    if (foundResult.Keys.Contains("端子2") && foundResult["端子2"] != "" && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", foundResult["端子2"]);
                    if (foundResult.Keys.Contains("防水栓2") && foundResult["防水栓2"] != "" && !foundResult.Keys.Contains("防水栓"))
                        foundResult.Add("防水栓", foundResult["防水栓2"]);
                }
            }

            // The same query on end 2; here the end-1 columns are copied instead.
            if (foundResult.Count == 0)
            {
                var find = new StringPair(new[] { "线号", "位置2" },
                                          new[] { this._name, this._parent });
                var tmp_wires = pseudoWireTable ^ find;
                if ((tmp_wires).Count >= 1)
                {
                    foundResult = (tmp_wires)[0];
                    if (foundResult.Keys.Contains("端子1") && foundResult["端子1"] != "" && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", foundResult["端子1"]);
                    if (foundResult.Keys.Contains("防水栓1") && foundResult["防水栓1"] != "" && !foundResult.Keys.Contains("防水栓"))
                        foundResult.Add("防水栓", foundResult["防水栓1"]);
                }
            }

            // Falls back to matching the split connector and hole separately against 位置1 and 孔位1,
            // for parents written as connector-hole.
            if (foundResult.Count == 0)
            {
                var find = new StringPair(new[] { "线号", "位置1", "孔位1" },
                                          new[] { this._name, start_end_name, start_end_hole });
                var tmp_wires = pseudoWireTable ^ find;
                if ((tmp_wires).Count >= 1)
                {
                    foundResult = (tmp_wires)[0];
                    if (foundResult.Keys.Contains("端子2") && foundResult["端子2"] != "" && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", foundResult["端子2"]);
                    if (foundResult.Keys.Contains("防水栓2") && foundResult["防水栓2"] != "" && !foundResult.Keys.Contains("防水栓"))
                        foundResult.Add("防水栓", foundResult["防水栓2"]);
                }
            }

            if (foundResult.Count == 0)
            {
                var find = new StringPair(new[] { "线号", "位置2", "孔位2" },
                                          new[] { this._name, start_end_name, start_end_hole });
                var tmp_wires = pseudoWireTable ^ find;
                if ((tmp_wires).Count >= 1)
                {
                    foundResult = (tmp_wires)[0];
                    if (foundResult.Keys.Contains("端子1") && foundResult["端子1"] != "" && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", foundResult["端子1"]);
                    if (foundResult.Keys.Contains("防水栓1") && foundResult["防水栓1"] != "" && !foundResult.Keys.Contains("防水栓"))
                        foundResult.Add("防水栓", foundResult["防水栓1"]);

                }
            }
            // The last two queries drop the wire number and look for a row whose two positions are
            // this node's name and parent, in either order. Rows found here get no 对应簧片 or 防水栓
            // copies.
            if (foundResult.Count == 0)
            {
                var find = new StringPair(new[] { "位置1", "位置2" },
                                                          new[] { this._name, this._parent });
                var tmp_wires = pseudoWireTable ^ find;
                if ((tmp_wires).Count >= 1) foundResult = (tmp_wires)[0];
            }
            if (foundResult.Count == 0)
            {
                var find = new StringPair(new[] { "位置2", "位置1" },
                                                          new[] { this._name, this._parent });
                var tmp_wires = pseudoWireTable ^ find;
                if ((tmp_wires).Count >= 1) foundResult = (tmp_wires)[0];
            }
            // Only a hit replaces _wire_info, so a call that finds nothing keeps whatever an
            // earlier call stored.
            if (foundResult.Count != 0)
                _wire_info = foundResult;

        }
        /// <summary>
        /// Builds _short_info with only 对应簧片 and 辅助, copied from the first wireTable row found by
        /// up to four queries. The first two run only when this node's name appears as an E1 value
        /// in a short-description row. The last two run only when the name contains '-'.
        /// </summary>
        public void ExtractShortRow(StringTable wireTable)
        {
            string short_name = this._name;
            List<string> short_location = new List<string>();
            // A name like "X5-2" yields ["X5","2"]. Splitting on a '-' the name contains gives at
            // least two pieces, so index 1 below exists.
            if (short_name.IndexOf("-") != -1)
                short_location = short_name.Split('-').ToList();
            StringPair foundResult = new StringPair();
            StringTable foundResults = new StringTable();
            StringPair result = new StringPair();
            // Appends every source row that has a 短路线号 key to the inherited allshortDescribs list.
            // Their non-empty E1 values are the names treated as short points.
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            List<string> short_names = new List<string>();
            if (allshortDescribs.Count() > 0)
            {
                foreach (var p in allshortDescribs)
                {
                    if (p.Keys.Contains("E1") && p["E1"] != "")
                    {
                        short_names.Add(p["E1"]);
                    }
                }
            }
            int count = short_names.Count();
            if (count > 0)
                short_names.Distinct();

            string[] hole_positions = new[] { "孔位1", "孔位2" };
            string[] positions = new[] { "位置1", "位置2" };
            string[] simple_positions = new[] { "位置1" };
            // Matches the node name as 位置1 and takes the end-1 columns 端子1 and 辅助1. Unlike
            // ExtractWireRow, keys are copied even when their values are empty. Once any key is
            // copied, Count is above zero and the later queries are skipped.
            if (foundResult.Count == 0 && short_names.Contains(this._name))
            {
                var find = new StringPair(simple_positions, new[] { this._name });
                foundResults = wireTable ^ find;
                if (foundResults.Count() > 0)
                {
                    result = foundResults[0];
                    if (result.Keys.Contains("端子1") && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", result["端子1"]);
                    if (result.Keys.Contains("辅助1") && !foundResult.Keys.Contains("辅助"))
                        foundResult.Add("辅助", result["辅助1"]);
                }
            }

            // The same lookup with the node name as 位置2, taking the end-2 columns.
            if (foundResult.Count == 0 && short_names.Contains(this._name))
            {
                var find = new StringPair(new[] { positions[1] }, new[] { this._name });
                foundResults = wireTable ^ find;
                if (foundResults.Count() > 0)
                {
                    result = foundResults[0];
                    if (result.Keys.Contains("端子2") && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", result["端子2"]);
                    if (result.Keys.Contains("辅助2") && !foundResult.Keys.Contains("辅助"))
                        foundResult.Add("辅助", result["辅助2"]);
                }
            }
            // Matches the connector and hole taken from the name against 位置1 and 孔位1; the next
            // block does the same for end 2.
            if (foundResult.Count == 0 && short_location.Count() != 0)
            {
                var find = new StringPair(new[] { positions[0], hole_positions[0] },
                                          new[] { short_location[0], short_location[1] });
                foundResults = wireTable ^ find;
                if (foundResults.Count() > 0)
                {
                    result = foundResults[0];
                    if (result.Keys.Contains("端子1") && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", result["端子1"]);
                    if (result.Keys.Contains("辅助1") && !foundResult.Keys.Contains("辅助"))
                        foundResult.Add("辅助", result["辅助1"]);
                }
            }
            if (foundResult.Count == 0 && short_location.Count() != 0)
            {
                var find = new StringPair(new[] { positions[1], hole_positions[1] },
                                          new[] { short_location[0], short_location[1] });
                foundResults = wireTable ^ find;
                if (foundResults.Count() > 0)
                {
                    result = foundResults[0];
                    if (result.Keys.Contains("端子2") && !foundResult.Keys.Contains("对应簧片"))
                        foundResult.Add("对应簧片", result["端子2"]);
                    if (result.Keys.Contains("辅助2") && !foundResult.Keys.Contains("辅助"))
                        foundResult.Add("辅助", result["辅助2"]);
                }
            }
            // Only a non-empty result replaces _short_info.
            if (foundResult.Count != 0)
                _short_info = foundResult;

        }

        /// <summary>
        /// Writes the wire's 线种, 线径, 颜色 and 裁线长度, joined by spaces, at the middle of the node's
        /// aligned line. Nothing is drawn when _wire_info is empty. It relies on _get_align_coord
        /// returning at least three points, of which the second and third bound the line.
        /// </summary>
        public void _draw_line_text()
        {
            List<Point2d> align_coord = _get_align_coord();
            Point2d start, end;

            // Orders the two points so that start is the one on the left; for example, (20,4) and
            // (0,10) give start (0,10) and end (20,4).
            if (align_coord[1].X > align_coord[2].X)
            {
                start = align_coord[2];
                end = align_coord[1];
            }
            else
            {
                start = align_coord[1];
                end = align_coord[2];
            }
            List<string> detToDraw = new List<string>();
            if (_wire_info.Count() > 0)
            {
                // get critical information
                detToDraw = _wire_info ^ new[] { "线种", "线径", "颜色", "裁线长度" }.ToList();
                if(colorDict != null && colorDict != null)
                    detToDraw[2] = colorDict.ecColorTrans(detToDraw[2]);
                // A non-empty 裁线长度 in spliceDescribe overrides the wire row's cut length.
                if (spliceDescribe != null && spliceDescribe.Keys.Contains("裁线长度") && spliceDescribe["裁线长度"] != "")
                {
                    detToDraw[3] = spliceDescribe["裁线长度"];
                }
                string textToDraw = detToDraw.Aggregate((n, c) => n + " " + c);

                // draw critical information
                CadSimpleSkitch draw = new CadSimpleSkitch();
                // X is the midpoint and Y is the midpoint plus 1: start (0,10) and end (20,4) give
                // (10,8).
                Point2d position = new Point2d((start.X + (end.X - start.X) / 2),
                                               start.Y - (start.Y - end.Y) / 2 + 1);
                char[] bkcolor = new[] { 'C' };
                ObjectId textId = draw.DrawText(textToDraw, position, position,
                                                2.5,
                                                0.8,
                                                bkcolor[0]);
                draw.Commit();
                // Recording the id in allEntity lets ShortGroupTalladex.Draw collect it into
                // spentitys.
                this.allEntity.Add(textId);
            }
        }

        /// <summary>
        /// With Flag "up" the text goes 4 units above _coord; any other value puts it 6 below. With
        /// _coord at (100,50) that is (100,54) or (100,44).
        /// </summary>
        public void _draw_infor(string infor, string Flag)
        {
            Point2d position = new Point2d();
            if (Flag =="up")
            position = new Point2d(_coord.X, _coord.Y + 4);
            else  position = new Point2d(_coord.X, _coord.Y - 6);
            CadSimpleSkitch draw = new CadSimpleSkitch();
            char[] bkcolor = new[] { 'C' };
            ObjectId textId = draw.DrawText(infor, position, position,
                                                2.5,
                                                0.8,
                                                bkcolor[0]);
            draw.Commit();
            this.allEntity.Add(textId);
        }
        /// <summary>
        /// Restores the split state when a splitter is attached, then draws the node and its name.
        /// The connecting line is drawn only when there is a parent, followed by the wire text and
        /// up to four labels. Labels from _wire_info and _short_info share the same up and down
        /// positions.
        /// </summary>
        public override void Draw()
        {
            if (this.spliter != null)
            {
                _split_back();
            }

            _draw_node();
            _draw_name();
            if (!string.IsNullOrEmpty(this._parent))
            {
                _draw_line();
            }
            _draw_line_text();

            string infor = "";
            if (_wire_info.Count != 0)
            {
                // 对应簧片 goes above the node and 防水栓 below it; empty values are skipped.
                if (_wire_info.Keys.Contains("对应簧片") && _wire_info["对应簧片"] != "")
                {
                   
                    infor = _wire_info["对应簧片"].ToString();
                    _draw_infor(infor, "up");
                }
                if (_wire_info.Keys.Contains("防水栓") && _wire_info["防水栓"] != "")
                {
                   
                    infor = _wire_info["防水栓"].ToString();
                    _draw_infor(infor,"down");
                }
            }
            // The short row's 对应簧片 goes above the node and 辅助 below it, at the same spots as the
            // wire labels.
            if (_short_info.Count != 0)
            {
                if (_short_info.Keys.Contains("对应簧片") && _short_info["对应簧片"] != "")
                {
                    
                    infor = _short_info["对应簧片"].ToString();
                    _draw_infor(infor, "up");
                }
                if (_short_info.Keys.Contains("辅助") && _short_info["辅助"] != "")
                {
                   
                    infor = _short_info["辅助"].ToString();
                    _draw_infor(infor, "down");
                }

            }
        }
    }
    /// <summary>
    /// A group of short nodes; every node in _group is cast to ShortNodeTalladex before its lookups
    /// run.
    /// </summary>
    public class ShortGroupTalladex : ShortGroup
    {
        /// <summary>
        /// Draw appends every node's entity ids here on each call.
        /// </summary>
        public List<ObjectId> spentitys { get; set; } //spliter的基本实体
        /// <summary>
        /// Stays unset when the parameterless constructor is used, and is passed to each node's
        /// Extract methods.
        /// </summary>
        private StringTable _wireTable;
        public ShortGroupTalladex()
            : base()
        {
            spentitys = new List<ObjectId>();
        }
        public ShortGroupTalladex(StringTable wireTable)
            : base()
        {
            _wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }
        /// <summary>
        /// Each node's lookups run after the base step, so they see whatever _parent and _name that
        /// step leaves.
        /// </summary>
        public override void TryParent()
        {
            base.TryParent();
            foreach (ShortNode i in _group)
            {
                // A node that is not a ShortNodeTalladex gives null here and the next call throws,
                // so the group must be built only from ShortNodeTalladex nodes.
                ShortNodeTalladex _tmp = i as ShortNodeTalladex;
                _tmp.ExtractWireRow(_wireTable);
                _tmp.ExtractShortRow(_wireTable);
            }
        }
        /// <summary>
        /// Nodes are drawn only when the group has a splitter, but their allEntity ids are copied
        /// into spentitys either way.
        /// </summary>
        public override void Draw()
        {
            foreach (ShortNode i in _group)
            {
                if(spliter!=null)
                    i.Draw();
                var b = i.allEntity;
                for (int j = 0; j < b.Count(); j++)
                {
                    var a = b[j];
                    this.spentitys.Add(a);
                }
            }
        }
    }

    /// <summary>
    /// Builds the attribute set for one short-point card from a list of shortcut rows and the wire,
    /// construct and title tables, then inserts it as a block.
    /// </summary>
    public class ShortCutTableTalladex
    {
        public StringTable sourceContent;
        public StringTable wireContent;
        public StringTable shortCuts;
        public StringTable constructContent;
        public StringTable shortConstruct;
        public StringTable shortWires;
        public StringPair tilesContent;
        public string blockName;
        public Point3d insertPoint;
        public WireColor colorDict { get; set; }
        /// <summary>
        /// tilesContent is the first source row that has a 线束名称 key, or else an empty row. In the
        /// empty case _get_car_type and _get_car_wire return "".
        /// </summary>
        public ShortCutTableTalladex(StringTable ShortCut, Point3d InsertPoint, StringTable SourceContent,
            StringTable WireContent, StringTable ConstructContent, StringTable ShortConstruct, string BlockName)
        {
            sourceContent = SourceContent;
            wireContent = WireContent;
            shortCuts = ShortCut;
            insertPoint = InsertPoint;
            constructContent = ConstructContent;
            shortConstruct = ShortConstruct;
            blockName = BlockName;
            tilesContent = new StringPair();
            var tmp = sourceContent.Find(p => p.Keys.Contains("线束名称"));
            if (tmp != null)
            {
                tilesContent = tmp;
            }
        }
        
        /// <summary>
        /// Sets shortWires to the wireContent rows whose 线号 is named by any shortcut row. It must
        /// run before _prepare_wire_info, which reads shortWires.
        /// </summary>
        private void _short_get_wire()
        {
            // find the shortcut wire codes from shortcut table.
            List<string> wireCodes = new List<string>();
            foreach (var pair in shortCuts)
            {
                // A 短路线号 of "W1/W2" with 搭接 "W3" gives the codes W1, W2 and W3.
                List<string> thisCodes = Regex.Split(pair["短路线号"], "/").ToList();
                if (pair.Keys.Contains("搭接") && pair["搭接"] != "")
                {
                    thisCodes.Add(pair["搭接"]);
                }
                wireCodes.AddRange(thisCodes);
            }
            wireCodes.Distinct();
            // get those rows from wire table.
            shortWires = new StringTable(wireContent.FindAll(p => wireCodes.Contains(p["线号"])));
        }
        /// <summary>
        /// Sums 线径 over the wire rows named by one shortcut row. double.Parse throws on text that
        /// is not a number in the current culture. Rows without 线径 add nothing, and no match
        /// returns "0"; 0.5 and 0.75 give "1.25".
        /// </summary>
        private string _get_short_dia(StringPair pair)
        {
            List<string> wireCode = Regex.Split(pair["短路线号"], "/").ToList();
            if (pair.Keys.Contains("搭接") && pair["搭接"] != "")
            {
                wireCode.Add(pair["搭接"]);
            }
            wireCode.Distinct();
            StringTable ShortShortCut = new StringTable(wireContent.FindAll(p => wireCode.Contains(p["线号"])));
            double sum = 0;
            foreach (var row in ShortShortCut)
            {
                if (row.Keys.Contains("线径"))
                {
                    sum += double.Parse(row["线径"]);
                }
            }
            return sum.ToString();
        }
        /// <summary>
        /// Joins one diameter sum per shortcut row with '&amp;'. The lambda puts each next value
        /// before the accumulator, so ["1","2","3"] becomes "3&amp;2&amp;1", the reverse of table
        /// order. An empty shortCuts makes Aggregate throw.
        /// </summary>
        private string _get_dia()
        {
            List<string> diaCodes = new List<string>();
            foreach (var row in shortCuts)
            {
                diaCodes.Add(_get_short_dia(row));
            }
            return diaCodes.Aggregate((p, n) => n = n + "&" + p);
        }

        /// <summary>
        /// The short-point key is 位置#孔位 when both columns exist ("X1" and "4" give "X1#4"),
        /// otherwise E1, otherwise empty. The first shortConstruct row whose 短路点 equals that key
        /// supplies 构成号, and no match gives "".
        /// </summary>
        private string _get_single_construct(StringPair shortCut)
        {
            string shortCode = "";
            if (shortCut.Keys.Contains("位置") && shortCut.Keys.Contains("孔位"))
            {
                shortCode = shortCut["位置"] + "#" + shortCut["孔位"];
            }
            else if (shortCut.Keys.Contains("E1"))
            {
                shortCode = shortCut["E1"];
            }

            var tmp = shortConstruct.Find(p => p.Keys.Contains("短路点") && p["短路点"] == shortCode);
            if (tmp != null)
            {
                return tmp["构成号"];
            }
            return "";
        }
        /// <summary>
        /// Joins one construct number per shortcut row in the same reversed '&amp;' order as
        /// _get_dia; an empty shortCuts throws here too.
        /// </summary>
        private string _get_construct()
        {
            List<string> constructCodes = new List<string>();
            foreach (var row in shortCuts)
            {
                constructCodes.Add(_get_single_construct(row));
            }
            var tmp = constructCodes.Aggregate((p, n) => n = n + "&" + p);
            return tmp;
        }
        private string _get_car_type()
        {
            if (tilesContent.Keys.Contains("车型"))
            {
                return tilesContent["车型"];
            }
            return "";
        }
        /// <summary>
        /// Flattens each short wire into numbered attribute keys: the first row's 线号 becomes 线号1,
        /// the second's 线号2, and so on. Before numbering, 方向1 and 方向2 are merged into one 方向
        /// column.
        /// </summary>
        private StringPair _prepare_wire_info()
        {
            List<string> wantedCol = new List<string> { "构成号", "线号", "线径", "颜色",
                            "方向1", "方向2", "裁线长度"};
            StringTable wireStringTable = new StringTable();
            StringPair WireInfo = new StringPair();
            string wireColor = "";
            string wireCode = "";
            if (shortWires.Count > 0)
            {
                foreach (var row in shortWires)
                {
                    wireCode = row["线号"];

                    // 构成号 comes from the first constructContent row with the same 线号 and is added
                    // to the row itself.
                    var tmp = constructContent.Find(p => p["线号"] == wireCode);
                    if (tmp != null && tmp.Keys.Contains("线号") && tmp.Keys.Contains("构成号"))
                    {
                        row.Add("构成号", tmp["构成号"]);
                    }
                    // Picks the wantedCol values and rebuilds them as a pair keyed by wantedCol,
                    // so the direction lookups below index those keys.
                    var result = row ^ wantedCol;
                    var rest = new StringPair(wantedCol, result);
                    string direction = "";
                    // Both directions give "A&B", only one gives that one, and neither gives an
                    // empty 方向.
                    if (rest["方向1"] != "")
                    {
                        direction = rest["方向1"];
                        if (rest["方向2"] != "")
                        {
                            direction += "&" + rest["方向2"];
                        }
                    }
                    else if (rest["方向2"] != "")
                    {
                        direction = rest["方向2"];
                    }

                    rest.Add("方向", direction);
                    rest.Remove("方向1");
                    rest.Remove("方向2");
                    // we presume the color of first row as the color of rest wires.
                    if (wireColor == "") wireColor = rest["颜色"];
                    wireStringTable.Add(rest);
                }
                int count = 0;
                foreach (var row in wireStringTable)
                {
                    count += 1;
                    foreach (var key in row.Keys)
                    {
                        WireInfo.Add(key + count.ToString(), row[key]);
                    }
                }
                // With a colorDict, the shared color goes in as 颜色 and, if it is non-empty,
                // RecordColorParse returns the pair used from then on. An empty color instead
                // raises an alert naming the last wire code processed.
                if (colorDict != null)
                {
                    var colorProcessor = colorDict;
                    WireInfo.Add("颜色", wireColor);
                    if (wireColor != "")
                    {
                        WireInfo = colorProcessor.RecordColorParse(WireInfo);
                    }
                    else
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("接线表\""+ wireCode +"\"线号颜色为空，绘制的短路工艺卡可能不正确，请核查！");
                    }
                    
                }
                    
                
            }
            else
            {
                // When no wire rows match, the alert names E1 of the first shortcut row and an
                // empty pair is returned for Draw to extend.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上短路点\"" + shortCuts[0]["E1"] + "\"短路线号在接线表中不存在，绘制的短路工艺卡可能不正确，请核查！");
            }
            return WireInfo;
        }
        private string _get_car_wire()
        {
            if (tilesContent.Keys.Contains("线束编号"))
            {
                return tilesContent["线束编号"];
            }
            return "";
        }
        /// <summary>
        /// Returns 辅助 from the first shortcut row only, or "".
        /// </summary>
        private string _get_misc()
        {
            var firstRow = shortCuts[0];
            if (firstRow.Keys.Contains("辅助"))
            {
                return firstRow["辅助"];
            }
            return "";
        }
        /// <summary>
        /// Builds shortWires, flattens it into attributes, then adds the summary and title keys and
        /// the block name before inserting the pair as a block at insertPoint. 插入点X and 插入点Y are
        /// always "0.0".
        /// </summary>
        public void Draw()
        {
            _short_get_wire();
            var WireInfo = _prepare_wire_info();
            WireInfo.Add("线径和", _get_dia());
            WireInfo.Add("构成号", _get_construct());
            WireInfo.Add("车型", _get_car_type());
            WireInfo.Add("线束编号", _get_car_wire());
            WireInfo.Add("辅助", _get_misc());
            WireInfo.Add("块名", blockName);
            WireInfo.Add("插入点X", "0.0");
            WireInfo.Add("插入点Y", "0.0");
            // Only this block name goes through InsertBlockExplode; every other name uses
            // InsertBlock.
            if (blockName == "TALLADEX-短路点工艺卡小")
                AttribBlock.InsertBlockExplode(WireInfo, insertPoint);
            else
                AttribBlock.InsertBlock(WireInfo, insertPoint);
        }
    }
}
