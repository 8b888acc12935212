/*
 * Lays out and draws, in the active AutoCAD drawing, one short point: a central square with its
 * wires fanned out to the left and right and labelled from wire-table fields. Draw fixes the
 * order. _left_right_wire splits the wires named in shortDescrib into _leftWire and _rightWire,
 * _by_pass_wire may cut one 搭接 wire into a left and a right row and set _byPassed, and then the
 * square, each wire's polyline and its labels are drawn. The point helpers recompute a wire's
 * three-point line from _center, the size fields, its side and its index. Every drawn entity's id
 * is appended to _short_ents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using Fenbevia;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    /// <summary>
    /// wireContent and shortDescrib must be filled before Draw. The side lists, nodes and bypass
    /// rows are state passed from Draw's first two steps to the drawing helpers, so those helpers
    /// fail if they are called first.
    /// </summary>
    public class ShortCutNew
    {
        /// <summary>
        /// Wire rows, matched by "线号" through the ^ filter, with only the first match used. Rows
        /// are read for "位置1"/"位置2" and "孔位1"/"孔位2", and in path mode for the "-"-separated "途径".
        /// </summary>
        public StringTable wireContent { get; set; }
        /// <summary>
        /// In this class it is only handed on to WirePath for the strip-distance lookup in
        /// _by_pass_wire.
        /// </summary>
        public StringTable sourceContent { get; set; }

        public StringTable wireEnds { get; set; }

        /// <summary>
        /// Describes the short point. "短路线号" lists its wires separated by "/", and "E1" names the
        /// location. The optional keys "孔位", "左端线号"/"右端线号" and "搭接" choose how _left_right_wire
        /// splits the wires.
        /// </summary>
        public StringPair shortDescrib { get; set; }

        public StringPair tilesContent { get; set; }

        /// <summary>
        /// Optional: when it is null, the "颜色" field is printed as stored.
        /// </summary>
        public WireColor colorDict { get; set; }

        /// <summary>
        /// Optional table keyed by "线号". When it has rows, a matching non-empty "构成号" is copied
        /// into the wire row as "单支线构成号" before the labels are built.
        /// </summary>
        public StringTable wireConstruct { get; set; }

        /// <summary>
        /// In path mode this is the neighbour of the short point that sorts first and is taken as
        /// the left side. _by_pass_wire uses it to orient the 搭接 wire.
        /// </summary>
        private string _leftNode;
        private string _rightNode;

        //记录起点接点电线和终点接点电线，是输入表的子集
        protected StringTable _leftWire;
        /// <summary>
        /// Both lists are filled anew by _left_right_wire and are null until then, so the counts
        /// read in Draw and the geometry helpers depend on that call having run.
        /// </summary>
        protected StringTable _rightWire;

        //记录搭接点的左右电线组成；
        public StringPair _leftByPass;
        /// <summary>
        /// Both rows are built from the 搭接 row's keys and values, each with its own "位置" and
        /// "裁线长度". They stay null when no 搭接 wire is resolved.
        /// </summary>
        public StringPair _rightByPass;

        //短路系统布线的图元集合
        protected Point2d _center;//编组的中心点
        /// <summary>
        /// Used as a half-extent: wire lines start at _center.X ∓ _recSize.X, and the texts above
        /// and below the square are offset by _recSize.Y.
        /// </summary>
        protected Point2d _recSize;//方块大小
        protected double _slopWide; //和中心方块的距离
        protected double _slopInter; //两根线之间的距离
        protected double _horExt; //水平延伸的长度

        public Point2d center
        {
            get { return _center; }
            set { _center = value; }
        }

        /// <summary>
        /// Holds the ids of every entity drawn, in drawing order; _draw_center_squre relies on this
        /// order to hide the last two entries it appended.
        /// </summary>
        protected List<ObjectId> _short_ents;

        public List<ObjectId> entitys
        {
            get { return _short_ents; }
            set { _short_ents = value; }
        }

        protected Editor ed;

        public int curshortnum = 0;
        public string curleibie = "";
        public List<string> WiresSign = new List<string>();

        public StringTable WiresFlag = new StringTable();


        //仿真线变量
        protected bool _byPassed;//记录是否进行了仿真线处理
        /// <summary>
        /// The square's left and right edges at centre height, set by _draw_center_squre and used
        /// by Draw for the line across the square when _byPassed.
        /// </summary>
        protected Point3d _recstartpoint;
        protected Point3d _recendpoint;

        /// <summary>
        /// Requires an active document, because the editor is taken from MdiActiveDocument here.
        /// _leftWire, _rightWire, wireConstruct and colorDict are left null.
        /// </summary>
        public ShortCutNew()
        {
            _center = new Point2d(0.0, 0.0);
            WiresSign = new List<string>();

            WiresFlag = new StringTable();

            // _prepare_geo_param is virtual, so a subclass override runs here, before the subclass
            // constructor body.
            _prepare_geo_param();
            wireContent = new StringTable();
            sourceContent = new StringTable();
            wireEnds = new StringTable();
            shortDescrib = new StringPair();

            _short_ents = new List<ObjectId>();

            curleibie = "";
            tilesContent = new StringPair();



            Document doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;


        }

        /// <summary>
        /// Splits "短路线号" on "/". Empty pieces from doubled or trailing slashes are kept (for
        /// example "A/B//C" gives A, B, "", C), and the callers drop them.
        /// </summary>
        private List<string> _short_get_wire(StringPair shortCut)
        {
            var oldListOfWire = Regex.Split(shortCut["短路线号"], "/").ToList();
            return oldListOfWire;
        }

        /// <summary>
        /// Three modes are tried in order. With a "孔位" key, every wire goes to _leftWire with its
        /// far end recorded. With a non-empty "左端线号" or "右端线号", the wires are split by those lists.
        /// Otherwise each wire's "途径" is walked from the short point, and wires are grouped by the
        /// next node along it.
        /// </summary>
        public void _left_right_wire()
        {
            _leftWire = new StringTable();
            _rightWire = new StringTable();

            #region 依照孔位来的情形
            // In this mode only _leftWire is filled, so the diagram shows a single side and
            // _rightWire stays empty.
            if (shortDescrib.Keys.Contains("孔位"))
            {
                var listOfWire = _short_get_wire(shortDescrib);
                var newListOfWire = new List<string>();
                foreach (var wireName in listOfWire)
                {
                    if (!String.IsNullOrEmpty(wireName))
                    {
                        newListOfWire.Add(wireName);
                    }

                }
                foreach (var wireName in newListOfWire)
                {
                    StringPair rowOfWire = new StringPair();
                    // The ^ with a "线号" pair filters wireContent; only the first matching row is
                    // taken, so later rows with the same wire number are ignored.
                    var rt = wireContent ^ new StringPair("线号".Split(), new string[] { wireName });
                    if (rt.Count() > 0)
                    {
                        rowOfWire = rt[0];
                    }

                    if (rowOfWire != null && rowOfWire.Keys.Count != 0)
                    {
                        //表中读取的位置与孔位数据存在无法判断的状态，导致只判断大项（判断前先把线信息提取出来）
                        if (rowOfWire.Keys.Contains("位置1") && rowOfWire.Keys.Contains("位置2") && rowOfWire.Keys.Contains("孔位1") && rowOfWire.Keys.Contains("孔位2") && (rowOfWire["位置1"] == rowOfWire["位置2"]) && (rowOfWire["孔位1"] == rowOfWire["孔位2"]))
                        {
                            // This is only a warning: the row is still processed and added to
                            // _leftWire.
                            Application.ShowAlertDialog("线号\"" + wireName + "\"两端的位置与孔位完全一致，请检查图纸!");
                        }
                        rowOfWire = new StringPair(rowOfWire.Keys, rowOfWire.Values);
                        // posOfLoc holds the short point's 位置 and 孔位, which are compared pairwise
                        // with the same pair taken from each end of the wire.
                        var posOfLoc = shortDescrib ^ new string[] { "位置", "孔位" };
                        var posOfWire = rowOfWire ^ new string[] { "位置1", "孔位1" };
                        // When end 1 sits at the short point, 位置/孔位 are replaced (remove, then
                        // add) by end 2's values, so the row describes the wire's far end. For
                        // example, a short at X/3 and a wire X/3 → Y/5 give 位置 Y and 孔位 5.
                        if ((posOfLoc[0] == posOfWire[0]) && (posOfLoc[1] == posOfWire[1]))
                        {
                            if (rowOfWire.Keys.Contains("位置2"))
                            {
                                rowOfWire.Remove("位置");
                                rowOfWire.Add("位置", rowOfWire["位置2"]);
                            }
                            if (rowOfWire.Keys.Contains("孔位2"))
                            {
                                rowOfWire.Remove("孔位");
                                rowOfWire.Add("孔位", rowOfWire["孔位2"]);
                            }
                        }
                        var posOfWire2 = rowOfWire ^ new string[] { "位置2", "孔位2" };
                        // This is the mirror case: end 2 at the short point gives end 1's values.
                        // A wire that matches neither end keeps whatever 位置/孔位 it already had.
                        if ((posOfLoc[0] == posOfWire2[0]) && (posOfLoc[1] == posOfWire2[1]))
                        {
                            if (rowOfWire.Keys.Contains("位置1"))
                            {
                                rowOfWire.Remove("位置");
                                rowOfWire.Add("位置", rowOfWire["位置1"]);
                            }
                            if (rowOfWire.Keys.Contains("孔位1"))
                            {
                                rowOfWire.Remove("孔位");
                                rowOfWire.Add("孔位", rowOfWire["孔位1"]);
                            }
                        }

                        // The row is added even when neither end matched the short point.
                        _leftWire.Add(rowOfWire);
                    }
                    else
                    {
                        // A missing wire is reported in a dialog and in the command line and then
                        // skipped; the other wires are still processed.
                        Application.ShowAlertDialog("没有在接线表中找到线号:\"" + wireName + "\",请检查接线表!");
                        ed.WriteMessage("没有在接线表中找到线号:\"" + wireName + "\",请检查接线表!");
                    }
                }
                return;
            }
            #endregion

            // From here on, the short point is identified only by "E1", without a 孔位.
            string shortLocation = shortDescrib["E1"];
            // A '-' is refused because "途径" is split on '-' below, so such a location could never
            // equal a single path node.
            if (shortLocation.IndexOf('-') > -1)
            {
                throw new System.SystemException("为了避免不必要的程序冲突，短路点\"" + shortLocation + "\"不要包含\"-\"字符，请检查！");
            }


            var list1 = _short_get_wire(shortDescrib);
            var list2 = new List<string>();

            #region 过滤掉短路线号中存在的空值电线；【当第一个电线存在空值时，与当前电线没有任何关系】
            foreach (var wire in list1)
            {
                if (!String.IsNullOrEmpty(wire))
                {
                    list2.Add(wire);
                }
            }
            var wires = list2;
            #endregion

            var path = new List<List<string>>();
            var wireTable = new StringTable();
            try
            {
                // Explicit mode: if either list is non-empty, it decides the sides without reading
                // any "途径".
                if ((shortDescrib.Keys.Contains("左端线号") && (shortDescrib["左端线号"] != ""))
                  || (shortDescrib.Keys.Contains("右端线号") && (shortDescrib["右端线号"] != "")))
                {
                    List<string> lWires = new List<string>();
                    List<string> rWires = new List<string>();
                    if (shortDescrib.Keys.Contains("左端线号") && (shortDescrib["左端线号"] != ""))
                    {
                        lWires = Regex.Split(shortDescrib["左端线号"], "/").ToList();
                    }
                    if (shortDescrib.Keys.Contains("右端线号") && (shortDescrib["右端线号"] != ""))
                    {
                        rWires = Regex.Split(shortDescrib["右端线号"], "/").ToList();
                    }

                    //去掉共有的左右线号
                    foreach (var lw in rWires)
                    {
                        // A wire listed on both sides is dropped from the left list, so it ends up
                        // on the right; List.Remove drops only the first copy.
                        if (lWires.Contains(lw))
                        {
                            lWires.Remove(lw);
                        }
                    }

                    foreach (var wirename in wires)
                    {
                        StringPair rowOfWire2 = new StringPair();
                        rowOfWire2.Add("线号", wirename);
                        var wireStringTable = wireContent ^ rowOfWire2;
                        if (wireStringTable == null || wireStringTable.Count == 0)
                        {
                            Application.ShowAlertDialog("没有在接线表中找到线号:\"" + wirename + "\",请检查接线表!");
                            ed.WriteMessage("没有在接线表中找到线号:\"" + wirename + "\",请检查接线表!");
                            continue;
                        }

                        // The far end becomes "位置": end 2 when end 1 is at E1, otherwise end 1,
                        // even when neither end is at E1.
                        var wireGo = new StringPair() + wireStringTable[0];
                        if (wireGo["位置1"] == shortDescrib["E1"])
                        {
                            wireGo.Add("位置", wireGo["位置2"]);
                        }
                        else
                        {
                            wireGo.Add("位置", wireGo["位置1"]);
                        }

                        // Only wires in the left list go left; every other wire that was found,
                        // including ones named in neither list, goes right.
                        if (lWires.Contains(wirename))
                        {
                            wireTable.Add(wireGo);
                            _leftWire.Add(wireGo);
                        }
                        else
                        {
                            wireTable.Add(wireGo);
                            _rightWire.Add(wireGo);   
                        }                        
                    }
                    return;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }


            try
            {
                // Path mode: path and wireTable receive one entry for each found wire, in the same
                // step, so path[i] and wireTable[i] describe the same wire. A missing wire adds to
                // neither.
                foreach (var wirename in wires)
                {
                    StringPair rowOfWire1 = new StringPair();
                    rowOfWire1.Add("线号", wirename);
                    StringTable wireStringTable = wireContent ^ rowOfWire1;

                    if (wireStringTable == null || wireStringTable.Count == 0)
                    {
                        Application.ShowAlertDialog("没有在接线表中找到线号:\"" + wirename + "\",请检查接线表!");
                        ed.WriteMessage("没有在接线表中找到线号:\"" + wirename + "\",请检查接线表!");
                    }
                    else
                    {
                        var row = new StringPair() + wireStringTable[0];
                        if (row.Keys.Contains("途径") && (row["途径"] != ""))
                        {
                            var result = Regex.Split(row["途径"], "-").ToList();
                            // A wire must start or end at the short point; a path that only passes
                            // through it in the middle is rejected.
                            if ((result[0] != shortLocation) && (result[result.Count - 1] != shortLocation))
                            {
                                throw new SystemException("\n电线" + row["线号"] + "没有到达短路点。");
                            }
                            // The path is reversed so that every path begins at the short point
                            // and path[i][1] is the next node. For example, "A-B-S" with short
                            // point S becomes S, B, A.
                            if (result[0] != shortLocation)
                            {
                                result.Reverse();
                            }
                            path.Add(result);

                        }
                        else
                        {
                            throw new SystemException("短路点\"" + shortLocation + "\"中的线号\"" + row["线号"] + "\"在接线表中途径为空，请检查！");
                        }

                        wireTable.Add(row);
                    }
                }

                //两端是端子的情形
                var nodes = new List<string>();
                // With a 搭接 wire, the two sides are the nodes on either side of the short point
                // along that wire's own path, not the short wires' neighbours.
                if (shortDescrib.Keys.Contains("搭接") && (shortDescrib["搭接"] != ""))
                {
                    var rowOfWire = new StringPair();
                    rowOfWire.Add("线号", shortDescrib["搭接"]);
                    var tableOfWire = wireContent ^ rowOfWire;
                    if (tableOfWire == null || tableOfWire.Count == 0)
                    {
                        Application.ShowAlertDialog("没有在接线表中找到线号:\"" + shortDescrib["搭接"] + "\",请检查接线表!");
                        ed.WriteMessage("没有在接线表中找到线号:\"" + shortDescrib["搭接"] + "\",请检查接线表!");
                    }
                    else
                    {
                        var wire = new StringPair() + tableOfWire[0];
                        var wirePath = Regex.Split(wire["途径"], "-").ToList();
                        if (wirePath.Find(p => p == (shortLocation)) == null)
                        {
                            throw new SystemException("\n电线" + wire["线号"] + "没有到达短路点。");
                        }
                        else
                        {
                            bool finded = false;
                            // FindAll with a latching flag keeps the first element equal to the
                            // short point and everything after it. Fewer than two elements means
                            // the short point is the path's last node.
                            var wirePath1 = wirePath.FindAll(p =>
                            {
                                if (p == shortLocation)
                                {
                                    finded = true;
                                }
                                return finded;
                            }).ToList();


                            if (wirePath1.Count < 2)
                            {
                                throw new SystemException("\n搭接点在电线" + wire["线号"] + "端点上了");
                            }

                            // Reversing and repeating gives the part before the short point. For
                            // "A-B-S-C-D", wirePath1 is S, C, D and wirePath2 is S, B, A, so the
                            // nodes become B and C.
                            wirePath.Reverse();
                            finded = false;
                            var wirePath2 = wirePath.FindAll(p =>
                            {
                                if (p == shortLocation)
                                {
                                    finded = true;
                                }
                                return finded;
                            }).ToList();


                            if (wirePath2.Count < 2)
                            {
                                throw new SystemException("\n搭接点在电线" + wire["线号"] + "端点上了");
                            }


                            var node1 = wirePath2[1];
                            var node2 = wirePath1[1];
                            nodes = new List<string> { node1, node2 };
                        }
                    }
                }
                else
                {
                    // Without 搭接, the candidate nodes are each path's second entry, with
                    // duplicates removed. More than two distinct neighbours means three branches
                    // meet at the short point.
                    foreach (var item in path)
                    {
                        nodes.Add(item[1]);
                    }
                    nodes = StringList.Uniq(nodes);
                    if (nodes.Count > 2)
                    {
                        throw new SystemException("\n到达短路点" + shortDescrib["E1"] + "有三个不同的分支。");
                    }
                }

                //把节点的信息排序，
                nodes.Sort();

                // Sorting fixes the side choice: the node that sorts first is left. For example,
                // neighbours C and B give B on the left and C on the right.
                if (nodes.Count >= 1)
                {
                    var node1 = nodes[0];
                    _leftNode = nodes[0];
                    for (int i = 0; i < path.Count; i++)
                    {
                        // Every wire whose path contains the node anywhere goes to this side, so
                        // one wire can land on both sides. A row without "位置" gets its path's last
                        // node, which is the end away from the short point.
                        if (path[i].Contains(node1))
                        {
                            var newRow = wireTable[i];
                            if (!newRow.Keys.Contains("位置"))
                            {
                                newRow.Add("位置", path[i].Last());
                            }
                            _leftWire.Add(wireTable[i]);
                        }
                    }
                }

                if (nodes.Count >= 2)
                {
                    var node2 = nodes[1];
                    _rightNode = nodes[1];
                    for (int i = 0; i < path.Count; i++)
                    {
                        if (path[i].Contains(node2))
                        {
                            var newRow = wireTable[i];
                            if (!newRow.Keys.Contains("位置"))
                            {
                                newRow.Add("位置", path[i].Last());
                            }
                            _rightWire.Add(wireTable[i]);
                        }
                    }
                }

                //不需要这个分支上的了；
                var not_need_wires = new StringTable();
                var not_need_wire = "";
                // Any wire that reached neither side is collected by 线号 into one alert. The alert
                // does not stop the drawing, and wires missing from wireContent are listed here
                // too.
                foreach (var wid in wires)
                {
                    not_need_wires = _leftWire ^ new StringPair("线号".Split(), new string[] { wid });
                    if (not_need_wires.Count() == 0)
                    {
                        not_need_wires = _rightWire ^ new StringPair("线号".Split(), new string[] { wid });
                        if (not_need_wires.Count() == 0)
                        {
                            not_need_wire += wid + " ";
                        }
                    }
                }
                if (not_need_wire != "")
                {
                    Application.ShowAlertDialog("短路点\"" + shortLocation + "\"中的线号\"" + not_need_wire +
                        "\"在第三分支上,短点位置不应该有三个分支,请检查图纸!");
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return;
        }

        /// <summary>
        /// Turns the 搭接 wire, which runs through the short point, into _leftByPass and
        /// _rightByPass. Each row points at the nearest strip position on its side and carries the
        /// cut length from the short point to that position. The method returns quietly when the
        /// wire or its "途径" is missing, or when neither neighbour matches _leftNode.
        /// </summary>
        public void _by_pass_wire()
        {
            if (shortDescrib.Keys.Contains("搭接") && (shortDescrib["搭接"] != ""))
            {
                var rowOfWire = new StringPair();
                rowOfWire.Add("线号", shortDescrib["搭接"]);
                var tableOfWire = wireContent ^ rowOfWire;
                var wire = new StringPair();
                if (tableOfWire.Count() != 0)
                {
                    wire = tableOfWire[0];
                }
                else
                {
                    return;
                }
                if (!wire.Keys.Contains("途径"))
                {
                    return;
                }
           
                
                var path = wire["途径"].Split('-').ToList();
                string thisPosition = shortDescrib["E1"];

                string findNode = "";

                // path1 runs from the first occurrence of E1 to the end of the path.
                var path1 = path.FindAll(p =>
                {
                    if (p == thisPosition)
                    {
                        findNode = thisPosition;
                    }
                    if (findNode != "")
                    {
                        return true;
                    }
                    return false;
                }).ToList();

                findNode = "";
                // path2 runs from the start up to and including E1, because r is read before the
                // flag is set; it is reversed below so it also begins at E1. "A-B-S-C-D" gives
                // path1 S, C, D and path2 S, B, A.
                var path2 = path.FindAll(p =>
                {
                    var r = (findNode == "");
                    if (p == thisPosition)
                    {
                        findNode = thisPosition;
                    }
                    return r;
                }).ToList();

                path2.Reverse();

                var node1 = "";
                var node2 = "";
                // node1 is the far end on the _leftNode side and node2 is the other far end. With
                // _leftNode B in that example, node1 is A and node2 is D.
                if (path1[1] == _leftNode)
                {
                    node1 = path1.Last();
                    node2 = path2.Last();
                }
                else if (path2[1] == _leftNode)
                {
                    node1 = path2.Last();
                    node2 = path1.Last();
                }
                // Neither neighbour of E1 equals _leftNode, or _leftNode was never set, so no
                // bypass rows are made.
                if ((node1.Length == 0) || (node2.Length == 0))
                {
                    return;
                }

                //26后增加的搭接距离
                var wirePath = new WirePath();
                wirePath.sourceContent = this.sourceContent;
                wirePath.wireContent = this.wireContent;
                var stripDist = wirePath.StripDist(wire["线号"], "scale");
                var stripDistList = stripDist.ToList();

                stripDistList.Sort(delegate(KeyValuePair<string, string> p, KeyValuePair<string, string> q)
                {
                    return double.Parse(p.Value).CompareTo(double.Parse(q.Value));
                });

                bool isFinded = false;
                // Keeps the keys from E1 onward in ascending distance; the keys before it become
                // "" and are removed next.
                var stripedPath = stripDistList.Select(p =>
                {
                    if (p.Key == thisPosition)
                    {
                        isFinded = true;
                    }

                    if (isFinded == true)
                    {
                        return p.Key;
                    }

                    return "";
                }).ToList();

                stripedPath.RemoveAll(p => p == "");
                // The end at which this direction finishes is replaced by the first position past
                // E1. With distances A 0, B 10, S 20, C 35 and D 50, this direction gives S, C, D;
                // D is node2, so node2 becomes C.
                if (stripedPath.Last() == node1)
                {
                    node1 = stripedPath[1];
                }
                else if (stripedPath.Last() == node2)
                {
                    node2 = stripedPath[1];
                }
                else
                {
                    throw new SystemException("搭接距离列表上没有找到电线的端头位置");
                }

                //反方向再查找另一端的位置
                stripDistList.Reverse();
                // In the example, descending from E1 gives S, B, A, so node1 changes from A to B.
                isFinded = false;
                stripedPath = stripDistList.Select(p =>
                {
                    if (p.Key == thisPosition)
                    {
                        isFinded = true;
                    }

                    if (isFinded == true)
                    {
                        return p.Key;
                    }

                    return "";
                }).ToList();

                stripedPath.RemoveAll(p => p == "");
                if (stripedPath.Last() == node1)
                {
                    node1 = stripedPath[1];
                }
                else if (stripedPath.Last() == node2)
                {
                    node2 = stripedPath[1];
                }
                else
                {
                    throw new SystemException("搭接距离列表上没有找到电线的端头位置");
                }

                if (node1 == node2)
                {
                    throw new SystemException("电线左端位置和右端位置在同一个位置了");
                }

                var newRow = new StringPair(wire.Keys, wire.Values);
                newRow.Add("位置", node1);
                var newRow2 = new StringPair(wire.Keys, wire.Values);
                newRow2.Add("位置", node2);
                _leftByPass = newRow;

                // Cut length is |distance(position) − distance(E1)|, formatted with one decimal.
                // In the example, left B gives |10 − 20| = "10.0" and right C gives |35 − 20| =
                // "15.0".
                var stripcurr = stripDist[thisPosition];
                double dstcurr = double.Parse(stripcurr);

                var stripdsti = stripDist[_leftByPass["位置"]]; 
                double dstdsti = double.Parse(stripdsti);

                double dist = Math.Abs(dstdsti - dstcurr);

                //remove-add以更新裁线长度，设置为选装
                if (_leftByPass.Keys.Contains("裁线长度"))
                {
                    _leftByPass.Remove("裁线长度");
                }
                _leftByPass.Add("裁线长度", dist.ToString("f1"));

                _rightByPass = newRow2;

                // The map is fetched again by the right row's 线号, which is the same wire number as
                // the left row's.
                stripDist = wirePath.StripDist(_rightByPass["线号"], "scale");
                stripcurr = stripDist[thisPosition];
                dstcurr = double.Parse(stripcurr);

                stripdsti = stripDist[_rightByPass["位置"]];
                dstdsti = double.Parse(stripdsti);

                dist = Math.Abs(dstdsti - dstcurr);

                //remove-add以更新裁线长度，设置为选装
                if (_rightByPass.Keys.Contains("裁线长度"))
                {
                    _rightByPass.Remove("裁线长度");
                }
                _rightByPass.Add("裁线长度", dist.ToString("f1"));
            }
            // Both rows must exist and be non-empty. This is the only place _byPassed becomes
            // true, and Draw and the geometry helpers switch their layout on it.
            if ((_leftByPass != null) && (_rightByPass != null) && (_leftByPass.Count > 0) && (_rightByPass.Count > 0))
            {
                _byPassed = true;
            }
        }

        /// <summary>
        /// With these values, a left wire line runs from x = −10 to −30 to −58 about the centre,
        /// and neighbouring lines are 15 apart vertically.
        /// </summary>
        protected virtual void _prepare_geo_param()
        {
            _center = new Point2d(0.0, 0.0);
            _recSize = new Point2d(10.0, 2.5);
            _slopWide = 20.0; //和中心方块的距离
            _slopInter = 15; //两根线之间的距离
            _horExt = 28; //水平延伸的长度
        }

        /// <summary>
        /// Index 0 is the bypass row when _byPassed, so real wires start at 1, which matches Draw's
        /// count + 1. The list is rebuilt on every call.
        /// </summary>
        protected StringPair _get_side_wire(string side, int num)
        {
            var wire = new StringTable();
            if (side == "left")
            {
                wire.AddRange(_leftWire);
                if (_byPassed)
                {
                    wire.Insert(0, _leftByPass);
                }
            }
            else
            {
                wire.AddRange(_rightWire);
                if (_byPassed)
                {
                    wire.Insert(0, _rightByPass);
                }

            }
            return wire[num];
        }


        //绘制两线中间的对称点
        public Point2d _mirror(Point2d point, Point2d center)
        {
            // Reflects x about center.X and keeps y: x = 2·cx − x, so −30 about 0 becomes 30.
            double x = point.X;
            double cx = center.X;
            x = 2 * cx - x;
            return new Point2d(x, point.Y);
        }

        //计算上面文字的插入点
        protected virtual Point2d _squre_above_point()
        {
            return _center + new Vector2d(0, _recSize.Y + 0.2);
        }
        //计算下面文字的插入点
        protected virtual Point2d _squre_blow_point()
        {
            // The point sits 3.2 below the _recSize.Y offset, which with the defaults is (0, −5.7)
            // from the centre.
            return _center - new Vector2d(0, _recSize.Y + 3.2);
        }

        protected virtual void _draw_center_squre()
        {
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            _short_ents.Add(skitch.DrawSqure(_center, _recSize));
            // Two 0.01-long lines are placed at opposite corners, 85 by 28 from the centre. They
            // are committed and then hidden, so they are recorded in _short_ents without showing.
            Point2d p1 = _center + new Vector2d(-85, -28);
            Point2d p2 = _center + new Vector2d(85, 28);
            Point2d p5 = _center + new Vector2d(-85.01, -28);
            Point2d p6 = _center + new Vector2d(85.01, 28);

            _short_ents.Add(skitch.DrawLine(new Point3d(p1.X, p1.Y, 0), new Point3d(p5.X, p5.Y, 0)));
            _short_ents.Add(skitch.DrawLine(new Point3d(p2.X, p2.Y, 0), new Point3d(p6.X, p6.Y, 0)));
            skitch.Commit();

            skitch = new CadSimpleSkitch();
            // A second sketch hides them by position in _short_ents, so they must be the last two
            // ids appended.
            skitch.Hide(_short_ents[_short_ents.Count - 1]);
            skitch.Hide(_short_ents[_short_ents.Count - 2]);
            skitch.Commit();

            // These are the square's edges at centre height, kept for the line across the square
            // that Draw adds when a bypass exists.
            _recstartpoint = new Point3d(_center.X - _recSize.X, center.Y, 0);
            _recendpoint = new Point3d(_center.X + _recSize.X, center.Y, 0);
        }


        protected virtual void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            // The text is "对应簧片*E1", placed 1 above the _recSize.Y offset (3.5 above the centre
            // with the defaults), whatever point is passed in.
            var oText = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"];
            var oInsert = _center + new Vector2d(0, _recSize.Y + 1);
            _short_ents.Add(skitch.DrawText(oText, oInsert, oInsert, 2.5, 0.8, 'c'));
            skitch.Commit();
        }

        protected virtual void _draw_text_below_squre(Point2d insert)
        {
            string oText = "";
            // Without "辅助", an empty text is still drawn and its id recorded.
            if (shortDescrib.Keys.Contains("辅助"))
            {
                oText = shortDescrib["辅助"];
            }
            char side = 'C';
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            _short_ents.Add(skitch.DrawText(oText, insert, insert, 2.5, 0.8, side));
            skitch.Commit();
        }


        /// <summary>
        /// Builds three points: the square's left edge at centre height; a sloped point _slopWide
        /// further out and num·_slopInter up; then a point _horExt further out at that height. The
        /// right side is mirrored. With the defaults and num 1 on the left, the points are (−10,
        /// 0), (−30, 15), (−58, 15).
        /// </summary>
        protected virtual List<Point2d> _by_pass_line_cacu(string side, int num)
        {
            //num 已经不是旁路的号了，直接从判断行数开始
            var pointGroup = new List<Point2d>();
            pointGroup.Add(new Point2d(_center.X - _recSize.X, _center.Y));
            pointGroup.Add(new Point2d(_center.X - _recSize.X - _slopWide, _center.Y + (num) * _slopInter));
            pointGroup.Add(new Point2d(_center.X - _recSize.X - _slopWide - _horExt, _center.Y + (num) * _slopInter));
            if (side == "right")
            {
                pointGroup = pointGroup.Select(p => _mirror(p, _center)).ToList();
            }

            return pointGroup;
        }

        /// <summary>
        /// Shifts the outer two points down by ⌊(count − 1)/2⌋·_slopInter so that the side's lines
        /// spread around the centre. Three wires give y −15, 0, 15, and four give −15, 0, 15, 30.
        /// </summary>
        protected virtual List<Point2d> _gene_line_cacu(string side, int num)
        {
            //生产的线排在旁路线的下面
            double posy = 0;

            if (side == "left")
            {
                int count = _leftWire.Count;

                posy = Math.Floor((count - 1) / 2.0) * _slopInter * -1.0;
            }
            else
            {
                int count = _rightWire.Count();

                posy = Math.Floor((count - 1) / 2.0) * _slopInter * -1.0;
            }
            var leftline = _by_pass_line_cacu(side, num);

            return new List<Point2d>() { 
                leftline[0],
                leftline[1] + new Vector2d(0,posy),
                leftline[2] + new Vector2d(0,posy)};
        }

        protected virtual void _draw_wire_line(string side, int num)
        {
            var pointGroup = new List<Point2d>();
            // With a bypass, the lines stack upward from the centre, with the bypass row at num 0
            // on the centre line; otherwise they are spread around it.
            if (_byPassed)
            {
                pointGroup = _by_pass_line_cacu(side, num);

            }
            else
            {
                pointGroup = _gene_line_cacu(side, num);
            }
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            _short_ents.Add(skitch.DrawPolyLine(pointGroup, false));
            skitch.Commit();
        }

        //给左右的电线计算插入点
        protected virtual Point2d _hori_above_point(string side, int num)
        {
            var pts = new List<Point2d>();

            if (_byPassed)
            {
                pts = _by_pass_line_cacu(side, num);
            }
            else
            {
                pts = _gene_line_cacu(side, num);
            }

            // Adding pts[1] and pts[2] and halving gives the midpoint of the horizontal segment,
            // which is lifted 0.7. (−30, 15) and (−58, 15) give (−44, 15.7).
            var tmp = pts[1] + pts[2].GetAsVector();
            tmp = new Point2d(tmp.X / 2, tmp.Y / 2);
            tmp = tmp + new Vector2d(0, 0.7);
            return tmp;
        }

        protected virtual Point2d _hori_below_point(string side, int num)
        {
            var pts = new List<Point2d>();

            if (_byPassed)
            {
                pts = _by_pass_line_cacu(side, num);
            }
            else
            {
                pts = _gene_line_cacu(side, num);
            }

            var tmp = pts[1] + pts[2].GetAsVector();
            tmp = new Point2d(tmp.X / 2, tmp.Y / 2);
            // This is the same midpoint, 3.2 lower: (−44, 11.8) in that example.
            tmp = tmp - new Vector2d(0, 3.2);
            return tmp;
        }

        /// <summary>
        /// The template read for infor is a comma-separated list of field names, and an empty
        /// template draws nothing. The fields are read from the side's row and joined into one
        /// centred text.
        /// </summary>
        protected virtual void _draw_text_hori(Point2d insert, string side, int num, string infor)
        {
            var tmp = Appconfig.readtemplate(infor);
            var thisList = new List<string>();
            if (tmp != "")
            {
                var wire = _get_side_wire(side, num);

                thisList = tmp.Split(',').ToList();

                //上述thisList是单簧片电线的通用描述；

                string shortlocation = "";

                //增加对两端端子的支持；
                if ((thisList.IndexOf("端子") != -1) || (thisList.IndexOf("防水栓") != -1) || (thisList.IndexOf("辅助") != -1))
                {
                    // For "端子", "防水栓" and "辅助", the field must name an end. shortlocation becomes
                    // "1" or "2" depending on which end the row's "位置" matches (together with "孔位"
                    // when present), and the field is renamed, for example "端子" to "端子2".
                    if (wire.Keys.Contains("孔位"))
                    {
                        if ((wire["位置"] == wire["位置1"]) && (wire["孔位"] == wire["孔位1"]))
                        {
                            shortlocation = "1";
                        }
                        else if ((wire["位置"] == wire["位置2"]) && (wire["孔位"] == wire["孔位2"]))
                        {
                            shortlocation = "2";
                        }
                        else
                        {
                            Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                        }

                    }
                    else if (wire["位置1"] == wire["位置2"])
                    {
                        // When both ends are at one position, the end is picked by 位置 together
                        // with the absence of that end's 孔位 key.
                        if (wire["位置"] == wire["位置1"] && !wire.Keys.Contains("孔位1"))
                        {
                            shortlocation = "1";
                        }
                        else if (wire["位置"] == wire["位置2"] && !wire.Keys.Contains("孔位2"))
                        {
                            shortlocation = "2";
                        }
                        else
                        {
                            Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                        }
                    }
                    else if (wire["位置"] == wire["位置1"])
                    {
                        shortlocation = "1";
                    }
                    else if (wire["位置"] == wire["位置2"])
                    {
                        shortlocation = "2";
                    }
                    else if ((_leftByPass != null) && (wire["线号"] != _leftByPass["线号"]))
                    {
                        // An unmatched row raises an alert only when a bypass row exists and this
                        // is not the bypass wire; bypass rows carry a strip position in "位置" that
                        // need not be either end.
                        Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }
                    else if ((_rightByPass != null) && (wire["线号"] != _rightByPass["线号"]))
                    {
                        Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }

                    // Remove then Add moves the renamed field to the end of the list, so it is
                    // printed last: "线号,端子,颜色" becomes 线号, 颜色, 端子1. When no end was found, the
                    // suffix is empty and only the order changes.
                    if (thisList.Contains("端子"))
                    {
                        thisList.Remove("端子");
                        thisList.Add("端子" + shortlocation);
                    }

                    if (thisList.Contains("防水栓"))
                    {
                        thisList.Remove("防水栓");
                        thisList.Add("防水栓" + shortlocation);
                    }

                    if (thisList.Contains("辅助"))
                    {
                        thisList.Remove("辅助");
                        thisList.Add("辅助" + shortlocation);
                    }
                }

                //增加对构成号的支持；
                if (wireConstruct != null && wireConstruct.Count() > 0)
                {
                    // The side lists hold the same row objects on every call, so the key check
                    // stops a second Add when Draw labels the same wire again.
                    var  lineNumber = wire["线号"];
                    var wireConstructRes = wireConstruct ^ new StringPair("线号".Split(), new string[]{lineNumber});
                    if (wireConstructRes.Count() > 0)
                    {
                        var wireItem = wireConstructRes[0];
                        if(!wire.Keys.Contains("单支线构成号") && wireItem.Keys.Contains("构成号") && wireItem["构成号"] != "")
                        {
                            wire.Add("单支线构成号",wireItem["构成号"]);
                        }
                    }
                }

                // The values come back in thisList order, so "颜色" is found at the same index and
                // translated through colorDict.
                var infoList = wire ^ thisList;
                int colorIndex = thisList.IndexOf("颜色");
                if (colorIndex > -1 && colorDict != null)
                {
                    infoList[colorIndex] = colorDict.ecColorTrans(infoList[colorIndex]);
                }
                // The list is reversed and then folded as n + " " + p, which restores the original
                // order: [c, b, a] gives "b c", then "a b c".
                infoList.Reverse();

                char side1 = 'C';
                CadSimpleSkitch skitch = new CadSimpleSkitch();
                _short_ents.Add(skitch.DrawText(infoList.Aggregate((p, n) => n = n + " " + p), insert, insert, 2.5, 0.8, side1));
                skitch.Commit();
            }
        }

        /// <summary>
        /// Returns the outer end of the side's line, pts[2]. _hori_end2_point and _hori_end3_point
        /// step 10 and 30 further outward, so (−58, 15) gives (−68, 15) and (−88, 15).
        /// </summary>
        protected virtual Point2d _hori_end_point(string side, int num)
        {
            var pts = new List<Point2d>();

            if (_byPassed)
            {
                pts = _by_pass_line_cacu(side, num);
            }
            else
            {
                pts = _gene_line_cacu(side, num);
            }

            return pts[2];
        }

        protected Point2d _hori_end2_point(string side, int num)
        {
            var point = _hori_end_point(side, num);
            if (side == "left")
            {
                point = point - new Vector2d(10, 0);
            }
            else
            {
                point = point + new Vector2d(10, 0);
            }
            return point;
        }

        protected Point2d _hori_end3_point(string side, int num)
        {
            var point = _hori_end_point(side, num);
            if (side == "left")
            {
                point = point - new Vector2d(30, 0);
            }
            else
            {
                point = point + new Vector2d(30, 0);
            }
            return point;
        }

        /// <summary>
        /// Resolves the fields in the same way as _draw_text_hori, but draws each field as a
        /// separate text stacked around insert instead of joining them into one line.
        /// </summary>
        protected virtual void _draw_text_at_end(Point2d insert, string side, int num, string infor)
        {
            var tmp = Appconfig.readtemplate(infor);
            var thisList = new List<string>();
            if (tmp != "")
            {
                var wire = _get_side_wire(side, num);

                thisList = tmp.Split(',').ToList();

                //上述thisList是单簧片电线的通用描述；

                string shortlocation = "";

                //增加对两端端子的支持；
                if ((thisList.IndexOf("端子") != -1) || (thisList.IndexOf("防水栓") != -1) || (thisList.IndexOf("辅助") != -1))
                {
                    if (wire.Keys.Contains("孔位"))
                    {
                        if ((wire["位置"] == wire["位置1"]) && (wire["孔位"] == wire["孔位1"]))
                        {
                            shortlocation = "1";
                        }
                        else if ((wire["位置"] == wire["位置2"]) && (wire["孔位"] == wire["孔位2"]))
                        {
                            shortlocation = "2";
                        }
                        else
                        {
                            Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                        }

                    }
                    else if (wire["位置1"] == wire["位置2"])
                    {
                        if (wire["位置"] == wire["位置1"] && !wire.Keys.Contains("孔位1"))
                        {
                            shortlocation = "1";
                        }
                        else if (wire["位置"] == wire["位置2"] && !wire.Keys.Contains("孔位2"))
                        {
                            shortlocation = "2";
                        }
                        else
                        {
                            Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                        }
                    }
                    else if (wire["位置"] == wire["位置1"])
                    {
                        shortlocation = "1";
                    }
                    else if (wire["位置"] == wire["位置2"])
                    {
                        shortlocation = "2";
                    }
                    else if ((_leftByPass != null) && (wire["线号"] != _leftByPass["线号"]))
                    {
                        Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }
                    else if ((_rightByPass != null) && (wire["线号"] != _rightByPass["线号"]))
                    {
                        Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }

                    if (thisList.Contains("端子"))
                    {
                        thisList.Remove("端子");
                        thisList.Add("端子" + shortlocation);
                    }

                    if (thisList.Contains("防水栓"))
                    {
                        thisList.Remove("防水栓");
                        thisList.Add("防水栓" + shortlocation);
                    }

                    if (thisList.Contains("辅助"))
                    {
                        thisList.Remove("辅助");
                        thisList.Add("辅助" + shortlocation);
                    }
                }


                //增加对构成号的支持；
                if (wireConstruct != null && wireConstruct.Count() > 0)
                {
                    var lineNumber = wire["线号"];
                    var wireConstructRes = wireConstruct ^ new StringPair("线号".Split(), new string[] { lineNumber });
                    if (wireConstructRes.Count() > 0)
                    {
                        var wireItem = wireConstructRes[0];
                        if (!wire.Keys.Contains("单支线构成号") && wireItem.Keys.Contains("构成号") && wireItem["构成号"] != "")
                        {
                            wire.Add("单支线构成号", wireItem["构成号"]);
                        }
                    }
                }


                var infoList = wire ^ thisList;
                int colorIndex = thisList.IndexOf("颜色");
                if (colorIndex > -1 && colorDict != null)
                {
                    infoList[colorIndex] = colorDict.ecColorTrans(infoList[colorIndex]);
                }

                var posList = new List<Point2d>();
                double delt = 3;
                int counter = 0;

                // The base point is 1.25 below insert. An even field count alternates above and
                // below at ±3, ±6, and so on. An odd count puts the first field on the base point
                // and the rest at +3, −3, +6, −6, and so on.
                var klocity = (insert - new Vector2d(0.0, 1.25));
                if (thisList.Count() % 2 == 0)
                {
                    for (int i = 0; i < thisList.Count(); i++)
                    {
                        if (i % 2 == 0)
                        {
                            posList.Add(klocity + new Vector2d(0, delt));
                            counter++;
                        }
                        else
                        {
                            posList.Add(klocity - new Vector2d(0, delt));
                            counter++;
                        }
                        // delt grows by 3 after every pair of placed texts, so four fields sit at
                        // +3, −3, +6, −6.
                        if (counter % 2 == 0)
                        {
                            delt += 3;
                        }
                    }
                }
                else
                {
                    posList.Add(klocity);
                    for (int i = 1; i < (thisList.Count()); i++)
                    {
                        if (i % 2 != 0)
                        {
                            posList.Add(klocity + new Vector2d(0, delt));
                            counter++;
                        }
                        else
                        {
                            posList.Add(klocity - new Vector2d(0, delt));
                            counter++;
                        }
                        if (counter % 2 == 0)
                        {
                            delt += 3;
                        }
                    }
                }

                char side1;
                // Texts are justified with 'R' on the left side and 'L' on the right.
                if (side == "left")
                {
                    side1 = 'R';
                }
                else
                {
                    side1 = 'L';
                }

                CadSimpleSkitch skitch = new CadSimpleSkitch();
                for (int i = 0; i < thisList.Count(); i++)
                {
                    _short_ents.Add(skitch.DrawText(infoList[i], posList[i], posList[i], 2.5, 0.8, side1));
                }

                skitch.Commit();
            }
        }

        /// <summary>
        /// Adds one line to model space in its own transaction, using the "ACAD_ISO03W100"
        /// linetype, and records the line's id with the other drawn entities.
        /// </summary>
        protected void _draw_virtualwire_line(Point3d startpoint, Point3d endpoint)
        {
            //第一步，检查是否存在这个线型。如果没有，则添加；
            Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = acadDoc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LinetypeTable table = trans.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;

                // create short emergency line type if needed

                string ksemerLt = "ACAD_ISO03W100";
                // The linetype must exist in the table before Line.Linetype can name it, so it is
                // loaded from acad.lin when it is missing.
                if (!table.Has(ksemerLt))
                {
                    db.LoadLineTypeFile(ksemerLt, "acad.lin");
                }

                BlockTable bt;
                bt = (BlockTable)trans.GetObject(db.BlockTableId,
                                                  OpenMode.ForRead);

                BlockTableRecord btr;
                btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace],
                                                         OpenMode.ForWrite);
                Line line = new Line(startpoint, endpoint);
                line.SetDatabaseDefaults();
                line.Linetype = ksemerLt;
                line.LinetypeScale = 0.02;

                btr.AppendEntity(line);
                trans.AddNewlyCreatedDBObject(line, true);
                _short_ents.Add(line.Id);
                trans.Commit();
            }
        }

        /// <summary>
        /// Order matters: the wire split and the bypass must run before any geometry, because every
        /// later step reads the rows, the counts and _byPassed. Each side draws one line per wire,
        /// plus one more at index 0 with a bypass. Each line gets five labels from the templates
        /// "horiabove", "horibelow" and "horiend1" to "horiend3".
        /// </summary>
        public virtual void Draw()
        {
            _left_right_wire();
            _by_pass_wire();
            _draw_center_squre();
            // Both square texts are passed the point below the square; the text above computes its
            // own position.
            _draw_text_above_squre(_squre_blow_point());
            _draw_text_below_squre(_squre_blow_point());

            int leftcount = _leftWire.Count;
            if (_byPassed)
            {
                leftcount++;
            }
            for (int i = 0; i < leftcount; i++)
            {
                _draw_wire_line("left", i);
                _draw_text_hori(_hori_above_point("left", i), "left", i, "horiabove");
                _draw_text_hori(_hori_below_point("left", i), "left", i, "horibelow");
                _draw_text_at_end(_hori_end_point("left", i), "left", i, "horiend1");
                _draw_text_at_end(_hori_end2_point("left", i), "left", i, "horiend2");
                _draw_text_at_end(_hori_end3_point("left", i), "left", i, "horiend3");
            }
            int rightcount = _rightWire.Count;
            if (_byPassed)
            {
                rightcount++;
            }
            for (int i = 0; i < rightcount; i++)
            {
                _draw_wire_line("right", i);
                _draw_text_hori(_hori_above_point("right", i), "right", i, "horiabove");
                _draw_text_hori(_hori_below_point("right", i), "right", i, "horibelow");
                _draw_text_at_end(_hori_end_point("right", i), "right", i, "horiend1");
                _draw_text_at_end(_hori_end2_point("right", i), "right", i, "horiend2");
                _draw_text_at_end(_hori_end3_point("right", i), "right", i, "horiend3");
            }
            // With a bypass, a line in the loaded linetype joins the square's two edges at centre
            // height.
            if (_byPassed)
            {
                _draw_virtualwire_line(_recstartpoint, _recendpoint);
            }
        }


    }

}
