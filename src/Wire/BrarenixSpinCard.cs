/*
 * Draws one twisted-wire card for the group of wires in spinWire. Draw numbers each wire's
 * attributes by position and adds the joined construct numbers and the remarks looked up in
 * wireContent. It also adds the product codes found in stpp through the combined construct number
 * from spinConstruct, and the twisted length. It translates the first two colours through
 * colorDict, then inserts two attribute blocks with the same attributes: a process card chosen by
 * wire count, and a card block at insertPoint. Both results go into entitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;
using System.Windows.Forms;
using Aspose.Cells;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Colors;


namespace Wire
{
    public class BrarenixSpinCard : SpinCard
    {
        /// <summary>
        /// This is the full wiring table, searched by "线号" for each wire's remarks.
        /// </summary>
        public StringTable wireContent { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        /// <summary>
        /// This table is searched by combined construct number for "品番" product codes; it must not
        /// be null, since every Draw queries it.
        /// </summary>
        public StringTable stpp { get; set; }
        public WireColor colorDict { get; set; }


        private string _get_total_construct()
        {
            // Joins the wires' construct numbers in group order with "&", using an empty string
            // where a wire has none, so A, none, C gives "A&&C". Aggregate throws on an empty
            // group, which Draw rules out first.
            List<string> collector = spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            return collector.Aggregate((n, p) => { n = n + "&" + p; return n; });

        }

        private string _get_total_wiretype()
        {
            // Joins the wire types the same way.
            List<string> collector = spinWire.Select(p => p.Keys.Contains("线种") ? p["线种"] : "").ToList();
            return collector.Aggregate((n, p) => { n = n + "&" + p; return n; });

        }

        private string _get_total_wirecode()
        {
            // Joins the wire numbers the same way.
            List<string> collector = spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "").ToList();
            return collector.Aggregate((n, p) => { n = n + "&" + p; return n; });
        }

        /// <summary>
        /// For each wire with a non-empty "线号", the first wireContent row selected for that number
        /// supplies "备注1" and "备注2", and the non-empty remarks are joined with "&amp;". Wires
        /// without remarks add nothing, so R1 and R2 on the first wire, none on the second and R3
        /// on the third give "R1&amp;R2&amp;R3".
        /// </summary>
        private string _get_total_wirecode_remark() 
        {
            String ret = "";
            if (spinWire.Count() > 0)
            {
                foreach (StringPair sp in spinWire)
                {
                    String dm = "";
                    if (sp.Keys.Contains("线号") && sp["线号"] != "")
                    {
                        StringTable sq = wireContent ^ new StringPair(new List<String> { "线号" }, new List<String> { sp["线号"] });
                        if (sq.Count() > 0)
                        {
                            StringPair isp = sq[0];
                            if (isp.Keys.Contains("备注1") && isp["备注1"] != "")
                            {
                                dm = isp["备注1"];
                            }
                            if (isp.Keys.Contains("备注2") && isp["备注2"] != "")
                            {
                                if (dm == "")
                                {
                                    dm = isp["备注2"];
                                }
                                else
                                {
                                    dm = dm + "&" + isp["备注2"];
                                }
                            }

                        }
                        if (dm != "")
                        {
                            if (ret == "")
                            {
                                ret = dm;
                            }
                            else
                            {
                                ret = ret + "&" + dm;
                            }
                        }

                    }
                }

            }
            return ret;
        }

        /// <summary>
        /// Joins with "/" the non-empty "品番" of every stpp row selected for the combined construct
        /// number; an unmatched group or an empty stpp gives an empty string.
        /// </summary>
        private string _get_total_proname()
        {
            String ret = "";
            String construct = _get_construct();
            if (stpp.Count() > 0 && construct != "")
            {
                StringTable spp = stpp ^ new StringPair(new List<String> { "构成号" }, new List<String> { construct });
                if (spp.Count() > 0)
                {
                    foreach (StringPair sp in spp)
                    {
                        if (sp.Keys.Contains("品番") && sp["品番"] != "")
                        {
                            if (ret == "")
                            {
                                ret = sp["品番"];
                            }
                            else
                            {
                                ret = ret + "/" + sp["品番"];
                            }
                        }
                    }
                }
            }
            return ret;
        }

        protected override StringPair _get_wire_info()
        {
            StringPair ret = new StringPair();
            StringTable collector = new StringTable();
            // The column list is reset on every call; keys ending in 1 or 2 get an A or B suffix
            // below.
            wireInfo = new List<string> { "线号1", "线径1", "裁线长度1", "端子1", "线号2", "线径2", "裁线长度2", "端子2", "构成号","颜色"}.ToList();
            ret = new StringPair();
            int i = 0;
            foreach (StringPair sp in spinWire)
            {
                i++;
                // When a wire has only the plain key, both numbered forms get its value, added to
                // the row itself; existing numbered values are kept.
                if (sp.Keys.Contains("线号") && !sp.Keys.Contains("线号1") && !sp.Keys.Contains("线号2"))
                {
                    sp.Add("线号1", sp["线号"]);
                    sp.Add("线号2", sp["线号"]);
                }

                if (sp.Keys.Contains("线径") && !sp.Keys.Contains("线径1") && !sp.Keys.Contains("线径2"))
                {
                    sp.Add("线径1", sp["线径"]);
                    sp.Add("线径2", sp["线径"]);
                }

                if (sp.Keys.Contains("裁线长度") && !sp.Keys.Contains("裁线长度1") && !sp.Keys.Contains("裁线长度2"))
                {
                    sp.Add("裁线长度1", sp["裁线长度"]);
                    sp.Add("裁线长度2", sp["裁线长度"]);
                }

                // Takes the values of the wireInfo keys from the row, then renames the keys by
                // position. For the second wire, "线号1" becomes "线号2A", "端子2" becomes "端子2B" and
                // "颜色" becomes "颜色2". So "颜色1" and "颜色2" in Draw are the first and second wires'
                // colours.
                List<string> csp = sp ^ wireInfo;
                var spks = wireInfo.Select(p =>
                {
                    if (p.Substring(p.Length - 1, 1) == "1")
                    {
                        return p.Substring(0, p.Length - 1) + i.ToString()+"A";
                    }
                    else if (p.Substring(p.Length - 1, 1) == "2")
                    {
                        return p.Substring(0, p.Length - 1) + i.ToString()+"B";
                    }
                    else
                    {
                        return p + i.ToString();
                    }
                }).ToList();
                ret = ret + new StringPair(spks, csp);
            }
            return ret;
        }

        /// <summary>
        /// Uses the same multiset match as BrarenixSheathCard, but here spinConstruct must be
        /// non-null.
        /// </summary>
        private string _get_construct()
        {
            List<string> single = spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            single.Sort();

            foreach (List<KeyValuePair<string, string>> info in spinConstruct)
            {
                List<string> multi = info.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                multi.Sort();
                if (single.Count == multi.Count)
                {
                    List<KeyValuePair<string, string>> kvs = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < single.Count; i++)
                    {
                        kvs.Add(new KeyValuePair<string, string>(single[i], multi[i]));
                    }
                    if (kvs.FindAll(p => p.Key == p.Value).Count == multi.Count)
                    {
                        return info.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }
            return "";
        }


        public override void Draw()
        {
            if (spinWire == null || spinWire.Count == 0)
            {
                // Empty groups are rejected before the "&" joins, which cannot aggregate an empty
                // list; BrarenixSpinCards catches this and shows a message box.
                throw new System.Exception("绞线组内没有一根电线");

            }

            StringPair sp = _get_wire_info();
            sp.Add("构成号", _get_construct());
            sp.Add("单支构成号", _get_total_construct());
            sp.Add("涉及备注", _get_total_wirecode_remark());
            sp.Add("涉及产品编码", _get_total_proname());
            sp.Add("绞后长度", _get_spin_length());

            string rawcolor1=""; 
            string rawcolor2="";
            string blockcolor1 = "";
            string blockcolor2 = "";
            // Only the first two wires' colours are translated. An empty translation keeps the
            // original name, and wires three and up keep their colours as they are.
            if (sp.Keys.Contains("颜色1") && sp["颜色1"] != "")
            {
                rawcolor1 = sp["颜色1"];
                blockcolor1 = colorDict.ecColorTrans(rawcolor1);
                if (blockcolor1 != "")
                {
                    sp.Remove("颜色1");
                    sp.Add("颜色1", blockcolor1);
                }
                else 
                {
                    sp.Remove("颜色1");
                    sp.Add("颜色1", rawcolor1);
                }
            }
            
            if (sp.Keys.Contains("颜色2") && sp["颜色2"] != "")
            {
                rawcolor2 = sp["颜色2"];
                blockcolor2 = colorDict.ecColorTrans(rawcolor2);
                if (blockcolor2 != "")
                {
                    sp.Remove("颜色2");
                    sp.Add("颜色2", blockcolor2);
                }
                else
                {
                    sp.Remove("颜色2");
                    sp.Add("颜色2", rawcolor2);
                }
            }

            // A one-wire group also uses the two-wire layout; four or more wires share the
            // four-wire block.
            if (spinWire.Count <= 2)
            {
                sp.Add("块名", "源光绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                sp.Add("块名", "源光绞线工艺卡3");
            }
            else
            {
                sp.Add("块名", "源光绞线工艺卡4");
            }
            sp.Add("插入点X", "0.0");
            sp.Add("插入点Y", "0.0");
            if (tilesContent != null)
            {
                sp = sp + tilesContent;
            }
            // forcely rename the block name
            if (blockName != null && blockName != "")
            {
                sp.Remove("块名");
                sp["块名"] = blockName;
            }
            // The process card goes 100 units right and 42 down from insertPoint; a name from
            // blockName overrides the block only here.
            entitys.Add(AttribBlock.InsertBlock(sp, insertPoint + new Vector3d(100, -42, 0)));

            // The same attributes are inserted again under the card block name at insertPoint
            // itself.
            sp.Remove("块名");
            sp["块名"] = "源光绞线卡片";

            entitys.Add(AttribBlock.InsertBlock(sp, insertPoint));



        }
    }
}
