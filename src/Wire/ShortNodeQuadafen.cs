/*
 * Looks up, for one wire node, the wire-table row for the wire joining it to its parent and its
 * short-circuit data, then draws the node in AutoCAD. It draws the node's label, the wire's
 * description, terminal and seal notes, and boxed auxiliary and insulation-length notes.
 * ExtractWireRow and ExtractShortRow fill _wire_info and _short_info, which Draw and
 * _draw_line_text read, so they must run before Draw for that text to appear. Draw calls
 * _draw_name, which overwrites _name with the far-end position, so lookups that treat _name as a
 * wire number must come first. Every drawing helper commits its own CadSimpleSkitch and adds the
 * new entity id to the inherited allEntity list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    public class ShortNodeQuadafen : ShortNode
    {
        /// <summary>
        /// Matched wire-table row for this node. ExtractWireRow sets it only when a query finds a
        /// row. If it stays empty, Draw and _draw_line_text draw no wire description, terminal or
        /// seal.
        /// </summary>
        private StringPair _wire_info;
        /// <summary>
        /// Short-circuit details for this node (对应簧片, 辅助 and optionally 绝缘长度). ExtractShortRow sets
        /// it only when a terminal or auxiliary value was found.
        /// </summary>
        private StringPair _short_info;
        public List<string> _all_posit;

        public StringTable wireContent { get; set; }

        /// <summary>
        /// Colour translator used by _draw_line_text. When it is null, colours are printed as
        /// stored.
        /// </summary>
        public WireColor colorDict { get; set; }

        /// <summary>
        /// 线颜色翻译标准：1 或 2
        /// </summary>
        public string curys { get; set; }

        public override void _init_geo()
        {
            _node_width = 20;
            _node_height = 7;
            _this_hor = 15;
            _slop_width = 10;
        }

        public ShortNodeQuadafen() : base() 
        {
            // Both constructors start the info fields as empty pairs rather than null, because
            // Draw and _draw_line_text call Count() on them without a null check. The empty curys
            // leaves colours untranslated until it is set.
            _wire_info = new StringPair();
            _short_info = new StringPair();
            wireContent = new StringTable();
            curys = "";
        }

        public ShortNodeQuadafen(string[] str)
            : base(str)
        {
            _wire_info = new StringPair();
            _short_info = new StringPair();
            wireContent = new StringTable();
            curys = "";
        }
        #region 私有方法
        /// <summary>
        /// 提取线表中本节点的相关行存为线记录.
        /// </summary>
        /// <param name="wireTable">线表</param>
        public void ExtractWireRow(StringTable wireTable)
        {
            // dict stays empty until a query returns rows. Every later query is guarded by
            // dict.Count == 0, so the first successful query in the order below wins and the rest
            // are skipped.
            StringPair dict = new StringPair();
            var eleRows = spliter.pseudoWireContent;
            // A node without a parent has no wire leading to it, so nothing is looked up and
            // _wire_info keeps its previous value.
            if (_parent.Length == 0)
            {
                return;
            }
            string _parenttmp = "";
            string _parentInspotTmp = "";
            string _nametmp = "";
            string _nameInspotTmp = "";
            // Splits dashed ids into position and hole: "X1-3" gives "X1" and "3". Only the first
            // two segments are used, so "X1-3-A" also gives "X1" and "3". Without a dash both
            // parts stay empty strings, and the queries using them search for empty values.
            if (_parent.IndexOf('-') > -1)
            {
                _parenttmp = _parent.Split('-')[0];
                _parentInspotTmp = _parent.Split('-')[1];
            }
            if (_name.IndexOf('-') > -1)
            {
                _nametmp = _name.Split('-')[0];
                _nameInspotTmp = _name.Split('-')[1];
            }

            if (dict.Count == 0)
            {
                // The first four queries match by wire number (线号 = _name) with the parent at
                // either end, first as a whole id and then split into position and hole. When the
                // parent is end 1, the far end's 端子2 and 防水栓2 are copied under the end-neutral
                // keys 对应簧片 and 防水栓 that Draw reads. The copy happens only when the row lacks
                // those keys.
                StringPair query = new StringPair(new string[] { "线号", "位置1" }, new string[] { _name, _parent });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                    if (dict.Keys.Contains("端子2") && dict["端子2"] != "" && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", dict["端子2"]);
                    }
                    if (dict.Keys.Contains("防水栓2") && dict["防水栓2"] != "" && !dict.Keys.Contains("防水栓"))
                    {
                        dict.Add("防水栓", dict["防水栓2"]);
                    }

                }
            }
            if (dict.Count == 0)
            {
                // Mirror of the query above: here the parent is end 2, so end 1's 端子1 and 防水栓1 are
                // taken.
                StringPair query = new StringPair(new string[] { "线号", "位置2" }, new string[] { _name, _parent });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                    if (dict.Keys.Contains("端子1") && dict["端子1"] != "" && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", dict["端子1"]);
                    }
                    if (dict.Keys.Contains("防水栓1") && dict["防水栓1"] != "" && !dict.Keys.Contains("防水栓"))
                    {
                        dict.Add("防水栓", dict["防水栓1"]);
                    }

                }
            }
            if (dict.Count == 0)
            {
                StringPair query = new StringPair(new string[] { "线号", "位置1", "孔位1" }, new string[] { _name, _parenttmp, _parentInspotTmp });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                    if (dict.Keys.Contains("端子2") && dict["端子2"] != "" && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", dict["端子2"]);
                    }
                    if (dict.Keys.Contains("防水栓2") && dict["防水栓2"] != "" && !dict.Keys.Contains("防水栓"))
                    {
                        dict.Add("防水栓", dict["防水栓2"]);
                    }
                }
            }
            if (dict.Count == 0)
            {
                StringPair query = new StringPair(new string[] { "线号", "位置2", "孔位2" }, new string[] { _name, _parenttmp, _parentInspotTmp });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                    if (dict.Keys.Contains("端子1") && dict["端子1"] != "" && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", dict["端子1"]);
                    }
                    if (dict.Keys.Contains("防水栓1") && dict["防水栓1"] != "" && !dict.Keys.Contains("防水栓"))
                    {
                        dict.Add("防水栓", dict["防水栓1"]);
                    }
                }
            }

            if (dict.Count == 0)
            {
                // From here _name is matched as a position instead of a wire number, finding rows
                // whose two ends are this node and its parent. These rows are kept as found, with
                // no 对应簧片 or 防水栓 copied, so Draw shows a terminal or seal only if the row already
                // has those keys.
                StringPair query = new StringPair(new string[] { "位置1", "位置2" }, new string[] { _name, _parent });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }
            if (dict.Count == 0)
            {
                StringPair query = new StringPair(new string[] { "位置2", "位置1" }, new string[] { _name, _parent });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }
            if (dict.Count == 0)
            {
                // Parent split into position and hole. For example, _name "J2" and _parent "X1-3"
                // match 位置1 = J2, 位置2 = X1, 孔位2 = 3.
                StringPair query = new StringPair(new string[] { "位置1", "位置2", "孔位2" }, new string[] { _name, _parenttmp, _parentInspotTmp });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }

            if (dict.Count == 0)
            {
                StringPair query = new StringPair(new string[] { "位置2", "位置1", "孔位1" }, new string[] { _name, _parenttmp, _parentInspotTmp });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }

            //终端节点为垂直方向 会改变孔位属性 需判断孔位时进行二次赋值
            if (dict.Count == 0)
            {
                // The last four queries also split the node's own name, for names that carry a
                // hole number. When _name has no dash, _nametmp and _nameInspotTmp are empty
                // strings.
                StringPair query = new StringPair(new string[] { "位置1","孔位1", "位置2"}, new string[] { _nametmp,_nameInspotTmp ,_parent });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }

            //终端节点为垂直方向 会改变孔位属性 需判断孔位时进行二次赋值
            if (dict.Count == 0)
            {
                StringPair query = new StringPair(new string[] { "位置2", "孔位2","位置1" }, new string[] { _nametmp, _nameInspotTmp, _parent });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }

            //终端节点为垂直方向 会改变孔位属性 需判断孔位时进行二次赋值
            if (dict.Count == 0)
            {
                StringPair query = new StringPair(new string[] { "位置1","孔位1","位置2","孔位2" }, new string[] { _nametmp, _nameInspotTmp,_parenttmp, _parentInspotTmp });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }

            //终端节点为垂直方向 会改变孔位属性 需判断孔位时进行二次赋值
            if (dict.Count == 0)
            {
                StringPair query = new StringPair(new string[] { "位置2","孔位2","位置1","孔位1" }, new string[] { _nametmp, _nameInspotTmp,_parenttmp, _parentInspotTmp });
                var rows = eleRows ^ query;
                if (rows.Count >= 1)
                {
                    dict = rows[0];
                }
            }

            // A failed search leaves _wire_info as it was instead of clearing it.
            if (dict.Count != 0)
            {
                _wire_info = dict;
            }
        }

        public void ExtractShortRow(StringTable wireTable)
        {
            // Unlike ExtractWireRow, this searches the wireTable argument. It takes the terminal
            // and auxiliary from the same end that matched this node: end 1 gives 端子1 and 辅助1, end
            // 2 gives 端子2 and 辅助2.
            string _shortstr = _name;
            List<string> _shortLst = new List<string>();
            // For a name like "X1-3", _shortLst becomes ["X1","3"], so index 1 exists whenever a
            // dash is present. With a trailing dash that element is an empty string.
            if (_shortstr.IndexOf("-") != -1)
            {
               _shortLst = _shortstr.Split('-').ToList();
            }            
            StringPair dict = new StringPair();
            StringTable rows = new StringTable();
            StringPair r = new StringPair();
            //查询 线表字段：短路线号 和短路剖析表的 E1 字段       
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            // shortList gathers the non-empty E1 values of source rows that have a 短路线号 key. The
            // two whole-name queries below run only when _name is among them.
            List<string> shortList = new List<string>();
            if (allshortDescribs.Count() > 0)
            { 
                foreach(var p in allshortDescribs)
                {
                    if (p.Keys.Contains("E1") && p["E1"] != "")
                        shortList.Add(p["E1"]);
                }
            }
            if (shortList.Count() > 0)
                shortList.Distinct();

            // 查询"位置1"=name;
            if (dict.Count == 0 && shortList.Contains(_name))
            {
                // A found row with neither 端子1 nor 辅助1 leaves dict empty, so the next query is
                // still tried.
                StringPair query = new StringPair(new string[] { "位置1" }, new string[] { _name });
                rows = wireTable ^ query;
                if (rows.Count() > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("端子1") && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", r["端子1"]);
                    }
                    if (r.Keys.Contains("辅助1") && !dict.Keys.Contains("辅助"))
                    {
                        dict.Add("辅助", r["辅助1"]);
                    }
                }
            }
            // 查询"位置2"=name;
            if (dict.Count == 0 && shortList.Contains(_name))
            {
                StringPair query = new StringPair(new string[] { "位置2" }, new string[] { _name });
                rows = wireTable ^ query;
                if (rows.Count() > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("端子2") && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", r["端子2"]);
                    }
                    if (r.Keys.Contains("辅助2") && !dict.Keys.Contains("辅助"))
                    {
                        dict.Add("辅助", r["辅助2"]);
                    }
                }
            }
            // 查询"位置1"=_shortLst[0] AND "孔位1"=_shortLst[1];
            if (dict.Count == 0 && _shortLst.Count() != 0)
            {
                // The split-name queries run for any dashed name, whether or not it is listed in
                // E1.
                StringPair query = new StringPair(new string[] { "位置1", "孔位1" }, new string[] { _shortLst[0], _shortLst[1] });
                rows = wireTable ^ query;
                if (rows.Count() > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("端子1") && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", r["端子1"]);
                    }
                    if (r.Keys.Contains("辅助1") && !dict.Keys.Contains("辅助"))
                    {
                        dict.Add("辅助", r["辅助1"]);
                    }
                }
            }
            // 查询"位置2"=_shortLst[0] AND "孔位2"=_shortLst[1];
            if (dict.Count == 0 && _shortLst.Count() != 0)
            {
                StringPair query = new StringPair(new string[] { "位置2", "孔位2"}, new string[] { _shortLst[0], _shortLst[1] });
                rows = wireTable ^ query;
                if (rows.Count() > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("端子2") && !dict.Keys.Contains("对应簧片"))
                    {
                        dict.Add("对应簧片", r["端子2"]);
                    }
                    if (r.Keys.Contains("辅助2") && !dict.Keys.Contains("辅助"))
                    {
                        dict.Add("辅助", r["辅助2"]);
                    }
                }
            }
            // 查询得到短路剖析表的 E1 对应行
            if (dict.Count() != 0)
            {
                StringTable shortLines;
                StringPair tmp;
                StringTable rows2;
                StringPair r_4;
                if (dict.Count() != 0)
                {
                    shortLines = new StringTable();
                    // The insulation length comes from the first source row whose E1 equals the
                    // whole _name. When there is no such row, dict keeps just the terminal and
                    // auxiliary.
                    shortLines.AddRange(spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
                    if (shortLines.Count() > 0)
                    {
                        tmp = new StringPair(new string[] { "E1" }, new string[] { _name });
                        rows2 = shortLines ^ tmp;
                        if (rows2.Count > 0)
                        {
                            r_4 = rows2[0];
                            if (r_4.Keys.Contains("绝缘长度") && r_4["绝缘长度"] != "")                              
                            {                                
                                dict.Add("绝缘长度", r_4["绝缘长度"]);
                            }
                        }
                    }
                    // Assigned only when dict is non-empty, so a failed search keeps the previous
                    // _short_info.
                    _short_info = dict;
                }
            }
        }

        #endregion

        #region  版本定制代码
        public override void _draw_name()
        {
            // Replaces _name with the far end of the wire joining this node to its parent. For
            // example, a row with 位置1 = parent, 位置2 = J2 and 孔位2 = 5 relabels the node "J2-5".
            // Afterwards _name no longer holds the wire number, so ExtractWireRow or
            // ExtractShortRow called later would query with the new value.
            String _parenttmp = "";
            String _parentInspotTmp = "";
            StringTable rows = new StringTable();
            StringPair r = new StringPair();
            if (_parent.IndexOf('-') > -1)
            {
                _parenttmp = _parent.Split('-')[0];
                _parentInspotTmp = _parent.Split('-')[1];
            }
            var eleRows = spliter.pseudoWireContent;
            // Each later query runs only when the previous one returned no rows. A match whose far
            // position is empty still stops the search and leaves _name unchanged.
            if (rows.Count() == 0)
            {
                StringPair dict = new StringPair(new string[] { "线号", "位置1" }, new string[] { _name, _parent });
                rows = eleRows ^ dict;
                if (rows.Count() > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("位置2") && r["位置2"] != "")
                    {
                        if (r.Keys.Contains("孔位2") && r["孔位2"] != "")
                        {
                            _name = r["位置2"] + "-" + r["孔位2"];
                        }
                        else
                        {
                            _name = r["位置2"];
                        }
                    }
                }
            }
            if (rows.Count() == 0)
            {
                StringPair dict = new StringPair(new string[] { "线号", "位置2" }, new string[] { _name, _parent });
                rows = eleRows ^ dict;
                if (rows.Count() > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("位置1") && r["位置1"] != "")
                    {
                        r = rows[0];
                        if (r.Keys.Contains("孔位1") && r["孔位1"] != "")
                        {
                            _name = r["位置1"] + "-" + r["孔位1"];
                        }
                        else
                        {
                            _name = r["位置1"];
                        }
                    }
                }
            }
            if (rows.Count() == 0)
            {
                StringPair dict = new StringPair(new string[] { "线号", "位置1", "孔位1" }, new string[] { _name, _parenttmp, _parentInspotTmp });
                rows = eleRows ^ dict;
                if (rows.Count > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("位置2") && r["位置2"] != "")
                    {
                        if (r.Keys.Contains("孔位2") && r["孔位2"] != "")
                        {
                            _name = r["位置2"] + "-" + r["孔位2"];
                        }
                        else
                        {
                            _name = r["位置2"];
                        }
                    }
                }
            }

            if (rows.Count() == 0)
            {
                StringPair dict = new StringPair(new string[] { "线号", "位置2", "孔位2" }, new string[] { _name, _parenttmp, _parentInspotTmp });
                rows = eleRows ^ dict;
                if (rows.Count > 0)
                {
                    r = rows[0];
                    if (r.Keys.Contains("位置1") && r["位置1"] != "")
                    {
                        if (r.Keys.Contains("孔位1") && r["孔位1"] != "")
                        {
                            _name = r["位置1"] + "-" + r["孔位1"];
                        }
                        else
                        {
                            _name = r["位置1"];
                        }
                    }
                }
            }
            Fenbevia.CadSimpleSkitch CadSimple = new Fenbevia.CadSimpleSkitch();
            // The label is centred 1 unit below the node point.
            Autodesk.AutoCAD.Geometry.Point2d _textPoint = new Autodesk.AutoCAD.Geometry.Point2d(_coord.X, _coord.Y - 1);
            Char _textJustified = 'C';
            if (!String.IsNullOrEmpty(_name))
            {
                ObjectId strId = CadSimple.DrawText(_name, _textPoint, _textPoint, 2.5, 0.8, _textJustified);
                CadSimple.Commit();
                allEntity.Add(strId);
            }
            else
            {
                // The sketch is committed even when there is no text to draw.
                CadSimple.Commit();
            }
        }

        public void _draw_line_text()
        {
            // Places the description midway along the segment between points 1 and 2 from
            // _get_align_coord. The points are ordered so that _staPoint is the one with the
            // smaller X.
            List<Point2d> _info = this._get_align_coord();
            Point2d cp = _info[1];
            Point2d _staPoint;
            Point2d _endPoint;
            if (cp.X > _info[2].X)
            {
                _staPoint = _info[2];
                _endPoint = _info[1];
            }
            else
            {
                _staPoint = _info[1];
                _endPoint = _info[2];
            }

            List<string> wireSign = new List<string>();
            // The field order matters, because index 3 is read as colour and index 4 as cut length
            // below. 原线号 is printed in place of 线号 when present. Without a non-empty 线号, wireSign
            // stays empty and nothing is drawn.
            if (_wire_info.Count() > 0)
            {
                if (_wire_info.Keys.Contains("线号") && _wire_info["线号"] != "")
                {
                    if (_wire_info.Keys.Contains("原线号") && _wire_info["原线号"] != "")
                    {
                        wireSign = _wire_info ^ (new string[] { "原线号", "线种", "线径", "颜色", "裁线长度" });
                    }
                    else
                    {
                        wireSign = _wire_info ^ (new string[] { "线号", "线种", "线径", "颜色", "裁线长度" });
                    }
                }

                if (wireSign.Count == 0)
                {
                    return;
                }

                if (colorDict != null && colorDict != null && wireSign[3] != "")
                {
                    // curys "1" uses ecColorTrans2 and "2" uses ecColorTrans. Any other value,
                    // including the constructor's empty string, leaves the colour as stored.
                    if (curys == "1")
                    {
                        wireSign[3] = colorDict.ecColorTrans2(wireSign[3]);
                    }

                    else if (curys == "2")
                    {
                        wireSign[3] = colorDict.ecColorTrans(wireSign[3]);
                    }
                }

                // A non-empty 裁线长度 on spliceDescribe replaces the row's cut length.
                if (spliceDescribe != null && spliceDescribe.Keys.Contains("裁线长度") && spliceDescribe["裁线长度"] != "")
                {
                    wireSign[4] = spliceDescribe["裁线长度"];
                }

                // Fields are joined with single spaces, so 101, AVSS, 0.5, R, 350 becomes "101
                // AVSS 0.5 R 350". The empty list, on which Aggregate would throw, has already
                // returned above.
                string all = wireSign.Aggregate((n, c) => n + " " + c);

                CadSimpleSkitch CadSimple = new CadSimpleSkitch();
                // X is the midpoint and Y is the mid-height plus 1. For _staPoint (0,10) and
                // _endPoint (20,4): X = 0 + 20/2 = 10 and Y = 10 - 6/2 + 1 = 8.
                Point2d _textPoint = new Point2d(_staPoint.X + (_endPoint.X - _staPoint.X) / 2, _staPoint.Y - (_staPoint.Y - _endPoint.Y) / 2 + 1);
                Char _textJustified = 'C';
                if (!String.IsNullOrEmpty(all))
                {
                    ObjectId strId = CadSimple.DrawText(all, _textPoint, _textPoint, 2.5, 0.8, _textJustified);
                    CadSimple.Commit();
                    allEntity.Add(strId);
                }
            }
        }

        public void _draw_infor(string infor, string Flag) 
        {
            Point2d _textPoint;
            _textPoint = new Point2d();
            // "up" puts the text 4.5 above the node point; any other Flag puts it 6.5 below, clear
            // of the name label drawn 1 below. An empty infor draws nothing, which is the case
            // when Draw gets no code back from _get_dwgterminalcode.
            if (Flag == "up")
            {
                _textPoint = new Point2d(_coord.X, _coord.Y + 4.5);
            }
            else 
            {
                _textPoint = new Point2d(_coord.X, _coord.Y - 6.5);
            }
            
            Char _textJustified = 'C';
            if (!String.IsNullOrEmpty(infor))
            {
                CadSimpleSkitch CadSimple = new CadSimpleSkitch();
                ObjectId strId = CadSimple.DrawText(infor, _textPoint, _textPoint, 2.5, 0.8, _textJustified);
                CadSimple.Commit();
                allEntity.Add(strId);
            }
        }

        public void _draw_dld_infor(string infor, Point3d _dldcoord)
        {            
            // Draws a 20 by 3.5 box centred on _dldcoord's X, with its top edge 4.5 below, then
            // centres the text 7.5 below, inside the box. For (100,50) the corners are (90,45.5),
            // (110,45.5), (90,42) and (110,42), and the text sits at (100,42.5). The box is drawn
            // even when infor is empty.
            Point3d _point1 = new Point3d(_dldcoord.X - 10, _dldcoord.Y - 4.5, 0);
            Point3d _point2 = new Point3d(_point1.X + 20, _dldcoord.Y - 4.5, 0);
            Point3d _point3 = new Point3d(_point1.X, _dldcoord.Y - 4.5 - 3.5, 0);
            Point3d _point4 = new Point3d(_point2.X, _dldcoord.Y - 4.5 - 3.5, 0);
            _draw_interline(_point1, _point2);
            _draw_interline(_point1, _point3);
            _draw_interline(_point2, _point4);
            _draw_interline(_point3, _point4);
            
            Point2d _textPoint = new Point2d(_dldcoord.X, _dldcoord.Y - 7.5);            
            Char _textJustified = 'C';
            if (!String.IsNullOrEmpty(infor))
            {
                CadSimpleSkitch CadSimple = new CadSimpleSkitch();
                ObjectId strId = CadSimple.DrawText(infor, _textPoint, _textPoint, 2.5, 0.8, _textJustified);
                CadSimple.Commit();
                allEntity.Add(strId);
            }
        }

        protected void _draw_interline(Point3d start,Point3d end)
        {
            // Each segment gets its own sketch and commit, and its id joins the node's other
            // entities in allEntity.
            CadSimpleSkitch selfCAD = new CadSimpleSkitch();
            ObjectId lineid = selfCAD.DrawLine(start, end);
            selfCAD.Commit();
            allEntity.Add(lineid);
        }
        #endregion

        public override void Draw()
        {
            // _split_back runs only when a spliter is attached. The Extract methods read spliter
            // without this check, so it must be set before they are called.
            if (spliter != null)
            {
                _split_back();
            }
            //绘制节点名字
            _draw_node();
            //绘制节点接线号
            _draw_name();
            // 绘制线段
            if (!String.IsNullOrEmpty(_parent))
            {
                // The segment to the parent is drawn only when a parent exists; a root node gets
                // just its node and name.
                _draw_line();
            }
            // 绘制线文本
            _draw_line_text();
            //绘制簧片、端子信息
            string _str = ""; string strName = "";
            // The terminal note goes above the node and the seal note below. Each stored value
            // passes through _get_dwgterminalcode with the 端子 or 防水栓 category. An empty result
            // leaves strName empty, so _draw_infor draws nothing.
            if (_wire_info.Count() != 0)
            {
                if (_wire_info.Keys.Contains("对应簧片") && _wire_info["对应簧片"] != "")
                {
                    _str = _wire_info["对应簧片"].ToString();
                    strName = _get_dwgterminalcode("端子", _str);
                    if (strName != "")
                    {
                        strName = "端子：" + strName;
                    }
                    _draw_infor(strName, "up");                
                }
                //绘制防水栓信息
                if (_wire_info.Keys.Contains("防水栓") && _wire_info["防水栓"] != "")
                {
                    _str = _wire_info["防水栓"].ToString();
                    strName = _get_dwgterminalcode("防水栓", _str);                    
                    if (strName != "")
                    {
                        strName = "防水栓：" + strName;
                    }                
                    _draw_infor(strName, "down");
                }
            }

            //短路节点绘制簧片、绝缘长度信息
            if (_short_info.Count() != 0) 
            {
                // A short node's terminal also uses the "up" slot, at the same point as a wire
                // terminal drawn above.
                if (_short_info.Keys.Contains("对应簧片") && _short_info["对应簧片"] != "")
                {
                    _str = _short_info["对应簧片"].ToString();
                    strName = _get_dwgterminalcode("端子", _str);
                    if (strName != "")
                    {
                        strName = "端子：" + strName;
                    }
                    _draw_infor(strName, "up");
                }
                //绘制辅助、绝缘长度
                string str = "";
                Point3d _strpos, _drpos;
                // _strpos is the node point. _drpos starts there and moves 3.5 down when _str is
                // non-empty, so the 绝缘长度 box stacks directly under the 辅助 box: with node Y 50, the
                // first box spans 45.5 to 42 and the second 42 to 38.5.
                _strpos = new Point3d(); _drpos = _coord;
                _strpos = _coord;
                if (_short_info.Keys.Contains("辅助") && _short_info["辅助"] != "")                
                {
                    _str = _short_info["辅助"].ToString();
                    _draw_dld_infor(_str, _strpos);
                }
                // _str keeps whatever was last assigned above, including terminal or seal text, so
                // the shift also happens when only those were set and no 辅助 box was drawn.
                if (_str != "")
                {
                    _drpos = _coord - new Vector3d(0, 3.5, 0);
                }
                if (_short_info.Keys.Contains("绝缘长度") && _short_info["绝缘长度"] != "")
                {
                    // Printed as "L=" followed by the value, for example "L=15".
                    str = "L=" + _short_info["绝缘长度"].ToString();
                    _draw_dld_infor(str, _drpos);
                }
            }
        }
    }
}
