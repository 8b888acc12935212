/*
 * Represents one node of a short group and finds the table rows that describe it. ExtractWireRow
 * searches the spliter's pseudoWireContent through a fixed series of key patterns for the wire
 * joining this node to its parent. ExtractShortRow searches the given wire table for terminal and
 * auxiliary values, and each keeps its result only when something was found. Both need spliter set
 * and must run before Draw for their results to show. Draw then renders the node, its title, the
 * line to its parent, the wire text and the terminal, plug and auxiliary labels. Names and parents
 * are read as a position, optionally followed by '-' and a hole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Aspose.Cells;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;


namespace Wire
{
    public class ShortNodeSeldanor : ShortNode
    {

        /// <summary>
        /// Row chosen by ExtractWireRow; it stays an empty pair when no pattern matched, which Draw
        /// and _draw_line_text read as nothing to label.
        /// </summary>
        StringPair _wire_info;
        /// <summary>
        /// Built by ExtractShortRow under the keys "对应簧片" and "辅助"; it is empty when nothing was
        /// found.
        /// </summary>
        StringPair _short_info;
        public StringTable wireContent {get;set;}

        public List<string> _all_posit;

        private static Predicate<StringPair> hasShortWireKey =  new Predicate<StringPair>(p => p.Keys.Contains("短路线号"));

        //用空格连接两个字符串
        private static Func<string, string, string> joinWithSpace = new Func<string, string, string>((n, c) => n + " " + c);
        

        /// <summary>
        /// Optional; when set, _draw_line_text passes the wire colour through ecColorTrans before
        /// drawing it.
        /// </summary>
        public WireColor colorDict {get;set;}

        
        /// <summary>
        /// Starts with empty info pairs so the Count checks in Draw work even if no extraction has
        /// run.
        /// </summary>
        public ShortNodeSeldanor()
        {
            _wire_info = new StringPair();
            _short_info = new StringPair();
            wireContent = new StringTable();
        }


        /// <summary>
        /// Same empty setup as the default constructor, after the base constructor has taken str.
        /// </summary>
        public ShortNodeSeldanor(string[] str)
            : base(str)
        {
            _wire_info = new StringPair();
            _short_info = new StringPair();
            wireContent = new StringTable();
        }


        
      
        //获取某中线源信息的方法
        public void ExtractWireRow( StringTable wireTable)
        {
            // Tries twelve patterns in order and stops at the first that returns rows, taking the
            // first row of that result. Only the first four patterns also copy terminal and plug
            // values under shared keys.
            var ans = new StringPair();

            // spliter将整理后的表格传入中继类
            var content = spliter.pseudoWireContent;

            // A node without a parent has no wire to look up, so _wire_info keeps whatever it
            // held.
            if (_parent.Length == 0)
            {
                return;
            }


            string _coor_tp1 = "";
            string _coor_hole1 = "";

            string _coor_tp2 = "";
            string _coor_hole2 = "";

            // Splits the parent id into position and hole, so "P-3" gives "P" and "3"; ids without
            // '-' leave both parts empty, and pieces after a second '-' are ignored.
            if (_parent.IndexOf('-') > -1)
            {
                _coor_tp1 = _parent.Split('-')[0];
                _coor_hole1 = _parent.Split('-')[1];
            }

            // Same split for this node's own name, kept apart from the parent's parts for the
            // later patterns.
            if (_name.IndexOf('-') > -1)
            {
                _coor_tp2 = _name.Split('-')[0];
                _coor_hole2 = _name.Split('-')[1];
            }


            // 纯线号筛选项：[线号      位置1     ](注释位置)
            if (ans.Count == 0)
            {
                // The whole parent id is matched as position 1, so the row's end-2 terminal and
                // plug are copied to "对应簧片" and "防水栓".
                var judge1 = new StringPair(new string[] { "线号", "位置1" },

                                         new string[] {this._name, this._parent});

                if (content.findByStringPair(judge1).Count >= 1)
                {

                    ans = content.findByStringPair(judge1)[0];

                    // Copies only non-empty values and never overwrites a "对应簧片" the row already
                    // holds; the plug copy below follows the same rule.
                    if (ans.Keys.Contains("端子2") && ans["端子2"] != "" &&!ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", ans["端子2"]);
                    }

                    if (ans.Keys.Contains("防水栓2") && ans["防水栓2"] != "" && !ans.Keys.Contains("防水栓"))

                    {
                        ans.Add("防水栓", ans["防水栓2"]);
                    }

                }


            }


            if (ans.Count == 0)
            {
                // Mirror of the first pattern with the parent as position 2, so the end-1 terminal
                // and plug are copied instead.
                var judge1 = new StringPair(new string[] { "线号", "位置2" },

                                         new string[] { this._name, this._parent });

                if (content.findByStringPair(judge1).Count >= 1)
                {

                    ans = content.findByStringPair(judge1)[0];


                    if (ans.Keys.Contains("端子1") && ans["端子1"] != "" && !ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", ans["端子1"]);
                    }

                    if (ans.Keys.Contains("防水栓1") && ans["防水栓1"] != "" && !ans.Keys.Contains("防水栓"))

                    {
                        ans.Add("防水栓", ans["防水栓1"]);
                    }

                }


            }

            // 第一个位置带孔： [线号     位置1     孔位1  ])
            if (ans.Count == 0)
            {
                // The parent is given as separate position and hole, so parent "P-3" matches 位置1
                // "P" and 孔位1 "3".
                var judge1 = new StringPair(new string[] { "线号", "位置1", "孔位1" },

                                   new string[] { this._name, _coor_tp1, _coor_hole1});

                if (content.findByStringPair(judge1).Count >= 1)
                {

                    ans = content.findByStringPair(judge1)[0];

                    if (ans.Keys.Contains("端子2") && ans["端子2"] != "" && !ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", ans["端子2"]);
                    }

                    if (ans.Keys.Contains("防水栓2") && ans["防水栓2"] != "" && !ans.Keys.Contains("防水栓"))

                    {
                        ans.Add("防水栓", ans["防水栓2"]);
                    }

                }

            }



            if (ans.Count == 0)
            {
                // Searches the end-2 columns with the parent's position and hole, copying the
                // end-1 terminal and plug.
                var judge1 = new StringPair(new string[] { "线号", "位置2", "孔位2" },

                                   new string[] { this._name, _coor_tp1, _coor_hole1 });

                if (content.findByStringPair(judge1).Count >= 1)
                {

                    ans = content.findByStringPair(judge1)[0];

                    if (ans.Keys.Contains("端子1") && ans["端子1"] != "" && !ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", ans["端子1"]);
                    }

                    if (ans.Keys.Contains("防水栓1") && ans["防水栓1"] != "" && !ans.Keys.Contains("防水栓"))

                    {
                        ans.Add("防水栓", ans["防水栓1"]);
                    }

                }


            }

            // 没有线号，但是位置对应

            if (ans.Count == 0)
            {

                // From here on the patterns carry no wire number and copy no terminal or plug
                // keys. This pattern and the next pair the node name and the parent id as the two
                // positions, in either order.
                var judge2 = new StringPair(new string[] { "位置1", "位置2" },

                                         new string[] { _name, _parent });

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];

                }


            }


            if (ans.Count == 0)
            {

                var judge2 = new StringPair(new string[] { "位置2", "位置1" },

                                         new string[] { _name, _parent });

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];
                }


            }

            // 没有线号，有孔位2：[位置1    位置2   孔位2]

            if (ans.Count == 0)
            {

                // The node name is one position, and the parent is split into position and hole.
                var judge2 = new StringPair(new string[] { "位置1", "位置2", "孔位2" },

                                         new string[] { _name, _coor_tp1, _coor_hole1 });

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];
                }


            }

            // 没有线号，有孔位1：[位置2    位置1  孔位1]
             
            if (ans.Count == 0)
            {

                var judge2 = new StringPair(new string[] { "位置2", "位置1", "孔位1" },

                                          new string[] { _name, _coor_tp1, _coor_hole1 });

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];
                }


            }



            // 没有线号，有孔位1：[位置1    孔位1   位置2]

            if (ans.Count == 0)
            {

                // Here the node's own name is split into position and hole, and the whole parent
                // id is the other position, in either orientation.
                var judge2 = new StringPair(new string[] { "位置1", "孔位1", "位置2"},

                                         new string[] { _coor_tp2, _coor_hole2, _parent});

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];
                }

            }

            // 有孔位2：[位置2    孔位2  位置1]

            if (ans.Count == 0)
            {

                var judge2 = new StringPair(new string[] { "位置2", "孔位2", "位置1" },

                                          new string[] { _coor_tp2, _coor_hole2, _parent });

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];
                }

            }


            // 没有线号，两端都有孔位：[位置1    孔位1   位置2   孔位2]

            if (ans.Count == 0)
            {

                // The last two patterns use both split ids, so they have full values only when
                // name and parent both contain '-'.
                var judge2 = new StringPair(new string[] { "位置1", "孔位1", "位置2", "孔位2" },

                                         new string[] { _coor_tp2, _coor_hole2, _coor_tp1, _coor_hole1});

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];
                }

            }

            // 两端都有孔位：[位置2    孔位2   位置1   孔位1]

            if (ans.Count == 0)
            {

                var judge2 = new StringPair(new string[] { "位置2", "孔位2", "位置1", "孔位1" },

                                          new string[] { _coor_tp2, _coor_hole2, _coor_tp1, _coor_hole1 });

                if (content.findByStringPair(judge2).Count >= 1)
                {

                    ans = content.findByStringPair(judge2)[0];
                }

            }


            // A failed search keeps the previous _wire_info instead of clearing it.
            if (ans.Count != 0)
            
            
            {
                _wire_info = ans;
                
            }
                
   
        }

        // 获取短路的某个标注
        public void ExtractShortRow(StringTable wireTable)
        {

            // Searches wireTable itself, not the spliter's table. It tries the full name as
            // position 1 and then 2, but only when the name is listed as a short point, and then
            // the split position and hole as end 1 and then end 2. The first step that adds any
            // value ends the search.
            string posit = this._name;

            List<string> listId = new List<string>();


            // A name like "P-3" gives listId ["P", "3"]; without '-' listId stays empty and the
            // split steps are skipped.
            if (posit.IndexOf("-") != -1)
            {

                listId = posit.Split('-').ToList();
            }


            var ans = new StringPair();

            var judgeTable = new StringTable();

            var sourceRow = new StringPair();

            // Gathers every spliter.sourceContent row that has a "短路线号" key; the list is appended
            // to on each call and is not reset here.
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));


            // 当前短路标注的短路线号列表
            var posits = new List<string>();
        
            if (allshortDescribs.Count() > 0)
            {

                // Collects the non-empty "E1" values of those rows; only a node whose full name is
                // among them uses the name-only lookups below.
                foreach (var p in allshortDescribs)
                
                {
                    if (p.Keys.Contains("E1") && p["E1"] != "")
                    {
                        posits.Add(p["E1"]);
                    }
                    
                }
            }

            if (posits.Count() > 0)
            {
                posits.Distinct();
            }

            // 空标注

            if (ans.Count() == 0 && posits.Contains(_name))
            
            {
        
     
                // Takes the first wireTable row with this name as position 1 and copies its end-1
                // terminal and auxiliary values. Unlike ExtractWireRow, empty values are copied
                // too.
                var judge1 = new StringPair(new string[] { "位置1"},

                                         new string[] { _name});

                judgeTable = wireTable.findByStringPair(judge1);

                if (judgeTable.Count() > 0)

                {

                    sourceRow = judgeTable[0];

                    if (sourceRow.Keys.Contains("端子1") && !ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", sourceRow["端子1"]);
                    }

                    if (sourceRow.Keys.Contains("辅助1") && !ans.Keys.Contains("辅助"))

                    {
                        ans.Add("辅助", sourceRow["辅助1"]);
                    }

                    
                }

            }


            if (ans.Count() == 0 && posits.Contains(_name))
            {


                // Same lookup with the name as position 2, using the end-2 columns.
                var judge1 = new StringPair(new string[] { "位置2"},

                                         new string[] { _name});

                judgeTable = wireTable.findByStringPair(judge1);

                if (judgeTable.Count() > 0)

                {

                    sourceRow = judgeTable[0];

                    if (sourceRow.Keys.Contains("端子2") && !ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", sourceRow["端子2"]);
                    }

                    if (sourceRow.Keys.Contains("辅助2") && !ans.Keys.Contains("辅助"))

                    {
                        ans.Add("辅助", sourceRow["辅助2"]);
                    }


                }

            }


            if (ans.Count() == 0 && listId.Count() != 0)

            {


                // Split lookup: "P-3" matches 位置1 "P" and 孔位1 "3". The '-' check above ensures
                // listId has at least two parts.
                var judge1 = new StringPair(new string[] { "位置1", "孔位1" },

                                         new string[] { listId[0], listId[1]});

                judgeTable = wireTable.findByStringPair(judge1);

                if (judgeTable.Count() > 0)

                {

                    sourceRow = judgeTable[0];


                    if (sourceRow.Keys.Contains("端子1") &&  !ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", sourceRow["端子1"]);
                    }

                    if (sourceRow.Keys.Contains("辅助1") && !ans.Keys.Contains("辅助"))

                    {
                        ans.Add("辅助", sourceRow["辅助1"]);
                    }


                }

            }

            if (ans.Count() == 0 && listId.Count() != 0)

            {

                // End-2 version of the split lookup.
                var judge2 = new StringPair(new string[] { "位置2", "孔位2" },

                                           new string[] {  listId[0], listId[1] });

                judgeTable = wireTable.findByStringPair(judge2);

                if (judgeTable.Count() > 0)

                {

                    sourceRow = judgeTable[0];

                    if (sourceRow.Keys.Contains("端子2") && !ans.Keys.Contains("对应簧片"))

                    {
                        ans.Add("对应簧片", sourceRow["端子2"]);
                    }

                    if (sourceRow.Keys.Contains("辅助2") && !ans.Keys.Contains("辅助"))

                    {
                        ans.Add("辅助", sourceRow["辅助2"]);
                    }

                }

            }

            
            // As with the wire row, a miss leaves _short_info unchanged.
            if (ans.Count() != 0)
            
            {
                _short_info = ans;

            }
            
        }


        // 绘制标题
        public override void _draw_name()
        
        {
            // Before drawing the title, replaces _name with the id found in the opposite position
            // column of a matching pseudoWireContent row. The rename stays in _name, so a later
            // Draw searches with the new name.
            string _coor_tp1 = "";
            string _coor_hole1 = "";

            // content starts empty so the first pattern always runs; each later pattern runs only
            // while no rows have been found.
            var content = new StringTable();
            var source_info = new StringPair();
            //获得元件的位置编号的前两部分和后两部分

            
            if (_parent.IndexOf('-') > -1)
            {
                _coor_tp1 = _parent.Split('-')[0];
                _coor_hole1 = _parent.Split('-')[1];
            }


            var judge = new StringPair();
            // 纯线号筛选项：[线号      位置1     ](注释位置)
            if (content.Count == 0)
            {
                 judge = new StringPair(new string[] { "线号", "位置1" },

                                         new string[] { _name, _parent });

                // Requires spliter to be set.
                content = spliter.pseudoWireContent.findByStringPair(judge);

                if (content.Count > 0)
                {

                    source_info = content[0];

                    // A row with 位置2 "Q" and 孔位2 "5" renames the node to "Q-5", and an empty 孔位2
                    // gives "Q". An empty or missing 位置2 keeps the old name.
                    if (source_info.Keys.Contains("位置2") && source_info["位置2"] != "")

                    {
                        if (source_info.Keys.Contains("孔位2") && source_info["孔位2"] != "")
                        {
                            _name = source_info["位置2"] + '-' + source_info["孔位2"];
                        }
                        else
                        { 
                            _name = source_info["位置2"]; 
                        }
                    }

                }


            }




            // 纯线号筛选项：[线号      位置2     ](注释位置)
            if (content.Count == 0)
            {
                 // Reached only when the previous pattern found nothing, so _name is still the
                 // original here.
                 judge = new StringPair(new string[] { "线号", "位置2" },

                                         new string[] { _name, _parent });

                content = spliter.pseudoWireContent.findByStringPair(judge);

                if (content.Count > 0)
                {

                    source_info = content[0];

                    if (source_info.Keys.Contains("位置1") && source_info["位置1"] != "")

                    {
                        source_info = content[0];
                        if (source_info.Keys.Contains("孔位1") && source_info["孔位1"] != "")
                        {
                            _name = source_info["位置1"] + '-' + source_info["孔位1"];
                        }
                        else
                        {
                            _name = source_info["位置1"];
                        }
                    }

                }


            }

            // 第一个位置带孔： [线号     位置1     孔位1  ])
            if (content.Count == 0)
            {
                 judge = new StringPair(new string[] { "线号", "位置1", "孔位1" },

                                   new string[] { _name, _coor_tp1, _coor_hole1 });

                content = spliter.pseudoWireContent.findByStringPair(judge);

                if (content.Count > 0)
                {
                    source_info = content[0];

                   if (source_info.Keys.Contains("位置2") && source_info["位置2"] != "")

                    {
                        if (source_info.Keys.Contains("孔位2") && source_info["孔位2"] != "")
                        {
                            _name = source_info["位置2"] + '-' + source_info["孔位2"];
                        }
                        else
                        {
                            _name = source_info["位置2"];
                        }
                    }

                }

            }




            // 第二个位置带孔： [线号     位置2     孔位2  ])
            if (content.Count == 0)
            {
                judge = new StringPair(new string[] { "线号", "位置2", "孔位2" },

                                   new string[] { _name, _coor_tp1, _coor_hole1 });

                content = spliter.pseudoWireContent.findByStringPair(judge);

                if (content.Count > 0)
                {
                    source_info = content[0];

                    if (source_info.Keys.Contains("位置1") && source_info["位置1"] != "")

                    {
                        if (source_info.Keys.Contains("孔位1") && source_info["孔位1"] != "")
                        {
                            _name = source_info["位置1"] + '-' + source_info["孔位1"];
                        }
                        else
                        {
                            _name = source_info["位置1"];
                        }
                    }

                }

            }



            // The title is placed one drawing unit below the node's coordinate.
            Point2d n = new Point2d(this._coord.X, this._coord.Y - 1);

            var sk = new CadSimpleSkitch();

            char pos = 'C';

            // Commit runs on both branches, so the sketch is committed even when there is no name;
            // only a drawn text id is recorded in allEntity.
            ObjectId t;
            //# 仿照上面画出元件名字
            if (!System.String.IsNullOrEmpty(_name))
            {
                t = sk.DrawText(_name, n, n, 2.5, 0.8, pos);
                sk.Commit();

                allEntity.Add(t);
            }

            else
            {
                sk.Commit();

            }




        }



        // 线号名称区
        public void _draw_line_text()        
        {

            // Takes the second and third points from _get_align_coord as the wire's ends and
            // orders them so that _coor0 has the smaller X.
            var ans = _get_align_coord();
            var ansn = ans[1];
            Point2d _coor0;
            Point2d _coor;
            if (ansn.X > ans[2].X)
            {
                _coor0 = ans[2];
                _coor = ans[1];

            }
            else 
            {
                _coor0 = ans[1];
                _coor = ans[2];
                
            }


            var infor = new List<string> ();

            // Nothing is drawn unless _wire_info holds a non-empty "线号". A non-empty "原线号" then
            // takes its place as the label's first field.
            if (_wire_info.Count() > 0)
            
            {
                if (_wire_info.Keys.Contains("线号") && _wire_info["线号"] != "")
                {
                    if (_wire_info.Keys.Contains("原线号") && _wire_info["原线号"] != "")
                    {
                        // The ^ result is used in the order of this key list, with index 3 treated
                        // as the colour and index 4 as the cut length below. Those index writes
                        // need at least five items.
                        infor = _wire_info^(new string[]{"原线号", "线种", "线径", "颜色","裁线长度"}.ToList());
                    }
                    else
                    {
                        infor = _wire_info^(new string[]{"线号", "线种", "线径", "颜色","裁线长度"}.ToList());
                    }
                }

                // Stays empty when there is no wire number, which ends the method without drawing.
                if (infor.Count == 0)
                {
                    return;
                }

                    //# 替换线色
                    if (colorDict != null)
                    {
                        if (colorDict != null)
                        {
                            infor[3] = colorDict.ecColorTrans(infor[3]);
                        }
                    }


                    // A non-empty "裁线长度" in spliceDescribe replaces the wire row's cut length.
                    if (spliceDescribe != null)

                    {
                        if (spliceDescribe.Keys.Contains("裁线长度") && spliceDescribe["裁线长度"] != "")
                        {
                            infor[4] = spliceDescribe["裁线长度"];
                        }
                    }

                // Joins the fields with single spaces, so ["a", "b", "c"] gives "a b c".
                var info = infor.Aggregate(joinWithSpace);

            
                // The insert point set below is the midpoint of the two ends raised by 1, so ends
                // (0,0) and (10,4) give (5,3).
                var sk = new CadSimpleSkitch();

                // 将插入点设置在中点
                var u = new Point2d(_coor0.X + (_coor.X - _coor0.X) / 2, _coor0.Y - (_coor0.Y - _coor.Y) / 2+1);


                char pos = 'C';
                ObjectId t;
                //# 仿照上面画出名字
                if (!String.IsNullOrEmpty(info))
                {
                    // Commit and the id record happen only for non-empty text.
                    t = sk.DrawText(info, u, u, 2.5, 0.8, pos);
                    sk.Commit();
                    allEntity.Add(t);
                }

            }
        




        }



        // 绘制簧片信息
        public void _draw_infor(string infor, string Flag)
        {

             // Centres the label on the node's X, 4.5 above the node for "up" and 6.5 below for
             // any other Flag. A node at (100,50) gives (100,54.5) or (100,43.5), and empty text
             // draws nothing.
             Point2d n = new Point2d();
            if (Flag == "up")
            {
                n = new Point2d(this._coord.X, this._coord.Y + 4.5);
            }

            else 
            {
                 n = new Point2d(this._coord.X, this._coord.Y - 6.5);
            }

       
            char pos = 'C';

            if (!System.String.IsNullOrEmpty(infor))
            {
                var sk = new CadSimpleSkitch();

                ObjectId t = sk.DrawText(infor, n, n, 2.5, 0.8, pos);

                sk.Commit();
                allEntity.Add(t);
            }




        }


        public override void Draw()
        {

            // 将整理后的标注表格传入中继类的属性
            if (spliter != null)
            {
                _split_back();
            }


            _draw_node();



            // _draw_name may overwrite _name with the other end's id before the remaining steps
            // run.
            _draw_name();

            if (!String.IsNullOrEmpty(_parent))
            {

                // The connecting line is drawn only for nodes that have a parent.
                _draw_line();
            }

            _draw_line_text();

            var infor = "";

            var person = "";

            // The wire row's terminal goes above the node after conversion by _get_dwgterminalcode
            // with "端子", and its plug goes below after conversion with "防水栓".
            if (this._wire_info.Count != 0)
            {
                if (_wire_info.Keys.Contains("对应簧片") && _wire_info["对应簧片"] != "")
                {

                    infor = _wire_info["对应簧片"].ToString();

                    person = _get_dwgterminalcode("端子", infor);

                    _draw_infor(person, "up");
                }

                if (_wire_info.Keys.Contains("防水栓") && _wire_info["防水栓"] != "")
                {

                    infor = _wire_info["防水栓"].ToString();

                    person = _get_dwgterminalcode("防水栓", infor);

                    _draw_infor(person, "down");
                }
            }

            // Short-row labels use the same "up" and "down" offsets as the wire-row labels. The
            // auxiliary value is drawn as it is, without conversion.
            if (this._short_info.Count != 0)
            {
                if (_short_info.Keys.Contains("对应簧片") && _short_info["对应簧片"] != "")
                {

                    infor = _short_info["对应簧片"].ToString();

                    person = _get_dwgterminalcode("端子", infor);

                    _draw_infor(person, "up");
                }


                if (_short_info.Keys.Contains("辅助") && _short_info["辅助"] != "")
                {
                    infor = _short_info["辅助"].ToString();

                    _draw_infor(infor, "down");
                }
            }


            


        }


    }
}
