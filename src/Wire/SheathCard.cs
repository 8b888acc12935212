/*
 * Turns one group of sheathed wires, held as rows in SheathWire, into an attribute map and inserts
 * it as the 护套线工艺卡 block in the active drawing. Draw is the entry point: it builds per-wire keys
 * with _get_wire_info, adds outer strip lengths, the group length and numbered 预装 parts, merges
 * tilesContent, and records the inserted block's id in entitys. Most other helpers reduce one
 * column across all wires to a single value and write to the editor when that value is missing or
 * differs between wires. The xxfx helpers first map each wire to its row in xxfxContent, and the
 * column used for that lookup depends on the company code read once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Callers fill SheathWire before calling Draw, and also xxfxContent, dwgterminalData or
    /// dwgfssData for the helpers that read them. Every row is expected to carry 线号, because most
    /// helpers read it without checking for the key.
    /// </summary>
    public class SheathCard
    {
        /// <summary>
        /// Editor of the document that was active at construction; every warning goes to its
        /// command line.
        /// </summary>
        protected Editor ed;
        public StringTable SheathWire { set; get; }
        public StringPair tilesContent { set; get; }
        public StringTable sourceContent { set; get; }
        /// <summary>
        /// Key names copied once for each wire by _get_wire_info; a trailing 1 or 2 in a name marks
        /// the two wire ends, and that method renames them.
        /// </summary>
        public List<string> wireInfo { set; get; }
        /// <summary>
        /// Ids of the blocks this card inserted; each Draw call appends one.
        /// </summary>
        public List<ObjectId> entitys { set; get; }

        /// <summary>
        /// Places the block in the drawing; the block's own 插入点X and 插入点Y attributes are set to 0.0
        /// separately from this.
        /// </summary>
        public Autodesk.AutoCAD.Geometry.Point3d insertPoint { set; get; }


        /// <summary>
        /// Per-wire process rows searched by _get_xxfx_SheathWire; which column it matches on
        /// depends on companyno.
        /// </summary>
        public StringTable xxfxContent { set; get; }

        /// <summary>
        /// Lookup tables for _get_dwgterminalcode, both matched on 编码: terminal codes here, and
        /// every other part kind in dwgfssData.
        /// </summary>
        public StringTable dwgterminalData { set; get; }

        public StringTable dwgfssData { set; get; }
        /// <summary>
        /// Company code "18" or "37" changes which column identifies a wire in xxfxContent; "18"
        /// also changes how wires are labelled in messages.
        /// </summary>
        private string companyno = "";

        public SheathCard()
        {
            this.wireInfo = new List<string>();
            this.entitys = new List<ObjectId>();
            this.tilesContent = new StringPair();

            // Needs an open active document. The editor is captured once, so messages go to that
            // document even if another one becomes active later.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            this.ed = doc.Editor;


            this.xxfxContent = new StringTable();
            this.dwgterminalData = new StringTable();
            this.dwgfssData = new StringTable();
            // Read once per card; every xxfx lookup reuses this value.
            companyno = Fenbevia.CallLisp.GetCompanyCode();

        }





        /// <summary>
        /// Each 线号 gets a leading space, so wires 12 and 13 give " 12 13"; an empty group gives "".
        /// </summary>
        protected string _get_all_wire_code()
        {
            string code = "";
            foreach (StringPair line in SheathWire)
            {
                code = code + " " + line["线号"];
            }
            return code;
        }



        /// <summary>
        /// Builds one flat map for the whole group by renaming each wireInfo key per wire and
        /// pairing it with that wire's values. Wires are numbered from 1 in SheathWire order, so
        /// the same key taken from different wires never collides.
        /// </summary>
        protected virtual StringPair _get_wire_info()
        {
            // 变成线号1
            StringPair shWid = new StringPair();

            int i = 0;
            foreach (StringPair line in SheathWire)
            {
                i += 1;
                // Values for the wireInfo keys that the StringPair ^ operator takes from this
                // wire; they are paired with newKeys in the StringPair constructor below.
                List<string> spinKeys = line ^ wireInfo;
                // Renaming rule for wire i: a key ending in 1 has that digit replaced by i plus A,
                // a key ending in 2 by i plus B, and any other key gets i appended. For wire 3,
                // 端子1 becomes 端子3A, 端子2 becomes 端子3B and 颜色 becomes 颜色3.
                List<string> newKeys = wireInfo.Select(p => p.Substring(p.Length - 1, 1) == "1" ? p.Substring(0, p.Length - 1) + i.ToString() + "A"
                : p.Substring(p.Length - 1, 1) == "2" ? p.Substring(0, p.Length - 1) + i.ToString() + "B"
                : p + i.ToString()).ToList()
                ;

                shWid += new StringPair(newKeys, spinKeys);
            }
            return shWid;
        }


        /// <summary>
        /// Collects 预装1 and then 预装2 from each wire in order and numbers them across the whole
        /// group, so two wires carrying both give 闭口管1 to 闭口管4. Empty values are kept and still
        /// take a number.
        /// </summary>
        protected StringPair _get_all_prefix()
        {
            List<string> pref = new List<string>();
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("预装1"))
                {
                    pref.Add(line["预装1"]);
                }
                if (line.Keys.Contains("预装2"))
                {
                    pref.Add(line["预装2"]);
                }
            }
            int i = 0;
            StringPair ret = new StringPair();
            foreach (string line in pref)
            {
                i += 1;
                ret.Add("闭口管" + i.ToString(), line);
            }
            return ret;
        }

        /// <summary>
        /// Uses the same numbering as _get_all_prefix: 辅助1 and 辅助2 values become 辅助n, and 防水栓1 and
        /// 防水栓2 values become 防水栓n with a counter that restarts at 1. Both sets are returned in one
        /// map.
        /// </summary>
        protected StringPair _get_all_prefix2()
        {
            List<string> pref = new List<string>();
            List<string> pref2 = new List<string>();
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("辅助1"))
                {
                    pref.Add(line["辅助1"]);
                }
                if (line.Keys.Contains("辅助2"))
                {
                    pref.Add(line["辅助2"]);
                }
                if (line.Keys.Contains("防水栓1"))
                {
                    pref2.Add(line["防水栓1"]);
                }
                if (line.Keys.Contains("防水栓2"))
                {
                    pref2.Add(line["防水栓2"]);
                }
            }
            int i = 0;
            StringPair ret = new StringPair();
            foreach (string line in pref)
            {
                i += 1;
                ret.Add("辅助" + i.ToString(), line);
            }
            i = 0;
            foreach (string line in pref2)
            {
                i += 1;
                ret.Add("防水栓" + i.ToString(), line);
            }
            return ret;
        }

        /// <summary>
        /// Reduces 父编码1 and 父编码2 across all wires to one value, ignoring blanks and dropping
        /// duplicates. If none is found it writes a message and returns "". If several differ it
        /// warns but still returns the first one seen in wire order, so A, B, A gives A.
        /// </summary>
        protected string _get_sheath_fbm()
        {
            List<string> pbms = new List<string>();
            string nos = "";
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("父编码1") && line["父编码1"] != "")
                {
                    pbms.Add(line["父编码1"]);
                }
                if (line.Keys.Contains("父编码2") && line["父编码2"] != "")
                {
                    pbms.Add(line["父编码2"]);
                }
                nos = nos + " " + line["线号"];
            }
            pbms = pbms.Distinct().ToList();
            if (pbms.Count() == 0)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【父编码】信息为空！");
                return "";
            }
            else if (pbms.Count() != 1 && pbms.Count() > 1)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【父编码】不一致，请检查！");
            }
            return pbms[0];
        }

        /// <summary>
        /// Applies the same reduction as _get_sheath_fbm to 供方编码1 and 供方编码2.
        /// </summary>
        protected string _get_sheath_gfbm()
        {
            List<string> pgfs = new List<string>();
            string nos = "";
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("供方编码1") && line["供方编码1"] != "")
                {
                    pgfs.Add(line["供方编码1"]);
                }
                if (line.Keys.Contains("供方编码2") && line["供方编码2"] != "")
                {
                    pgfs.Add(line["供方编码2"]);
                }
                nos = nos + " " + line["线号"];
            }
            pgfs = pgfs.Distinct().ToList();
            if (pgfs.Count() == 0)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【供方编码】信息为空！");
                return "";
            }
            else if (pgfs.Count() != 1 && pgfs.Count() > 1)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【供方编码】不一致，请检查！");
            }
            return pgfs[0];
        }

        /// <summary>
        /// Applies the same reduction to 外被颜色1 and 外被颜色2.
        /// </summary>
        protected string _get_sheath_color()
        {
            List<string> pgfs = new List<string>();
            string nos = "";
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("外被颜色1") && line["外被颜色1"] != "")
                {
                    pgfs.Add(line["外被颜色1"]);
                }
                if (line.Keys.Contains("外被颜色2") && line["外被颜色2"] != "")
                {
                    pgfs.Add(line["外被颜色2"]);
                }
                nos = nos + " " + line["线号"];
            }
            pgfs = pgfs.Distinct().ToList();
            if (pgfs.Count() == 0)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被颜色】信息为空！");
                return "";
            }
            else if (pgfs.Count() != 1 && pgfs.Count() > 1)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被颜色】不一致，请检查！");
            }
            return pgfs[0];
        }
        /// <summary>
        /// Reads the single 外被颜色 column instead of the end-numbered pair; the messages match
        /// _get_sheath_color.
        /// </summary>
        protected string _get_jxb_sheath_color()
        {
            List<string> pgfs = new List<string>();
            string nos = "";
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("外被颜色") && line["外被颜色"] != "")
                {
                    pgfs.Add(line["外被颜色"]);
                }
                nos = nos + " " + line["线号"];
            }
            pgfs = pgfs.Distinct().ToList();
            if (pgfs.Count() == 0)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被颜色】信息为空！");
                return "";
            }
            else if (pgfs.Count() != 1 && pgfs.Count() > 1)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被颜色】不一致，请检查！");
            }
            return pgfs[0];
        }

        

        /// <summary>
        /// A 组长度 on the first wire overrides everything and is returned unchanged. Otherwise the
        /// longest 裁线长度 is returned, so 850 and 1200 give "1200". Draw confirms the group is not
        /// empty before calling this, which SheathWire[0] needs.
        /// </summary>
        protected string _get_sheath_wire_length()
        {
            StringPair strFirst = SheathWire[0];
            if (strFirst.Keys.Contains("组长度"))
                return strFirst["组长度"];

            List<double> rs = new List<double>();
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("裁线长度") && line["裁线长度"] != "")
                {
                    // double.Parse uses the current culture, so the cell's number format has to
                    // match it.
                    rs.Add(double.Parse(line["裁线长度"]));
                }
            }
            return rs.Max().ToString();
        }

        /// <summary>
        /// Works like _get_sheath_wire_length, but a computed maximum (not a 组长度 override) has its
        /// fraction cut off and its last digit snapped. A last digit of 1 or 2 becomes 0; 3, 4, 6
        /// or 7 becomes 5; 8 or 9 moves up to the next ten; 0 and 5 stay unchanged.
        /// </summary>
        protected string _get_sheath_wire_length_ixnotix()
        {
            StringPair strFirst = SheathWire[0];
            if (strFirst.Keys.Contains("组长度"))
                return strFirst["组长度"];

            List<double> rs = new List<double>();
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("裁线长度") && line["裁线长度"] != "")
                {
                    rs.Add(double.Parse(line["裁线长度"]));
                }
            }
            string zhuwang = rs.Max().ToString();
            // The fraction is cut off rather than rounded, so 1237.6 becomes 1237.
            if (zhuwang.IndexOf('.') > -1)
            {
                zhuwang = zhuwang.Remove(zhuwang.IndexOf('.'));
            }
            string head = zhuwang.Substring(0, zhuwang.Length - 1);
            string last = zhuwang.Substring(zhuwang.Length - 1, 1);
            // Worked values: 1237 splits into head 123 and last digit 7, giving 1235. 1238 gives
            // 1240, and 1239.9 first becomes 1239 and then 1240.
            if (last == "1" || last == "2")
            {
                zhuwang = head + "0";
            }
            else if (last == "3" || last == "4")
            {
                zhuwang = head + "5";
            }
            else if (last == "6" || last == "7")
            {
                zhuwang = head + "5";
            }
            else if (last == "8" || last == "9")
            {
                // The carry into the tens uses integer addition, so 1298 becomes 1300.
                zhuwang = (Convert.ToInt32(head) + 1).ToString() + "0";
            }
            return zhuwang;
        }

        /// <summary>
        /// Returns the longest 切断长 among the wires' xxfxContent rows; wires with no matching row
        /// are left out.
        /// </summary>
        protected string _get_sheath_wire_length_talvolor()
        {
            StringTable xxfxStrt = _get_xxfx_SheathWire();
            List<double> rs = new List<double>();
            foreach (StringPair line in xxfxStrt)
            {
                if (line.Keys.Contains("切断长") && line["切断长"] != "")
                {
                    rs.Add(double.Parse(line["切断长"]));
                }
            }
            return rs.Max().ToString();
        }

        /// <summary>
        /// Sorts the 外被剥皮1 values and returns the largest. If they are not all equal it warns but
        /// still returns the largest, so 30, 30, 35 gives "35" with a warning. If no value exists
        /// it writes a message and returns "", and Draw then skips the attribute.
        /// </summary>
        protected string _get_fork_length_1()
        {
            List<double> rs = new List<double>();
            string nos = "";
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("外被剥皮1") && line["外被剥皮1"] != "")
                {
                    rs.Add(double.Parse(line["外被剥皮1"]));
                }
                nos += " " + line["线号"];
            }

            if (rs.Count > 0)
            {
                rs.Sort();
                double l = rs.Last();
                if (rs.FindAll(p => p == l).Count != rs.Count)
                {
                    ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮1】长度不一致!");
                }
                return l.ToString();
            }

            ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮1】长度为空!");
            return "";

        }

        /// <summary>
        /// Does the same as _get_fork_length_1 for the 外被剥皮2 column.
        /// </summary>
        protected string _get_fork_length_2()
        {
            List<double> rs = new List<double>();
            string nos = "";
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains("外被剥皮2") && line["外被剥皮2"] != "")
                {
                    rs.Add(double.Parse(line["外被剥皮2"]));
                }
                nos += " " + line["线号"];
            }
            if (rs.Count > 0)
            {
                rs.Sort();
                double l = rs.Last();
                if (rs.FindAll(p => p == l).Count != rs.Count)
                {
                    ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮2】长度不一致!");
                }
                return l.ToString();
            }

            ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮2】长度为空!");
            return "";
        }

        /// <summary>
        /// General form of the distinct-value reduction for any column named in infor; infor also
        /// appears in the messages, and the first distinct value in wire order is returned.
        /// </summary>
        protected string _get_fork_infor(string infor)
        {
            List<string> Bms = new List<string>();
            string nos = "";
            foreach (StringPair line in SheathWire)
            {
                if (line.Keys.Contains(infor) && line[infor] != "")
                {
                    Bms.Add(line[infor]);
                }
                nos = nos + " " + line["线号"];
            }
            Bms = Bms.Distinct().ToList();
            if (Bms.Count() == 0)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【" + infor + "】信息为空！");
                return "";
            }
            else if (Bms.Count() != 1 && Bms.Count() > 1)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【" + infor + "】不一致，请检查！");
            }
            return Bms[0];
        }

        /// <summary>
        /// Maps each wire with a non-empty 线号 to its row in xxfxContent. Company 18 matches that
        /// value under 电路编号, company 37 under 回路号, and any other company under 线号. Only the first
        /// matching row is kept, and wires without a match are left out, so the result can be
        /// shorter than SheathWire.
        /// </summary>
        protected StringTable _get_xxfx_SheathWire()
        {
            StringTable st = new StringTable();
            foreach (StringPair line in SheathWire)
            {
                StringPair item = new StringPair();
                if (line.Keys.Contains("线号") && line["线号"] != "")
                {
                    if (companyno == "18")
                    {
                        item = new StringPair(new string[] { "电路编号" }, new string[] { line["线号"] });
                    }
                    else if (companyno == "37")
                    {
                        item = new StringPair(new string[] { "回路号" }, new string[] { line["线号"] });
                    }
                    else
                    {
                        item = new StringPair(new string[] { "线号" }, new string[] { line["线号"] });
                    }
                    
                    // The first of the rows that xxfxContent ^ item yields is the one taken.
                    StringTable tmp = xxfxContent ^ item;
                    if (tmp.Count() > 0)
                    {
                        st.Add(tmp[0]);
                    }
                }
            }
            return st;
        }

        /// <summary>
        /// Applies the same check as _get_fork_length_1 to the xxfxContent rows. Wires are labelled
        /// by 电路编号 for company 18 and by 线号 for every other company.
        /// </summary>
        protected string _get_xxfx_fork_length_1()
        {
            StringTable newWire = _get_xxfx_SheathWire(); 
            List<double> rs = new List<double>();
            string nos = "";
            foreach (StringPair line in newWire)
            {
                if (line.Keys.Contains("外被剥皮1") && line["外被剥皮1"] != "")
                {
                    rs.Add(double.Parse(line["外被剥皮1"]));
                }
                if (companyno == "18")
                {
                    nos += " " + line["电路编号"];
                }
                else
                {
                    nos += " " + line["线号"];
                }
                
            }

            if (rs.Count > 0)
            {
                rs.Sort();
                double l = rs.Last();
                if (rs.FindAll(p => p == l).Count != rs.Count)
                {
                    ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮1】长度不一致!");
                }
                return l.ToString();
            }

            ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮1】长度为空!");
            return "";

        }

        /// <summary>
        /// Does the same as _get_xxfx_fork_length_1 for 外被剥皮2.
        /// </summary>
        protected string _get_xxfx_fork_length_2()
        {
            StringTable newWire = _get_xxfx_SheathWire();
            List<double> rs = new List<double>();
            string nos = "";
            foreach (StringPair line in newWire)
            {
                if (line.Keys.Contains("外被剥皮2") && line["外被剥皮2"] != "")
                {
                    rs.Add(double.Parse(line["外被剥皮2"]));
                }
                if (companyno == "18")
                {
                    nos += " " + line["电路编号"];
                }
                else
                {
                    nos += " " + line["线号"];
                }
            }
            if (rs.Count > 0)
            {
                rs.Sort();
                double l = rs.Last();
                if (rs.FindAll(p => p == l).Count != rs.Count)
                {
                    ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮2】长度不一致!");
                }
                return l.ToString();
            }

            ed.WriteMessage("\n护套线组" + nos + "各电线上标的【外被剥皮2】长度为空!");
            return "";
        }

        /// <summary>
        /// Distinct-value reduction of column infor over the xxfxContent rows, with the same empty
        /// and mismatch messages as _get_fork_infor.
        /// </summary>
        protected string _get_xxfx_sheath_infor(string infor)
        {
            StringTable newWire = _get_xxfx_SheathWire();
            List<string> Bms = new List<string>();
            string nos = "";
            foreach (StringPair line in newWire)
            {
                if (line.Keys.Contains(infor) && line[infor] != "")
                {
                    Bms.Add(line[infor]);
                }
                if (companyno == "18")
                {
                    nos = nos + " " + line["电路编号"];
                }
                else
                {
                    nos = nos + " " + line["线号"];
                }
            }
            Bms = Bms.Distinct().ToList();
            if (Bms.Count() == 0)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【" + infor + "】信息为空！");
                return "";
            }
            else if (Bms.Count() != 1 && Bms.Count() > 1)
            {
                ed.WriteMessage("\n护套线组" + nos + "各电线上标的【" + infor + "】不一致，请检查！");
            }
            return Bms[0];
        }

        /// <summary>
        /// Like _get_xxfx_sheath_infor, but skips rows whose 电路编号 contains 地. Rows without a 电路编号
        /// column are dropped as well, and if nothing remains the empty message is written.
        /// </summary>
        protected string _get_xxfx_sheath_infor_nodi(string infor)
        {
            StringTable newWire = _get_xxfx_SheathWire();
            StringTable newWire2 = new StringTable();
            foreach (StringPair line in newWire)
            {
                if (line.Keys.Contains("电路编号") && line["电路编号"].IndexOf("地") == -1)
                {
                    newWire2.Add(line);
                }
            }

            {
                List<string> Bms = new List<string>();
                string nos = "";
                foreach (StringPair line in newWire2)
                {
                    if (line.Keys.Contains(infor) && line[infor] != "")
                    {
                        Bms.Add(line[infor]);
                    }
                    nos = nos + " " + line["电路编号"];
                }
                Bms = Bms.Distinct().ToList();
                if (Bms.Count() == 0)
                {
                    ed.WriteMessage("\n护套线组" + nos + "各电线上标的【" + infor + "】信息为空！");
                    return "";
                }
                else if (Bms.Count() != 1 && Bms.Count() > 1)
                {
                    ed.WriteMessage("\n护套线组" + nos + "各电线上标的【" + infor + "】不一致，请检查！");
                }
                return Bms[0];
            }
        }

        /// <summary>
        /// Takes column infor from a row whose 电路编号 contains 地. If several rows qualify, the last
        /// one in wire order wins; if none does, it returns "" without a message.
        /// </summary>
        protected string _get_xxfx_sheath_infor_di(string infor)
        {
            StringTable newWire = _get_xxfx_SheathWire();
            string cecode = "";
            foreach (StringPair line in newWire)
            {
                if (line.Keys.Contains("电路编号") && line["电路编号"].IndexOf("地") != -1 && line.Keys.Contains(infor) && line[infor] != "")
                {
                    cecode = line[infor];
                }
            }

            return cecode;
        }

        /// <summary>
        /// Quiet variant: returns the first non-empty value of infor in wire order, or "" when
        /// there is none, without checking that the wires agree.
        /// </summary>
        protected string _get_xxfx_sheath_gx(string infor)
        {
            StringTable newWire = _get_xxfx_SheathWire();
            List<string> Bms = new List<string>();
            foreach (StringPair line in newWire)
            {
                if (line.Keys.Contains(infor) && line[infor] != "")
                {
                    Bms.Add(line[infor]);
                }
            }
            Bms = Bms.Distinct().ToList();
            string gx = "";
            if (Bms.Count() > 0)
            {
                gx = Bms[0];
            }
            return gx;
        }

        /// <summary>
        /// Finds the supplier code for part code infor. Flag 端子 searches dwgterminalData and any
        /// other flag searches dwgfssData, both on 编码. It returns the first matching row's 供方编码, or
        /// "" when infor is empty, nothing matches or the column is blank.
        /// </summary>
        protected string _get_dwgterminalcode(string flag, string infor)
        {
            string strRet = "";
            StringTable newWire = new StringTable();
            if (infor != "")
            {
                if (flag == "端子")
                {
                    newWire = this.dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                }
                else
                {
                    newWire = this.dwgfssData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                }

                if (newWire.Count() > 0)
                {
                    StringPair strP1 = newWire[0];
                    if (strP1.Keys.Contains("供方编码") &&  strP1["供方编码"] != "")
                    {
                        strRet = strP1["供方编码"];
                    }
                }
            }

            return strRet;
        }

        /// <summary>
        /// Throws on an empty group, because the length helpers index SheathWire[0]. Each optional
        /// attribute is added only when its helper returns a non-empty result, and the helper is
        /// called again to get the value.
        /// </summary>
        public virtual void Draw()
        {
            if (this.SheathWire == null || this.SheathWire.Count == 0)
            {
                throw new System.Exception("护套线组内没有一根电线");
            }

            StringPair wireInfo = this._get_wire_info();
            if (_get_fork_length_1() != "")
            {
                // The P-suffixed key carries the same strip length as a second block attribute.
                wireInfo.Add("外被剥皮1", _get_fork_length_1());
                wireInfo.Add("外被剥皮1P", _get_fork_length_1());
            }
            if (_get_fork_length_2() != "")
            {
                wireInfo.Add("外被剥皮2", _get_fork_length_2());
                wireInfo.Add("外被剥皮2P", _get_fork_length_2());
            }
            if (_get_sheath_wire_length() != "")
            {
                wireInfo.Add("长度", _get_sheath_wire_length());
            }
            // Adds the numbered 闭口管n entries from _get_all_prefix to the map.
            wireInfo = wireInfo + _get_all_prefix();
            wireInfo.Add("块名", "护套线工艺卡");

            // These are attribute values written into the block; insertPoint, not these values,
            // sets the block's position in the drawing.
            wireInfo.Add("插入点X", "0.0");
            wireInfo.Add("插入点Y", "0.0");
            



            if (this.tilesContent != null)
            {
                // Title-block content is merged last, after all wire attributes.
                wireInfo = wireInfo + this.tilesContent;
            }
            // AttribBlock.InsertBlock receives the full attribute map, including 块名, and the
            // returned id is kept in entitys.
            this.entitys.Add(AttribBlock.InsertBlock(wireInfo, this.insertPoint));

        }
    }

}
