// Replacement for the outside pathLib component (a COM server, path.dll) that Wire calls:
// Fenbevia.SubRegion uses it to find the closed regions formed by line segments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace pathLib
{
    /// <summary>
    /// Planar arrangement of segments. caculate_region splits the segments at their crossings and
    /// touches, drops dangling pieces, and keeps the outer boundary of every bounded face as a
    /// region (holes are not cut out, so a region drawn inside another lies in both).
    /// A region is a flat array x0,y0,x1,y1,... going counter-clockwise, first point not repeated.
    /// </summary>
    [ComVisible(true)]
    [Guid("EDCF7CA4-7FCA-43DE-8D57-6AC27728CBE3")]
    public class Arrange
    {
        const double Tol = 1e-7; // points closer than this are one vertex
        readonly List<double[]> segs = new List<double[]>();
        readonly List<double[]> regions = new List<double[]>();
        readonly List<double> xs = new List<double>(), ys = new List<double>();
        readonly Dictionary<(long, long), List<int>> cells = new Dictionary<(long, long), List<int>>();

        public void add_segment(double x1, double y1, double x2, double y2)
        {
            segs.Add(new[] { x1, y1, x2, y2 });
        }

        public int get_region_count() { return regions.Count; }

        public double[] get_region(int index) { return (double[])regions[index].Clone(); }

        /// <summary>Indexes of all regions that contain the point (even-odd rule).</summary>
        public int[] locate_region_indexs(double x, double y)
        {
            var ret = new List<int>();
            for (int r = 0; r < regions.Count; r++)
            {
                double[] p = regions[r];
                int n = p.Length / 2;
                bool inside = false;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    double xi = p[2 * i], yi = p[2 * i + 1], xj = p[2 * j], yj = p[2 * j + 1];
                    if ((yi > y) != (yj > y) && x < xj + (y - yj) * (xi - xj) / (yi - yj)) inside = !inside;
                }
                if (inside) ret.Add(r);
            }
            return ret.ToArray();
        }

        public void caculate_region()
        {
            regions.Clear(); xs.Clear(); ys.Clear(); cells.Clear();
            var s = segs.Where(g => Math.Abs(g[2] - g[0]) + Math.Abs(g[3] - g[1]) > Tol).ToList();
            // split parameters along each segment
            var ts = s.Select(g => new List<double> { 0, 1 }).ToList();
            for (int i = 0; i < s.Count; i++)
                for (int j = i + 1; j < s.Count; j++)
                    Cross(s[i], s[j], ts[i], ts[j]);
            // edges between consecutive split points
            var edges = new HashSet<(int, int)>();
            for (int i = 0; i < s.Count; i++)
            {
                double[] g = s[i];
                int prev = -1;
                foreach (double t in ts[i].OrderBy(t => t))
                {
                    int v = Vertex(g[0] + t * (g[2] - g[0]), g[1] + t * (g[3] - g[1]));
                    if (prev >= 0 && prev != v) edges.Add(prev < v ? (prev, v) : (v, prev));
                    prev = v;
                }
            }
            var adj = Enumerable.Range(0, xs.Count).Select(k => new List<int>()).ToList();
            foreach (var e in edges) { adj[e.Item1].Add(e.Item2); adj[e.Item2].Add(e.Item1); }
            // drop dangling pieces (the ends that stick out past a crossing)
            var stack = new Stack<int>(Enumerable.Range(0, adj.Count).Where(v => adj[v].Count == 1));
            while (stack.Count > 0)
            {
                int v = stack.Pop();
                if (adj[v].Count != 1) continue;
                int w = adj[v][0];
                adj[v].Clear(); adj[w].Remove(v);
                if (adj[w].Count == 1) stack.Push(w);
            }
            for (int v = 0; v < adj.Count; v++)
            {
                int vv = v;
                adj[v] = adj[v].OrderBy(w => Math.Atan2(ys[w] - ys[vv], xs[w] - xs[vv])).ToList();
            }
            // walk every directed edge once, keeping the face on the left
            var seen = new HashSet<(int, int)>();
            for (int a = 0; a < adj.Count; a++)
                foreach (int b0 in adj[a])
                {
                    if (seen.Contains((a, b0))) continue;
                    var cyc = new List<int>();
                    int u = a, v = b0;
                    while (seen.Add((u, v)))
                    {
                        cyc.Add(u);
                        List<int> nb = adj[v];
                        int w = nb[(nb.IndexOf(u) - 1 + nb.Count) % nb.Count];
                        u = v; v = w;
                    }
                    double area2 = 0;
                    for (int i = 0; i < cyc.Count; i++)
                    {
                        int p = cyc[i], q = cyc[(i + 1) % cyc.Count];
                        area2 += xs[p] * ys[q] - xs[q] * ys[p];
                    }
                    if (area2 > Tol * Tol)
                        regions.Add(cyc.SelectMany(k => new[] { xs[k], ys[k] }).ToArray());
                }
        }

        static double CrossP(double ax, double ay, double bx, double by) { return ax * by - ay * bx; }

        /// <summary>Adds to ta and tb the parameters where segments a and b meet or overlap.</summary>
        static void Cross(double[] a, double[] b, List<double> ta, List<double> tb)
        {
            if (Math.Max(a[0], a[2]) < Math.Min(b[0], b[2]) - Tol || Math.Max(b[0], b[2]) < Math.Min(a[0], a[2]) - Tol
                || Math.Max(a[1], a[3]) < Math.Min(b[1], b[3]) - Tol || Math.Max(b[1], b[3]) < Math.Min(a[1], a[3]) - Tol) return;
            double rx = a[2] - a[0], ry = a[3] - a[1], sx = b[2] - b[0], sy = b[3] - b[1];
            double qx = b[0] - a[0], qy = b[1] - a[1];
            double la = Math.Sqrt(rx * rx + ry * ry), lb = Math.Sqrt(sx * sx + sy * sy);
            double d = CrossP(rx, ry, sx, sy);
            if (Math.Abs(d) > 1e-12 * la * lb)
            {
                double t = CrossP(qx, qy, sx, sy) / d, u = CrossP(qx, qy, rx, ry) / d;
                double ea = Tol / la, eb = Tol / lb;
                if (t >= -ea && t <= 1 + ea && u >= -eb && u <= 1 + eb)
                {
                    ta.Add(Math.Min(1, Math.Max(0, t)));
                    tb.Add(Math.Min(1, Math.Max(0, u)));
                }
                else
                {
                    // an end that lies on the other segment within Tol (near-parallel touches)
                    OnSeg(a, b[0], b[1], ta); OnSeg(a, b[2], b[3], ta);
                    OnSeg(b, a[0], a[1], tb); OnSeg(b, a[2], a[3], tb);
                }
            }
            else if (Math.Abs(CrossP(qx, qy, rx, ry)) <= Tol * la)
            {
                // collinear: each splits at the other's ends that fall inside it
                OnSeg(a, b[0], b[1], ta); OnSeg(a, b[2], b[3], ta);
                OnSeg(b, a[0], a[1], tb); OnSeg(b, a[2], a[3], tb);
            }
        }

        static void OnSeg(double[] g, double x, double y, List<double> ts)
        {
            double rx = g[2] - g[0], ry = g[3] - g[1], l2 = rx * rx + ry * ry;
            double t = ((x - g[0]) * rx + (y - g[1]) * ry) / l2;
            if (t <= 0 || t >= 1) return;
            double dx = g[0] + t * rx - x, dy = g[1] + t * ry - y;
            if (dx * dx + dy * dy <= Tol * Tol) ts.Add(t);
        }

        /// <summary>Index of the vertex at (x, y), merging points closer than Tol.</summary>
        int Vertex(double x, double y)
        {
            long cx = (long)Math.Floor(x / Tol), cy = (long)Math.Floor(y / Tol);
            for (long i = cx - 1; i <= cx + 1; i++)
                for (long j = cy - 1; j <= cy + 1; j++)
                    if (cells.TryGetValue((i, j), out var l))
                        foreach (int k in l)
                            if (Math.Abs(xs[k] - x) <= Tol && Math.Abs(ys[k] - y) <= Tol) return k;
            xs.Add(x); ys.Add(y);
            if (!cells.TryGetValue((cx, cy), out var c)) cells[(cx, cy)] = c = new List<int>();
            c.Add(xs.Count - 1);
            return xs.Count - 1;
        }
    }
}
