// Stand-in for the CAD program's API (Autodesk.AutoCAD.EditorInput): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Filters entities by DXF group: 0 type, 2 block name, 8 layer, 66 attributes follow,
    /// 1001 extended data of an application, with -4 operators (&lt;OR OR&gt; &lt;AND AND&gt; &lt;NOT NOT&gt;).
    /// Names match as wildcard patterns (* ? # @ ~ [..], alternatives separated by commas).
    /// </summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] _values;
        public SelectionFilter(TypedValue[] value) { _values = value ?? new TypedValue[0]; }

        public bool Matches(Entity e)
        {
            int pos = 0;
            return Group(e, ref pos, "AND", null);
        }

        private bool Group(Entity e, ref int pos, string op, string close)
        {
            List<bool> results = new List<bool>();
            while (pos < _values.Length)
            {
                TypedValue v = _values[pos++];
                if (v.TypeCode == -4)
                {
                    string text = (v.Value + "").Trim().ToUpperInvariant();
                    if (text.StartsWith("<")) results.Add(Group(e, ref pos, text.Substring(1), text.Substring(1) + ">"));
                    else if (text == close) break;
                    continue;
                }
                if (v.TypeCode == -1) continue;
                results.Add(Test(e, v));
            }
            switch (op)
            {
                case "OR": return results.Any(r => r);
                // AutoCAD requires exactly two operands inside XOR and one inside NOT, while the
                // stub takes any count: XOR is true when exactly one operand is true, and NOT is
                // true unless all of them are.
                case "XOR": return results.Count(r => r) == 1;
                case "NOT": return !results.All(r => r);
                default: return results.All(r => r);
            }
        }

        private static bool Test(Entity e, TypedValue v)
        {
            string text = v.Value + "";
            switch (v.TypeCode)
            {
                case 0: return WildcardMatch(DxfName(e), text);
                case 2: return e is BlockReference && WildcardMatch(((BlockReference)e).Name, text);
                case 8: return WildcardMatch(e.Layer, text);
                case 66:
                    bool follow = e is BlockReference && ((BlockReference)e).AttributeCollection.Count > 0;
                    return follow == (Convert.ToInt32(v.Value) == 1);
                case 62: return e.ColorIndex == Convert.ToInt32(v.Value);
                case 1001: return e.GetXDataForApplication(text) != null;
                case 1:
                    DBText t = e as DBText;
                    return t != null && WildcardMatch(t.TextString, text);
                // Group codes not handled here match every entity, while AutoCAD filters on them.
                default: return true;
            }
        }

        /// <summary>The DXF name of an entity type.</summary>
        internal static string DxfName(Entity e)
        {
            if (e is BlockReference) return "INSERT";
            if (e is AttributeDefinition) return "ATTDEF";
            if (e is AttributeReference) return "ATTRIB";
            if (e is DBText) return "TEXT";
            if (e is Polyline) return "LWPOLYLINE";
            if (e is DBPoint) return "POINT";
            if (e is Table) return "ACAD_TABLE";
            return e.GetType().Name.ToUpperInvariant();
        }

        /// <summary>The CAD program's wildcard match, case-insensitive.</summary>
        public static bool WildcardMatch(string name, string pattern)
        {
            name = name ?? "";
            foreach (string alternative in pattern.Split(','))
            {
                bool negate = alternative.StartsWith("~");
                string p = negate ? alternative.Substring(1) : alternative;
                StringBuilder rx = new StringBuilder("^");
                for (int i = 0; i < p.Length; i++)
                {
                    char c = p[i];
                    switch (c)
                    {
                        case '*': rx.Append(".*"); break;
                        case '?': rx.Append('.'); break;
                        case '#': rx.Append("[0-9]"); break;
                        case '@': rx.Append("[A-Za-z]"); break;
                        case '.': rx.Append("[^A-Za-z0-9]"); break;
                        case '`': if (i + 1 < p.Length) rx.Append(Regex.Escape(p[++i].ToString())); break;
                        case '[':
                            int end = p.IndexOf(']', i + 1);
                            if (end < 0) { rx.Append("\\["); break; }
                            string set = p.Substring(i + 1, end - i - 1);
                            rx.Append(set.StartsWith("~") ? "[^" + set.Substring(1) + "]" : "[" + set + "]");
                            i = end;
                            break;
                        default: rx.Append(Regex.Escape(c.ToString())); break;
                    }
                }
                rx.Append('$');
                if (Regex.IsMatch(name, rx.ToString(), RegexOptions.IgnoreCase) != negate) return true;
            }
            return false;
        }
    }
}
