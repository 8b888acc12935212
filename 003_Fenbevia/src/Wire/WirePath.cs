/*
 * Computes, for one wire found by its 线号, the cumulative length from its 位置1 end to each node
 * along its 途径 route, and pairs those lengths with the nodes named by the wire's shortcut rows.
 * Two tables come from sourceContent and are each filtered once and cached: segment lengths (rows
 * whose 块名 is 节点长度) and shortcut rows (non-empty 短路线号). wireContent supplies the per-wire rows.
 * The two-argument StripDist hands the summing and optional scaling to _path_node_dist. The
 * one-argument overload also walks the route from both ends to the nearest shortcut node, then
 * adds all margins onto the last node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Fenbevia;

namespace Wire
{
    public class WirePath
    {
        /// <summary>
        /// Rows read by both extractors below; must be set before the first StripDist call, since
        /// both extracted tables are cached from it.
        /// </summary>
        public StringTable sourceContent
        {
            get;
            set;
        }

        /// <summary>
        /// Per-wire rows, looked up by their 线号 field; the first matching row is used.
        /// </summary>
        public StringTable wireContent
        {
            get;
            set;
        }

        /// <summary>
        /// Filled on first use and never refreshed, so later changes to sourceContent are not seen.
        /// </summary>
        private StringTable _nodeDists = null;

        /// <summary>
        /// 解析出所有的节点长度
        /// </summary>
        /// <returns>

        ///     - 五个属性：E1,E2,L,S,一跳
        /// </returns>
        private StringTable _extract_nodeDists()
        {
            if (_nodeDists != null)
                return _nodeDists;
            _nodeDists = new StringTable(
                sourceContent.FindAll(p => p.Keys.Contains("块名") && p["块名"] == "节点长度"));

            return _nodeDists;
        }

        /// <summary>
        /// Returns each route node's distance from 位置1 as a string, or null when 途径 is missing or
        /// empty or either position is absent. Example: 途径 2-R103-109 with 位置2 = 2 is reversed to
        /// 109,R103,2; segment lengths 100 and 50 give R103=100 and 2=150, and 109 (位置1) is added
        /// as 0.0. With Flag "scale", 比例余量 30 gives rate 30/150 = 0.2, so 120 and 180; 加余量1 5 gives
        /// 125 and 185; 加余量2 10 raises only 2 to 195.
        /// </summary>
        private static StringPair
            _path_node_dist(StringPair wireDescrib, StringTable nodeDists, string Flag)
        {
            if (!wireDescrib.Keys.Contains("途径") || wireDescrib["途径"] == "" || !wireDescrib.Keys.Contains("位置1") ||
                !wireDescrib.Keys.Contains("位置2"))
            {
                return null;
            }
            var path = Regex.Split(wireDescrib["途径"], "-").ToList();
            //2 - R103 - 109 - 8 - 105 - 13 - 107 - 9（9 - 107 - 13 - 105 - 8 - 109 - R103 - 2）
            if (wireDescrib["位置2"] == path[0])
            {
                // Reversing when the route starts at 位置2 makes the running sum grow away from 位置1.
                path.Reverse();
            }
            var pathDists = new Dictionary<string, double>();
            double dist = 0;
            for (int pIdx = 1; pIdx < path.Count; pIdx++)
            {
                // A segment row matches in either direction, so one 节点长度 row serves both
                // orientations; the first match wins, and a missing segment throws.
                var nodeDist =
                    nodeDists.Find(p => (p["E1"] == path[pIdx - 1] && p["E2"] == path[pIdx]) || (p["E2"] == path[pIdx - 1] && p["E1"] == path[pIdx]));
                if (nodeDist == null)
                {
                    throw new Exception("电线路径没有找到合适的节点长度");
                }
                double L = double.Parse(nodeDist["L"]);
                dist += L;
                // Keys are node names, so a node that occurs twice in the route makes
                // Dictionary.Add throw.
                pathDists.Add(path[pIdx], dist);

            }
            //比例扩增
            if (Flag == "scale")
            {
                #region scale
                if (wireDescrib.Keys.Contains("比例余量"))
                {
                    double rateExt = double.Parse(wireDescrib["比例余量"]);
                    // 比例余量 is an absolute length turned into a ratio of the whole route, so each
                    // node grows in proportion to its distance and the last node grows by exactly
                    // 比例余量.
                    rateExt = rateExt / dist;
                    pathDists =
                        (from p in pathDists select new KeyValuePair<string, double>(p.Key, p.Value * (1 + rateExt)))
                            .ToDictionary(p => p.Key, p => p.Value);
                }
                if (wireDescrib.Keys.Contains("加余量1"))
                {
                    double extend1 = double.Parse(wireDescrib["加余量1"]);
                    pathDists =
                        (from p in pathDists select new KeyValuePair<string, double>(p.Key, p.Value + extend1)).ToDictionary(p => p.Key, p => p.Value);
                }
                if (wireDescrib.Keys.Contains("加余量2"))
                {
                    string position2 = wireDescrib["位置2"];
                    double extend2 = double.Parse(wireDescrib["加余量2"]);
                    // Only the 位置2 entry gets this margin, and the lookup needs 位置2 to be a key of
                    // pathDists.
                    pathDists[position2] = pathDists[position2] + extend2;
                }
                #endregion
            }
            StringPair dists = new StringPair();
            foreach (var item in pathDists)
            {
                dists.Add(item.Key, item.Value.ToString());

            }
            // 位置1 is the origin; it is added after the loop because the loop starts at index 1.
            dists.Add(wireDescrib["位置1"], "0.0");
            return dists;
        }

        /// <summary>
        /// Returns null when the wire row, the segment rows, the shortcut rows, this wire's
        /// shortcut rows (搭接 equal to wireCode) or either position is missing. The node list is the
        /// E1 of each of this wire's shortcut rows, followed by 位置1 and 位置2 if not already present.
        /// An empty Flag skips the distance calculation and leaves pathDists empty; any other Flag
        /// computes distances, which are scaled only for "scale".
        /// </summary>
        public StringPair
            StripDist(string wireCode, string Flag)
        {
            var nodeDists = _extract_nodeDists();
            //Record shortCuts
            var shortCuts = _extract_shortCuts();

            var wireDescrib = wireContent.Find(p => p.Keys.Contains("线号") && p["线号"] == wireCode);
            if (wireDescrib == null || wireDescrib.Count == 0)
                return null;

            if (nodeDists == null || nodeDists.Count == 0)
                return null;
            if (shortCuts == null || shortCuts.Count == 0)
                return null;

            var drawShortCuts = new StringTable(shortCuts.FindAll(p => p.Keys.Contains("搭接") && p["搭接"] == wireCode));

            if (drawShortCuts == null || drawShortCuts.Count == 0)
                return null;
            var nodes = drawShortCuts.Select(p => p["E1"]).ToList();

            string position1;
            string position2;
            if (wireDescrib.Keys.Contains("位置1") && wireDescrib.Keys.Contains("位置2"))
            {
                position1 = wireDescrib["位置1"];
                position2 = wireDescrib["位置2"];
            }
            else
                return null;

            if (!nodes.Contains(position1)) nodes.Add(position1);
            if (!nodes.Contains(position2)) nodes.Add(position2);

            var pathDists = new StringPair();
            if (Flag != "")
            {
                pathDists = _path_node_dist(wireDescrib, nodeDists, Flag);
            }


            return new StringPair(nodes, pathDists ^ nodes);
        }

        /// <summary>
        /// Handles a wire joined through shortcut nodes: walks the route from each end to the first
        /// shortcut node met, decides whether that node is a tail by checking the routes of the
        /// wires it joins, and throws when both ends are tails. Distances are then summed from 位置1
        /// as in _path_node_dist, but all three margins are added as plain lengths to the last node
        /// only. Returns null when the wire has no shortcut row, no route or no positions.
        /// </summary>
        public StringPair StripDist(string wireCode)
        {
            var nodeDists = this._extract_nodeDists();
            //Record shortCuts
            var shortCuts = this._extract_shortCuts();

            List<string> shortNodes = shortCuts.Select(p => p["E1"]).ToList();//记录了所有的短路线导致的节点
            var shortCut = new StringTable(shortCuts.FindAll(p =>
                p.Keys.Contains("搭接") && p["搭接"] == wireCode));//搜索出现搭接线的搭接线号
            string first_short_node = "";
            string next_node;
            string second_short_node = "";
            string next_node2;
            if (shortCut == null || shortCut.Count == 0)
                return null;

            StringPair wireDescrib = wireContent.Find(p =>
                p.Keys.Contains("线号") && p["线号"] == wireCode);

            // Continues only when the wire row exists with a non-empty route and both positions.
            if (wireDescrib != null && wireDescrib.Keys.Contains("途径") && wireDescrib["途径"] != "" && wireDescrib.Keys.Contains("位置1") &&
                wireDescrib.Keys.Contains("位置2"))
            {
            }
            else
                return null;

            if (wireDescrib == null || wireDescrib.Count == 0)
                return null;

            if (nodeDists == null || nodeDists.Count == 0)
                return null;
            if (shortCuts == null || shortCuts.Count == 0)
                return null;

            var Documents = new List<string>();
            var Documents2 = new List<string>();
            string firstTail = "";
            string secondTail = "";

            // This route is walked in stored order here; the distance loop below orients it to
            // start from 位置1, like _path_node_dist.
            var path = Regex.Split(wireDescrib["途径"], "-", RegexOptions.None).ToList();//分割出途径各个节点
            // Documents ends at the first node, from the stored start, that is the E1 of any
            // shortcut row; if none is, it holds the whole route.
            foreach (var node in path)
            {
                var tnode = node;
                Documents.Add(tnode);
                if (shortNodes.Contains(tnode))//break when tnode equal to the node of wire cut
                {
                    break;
                }
            }

            // The route is walked again from its original last node.
            path.Reverse();
            // Documents2 is built the same way from the stored route's last node.
            foreach (var node in path)
            {
                var tnode = node;
                Documents2.Add(tnode);
                if (shortNodes.Contains(tnode))//break when tnode equal to the node of wire cut
                {
                    break;
                }
            }
            first_short_node = Documents.Last();
            //spilt wires with yellow joints into all its wire codes
            StringPair drawshortCut = shortCuts.Find(p => p.Keys.Contains("E1") && p["E1"] == first_short_node);
            // 短路线号 lists the joined wire codes separated by "/", e.g. A/B gives A and B; each is
            // looked up in wireContent and its route split into nodes.
            List<string> wirecode_collect = Regex.Split(drawshortCut["短路线号"], "/").ToList();
            StringTable target_wirecollection = new StringTable();

            foreach (var wire in wirecode_collect)
            {
                StringPair wireDescribTemp = wireContent.Find(p =>
                    p.Keys.Contains("线号") && p["线号"] == wire);
                target_wirecollection.Add(wireDescribTemp);
            }
            List<List<string>> pathcount = target_wirecollection.Select(p => Regex.Split(p["途径"], "-").ToList())
                .ToList();//each wire has own path cost


            // The node walked just before the shortcut node; empty when the walk stopped at its
            // first node.
            next_node = Documents.Count > 1 ? Documents[Documents.Count - 2] : "";
            // The first shortcut node counts as a tail only if some joined wire's route passes
            // through the node before it.
            if (pathcount.FindAll(p => p.Contains(next_node)).Count > 0)
            {
                firstTail = first_short_node; //find the target node postion e1
            }


            second_short_node = Documents2.Last();
            //spilt wires with yellow joints into all its wire codes
            StringPair drawshortCut2 = shortCuts.Find(p => p.Keys.Contains("E1") && p["E1"] == second_short_node);
            List<string> wirecode_collect2 = Regex.Split(drawshortCut2["短路线号"], "/").ToList();
            StringTable target_wirecollection2 = new StringTable();

            foreach (var wire in wirecode_collect2)
            {
                StringPair wireDescribTemp = wireContent.Find(p =>
                    p.Keys.Contains("线号") && p["线号"] == wire);
                target_wirecollection2.Add(wireDescribTemp);
            }
            List<List<string>> pathcount2 = target_wirecollection2.Select(p => Regex.Split(p["途径"], "-").ToList())
                .ToList();//each wire has own path cost


            next_node2 = Documents2.Count > 1 ? Documents2[Documents2.Count - 2] : "";
            if (pathcount2.FindAll(p => p.Contains(next_node2)).Count > 0)
            {
                secondTail = second_short_node; //find the target node postion e1
            }

            // Example: route 2-R103-109-8-105 with shortcut nodes R103 and 8; the forward walk
            // stops at R103 after 2, the backward walk stops at 8 after 105, and if joined wires'
            // routes contain 2 and 105, both tails are set and this throws.
            if (firstTail != "" && secondTail != "")
            {
                throw new System.SystemException("搭接线存在两个尾部导致无法结算各节点长度，请检查！");
            }


            double rateExt1 = 0;
            if (wireDescrib.Keys.Contains("比例余量") && Convert.ToDouble(wireDescrib["比例余量"]) != 0)
            {
                rateExt1 += Convert.ToDouble(wireDescrib["比例余量"]);
            }

            if (wireDescrib.Keys.Contains("加余量1") && Convert.ToDouble(wireDescrib["加余量1"]) != 0)
            {
                rateExt1 += Convert.ToDouble(wireDescrib["加余量1"]);
            }

            if (wireDescrib.Keys.Contains("加余量2") && Convert.ToDouble(wireDescrib["加余量2"]) != 0)
            {
                rateExt1 += Convert.ToDouble(wireDescrib["加余量2"]);
            }
            // Only this wire's own shortcut nodes form the result list; unlike the two-argument
            // overload, 位置1 and 位置2 are not appended.
            var nodes = shortCut.Select(p => p["E1"]).ToList();

            // Lengths are accumulated away from 位置1.
            if (path[0] == wireDescrib["位置2"])
            {
                // At this point path is in reversed stored order, so the test compares 位置2 with
                // the stored route's last node.
                path.Reverse();
            }
            var extendedDists = new Dictionary<string, double>();
            double extendedDist = 0;
            for (int pIdx = 1; pIdx < path.Count; pIdx++)
            {
                var nodeDist =
                    nodeDists.Find(p => (p["E1"] == path[pIdx - 1] && p["E2"] == path[pIdx]) ||
                                        (p["E2"] == path[pIdx - 1] && p["E1"] == path[pIdx]));
                if (nodeDist == null)
                {
                    throw new Exception("电线路径没有找到合适的节点长度");
                }
                double L = double.Parse(nodeDist["L"]);
                extendedDist += L;
                // The summed margin lands only on the final node of the route.
                if (pIdx == path.Count - 1)
                {
                    extendedDist += rateExt1;
                }

                // Example: segments 100 and 50 with margins totalling 45 give 100 for the middle
                // node and 195 for the last.
                extendedDists.Add(path[pIdx], extendedDist);
            }

            StringPair dists = new StringPair();
            foreach (var item in extendedDists)
            {
                dists.Add(item.Key, item.Value.ToString());
            }

            // 位置1 is the origin with distance 0.
            dists.Add(wireDescrib["位置1"], "0.0");
            return new StringPair(nodes, dists ^ nodes);
        }

        /// <summary>
        /// Cached like _nodeDists: filled on first use and never refreshed.
        /// </summary>
        private StringTable _shortCuts = null;

        /// <summary>
        /// 记录dwg中标记因有硬替换而导致的断线
        /// </summary>
        /// <returns>

        ///     - 列名:"特征".相连的两条"线号"，"短路线号"
        /// </returns>
        private StringTable _extract_shortCuts()
        {
            if (_shortCuts != null)
                return _shortCuts;

            // Each shortcut row is located by its E1 node in the lookups above.
            _shortCuts = new StringTable(
                sourceContent.FindAll(p =>
                    p.Keys.Contains("短路线号") && p["短路线号"] != ""));

            return _shortCuts;
        }

    }
}
