/*
 * Builds the drawing of one wire end in a short-circuit layout. It looks up the wire row and
 * short-circuit row that describe this node, then draws the node, its label, the wire text and the
 * terminal, plug and auxiliary notes into AutoCAD. ExtractWireRow and ExtractShortRow each try a
 * cascade of key combinations built from _name and _parent, stop at the first query that returns
 * rows, and store what they gather in _wire_info and _short_info. Draw reads those two fields, so
 * the extraction methods must run before Draw for the wire text and notes to appear. _draw_name
 * rewrites _name during Draw, and both extraction methods key on _name, so calling them after Draw
 * searches with the rewritten label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class ShortNodeSolvitia: ShortNode
    {
        /// <summary>
        /// Row picked from the pseudo wire table for this node. It stays empty until ExtractWireRow
        /// finds a match, and Draw and _draw_line_text read it for the wire text, terminal and plug
        /// notes.
        /// </summary>
        private Fenbevia.StringPair _wire_info;
        /// <summary>
        /// Short-circuit details (对应簧片, 辅助, 绝缘长度) collected by ExtractShortRow; Draw draws the
        /// short-circuit terminal and auxiliary box only when this is non-empty.
        /// </summary>
        private Fenbevia.StringPair _short_info;
        public List<string> _all_posit;
        public Fenbevia.StringTable wireContent{set;get;}          //布线表
        /// <summary>
        /// When null, _draw_line_text prints the color exactly as the wire row gives it.
        /// </summary>
        public WireColor colorDict { set; get; }           //颜色字典
        /// <summary>
        /// "1" sends each color part through ecColorTrans2 and "2" through ecColorTrans; any other
        /// value, including the constructors' empty string, leaves the color untranslated.
        /// </summary>
        public string curys{ set; get; }                   //电路颜色方式标识 1 美标  2 欧标
        
        /// <summary>
        /// Sets the four geometry fields inherited from ShortNode to this node kind's sizes.
        /// </summary>
        public override void _init_geo()
        {
            _node_width = 20.0;
            _node_height = 7.0;
            _this_hor = 15.0;
            _slop_width = 6.0;
        }
        /// <summary>
        /// Both constructors start with empty info pairs, so the Count checks in Draw and
        /// _draw_line_text read "nothing found" rather than null when no extraction has run.
        /// </summary>
        public ShortNodeSolvitia():base()
        {
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
            wireContent = new Fenbevia.StringTable();
            curys = "";
        }
        /// <summary>
        /// Same setup as the parameterless constructor, after passing str to the base constructor.
        /// </summary>
        public ShortNodeSolvitia(string[] str):base(str)
        {
            _wire_info = new Fenbevia.StringPair();
            _short_info = new Fenbevia.StringPair();
            wireContent = new Fenbevia.StringTable();
            curys = "";
        }
        #region 信息提取，绘制相关功能子模块（包含标志信息：原线号，线种，线径，颜色，长度，端子，防水栓，辅助，绝缘长度）
        /// <summary>
        /// 从布线表中提取出与当前线对应的布线信息
        /// </summary>
        /// <param name="wireTable">
        ///"布线表求布线参数"为空是需要查布线表提取相应线的布线参数
        ///这里采用12种匹配方式找到对应的记录
        ///首选考虑线号相等，其次节点1的异体接头，以防节点1的异体接头可以找到布线表里面的记录
        ///最后是没有匹配的节点1录入的信息是没有异体接头的，这点需要注意是否因为有异体接头而导致匹配不到结果
        /// </param>
        /// <returns>布线参数：布线表中与当前线相匹配的参数集</returns>
        public void ExtractWireRow(Fenbevia.StringTable wireTable)
        {
            // This local shadows the field. Results gather here and reach the field only at the
            // end when something was found, so a failed lookup leaves an earlier result in place.
            Fenbevia.StringPair _wire_info = new Fenbevia.StringPair();
            // All twelve lookups below query spliter's pseudoWireContent and take the first row
            // returned.
            Fenbevia.StringTable pseudoWireContent = spliter.pseudoWireContent;
            // With no parent there is nothing to pair the name with, so the method returns and the
            // stored row is left as it was.
            if (_parent.Length == 0)
            {
                return;
            }
            string parent = "";
            string parentStr = "";
            string name = "";
            string nameStr = "";
            // Splits a "connector-pin" label at its dashes and keeps the first two parts: "X12-3"
            // gives parent "X12" and parentStr "3". Anything after a second dash is dropped, and
            // without a dash both stay empty.
            if (_parent.IndexOf('-') > -1)
            {
                parent = _parent.Split(new Char[] { '-' })[0];
                parentStr = _parent.Split(new Char[] { '-' })[1];
            }
            // Same split for the node name, feeding the later lookups that treat _name as a
            // connector and pin.
            if (_name.IndexOf('-') > -1)
            {
                name = _name.Split(new Char[] { '-' })[0];
                nameStr = _name.Split(new Char[] { '-' })[1];
            }
            #region 首选考虑线号相等

            // Each block runs only while nothing has been found, so the block order is the
            // priority order and the first query with rows wins. This first one matches the wire
            // number against _name, with _parent as end 1.
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "线号", "位置1" };
                string[] wireInfo = new string[] { _name, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);

                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    // Because this node's parent sits at end 1, the terminal and plug copied below
                    // come from end 2, the opposite end. Keys the row already has are kept.
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                    //如果有端子2但是却没有对应簧片，填补
                    if (_wire_info.Keys.Contains("端子2") && _wire_info["端子2"] != "")
                    {
                        if (!_wire_info.Keys.Contains("对应簧片"))
                        {
                            _wire_info.Add("对应簧片", _wire_info["端子2"]);
                        }
                    }
                    if (_wire_info.Keys.Contains("防水栓2") && _wire_info["防水栓2"] != "")
                    {
                        if (!_wire_info.Keys.Contains("防水栓"))
                        {
                            _wire_info.Add("防水栓", _wire_info["防水栓2"]);
                        }
                    }
                }
            }
            // Mirror of the previous lookup with _parent as end 2, so the terminal and plug are
            // copied from end 1.
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "线号", "位置2" };
                string[] wireInfo = new string[] { _name, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                    //如果有端子1但是却没有对应簧片，填补
                    if (_wire_info.Keys.Contains("端子1") && _wire_info["端子1"] != "")
                    {
                        if (!_wire_info.Keys.Contains("对应簧片"))
                        {
                            _wire_info.Add("对应簧片", _wire_info["端子1"]);
                        }
                    }
                    if (_wire_info.Keys.Contains("防水栓1") && _wire_info["防水栓1"] != "")
                    {
                        if (!_wire_info.Keys.Contains("防水栓"))
                        {
                            _wire_info.Add("防水栓", _wire_info["防水栓1"]);
                        }
                    }
                }
            }
            #endregion            
            #region 再考虑有异体接头的情况

            // Wire number plus the parent split into connector and pin, for rows that store
            // position and hole separately. For example, _parent "X12-3" matches 位置1 "X12" with
            // 孔位1 "3".
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "线号", "位置1", "孔位1" };
                string[] wireInfo = new string[] { _name, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                    //如果有端子2但是却没有对应簧片，填补
                    if (_wire_info.Keys.Contains("端子2") && _wire_info["端子2"] != "")
                    {
                        if (!_wire_info.Keys.Contains("对应簧片"))
                        {
                            _wire_info.Add("对应簧片", _wire_info["端子2"]);
                        }
                    }
                    if (_wire_info.Keys.Contains("防水栓2") && _wire_info["防水栓2"] != "")
                    {
                        if (!_wire_info.Keys.Contains("防水栓"))
                        {
                            _wire_info.Add("防水栓", _wire_info["防水栓2"]);
                        }
                    }
                }
            }
            // Same split match on end 2, which copies the end-1 terminal and plug.
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "线号", "位置2", "孔位2" };
                string[] wireInfo = new string[] { _name, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                    //如果有端子1但是却没有对应簧片，填补
                    if (_wire_info.Keys.Contains("端子1") && _wire_info["端子1"] != "")
                    {
                        if (!_wire_info.Keys.Contains("对应簧片"))
                        {
                            _wire_info.Add("对应簧片", _wire_info["端子1"]);
                        }
                    }
                    if (_wire_info.Keys.Contains("防水栓1") && _wire_info["防水栓1"] != "")
                    {
                        if (!_wire_info.Keys.Contains("防水栓"))
                        {
                            _wire_info.Add("防水栓", _wire_info["防水栓1"]);
                        }
                    }
                }
            }
            #endregion            
            #region 之后考虑包括线号与连接器PIN信息

            // From here the wire number is not used: _name and _parent are treated as the two
            // endpoint positions and tried in both orientations. These matches copy no terminal or
            // plug, so Draw shows those notes only if the row already holds 对应簧片 or 防水栓.
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置1", "位置2" };
                string[] wireInfo = new string[] { _name, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置2", "位置1" };
                string[] wireInfo = new string[] { _name, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            // _parent is split into connector and pin for the far end, while _name stays whole for
            // the near end; the next block swaps the ends.
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置1", "位置2", "孔位2" };
                string[] wireInfo = new string[] { _name, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置2", "位置1", "孔位1" };
                string[] wireInfo = new string[] { _name, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            // Here _name is the split label: "J5-2" matches 位置1 "J5" and 孔位1 "2", with 位置2 equal
            // to _parent.
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置1", "孔位1", "位置2" };
                string[] wireInfo = new string[] { name, nameStr, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置2", "孔位2", "位置1" };
                string[] wireInfo = new string[] { name, nameStr, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            // Last resort, with both labels split so four fields must match. If this also fails,
            // the stored row stays unchanged.
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置1", "孔位1", "位置2", "孔位2" };
                string[] wireInfo = new string[] { name, nameStr, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            if (_wire_info.Count == 0)//虚拟布线表
            {
                string[] wireType = new string[] { "位置2", "孔位2", "位置1", "孔位1" };
                string[] wireInfo = new string[] { name, nameStr, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                if ((pseudoWireContent ^ wireTemp).Count >= 1)
                {
                    _wire_info = (pseudoWireContent ^ wireTemp)[0];
                }
            }
            // Only a non-empty result replaces the field, so a node whose row was already found
            // keeps it when a later call finds nothing.
            if (_wire_info.Count != 0)
            {
                this._wire_info = _wire_info;
            }
            #endregion       
        }
        /// <summary>
        /// 从短路说明表中提取出说明内容
        /// </summary>
        /// <param name="wireTable">
        ///短路说明表为getNeedtable方法获取的某些特定接头的布线表记录，通常包含"短路说明"、"短路绝缘"和起始记录"E1-1"以及"位置1"、"位置2"信息
        ///"短路说明"中记录的短路对另一端的账户信息，需要使用对侧是否带有该账户信息对当前线进行判断
        ///
        ///这里考虑到了每种可能的匹配情况
        ///这里的短路信息与布线表提取信息方式基本相同
        ///考虑4种匹配方式搜索短路说明表里面所有的记录
        /// </param>
        /// <returns></returns>
        public void ExtractShortRow(Fenbevia.StringTable wireTable)
        {
            // Local shadow of the field, copied back only when at least one key was collected.
            Fenbevia.StringPair _short_info = new Fenbevia.StringPair();
            string name = _name;
            List<string> splitInfo = new List<string>();
            if(name.IndexOf("-")!=-1)
            {
                // splitInfo is filled only when _name contains a dash. The pin-based lookups below
                // read its first two parts and are skipped otherwise.
                splitInfo = name.Split('-').ToList();
            }
            //4种匹配方式搜索短路说明表里面所有的记录
            Fenbevia.StringPair wiretable_info = new Fenbevia.StringPair();
            Fenbevia.StringTable shortinfo = new Fenbevia.StringTable();
            Fenbevia.StringTable all_short_info = new Fenbevia.StringTable();
            Fenbevia.StringPair _short_result = new Fenbevia.StringPair();
            // Source rows carrying a 短路线号 key are the short-circuit descriptions. AddRange appends
            // to allshortDescribs on every call, so the list grows with repeated calls; the E1
            // list built from it is only tested with Contains, so duplicates don't change the
            // outcome.
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(new Predicate<Fenbevia.StringPair>(p => p.Keys.Contains("短路线号"))));
            List<string> allShortNodes = new List<string>();
            if(allshortDescribs.Count()>0)
            {
                foreach(Fenbevia.StringPair shortinfo1 in allshortDescribs)
                {
                    if (shortinfo1.Keys.Contains("E1") && shortinfo1["E1"] != "")
                    {
                        allShortNodes.Add(shortinfo1["E1"]);
                    }
                }
            }
            if (allShortNodes.Count() > 0)
            {
                allShortNodes.Distinct();
            }
            // The whole-name lookups run only when _name appears as the E1 value of some
            // short-circuit description; otherwise only the split lookups below can match.
            if (_short_info.Count() == 0 && allShortNodes.Contains(_name))
            {
                string[] wireType = new string[] { "位置1" };
                string[] wireInfo = new string[] { _name };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                // Unlike ExtractWireRow, these take the terminal and auxiliary from the end that
                // matched, so a 位置1 match copies 端子1 and 辅助1. The key only has to exist, so an
                // empty value is copied too; Draw later skips empty values.
                shortinfo = wireTable ^ wireTemp;
                if (shortinfo.Count() > 0)
                {
                    wiretable_info = shortinfo[0];
                    if (wiretable_info.Keys.Contains("端子1"))
                    {
                        if (!_short_info.Keys.Contains("对应簧片"))
                        {
                            _short_info.Add("对应簧片", wiretable_info["端子1"]);
                        }
                    }
                    if (wiretable_info.Keys.Contains("辅助1"))
                    {
                        if (!_short_info.Keys.Contains("辅助"))
                        {
                            _short_info.Add("辅助", wiretable_info["辅助1"]);
                        }
                    }
                }
            }
            // Same lookup against end 2, copying 端子2 and 辅助2.
            if (_short_info.Count() == 0 && allShortNodes.Contains(_name))
            {
                string[] wireType = new string[] { "位置2" };
                string[] wireInfo = new string[] { _name };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                shortinfo = wireTable ^ wireTemp;
                if (shortinfo.Count() > 0)
                {
                    wiretable_info = shortinfo[0];
                    if (wiretable_info.Keys.Contains("端子2"))
                    {
                        if (!_short_info.Keys.Contains("对应簧片"))
                        {
                            _short_info.Add("对应簧片", wiretable_info["端子2"]);
                        }
                    }
                    if (wiretable_info.Keys.Contains("辅助2"))
                    {
                        if (!_short_info.Keys.Contains("辅助"))
                        {
                            _short_info.Add("辅助", wiretable_info["辅助2"]);
                        }
                    }
                }
            }
            // Fallback on the split name, which runs whether or not _name is a known E1 value. For
            // example, "J5-2" queries 位置1 "J5" with 孔位1 "2".
            if (_short_info.Count() == 0)
            {
                if (splitInfo.Count() != 0)
                {
                    string[] wireType = new string[] { "位置1", "孔位1" };
                    string[] wireInfo = new string[] { splitInfo[0], splitInfo[1] };
                    Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                    shortinfo = wireTable ^ wireTemp;
                    if (shortinfo.Count() > 0)
                    {
                        wiretable_info = shortinfo[0];
                        if (wiretable_info.Keys.Contains("端子1"))
                        {
                            if (!_short_info.Keys.Contains("对应簧片"))
                            {
                                _short_info.Add("对应簧片", wiretable_info["端子1"]);
                            }
                        }
                        if (wiretable_info.Keys.Contains("辅助1"))
                        {
                            if (!_short_info.Keys.Contains("辅助"))
                            {
                                _short_info.Add("辅助", wiretable_info["辅助1"]);
                            }
                        }
                    }
                }
            }
            // End-2 version of the split lookup.
            if (_short_info.Count() == 0)
            {
                if (splitInfo.Count() != 0)
                {
                    string[] wireType = new string[] { "位置2", "孔位2" };
                    string[] wireInfo = new string[] { splitInfo[0], splitInfo[1] };
                    Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                    shortinfo = wireTable ^ wireTemp;
                    if (shortinfo.Count() > 0)
                    {
                        wiretable_info = shortinfo[0];
                        if (wiretable_info.Keys.Contains("端子2"))
                        {
                            if (!_short_info.Keys.Contains("对应簧片"))
                            {
                                _short_info.Add("对应簧片", wiretable_info["端子2"]);
                            }
                        }
                        if (wiretable_info.Keys.Contains("辅助2"))
                        {
                            if (!_short_info.Keys.Contains("辅助"))
                            {
                                _short_info.Add("辅助", wiretable_info["辅助2"]);
                            }
                        }
                    }
                }
            }
            //还有就是布线表没找到赢线，短路表里面能搜到的信息找线的情况
            if (_short_info.Count() > 0)
            {
                // The insulation length is looked up only after a terminal or auxiliary was found.
                // It comes from the first short-circuit description whose E1 equals _name. At this
                // point _short_info holds only 对应簧片 and 辅助, so the 绝缘长度 key is new.
                all_short_info.AddRange(spliter.sourceContent.FindAll(new Predicate<Fenbevia.StringPair>(p => p.Keys.Contains("短路线号"))));
                if (all_short_info.Count() > 0)
                {
                    //匹配正确的未知短路说明信息
                    string[] wireType = new string[] { "E1" };
                    string[] wireInfo = new string[] { _name };
                    Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                    Fenbevia.StringTable wireTable_resut = all_short_info ^ wireTemp;
                    if (wireTable_resut.Count() > 0)
                    {
                        _short_result = wireTable_resut[0];
                        if (_short_result.Keys.Contains("绝缘长度") && _short_result["绝缘长度"] != "")
                        {
                            _short_info.Add("绝缘长度", _short_result["绝缘长度"]);
                        }
                    }
                }
                // Stored only on a match, so a node with no short-circuit row keeps whatever it
                // held before.
                this._short_info = _short_info;
            }
        }

        #region 绘制相关

        /// <summary>
        /// 绘制节点名字
        /// </summary>
        public override void _draw_name()
        {
            // The label becomes the opposite end of the wire. The same four wire-number lookups as
            // ExtractWireRow run against pseudoWireContent, and the first that returns rows
            // replaces _name with that row's other position, plus "-" and its hole when the hole
            // is non-empty.
            string parent = "";
            string parentStr = "";
            Fenbevia.StringTable wireTable = new Fenbevia.StringTable();
            Fenbevia.StringPair info = new Fenbevia.StringPair();
            if (_parent.IndexOf('-') > -1)
            {
                parent = _parent.Split(new Char[] { '-' })[0];
                parentStr = _parent.Split(new Char[] { '-' })[1];
            }
            #region 布线参数搜索
            Fenbevia.StringTable pseudoWireContent = spliter.pseudoWireContent;
            // wireTable starts empty, so this first query always runs, and each later one runs
            // only if every earlier one returned no rows. A row that matches but has no usable
            // opposite position still stops the cascade and leaves _name unchanged.
            if (wireTable.Count() == 0)
            {
                string[] wireType = new string[] { "线号", "位置1" };
                string[] wireInfo = new string[] { _name, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                wireTable = pseudoWireContent ^ wireTemp;
                if (wireTable.Count() > 0)
                {
                    info = wireTable[0];
                    if (info.Keys.Contains("位置2") && info["位置2"] != "")
                    {
                        if (info.Keys.Contains("孔位2") && info["孔位2"] != "")
                        {
                            // For example, 位置2 "X3" with 孔位2 "7" gives the label "X3-7"; with an
                            // empty 孔位2 the label is just "X3".
                            _name = info["位置2"] + "-" + info["孔位2"];
                        }
                        else
                        {
                            _name = info["位置2"];
                        }
                    }
                }
            }
            // _name is rewritten only when a query returns rows, and that ends the cascade, so the
            // later queries still see the original _name.
            if (wireTable.Count() == 0)
            {
                string[] wireType = new string[] { "线号", "位置2" };
                string[] wireInfo = new string[] { _name, _parent };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                wireTable = pseudoWireContent ^ wireTemp;
                if (wireTable.Count() > 0)
                {
                    info = wireTable[0];
                    if (info.Keys.Contains("位置1") && info["位置1"] != "")
                    {
                        info = wireTable[0];
                        if (info.Keys.Contains("孔位1") && info["孔位1"] != "")
                        {
                            _name = info["位置1"] + "-" + info["孔位1"];
                        }
                        else
                        {
                            _name = info["位置1"];
                        }
                    }
                }
            }
            if (wireTable.Count() == 0)
            {
                string[] wireType = new string[] { "线号", "位置1", "孔位1" };
                string[] wireInfo = new string[] { _name, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                wireTable = pseudoWireContent ^ wireTemp;
                if (wireTable.Count > 0)
                {
                    info = wireTable[0];
                    if (info.Keys.Contains("位置2") && info["位置2"] != "")
                    {
                        if (info.Keys.Contains("孔位2") && info["孔位2"] != "")
                        {
                            _name = info["位置2"] + "-" + info["孔位2"];
                        }
                        else
                        {
                            _name = info["位置2"];
                        }
                    }
                }
            }
            if (wireTable.Count() == 0)
            {
                string[] wireType = new string[] { "线号", "位置2", "孔位2" };
                string[] wireInfo = new string[] { _name, parent, parentStr };
                Fenbevia.StringPair wireTemp = new Fenbevia.StringPair(wireType, wireInfo);
                wireTable = pseudoWireContent ^ wireTemp;
                if (wireTable.Count > 0)
                {
                    info = wireTable[0];
                    if (info.Keys.Contains("位置1") && info["位置1"] != "")
                    {
                        if (info.Keys.Contains("孔位1") && info["孔位1"] != "")
                        {
                            _name = info["位置1"] + "-" + info["孔位1"];
                        }
                        else
                        {
                            _name = info["位置1"];
                        }
                    }
                }
            }
            #endregion
            // The label anchor sits one unit below the node's coordinate.
            Autodesk.AutoCAD.Geometry.Point2d postion = new Autodesk.AutoCAD.Geometry.Point2d(this._coord.X, this._coord.Y - 1);
            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            char layer = 'C';
            // Commit runs on both branches, even when there is no text to add.
            if (!string.IsNullOrEmpty(this._name))
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId obj = cad.DrawText(_name, postion, postion, 3, 0.7, layer);
                cad.Commit();
                allEntity.Add(obj);
            }
            else
            {
                cad.Commit();
            }
        }
        /// <summary>
        /// 绘制中线上额度信息
        /// </summary>
        public void _draw_line_text()
        {
            // Entries 1 and 2 of the aligned coordinates are the two points the wire text sits
            // between. They are ordered by X so the midpoint formula works whichever way the wire
            // runs.
            List<Autodesk.AutoCAD.Geometry.Point2d> coordlist = this._get_align_coord();//获取位置列表
            Autodesk.AutoCAD.Geometry.Point2d coordLeft;
            Autodesk.AutoCAD.Geometry.Point2d coordRight;
            if (coordlist[1].X > coordlist[2].X)
            {
                coordLeft = coordlist[2];
                coordRight = coordlist[1];
            }
            else
            {
                coordLeft = coordlist[1];
                coordRight = coordlist[2];
            }
            List<string> lineInfo = new List<string>();
            if (_wire_info.Count > 0)
            {
                // Without a non-empty 线号 the list stays empty, lineStr becomes "" and nothing is
                // drawn.
                if (_wire_info.Keys.Contains("线号") && _wire_info["线号"] != "")
                {
                    if (_wire_info.Keys.Contains("原线号") && _wire_info["原线号"] != "")
                    {
                        // Values come back in the listed order, which fixes the indexes used
                        // below: 0 wire number (原线号 when present), 1 type, 2 gauge, 3 color, 4 cut
                        // length.
                        lineInfo = _wire_info ^ new List<string>() { "原线号", "线种", "线径", "颜色", "裁线长度" };
                    }
                    else
                    {
                        lineInfo = _wire_info ^ new List<string>() { "线号", "线种", "线径", "颜色", "裁线长度" };//按照既定顺序提取值
                    }
                }
               
                //添加颜色转换(欧美方式互换)
                if (colorDict != null && colorDict!=null && lineInfo.Count > 3 && lineInfo[3]!="")
                {
                    // Each part of a compound color is translated by the table that curys selects,
                    // and repeated translations are dropped.
                    List<string> colorList = WireColor.ColorSplit(lineInfo[3]);
                    List<string> LinecolorList = new List<string>();
                    if (colorList.Count() > 0)
                    {
                        foreach (string str in colorList)
                        {
                            string colort = "";
                            //美标位置转换为欧标
                            if(curys=="1")
                            {
                                colort = colorDict.ecColorTrans2(str);
                                if (!LinecolorList.Contains(colort))
                                {
                                    LinecolorList.Add(colort);
                                }
                            }
                            else if(curys=="2")
                            {
                                colort = colorDict.ecColorTrans(str);
                                if (!LinecolorList.Contains(colort))
                                {
                                    LinecolorList.Add(colort);
                                }
                            }
                        }
                    }
                    if (LinecolorList.Count() > 0)
                    {
                        // Two or more translated parts are written second first: parts translated
                        // to "A" and "B" give "B/A", and parts after the second are not shown. If
                        // curys is neither "1" nor "2", the list stays empty and the original
                        // color remains.
                        if (LinecolorList.Count() > 1)
                        {
                            lineInfo[3] = LinecolorList[1] + "/" + LinecolorList[0];
                        }
                        else
                        {
                            lineInfo[3] = LinecolorList[0];
                        }
                    }
                }
                //裁线分割符 2020-11-23修改
                //布线表中最先搜索裁线长度（最准确）
                //后结合裁线分割符将裁线位置信息作为裁线长度
                if (lineInfo.Count > 4 && this.spliceDescribe != null && this.spliceDescribe.Keys.Contains("裁线长度") && this.spliceDescribe["裁线长度"] != "")
                {
                    // A non-empty 裁线长度 from spliceDescribe replaces the cut length from the wire
                    // table.
                    lineInfo[4] = this.spliceDescribe["裁线长度"];
                }
                // Fields are joined with single spaces, for example "W1 T 0.5 R 300". An empty
                // field still takes its slot and leaves a double space.
                string lineStr = lineInfo.Count > 0 ? lineInfo.Aggregate((n, c) => n + " " + c) : "";
                //绘制相关
                Fenbevia.CadSimpleSkitch CadTool = new Fenbevia.CadSimpleSkitch();
                //在两个节点中间进行绘制 
                Autodesk.AutoCAD.Geometry.Point2d lineInfoPoint = new Autodesk.AutoCAD.Geometry.Point2d(coordLeft.X + (coordRight.X - coordLeft.X) / 2
                                                                                                          ,coordLeft.Y - (coordLeft.Y - coordRight.Y) / 2 + 1);
                char Layer = 'C';  //图层参数
                // The anchor computed above is the midpoint of the two points, raised by one unit:
                // left (0,10) and right (20,6) give (10, 9).
                if (!string.IsNullOrEmpty(lineStr))
                {
                    Autodesk.AutoCAD.DatabaseServices.ObjectId objId = CadTool.DrawText(lineStr, lineInfoPoint, lineInfoPoint, 3, 0.7, Layer);
                    CadTool.Commit();
                    this.allEntity.Add(objId);
                }
            }
        }

        /// <summary>
        /// 绘制端子引用信息/防水栓引用信息(根据情况绘制)
        /// </summary>
        /// <param name="infor"></param>
        /// <param name="Flag"></param>
        public void _draw_infor(string infor,string Flag)
        {
            Autodesk.AutoCAD.Geometry.Point2d postion = new Autodesk.AutoCAD.Geometry.Point2d();
            // "up" places the text 4.5 above the node and any other flag places it 6.5 below. Draw
            // uses "up" for terminals and "down" for plugs.
            if(Flag=="up")
            {
                postion = new Autodesk.AutoCAD.Geometry.Point2d(this._coord.X, this._coord.Y + 4.5);
            }
            else
            {
                postion = new Autodesk.AutoCAD.Geometry.Point2d(this._coord.X, this._coord.Y - 6.5);
            }
            char layer = 'C';
            // An empty text draws nothing and skips the commit.
            if (!string.IsNullOrEmpty(infor))
            {
                Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
                Autodesk.AutoCAD.DatabaseServices.ObjectId obj = cad.DrawText(infor, postion, postion, 3, 0.7, layer);
                cad.Commit();
                allEntity.Add(obj);
            }
        }
        /// <summary>
        /// 绘制短路辅助电路说明的文字
        /// </summary>
        /// <param name="infor"></param>
        /// <param name="_dldcoord"></param>
        public void _draw_dld_infor(string infor,Autodesk.AutoCAD.Geometry.Point3d _dldcoord)
        {
            // The four corners form a box 20 wide and 3.5 tall, centred on the point's X and
            // running from 4.5 to 8 units below it. For example, a point at (100, 50) gives
            // corners (90, 45.5), (110, 45.5), (90, 42) and (110, 42).
            Autodesk.AutoCAD.Geometry.Point3d minWidPoint = new Autodesk.AutoCAD.Geometry.Point3d(_dldcoord.X - 10, _dldcoord.Y - 9 + 4.5,0);
            Autodesk.AutoCAD.Geometry.Point3d maxWidPoint = new Autodesk.AutoCAD.Geometry.Point3d(minWidPoint.X + 20, _dldcoord.Y - 9 + 4.5, 0);
            Autodesk.AutoCAD.Geometry.Point3d maxWidMinPoint = new Autodesk.AutoCAD.Geometry.Point3d(minWidPoint.X, _dldcoord.Y - 9 + 4.5 - 3.5, 0);
            Autodesk.AutoCAD.Geometry.Point3d maxWidMaxPoint = new Autodesk.AutoCAD.Geometry.Point3d(maxWidPoint.X, _dldcoord.Y - 9 + 4.5 - 3.5, 0);
            // Each side goes through _draw_interline, so the box is four separate line entities,
            // each recorded in allEntity.
            _draw_interline(minWidPoint, maxWidPoint);
            _draw_interline(minWidPoint, maxWidMinPoint);
            _draw_interline(maxWidPoint, maxWidMaxPoint);
            _draw_interline(maxWidMinPoint, maxWidMaxPoint);
            // The text anchor sits 7.5 below the point, inside the box. The box itself is drawn
            // even when infor is empty.
            Autodesk.AutoCAD.Geometry.Point2d postion = new Autodesk.AutoCAD.Geometry.Point2d(_dldcoord.X, _dldcoord.Y - 7.5);
            char layer = 'C';
            if (!string.IsNullOrEmpty(infor))
            {
                Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
                Autodesk.AutoCAD.DatabaseServices.ObjectId obj = cad.DrawText(infor, postion, postion, 3, 0.7, layer);
                cad.Commit();
                allEntity.Add(obj);
            }
        }
        /// <summary>
        /// 短路辅助块指向节点的连线
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        protected void _draw_interline(Autodesk.AutoCAD.Geometry.Point3d start, Autodesk.AutoCAD.Geometry.Point3d end)
        {
            // Each call opens its own sketch and commits it at once, so every line is written as
            // soon as it is drawn.
            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            Autodesk.AutoCAD.DatabaseServices.ObjectId obj = cad.DrawLine(start, end);
            cad.Commit();
            allEntity.Add(obj);
        }
        /// <summary>
        /// 重载画图函数
        /// </summary>
        public override void Draw()
        {
            // _split_back runs before any drawing, and only when a splitter is attached.
            if (this.spliter != null)
            {
                this._split_back();
            }
            #region 绘制节点连接线额度
            //1.绘制节点
            _draw_node();
            //2.绘制节点名字
            _draw_name();
            //3.绘制连接线
            if (!string.IsNullOrEmpty(_parent))//与左右相连的线
            {
                // Only a node with a parent gets a connecting line; the wire text below is
                // attempted either way.
                _draw_line();
            }
            //4.连接线上的布线信息
            _draw_line_text();
            #endregion
            #region 绘制线关说明
            string infor = "";
            // These notes come from the row stored by ExtractWireRow. If that method was never
            // called or found nothing, this section and the wire text draw nothing.
            if (_wire_info.Count != 0)
            {
                //端子绘制绘制
                if (_wire_info.Keys.Contains("对应簧片") && _wire_info["对应簧片"] != "")//根据信息绘制防水栓和簧片
                {
                    // When the row was found by wire number, 对应簧片 holds the opposite end's
                    // terminal that ExtractWireRow filled in.
                    infor = _wire_info["对应簧片"].ToString();
                    if (infor != "")
                    {
                        infor = "端子：" + infor;
                    }
                    _draw_infor(infor, "up");
                }
                //防水栓绘制
                if (_wire_info.Keys.Contains("防水栓") && _wire_info["防水栓"] != "")//根据信息绘制防水栓和簧片
                {
                    infor = _wire_info["防水栓"].ToString();
                    if (infor != "")
                    {
                        infor = "防水栓：" + infor;
                    }
                    _draw_infor(infor, "down");
                }
            }
            #endregion
            #region 短路辅助块说明绘制
            // These notes come from ExtractShortRow. Its terminal uses the same "up" offset as the
            // wire-table terminal above, so a node with both draws two texts at the same place.
            if (_short_info.Count != 0)
            {
                if (_short_info.Keys.Contains("对应簧片") && _short_info["对应簧片"] != "")//绘制簧片信息（这里由于对应簧片信息的时候需出现的一般是端子但是
                                                                                     //需要加上簧片这里常用到的是相对端子既对应簧片
                                                                                     //)
                {
                    infor = _short_info["对应簧片"].ToString();
                    if (infor != "")
                    {
                        infor = "端子：" + infor;
                    }
                    _draw_infor(infor, "up");
                }
                //辅助绘制绘制
                Autodesk.AutoCAD.Geometry.Point3d point0 = new Autodesk.AutoCAD.Geometry.Point3d();
                // The auxiliary box is placed relative to the node's own coordinate.
                point0 = this._coord;
                if (_short_info.Keys.Contains("辅助") && _short_info["辅助"] != "")
                {
                    infor = _short_info["辅助"].ToString();
                    _draw_dld_infor(infor, point0);
                }
            }
            #endregion
        }
        #endregion
        #endregion
    }
}
