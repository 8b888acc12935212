/*
 * Splits splice wires of a wiring table into segments at the short points they pass through, and
 * reports, for a chosen short point, which wires meet there on each side. SplitCode is the entry
 * point: on first use it calls _split_splice, which runs _split_one on every wire named in a short
 * group row's "搭接" column and builds pseudoWireContent, the wire table with those wires replaced
 * by their segments. _split_one walks each wire's "-"-separated route, cuts it at the short
 * points, and hands the pieces to _splice_length, which fits their lengths to the wire's total.
 * SplitCode then gathers the pseudo wires ending at the point and asks _left_right_wire to sort
 * them into left and right groups; recallCode maps a segment code back to the wire it came from.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using S = System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Fenbevia;
using System;
using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class SpliceSpliter
    {
        /// <summary>
        /// wireContent is the wire table, one row per wire keyed by columns such as "线号" and "途径";
        /// groupShort holds the short group's rows, each naming its point in "E1".
        /// </summary>
        protected StringTable wireContent, groupShort, interSplace;
        protected Editor ed;

        /// <summary>
        /// sourceContent is passed to WirePath when segment lengths are computed. pseudoWireContent
        /// is built lazily by SplitCode, which only builds it while it is null, so a value set from
        /// outside is used as is.
        /// </summary>
        public StringTable sourceContent { get; set; }
        public StringTable pseudoWireContent { get; set; }

        public SpliceSpliter(StringTable wireTable, StringTable shortTable)
        {
            wireContent = wireTable;
            groupShort = shortTable;

            // Needs an active drawing: the editor is taken from the MDI active document and used
            // for command-line messages.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
        }

        /// <summary>
        /// Collects the wire codes at a short point: the "/"-separated "短路线号" list followed by the
        /// "搭接" code, each only when present and non-empty. For example "W1/W2" with 搭接 "W9" gives
        /// W1, W2, W9.
        /// </summary>
        List<string> _short_get_wire(StringPair shortCut)
        {
            List<string> names = new List<string>();
            if (shortCut.Keys.Contains("短路线号") && shortCut["短路线号"] != "")
            {
                names = S.Regex.Split(shortCut["短路线号"], "/").ToList();
            }
            if (shortCut.Keys.Contains("搭接") && shortCut["搭接"] != "")
            {
                names.Add(shortCut["搭接"]);
            }
            return names;
        }

        /// <summary>
        /// Returns the wire codes on each side of a short point. Rows with "孔位" are pin-level
        /// points: the wires there are checked and the result is the joined wire names (only when
        /// there are at least two) followed by an empty string. Other rows are route points whose
        /// wires are split into a left and a right "/"-joined list.
        /// </summary>
        List<string> _left_right_wire(StringPair oneShort, StringTable wireTable)
        {
            if (oneShort.ContainsKey("孔位"))
            {
                List<string> result = new List<string>();
                List<string> names = _short_get_wire(oneShort);
                if (names.Count() > 1)
                {
                    result.Add(names.Aggregate((n, p) => n = n + "/" + p));
                }
                result.Add("");

                List<string> leftTerminal = new List<string>();
                List<string> leftAuxiliary = new List<string>();
                foreach (string name in names)
                {
                    var findOne = new StringPair();
                    // Only the first row of the lookup result is used, so a duplicated wire code
                    // is checked once.
                    var findWire = wireTable ^ new StringPair(new[] { "线号" }, new[] { name });
                    if (findWire.Count() > 0)
                    {
                        findOne = findWire[0];
                    }

                    // An empty row means the code was not found; that case raises an alert and
                    // also writes to the command line.
                    if (findOne != null && findOne.Keys.Count != 0)
                    {
                        if (findOne.Keys.Contains("位置1") && findOne.Keys.Contains("位置2") && findOne.Keys.Contains("孔位1") && findOne.Keys.Contains("孔位2")
                            && findOne["位置1"] == findOne["位置2"] && findOne["孔位1"] == findOne["孔位2"])
                        {
                            Application.ShowAlertDialog("线号\"" + name + "\"两端的位置与孔位完全一致，请检查图纸!");
                        }
                        findOne = new StringPair(findOne.Keys, findOne.Values);
                        // left holds this point's 位置 and 孔位; they are compared with each end of
                        // the wire so that only the end touching this point contributes its
                        // terminal and auxiliary part.
                        List<string> left = oneShort ^ new[] { "位置", "孔位" };
                        List<string> right = findOne ^ new[] { "位置1", "孔位1" };
                        if (left[0] == right[0] && left[1] == right[1])
                        {
                            if (findOne.Keys.Contains("端子1") && findOne["端子1"] != "")
                            {
                                leftTerminal.Add(findOne["端子1"]);
                            }
                            if (findOne.Keys.Contains("辅助1") && findOne["辅助1"] != "")
                            {
                                leftAuxiliary.Add(findOne["辅助1"]);
                            }
                        }
                        List<string> right2 = findOne ^ new[] { "位置2", "孔位2" };
                        if (left[0] == right2[0] && left[1] == right2[1])
                        {
                            if (findOne.Keys.Contains("端子2") && findOne["端子2"] != "")
                            {
                                leftTerminal.Add(findOne["端子2"]);
                            }
                            if (findOne.Keys.Contains("辅助2") && findOne["辅助2"] != "")
                            {
                                leftAuxiliary.Add(findOne["辅助2"]);
                            }
                        }
                    }
                    else
                    {
                        Application.ShowAlertDialog("没有在接线表中找到线号:\"" + name + "\",请检查接线表!");
                        ed.WriteMessage("没有在接线表中找到线号:\"" + name + "\",请检查接线表!");
                    }
                }

                string shortPoint = "";
                if (oneShort.Keys.Contains("位置") && oneShort["位置"] != "" && oneShort.Keys.Contains("孔位") && oneShort["孔位"] != "")
                {
                    shortPoint = oneShort["位置"] + "-" + oneShort["孔位"];
                }

                // Distinct values are counted: all wires ending at one pin should share one
                // terminal and one auxiliary part, so more than one distinct value raises an alert
                // but does not stop the method.
                leftTerminal = leftTerminal.Distinct().ToList();
                if (leftTerminal.Count() > 1)
                {
                    Application.ShowAlertDialog("\n当前【位置-孔位】" + shortPoint + "端子 不统一，请检查！");
                }
                leftAuxiliary = leftAuxiliary.Distinct().ToList();
                if (leftAuxiliary.Count() > 1)
                {
                    Application.ShowAlertDialog("\n当前【位置-孔位】" + shortPoint + "辅助 不统一，请检查！");
                }

                return result;
            }
            else
            {
                // Route-point branch: E1 is the point's name as it appears in wire routes.
                string middlePoint = oneShort["E1"];
                List<string> names = _short_get_wire(oneShort);
                List<List<string>> paths = new List<List<string>>();
                StringTable cuts = new StringTable();
                // Explicit "左端线号"/"右端线号" lists take priority over route analysis. Codes listed on
                // both sides are kept only on the right; for left "W1/W2" and right "W2/W3" the
                // result is "W1" and "W2/W3".
                if ((oneShort.Keys.Contains("左端线号") && oneShort["左端线号"] != "") || (oneShort.Keys.Contains("右端线号") && oneShort["右端线号"] != ""))
                {
                    List<string> leftCodes = new List<string>();
                    List<string> rightCodes = new List<string>();
                    if (oneShort.Keys.Contains("左端线号") && oneShort["左端线号"] != "")
                    {
                        leftCodes = S.Regex.Split(oneShort["左端线号"], "/").ToList();
                    }
                    if (oneShort.Keys.Contains("右端线号") && oneShort["右端线号"] != "")
                    {
                        rightCodes = S.Regex.Split(oneShort["右端线号"], "/").ToList();
                    }
                    foreach (string code in rightCodes)
                    {
                        if (leftCodes.Contains(code))
                        {
                            leftCodes.Remove(code);
                        }
                    }
                    List<string> given_result = new List<string>();
                    string leftText = "";
                    string rightText = "";
                    foreach (string lc in leftCodes)
                    {
                        if (leftText.Length == 0)
                        {
                            leftText = lc;
                        }
                        else
                        {
                            leftText += "/" + lc;
                        }
                    }
                    foreach (string rc in rightCodes)
                    {
                        if (rightText.Length == 0)
                        {
                            rightText = rc;
                        }
                        else
                        {
                            rightText += "/" + rc;
                        }
                    }
                    given_result.Add(leftText);
                    given_result.Add(rightText);
                    return given_result;
                }
                // Keeps each named wire whose route starts or ends at this point, reversing it
                // when needed so that path[0] is the point; cuts holds the matching wire row at
                // the same index as paths.
                foreach (string name in names)
                {
                    var query = new StringPair();
                    query.Add("线号", name);
                    var findWire = wireTable ^ query;
                    if (findWire.Count() > 0)
                    {
                        var oneWire = findWire[0];
                        if (oneWire.Keys.Contains("途径") && oneWire["途径"] != "")
                        {
                            List<string> path = S.Regex.Split(oneWire["途径"], "-").ToList();
                            if (path[0] == middlePoint || path[path.Count - 1] == middlePoint)
                            {
                                if (path[0] != middlePoint)
                                {
                                    path.Reverse();
                                }
                                paths.Add(path);
                                cuts.Add(oneWire);
                            }
                        }
                    }
                }
                // path[1] is the neighbouring node each wire leaves towards. At most two distinct
                // neighbours are allowed, one per side; a third throws.
                List<string> points = new List<string>();
                foreach (var path in paths)
                {
                    points.Add(path[1]);
                }
                points = StringList.Uniq(points);
                if (points.Count > 2)
                {
                    throw new SystemException("\n到达短路点有三个不同的分支。");
                }
                // Sorting decides which neighbour is left: the lower-sorting one. For routes
                // S1-B-A (W1) and S1-C (W2), the points are B and C, so W1 goes left and W2 right.
                points.Sort();
                List<string> leftSeg = new List<string>();
                List<string> rightSeg = new List<string>();
                if (points.Count >= 1)
                {
                    string point1 = points[0];
                    for (int i = 0; i < paths.Count; i++)
                    {
                        // The whole route is searched, not only path[1], so a wire passing the
                        // neighbour anywhere on its route lands on that side.
                        if (paths[i].Contains(point1))
                        {
                            leftSeg.Add(cuts[i]["线号"]);
                        }
                    }
                }
                if (points.Count >= 2)
                {
                    string point2 = points[1];
                    for (int i = 0; i < paths.Count; i++)
                    {
                        if (paths[i].Contains(point2))
                        {
                            rightSeg.Add(cuts[i]["线号"]);
                        }
                    }
                }
                // Codes in "回折" change sides: continuing the example, 回折 "W1" moves W1 from left
                // to right, giving left "" and right "W2/W1".
                if (oneShort.Keys.Contains("回折") && oneShort["回折"] != "")
                {
                    List<string> roll_back = S.Regex.Split(oneShort["回折"], "/").ToList();
                    var left_back = leftSeg.FindAll(p => roll_back.Contains(p));
                    var right_back = rightSeg.FindAll(p => roll_back.Contains(p));
                    leftSeg.RemoveAll(p => roll_back.Contains(p));
                    rightSeg.RemoveAll(p => roll_back.Contains(p));
                    leftSeg.AddRange(right_back);
                    rightSeg.AddRange(left_back);
                }

                // This branch returns exactly two strings, left then right, each "/"-joined and
                // possibly empty.
                List<string> short_result = new List<string>();
                string left = "";
                string right = "";
                foreach (string ls in leftSeg)
                {
                    if (left.Length == 0)
                    {
                        left = ls;
                    }
                    else
                    {
                        left += "/" + ls;
                    }
                }
                foreach (string rs in rightSeg)
                {
                    if (right.Length == 0)
                    {
                        right = rs;
                    }
                    else
                    {
                        right += "/" + rs;
                    }
                }
                short_result.Add(left);
                short_result.Add(right);
                return short_result;
            }
        }

        /// <summary>
        /// Assigns a cut length to each segment from position values that WirePath.StripDist gives
        /// for the original wire, read as numbers keyed by node name. Each segment gets floor(|end
        /// - start|); then the last segment is overwritten with the wire's own floored "裁线长度" minus
        /// the sum of the others, so the parts add up to the total.
        /// </summary>
        StringTable _splice_length(StringPair oneWire, StringTable spliced)
        {
            StringPair dict = new WirePath()
            {
                sourceContent = this.sourceContent,
                wireContent = this.wireContent
            }.StripDist(oneWire["线号"], "scale");
            foreach (StringPair oneSub in spliced)
            {
                string start = oneSub["位置1"];
                string end = oneSub["位置2"];
                // double.Parse throws for a node missing from dict or for a non-numeric value;
                // _split_one turns any such failure into one SystemException.
                double startNum = double.Parse(dict[start]);
                double endNum = double.Parse(dict[end]);
                string dist = Math.Floor(Math.Abs(endNum - startNum)).ToString("G");
                oneSub.Add("裁线长度", dist);
            }
            // Example: total 1000.7 floors to 1000; segments 300 and 450 before the last sum to
            // 750, so the last becomes 250. When the difference is zero the last keeps its
            // computed value.
            int sum = 0;
            int totalNum = Convert.ToInt32(Math.Floor(double.Parse(oneWire["裁线长度"])));
            for (int i = 0; i < spliced.Count() - 1; i++)
            {
                if (spliced[i].Keys.Contains("裁线长度") && spliced[i]["裁线长度"] != "")
                {
                    sum += int.Parse(spliced[i]["裁线长度"]);
                }
            }
            int leftNum = totalNum - sum;
            if (leftNum.ToString() != "0")
            {
                spliced[spliced.Count() - 1]["裁线长度"] = leftNum.ToString();
            }
            return spliced;
        }

        /// <summary>
        /// Cuts one wire at the short points whose group row names it in "搭接". A wire without "途径"
        /// is returned unchanged as a one-row table.
        /// </summary>
        StringTable _split_one(StringPair oneWire)
        {
            if (!oneWire.ContainsKey("途径"))
            {
                return new StringTable() { oneWire };
            }
            string path = oneWire["途径"];
            List<string> wholePath = S.Regex.Split(path, "-").ToList();
            StringTable shortsName = new StringTable();
            foreach (StringPair one in groupShort)
            {
                if (one.Keys.Contains("搭接") && one["搭接"] == oneWire["线号"])
                {
                    shortsName.Add(one);
                }
            }
            var shortNames = shortsName.Select(p => p["E1"]).ToList();
            string shortNamesStr = "";
            foreach (string name in shortNames)
            {
                if (shortNamesStr == "")
                {
                    shortNamesStr = name;
                }
                else
                {
                    shortNamesStr = shortNamesStr + "、" + name;
                }
            }
            // shortPath keeps only the route nodes that are short points, in route order, then is
            // padded with the route's first and last nodes. Route A-B-S1-C-S2-D with points S1 and
            // S2 gives A-S1-S2-D and three segments.
            List<string> shortPath = wholePath.Select(p => p).ToList();
            shortPath.RemoveAll(p => !shortNames.Contains(p));

            if (shortPath.Count > 0)
            {
                if (shortPath[0] != wholePath[0])
                {
                    shortPath.Insert(0, wholePath[0]);
                }
                if (shortPath.Last() != wholePath.Last())
                {
                    shortPath.Add(wholePath.Last());
                }
            }
            else
            {
                // With no short point on the route shortPath stays empty, the loop below does not
                // run, and the wire yields no segments.
                Application.ShowAlertDialog("\n " + shortNamesStr + " 没在搭接线途径上，导致长度会计算错误，含有这种短路组的情况不绘制！");
            }
            // The terminal and plug at the route's first node go into the segment's "端子1"/"防水栓1"
            // slots and those at the last node into "端子2"/"防水栓2", whichever wire end each node
            // matches, so segments follow route direction.
            var startTerminal = new StringPair();
            var endTerminal = new StringPair();
            if (wholePath[0] == oneWire["位置1"])
            {
                startTerminal = new StringPair(new[] { "端子1", "防水栓1" }, oneWire ^ new[] { "端子1", "防水栓1" });
            }
            else if (wholePath[0] == oneWire["位置2"])
            {
                startTerminal = new StringPair(new[] { "端子1", "防水栓1" }, oneWire ^ new[] { "端子2", "防水栓2" });
            }
            if (wholePath.Last() == oneWire["位置1"])
            {
                endTerminal = new StringPair(new[] { "端子2", "防水栓2" }, oneWire ^ new[] { "端子1", "防水栓1" });
            }
            else if (wholePath.Last() == oneWire["位置2"])
            {
                endTerminal = new StringPair(new[] { "端子2", "防水栓2" }, oneWire ^ new[] { "端子2", "防水栓2" });
            }

            string originalCode = oneWire["线号"];
            StringTable result = new StringTable();
            for (int i = 0; i < shortPath.Count - 1; i++)
            {
                var segPath = wholePath.Select(p => p).ToList();
                var oneSegment = new StringPair();
                // Only the first segment carries the start terminal and only the last carries the
                // end terminal; a single-segment split carries both.
                if (i == 0 && startTerminal != null)
                {
                    oneSegment += startTerminal;
                }
                if (i == shortPath.Count - 2 && endTerminal != null)
                {
                    oneSegment += endTerminal;
                }
                oneSegment.Add("位置1", shortPath[i]);
                // A pin position comes from the wire's own end when the segment ends at that wire
                // end; otherwise it falls back to the short group row's "孔位" for that point.
                if (oneWire.Keys.Contains("孔位1") && oneWire["位置1"] == shortPath[i])
                {
                    oneSegment.Add("孔位1", oneWire["孔位1"]);
                }
                else if (oneWire.Keys.Contains("孔位2") && oneWire["位置2"] == shortPath[i])
                {
                    oneSegment.Add("孔位1", oneWire["孔位2"]);
                }

                if (oneWire.Keys.Contains("孔位1") && oneWire["位置1"] == shortPath[i + 1])
                {
                    oneSegment.Add("孔位2", oneWire["孔位1"]);
                }
                else if (oneWire.Keys.Contains("孔位2") && oneWire["位置2"] == shortPath[i + 1])
                {
                    oneSegment.Add("孔位2", oneWire["孔位2"]);
                }
                oneSegment.Add("位置2", shortPath[i + 1]);
                var find1 = groupShort.Find(p => p["E1"] == shortPath[i]);
                if (find1 != null && find1.ContainsKey("孔位") && !oneSegment.Keys.Contains("孔位1"))
                {
                    oneSegment.Add("孔位1", find1["孔位"]);
                }
                var find2 = groupShort.Find(p => p["E1"] == shortPath[i + 1]);
                if (find2 != null && find2.ContainsKey("孔位") && !oneSegment.Keys.Contains("孔位2"))
                {
                    oneSegment.Add("孔位2", find2["孔位"]);
                }
                oneSegment.Add("原线号", originalCode);
                if (oneWire.Keys.Contains("线种"))
                {
                    oneSegment.Add("线种", oneWire["线种"]);
                }
                if (oneWire.Keys.Contains("线径"))
                {
                    oneSegment.Add("线径", oneWire["线径"]);
                }
                if (oneWire.Keys.Contains("颜色"))
                {
                    oneSegment.Add("颜色", oneWire["颜色"]);
                }
                // Segments are numbered by index, so W becomes W-0, W-1 and so on; "原线号" keeps W
                // for recallCode and SplitCode.
                oneSegment.Add("线号", originalCode + "-" + i.ToString());
                // The two passes trim the full route to the stretch between this segment's ends:
                // drop nodes before the first end met, reverse, repeat, reverse back. For S1 to S2
                // on A-B-S1-C-S2-D this gives S1-C-S2. It depends on List.RemoveAll testing
                // elements in order, since the flag flips once an end is seen.
                bool end = false;
                segPath.RemoveAll(p =>
                {
                    if (p == oneSegment["位置1"] || p == oneSegment["位置2"])
                    {
                        end = true;
                    }
                    return !end;
                });
                segPath.Reverse();
                end = false;
                segPath.RemoveAll(p =>
                {
                    if (p == oneSegment["位置1"] || p == oneSegment["位置2"])
                    {
                        end = true;
                    }
                    return !end;
                });
                segPath.Reverse();
                string pathStr = segPath.Aggregate((n, p) => n + "-" + p);
                oneSegment.Add("途径", pathStr);
                result.Add(oneSegment);
            }
            // Lengths are recomputed only when the wire was split into two or more pieces.
            if (wireContent != null && result.Count >= 2)
            {
                try
                {
                    result = _splice_length(oneWire, result);
                }
                catch
                {
                    throw new SystemException("搭接线分段计算长度出错");
                }
            }
            return result;
        }

        /// <summary>
        /// Builds pseudoWireContent: a copy of the wire table with every wire named in a group's
        /// "搭接" column removed and its segments appended. Rows without "搭接" or with an empty value
        /// name no splice.
        /// </summary>
        void _split_splice()
        {
            List<string> spliceCodes = groupShort.Select(p => p.ContainsKey("搭接") ? p["搭接"] : "").ToList();
            spliceCodes.RemoveAll(p => p == null || p == "");
            List<StringPair> spliceWires = wireContent.Select(p => p).ToList();
            spliceWires.RemoveAll(p => !spliceCodes.Contains(p["线号"]));

            StringTable splitWire = new StringTable();
            foreach (StringPair oneWire in spliceWires)
            {
                splitWire += _split_one(oneWire);
            }
            pseudoWireContent = new StringTable(this.wireContent);
            pseudoWireContent.RemoveAll(p => spliceCodes.Contains(p["线号"]));
            pseudoWireContent += splitWire;
        }

        /// <summary>
        /// 查询短路组中线号
        /// </summary>
        /// <param name="oneNode">短路组</param>
        public List<string> SplitCode(List<string> oneNode)
        {
            // The pseudo table is built once and reused by later calls and by recallCode, which
            // needs it to exist.
            if (pseudoWireContent == null)
            {
                _split_splice();
            }
            // A row matches when its "E1" equals oneNode[0], or when oneNode[0] has the form
            // "E1-孔位" for a row with that pin, e.g. "X1-3" matches E1 "X1" with 孔位 "3"; the first
            // matching row wins.
            StringPair findCut = groupShort.Find(p =>
            {
                if (p["E1"] == oneNode[0])
                {
                    return true;
                }
                if (p["E1"] == oneNode[0].Split('-')[0] && p.ContainsKey("孔位"))
                {
                    if (oneNode[0].Split('-').Count() > 1)
                    {
                        return p["孔位"] == oneNode[0].Split('-')[1];
                    }
                }
                return false;
            });
            if (findCut == null)
            {
                throw new SystemException("没有在本短路组中找到短路点" + oneNode[0]);
            }
            StringPair node = new StringPair(findCut);
            StringTable cenWire = new StringTable();
            // Wires at the point are those with either end on it; at a pin point both position and
            // pin must match.
            if (findCut.ContainsKey("孔位"))
            {
                string symbol = findCut["E1"];
                string amphenolBcosNum = findCut["孔位"];
                cenWire = (pseudoWireContent ^ new StringPair(new[] { "位置1", "孔位1" }, new[] { symbol, amphenolBcosNum })) + (pseudoWireContent ^ new StringPair(new[] { "位置2", "孔位2" }, new[] { symbol, amphenolBcosNum }));
            }
            else
            {
                string szm = findCut["E1"];
                cenWire = (pseudoWireContent ^ new StringPair(new[] { "位置1" }, new[] { szm })) + (pseudoWireContent ^ new StringPair(new[] { "位置2" }, new[] { szm }));
            }
            List<string> shortNames = cenWire.Select(p => p["线号"]).ToList();
            shortNames = shortNames.Distinct().ToList();
            // node is a copy whose "短路线号" is replaced by the codes of the wires found at the
            // point, split segments included, so _left_right_wire works from the pseudo table.
            if (node.ContainsKey("短路线号"))
            {
                node.Remove("短路线号");
            }
            if (shortNames.Count() > 0)
            {
                node.Add("短路线号", shortNames.Aggregate((n, p) => n + "/" + p));
            }
            // Only segments cut from this point's own splice wire are kept; a point without "搭接"
            // contributes none.
            StringTable fromSplitCode = new StringTable(cenWire);
            fromSplitCode.RemoveAll(p => !p.ContainsKey("原线号"));
            if (findCut.Keys.Contains("搭接"))
            {
                fromSplitCode.RemoveAll(p => p["原线号"] != findCut["搭接"]);
            }
            else
            {
                fromSplitCode.Clear();
            }

            // Returned list: the node text, then what _left_right_wire gives, then the "/"-joined
            // splice segments or "". For route point S1 on splice W with other wires W1 and W2 it
            // could read S1, W1/W-0, W2/W-1, W-0/W-1.
            List<string> result = fromSplitCode.Select(p => p["线号"]).ToList();
            var formerspliceCode = new List<string>();
            formerspliceCode.Add(oneNode[0]);
            formerspliceCode.AddRange(_left_right_wire(node, pseudoWireContent));
            if (result.Count != 0)
            {
                formerspliceCode.Add(result.Aggregate((n, p) => n + "/" + p));
            }
            else
            {
                formerspliceCode.Add("");
            }
            return formerspliceCode;
        }

        /// <summary>
        /// Maps a segment code back to its original wire code through pseudoWireContent; other
        /// codes come back unchanged. pseudoWireContent must already exist, so SplitCode has to run
        /// first.
        /// </summary>
        public string recallCode(string wireCode)
        {
            StringPair findOne = pseudoWireContent.Find(p => p["线号"] == wireCode);
            if (findOne != null && findOne.ContainsKey("原线号") && findOne["原线号"] != "")
            {
                return findOne["原线号"];
            }
            return wireCode;
        }
    }
}
