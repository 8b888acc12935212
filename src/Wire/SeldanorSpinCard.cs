/*
 * Fills one twisted-wire process card as a single attribute block. Each wire row in spinWire
 * contributes numbered attributes, and its two terminal codes are replaced by the supplier codes
 * found in dwgterminalData. The group as a whole gets its longest twisted length and a construct
 * number matched against spinConstruct. Draw is the entry point and reads both spinWire and
 * spinConstruct, so both must be set before it runs. The block name follows the wire count, and
 * the inserted block's id is appended to entitys.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Wire
{
    public class SeldanorSpinCard : SpinCard
    {
        /// <summary>
        /// Rows of construct data. In each row the key "电线构成号" may repeat once per wire, and
        /// "绞线、护套线构成号" holds the value that _get_construct returns when the row matches.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        /// <summary>
        /// Joins the "构成号" value of every wire with "&amp;" in spinWire order, using an empty
        /// string for a wire without the key: values A, (absent), C give "A&amp;&amp;C". Aggregate
        /// throws on an empty spinWire.
        /// </summary>
        private string _get_total_construct()
        {
            List<string> constructs = spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();

            return constructs.Aggregate((n, p) => n = n + "&" + p);
        }
        /// <summary>
        /// Same joining rule as _get_total_construct, applied to "线种".
        /// </summary>
        private string _get_total_wiretype()
        {
            List<string> constructs = spinWire.Select(p => p.Keys.Contains("线种") ? p["线种"] : "").ToList();

            return constructs.Aggregate((n, p) => n = n + "&" + p);
        }
        /// <summary>
        /// Same joining rule as _get_total_construct, applied to "线号".
        /// </summary>
        private string _get_total_wirecode()
        {
            List<string> constructs = spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "").ToList();

            return constructs.Aggregate((n, p) => n = n + "&" + p);
        }

        /// <summary>
        /// Uses a fixed attribute list and swaps each terminal part number for its supplier code. A
        /// code with no match in dwgterminalData becomes an empty string rather than keeping its
        /// original value.
        /// </summary>
        protected override StringPair _get_wire_info()
        {
            StringTable result = new StringTable();
            wireInfo = new List<string> { "颜色", "线号", "线径", "裁线长度", "构成号", "端子1", "端子2" };
            StringPair spres = new StringPair();
            int i = 0;
            foreach (StringPair pair in spinWire)
            {
                // values is read by position: indexes 5 and 6 are the entries for "端子1" and "端子2"
                // in wireInfo, so reordering that list changes which values get the supplier-code
                // lookup.
                List<string> values = pair ^ wireInfo;
                string dwgcode = "";
                if(values[5] != "")
                {
                    dwgcode=_get_dwgterminalcode("端子",values[5]);
                    values[5] = dwgcode;
                }
                if (values[6] != "")
                {
                    dwgcode = _get_dwgterminalcode("端子", values[6]);
                    values[6] = dwgcode;
                }
                i++;
                // Keys are numbered from 1 per wire. A key ending in 1 or 2 gets the wire number
                // plus A or B, and any other key just gets the number. For the second wire, "端子1"
                // becomes "端子2A", "端子2" becomes "端子2B" and "线号" becomes "线号2".
                List<string> keys = wireInfo.Select(p => p.Substring(p.Length - 1, 1) == "1" ? p.Substring(0, p.Length - 1) + i.ToString() + "A" : (p.Substring(p.Length - 1, 1) == "2" ? p.Substring(0, p.Length - 1) + i.ToString() + "B" : p + i.ToString())).ToList();
                spres = spres + new StringPair(keys, values);
            }
            return spres;
        }

        /// <summary>
        /// Finds the construct whose "电线构成号" values equal the group's "构成号" values as a multiset:
        /// after a count check, both sorted lists are compared position by position. For wires B
        /// and A and a construct listing A and B, the sorted lists [A, B] match and that
        /// construct's "绞线、护套线构成号" is returned. The first matching construct wins, and "" means
        /// none matched.
        /// </summary>
        private string _get_construct()
        {
            List<string> constractnos = spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            constractnos.Sort();
            foreach (List<KeyValuePair<string, string>> constract in spinConstruct)
            {
                List<string> nolist = constract.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                nolist.Sort();
                if (constractnos.Count == nolist.Count)
                {
                    List<KeyValuePair<string, string>> nolist2 = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < constractnos.Count; i++)
                    {
                        nolist2.Add(new KeyValuePair<string, string>(constractnos[i], nolist[i]));
                    }
                    if (nolist2.FindAll(p => p.Key == p.Value).Count == nolist.Count)
                    {
                        string a = constract.Find(p => p.Key == "绞线、护套线构成号").Value;
                        return a;
                    }
                }
            }
            return "";
        }
        public override void Draw()
        {
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new Exception("绞线组内没有一根电线");
            }
            StringPair sp = _get_wire_info();
            sp.Add("绞后长度", _get_spin_length());
            sp.Add("绞线构成号", _get_construct());
            // Up to two wires use the two-wire card, exactly three use the three-wire card, and
            // four or more share the four-wire card.
            if (spinWire.Count <= 2)
                sp.Add("块名", "绞线工艺卡2");
            else if (spinWire.Count == 3)
                sp.Add("块名", "绞线工艺卡3");
            else
                sp.Add("块名", "绞线工艺卡4");
            if (tilesContent != null)
            {
                sp = sp + tilesContent;
            }
            sp.Add("插入点X", "0.0");
            sp.Add("插入点Y", "0.0");
            // The block goes in at insertPoint, and its id is kept in entitys.
            entitys.Add(AttribBlock.InsertBlock(sp, insertPoint));
        }
    }
}
