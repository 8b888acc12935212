/*
 * Builds one twisted-wire process card. _get_wire_info turns every wire of spinWire into a row of
 * attribute values. Each row draws on several tables: UL gauge from dwgdxData, supplier and lay
 * length (绞距) from sourceContent, cut length from the 下线表, a length tolerance from wcpgcContent
 * chosen by customer and length range, and supplier terminal codes from dwgterminalData. Each row
 * is stored in newspinWire, and also merged into one pair whose tag names carry the wire's index.
 * Draw calls it first, then adds the largest twisted length and largest lay length and inserts the
 * card blocks. When there are more than six wires, it adds overflow data rows and packs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 定制工艺图生成
    /// </summary>
    public class TalvolorSpinCard : SpinCard
    {
        //颜色字典
        public WireColor colorDict { get; set; }
        //新的绞线卡属性表
        public StringTable newspinWire { get; set; }
        //分叉长度
        public double fccd { get; set; }
        /// <summary>
        /// Rows of 线号, 线径 and UL线径; the UL线径 found for a wire's 线号 replaces its 线径 on the card.
        /// </summary>
        public StringTable dwgdxData { get; set; }
        //外框公差表
        public StringTable wcpgcContent { get; set; }
        //绞后长度列表
        public List<string> jhcdlist { get; set; }


        public TalvolorSpinCard()
        {
            dwgterminalData = new StringTable();
            newspinWire = new StringTable();
            wcpgcContent = new StringTable();
            jhcdlist = new List<string>();
        }
        protected override StringPair _get_wire_info()
        {
            // Rebuilt on each call, so the row count Draw checks matches the wires of this call.
            newspinWire = new StringTable();
            StringPair pt = new StringPair();
            int i = 0;
            foreach (StringPair wire in spinWire)
            {
                //得到线号，线种，线径，颜色，裁线长度和端子
                wireInfo.Clear();
                // Later code relies on these positions: 0 线号, 2 线径, 4 裁线长度, 5 and 6 the terminals.
                // Appended after them are 7 供应商, 8 绞距, 9 绞后长度, 圈数 (only when computed), 形状 and 员数.
                wireInfo = new List<string>() { "线号", "线种", "线径", "颜色", "裁线长度", "端子1", "端子2" };
                // The wire's values, in the same order as wireInfo.
                List<string> wirevalue = wire ^ wireInfo;

                //用UL线径替换线径
                StringTable findUlTable = new StringTable();
                StringPair finds = new StringPair();
                if (wirevalue[0] != "")
                {
                    // If a row matches, its UL线径 replaces the gauge, or the gauge is blanked when
                    // that row has no UL线径. With no match the wire's own 线径 stays.
                    findUlTable = dwgdxData ^ new StringPair(new List<string> { "线号" }, new List<string> { wirevalue[0] });
                    if (findUlTable.Count() > 0)
                    {
                        finds = findUlTable[0];
                        if (finds.Keys.Contains("UL线径") && finds["UL线径"] != "")
                        {
                            wirevalue[2] = finds["UL线径"];
                        }
                        else
                        {
                            wirevalue[2] = "";
                        }
                    }
                }
                
                //在线材表中查找线号对应的供应商和绞距
                string tmPL = "";
                string jrsm = "";
                string jiaoju = "";
                if (wire.Keys.Contains("线号") && wire["线号"] != "")
                {
                    tmPL = wire["线号"];
                    // The first source row with the same 线号 supplies 供应商 and 绞距. If there is no
                    // match, both stay empty.
                    StringTable findTable = sourceContent ^ new StringPair(new List<string> { "线号" }, new List<string> { tmPL });
                    if (findTable.Count() > 0)
                    {
                        StringPair finds1 = findTable[0];
                        //供应商
                        if (finds1.Keys.Contains("供应商") && finds1["供应商"] != "")
                        {
                            jrsm = finds1["供应商"];
                        }
                        //绞距
                        if (finds1.Keys.Contains("绞距") && finds1["绞距"] != "")
                        {
                            jiaoju = finds1["绞距"];
                        }
                    }
                }
                //在下线表中查找回路号对应的切断长
                StringTable findXlTable = new StringTable();
                StringPair findXl = new StringPair();
                if (wirevalue[0] != "")
                {
                    // The first 下线表 row whose 回路号 equals the wire number gives the cut length. A
                    // match without 切断长 blanks it, and no match keeps the wire's own 裁线长度.
                    findXlTable = xxfxContent ^ new StringPair(new List<string> { "回路号" }, new List<string> { wirevalue[0] });
                    if (findXlTable.Count() > 0)
                    {
                        findXl = findXlTable[0];
                        if (findXl.Keys.Contains("切断长") && findXl["切断长"] != "")
                        {
                            wirevalue[4] = findXl["切断长"];
                        }
                        else
                        {
                            wirevalue[4] = "";
                        }
                    }
                }

                wireInfo.Add("供应商");
                wireInfo.Add("绞距");
                wirevalue.Add(jrsm);
                wirevalue.Add(jiaoju);

                //绞后长度
                double wjczd = 0;
                //正公差
                double zgc = 0;
                //负公差
                double fgc = 0;
                //长度区间
                double lengthJs = 0;
                //外框pgcContent
                StringTable findpgcTable = new StringTable();
                StringTable wgkTable = new StringTable();
                StringPair CDqj = new StringPair();
                //绞距
                double speedLength = 0;
                string speedls = "";
                //正则匹配
                Regex NumberRegex = new Regex("^[+-]?\\d*[.]?\\d*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                // A missing or non-numeric 长度 leaves lengthJs at 0, and the tolerance rows are
                // then matched against 0.
                if (wire.Keys.Contains("长度") && wire["长度"] != "" && NumberRegex.Match(wire["长度"]).Success)
                {
                    lengthJs = Convert.ToDouble(wire["长度"]);
                }
                // Tolerances apply only when the title row names a customer, and only rows for
                // that customer are considered.
                if (tilesContent.Keys.Contains("客户") && tilesContent["客户"] != "")
                {
                    findpgcTable = wcpgcContent ^ new StringPair(new List<string>() { "客户" }, new List<string>() { tilesContent["客户"] });
                    if (findpgcTable.Count() > 0)
                    {
                        foreach (StringPair sp in findpgcTable)
                        {
                            if (sp.Keys.Contains("起点") && sp["起点"] != ""
                                && sp.Keys.Contains("终点") && sp["终点"] != ""
                                && NumberRegex.Match(sp["起点"]).Success && NumberRegex.Match(sp["终点"]).Success)
                            {
                                double qd = Convert.ToDouble(sp["起点"]);
                                double zd = Convert.ToDouble(sp["终点"]);
                                // Both ends of the range count. Example: with ranges 0–500 and
                                // 500–1000, a length of 500 falls in both, and the first row kept
                                // wins.
                                if (lengthJs >= qd && lengthJs <= zd)
                                {
                                    wgkTable.Add(sp);
                                }
                            }
                        }
                    }
                    if (wgkTable.Count() > 0)
                    {
                        CDqj = wgkTable[0];
                        if (CDqj.Keys.Contains("正公差") && CDqj["正公差"] != "" && NumberRegex.Match(CDqj["正公差"]).Success
                            && NumberRegex.Match(CDqj["正公差"]).Success)
                        {
                            zgc = Convert.ToDouble(CDqj["正公差"]);
                        }
                        if (CDqj.Keys.Contains("负公差") && CDqj["负公差"] != "" && NumberRegex.Match(CDqj["负公差"]).Success
                            && NumberRegex.Match(CDqj["负公差"]).Success)
                        {
                            fgc = Convert.ToDouble(CDqj["负公差"]);
                        }          
                    }
                }
                //绞后长度
                List<string> zxsrl = wire ^ new List<string>(){"长度", "加余量1", "加余量2"};
                wjczd = zxsrl.Select(p => string.IsNullOrEmpty(p) ? 0 : double.Parse(p)).Aggregate((n, p) => n += p);
                // Adds half of 正公差 minus 负公差 to the summed length. Example: 800 + 10 + 5 = 815,
                // and 正公差 6 with 负公差 2 adds 2, giving 817.
                wjczd += (zgc - fgc) / 2;

                jhcdlist.Add(wjczd.ToString());
                wireInfo.Add("绞后长度");
                wirevalue.Add(wjczd.ToString());
                //圈数
                if (wireInfo.Contains("绞距") && !string.IsNullOrEmpty(wirevalue[8]))
                {
                    try
                    {
                        speedLength = Convert.ToDouble(wirevalue[8]);
                    }
                    catch
                    {
                        ed.WriteMessage("\n电线" + wirevalue[0] + "属性块中的绞距为非数值类型！");
                    }
                }
                if (wjczd != 0 && speedLength != 0)
                {
                    // Example: 817 / 25 = 32.68, which rounds to 33 turns. Math.Round rounds
                    // halves to even, so 32.5 gives 32.
                    double ls = wjczd / speedLength;
                    speedls = Convert.ToInt32(Math.Round(ls, 0)).ToString();
                    wirevalue.Add(speedls);
                    wireInfo.Add("圈数");
                }

                //判断线芯类型属性
                string lxxz = "";
                // Shape is "T" plus the last character of the wire number's part before the first
                // '.'. With no '.', the shape stays empty.
                if (tmPL.IndexOf('.') > -1)
                {
                    lxxz = tmPL.Split('.')[0];
                }
                if (lxxz.Length > 0)
                {
                    lxxz = lxxz.Substring(lxxz.Length - 1, 1);
                    lxxz = "T" + lxxz;
                }
                wireInfo.Add("形状");
                wirevalue.Add(lxxz);

                //员数属性增加
                wireInfo.Add("员数");
                wirevalue.Add("1");

                //1的终端
                if (wirevalue[5] != "")
                {
                    string findBM1 = wirevalue[5];
                    StringTable findTable = dwgterminalData ^ new StringPair(new List<string>() { "编码" }, new List<string>() { findBM1 });
                    if (findTable.Count() > 0)
                    {
                        StringPair dicts = findTable[0];
                        if (dicts["供方编码"] != "")
                        {
                            wirevalue[5] = dicts["供方编码"];
                        }
                        else
                        {
                            wirevalue[5] = "";
                        }
                    }
                    else
                    {
                        wirevalue[5] = "";
                    }
                }
                //2的终端
                if (wirevalue[6] != "")
                {
                    string findBM2 = wirevalue[6];
                    StringTable findTable = dwgterminalData ^ new StringPair(new List<string>() { "编码" }, new List<string>() { findBM2 });
                    if (findTable.Count() > 0)
                    {
                        StringPair dicts = findTable[0];
                        if (dicts["供方编码"] != "")
                        {
                            wirevalue[6] = dicts["供方编码"];
                        }
                        else
                        {
                            wirevalue[6] = "";
                        }
                    }
                    else
                    {
                        wirevalue[6] = "";
                    }
                }


                //为新绞线表添加加上各属性值的电线
                newspinWire.Add(new StringPair(wireInfo, wirevalue));
                //为属性块的Tag加上序号
                i = i + 1;
                // Names ending in 1 get the wire index plus A, names ending in 2 get the index
                // plus B, and all others get the index appended. Example: for the second wire, 端子1
                // becomes 端子2A, 端子2 becomes 端子2B and 线号 becomes 线号2.
                List<string> tagInfo = wireInfo.Select(p => p.Substring(p.Length - 1, 1) == "1" ? p.Substring(0, p.Length - 1) + i.ToString() + "A" : p.Substring(p.Length - 1, 1) == "2" ? p.Substring(0, p.Length - 1) + i.ToString() + "B" : p + i.ToString()).ToList();
                // Each wire's tagged values are added into the single pair that becomes the card's
                // attributes.
                pt += new StringPair(tagInfo, wirevalue);
            }

            return pt;
        }
        /// <summary>
        /// 将绞线工艺卡表格图块信息按照指定位置插入工艺图
        /// </summary>
        public override void Draw()
        {
            // A group with no wires cannot produce a card, so drawing stops with an exception.
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new Exception("绞线组内没有一根电线");
            }
            //绞线规格，添加绞后长度
            StringPair card_info = this._get_wire_info();
            string jhcd = "";
            //取最大的绞后长度
            if (jhcdlist.Count() > 0)
            {
                // The largest twisted length, compared as numbers; it stays empty when no wire was
                // processed.
                jhcd = jhcdlist.Max(p => double.Parse(p)).ToString();  
            }
            card_info.Add("绞后长度", jhcd);
            //生成绞线卡

            if (this.fccd != 0)
            {
                card_info.Add("分叉长度", fccd.ToString());
            }
            List<double> valuelist = new List<double>();
            string jjRows = "";
            // Keys that contain 线号 hold the tagged wire numbers. The 绞距 of each wire is looked up
            // again in sourceContent, and the largest goes on the card. Example: 20 and 25 give
            // "25".
            foreach (string key in card_info.Keys.ToList())
            {
                string wirename = "";
                StringTable findTable = new StringTable();
                StringPair findp = new StringPair();
                if (key.IndexOf("线号") != -1 && card_info[key] != "")
                {
                    wirename = card_info[key];
                    findTable = sourceContent ^ new StringPair(new List<string>() { "线号" }, new List<string>() { wirename });
                    if (findTable.Count() > 0)
                    {
                        findp = findTable[0];
                        //绞距
                        if (findp.Keys.Contains("绞距") && findp["绞距"] != "")
                        {
                            valuelist.Add(double.Parse(findp["绞距"].ToString()));
                        }
                    }
                }
            }
            if (valuelist.Count() > 0)
            {
                jjRows = valuelist.Max().ToString();//绞距
            }
            card_info.Add("绞距", jjRows);    

            // Exactly two wires use the jiaoxian-2 block; any other count uses jiaoxian-n.
            if (this.newspinWire.Count() == 2)
            {
                card_info.Add("块名", "jiaoxian-2");
            }
            else
            {
                card_info.Add("块名", "jiaoxian-n");
            }
            card_info.Add("插入点X", "0.0");
            card_info.Add("插入点Y", "0.0");
            // Fixed offsets from insertPoint place the spec block and, below, the process-card
            // block that carries the same attributes.
            Point3d cardPoint = this.insertPoint + new Vector3d(86, -17.1, 0);
            ObjectId cardEnity = AttribBlock.InsertBlock(card_info, cardPoint);
            entitys.Add(cardEnity);

            if (card_info.Keys.Contains("块名"))
            {
                // Only the block name changes, so the second block gets every attribute the first
                // one did.
                card_info.Remove("块名");
            }
            card_info.Add("块名", "绞线工艺卡");
            Point3d spcardPoint = this.insertPoint + new Vector3d(4.9, -15.1, 0);
            ObjectId spcardEnity = AttribBlock.InsertBlock(card_info, spcardPoint);
            entitys.Add(spcardEnity);

            List<List<ObjectId>> entlist = new List<List<ObjectId>>();

            // Rows from index 6 onward do not fit on the card. Each gets its own 绞线工艺卡数据 block,
            // stacked 8.6 units apart from 79.7 units below the card. With the two card blocks as
            // one unit, they are then packed inside the fixed bounds. Example: 8 wires give blocks
            // at 79.7 and 88.3 below.
            if (this.newspinWire.Count() > 6)
            {
                List<ObjectId> c4ent = new List<ObjectId>();
                c4ent.Add(cardEnity);
                c4ent.Add(spcardEnity);
                entlist.Add(c4ent);

                Point3d cardPoint1 = spcardPoint - new Vector3d(0, 79.7, 0);
                for (int i = 6; i < this.newspinWire.Count(); i++)
                {
                    StringPair card1_info = new StringPair();
                    // The row keeps its untagged attribute names, because each data block shows a
                    // single wire.
                    card1_info += this.newspinWire[i];
                    card1_info.Add("块名", "绞线工艺卡数据");
                    card1_info.Add("插入点X", "0.0");
                    card1_info.Add("插入点Y", "0.0");
                    ObjectId cardEnity1 = AttribBlock.InsertBlock(card1_info, cardPoint1);
                    entitys.Add(cardEnity1);
                    List<ObjectId> cinfoE = new List<ObjectId>();
                    cinfoE.Add(cardEnity1);
                    entlist.Add(cinfoE);
                    cardPoint1 = cardPoint1 - new Vector3d(0, 8.6, 0);
                }

                EntityPack epa = new EntityPack() { minShift = new Point2d(0, -290), maxShift = new Point2d(280, 0), insertPoint = new Point2d(insertPoint.X, insertPoint.Y) };
                epa.Pack(entlist);
               
            }
        }
    }
}
