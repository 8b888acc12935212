// Replacement for the outside pathLib component (a COM server, path.dll) that Wire calls:
// Wire.SheathPathPool uses it for shortest paths between the nodes of a sheath.
using System.Collections.Generic;
using System.Linq;

namespace pathLib
{
    /// <summary>Directed weighted graph with Dijkstra shortest paths.</summary>
    public class graphic
    {
        readonly Dictionary<string, Dictionary<string, double>> adj = new Dictionary<string, Dictionary<string, double>>();

        Dictionary<string, double> Node(string name)
        {
            if (!adj.TryGetValue(name, out var n)) adj[name] = n = new Dictionary<string, double>();
            return n;
        }

        /// <summary>Adds the edge from -> to; of two edges between the same nodes the shorter is kept.</summary>
        public void Add_edge(string from, string to, double length)
        {
            var n = Node(from);
            Node(to);
            if (!n.TryGetValue(to, out var old) || length < old) n[to] = length;
        }

        /// <summary>Declares a node (one with no edge is simply unreachable).</summary>
        public void Add_end(string name) { Node(name); }

        /// <summary>
        /// The node names of the shortest path from -> to, separated by single spaces, e.g. "A B D";
        /// "from" alone when from == to; "" when there is no path or a node is unknown.
        /// </summary>
        public string Find_path(string from, string to)
        {
            if (from == null || to == null || !adj.ContainsKey(from) || !adj.ContainsKey(to)) return "";
            var dist = new Dictionary<string, double> { { from, 0 } };
            var prev = new Dictionary<string, string>();
            var done = new HashSet<string>();
            while (true)
            {
                string u = null;
                foreach (var kv in dist)
                    if (!done.Contains(kv.Key) && (u == null || kv.Value < dist[u])) u = kv.Key;
                if (u == null) return "";
                if (u == to) break;
                done.Add(u);
                foreach (var e in adj[u])
                    if (!done.Contains(e.Key) && (!dist.TryGetValue(e.Key, out var d) || dist[u] + e.Value < d))
                    {
                        dist[e.Key] = dist[u] + e.Value;
                        prev[e.Key] = u;
                    }
            }
            var path = new List<string> { to };
            while (path[path.Count - 1] != from) path.Add(prev[path[path.Count - 1]]);
            path.Reverse();
            return string.Join(" ", path);
        }
    }
}
