/*
 * Draws a twisted-wire process card for the group of wires in spinWire. Draw builds one attribute
 * record from per-wire fields, a group construct number matched in spinConstruct, '&'-joined
 * construct numbers, wire types and wire numbers, and the fork, twist-length and pitch values from
 * the base class. It inserts that record twice: once as a process block chosen by wire count,
 * offset from insertPoint, and once as the card block at insertPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acad = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Wire
{
    public class ZentadorSpinCard : SpinCard
    {
        public List<List<KeyValuePair<String, String>>> spinConstruct { get; set; }
        /// <summary>
        /// Joins each wire's 构成号 with '&amp;' in spinWire order, using an empty string where a wire
        /// has none; for example, W1, none and W3 give "W1&amp;&amp;W3". Aggregate has no seed and
        /// throws on an empty list, which Draw rules out first.
        /// </summary>
        private String _get_total_construct()
        {
            List<String> allconstruct =
                (from p in spinWire
                 select (p.Keys.Contains("构成号") ? p["构成号"] : ""))
                .ToList();

            return allconstruct.Aggregate((n, p) => { return n = n + "&" + p; });
        }
        private String _get_total_wiretype()
        {
            List<String> allwiretype =
                (from p in spinWire
                 select (p.Keys.Contains("线种") ? p["线种"] : ""))
                .ToList();

            return allwiretype.Aggregate((n, p) => { return n = n + "&" + p; });
        }
        private String _get_total_wirecode()
        {
            List<String> allwirecode =
                (from p in spinWire
                 select (p.Keys.Contains("线号") ? p["线号"] : ""))
                .ToList();

            return allwirecode.Aggregate((n, p) => { return n = n + "&" + p; });
        }
        /// <summary>
        /// i counts wires from 1. Each wireInfo name ending in 1 or 2 drops that digit and gets i
        /// plus A or B, and any other name just gets i. For the second wire, 线号1 becomes 线号2A, 线号2
        /// becomes 线号2B and 构成号 becomes 构成号2.
        /// </summary>
        protected override StringPair _get_wire_info()
        {
            wireInfo = new string[]{"线号1","线径1","裁线长度1","端子1",
                "线号2","线径2","裁线长度2","端子2","构成号","颜色"}.ToList();
            StringPair Describ = new StringPair();
            StringTable caizi = new StringTable();
            int i = 0;
            foreach (StringPair sp in spinWire)
            {
                i++;
                // A single 线号, 线径 or 裁线长度 is copied into both its 1 and 2 keys. The spinWire
                // records are changed in place, and the key checks stop a repeat call from adding
                // them twice.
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

                List<String> n = sp ^ wireInfo;
                List<String> wires = wireInfo.Select(
                    p => (p.Substring(p.Length - 1, 1) == "1") ?
                        p.Substring(0, p.Length - 1) + i.ToString() + "A" :
                        (p.Substring(p.Length - 1, 1) == "2") ?
                        p.Substring(0, p.Length - 1) + i.ToString() + "B" : p + i.ToString()
                ).ToList();

                Describ = Describ + new StringPair(wires, n);
            }
            return Describ;
        }
        /// <summary>
        /// Returns the 绞线、护套线构成号 of the first spinConstruct entry whose sorted 电线构成号 values equal
        /// the group's sorted 构成号 list one by one. For example, group {B, A} matches an entry
        /// listing A and B in any order; with no match, an empty string is returned.
        /// </summary>
        private String _get_construct()
        {
            List<String> allclist = new List<String>();
            List<String> allcode =
                (from p in spinWire
                 select (p.Keys.Contains("构成号") ? p["构成号"] : "")).ToList();
            allcode.Sort();
            foreach (List<KeyValuePair<String, String>> sc in spinConstruct)
            {
                List<String> l1 = sc.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                l1.Sort();
                if (allcode.Count == l1.Count)
                {
                    List<KeyValuePair<String, String>> l2 = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < allcode.Count; i++)
                    {
                        l2.Add(new KeyValuePair<string, string>(allcode[i], l1[i]));
                    }
                    if (l2.FindAll(p => p.Key == p.Value).Count == l1.Count)
                    {
                        return sc.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }
            return "";
        }
        public override void Draw()
        {
            if (spinWire == null || spinWire.Count==0)
                throw new System.Exception("绞线组内没有一根电线");
            
            StringPair Describ = _get_wire_info();
            Describ.Add("构成号", _get_construct());
            Describ.Add("单支构成号", _get_total_construct());
            Describ.Add("线种", _get_total_wiretype());
            Describ.Add("线号", _get_total_wirecode());
            Describ.Add("开叉长度1", _get_fork_length_1());
            Describ.Add("开叉长度2", _get_fork_length_2());
            Describ.Add("绞后长度", _get_spin_length());
            Describ.Add("绞距", _get_spin_interval());


            // Two or fewer wires pick the block ending in 2, exactly three the one ending in 3,
            // and four or more the one ending in 4.
            if (this.spinWire.Count <= 2)
                Describ.Add("块名", "诸城海韵绞线工艺卡2");
            else if (this.spinWire.Count == 3)
                Describ.Add("块名", "诸城海韵绞线工艺卡3");
            else
                Describ.Add("块名", "诸城海韵绞线工艺卡4");
            Describ.Add("插入点X", "0.0");
            Describ.Add("插入点Y", "0.0");
            if (tilesContent != null)
                Describ = Describ + tilesContent;
            if (blockName != null)
                if (blockName != "")
                {
                    Describ.Remove("块名");
                    Describ["块名"] = blockName;
                }
            // The process block goes in at (95, -42) from insertPoint. The same record is then
            // inserted again at insertPoint with 块名 switched to the card block.
            entitys.Add(AttribBlock.InsertBlock(Describ, insertPoint + new Vector3d(95, -42, 0)));
            Describ.Remove("块名");
            Describ["块名"] = "诸城海韵绞线卡片";
            entitys.Add(AttribBlock.InsertBlock(Describ, insertPoint));
        }
    }
}
