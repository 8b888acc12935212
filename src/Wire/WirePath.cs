/*
 * Computes, for one wire in a harness, how far along its route each node lies. Segment lengths and
 * splice records come from sourceContent, and wire rows come from wireContent. The segment rows
 * (块名 equal to 节点长度) and splice rows (non-empty 短路线号) are filtered once and cached in _nodeDists
 * and _shortCuts, so later changes to sourceContent are not seen. Both StripDist overloads find
 * the wire by 线号 and collect the splice nodes whose 搭接 names it. They then sum segment lengths
 * along its dash-separated 途径, with 位置1 at zero; the first overload skips this when Flag is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Wire
{
    /// <summary>
    /// 描述线束中每条导线所经过的节点
    /// </summary>
    public class WirePath
    {
        public Fenbevia.StringTable sourceContent { get; set; } // 节点集合
        public Fenbevia.StringTable wireContent { get; set; }   // 线束集合

        private Fenbevia.StringTable _nodeDists;
        private Fenbevia.StringTable _shortCuts;

        private Fenbevia.StringTable _extract_nodeDists()
        {
            if (_nodeDists != null)
            {
                return _nodeDists;
            }
            // An empty result is cached as well, since only null triggers a rebuild.
            _nodeDists = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("块名") && p["块名"] == "节点长度"));
            return _nodeDists;
        }

        private Fenbevia.StringTable _extract_shortCuts()
        {
            if (_shortCuts != null)
            {
                return _shortCuts;
            }

            _shortCuts = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号") && p["短路线号"] != ""));
            return _shortCuts;

        }


        /// <summary>
        /// Returns each node's cumulative length from 位置1 as text, or null when the row lacks 途径,
        /// 位置1 or 位置2. For example, 途径 "A-B-C" with 位置1 A and segment L values of 100 for A-B and
        /// 50 for B-C gives B 100, C 150 and A 0.0.
        /// </summary>
        private static Fenbevia.StringPair _path_node_dist(Fenbevia.StringPair wireDescrib, Fenbevia.StringTable nodeDists, string Flag)
        {
            if (!(wireDescrib.Keys.Contains("途径") && wireDescrib["途径"] != "" && wireDescrib.Keys.Contains("位置1") && wireDescrib.Keys.Contains("位置2")))
            {
                return null;
            }
            List<string> nodes = Regex.Split(wireDescrib["途径"], "-").ToList();

            // A path written starting from 位置2 is reversed, so the walk starts from the other end.
            if (wireDescrib["位置2"] == nodes[0])
            {
                nodes.Reverse();
            }

            Dictionary<string, double> nodesd = new Dictionary<string, double>();

            double current_length = 0.0;
            // 从起始点开始，用其坐标两两相减，算出距离
            for (int i = 1; i < nodes.Count; i++)
            {
                string first = nodes[i - 1];
                string last = nodes[i];
                // Segment rows match in either direction and the first match wins; a missing
                // segment aborts the whole calculation.
                Fenbevia.StringPair pair = nodeDists.Find(p => ((p["E1"] == first && p["E2"] == last) || (p["E2"] == first && p["E1"] == last)));
                if (pair == null)
                {
                    throw new Exception("电线路径没有找到合适的节点长度");
                }
                double d = double.Parse(pair["L"]);
                current_length += d;
                // 将两点之间的节点代码记录下来，走一次
                nodesd.Add(nodes[i], current_length);
            }

            if (Flag == "scale")
            {
                if (wireDescrib.Keys.Contains("比例余量"))
                {
                    //比例余量修正
                    double rateExt = double.Parse(wireDescrib["比例余量"]);
                    // The margin is spread in proportion to length, so the last node gains exactly
                    // 比例余量. With a total of 150 and 比例余量 15 the factor is 1.1, giving B 110 and C
                    // 165.
                    rateExt = rateExt / current_length;
                    nodesd = (from p in nodesd
                              let new_kv_pair = new KeyValuePair<string, double>(p.Key, p.Value * (1.0 + rateExt))
                              select new_kv_pair)
                              .ToDictionary(p => p.Key, p => p.Value);

                }

                if (wireDescrib.Keys.Contains("加余量1"))
                {
                    //加余量1修正
                    double extend1 = double.Parse(wireDescrib["加余量1"]);
                    // A flat margin is added to every node after the start; 位置1 is added only
                    // later and stays at 0.0.
                    nodesd = (from p in nodesd
                              let new_kv_pair = new KeyValuePair<string, double>(p.Key, p.Value + extend1)
                              select new_kv_pair)
                              .ToDictionary(p => p.Key, p => p.Value);

                }

                if (wireDescrib.Keys.Contains("加余量2"))
                {
                    //加余量2修正
                    string end_node = wireDescrib["位置2"];
                    double extend2 = double.Parse(wireDescrib["加余量2"]);
                    // The second margin goes only to the 位置2 entry, which must lie on the path
                    // past the start or the indexer throws.
                    nodesd[end_node] = nodesd[end_node] + extend2;
                }
            }

            Fenbevia.StringPair result = new Fenbevia.StringPair();
            foreach (KeyValuePair<string, double> kv in nodesd)
            {
                result.Add(kv.Key, kv.Value.ToString());
            }
            result.Add(wireDescrib["位置1"], "0.0");

            return result;
        }

        /// <summary>
        /// Returns null when the wire row, the segment rows, the splice rows naming this wire or
        /// either end position is missing. Flag is passed on to _path_node_dist, and an empty Flag
        /// skips the length calculation and leaves dist empty.
        /// </summary>
        public Fenbevia.StringPair StripDist(string wireCode, string Flag)
        {
            Fenbevia.StringTable nodeDists = _extract_nodeDists();
            Fenbevia.StringTable shortcuts = _extract_shortCuts();

            Fenbevia.StringPair route = wireContent.Find(p => p.Keys.Contains("线号") && p["线号"] == wireCode);

            if (route == null || route.Count == 0)
            {
                return null;
            }

            if (nodeDists == null || nodeDists.Count == 0)
            {
                return null;
            }


            if (shortcuts == null || shortcuts.Count == 0)
            {
                return null;
            }

            Fenbevia.StringTable pre = new Fenbevia.StringTable(shortcuts.FindAll(p => p.Keys.Contains("搭接") && p["搭接"] == wireCode));
            if (pre == null || pre.Count == 0)
            {
                return null;
            }

            // The node list holds this wire's splice nodes, followed by 位置1 and 位置2 where they are
            // not already listed.
            List<string> ps = pre.Select(p => p["E1"]).ToList();
            string n1, n2;
            if (route.Keys.Contains("位置1") && route.Keys.Contains("位置2"))
            {
                n1 = route["位置1"];
                n2 = route["位置2"];
            }
            else
            {
                return null;
            }

            if (!ps.Contains(n1))
            {
                ps.Add(n1);
            }
            if (!ps.Contains(n2))
            {
                ps.Add(n2);
            }

            Fenbevia.StringPair dist = new Fenbevia.StringPair();

            if (Flag != "")
            {
                // dist is null here when the route has no 途径 or an empty one.
                dist = _path_node_dist(route, nodeDists, Flag);
            }

            return new Fenbevia.StringPair(ps, dist ^ ps);
        }
        /// <summary>
        /// Computes node lengths for a wire joined at splices by measuring the full route from 位置1
        /// and adding every margin to the final node. The returned pair is built from the splice
        /// nodes listed for this wire and those lengths.
        /// </summary>
        public Fenbevia.StringPair StripDist(string wireCode)
        {
            // 从sourceContent搜寻节点和座位长度
            Fenbevia.StringTable nodeDists = _extract_nodeDists();
            Fenbevia.StringTable shortcuts = _extract_shortCuts();

            // 节点对应的短路线
            List<string> m_start_point = shortcuts.Select(p => p["E1"]).ToList();
            Fenbevia.StringTable pre = new Fenbevia.StringTable(shortcuts.FindAll(p => p.Keys.Contains("搭接") && p["搭接"] == wireCode));
            if (pre == null || pre.Count == 0)
            {
                return null;
            }
            // 寻找该线束所在的线束描述信息
            Fenbevia.StringPair route = wireContent.Find(p => p.Keys.Contains("线号") && p["线号"] == wireCode);

            // Returns null when the wire row is missing or lacks 途径, 位置1 or 位置2; both this check
            // and the splice check above come before any path walking.
            if (route == null || !(route.Keys.Contains("途径") && route["途径"] != "" && route.Keys.Contains("位置1") && route.Keys.Contains("位置2")))
            {
                return null;
            }

            if (route == null || route.Count == 0)
            {
                return null;
            }

            if (nodeDists == null || nodeDists.Count == 0)
            {
                return null;
            }


            if (shortcuts == null || shortcuts.Count == 0)
            {
                return null;
            }
            List<string> cutStartPoint = new List<string>();
            List<string> cutEndPoint = new List<string>();

            string first_cutStartPoint = "";
            string second_cutStartPoint = "";

            List<string> nodes = Regex.Split(route["途径"], "-", RegexOptions.None).ToList();

            // start_node为起点， end_node为终点
            foreach (string node in nodes)
            {
                // cutStartPoint collects nodes from the path start up to and including the first
                // splice node met; if no node on the path is a splice node, it holds the whole
                // path.
                cutStartPoint.Add(node);

                if (m_start_point.Contains(node))
                {
                    break;
                }
            }
            // After this reversal, cutEndPoint collects nodes the same way from the path's far
            // end.
            nodes.Reverse();
            foreach (string node in nodes)
            {
                cutEndPoint.Add(node);

                if (m_start_point.Contains(node))
                {
                    break;
                }
            }
            // Lengths below are accumulated away from 位置1, as in _path_node_dist.
            if (nodes[0] == route["位置2"])
            {
                // nodes is still reversed from 途径 at this point. A path written 位置1 first now
                // starts at 位置2 and is turned back, while a path written 位置2 first already starts
                // at 位置1.
                nodes.Reverse();
            }

            // 获得第一个短接点（就是最靠近起点的点）
            string first_short_node = cutStartPoint.Last();
            // The splice row is found by its E1 node. Its 短路线号 holds the joined wire codes
            // separated by slashes, and each code must have a row with 途径 in wireContent.
            Fenbevia.StringPair first_cuts = shortcuts.Find(p => p.Keys.Contains("E1") && p["E1"] == first_short_node);

            List<string> first_node_wires = Regex.Split(first_cuts["短路线号"], "/").ToList();
            Fenbevia.StringTable pre_cuts_wires = new Fenbevia.StringTable();
            foreach (string wire in first_node_wires)
            {
                Fenbevia.StringPair pre_cuts_wire = wireContent.Find(p => p.Keys.Contains("线号") && p["线号"] == wire);
                pre_cuts_wires.Add(pre_cuts_wire);
            }
            List<List<string>> first_nodes = pre_cuts_wires.Select(p => Regex.Split(p["途径"], "-").ToList()).ToList();

            // next_node is the node just before the splice on the start side; when the splice is
            // the first node of the path, there is no such node.
            string next_node = cutStartPoint.Count > 1 ? cutStartPoint[cutStartPoint.Count - 2] : "";
            if (first_nodes.FindAll(p => p.Contains(next_node)).Count > 0)
            {
                first_cutStartPoint = first_short_node;
            }

            // 获得第二个短接点（就是最靠近终点的点）
            string second_short_node = cutEndPoint.Last();
            Fenbevia.StringPair second_cuts = shortcuts.Find(p => p.Keys.Contains("E1") && p["E1"] == second_short_node);

            List<string> second_node_wires = Regex.Split(second_cuts["短路线号"], "/").ToList();
            Fenbevia.StringTable post_cuts_wires = new Fenbevia.StringTable();
            foreach (string wire in second_node_wires)
            {
                Fenbevia.StringPair post_cuts_wire = wireContent.Find(p => p.Keys.Contains("线号") && p["线号"] == wire);
                post_cuts_wires.Add(post_cuts_wire);
            }
            List<List<string>> second_nodes = post_cuts_wires.Select(p => Regex.Split(p["途径"], "-").ToList()).ToList();

            // The far side repeats the same test, using the node between the splice and the far
            // end of the path.
            string next_node2 = cutEndPoint.Count > 1 ? cutEndPoint[cutEndPoint.Count - 2] : "";
            if (second_nodes.FindAll(p => p.Contains(next_node2)).Count > 0)
            {
                second_cutStartPoint = second_short_node;
            }

            // A splice counts as a tail when a wire joined at it also runs through the node before
            // it on this route; tails at
            // both ends leave no single direction to measure from.
            if (first_cutStartPoint != "" && second_cutStartPoint != "")
            {
                throw new System.SystemException("搭接线存在两个尾部导致无法结算各节点长度，请检查！");
            }

            // All three margins are summed and added only to the last node. With a total of 150,
            // 比例余量 15 and 加余量1 5, the last node gets 170 while the others keep their raw lengths.
            // Unlike _path_node_dist, 比例余量 is not spread in proportion here.
            double extend = 0.0;
            {
                if (route.Keys.Contains("比例余量") && Convert.ToDouble(route["比例余量"]) != 0)
                {
                    extend += Convert.ToDouble(route["比例余量"]);
                }
                if (route.Keys.Contains("加余量1") && Convert.ToDouble(route["加余量1"]) != 0)
                {
                    extend += Convert.ToDouble(route["加余量1"]);
                }
                if (route.Keys.Contains("加余量2") && Convert.ToDouble(route["加余量2"]) != 0)
                {
                    extend += Convert.ToDouble(route["加余量2"]);
                }
            }

            List<string> shortcutsNodes = pre.Select(p => p["E1"]).ToList();
            {
                //接着计算本线束的长度
                //这里将整条线束的长度计算了进去
                //而有些线束的走向是反方向的

                Dictionary<string, double> nodesd = new Dictionary<string, double>();

                double current_length = 0.0;
                // 从起始点开始，用其坐标两两相减，算出距离
                for (int i = 1; i < nodes.Count; i++)
                {
                    string first = nodes[i - 1];
                    string last = nodes[i];
                    // Same segment lookup as _path_node_dist: rows match in either direction, and
                    // a missing segment throws.
                    Fenbevia.StringPair pair = nodeDists.Find(p => ((p["E1"] == first && p["E2"] == last) || (p["E2"] == first && p["E1"] == last)));
                    if (pair == null)
                    {
                        throw new Exception("电线路径没有找到合适的节点长度");
                    }
                    double d = double.Parse(pair["L"]);
                    current_length += d;

                    if (i == nodes.Count() - 1)
                    {
                        current_length += extend;
                    }

                    nodesd.Add(nodes[i], current_length);
                }
                {
                    Fenbevia.StringPair result = new Fenbevia.StringPair();
                    foreach (KeyValuePair<string, double> kv in nodesd)
                    {
                        result.Add(kv.Key, kv.Value.ToString());
                    }
                    result.Add(route["位置1"], "0.0");

                    Fenbevia.StringPair two_dist = result;

                    // Unlike the two-argument overload, 位置1 and 位置2 are not added to the node list
                    // here.
                    return new Fenbevia.StringPair(shortcutsNodes, two_dist ^ shortcutsNodes);

                }
            }
        }
    
    }

}
