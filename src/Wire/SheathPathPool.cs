/*
 * Builds a directed route graph for one group of sheathed wires and derives a sheath length from
 * it. The constructor seeds PathPool with the route segments of the shortest wire. It then merges
 * every other wire's segments, flipping them when they overlap the pool in reverse, and throws
 * when a wire conflicts in direction or never touches the pool. The queries read PathPool, and
 * GetLongistDist also needs NodeDistance, which the caller must assign first; GetSheathLength
 * combines that distance with the wires' cut lengths and per-end allowances.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fenbevia;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    public class SheathPathPool
    {
        /// <summary>
        /// Set by the field initializer when the object is created, so it is whichever drawing was
        /// active then; it is only used to write messages to that drawing's command line.
        /// </summary>
        public Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        public StringTable SheathWires { get; set; }
        /// <summary>
        /// Directed segments, each a two-element list [from, to]; every segment merged in is
        /// oriented to agree with the first wire's route.
        /// </summary>
        public List<List<string>> PathPool { get; set; }
        /// <summary>
        /// Edge table read through its "E1", "E2" and "L" columns; nothing here fills it, and
        /// GetLongistDist returns an empty list while it is null or empty.
        /// </summary>
        public StringTable NodeDistance { get; set; }

        public SheathPathPool(StringTable oneSheath)
        {
            //计算线路方向
            this.SheathWires = new StringTable(oneSheath);
            // The shortest wire by "长度" fixes the orientation every later wire is compared
            // against; it is merged again in the loop, where all its segments match forward and
            // nothing new is added.
            StringPair first_wire = this._first_wire();
            this.PathPool = this._extract_path_pool(first_wire);
            StringTable unprocessed = new StringTable();
            StringTable remainWires = new StringTable(this.SheathWires);
            // Starting one above the real count forces the first pass; the loop then ends when
            // every wire is placed or a whole pass placed none, because a wire can only join once
            // the pool holds one of its segments.
            int remainWireCounts = remainWires.Count + 1;
            while (remainWires.Count != 0 && remainWires.Count != remainWireCounts)
            {
                remainWireCounts = remainWires.Count;
                foreach (StringPair sheathWire in remainWires)
                {
                    try
                    {
                        // False means none of this wire's segments is in the pool yet, so it is
                        // retried next pass after other wires may have extended it; a
                        // mixed-direction wire throws, and the catch replaces that error with one
                        // naming its "线号".
                        bool isProceed = this._enlarge_path_pool(this.PathPool, this._extract_path_pool(sheathWire));
                        if (!isProceed) unprocessed.Add(sheathWire);
                    }
                    catch
                    {
                        throw new Exception("护套线线号:" + sheathWire["线号"] + "与其它护套线方向不一致，请检查...");
                    }
                }
                remainWires = unprocessed;
                unprocessed = new StringTable();
            }
            // Wires left here never shared a segment with the pool, including any whose "途径" is
            // missing or empty, because those yield no segments at all.
            if (remainWires.Count != 0)
            {
                List<string> l = remainWires.Select(p => p["线号"]).ToList();
                // The fold puts each next number in front, so the numbers come out reversed:
                // "1","2","3" becomes "3,2,1".
                string wr = l.Aggregate((p, q) => q += "," + p);
                throw new Exception("护套线线号:" + wr + "游离于护套线其它电线之外，请检查...");
            }
        }
        /// <summary>
        /// Splits "途径" on '-' into consecutive node pairs by pairing the list without its last node
        /// against the list without its first: "A-B-C" gives [A,B] and [B,C]. A one-node, empty or
        /// missing route gives no pairs.
        /// </summary>
        protected List<List<string>> _extract_path_pool(StringPair wire)
        {
            List<List<string>> ret = new List<List<string>>();
            if (wire.Keys.Contains("途径") && wire["途径"] != "")
            {
                string way_path = wire["途径"];
                List<string> points = way_path.Split('-').ToList();
                List<string> leftPoints = points.Select(p => p).ToList().ToList();
                List<string> rightPoints = points.Select(p => p).ToList().ToList();
                leftPoints.RemoveAt(leftPoints.Count - 1);
                rightPoints.Remove(rightPoints[0]);
                for (int p = 0; p < leftPoints.Count; p++)
                {
                    ret.Add(new string[] { leftPoints[p], rightPoints[p] }.ToList());
                }
            }
            return ret;
        }
        protected StringPair _first_wire()
        {
            //选择准确码标的护套线，决定后面线路选择的方向
            StringTable sheathCopy = new StringTable(this.SheathWires);

            sheathCopy.Sort((a, b) =>
               {
                   double lena = double.Parse(a["长度"]);
                   double lenb = double.Parse(b["长度"]);
                   if (lena > lenb) return 1;
                   else if (lena == lenb) return 0;
                   else if (lena < lenb) return -1;
                   else return -1;
               });
            return sheathCopy[0];
        }
        /// <summary>
        /// Compares each new segment with every known one, counting same order as forward and
        /// reversed order as backward, then adds only the unmatched segments, flipped after a
        /// backward overlap so the pool keeps one orientation. Example: pool [A,B],[B,C] and route
        /// "D-C-B" give [D,C],[C,B]; [C,B] matches backward, so [C,D] is added. No overlap returns
        /// false and leaves org unchanged; overlaps in both directions throw.
        /// </summary>
        protected bool _enlarge_path_pool(List<List<string>> org, List<List<string>> newPair)
        {
            List<List<string>> forward = new List<List<string>>();
            List<List<string>> backward = new List<List<string>>();
            // Shallow copy sharing the inner lists; List<string> compares by reference, so the
            // RemoveAll calls drop exactly the matched segment objects.
            List<List<string>> newPair2 = newPair.Select(p => p).ToList();
            foreach (List<string> trackline in newPair)
            {
                foreach (List<string> knownLine in org)
                {
                    if (knownLine[0] == trackline[0] && knownLine[1] == trackline[1])
                    {
                        forward.Add(trackline);
                    }
                    else if (knownLine[0] == trackline[1] && knownLine[1] == trackline[0])
                    {
                        backward.Add(trackline);
                    }
                }
            }
            newPair2.RemoveAll(p => forward.Contains(p));
            newPair2.RemoveAll(p => backward.Contains(p));
            if (forward.Count > 0 && backward.Count == 0)
            {
                foreach (List<string> p in newPair2)
                {
                    org.Add(p);
                }
                return true;
            }
            else if (backward.Count > 0 && forward.Count == 0)
            {
                foreach (List<string> p in newPair2)
                {
                    org.Add(new string[] { p[1], p[0] }.ToList());
                }
                return true;
            }
            else if (forward.Count == 0 && backward.Count == 0)
            {
                return false;
            }
            else
            {
                throw new Exception("护套线路径与其它护套线路径方向不一致");
            }
        }

        /// <summary>
        /// Nodes that start a segment but never end one, listed once per segment they start;
        /// GetLeftEnds removes the repeats with Distinct.
        /// </summary>
        protected List<string> _get_left_ends(List<List<string>> pool)
        {
            List<string> ends = pool.Select(p => p[0]).ToList();
            List<string> rightEnds = pool.Select(p => p[1]).ToList();
            ends.RemoveAll(p => rightEnds.Contains(p));
            return ends;
        }
        public List<string> GetLeftEnds()
        {
            return this._get_left_ends(this.PathPool).Distinct().ToList();
        }
        protected List<string> _get_right_ends(List<List<string>> pool)
        {
            List<string> leftEnds = pool.Select(p => p[0]).ToList();
            List<string> ends = pool.Select(p => p[1]).ToList();
            ends.RemoveAll(p => leftEnds.Contains(p));
            return ends;
        }
        public List<string> GetRightEnds()
        {
            return this._get_right_ends(this.PathPool).Distinct().ToList();
        }
        /// <summary>
        /// Removes in place every segment touching a source or sink that survives the two RemoveAll
        /// filters, trimming one layer of dangling branches per call.
        /// </summary>
        protected void _remove_fur(List<List<string>> pool)
        {
            List<string> leftEnds = this._get_left_ends(pool);
            List<string> rightEnds = this._get_right_ends(pool);
            leftEnds.RemoveAll(p => leftEnds.FindAll(q => q == p).Count > 1);
            rightEnds.RemoveAll(p => rightEnds.FindAll(q => q == p).Count > 1);
            pool.RemoveAll(p => leftEnds.Contains(p[0]) || leftEnds.Contains(p[1]) || rightEnds.Contains(p[0]) || rightEnds.Contains(p[1]));
        }
        /// <summary>
        /// Trims a copy of the outer list, so PathPool itself keeps its segments, repeating until a
        /// pass removes nothing or nothing is left. Example: [A,B],[B,C],[C,A],[C,D] has sink D, so
        /// [C,D] goes; the next pass finds no source or sink and stops, leaving A-B-C-A.
        /// </summary>
        public List<List<string>> GetLoop()
        {
            List<List<string>> loops = new List<List<string>>();
            foreach (List<string> p in this.PathPool)
            {
                loops.Add(p);
            }
            int PrePoolCounts = loops.Count;
            while (loops.Count > 0)
            {
                this._remove_fur(loops);
                if (loops.Count == PrePoolCounts)
                {
                    break;
                }
                else
                {
                    PrePoolCounts = loops.Count;
                }
            }
            return loops;
        }
        /// <summary>
        /// Returns [source, sink, distance text] for the source-to-sink pair whose route sums the
        /// most edge length, or an empty list when NodeDistance is unset or no pair sums above
        /// zero.
        /// </summary>
        public List<string> GetLongistDist()
        {
            List<string> l = new List<string>();
            if (this.NodeDistance == null || this.NodeDistance.Count == 0)
            {
                return l;
            }
            List<string> ends = this.GetLeftEnds();
            List<string> rightEnds = this.GetRightEnds();
            List<string> allNodes = this.PathPool.Select(p => p[0]).ToList();
            allNodes.AddRange(this.PathPool.Select(p => p[1]).ToList());
            allNodes = allNodes.Distinct().ToList();

            pathLib.graphic m_path;
            try
            {
                m_path = new pathLib.graphic();
                if (m_path == null)
                {
                    doc.Editor.WriteMessage("\nregsvr32 C:\\Priberix_harness_software\\path.dll\n");
                    doc.Editor.WriteMessage("\nregsvr32 C:\\Priberix_harness_software\\path64.dll\n");
                    throw new Exception("初始化区域组件失败" + Environment.NewLine + $"中线CAD控件缺失，请联系作者" + Environment.NewLine + $"出现此问题的原因主要是cad启动时没有权限导致控件无法注册" + Environment.NewLine + "您可以通过如下方法解决：" + Environment.NewLine + "1 在电脑左下角的 开始 按钮里面找到“附件”然后在附件下面的" + Environment.NewLine + "“命令提示符”功能上使用鼠标右键的“以管理员身份运行”" + Environment.NewLine + "2 在弹出的命令提示窗口输入：" + Environment.NewLine + "regsvr32 C:\\Priberix_harness_software\\path.dll " + Environment.NewLine + "或者" + Environment.NewLine + "regsvr32 C:\\Priberix_harness_software\\path64.dll " + Environment.NewLine + "3 回车后电脑会提示注册是否成功" + Environment.NewLine + "4 regsvr32 C:\\Priberix_harness_software\\path.dll" + Environment.NewLine + "5 regsvr32 C:\\Priberix_harness_software\\path64.dll" + Environment.NewLine + "已经输出到了cad的命令行了，您可以复制到命令提示符窗口");
                }
                // Each edge is added in both directions, so the search treats distances as
                // undirected.
                foreach (StringPair d in this.NodeDistance)
                {
                    m_path.Add_edge(d["E1"], d["E2"], double.Parse(d["L"]));
                    m_path.Add_edge(d["E2"], d["E1"], double.Parse(d["L"]));
                }
                foreach (string n in allNodes)
                {
                    m_path.Add_end(n);
                }
                double maxDist = 0;
                foreach (string left in ends)
                {
                    foreach (string right in rightEnds)
                    {
                        // The result is split into node names on spaces; each consecutive pair is
                        // looked up in NodeDistance in either order, and a pair with no row adds
                        // nothing.
                        string ccs = m_path.Find_path(left, right);
                        List<string> pathList = ccs.Split(' ').ToList();
                        double passesDist = 0;
                        for (int i = 0; i < pathList.Count - 1; i++)
                        {
                            StringPair dto = this.NodeDistance.Find(p =>
                            (p["E1"] == pathList[i] && p["E2"] == pathList[i + 1]) || (p["E2"] == pathList[i] && p["E1"] == pathList[i + 1])
                            );
                            if (dto != null)
                            {
                                passesDist += double.Parse(dto["L"]);
                            }
                        }
                        // Strictly greater keeps the first pair among equal totals; since maxDist
                        // starts at 0, a zero total is never recorded.
                        if (passesDist > maxDist)
                        {
                            maxDist = passesDist;
                            l.Clear();
                            l.Add(left);
                            l.Add(right);
                            l.Add(passesDist.ToString());
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure, such as the component check or an unparsable "L", is shown in a
                // message box, and whatever l holds by then is returned.
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            return l;
        }
        /// <summary>
        /// Returns 1 when the wire's segments that overlap PathPool all run in the pool's
        /// direction, -1 when all run reversed, and 0 when none overlap, which includes a wire
        /// without route; overlaps of both kinds throw.
        /// </summary>
        public int WireIsForward(StringPair wire)
        {
            int ret = 2;//不确定
            //计算电线地站点和路径
            List<List<string>> wirePathPair = this._extract_path_pool(wire);
            List<List<string>> corr_forward = new List<List<string>>();
            List<List<string>> corr_backward = new List<List<string>>();
            List<List<string>> correct = new List<List<string>>();
            foreach (List<string> trackline in wirePathPair)
            {
                foreach (List<string> knownLine in this.PathPool)
                {
                    if (knownLine[0] == trackline[0] && knownLine[1] == trackline[1])
                    {
                        corr_forward.Add(trackline);
                    }
                    else if (knownLine[0] == trackline[1] && knownLine[1] == trackline[0])
                    {
                        corr_backward.Add(trackline);
                    }
                }
            }
            if (corr_forward.Count > 0 && corr_backward.Count == 0)
            {
                ret = 1;
            }
            else if (corr_backward.Count > 0 && corr_forward.Count == 0)
            {
                ret = -1;
            }
            else if (corr_forward.Count == 0 && corr_backward.Count == 0)
            {
                ret = 0;
            }
            else if (corr_forward.Count != 0 && corr_backward.Count != 0)
            {
                throw new Exception("输入的电线" + wire["线号"] + "正向与反向与护套线组的方向不一致，请检查...");
            }
            return ret;
        }
        /// <summary>
        /// Picks the sheath wires whose "位置1"/"位置2" are the two ends of the longest distance, in
        /// either order, and returns the smallest "裁线长度" after the ascending sort; an empty
        /// StringPair means no wire spans those ends.
        /// </summary>
        public StringPair GetLongistWire()
        {
            List<string> longDist = this.GetLongistDist();
            List<StringPair> l = new List<StringPair>();
            if (longDist.Count() > 0)
            {
                l = this.SheathWires.FindAll(p => (p["位置1"] == longDist[0] && p["位置2"] == longDist[1]) || (p["位置1"] == longDist[1] && p["位置2"] == longDist[0])
                );
            }
            if (l.Count == 0)
            {
                return new StringPair();
            }
            l.Sort((a, b) =>
            {
                if (double.Parse(a["裁线长度"]) > double.Parse(b["裁线长度"])) return 1;
                else if (double.Parse(a["裁线长度"]) == double.Parse(b["裁线长度"])) return 0;
                else return -1;
            });
            return l[0];
        }
        /// <summary>
        /// Ratio, for the shortest wire, of cut length less both end allowances to drawn length:
        /// cut 1030, allowances 10 and 20, length 1000 give 1.0. A missing key or bad number
        /// returns 1.0; a zero length throws nothing and gives an infinite or NaN ratio.
        /// </summary>
        protected double _get_toler_rate()
        {
            try
            {
                StringPair wire = this._first_wire();
                double cutlen = double.Parse(wire["裁线长度"]);
                double allowance1 = double.Parse(wire["加余量1"]);
                double allowance2 = double.Parse(wire["加余量2"]);
                double length = double.Parse(wire["长度"]);
                double tolrate = (cutlen - allowance1 - allowance2) / length;
                return tolrate;
            }
            catch
            {
                return 1.0;
            }
        }
        /// <summary>
        /// Largest allowance any wire adds at this node: "加余量1" where the node is its "位置1", else
        /// "加余量2" where it is its "位置2", else 0.0; wires at X with allowances 5 and 8 give 8.
        /// </summary>
        protected double _get_end_toler(string end)
        {
            List<string> toles = this.SheathWires.Select(p => p["位置1"] == end ? p["加余量1"] : p["位置2"] == end ? p["加余量2"] : "0.0").ToList();
            double toler = toles.Select(p => double.Parse(p)).Max();
            return toler;
        }
        public double GetSheathLength()
        {
            StringPair longistWire = this.GetLongistWire();

            // A spanning wire's own allowances are swapped for the largest ones at each end: cut
            // 1050, own 20 and 30, end maxima 25 and 40 give 1050 + 25 + 40 - 20 - 30 = 1065.
            if (longistWire.Count != 0)
            {
                double cutLen = double.Parse(longistWire["裁线长度"]);
                double allowance1 = double.Parse(longistWire["加余量1"]);
                double allowance2 = double.Parse(longistWire["加余量2"]);
                double tole1 = this._get_end_toler(longistWire["位置1"]);
                double tole2 = this._get_end_toler(longistWire["位置2"]);

                //最长电线的剪线长度会加上护套线长的加余量
                double sheathLength = cutLen + tole1 + tole2 - allowance1 - allowance2;
                return sheathLength;
            }
            else
            {
                // Without a spanning wire the length is estimated: distance times the tolerance
                // ratio plus both end allowances, e.g. 800 × 1.01 + 20 + 30 = 858; this runs
                // GetLongistDist again, and an empty result returns 0.
                List<string> longDist = this.GetLongistDist();
                double passesDist = 0;
                if (longDist.Count > 0)
                {
                    double dist = double.Parse(longDist[2]);
                    double toleRate = this._get_toler_rate();
                    double tole_left = this._get_end_toler(longDist[0]);
                    double tole_right = this._get_end_toler(longDist[1]);

                    passesDist = dist * toleRate + tole_left + tole_right;
                }
                return passesDist;
            }
        }
    }
}
