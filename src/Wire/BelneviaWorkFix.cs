/*
 * Builds the fixture drawing for each work station: framed table pages with wire rows and a
 * totalled material list, then connector drawings below them. BelneviaPreFix.Draw reads the wiring
 * table and the table prompted as 下线分析表 from the drawing. It then creates one BelneviaWorkFix per
 * work code, 440 units apart, giving each both tables and its page number. DrawTable prepares the
 * station's wire rows (_prepare_wire_info) and the materials at its connector positions
 * (_prepare_mat_info). It pages them 23 wire rows and 8 material rows per frame and inserts each
 * page as an attribute block, stacking pages 330 units upward. DrawConnector then stacks each
 * connector downward from below the first frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Data;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;

using App = Autodesk.AutoCAD.ApplicationServices.Application;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 工装图类
    /// </summary>
    /// 
    public class BelneviaWorkFix : WorkFix
    {
        /// <summary>
        /// Rows from the 下线分析表 table; _prepare_wire_info takes 电线编码 from the first row whose 线号
        /// matches, so it must be assigned before drawing.
        /// </summary>
        public StringTable xxfxwireContent;
        public BelneviaWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent,
            Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            xxfxwireContent = new StringTable();
        }
        //对导线信息不同的处理 - 同线号提取第一个，同短路线号按短路处理
        private StringTable _prepare_wire_info()
        {
            //从源表格中挑出所有含 <线号> 属性的对象
            var wireContent = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            // Narrows the rows to this instance's workCode through the 工位 pair.
            wireContent = wireContent ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            StringTable realwireContent = new StringTable();
            List<string> wires = new List<string>();
            foreach (StringPair p in wireContent)
            {
                // The first row for each wire number wins; later rows with the same 线号 are
                // dropped.
                if (p.Keys.Contains("线号") && !wires.Contains(p["线号"]))
                {
                    wires.Add(p["线号"]);
                    realwireContent.Add(p);
                }
            }

            // Shorting rows are read from the whole sourceContent, not only this station's rows.
            StringTable shortContent = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            StringPair shortWires = new StringPair();
            foreach (StringPair sp in shortContent)
            {
                string w = sp["短路线号"];
                // A value such as "W1/W2" yields W1 and W2, plus the 搭接 wire if present; empty
                // parts from doubled or trailing slashes are removed.
                List<string> waim = w.Split('/').ToList();
                if (sp.Keys.Contains("搭接")) waim.Add(sp["搭接"]);
                waim.RemoveAll(p => p == "");
                waim.Distinct();
                string e1 = sp["E1"];
                foreach (string a in waim)
                {
                    // Maps each shorted wire number to the E1 of the first shorting row naming it.
                    if (!shortWires.Keys.Contains(a))
                    {
                        shortWires.Add(a, e1);
                    }
                }
            }
            //有包含多个属性的相同线
            realwireContent = new StringTable(realwireContent.Select(p => p.ToDictionary(q => q.Key, q => q.Value)).ToList());
            realwireContent = new StringTable(realwireContent.Select(p =>
                {
                    // The branch order sets precedence: a shorted wire is 结合线 even if its number
                    // contains JX or HT, and "JXHT1" becomes 绞线. Only all-upper or all-lower JX/HT
                    // match, so "Jx5" falls through to 单支线. A row that already has 类型 keeps it.
                    if (!p.Keys.Contains("类型") && shortWires.Keys.Contains(p["线号"]))
                    {
                        p.Add("类型", "结合线");
                    }
                    else if (!p.Keys.Contains("类型") && (p["线号"].IndexOf("JX") != -1 || p["线号"].IndexOf("jx") != -1))
                    {
                        p.Add("类型", "绞线");
                    }
                    else if (!p.Keys.Contains("类型") && (p["线号"].IndexOf("HT") != -1 || p["线号"].IndexOf("ht") != -1))
                    {
                        p.Add("类型", "护套线");
                    }
                    else if (!p.Keys.Contains("类型"))
                    {
                        p.Add("类型", "单支线");
                    }
                    return p;
                }).ToList());
            // Each row is reduced to 线号, 线径, 颜色 and 类型, so the later Adds of cut length, positions
            // and 电线编码 cannot meet an existing key.
            StringTable striptimeWireContent = new StringTable(realwireContent.Select
                (p => p * new string[] { "线号", "线径", "颜色", "类型" }).ToList());
                //合并裁线长度和规格等信息
                StringTable resultContent = new StringTable();
                foreach (StringPair p in striptimeWireContent)
                {
                    //颜色转换颜色字典 
                    if (colorDict != null)
                    {
                        WireColor temwirecol = new WireColor(colorDict);
                        // curys "1" and "2" choose between the two colour translations; any other
                        // value, or no colour dictionary, leaves 颜色 unchanged, as do empty
                        // colours.
                        switch (curys)
                        {
                            case "1":
                                if (p["颜色"] != "")
                                {
                                    p["颜色"] = temwirecol.ecColorTrans2(p["颜色"]);
                                }
                                break;
                            case "2":
                                if (p["颜色"] != "")
                                {
                                    p["颜色"] = temwirecol.ecColorTrans(p["颜色"]);
                                }
                                break;
                        }
                    }


                    // Rows with an empty wire number are dropped here, after their colour was
                    // already translated.
                    if (String.IsNullOrEmpty(p["线号"])) continue;
                    string wireNo = p["线号"];

                    // Only the first workwireContent row with this 线号 supplies cut data, and only
                    // its non-empty fields are copied.
                    StringTable temcutWireContent = workwireContent ^ new StringPair(new string[] { "线号" }, new string[] { wireNo });
                    if (temcutWireContent.Count() > 0)
                    {
                        StringPair cutWireContent = temcutWireContent[0];
                        if (cutWireContent.Keys.Contains("裁线长度") && cutWireContent["裁线长度"] != "") p.Add("裁线长度", cutWireContent["裁线长度"]);
                        if (cutWireContent.Keys.Contains("位置1") && cutWireContent["位置1"] != "") p.Add("位置1", cutWireContent["位置1"]);
                        if (cutWireContent.Keys.Contains("位置2")&& cutWireContent["位置2"]!="") p.Add("位置2", cutWireContent["位置2"]);
                        if (cutWireContent.Keys.Contains("孔位1") && cutWireContent["孔位1"] != "") p.Add("孔位1", cutWireContent["孔位1"]);
                        if (cutWireContent.Keys.Contains("孔位2") && cutWireContent["孔位2"] != "") p.Add("孔位2", cutWireContent["孔位2"]);
                    }
                    StringTable temelectContent = xxfxwireContent ^ new StringPair(new string[] { "线号" }, new string[] { wireNo });
                    if (temelectContent.Count() > 0)
                    {
                        StringPair electcontent = temelectContent[0];
                        if (electcontent.Keys.Contains("电线编码") && electcontent["电线编码"] != "") p.Add("电线编码", electcontent["电线编码"]);
                    }
                    resultContent.Add(p);
                    
                }
            return resultContent;
        }
        //材料表合并处理
        private StringTable _prepare_mat_info()
        {
            // Collects the positions of this station's connectors, including virtual ones; every
            // source row at those positions, from any station, becomes a material candidate.
            var matInfos = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            matInfos = matInfos ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            var tileNos = new List<string>();
            foreach (StringPair sp in matInfos)
            {
                if (sp.Keys.Contains("位置")) tileNos.Add(sp["位置"]);
            }
            tileNos.Distinct();
            StringTable allMatsContent = new StringTable();
            foreach (StringPair sp in sourceContent)
            {
                if (sp.Keys.Contains("位置") && tileNos.Contains(sp["位置"])) allMatsContent.Add(sp);
            }
            // Rows with a wire number belong to the wire table, not the material list.
            allMatsContent.RemoveAll(p => p.Keys.Contains("线号"));
            StringTable resultTable = new StringTable();
            // Removal runs while iterating this separate table, so Remove on allMatsContent does
            // not change the collection being enumerated.
            StringTable checkTable = new StringTable();
            foreach (StringPair sp in allMatsContent)
            {
                checkTable.Add(sp);   //都是软件处理来的表格,做一个备份
            }
            foreach (StringPair sp in checkTable)
            {
                // Terminals and sealing plugs listed as 附件 accessories are left out of the
                // material totals.
                if (sp.Keys.Contains("块名") && sp["块名"] == "附件")
                {
                    if (sp.Keys.Contains("名称"))
                    {
                        if (sp["名称"] == "端子" || sp["名称"] == "防水栓" )
                        {
                            allMatsContent.Remove(sp);
                        }
                    }
                }
            }
            StringTable illTable1 = allMatsContent / new List<string>() {"名称","编码", "供方编码" };   //材料表去重复项, 保留第一个
            foreach (StringPair sp in illTable1)
            {
                StringTable t = allMatsContent ^ sp;  //t为名称和供方编码相同的项
                // A missing, empty or non-numeric 数量 counts as 1. For example, quantities "2", "",
                // "1.5" sum to 2+1+1.5 = 4.5.
                double sum = t.Sum(p =>
                {
                    // AllowDecimalPoint permits no sign or surrounding spaces, so "-2" or " 3"
                    // also fail to parse and count as 1.
                    if (p.Keys.Contains("数量") &&!String.IsNullOrEmpty(p["数量"]))
                    {
                        string stw=p["数量"];
                        bool be=double.TryParse(stw, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                        if(be)return qty;
                        else return 1.0;
                    }
                    else return 1.0;
                }); //求所有同名称同供方编码数量之和
                // The total is added to the kept first row as text, next to its own 数量.
                sp.Add("汇总", sum.ToString());   //在保留项添加<汇总>属性
                resultTable.Add(sp);
            }
            return resultTable;
        }
        /// <summary>
        /// 绘制表格
        /// </summary>
        protected override void DrawTable()
        {
            ObjectId id = new ObjectId();
            StringTable wireTablePart = _prepare_wire_info();
            StringTable matTablePart = _prepare_mat_info();
            // ps is the shared frame header; every page of this station gets the same 总页 and 页码,
            // taken from totalPage and currentPage.
            StringPair ps = new StringPair(tilesContent);
            ps.Add("工位", workCode);
            if (ps.Keys.Contains("总页"))
                ps.Remove("总页");
            ps.Add("总页", totalPage.ToString());
            if (ps.Keys.Contains("页码"))
                ps.Remove("页码");
            ps.Add("页码", currentPage.ToString());
            List<StringTable> wtt = new List<StringTable>();
            int iw = 0; StringTable wt = null;
            foreach (StringPair sp in wireTablePart)
            {
                // Starts a new page every 23 wire rows; e.g. 50 rows give pages of 23, 23 and 4.
                if (iw % 23 == 0)
                {
                    wt = new StringTable();
                    wt.Add(sp);
                    wtt.Add(wt);
                }
                else
                {
                    wt.Add(sp);
                }
                iw++;
            }
            int im = 0; StringTable mt = null;
            List<StringTable> mtt = new List<StringTable>();
            foreach (StringPair sp in matTablePart)
            {
                // Material rows page every 8; e.g. 10 materials give pages of 8 and 2.
                if (im % 8 == 0)
                {
                    mt = new StringTable();
                    mt.Add(sp);
                    mtt.Add(mt);
                }
                else
                {
                    mt.Add(sp);
                }
                im++;
            }
            Dictionary<int, Point3d> points = new Dictionary<int, Point3d>();
            // Page count is the larger of the two page lists, so with 3 wire pages and 2 material
            // pages the third frame has wire rows only.
            if (wtt.Count > 0)
            {
                //多个插入图框
                //插入外框
                for (int t = 0; t < Math.Max(wtt.Count, mtt.Count); t++)
                {
                    points.Add(t, startPoint);
                    // The header's block name and insertion point are replaced on every page, so
                    // each frame is inserted as 南京创源预装外框 at the block's own origin.
                    ps.Remove("块名");
                    ps.Remove("插入点X");
                    ps.Remove("插入点Y");
                    ps.Add("块名", "南京创源预装外框");
                    ps.Add("插入点X", "0.0");
                    ps.Add("插入点Y", "0.0");
                    StringTable wireT = new StringTable();
                    int wigai = 0;
                    foreach (StringPair sp in (t < wtt.Count ? wtt[t] : new StringTable()))
                    {
                        wigai++;
                        StringPair wirestruct = new StringPair();
                        foreach (string sk in sp.Keys)
                        {
                            // Attribute names get the row number on the page: on row 3, "位置1"
                            // becomes "位置3A", "孔位2" becomes "孔位3B" and "线号" becomes "线号3". This
                            // matches the per-row attribute names of the frame block.
                            if (sk.Substring(sk.Length - 1, 1) == "1")
                            {
                                wirestruct.Add(sk.Substring(0, sk.Length - 1) + wigai.ToString() + "A", sp[sk]);
                            }
                            else if (sk.Substring(sk.Length - 1, 1) == "2")
                            {
                                wirestruct.Add(sk.Substring(0, sk.Length - 1) + wigai.ToString() + "B", sp[sk]);
                            }
                            else
                                wirestruct.Add(sk + wigai.ToString(), sp[sk]);
                        }
                        wireT.Add(wirestruct);
                    }
                    StringTable matT = new StringTable();
                    int matgai = 0;
                    if (t < mtt.Count)
                    {
                        foreach (StringPair sp in mtt[t])
                        {
                            matgai++;
                            StringPair matstruct = new StringPair();
                            foreach (string sk in sp.Keys)
                            {
                                // Material attributes take the row number directly, e.g. "编码" on
                                // row 2 becomes "编码2".
                                matstruct.Add(sk + matgai.ToString(), sp[sk]);
                            }
                            matT.Add(matstruct);
                        }
                    }

                    StringTable matAndWireT = wireT + matT;
                    matAndWireT.Add(ps);
                    // All renamed rows and the header are folded into one StringPair, so the frame
                    // block gets every attribute of the page in a single insert.
                    StringPair allSp = matAndWireT.Aggregate((p, n) => n = n + p);

                    //弄个外框块, 旁边的侧线结构和材料表结构记清楚取每行同标题的数据构造table
                    ///在_startPoint中插入，保存为一个compound
                    id = Fenbevia.AttribBlock.InsertBlock(allSp, startPoint);
                    // Each further page of the same station is placed 330 units above the previous
                    // one.
                    startPoint = startPoint + new Vector3d(0, 330, 0);
                    List<ObjectId> temid = new List<ObjectId>();
                    temid.Add(id);
                    workfixlist.Add(temid);
                }
                // points[0] is the station's original start, so connectors begin 30 units right of
                // and 330 units below the first frame, not the last.
                _current_insert_point = points[0] - new Vector3d(-30, 330, 0);
            }
            else if (mtt.Count > 0)
            {
                //只有材料表时, 按材料表分页插入外框
                for (int t = 0; t < mtt.Count; t++)
                {
                    points.Add(t, startPoint);
                    ps.Remove("块名");
                    ps.Remove("插入点X");
                    ps.Remove("插入点Y");
                    ps.Add("块名", "南京创源预装外框");
                    ps.Add("插入点X", "0.0");
                    ps.Add("插入点Y", "0.0");
                    int matgai = 0;
                    StringTable matT = new StringTable();
                    foreach (StringPair sp in mtt[t])
                    {
                        matgai++;
                        StringPair matstruct = new StringPair();
                        foreach (string sk in sp.Keys)
                        {
                            matstruct.Add(sk + matgai.ToString(), sp[sk]);
                        }
                        matT.Add(matstruct);
                    }
                    matT.Add(ps);
                    StringPair allSp = matT.Aggregate((p, n) => n = n + p);
                    id = Fenbevia.AttribBlock.InsertBlock(allSp, startPoint);
                    startPoint = startPoint + new Vector3d(0, 330, 0);
                    List<ObjectId> temid = new List<ObjectId>();
                    temid.Add(id);
                    workfixlist.Add(temid);
                }
                _current_insert_point = points[0] - new Vector3d(-30, 330, 0);
            }
            else
            {
                // With neither wire nor material rows, a single frame holding only the header is
                // inserted.
                StringTable all = new StringTable();

                ps.Remove("块名");
                ps.Remove("插入点X");
                ps.Remove("插入点Y");
                ps.Add("块名", "南京创源预装外框");
                ps.Add("插入点X", "0.0");
                ps.Add("插入点Y", "0.0");
                all.Add(ps);
                StringPair allSp = all.Aggregate((p, n) => n = n + p);
                //弄个外框块, 旁边的侧线结构和材料表结构记清楚取每行同标题的数据构造table
                Fenbevia.AttribBlock.InsertBlock(allSp, startPoint);
                // Uses startPoint unchanged, giving the same connector origin as the paged cases.
                _current_insert_point = startPoint - new Vector3d(-30, 330, 0);
                List<ObjectId> add = new List<ObjectId>();
                add.Add(id);
                workfixlist.Add(add);
            }
        }
        /// <summary>
        /// 绘制接插件
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            // Each connector starts at the current insert point and gets this station's colour
            // dictionary and curys before drawing.
            ConnectorFix connector = new BelneviaConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                connector.colorDict = colorDict;
            }
            connector.curys = curys;
            connector.Draw();
            var ids = connector.entitys;
            workfixlist.Add(ids);
            // The next connector starts 20 units below the lowest corner of this one, so
            // connectors stack downward.
            _current_insert_point = connector.MinCorner() - new Vector3d(0, 20, 0);
        }
    }
    /// 把之前的工装图合并成一张表
    public class BelneviaPreFix : PreFix
    {
        /// <summary>
        /// Read once from the drawing and shared by every station's BelneviaWorkFix as
        /// workwireContent.
        /// </summary>
        public StringTable wireContent;
        public StringTable xxfxwireContent;
        public override void Draw()
        {
            wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            xxfxwireContent = TableProcess.ParseDrawingTable("\n请框选下线分析表");
            startPoint = _get_point();
            _current_insert_point = startPoint;
            // Stations are laid out left to right, 440 units apart.
            stride = 440;
            int wgt = 0; WorkFix w;
            foreach (string wc in workCodes)
            {
                wgt++;
                w = new BelneviaWorkFix(wc, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    w.colorDict = colorDict;
                }
                w.totalPage = workCodes.Count;
                // Pages run 1 to workCodes.Count in workCodes order, and every frame of a station
                // shows that station's number.
                w.currentPage = wgt;
                w.workwireContent = wireContent;
                ((BelneviaWorkFix)w).xxfxwireContent = xxfxwireContent;
                w.curys = curys;
                w.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }
        }
    }
}
