// Replacement for the outside COM component ShortGroupComLib
// (ShortGroupCom_32/x64.dll, CLSID B49859B7-5AC9-4608-92DB-08CB19B53272) that
// Wire.ShortGroupBase._one_group_info calls to lay out one short group as a tree.
// Input (PutString, in order): x, y of the group's point, then for each short point four
// strings: code ("E1" or "E1-孔位"), left wires "a/b", right wires "c", splice segments "W-0/W-1".
// Output (GetString(i), i < GetSize()): "name\tparent\tx\ty\tz", one node each; the root has
// parent "". A wire listed by two short points links them (no node of its own); any other
// wire is a leaf under its short point, on its side. Root = first short point, at (x, y).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace ShortGroupComLib
{
    [ComVisible(true)]
    [Guid("B49859B7-5AC9-4608-92DB-08CB19B53272")]
    public class ShortGroupArrange
    {
        public const double Column = 30, Row = 10;
        readonly List<string> input = new List<string>();
        readonly List<string> output = new List<string>();

        class Node
        {
            public string Name, Parent = "";
            public int Splice = -1, Side;       // Side: -1 left, +1 right, 0 root
            public double X, Y;
            public List<Node> Kids = new List<Node>();
            public double Weight { get { return Kids.Count == 0 ? 1 : Kids.Sum(k => k.Weight); } }
        }

        public void PutString(string s) { input.Add(s ?? ""); }
        public int GetSize() { return output.Count; }
        public string GetString(int i) { return output[i]; }

        static List<string> Split(string s) { return (s ?? "").Split('/').Where(w => w != "").ToList(); }

        public void DoArrange()
        {
            output.Clear();
            double x, y;
            if (input.Count < 6 || (input.Count - 2) % 4 != 0
                || !double.TryParse(input[0], NumberStyles.Float, CultureInfo.CurrentCulture, out x)
                || !double.TryParse(input[1], NumberStyles.Float, CultureInfo.CurrentCulture, out y))
                return;
            var codes = new List<string>(); var left = new List<List<string>>(); var right = new List<List<string>>();
            for (int i = 2; i + 3 < input.Count; i += 4)
            {
                codes.Add(input[i]); left.Add(Split(input[i + 1])); right.Add(Split(input[i + 2]));
            }
            Func<string, int, List<int>> owners = (w, self) => Enumerable.Range(0, codes.Count)
                .Where(k => k != self && (left[k].Contains(w) || right[k].Contains(w))).ToList();
            var placed = new HashSet<int>();
            var nodes = new List<Node>();
            double top = y;
            for (int r = 0; r < codes.Count; r++)
            {
                if (placed.Contains(r)) continue;
                var root = new Node { Name = codes[r], Splice = r };
                placed.Add(r);
                var queue = new Queue<Node>(); queue.Enqueue(root);
                while (queue.Count > 0)
                {
                    Node n = queue.Dequeue(); nodes.Add(n);
                    int k = n.Splice;
                    if (k < 0) continue;
                    foreach (int side in new[] { -1, 1 })
                        foreach (string w in side < 0 ? left[k] : right[k])
                        {
                            List<int> other = owners(w, k);
                            int childSide = n.Side == 0 ? side : n.Side;
                            if (other.Count == 0)
                                n.Kids.Add(new Node { Name = w, Parent = n.Name, Side = childSide });
                            else
                                foreach (int o in other.Where(o => !placed.Contains(o)))
                                {
                                    placed.Add(o);
                                    var c = new Node { Name = codes[o], Parent = n.Name, Splice = o, Side = childSide };
                                    n.Kids.Add(c); queue.Enqueue(c);
                                }
                        }
                    foreach (Node leaf in n.Kids.Where(c => c.Splice < 0)) nodes.Add(leaf);
                }
                double height = Math.Max(root.Kids.Where(c => c.Side < 0).Sum(c => c.Weight), root.Kids.Where(c => c.Side > 0).Sum(c => c.Weight));
                root.X = x; root.Y = top;
                Place(root);
                top -= Math.Max(1, height) * Row + Row;
            }
            foreach (Node n in nodes)
                output.Add(n.Name + "\t" + n.Parent + "\t" + n.X.ToString() + "\t" + n.Y.ToString() + "\t0");
        }

        static void Place(Node n)
        {
            foreach (int side in new[] { -1, 1 })
            {
                List<Node> group = n.Kids.Where(c => c.Side == side || (n.Side != 0 && side == n.Side)).Distinct().ToList();
                if (n.Side != 0 && side != n.Side) continue;
                double total = group.Sum(c => c.Weight);
                double cursor = n.Y + (total - 1) * Row / 2;
                foreach (Node c in group)
                {
                    c.X = n.X + side * Column;
                    c.Y = cursor - (c.Weight - 1) * Row / 2;
                    cursor -= c.Weight * Row;
                    Place(c);
                }
            }
        }
    }
}
