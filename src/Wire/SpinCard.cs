/*
 * Builds the attribute set for one twisted-wire process card and inserts it as a block. The caller
 * fills spinWire with the group's wire rows and sets insertPoint, and optionally wireInfo,
 * tilesContent and blockName, then calls Draw. Draw collects numbered per-wire attributes through
 * _get_wire_info and group-level values through the helper getters. Several getters read a field
 * from every wire, write a missing or inconsistent value to the active editor, and still return
 * the largest value so drawing can continue. The constructor reads the active document's editor
 * and the company code, so an instance needs an open document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
namespace Wire
{
    public class SpinCard
    {
        /// <summary>
        /// Rows of the wires in one group. Every getter iterates it, and Draw rejects a null or
        /// empty one before any getter runs.
        /// </summary>
        public StringTable spinWire { get; set; }
        public StringTable xxfxContent { get; set; }
        public StringTable sourceContent { get; set; }
        public StringPair tilesContent { get; set; }
        public List<string> wireInfo { get; set; }
        public List<ObjectId> entitys { get; set; }
        public Point3d insertPoint { get; set; }
        public string blockName { get;set; }
        /// <summary>
        /// Editor of the document that was active when the card was created; all warnings go to it.
        /// </summary>
        protected Editor ed;
        public StringTable dwgterminalData { get; set; }
        public StringTable dwgfssData { get; set; }
        /// <summary>
        /// Company code from CallLisp.GetCompanyCode. When it equals "18", rows in xxfxContent are
        /// matched and listed on "电路编号" instead of "线号".
        /// </summary>
        private string companyno;
        public SpinCard()
        {
            wireInfo = new List<string>();
            xxfxContent = new StringTable();
            dwgterminalData = new StringTable();
            dwgfssData = new StringTable();
            entitys = new List<ObjectId>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            companyno = CallLisp.GetCompanyCode();
        }
        /// <summary>
        /// Returns each wire's "线号" with a leading space, such as " W1 W2", for use in editor
        /// messages.
        /// </summary>
        protected string _get_all_wire_code()
        {
            string result = "";
            foreach(StringPair pair in spinWire)
            {
                result = result + " " + pair["线号"];
            }
            return result;
        }
        /// <summary>
        /// An empty wireInfo only triggers a warning; the loop still runs, with no keys to number.
        /// </summary>
        protected virtual StringPair _get_wire_info()
        {
            StringTable result = new StringTable();
            if(wireInfo==null || wireInfo.Count == 0)
            {
                ed.WriteMessage("\n绞线组" + _get_all_wire_code() + "从电线中提取的预定义信息为空！");
            }
            StringPair spres = new StringPair();
            int i = 0;
            foreach (StringPair pair in spinWire)
            {
                i++;
                List<string> values = pair ^ wireInfo;
                // For wire 3, "端子1" becomes "端子3A", "端子2" becomes "端子3B" and "线号" becomes "线号3".
                List<string> keys = wireInfo.Select(p => p.Substring(p.Length - 1, 1)=="1" ? p.Substring(0, p.Length - 1) + i.ToString() + "A":(p.Substring(p.Length - 1, 1) == "2" ? p.Substring(0, p.Length - 1) + i.ToString() + "B":p + i.ToString())).ToList();
                spres = spres + new StringPair(keys, values);
            }
            return spres;
        }
        /// <summary>
        /// Returns the largest "开叉长度1" across the wires as text. Values go through double.Parse, so
        /// an empty or non-numeric entry throws. Wires without the key are skipped, and if no wire
        /// has it the method warns and returns "". Sorting puts the maximum last; if any value
        /// differs from it a warning is written, but the maximum is still returned: 30, 30, 35
        /// gives "35".
        /// </summary>
        protected string _get_fork_length_1()
        {
            List<double> list = new List<double>();
            string allwirecode = "";
            foreach (StringPair pair in spinWire)
            {
                if(pair.Keys.Contains( "开叉长度1"))
                {
                    list.Add(double.Parse(pair["开叉长度1"]));
                }
                allwirecode = allwirecode + " " + pair["线号"];
            }
            if (list.Count==0)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + "各电线上标的【开叉长度1】信息为空！");
                return "";
            }
            list.Sort();
            double maxvalue = list.Last();
            if (list.FindAll(p => p == maxvalue).Count != list.Count)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + " 各电线上标的【开叉长度1】不一致，请检查！");
            }
            return maxvalue.ToString();
        }
        /// <summary>
        /// Same rules as _get_fork_length_1, applied to "开叉长度2".
        /// </summary>
        protected string _get_fork_length_2()
        {
            List<double> list = new List<double>();
            string allwirecode = "";
            foreach (StringPair pair in spinWire)
            {
                if (pair.Keys.Contains("开叉长度2"))
                {
                    list.Add(double.Parse(pair["开叉长度2"]));
                }
                allwirecode = allwirecode + " " + pair["线号"];
            }
            if (list.Count==0)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + "各电线上标的【开叉长度2】信息为空！");
                return "";
            }
            list.Sort();
            double maxvalue = list.Last();
            if (list.FindAll(p => p == maxvalue).Count != list.Count)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + " 各电线上标的【开叉长度2】不一致，请检查！");
            }
            return maxvalue.ToString();
        }
        /// <summary>
        /// Returns the longest per-wire total as text. For 长度 500, 加余量1 10, an empty 加余量2 and 比例余量
        /// 5, the wire totals 515, and the group takes the largest such total. It never returns "",
        /// and it throws on an empty spinWire, which Draw rules out.
        /// </summary>
        protected string _get_spin_length()
        {
            List<double> list = new List<double>();
            foreach (StringPair pair in spinWire)
            {
                // Length is the sum of the length and the three margin fields; a missing or empty
                // value counts as 0, a non-numeric one throws in Parse.
                List<string> numstr = pair ^ new string[] { "长度", "加余量1", "加余量2", "比例余量" };
                list.Add(numstr.Select(p=>string.IsNullOrEmpty(p) ? 0 : double.Parse(p)).Aggregate((n,p)=> n = n +p));
            }
            list.Sort();
            return list.Last().ToString();
        }
        /// <summary>
        /// Returns the largest non-empty "裁线长度" as text. Rows without it are skipped, and if no row
        /// has one, Last throws.
        /// </summary>
        protected string _get_spin_length2()
        {
            List<double> list = new List<double>();
            foreach (StringPair pair in spinWire)
            {
                if(pair.Keys.Contains("裁线长度")&&pair["裁线长度"]!="")
                    list.Add(Convert.ToDouble(pair["裁线长度"]));
            }
            list.Sort();
            return list.Last().ToString();
        }
        /// <summary>
        /// Returns the largest "绞距" over the wires, with the same skip, warning and "" rules as
        /// _get_fork_length_1.
        /// </summary>
        protected string _get_spin_interval()
        {
            List<double> list = new List<double>();
            string allwirecode = "";
            foreach (StringPair pair in spinWire)
            {
                if (pair.Keys.Contains("绞距"))
                {
                    list.Add(double.Parse(pair["绞距"]));
                }
                allwirecode = allwirecode + " " + pair["线号"];
            }
            if (list.Count==0)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + "各电线上标的【绞距】信息为空！");
                return "";
            }
            list.Sort();
            double maxvalue = list.Last();
            if (list.FindAll(p => p == maxvalue).Count != list.Count)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + " 各电线上标的【绞距】长度不一致");
            }
            return maxvalue.ToString();
        }

        /// <summary>
        /// Looks up each wire's row in xxfxContent by "线号", or by "电路编号" when the company code is
        /// "18", and keeps only the first match. Wires with an empty number or no match are
        /// dropped, so the result can be shorter than spinWire.
        /// </summary>
        protected StringTable _get_xxfx_spinWire()
        {
            StringTable xxfx = new StringTable();
            StringPair key;
            StringTable sp;
            foreach(StringPair sinfor in spinWire)
            {
                key = new StringPair();
                if(sinfor.Keys.Contains("线号")&&sinfor["线号"]!="")
                {
                    if (companyno == "18")
                        key = new StringPair(new string[] { "电路编号" }, new string[] { sinfor["线号"] });
                    else
                        key = new StringPair(new string[] { "线号" }, new string[] { sinfor["线号"] });
                    sp = xxfxContent ^ key;
                    if (sp.Count() > 0)
                        xxfx.Add(sp[0]);
                }
               
            }
            return xxfx;
        }
        /// <summary>
        /// Numeric reading of field infor over the matched xxfxContent rows. It returns the largest
        /// parsed value as text and warns if the values differ; if no row has the field, it warns
        /// and returns "". Wire numbers in its messages come only from matched rows.
        /// </summary>
        protected string _get_xxfx_spin_infor(string infor)
        {
            StringTable xxfx = _get_xxfx_spinWire();
            List<double> list = new List<double>();
            string allwirecode = "";
            foreach (StringPair spinfor in xxfx)
            {
                if (spinfor.Keys.Contains(infor))
                {
                    list.Add(double.Parse(spinfor[infor]));
                }
                if(companyno=="18")
                    allwirecode = allwirecode + " " + spinfor["电路编号"];
                else
                    allwirecode = allwirecode + " " + spinfor["线号"];
            }
            if(list.Count==0)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + "各电线上标的【" + infor + "】信息为空！");
                return "";
            }
            list.Sort();
            double maxvalue = list.Last();
            if (list.FindAll(p => p == maxvalue).Count != list.Count)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + " 各电线上标的【" + infor + "】不一致");
            }
            return maxvalue.ToString();
        }
        /// <summary>
        /// Text version of _get_xxfx_spin_infor. Values are sorted as strings and the last one is
        /// returned, so "10" sorts before "9" and "9" wins. Only "绞线方向" is checked, and it warns
        /// only when there are more than two distinct values.
        /// </summary>
        protected string _get_xxfx_spin_infor_str(string infor)
        {
            StringTable xxfx = _get_xxfx_spinWire();
            List<string> list = new List<string>();
            string allwirecode = "";
            foreach (StringPair spinfor in xxfx)
            {
                if (spinfor.Keys.Contains(infor))
                {
                    list.Add(spinfor[infor]);
                }
                if (companyno == "18")
                    allwirecode = allwirecode + " " + spinfor["电路编号"];
                else
                    allwirecode = allwirecode + " " + spinfor["线号"];
            }
            if (list.Count == 0)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + "各电线上标的【" + infor + "】信息为空！");
                return "";
            }
            // Sort uses the default string comparison, so the result follows that ordering, not
            // numeric size.
            list.Sort();
            string maxvalue = list.Last();
            if(infor=="绞线方向")
            {
                List<string> distlist = list.Distinct().ToList();
                if (distlist.Count() > 2)
                    ed.WriteMessage("\n绞线组" + allwirecode + " 各电线上标的【" + infor + "】超过两个！");
            }
            return maxvalue.ToString();
        }
        /// <summary>
        /// A "组长度" on the first wire wins outright and is returned unchanged, even when empty.
        /// Otherwise the method returns the largest non-empty "裁线长度", and Max throws when there is
        /// none.
        /// </summary>
        protected string _get_spin_wire_length()
        {
            StringPair sp = spinWire[0];
            if (sp.Keys.Contains("组长度"))
                return sp["组长度"];
            List<double> list = new List<double>();
            foreach (StringPair infor in spinWire)
            {
                if (infor.Keys.Contains("裁线长度")&&infor["裁线长度"]!="")
                {
                    list.Add(double.Parse(infor["裁线长度"]));
                }
            }
            return list.Max().ToString();
        }
        /// <summary>
        /// Returns the single distinct non-empty value of infor across the wires. With several
        /// values it warns and returns the first in row order: "10", "12", "10" gives "10". With
        /// none it warns and returns "".
        /// </summary>
        protected string _get_fork_infor(string infor)
        {
            List<string> list = new List<string>();
            string allwirecode = "";
            foreach (StringPair spinfor in spinWire)
            {
                if (spinfor.Keys.Contains(infor)&& spinfor[infor]!="")
                {
                    list.Add(spinfor[infor]);
                }
                allwirecode = allwirecode + " " + spinfor["线号"];
            }
            list = list.Distinct().ToList();
            if (list.Count() == 0)
            {
                ed.WriteMessage("\n绞线组" + allwirecode + "各电线上标的【" + infor + "】信息为空！");
                return "";
            }
            if (list.Count() != 1)
            {
                if (list.Count() > 1)
                    ed.WriteMessage("\n绞线组" + allwirecode + "各电线上标的【" + infor + "】不一致，请检查！");
            }
            return list[0];
        }

        /// <summary>
        /// Maps a part code to its supplier code. Flag "端子" searches dwgterminalData and any other
        /// flag searches dwgfssData, both on "编码", and the first match's "供方编码" is returned. An
        /// empty input, no match or an empty supplier code all give "".
        /// </summary>
        protected string _get_dwgterminalcode(string flag,string infor)
        {
            string code = "";
            StringTable s = new StringTable(); ;
            if (infor!="")
            {
                if (flag=="端子")
                    s = dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                else
                    s = dwgfssData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                if (s.Count() > 0)
                {
                    StringPair strp = s[0];
                    if (strp.Keys.Contains("供方编码")&&strp["供方编码"]!="")
                        code = strp["供方编码"];
 
                }
            }
            return code;
        }
        /// <summary>
        /// The empty-group check comes before any getter runs, because several getters take the
        /// last or largest element of a list built from spinWire.
        /// </summary>
        public virtual void Draw()
        {
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new Exception("绞线组内没有一根电线");
            }
            StringPair sp=_get_wire_info();
            // An optional value is added only when its getter found data, so an absent fork length
            // or pitch leaves that attribute out of the block.
            if (_get_fork_length_1() != "")
                sp.Add("开叉长度1", _get_fork_length_1());
            if (_get_fork_length_2() != "")
                sp.Add("开叉长度2", _get_fork_length_2());
            if (_get_spin_length() != "")
                sp.Add("绞后长度", _get_spin_length());
            if (_get_spin_interval() != "")
                sp.Add("绞距", _get_spin_interval());
            // The default block name goes by wire count: two or fewer, three, or four and more. A
            // set blockName replaces it below.
            if (spinWire.Count <= 2)
                sp.Add("块名", "绞线工艺卡2");
            else if (spinWire.Count == 3)
                sp.Add("块名", "绞线工艺卡3");
            else
                sp.Add("块名", "绞线工艺卡4");
            sp.Add("插入点X", "0.0");
            sp.Add("插入点Y", "0.0");
            if (tilesContent != null)
            {
                sp = sp + tilesContent;
            }
            // A non-empty blockName overrides the count-based name; the key is removed before
            // being set again.
            if(blockName!=null && blockName!="")
            {
                sp.Remove("块名");
                sp["块名"] = blockName;
            }
            // entitys grows by one id per Draw call.
            entitys.Add(AttribBlock.InsertBlock(sp, insertPoint));
        }
    }
}
