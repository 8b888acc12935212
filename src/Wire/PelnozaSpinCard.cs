/*
 * Draws one twisted-wire process card for a group of wires. _get_wire_info walks the group and
 * reads each wire's fields, translating colours according to curys. It gathers twist pitch and
 * fork lengths from sourceContent into jjlist, kccdlistA and kccdlistB, and suffixes every field
 * key with the wire's index. Draw adds the first value of each list and the twisted length, picks
 * a block by wire count, merges the title data, inserts the block and adds two hidden marker
 * lines. The three lists start empty in the constructor and only grow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    public class PelnozaSpinCard : SpinCard
    {
        #region 属性
        /// <summary>
        /// Candidate construction entries, read by _get_construct for their 电线构成号 and 绞线、护套线构成号
        /// keys.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Selects the colour translation: "1" uses ecColorTrans2, "2" uses ecColorTrans, and any
        /// other value leaves colours as read.
        /// </summary>
        public string curys { get; set; }
        /// <summary>
        /// Twist pitch values gathered by _get_wire_info. kccdlistA and kccdlistB hold the fork
        /// lengths found at each wire's first and second end positions.
        /// </summary>
        public List<string> jjlist { get; set; }
        public List<string> kccdlistA { get; set; }
        public List<string> kccdlistB { get; set; }
        #endregion

        public PelnozaSpinCard()
        {
            this.jjlist = new List<string>();
            this.kccdlistA = new List<string>();
            this.kccdlistB = new List<string>();
        }

        #region 方法
        /// <summary>
        /// 获取构成号
        /// </summary>
        /// <returns></returns>
        private string _get_total_construct()
        {
            List<string> constructs = this.spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList<string>();
            // Wires without 构成号 contribute an empty string, so wires A, B and one without a number
            // give "A&B&". Aggregate throws on an empty group.
            return constructs.Aggregate((n, p) => n = n + "&" + p);
        }

        /// <summary>
        /// Builds the card's attribute pairs wire by wire. As a side effect it fills jjlist and the
        /// two fork lists, and alerts the user when the group disagrees.
        /// </summary>
        protected override Fenbevia.StringPair _get_wire_info()
        {
            Fenbevia.StringPair ret = new Fenbevia.StringPair();
            string prefix = "";
            string leftWire = "";
            string rightWire = "";
            int index = 0;
            foreach (var sp in spinWire)
            {
                //1.0 获取电线基本信息
                this.wireInfo.Clear();
                // Indexes into value follow this order: 1 is 线号, 3 is 颜色, 9 is 位置1 and 10 is 位置2.
                this.wireInfo = new List<string>() { "构成号", "线号", "线径", "颜色", "裁线长度", "端子1", "端子2","防水栓1","防水栓2", "位置1", "位置2" };
                List<string> value = sp ^ this.wireInfo;
                if (value[1] != "")
                {
                    // The prefix is the 线号 text before the first dot, so "JX3.1" gives "JX3". The
                    // last non-empty one is the one named in the alert texts.
                    prefix = value[1].Split('.')[0];
                }
                // leftWire and rightWire keep the last non-empty end positions and only name the
                // positions in the fork alerts.
                if (value[9] != "")
                {
                    leftWire = value[9];
                }

                if (value[10] != "")
                {
                    rightWire = value[10];
                }

                //翻译颜色
                if (colorDict != null && value[3] != "")
                {
                    if (this.curys == "1")
                    {
                        value[3] = colorDict.ecColorTrans2(value[3]);
                    }
                    else if(this.curys == "2")
                    {
                        value[3] = colorDict.ecColorTrans(value[3]);
                    }
                }

                //2.0 获取绞线绞距\开叉长度信息
                Fenbevia.StringTable tableCode = new StringTable();
                Fenbevia.StringTable tableCodeA = new StringTable();
                Fenbevia.StringPair pairCodeA = new StringPair();
                Fenbevia.StringTable tableCodeB = new StringTable();
                Fenbevia.StringPair pairCodeB = new StringPair();
                // Pitch and fork lookups need a 线号; a wire without one adds nothing to the three
                // lists.
                if (value[1] != "")
                {
                    //2.0.1 获取绞距信息
                    tableCode = this.sourceContent ^ new Fenbevia.StringPair(new string[] { "线号" },
                        new string[] { value[1]});
                    foreach (var sc in tableCode)
                    {
                        if (sc.Keys.Contains("绞距") && sc["绞距"] != "")
                        {
                            this.jjlist.Add(sc["绞距"]);
                        }
                    }

                    //2.0.2 获取开叉信息
                    if (value[9] != "")
                    {
                        // Only the first sourceContent row matching both the 线号 and this end's
                        // position supplies the fork length.
                        tableCodeA = this.sourceContent ^ new Fenbevia.StringPair(new string[] { "线号", "位置" },
                        new string[] { value[1], value[9] });
                        if (tableCodeA.Count() > 0)
                        {
                            pairCodeA = tableCodeA[0];
                            if (pairCodeA.Keys.Contains("分叉") && pairCodeA["分叉"] != "")
                            {
                                this.kccdlistA.Add(pairCodeA["分叉"]);
                            }
                        }
                    }

                    if (value[10] != "")
                    {
                        tableCodeB = this.sourceContent ^ new Fenbevia.StringPair(new string[] { "线号", "位置" },
                        new string[] { value[1], value[10] });
                        if (tableCodeB.Count() > 0)
                        {
                            pairCodeB = tableCodeB[0];
                            if (pairCodeB.Keys.Contains("分叉") && pairCodeB["分叉"] != "")
                            {
                                this.kccdlistB.Add(pairCodeB["分叉"]);
                            }
                        }
                    }
                }

                //线号编号
                index = index + 1;
                // Keys get the wire's 1-based index so pairs of different wires don't clash. For
                // the second wire, 线号 becomes 线号2, 端子1 becomes 端子2A and 位置2 becomes 位置2B.
                var tempWireInfo = this.wireInfo.Select(p => { 
                    if (p.Substring(p.Length - 1, 1) == "1"){
                        return p.Substring(0, p.Length - 1) + index.ToString() + "A";
                    }else if(p.Substring(p.Length - 1, 1) == "2"){
                        return p.Substring(0, p.Length - 1) + index.ToString() + "B";
                    }else {
                        return p + index.ToString();
                    } 
                    }).ToList<string>();
                
                // + joins this wire's indexed pairs onto the accumulated result.
                ret = ret + new StringPair(tempWireInfo, value);
            }
            //开叉以及绞距统一性验证
            this.jjlist = this.jjlist.Distinct().ToList<string>();
            if (this.jjlist.Count() > 1)
            {
                Application.ShowAlertDialog("\n当前绞线 " + prefix + " 绞距 信息不统一，请检查！");
            }
            this.kccdlistA = this.kccdlistA.Distinct().ToList<string>();
            if (this.kccdlistA.Count() > 1)
            {
                Application.ShowAlertDialog("\n当前绞线" + prefix + "在位置 " + leftWire + " 分叉 信息不统一，请检查！");
            }
            this.kccdlistB = this.kccdlistB.Distinct().ToList<string>();
            if (this.kccdlistB.Count() > 1)
            {
                Application.ShowAlertDialog("\n当前绞线" + prefix + "在位置 " + rightWire + " 分叉 信息不统一，请检查！");
            }

            return ret;
        }
        /// <summary>
        /// 获取唯一构成序列
        /// </summary>
        /// <returns></returns>
        private string _get_construct()
        {
            //1.0 获取电线构成序列
            List<string> constArr = this.spinWire.Select<Fenbevia.StringPair, string>(p=>p.Keys.Contains("构成号")?p["构成号"]:"").ToList<string>();
            // Sorting both lists lets the pairwise comparison match construction numbers whatever
            // the wire order, so wires listed as B, A match an entry listing A, B.
            constArr.Sort();
            //2.0 全匹配匹配
            foreach (var sp in this.spinConstruct)
            {
                List<string> tempArr = sp.FindAll(p => p.Key == "电线构成号").Select(p=>p.Value).ToList<string>();
                tempArr.Sort();
                if (constArr.Count == tempArr.Count)
                {
                    List<KeyValuePair<string, string>> buf = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < constArr.Count; i++)
                    {
                        buf.Add(new KeyValuePair<string, string>(constArr[i], tempArr[i]));
                    }

                    // An entry matches only when every sorted pair agrees. The first matching
                    // entry's 绞线、护套线构成号 is returned, or "" when none match.
                    if (buf.FindAll(p => p.Key == p.Value).Count == tempArr.Count)
                    {
                        return sp.Find(p=>p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }
            return "";
        }

        public override void Draw()
        {
            // A card needs at least one wire; an empty or null group throws instead of drawing.
            if (this.spinWire == null || this.spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }
            //1.0 汇总绞线块属性
            Fenbevia.StringPair attrs = this._get_wire_info();
            // Pitch and fork attributes are added only when some wire supplied them, each using
            // the first distinct value collected.
            attrs.Add("绞后长度", this._get_spin_length());
            if (this.jjlist.Count() > 0)
            {
                attrs.Add("绞距", this.jjlist[0]);
            }
            if (this.kccdlistA.Count() > 0)
            {
                attrs.Add("左开叉长度", this.kccdlistA[0]);
            }
            if (this.kccdlistB.Count() > 0)
            {
                attrs.Add("右开叉长度", this.kccdlistB[0]);
            }
            //2.0 按电线根数选择工艺卡块
            if (this.spinWire.Count <= 2)
            {
                // One or two wires use 绞线工艺卡2, three use 绞线工艺卡3, and four or more use 绞线工艺卡4.
                attrs.Add("块名", "绞线工艺卡2");
            }
            else if (this.spinWire.Count == 3)
            {
                attrs.Add("块名", "绞线工艺卡3");
            }
            else
            {
                attrs.Add("块名", "绞线工艺卡4");
            }
            attrs.Add("插入点X", "0.0");
            attrs.Add("插入点Y", "0.0");
            if (this.tilesContent != null)
            {
                attrs = attrs + this.tilesContent;
            }
            // Title data is merged after 块名 is set; a non-empty blockName then replaces whatever
            // 块名 the merged pairs hold.
            if (this.blockName != null && this.blockName != "")
            {
                attrs.Remove("块名");
                attrs["块名"] = this.blockName;
            }
            //3.0 插入工艺卡块
            Point3d blockPoint = this.insertPoint + new Vector3d(75, -42, 0);
            // The block goes 75 right and 42 down from the card's insertPoint.
            this.entitys.Add(AttribBlock.InsertBlock(attrs, blockPoint));

            //4.0 添加隐藏的端点线
            CadSimpleSkitch css = new CadSimpleSkitch();
            // These lines are 0.01 long, at offsets (-85,-28) and (85,28) from the block point.
            // They let the card's entities reach those corners while the lines themselves stay
            // hidden.
            Point3d topLeft = blockPoint + new Vector3d(-85, -28, 0);
            Point3d botRight = blockPoint + new Vector3d(85, 28, 0);
            Point3d topLeftEnd = blockPoint + new Vector3d(-85.01, -28, 0);
            Point3d botRightEnd = blockPoint + new Vector3d(85.01, 28, 0);
            this.entitys.Add(css.DrawLine(topLeft, topLeftEnd));
            this.entitys.Add(css.DrawLine(botRight, botRightEnd));
            css.Commit();

            css = new CadSimpleSkitch();
            // Count-1 and Count-2 are the two lines just added; anything added in between would
            // shift these indices.
            css.Hide(this.entitys[this.entitys.Count - 1]);
            css.Hide(this.entitys[this.entitys.Count - 2]);
            css.Commit();
        }
        #endregion
    }
}
