/*
 * Builds and draws one group of short-circuit wire nodes in an AutoCAD drawing, where each node's
 * label and wire text come from string tables of wire data. ShortGroupTalvolor.TryParent links
 * each node to its parent and then has every node look up two rows: a wire row from
 * spliter.pseudoWireContent and a short row from the group's wire table. Each lookup tries a fixed
 * series of key combinations and stops at the first that finds anything. Draw then rewrites each
 * node's name to the opposite wire end, draws the node, its line, the wire text and the terminal
 * texts above and below, and gathers the created entity ids into the group's spentitys list. The
 * lookups must run before Draw, because _draw_name overwrites _name, which the lookups match on.
 */
using System;
using System.Linq;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Collections.Generic;

using ACAD = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using SPR = Autodesk.AutoCAD.EditorInput.PromptResult;
using SPO = Autodesk.AutoCAD.EditorInput.PromptPointOptions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 短路线节点
    /// </summary>
    public class ShortNodeTalvolor : ShortNode
    {
        /// <summary>
        /// Wire row found by ExtractWireRow. When matched from one end, it also carries the added
        /// keys 对应簧片 and 防水栓, copied from the other end's 端子 and 防水栓 columns; it stays empty if no
        /// lookup matched.
        /// </summary>
        Fenbevia.StringPair _wire_info;
        /// <summary>
        /// Short row built by ExtractShortRow, holding at most the two keys 对应簧片 and 辅助.
        /// </summary>
        Fenbevia.StringPair _short_info;
        public List<string> _all_posit;

        /// <summary>
        /// Set by ShortGroupTalvolor.TryParent to the group's wire table before the row lookups
        /// run.
        /// </summary>
        public Fenbevia.StringTable wireContent { get; set; }
        /// <summary>
        /// Used by _draw_line_text to translate the 颜色 field; when it is null the color is printed
        /// as stored.
        /// </summary>
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Queried by 线号 in _draw_line_text to replace the wire size with its UL线径 value.
        /// </summary>
        public Fenbevia.StringTable dwgdxData { get; set; }
        public ShortNodeTalvolor()
        {
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
            wireContent = new Fenbevia.StringTable();
            // loadConfig runs only when the object is exactly ShortNodeTalvolor. A derived class
            // skips it here, so a subclass that needs the config must load it itself, after its
            // own fields are set.
            if (GetType() == typeof(Wire.ShortNodeTalvolor))
            {
                loadConfig();
            }
        }
        /// <summary>
        /// Same field setup as the parameterless constructor, after the base constructor has
        /// handled the string array, and under the same exact-type rule for loading the config.
        /// </summary>
        public ShortNodeTalvolor(string[] str)
            : base(str)
        {
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
            wireContent = new Fenbevia.StringTable();
            if (GetType() == typeof(Wire.ShortNodeTalvolor))
            {
                loadConfig();
            }
        }

        /// <summary>
        /// Searches spliter.pseudoWireContent for this node's wire row through up to twelve queries
        /// in a fixed order; the first query that returns a row wins and the later ones are
        /// skipped. The first four match 线号 against _name and one end against _parent. The last
        /// eight ignore 线号 and treat _name and _parent as the two ends of the wire. The wireTable
        /// argument is not read here.
        /// </summary>
        public void ExtractWireRow(Fenbevia.StringTable wireTable)
        {
            // Stays empty until a query returns a row; every later step is guarded on its Count
            // being zero.
            Fenbevia.StringPair find_info = new Fenbevia.StringPair();

            Fenbevia.StringTable wire_params = spliter.pseudoWireContent;
            // A node with an empty parent gets no wire row, so _wire_info keeps the empty pair
            // from the constructor.
            if (_parent.Length == 0)
                return;

            // These stay empty when the text has no '-'. The queries that use them then search
            // with empty values.
            string _parent_col_num1 = "";
            string _parent_col_num2 = "";
            string _name_col_num1 = "";
            string _name_col_num2 = "";

            // Only the first two parts of the split are kept. For example "X1-3" gives "X1" and
            // "3", and "X1-3-2" also gives "X1" and "3".
            if (_parent.IndexOf('-') > -1)
            {
                _parent_col_num1 = _parent.Split('-')[0];
                _parent_col_num2 = _parent.Split('-')[1];
            }

            if (_name.IndexOf('-') > -1)
            {
                _name_col_num1 = _name.Split('-')[0];
                _name_col_num2 = _name.Split('-')[1];
            }


            // Try 1: the row whose 线号 is _name and whose 位置1 equals the whole parent text.
            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置1" }, new string[] { _name, _parent });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                    // Matched at end 1, so the terminal and seal of end 2, the far end, become
                    // 对应簧片 and 防水栓. A key already present is not overwritten, and an empty source
                    // value is not copied.
                    if (find_info.Keys.Contains("端子2") && find_info["端子2"] != "" && !find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info["端子2"]);
                    }
                    if (find_info.Keys.Contains("防水栓2") && find_info["防水栓2"] != "" && !find_info.Keys.Contains("防水栓"))
                    {
                        find_info.Add("防水栓", find_info["防水栓2"]);
                    }
                }
            }

            // Try 2 mirrors try 1 for end 2, so the far-end values come from 端子1 and 防水栓1.
            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置2" }, new string[] { _name, _parent });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                    if (find_info.Keys.Contains("端子1") && find_info["端子1"] != "" && !find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info["端子1"]);
                    }
                    if (find_info.Keys.Contains("防水栓1") && find_info["防水栓1"] != "" && !find_info.Keys.Contains("防水栓"))
                    {
                        find_info.Add("防水栓", find_info["防水栓1"]);
                    }
                }
            }

            // Tries 3 and 4 repeat tries 1 and 2 with the parent split into position and hole, so
            // a parent of "X1-3" matches 位置1 = "X1" and 孔位1 = "3".
            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置1", "孔位1" }, new string[] { _name, _parent_col_num1, _parent_col_num2 });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                    if (find_info.Keys.Contains("端子2") && find_info["端子2"] != "" && !find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info["端子2"]);
                    }
                    if (find_info.Keys.Contains("防水栓2") && find_info["防水栓2"] != "" && !find_info.Keys.Contains("防水栓"))
                    {
                        find_info.Add("防水栓", find_info["防水栓2"]);
                    }
                }
            }

            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置2", "孔位2" }, new string[] { _name, _parent_col_num1, _parent_col_num2 });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                    if (find_info.Keys.Contains("端子1") && find_info["端子1"] != "" && !find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info["端子1"]);
                    }
                    if (find_info.Keys.Contains("防水栓1") && find_info["防水栓1"] != "" && !find_info.Keys.Contains("防水栓"))
                    {
                        find_info.Add("防水栓", find_info["防水栓1"]);
                    }
                }
            }

            // Tries 5 to 12 drop 线号 and match the two ends directly. These rows are taken as
            // found, without adding 对应簧片 or 防水栓, so Draw prints no terminal or seal texts for
            // them.
            if (find_info.Count == 0)
            {
                // Tries 5 and 6 put _name and _parent on ends 1 and 2, then the other way round.
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置1", "位置2" }, new string[] { _name, _parent });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }

            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置2", "位置1" }, new string[] { _name, _parent });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }

            // Tries 7 and 8 split only the parent into position and hole. Try 7 puts the parent's
            // hole in 孔位2 and try 8 in 孔位1.
            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置1", "位置2", "孔位2" }, new string[] { _name, _parent_col_num1, _parent_col_num2 });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }

            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置2", "位置1", "孔位1" }, new string[] { _name, _parent_col_num1, _parent_col_num2 });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }

            // Tries 9 and 10 split only _name. With no '-' in _name, both search with empty
            // position and hole values.
            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置1", "孔位1", "位置2" }, new string[] { _name_col_num1, _name_col_num2, _parent });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }

            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置2", "孔位2", "位置1" }, new string[] { _name_col_num1, _name_col_num2, _parent });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }

            // Tries 11 and 12 split both texts, so "A-1" and "B-2" match 位置1 A, 孔位1 1, 位置2 B, 孔位2
            // 2, or the same with the two ends swapped.
            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置1", "孔位1", "位置2", "孔位2" }, new string[] { _name_col_num1, _name_col_num2, _parent_col_num1, _parent_col_num2 });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }


            if (find_info.Count == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置2", "孔位2", "位置1", "孔位1" }, new string[] { _name_col_num1, _name_col_num2, _parent_col_num1, _parent_col_num2 });
                Fenbevia.StringTable stm = wire_params ^ sp;
                if ((stm).Count >= 1)
                {
                    find_info = (stm)[0];
                }
            }

            // With no match, the pair set earlier is kept, so a second call that finds nothing
            // does not clear a previous result.
            if (find_info.Count != 0)
            {
                _wire_info = find_info;
            }
        }

        /// <summary>
        /// Finds the terminal and auxiliary texts for a node whose name is a short-circuit point,
        /// searching the wireTable argument. The first two tries run only when _name appears among
        /// the E1 values of the short-circuit rows. The last two run only when _name contains '-'.
        /// The result holds only the keys 对应簧片 and 辅助, never the whole row.
        /// </summary>
        public void ExtractShortRow(Fenbevia.StringTable wireTable)
        {
            string searchRow = _name;
            List<string> searchRowsL = new List<string>();
            // A name such as "X1-3" becomes ["X1", "3"]. A name without '-' leaves the list empty,
            // which turns off the position-and-hole tries further down.
            if (searchRow.IndexOf("-") != -1)
            {
                searchRowsL = searchRow.Split('-').ToList();
            }


            Fenbevia.StringPair find_info = new Fenbevia.StringPair();
            Fenbevia.StringTable find_infos = new Fenbevia.StringTable();
            Fenbevia.StringPair find_info_ = new Fenbevia.StringPair();
            // Appends, to the inherited allshortDescribs list, every source row that has a 短路线号
            // key. Each call adds these rows again.
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(delegate(Fenbevia.StringPair p) { return p.Keys.Contains("短路线号"); }));
            List<string> shortWire = new List<string>();

            // The E1 column of those rows lists the short-circuit point names. Rows with a missing
            // or empty E1 are skipped.
            if (allshortDescribs.Count() > 0)
            {
                foreach (var describe in allshortDescribs)
                {
                    if (describe.Keys.Contains("E1") && describe["E1"] != "")
                    {
                        shortWire.Add(describe["E1"]);
                    }
                }
            }

            if (shortWire.Count() > 0)
            {
                shortWire.Distinct();
            }


            // Unlike ExtractWireRow, a match at end 1 takes the same end's 端子1 and 辅助1. find_info
            // only gains keys that the found row has, so a row without them leaves it empty and
            // lets the next try run.
            if (find_info.Count() == 0 && shortWire.Contains(_name))
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] {   "位置1"}, new string[] { _name });
                find_infos = wireTable ^ sp;
                if (find_infos.Count() > 0)
                {
                    find_info_ = find_infos[0];
                    if (find_info_.Keys.Contains("端子1") && !find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info_["端子1"]);
                    }
                    if (find_info_.Keys.Contains("辅助1") && !find_info.Keys.Contains("辅助"))
                    {
                        find_info.Add("辅助", find_info_["辅助1"]);
                    }
                }
            }

            // The same lookup for end 2, taking 端子2 and 辅助2.
            if (find_info.Count() == 0 && shortWire.Contains(_name))
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置2" }, new string[] { _name });
                find_infos = wireTable ^ sp;
                if (find_infos.Count() > 0)
                {
                    find_info_ = find_infos[0];
                    if (find_info_.Keys.Contains("端子2") && !find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info_["端子2"]);
                    }
                    if (find_info_.Keys.Contains("辅助2") && !find_info.Keys.Contains("辅助"))
                    {
                        find_info.Add("辅助", find_info_["辅助2"]);
                    }

                }
            }


            // Matches the split name as position and hole at end 1, then at end 2. Indexes 0 and 1
            // exist whenever the list is non-empty, because the split of a text containing '-' has
            // at least two parts.
            if (find_info.Count() == 0 && searchRowsL.Count()!=0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置1", "孔位1" }, new string[] { searchRowsL[0], searchRowsL[1] });
                find_infos = wireTable ^ sp;
                if (find_infos.Count() > 0)
                {
                    find_info_ = find_infos[0];
                    if (find_info_.Keys.Contains("端子1") &&!find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info_["端子1"]);
                    }
                    if (find_info_.Keys.Contains("辅助1") && !find_info.Keys.Contains("辅助"))
                    {
                        find_info.Add("辅助", find_info_["辅助1"]);
                    }

                }
            }
            if (find_info.Count() == 0 && searchRowsL.Count() != 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "位置2", "孔位2" }, new string[] { searchRowsL[0], searchRowsL[1] });
                find_infos = wireTable ^ sp;
                if (find_infos.Count() > 0)
                {
                    find_info_ = find_infos[0];
                    if (find_info_.Keys.Contains("端子2") && !find_info.Keys.Contains("对应簧片"))
                    {
                        find_info.Add("对应簧片", find_info_["端子2"]);
                    }
                    if (find_info_.Keys.Contains("辅助2") && !find_info.Keys.Contains("辅助"))
                    {
                        find_info.Add("辅助", find_info_["辅助2"]);
                    }

                }
            }



            // Only a non-empty result replaces _short_info, so a failed lookup keeps the previous
            // value.
            if (find_info.Count != 0)
            {
                _short_info = find_info;
            }
            
        }

        /// <summary>
        /// Replaces _name with the far end of its wire, as "位置-孔位" or just the position when the
        /// hole is empty, then draws it centered one unit below the node. It uses the first four
        /// queries of ExtractWireRow in the same order. For example, a row with 线号 = _name, 位置1 =
        /// _parent, 位置2 = "X5" and 孔位2 = "2" renames the node "X5-2". Later code that matches on
        /// _name sees the new value.
        /// </summary>
        public override void _draw_name()//位置+孔位
        {
            string _parent_col_num1 = "";
            string _parent_col_num2 = "";

            Fenbevia.StringTable find_infos = new Fenbevia.StringTable();
            Fenbevia.StringPair find_info = new Fenbevia.StringPair();

            if (_parent.IndexOf('-') > -1)
            {
                _parent_col_num1 = _parent.Split('-')[0];
                _parent_col_num2 = _parent.Split('-')[1];
            }
            Fenbevia.StringTable wire_params = spliter.pseudoWireContent;
            // A query that returns rows stops the later tries even when the far end is empty and
            // _name is left unchanged.
            if (find_infos.Count() == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置1" }, new string[] { _name, _parent });
                find_infos = wire_params ^ sp;
                if (find_infos.Count() > 0)
                {
                    find_info = find_infos[0];
                    if (find_info.Keys.Contains("位置2") && find_info["位置2"] != "")
                    {
                        if (find_info.Keys.Contains("孔位2") && find_info["孔位2"] != "")
                        {
                            _name = find_info["位置2"] + "-" + find_info["孔位2"];
                        }
                        else
                        {
                            _name = find_info["位置2"];
                        }
                    }

                }
            }


            if (find_infos.Count() == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置2" }, new string[] { _name, _parent });
                find_infos = wire_params ^ sp;
                if (find_infos.Count() > 0)
                {
                    find_info = find_infos[0];
                    if (find_info.Keys.Contains("位置1") && find_info["位置1"] != "")
                    {
                        find_info = find_infos[0];
                        if (find_info.Keys.Contains("孔位1") && find_info["孔位1"] != "")
                        {
                            _name = find_info["位置1"] + "-" + find_info["孔位1"];
                        }
                        else
                        {
                            _name = find_info["位置1"];
                        }
                    }

                }
            }

            if (find_infos.Count() == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置1", "孔位1" }, new string[] { _name, _parent_col_num1, _parent_col_num2 });
                find_infos = wire_params ^ sp;
                if (find_infos.Count > 0)
                {
                    find_info = find_infos[0];
                    if (find_info.Keys.Contains("位置2") && find_info["位置2"] != "")
                    {
                        if (find_info.Keys.Contains("孔位2") && find_info["孔位2"] != "")
                        {
                            _name = find_info["位置2"] + "-" + find_info["孔位2"];
                        }
                        else
                        {
                            _name = find_info["位置2"];
                        }
                    }

                }
            }
            if (find_infos.Count() == 0)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair(new string[] { "线号", "位置2", "孔位2" }, new string[] { _name, _parent_col_num1, _parent_col_num2 });
                find_infos = wire_params ^ sp;
                if (find_infos.Count > 0)
                {
                    find_info = find_infos[0];
                    if (find_info.Keys.Contains("位置1") && find_info["位置1"] != "")
                    {
                        if (find_info.Keys.Contains("孔位1") && find_info["孔位1"] != "")
                        {
                            _name = find_info["位置1"] + "-" + find_info["孔位1"];
                        }
                        else
                        {
                            _name = find_info["位置1"];
                        }
                    }

                }
            }


            // The label is centered one drawing unit below the node's coordinate.
            Autodesk.AutoCAD.Geometry.Point2d p2 = new Autodesk.AutoCAD.Geometry.Point2d(_coord.X, _coord.Y - 1);

            Fenbevia.CadSimpleSkitch _css = create_css();

            char justify = 'C';

            // An empty name draws nothing and adds no entity.
            if (!string.IsNullOrEmpty(_name))
            {
                ObjectId textEnt = _css.DrawText(_name, p2, p2, justify);

                _css.Commit();

                allEntity.Add(textEnt);
            }

        }

        /// <summary>
        /// Builds one line of wire text and draws it centered just above the midpoint of the node's
        /// line. Nothing is drawn unless _wire_info has a non-empty 线号.
        /// </summary>
        public void _draw_line_text()
        {

            // Only the second and third align points are used. The one with the smaller X becomes
            // fixedPnt, so the midpoint is the same whichever way the line runs.
            List<Point2d> points = _get_align_coord();
            Point2d fixedPnt1 = points[1];
            Point2d fixedPnt;
            Point2d midPnt;

            if (fixedPnt1.X > points[2].X)
            {
                fixedPnt = points[2];
                midPnt = points[1];
            }
            else
            {
                fixedPnt = points[1];
                midPnt = points[2];
            }

            List<string> wire_infor = new List<string>();
            if (_wire_info.Count() > 0 && _wire_info.Keys.Contains("线号") && _wire_info["线号"] != "")
            {
                if (_wire_info.Keys.Contains("线号") && _wire_info["线号"] != "")
                {
                    // The result is read by position in the order given: [0] wire number (原线号 when
                    // present), [1] wire type, [2] size, [3] color, [4] cut length. The overrides
                    // below write into those slots.
                    if (_wire_info.Keys.Contains("原线号") && _wire_info["原线号"] != "")
                    {
                        wire_infor = _wire_info ^ new string[] { "原线号", "线种", "线径", "颜色", "裁线长度" }.ToList();
                    }
                    else
                    {
                        wire_infor = _wire_info ^ new string[] { "线号", "线种", "线径", "颜色", "裁线长度" }.ToList();
                    }

                }


                if (wire_infor[0] != "")
                {
                    Fenbevia.StringTable _dictionary = new Fenbevia.StringTable();
                    var info = new Fenbevia.StringPair();
                    // When dwgdxData has a row for this wire number, the size becomes its UL线径, or
                    // empty if that row has none. With no row, the size is kept.
                    _dictionary = dwgdxData ^ new Fenbevia.StringPair(new string[] { "线号" }, new string[] { wire_infor[0] });
                    if (_dictionary.Count() > 0)
                    {
                        info = _dictionary[0];
                        if (info.Keys.Contains("UL线径") && info["UL线径"] != "")
                        {
                            wire_infor[2] = info["UL线径"];
                        }
                        else
                        {
                            wire_infor[2] = "";
                        }
                    }
                }

                if (colorDict != null && colorDict != null)
                {
                    wire_infor[3] = colorDict.ecColorTrans(wire_infor[3]);
                }

                // A non-empty cut length on the splice description overrides the wire row's 裁线长度.
                if(spliceDescribe!=null)
                {
                    if(spliceDescribe.Keys.Contains("裁线长度") && spliceDescribe["裁线长度"]!="")
                    {
                        wire_infor[4] = spliceDescribe["裁线长度"];
                    }
                }

                // Joins the five fields with single spaces, so an empty field leaves two spaces in
                // a row.
                string text = wire_infor.Aggregate((n, c) => n + " " + c);
                Fenbevia.CadSimpleSkitch _css = create_css();
                // Places the text at the average of the two points, raised by 1. For example,
                // (0,10) and (20,4) give (10, 8).
                Point2d midpnt1 = new Point2d(fixedPnt.X + (midPnt.X - fixedPnt.X) / 2, fixedPnt.Y - (fixedPnt.Y - midPnt.Y) / 2 + 1);
                char just = 'C';

                if (!string.IsNullOrEmpty(text))
                {
                    ObjectId wireStyleT2 = _css.DrawText(text, midpnt1, midpnt1, just);

                    _css.Commit();

                    allEntity.Add(wireStyleT2);
                }
            }


        }

        /// <summary>
        /// 绘制簧片和防水栓
        /// </summary>
        /// <param name="infor"></param>
        /// <param name="Flag"></param>
        public void _draw_infor(string infor, string Flag)
        {

            Point2d coordT1 = new Point2d();
            // Any flag other than "up" draws below the node. The text sits 4.5 units above or 6.5
            // units below the node's coordinate.
            if (Flag == "up")
            {
                coordT1 = new Point2d(_coord.X, _coord.Y + 4.5);
            }
            else
            {
                coordT1 = new Point2d(_coord.X, _coord.Y - 6.5);
            }

            char justify = 'C';

            if (!string.IsNullOrEmpty(infor))
            {
                var _css = create_css();
                ObjectId textEnt1 = _css.DrawText(infor, coordT1, coordT1, justify);

                _css.Commit();

                allEntity.Add(textEnt1);
            }

        }
        /// <summary>
        /// Draws the node in a fixed order: node, renamed label, line to the parent when there is
        /// one, wire text, then the terminal text above and the seal or auxiliary text below. Both
        /// _wire_info and _short_info draw at the same two offsets, so a node with both may get
        /// overlapping texts.
        /// </summary>
        public override void Draw()
        {

            // Without a spliter, _split_back is skipped and the rest still draws.
            if (spliter != null)
            {
                _split_back();
            }

            _draw_node();

            // Must run before _draw_line_text, which reads _wire_info, a field that was filled
            // from the old _name during TryParent.
            _draw_name();
            if (!string.IsNullOrEmpty(_parent))
            {
                _draw_line();
            }

            _draw_line_text();
            string infor = "";
            
            if (_wire_info.Count != 0)
            {
                if (_wire_info.Keys.Contains("对应簧片") && _wire_info["对应簧片"] != "")
                {

                    infor = _wire_info["对应簧片"].ToString();
                    _draw_infor(infor, "up");

                }
                if (_wire_info.Keys.Contains("防水栓") && _wire_info["防水栓"] != "")
                {
                    {
                        infor = _wire_info["防水栓"].ToString();
                        _draw_infor(infor, "down");
                    }

                }
            }


            if (_short_info.Count != 0)
            {
                if (_short_info.Keys.Contains("对应簧片") && _short_info["对应簧片"] != "")
                {

                    infor = _short_info["对应簧片"].ToString();
                    _draw_infor(infor, "up");

                }
                if (_short_info.Keys.Contains("辅助") && _short_info["辅助"] != "")
                {
                    {
                        infor = _short_info["辅助"].ToString();
                        _draw_infor(infor, "down");
                    }

                }
            }
        }
    }


    /// <summary>
    /// 短路线聚合类
    /// </summary>
    public class ShortGroupTalvolor : ShortGroup
    {
        /// <summary>
        /// Collects the entity ids of every node drawn by this group. It is appended to on each
        /// Draw and never cleared.
        /// </summary>
        public List<ObjectId> spentitys { get; set; }
        /// <summary>
        /// Stays null when the parameterless constructor is used. TryParent then hands null to
        /// every node.
        /// </summary>
        Fenbevia.StringTable _wireTable;
        public ShortGroupTalvolor()
        {
            spentitys = new List<ObjectId>();
        }
        public ShortGroupTalvolor(Fenbevia.StringTable wireTable)
        {
            _wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }
        /// <summary>
        /// The base call must run first so each node has its parent before the row lookups. Every
        /// node in the group must be a ShortNodeTalvolor, or the cast yields null.
        /// </summary>
        public override void TryParent()
        {
            base.TryParent();
            foreach (ShortNode node in _group)
            {

                // A node of another ShortNode type makes visitNode null, and the next line then
                // fails.
                ShortNodeTalvolor visitNode = node as ShortNodeTalvolor;
                visitNode.wireContent = _wireTable;
                // The order matters: both lookups match on the current _name, which Draw later
                // overwrites.
                visitNode.ExtractWireRow(_wireTable);
                visitNode.ExtractShortRow(_wireTable);

            }


        }
        /// <summary>
        /// Draws every node when a spliter is set, then copies each node's allEntity ids into
        /// spentitys.
        /// </summary>
        public override void Draw()
        {
            foreach (ShortNode node in _group)
            {
                
                {
                    // Without a spliter, no node is drawn, but ids already in each node's
                    // allEntity are still collected.
                    if (spliter != null)
                    {
                        node.Draw();
                    }
                    List<ObjectId> ents = node.allEntity;
                    for (int i = 0; i < ents.Count(); i++)
                    {
                        ObjectId ent = ents[i];
                        spentitys.Add(ent);
                    }
                }
            }
        }
    }
}
