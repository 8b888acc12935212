/*
 * Builds and draws the nodes of a short-circuit branch in an AutoCAD drawing, along with a group
 * type that drives a set of such nodes. ShortGroupSolmenia.TryParent first runs the base logic,
 * then gives each node the wire table and calls ExtractWireRow and ExtractShortRow. Those two
 * methods match the node's _name and _parent against table rows and store the matched row in
 * _wire_info or _short_info. Draw then renders the node, its name, the line to its parent, a
 * wire-data caption at the line's midpoint, and labels above and below the node taken from those
 * stored rows. Because _draw_name rewrites _name, the two extraction calls need to run before
 * Draw. ShortGroupSolmenia.Draw collects every node's entity ids into spentitys.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Wire
{
    /// <summary>
    /// A node that finds its own row in the wire tables by wire number, place and hole values, and
    /// draws the results as text entities that it records in allEntity.
    /// </summary>
    public class ShortNodeSolmenia : ShortNode
    {
        // 线行
        private Fenbevia.StringPair _wire_info;
        // 短路行
        private Fenbevia.StringPair _short_info;

        /// <summary>
        /// Assigned by ShortGroupSolmenia.TryParent before the row lookups run.
        /// </summary>
        public Fenbevia.StringTable wireContent { get; set; }
        /// <summary>
        /// When non-null, converts the 颜色 field of the wire caption in _draw_line_text.
        /// </summary>
        public WireColor colorDict { get; set; }
        public List<string> _all_posit;

        public ShortNodeSolmenia() : base()
        {
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
            wireContent = new Fenbevia.StringTable();

            // loadConfig runs only when the exact type is ShortNodeSolmenia, so a derived class is
            // left to load its own configuration.
            if (GetType() == typeof(ShortNodeSolmenia))
            {
                loadConfig();
            }
        }

        public ShortNodeSolmenia(string[] str) : base(str)
        {
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
            wireContent = new Fenbevia.StringTable();

            if (GetType() == typeof(ShortNodeSolmenia))
            {
                loadConfig();
            }
        }

        /// <summary>
        /// Tries up to twelve key patterns in a fixed order against spliter.pseudoWireContent and
        /// keeps the first row of the first pattern that matches. The first four patterns pair 线号 =
        /// _name with the parent's place. The other eight treat _name itself as a 位置 value, whole
        /// or split into place and hole. If nothing matches, _wire_info keeps whatever it held
        /// before.
        /// </summary>
        public void ExtractWireRow(StringTable wireTable)
        {

            Fenbevia.StringPair _wire_info_temp = new Fenbevia.StringPair();
            Fenbevia.StringTable _wireTab_temp = spliter.pseudoWireContent;

            // With no parent there is nothing to pair _name with, so no lookup is made and
            // _wire_info stays as it was.
            if (_parent.Length == 0)
            {
                return;
            }

            string _pr = "";//父节点
            string _pk = "";//父节点孔
            string name = "";//当前名字
            string name_pair = "";//当前线号孔

            // Split on dashes takes the first two parts: "J1-3" gives _pr "J1" and _pk "3", and
            // "A-B-C" gives "A" and "B". Without a dash both stay empty, so the patterns that use
            // them compare against empty strings.
            if (_parent.IndexOf('-') > -1)
            {
                _pr = _parent.Split('-')[0];
                _pk = _parent.Split('-')[1];
            }

            // name and name_pair are the same split applied to _name, used by the last four
            // patterns, where _name is a place-hole string.
            if (_name.IndexOf('-') > -1)
            {
                name = _name.Split('-')[0];
                name_pair = _name.Split('-')[1];
            }

            // Each later stage runs only while no row has been found, so the block order is the
            // priority order: an earlier pattern always wins over a later one.
            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_now_info_2 = new Fenbevia.StringPair(new string[] { "线号", "位置1" }, new string[] { _name, _parent });
                // The ^ result is read as a table of matching rows and only its first row is
                // taken, so with several matches the table's own order decides.
                if ((_wireTab_temp ^ _wire_now_info_2).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_now_info_2)[0];
                    // The parent matched 位置1, so the node's values come from end 2: 端子2 is copied
                    // to 对应簧片 and 防水栓2 to 防水栓, but only if the source is non-empty and the key is
                    // not already present.
                    if (_wire_info_temp.Keys.Contains("端子2") && _wire_info_temp["端子2"] != "" && !_wire_info_temp.Keys.Contains("对应簧片"))
                    {
                        _wire_info_temp.Add("对应簧片", _wire_info_temp["端子2"]);
                    }

                    if (_wire_info_temp.Keys.Contains("防水栓2") && _wire_info_temp["防水栓2"] != "" && !_wire_info_temp.Keys.Contains("防水栓"))
                    {
                        _wire_info_temp.Add("防水栓", _wire_info_temp["防水栓2"]);
                    }
                }
            }

            if (_wire_info_temp.Count == 0)
            {
                // Mirror of the previous stage: the parent sits at 位置2, so the end-1 values 端子1
                // and 防水栓1 fill 对应簧片 and 防水栓.
                Fenbevia.StringPair _wire_now_info_3 = new Fenbevia.StringPair(new string[] { "线号", "位置2" }, new string[] { _name, _parent });
                if ((_wireTab_temp ^ _wire_now_info_3).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_now_info_3)[0];

                    if (_wire_info_temp.Keys.Contains("端子1") && _wire_info_temp["端子1"] != "" && !_wire_info_temp.Keys.Contains("对应簧片"))
                    {
                        _wire_info_temp.Add("对应簧片", _wire_info_temp["端子1"]);
                    }

                    if (_wire_info_temp.Keys.Contains("防水栓1") && _wire_info_temp["防水栓1"] != "" && !_wire_info_temp.Keys.Contains("防水栓"))
                    {
                        _wire_info_temp.Add("防水栓", _wire_info_temp["防水栓1"]);
                    }
                }
            }

            if (_wire_info_temp.Count == 0)
            {
                // Same as the first stage, but the parent's place and hole are matched as separate
                // 位置1 and 孔位1 columns instead of as one string.
                Fenbevia.StringPair _wire_info_12 = new Fenbevia.StringPair(new string[] { "线号", "位置1", "孔位1" }, new string[] { _name, _pr, _pk });
                if ((_wireTab_temp ^ _wire_info_12).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info_12)[0];

                    if (_wire_info_temp.Keys.Contains("端子2") && _wire_info_temp["端子2"] != "" && !_wire_info_temp.Keys.Contains("对应簧片"))
                    {
                        _wire_info_temp.Add("对应簧片", _wire_info_temp["端子2"]);
                    }

                    if (_wire_info_temp.Keys.Contains("防水栓2") && _wire_info_temp["防水栓2"] != "" && !_wire_info_temp.Keys.Contains("防水栓"))
                    {
                        _wire_info_temp.Add("防水栓", _wire_info_temp["防水栓2"]);
                    }
                }
            }

            if (_wire_info_temp.Count == 0)
            {
                // Mirror on end 2 with the split parent; the end-1 values fill the labels.
                Fenbevia.StringPair _wire_info_22 = new Fenbevia.StringPair(new string[] { "线号", "位置2", "孔位2" }, new string[] { _name, _pr, _pk });

                if ((_wireTab_temp ^ _wire_info_22).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info_22)[0];

                    if (_wire_info_temp.Keys.Contains("端子1") && _wire_info_temp["端子1"] != "" && !_wire_info_temp.Keys.Contains("对应簧片"))
                    {
                        _wire_info_temp.Add("对应簧片", _wire_info_temp["端子1"]);
                    }

                    if (_wire_info_temp.Keys.Contains("防水栓1") && _wire_info_temp["防水栓1"] != "" && !_wire_info_temp.Keys.Contains("防水栓"))
                    {
                        _wire_info_temp.Add("防水栓", _wire_info_temp["防水栓1"]);
                    }
                }
            }

            // From here on 线号 is not used: _name is one end's place and _parent the other's. These
            // stages add no 对应簧片 or 防水栓 keys, so Draw shows those labels only if the row already
            // carries them.
            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_info_1 = new Fenbevia.StringPair(new string[] { "位置1", "位置2" }, new string[] { _name, _parent });
                if ((_wireTab_temp ^ _wire_info_1).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info_1)[0];
                }
            }

            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_info_2 = new Fenbevia.StringPair(new string[] { "位置2", "位置1" }, new string[] { _name, _parent });
                if ((_wireTab_temp ^ _wire_info_2).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info_2)[0];
                }
            }

            if (_wire_info_temp.Count == 0)
            {
                // _name as 位置1 against the split parent as 位置2 and 孔位2.
                Fenbevia.StringPair _wire_info_12 = new Fenbevia.StringPair(new string[] { "位置1", "位置2", "孔位2" }, new string[] { _name, _pr, _pk });
                if ((_wireTab_temp ^ _wire_info_12).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info_12)[0];

                }
            }

            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_info_22 = new Fenbevia.StringPair(new string[] { "位置2", "位置1", "孔位1" }, new string[] { _name, _pr, _pk });
                if ((_wireTab_temp ^ _wire_info_22).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info_22)[0];

                }
            }

            // _name is split as well, so "X2-4" becomes 位置1 "X2" and 孔位1 "4", matched against the
            // whole _parent string as 位置2.
            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_info33 = new Fenbevia.StringPair(new string[] { "位置1", "孔位1", "位置2" }, new string[] { name, name_pair, _parent });
                if ((_wireTab_temp ^ _wire_info33).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info33)[0];
                }
            }

            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_info44 = new Fenbevia.StringPair(new string[] { "位置2", "孔位2", "位置1" }, new string[] { name, name_pair, _parent });
                if ((_wireTab_temp ^ _wire_info44).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info44)[0];
                }
            }

            // Both _name and _parent are split. With no dash in either, all four values are empty
            // strings.
            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_info55 = new Fenbevia.StringPair(new string[] { "位置1", "孔位1", "位置2", "孔位2" }, new string[] { name, name_pair, _pr, _pk });
                if ((_wireTab_temp ^ _wire_info55).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info55)[0];
                }
            }
            if (_wire_info_temp.Count == 0)
            {
                Fenbevia.StringPair _wire_info66 = new Fenbevia.StringPair(new string[] { "位置2", "孔位2", "位置1", "孔位1" }, new string[] { name, name_pair, _pr, _pk });
                if ((_wireTab_temp ^ _wire_info66).Count >= 1)
                {
                    _wire_info_temp = (_wireTab_temp ^ _wire_info66)[0];
                }
            }
            // Only a successful match replaces _wire_info.
            if (_wire_info_temp.Count > 0)
            {
                _wire_info = _wire_info_temp;
                return;
            }
        }

        /// <summary>
        /// Looks up a row for a node at one end of a short link and stores the 对应簧片 and 辅助 values
        /// it finds in _short_info. The first two stages apply only if _name is listed as an E1
        /// value among source rows that carry 短路线号. The last two split _name and match place and
        /// hole. Unlike ExtractWireRow, the values come from the same end that matched: 位置1 gives
        /// 端子1 and 辅助1.
        /// </summary>
        public void ExtractShortRow(StringTable wireTable)
        {
            string _name_temp = _name;

            List<string> _kr_temp = new List<string>();

            // _kr_temp stays empty when _name has no dash, which skips the last two stages. With a
            // dash, Split yields at least two parts, so _kr_temp[1] exists.
            if (_name_temp.IndexOf("-") != -1)
            {
                _kr_temp = _name_temp.Split('-').ToList<string>();
            }

            Fenbevia.StringPair _short_info_temp = new Fenbevia.StringPair();

            Fenbevia.StringTable _shortTab_temp = new StringTable();

            Fenbevia.StringPair _short_info_1 = new StringPair();

            // allshortDescribs is inherited and is appended to here rather than replaced, so each
            // call adds the matching rows of spliter.sourceContent again.
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));

            List<string> short_name = new List<string>();

            if (allshortDescribs.Count() > 0)
            {
                foreach (Fenbevia.StringPair one in allshortDescribs)
                {
                    // Only non-empty E1 values count; a 短路线号 row without E1 contributes no name.
                    if (one.Keys.Contains("E1") &&  one["E1"] != "")
                    {
                        short_name.Add(one["E1"]);
                    }
                }
            }
            if (short_name.Count()>0)
            {
                short_name.Distinct();
            }
            //位置1
            if (_short_info_temp.Count() == 0 && short_name.Contains(_name))
            {
                Fenbevia.StringPair _short_info_temps = new Fenbevia.StringPair(new string[] { "位置1" }, new string[] { _name });
                _shortTab_temp = wireTable ^ _short_info_temps;

                //先试下单簧片的匹配
                if (_shortTab_temp.Count() > 0)
                {
                    _short_info_1 = _shortTab_temp[0];
                    // Only the key's presence is checked, not emptiness, so an empty 端子1 still
                    // adds 对应簧片. That makes _short_info_temp non-empty and blocks the later
                    // stages, and Draw then skips the empty label.
                    if (_short_info_1.Keys.Contains("端子1") && !_short_info_temp.Keys.Contains("对应簧片"))
                    {
                        _short_info_temp.Add("对应簧片", _short_info_1["端子1"]);
                    }

                    if (_short_info_1.Keys.Contains("辅助1") && !_short_info_temp.Keys.Contains("辅助"))
                    {
                        _short_info_temp.Add("辅助", _short_info_1["辅助1"]);
                    }
                }
            }


            //位置2 短路线
            if (_short_info_temp.Count() == 0 && short_name.Contains(_name))
            {
                // Same test with _name at 位置2, taking the end-2 values 端子2 and 辅助2.
                Fenbevia.StringPair _short_info_temps = new Fenbevia.StringPair(new string[] { "位置2" }, new string[] { _name });
                _shortTab_temp = wireTable ^ _short_info_temps;

                //先试下单簧片的匹配
                if (_shortTab_temp.Count() > 0)
                {
                    _short_info_1 = _shortTab_temp[0];
                    if (_short_info_1.Keys.Contains("端子2") && !_short_info_temp.Keys.Contains("对应簧片"))
                    {
                        _short_info_temp.Add("对应簧片", _short_info_1["端子2"]);
                    }

                    if (_short_info_1.Keys.Contains("辅助2") && !_short_info_temp.Keys.Contains("辅助"))
                    {
                        _short_info_temp.Add("辅助", _short_info_1["辅助2"]);
                    }
                }
            }

            if (_short_info_temp.Count() == 0 && _kr_temp.Count() != 0)
            {
                // Example: _name "X2-4" matches rows with 位置1 "X2" and 孔位1 "4".
                Fenbevia.StringPair _short_info_temps = new Fenbevia.StringPair(new string[] { "位置1", "孔位1" }, new string[] { _kr_temp[0], _kr_temp[1] });
                _shortTab_temp = wireTable ^ _short_info_temps;

                //先试下单簧片的匹配
                if (_shortTab_temp.Count() > 0)
                {
                    _short_info_1 = _shortTab_temp[0];
                    if (_short_info_1.Keys.Contains("端子1") && !_short_info_temp.Keys.Contains("对应簧片"))
                    {
                        _short_info_temp.Add("对应簧片", _short_info_1["端子1"]);
                    }

                    if (_short_info_1.Keys.Contains("辅助1") && !_short_info_temp.Keys.Contains("辅助"))
                    {
                        _short_info_temp.Add("辅助", _short_info_1["辅助1"]);
                    }
                }
            }

            if (_short_info_temp.Count() == 0 && _kr_temp.Count() != 0)
            {
                // End-2 counterpart, reading 端子2 and 辅助2.
                Fenbevia.StringPair _short_info_temps = new Fenbevia.StringPair(new string[] { "位置2", "孔位2" }, new string[] { _kr_temp[0], _kr_temp[1] });
                _shortTab_temp = wireTable ^ _short_info_temps;

                //先试下单簧片的匹配
                if (_shortTab_temp.Count() > 0)
                {
                    _short_info_1 = _shortTab_temp[0];
                    if (_short_info_1.Keys.Contains("端子2") && !_short_info_temp.Keys.Contains("对应簧片"))
                    {
                        _short_info_temp.Add("对应簧片", _short_info_1["端子2"]);
                    }

                    if (_short_info_1.Keys.Contains("辅助2") && !_short_info_temp.Keys.Contains("辅助"))
                    {
                        _short_info_temp.Add("辅助", _short_info_1["辅助2"]);
                    }
                }
            }

            // As with _wire_info, a failed lookup leaves _short_info unchanged.
            if (_short_info_temp.Count() != 0)
            {
                _short_info = _short_info_temp;
            }
        }

        /// <summary>
        /// Replaces _name with the other end of the wire joining this node to its parent, then
        /// writes it as text one unit below the node's coordinate. The four 线号 patterns of
        /// ExtractWireRow are tried in the same order, and a stage runs only while no row has been
        /// found, so _name is rewritten at most once per call. If nothing matches, or the far end's
        /// 位置 is empty, the original _name is drawn.
        /// </summary>
        public override void _draw_name()
        {
            string _pr = "";//父节点
            string _pk = "";//父节点孔
            Fenbevia.StringTable _wire_temp = new Fenbevia.StringTable();
            Fenbevia.StringPair _wire_info2 = new Fenbevia.StringPair();

            // Same dash split as in ExtractWireRow; both values stay empty when _parent has no
            // dash.
            if (_parent.IndexOf('-') > -1)
            {
                _pr = _parent.Split('-')[0];
                _pk = _parent.Split('-')[1];
            }


            //绘制线号
            Fenbevia.StringTable _wire_source = spliter.pseudoWireContent;

            Fenbevia.StringTable _short_temp = this.wireContent;


            //先找到_name,_pk对应的另外一边的信息并插入
            if (_wire_temp.Count() == 0)
            {
                Fenbevia.StringPair _wire_now_info_2 = new Fenbevia.StringPair(new string[] { "线号", "位置1" }, new string[] { _name, _parent });
                _wire_temp = _wire_source ^ _wire_now_info_2;
                if (_wire_temp.Count() > 0)
                {

                    _wire_info2 = _wire_temp[0];
                    // Example: a row with 位置2 "X5" and 孔位2 "7" turns _name into "X5-7"; with 孔位2
                    // empty it becomes just "X5".
                    if (_wire_info2.Keys.Contains("位置2") && _wire_info2["位置2"] != "")
                    {
                        if (_wire_info2.Keys.Contains("孔位2") && _wire_info2["孔位2"] != "")
                        {
                            _name = _wire_info2["位置2"] + "-" + _wire_info2["孔位2"];
                        }
                        else
                        {
                            _name = _wire_info2["位置2"];
                        }
                    }

                }
            }

            // _wire_temp stays non-empty even when the row's far-end 位置 was empty and _name was
            // left alone, so that match still stops every later stage.
            if (_wire_temp.Count() == 0)
            {
                Fenbevia.StringPair _wire_now_info_3 = new Fenbevia.StringPair(new string[] { "线号", "位置2" }, new string[] { _name, _parent });
                _wire_temp = _wire_source ^ _wire_now_info_3;
                if (_wire_temp.Count() > 0)
                {

                    _wire_info2 = _wire_temp[0];
                    if (_wire_info2.Keys.Contains("位置1") && _wire_info2["位置1"] != "")
                    {
                        _wire_info2 = _wire_temp[0];
                        if (_wire_info2.Keys.Contains("孔位1") && _wire_info2["孔位1"] != "")
                        {
                            _name = _wire_info2["位置1"] + "-" + _wire_info2["孔位1"];
                        }
                        else
                        {
                            _name = _wire_info2["位置1"];
                        }
                    }
                }
            }

            // Split-parent stage, run with _name unchanged because no earlier stage matched.
            if (_wire_temp.Count() == 0)
            {
                Fenbevia.StringPair _wire_now_info_1 = new Fenbevia.StringPair(new string[] { "线号", "位置1", "孔位1" }, new string[] { _name, _pr, _pk });
                _wire_temp = _wire_source ^ _wire_now_info_1;

                if (_wire_temp.Count > 0)
                {
                    _wire_info2 = _wire_temp[0];
                    if (_wire_info2.Keys.Contains("位置2") && _wire_info2["位置2"] != "")
                    {
                        if (_wire_info2.Keys.Contains("孔位2") && _wire_info2["孔位2"] != "")
                        {
                            _name = _wire_info2["位置2"] + "-" + _wire_info2["孔位2"];
                        }
                        else
                        {
                            _name = _wire_info2["位置2"];
                        }
                    }
                }
            }

            if (_wire_temp.Count() == 0)
            {
                Fenbevia.StringPair _wire_now_info22 = new Fenbevia.StringPair(new string[] { "线号", "位置2", "孔位2" }, new string[] { _name, _pr, _pk });

                _wire_temp = _wire_source ^ _wire_now_info22;

                if (_wire_temp.Count > 0)
                {
                    _wire_info2 = _wire_temp[0];
                    if (_wire_info2.Keys.Contains("位置1") && _wire_info2["位置1"] != "")
                    {
                        _wire_info2 = _wire_temp[0];
                        if (_wire_info2.Keys.Contains("孔位1") && _wire_info2["孔位1"] != "")
                        {
                            _name = _wire_info2["位置1"] + "-" + _wire_info2["孔位1"];
                        }
                        else
                        {
                            _name = _wire_info2["位置1"];
                        }
                    }
                }
            }

            // The name text is anchored one unit below the node's coordinate.
            Autodesk.AutoCAD.Geometry.Point2d pt1 = new Autodesk.AutoCAD.Geometry.Point2d(
                this._coord.X, this._coord.Y - 1);

            Fenbevia.CadSimpleSkitch css = this.create_css();


            char wore = 'C';

            // An empty _name draws nothing, and Commit is called only after a DrawText. The new id
            // goes into allEntity, which ShortGroupSolmenia.Draw collects.
            if (!String.IsNullOrEmpty(_name))
            {
                ObjectId noteid = css.DrawText(_name, pt1, pt1, wore);
                css.Commit();
                this.allEntity.Add(noteid);
            }
        }
        /// <summary>
        /// Writes one line of wire data centred just above the segment between align points 1 and 2
        /// returned by _get_align_coord.
        /// </summary>
        public void _draw_line_text()
        {

            List<Autodesk.AutoCAD.Geometry.Point2d> _pt_c = _get_align_coord();

            Autodesk.AutoCAD.Geometry.Point2d _pt1 = new Autodesk.AutoCAD.Geometry.Point2d();

            Autodesk.AutoCAD.Geometry.Point2d _pt2 = new Autodesk.AutoCAD.Geometry.Point2d();
            // Orders the two points so that _pt1 is the one with the smaller X.
            if (_pt_c[1].X > _pt_c[2].X)
            {
                _pt1 = _pt_c[2];
                _pt2 = _pt_c[1];
            }
            else
            {
                _pt1 = _pt_c[1];
                _pt2 = _pt_c[2];
            }

            //绘制线号文字
            List<string> txt = new List<string>();
            // Nothing is drawn unless ExtractWireRow stored a row. With a row but an empty 线号, txt
            // stays empty and the empty-text check below skips drawing.
            if (this._wire_info.Count() > 0)
            {
                if (this._wire_info.Keys.Contains("线号") && this._wire_info["线号"] != "")
                {
                    // A non-empty 原线号 is shown in place of 线号. The code below reads positions 3
                    // and 4 of the selected list as 颜色 and 裁线长度, following the order of this key
                    // list.
                    if (this._wire_info.Keys.Contains("原线号") && this._wire_info["原线号"] != "")
                    {
                        txt = this._wire_info ^ new string[] { "原线号", "线种", "线径", "颜色", "裁线长度" }.ToList<string>();
                    }
                    else
                    {
                        txt = this._wire_info ^ new string[] { "线号", "线种", "线径", "颜色", "裁线长度" }.ToList<string>();
                    }
                    if (colorDict!=null)
                    {
                        if (colorDict != null)
                        {
                            //颜色转换
                            txt[3] = colorDict.ecColorTrans(txt[3]);
                        }
                    }

                    // A non-empty 裁线长度 from spliceDescribe overrides the value taken from the wire
                    // row.
                    if (this.spliceDescribe != null && this.spliceDescribe.Keys.Contains("裁线长度") && this.spliceDescribe["裁线长度"] != "")
                    {
                        txt[4] = this.spliceDescribe["裁线长度"];
                    }
                }

                // Fields are joined with single spaces, e.g. W1, A, 0.5, R, 300 gives "W1 A 0.5 R
                // 300". The count check avoids calling Aggregate on an empty list.
                string _txt = txt.Count > 0 ? txt.Aggregate((n, c) => n + " " + c) : "";

                Fenbevia.CadSimpleSkitch css = this.create_css();

                // Midpoint of the two points, raised by one unit. For (10,5) and (30,1): X = 10 +
                // 20/2 = 20, Y = 5 - 4/2 + 1 = 4.
                Autodesk.AutoCAD.Geometry.Point2d _pt = new Autodesk.AutoCAD.Geometry.Point2d(_pt1.X + (_pt2.X - _pt1.X) / 2, (_pt1.Y - (_pt1.Y - _pt2.Y) / 2) + 1);


                char wore = 'C';

                if (!String.IsNullOrEmpty(_txt))
                {
                    ObjectId noteid = css.DrawText(_txt, _pt, _pt, wore);
                    css.Commit();
                    this.allEntity.Add(noteid);
                }

            }
        }

        //绘制线上文字，分为上下
        public void _draw_infor(string infor, string Flag)
        {
            Autodesk.AutoCAD.Geometry.Point2d _pt = new Autodesk.AutoCAD.Geometry.Point2d();
            // Only the exact string "up" puts the text 4.5 units above the node. Any other Flag,
            // including null, puts it 6.5 units below.
            if (Flag == "up")
            {
                _pt = new Autodesk.AutoCAD.Geometry.Point2d(this._coord.X, this._coord.Y + 4.5);
            }
            else
            {
                _pt = new Autodesk.AutoCAD.Geometry.Point2d(this._coord.X, this._coord.Y - 6.5);
            }


            char wore = 'C';

            // Empty or null text is skipped, so no entity is created or committed for it.
            if (!String.IsNullOrEmpty(infor))
            {
                Fenbevia.CadSimpleSkitch css = this.create_css();
                ObjectId tmpTextobj = css.DrawText(infor, _pt, _pt, wore);
                css.Commit();
                this.allEntity.Add(tmpTextobj);
            }

        }

        /// <summary>
        /// Draws in a fixed order: the optional split-back, the node, the name, the line to the
        /// parent only when _parent is set, the wire caption, then the labels. _draw_name changes
        /// _name, but the labels read _wire_info and _short_info, which were filled before Draw, so
        /// they are not affected.
        /// </summary>
        public override void Draw()
        {
            if (this.spliter != null)
            {
                this._split_back();
            }

            this._draw_node();
            this._draw_name();
            if (!String.IsNullOrEmpty(this._parent))
            {
                this._draw_line();
            }

            this._draw_line_text();

            string txt = "";
            //在线上绘制线信息

            if (this._wire_info.Count() != 0)
            {
                // Wire and short labels share the same up and down positions, so when both rows
                // supply values their texts land on the same points.
                if (this._wire_info.Keys.Contains("对应簧片") && this._wire_info["对应簧片"] != "")
                {
                    txt = this._wire_info["对应簧片"].ToString();
                    this._draw_infor(txt, "up");
                }
                if (this._wire_info.Keys.Contains("防水栓") && this._wire_info["防水栓"] != "")
                {
                    txt = this._wire_info["防水栓"].ToString();
                    this._draw_infor(txt, "down");
                }
            }

            //绘制线上的短路信息
            if (this._short_info.Count() != 0)
            {
                if (this._short_info.Keys.Contains("对应簧片") && this._short_info["对应簧片"] != "")
                {
                    txt = this._short_info["对应簧片"].ToString();
                    this._draw_infor(txt, "up");
                }
                if (this._short_info.Keys.Contains("辅助") && this._short_info["辅助"] != "")
                {
                    txt = this._short_info["辅助"].ToString();
                    this._draw_infor(txt, "down");
                }
            }

        }
    }

    /// <summary>
    /// A short-circuit branch whose nodes are all ShortNodeSolmenia. It hands the wire table to
    /// each node and collects every drawn entity into spentitys.
    /// </summary>
    public class ShortGroupSolmenia : ShortGroup
    {
        /// <summary>
        /// Set only by the one-argument constructor. The parameterless constructor leaves it null,
        /// and TryParent passes that value to every node.
        /// </summary>
        private Fenbevia.StringTable _wireTable;
        public List<ObjectId> spentitys { get; set; }
        public ShortGroupSolmenia() : base()
        {
            spentitys = new List<ObjectId>();
        }

        public ShortGroupSolmenia(Fenbevia.StringTable wireTable)
        {
            this._wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }

        /// <summary>
        /// Each node receives the table and both row lookups here. These must run before Draw,
        /// because _draw_name rewrites the _name that the lookups match on.
        /// </summary>
        public override void TryParent()
        {
            base.TryParent();

            foreach (ShortNode node in this._group)
            {
                // The cast assumes every node in the group is a ShortNodeSolmenia.
                ShortNodeSolmenia node_solmenia = node as ShortNodeSolmenia;
                node_solmenia.wireContent = _wireTable;
                node_solmenia.ExtractWireRow(this._wireTable);
                node_solmenia.ExtractShortRow(this._wireTable);
            }
        }

        public override void Draw()
        {
            //绘制分支内部信息
            foreach( ShortNode node in this._group)
            {
                // Nodes are drawn only when the group has a spliter, but their allEntity ids are
                // collected either way.
                if (this.spliter!=null)
                {
                    node.Draw();
                }

                //装入spentitys中
                var onegtp = node.allEntity;
                // spentitys is only appended to, so each Draw call adds every node's ids again.
                for (int i=0;i< onegtp.Count();i++)
                {
                    ObjectId one = onegtp[i];
                    spentitys.Add(one);
                }


            }

        }

    }

}
