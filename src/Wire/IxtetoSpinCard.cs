/*
 * Builds the process card for one group of twisted wires and draws it as an AutoCAD attribute
 * block with a hidden sub-frame. Draw first turns every wire row of spinWire into numbered
 * attribute keys through _get_wire_info. It then swaps each terminal code for the supplier code
 * from dwgterminalData, adds &-joined summaries of all wires and the group construct number that
 * _get_construct finds in spinConstruct, and picks a block name by wire count. tilesContent and
 * blockName are applied after the computed values. The inserted block and two marker lines go into
 * entitys, which IxtetoSpinCards.Pack later places on pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class IxtetoSpinCard : SpinCard
    {
        /// <summary>
        /// Each inner list is one entry: several 电线构成号 pairs naming wire construct numbers and one
        /// 绞线、护套线构成号 pair holding the entry's own number, which _get_construct returns on a match.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public WireColor colorDict { get; set; }
        public IxtetoSpinCard ()
        {
            // Starts as an empty table, and with an empty table Draw would blank every non-empty
            // terminal code, because no lookup finds a row; IxtetoSpinCards assigns its own table.
            dwgterminalData = new StringTable();
        }
        /// <summary>
        /// Joins the 构成号 of every wire in spinWire order with "&amp;". A wire without the key adds
        /// an empty piece, so A, missing, C gives "A&amp;&amp;C". Aggregate throws on an empty
        /// list, which Draw rules out first.
        /// </summary>
        private string _get_total_construct()
        {
            List<string> codes = spinWire.Select((p) => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            return codes.Aggregate((n, p) => n = n + "&" + p);
        }
        private string _get_total_wiretype()
        {
            // Same joining as _get_total_construct, applied to 线种.
            List<string> codes = spinWire.Select((p) => p.Keys.Contains("线种") ? p["线种"] : "").ToList();
            return codes.Aggregate((n, p) => n = n + "&" + p);
        }
        private string _get_total_wirecode()
        {
            // Same joining as _get_total_construct, applied to 线号.
            List<string> codes = spinWire.Select((p) => p.Keys.Contains("线号") ? p["线号"] : "").ToList();
            return codes.Aggregate((n, p) => n = n + "&" + p);
        }
        /// <summary>
        /// Builds the flat attribute set for all wires, and replaces any wireInfo the caller set
        /// with its own ten-key list.
        /// </summary>
        protected override StringPair _get_wire_info()
        {
            //绞线组导线备注
            wireInfo = new List<string>
            {
                  "线号1","线径1","裁线长度1","端子1",
                  "线号2","线径2","裁线长度2","端子2",
                  "构成号","颜色"
            };
            StringPair wireInfos = new StringPair();
            int i = 0;
            foreach(StringPair row in spinWire)
            {
                // Incremented before use, so wire numbering starts at 1.
                i++;
                // A wire with one shared 线号, 线径 or 裁线长度 gets that value copied to both end keys.
                // The Add writes into the spinWire row itself, so the row keeps the copies and a
                // later call skips this step.
                if(row.Keys.Contains("线号")&&!row.Keys.Contains("线号1")&&!row.Keys.Contains("线号2"))
                {
                    row.Add("线号1", row["线号"]);
                    row.Add("线号2", row["线号"]);
                }
                if (row.Keys.Contains("线径") && !row.Keys.Contains("线径1") && !row.Keys.Contains("线径2"))
                {
                    row.Add("线径1", row["线径"]);
                    row.Add("线径2", row["线径"]);
                }
                if(row.Keys.Contains("裁线长度")&&!row.Keys.Contains("裁线长度1")&&!row.Keys.Contains("裁线长度2"))
                {
                    row.Add("裁线长度1", row["裁线长度"]);
                    row.Add("裁线长度2", row["裁线长度"]);
                }
                List<string> cell = row ^ wireInfo;
                // Keys ending in 1 or 2 become per-end keys by inserting the wire index and A or
                // B, and other keys just get the index. For the second wire, 线号1 becomes 线号2A, 端子2
                // becomes 端子2B and 构成号 becomes 构成号2.
                List<string> keyList = wireInfo.Select((p) => p.Substring(p.Length - 1, 1) == "1" ? (p.Substring(0, p.Length - 1) + i + "A") : (p.Substring(p.Length - 1, 1) == "2" ? (p.Substring(0, p.Length - 1) + i + "B") : p + i)).ToList();
                // Keys stay distinct across wires because each carries its wire index.
                wireInfos += new StringPair(keyList, cell);
            }
            return wireInfos;
        }
        //通过电线的构成号得到电缆或护套线的构成号
        private string _get_construct()
        {
            // Matching ignores order: both lists are sorted before the pairwise compare, so wires
            // with B and A match an entry listing A and B.
            List<string> Wires = spinWire.Select((p) => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            Wires.Sort();
            foreach (List<KeyValuePair<string,string>> spinPair in spinConstruct)
            {
                List<string> Cabs = spinPair.FindAll((p) => p.Key == "电线构成号").Select((p)=>p.Value).ToList();
                Cabs.Sort();
                // An entry with a different count is skipped. The first entry whose sorted numbers
                // all equal the wires' wins, and "" is returned when none does.
                if (Wires.Count == Cabs.Count)
	            {
                    List<KeyValuePair<string,string>> pairs=new List<KeyValuePair<string,string>>();
                    for (int i = 0; i < Wires.Count; i++)
			        {
                        pairs.Add(new KeyValuePair<string, string>(Wires[i], Cabs[i]));
			        }
                    if(pairs.FindAll((p)=>p.Key==p.Value).Count==Cabs.Count)
	                {
                        return spinPair.Find((p)=>p.Key=="绞线、护套线构成号").Value;
                    }
	            }
            }
            return "";
        }
        public override void Draw()
        {
            // Rejecting an empty group here also keeps the Aggregate calls in the _get_total_
            // helpers from failing.
            if (spinWire == null || spinWire.Count == 0)
                throw new Exception("绞线组内没有一根电线");
            //获取绞线组信息
            StringPair wireInfos = _get_wire_info();
            //切割出端子
            StringPair terminalPair = new StringPair();
            // Terminal attributes are the keys beginning with 端子, such as 端子1A and 端子1B from
            // _get_wire_info.
            List<KeyValuePair<string,string>> terminals = wireInfos.Where<KeyValuePair<string,string>>((p) => p.Key.Substring(0, 2) == "端子").ToList();
            terminalPair = new StringPair(terminals.Select<KeyValuePair<string, string>, string>((p) => p.Key), terminals.Select<KeyValuePair<string, string>, string>((p) => p.Value));
            //替换成供方型号
            List<KeyValuePair<string, string>> terminalData = terminalPair.ToList();
            foreach (KeyValuePair<string, string> row in terminalData)
            {
                string code = row.Value;
                if (!string.IsNullOrEmpty(code))//去除没有型号的端子
                {
                    StringTable val = dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { code });
                    // A match with a non-empty 供方编码 replaces the code, a match with an empty 供方编码
                    // keeps the original code, and no match blanks it. Only the first matching row
                    // is used.
                    if (val.Count() > 0)
                    {
                        StringPair fpair = val[0];
                        if(fpair["供方编码"]!="")
                        {
                            wireInfos.Remove(row.Key);
                            wireInfos.Add(row.Key, fpair["供方编码"]);
                        }
                    }
                    else
                    {
                        wireInfos.Remove(row.Key);
                        wireInfos.Add(row.Key, "");
                    }
                }
            }
            //线构成号(仅当前线)
            wireInfos.Add("构成号",_get_construct());
            //线构成号(所有线)
            wireInfos.Add("单支构成号", _get_total_construct());
            //线所有线种为此绞线组工艺卡备注用
            wireInfos.Add("线种", _get_total_wiretype());
            //线所有线号为此绞线组工艺卡备注用
            wireInfos.Add("线号", _get_total_wirecode());
            //开叉长度计算公式
            wireInfos.Add("开叉长度1",_get_fork_length_1());
            //开叉长度计算公式
            wireInfos.Add("开叉长度2", _get_fork_length_2());
            //绞后长度计算公式
            wireInfos.Add("绞后长度", _get_spin_length());
            //绞距计算公式
            wireInfos.Add("绞距", _get_spin_interval());
            //块名
            if (spinWire.Count <= 2)
            {
                // Block variant by group size: one or two wires use the 2 card, three use the 3
                // card, and four or more use the 4 card.
                wireInfos.Add("块名", "绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                wireInfos.Add("块名", "绞线工艺卡3");
            }
            else
            {
                wireInfos.Add("块名", "绞线工艺卡4");
            }
            //偏移
            wireInfos.Add("插入点X", "0.0");
            wireInfos.Add("插入点Y", "0.0");
            //绘制绞线组工艺卡
            if (tilesContent != null)
            {
                // Merged after the computed values, and blockName is applied after that, so a
                // non-empty blockName decides the final 块名.
                wireInfos += tilesContent;
            }
            if(blockName!=null&&blockName!="")
            {
                wireInfos.Remove("块名");
                wireInfos["块名"] = blockName;
            }
            // The block sits 75 units right of and 42 units below the card's insertPoint.
            Point3d cardPoint = insertPoint + new Vector3d(75, -42, 0);
            entitys.Add(AttribBlock.InsertBlock(wireInfos, cardPoint));
            //绘制子框
            CadSimpleSkitch cad = new CadSimpleSkitch();
            // Two segments, each only 0.01 long, sit at corners (-85,-28) and (85,28) around the
            // block point and mark a 170 by 56 extent.
            Point3d p1 = cardPoint + new Vector3d(-85, -28, 0);
            Point3d p2 = cardPoint + new Vector3d(85, 28, 0);
            Point3d p3 = cardPoint + new Vector3d(-85.01, -28, 0);
            Point3d p4 = cardPoint + new Vector3d(85.01, 28, 0);
            entitys.Add(cad.DrawLine(p1, p3));
            entitys.Add(cad.DrawLine(p2, p4));
            cad.Commit();
            //遮盖
            cad = new CadSimpleSkitch();
            // The last two entries are the marker segments added just above, so nothing may be
            // appended between those adds and these calls. Once hidden, the segments stay in
            // entitys.
            cad.Hide(entitys[entitys.Count - 1]);
            cad.Hide(entitys[entitys.Count - 2]);
            cad.Commit();
        }
    }
}
