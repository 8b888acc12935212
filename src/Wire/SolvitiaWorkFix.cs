/*
 * Turns the source rows of one workstation into a wire list, draws it as attribute blocks, and
 * draws connector descriptions below it. DrawTable calls _prepare_wire_info, which keeps one row
 * per wire number, normalizes and translates colors, labels each wire as shield, twisted pair,
 * jumper or straight wire, and sorts by that label. The rows are cut into pages of 37, and each
 * page is inserted as one block whose attribute keys carry the row number. DrawConnector starts
 * from the _current_insert_point that DrawTable leaves and moves it down after each connector it
 * draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class SolvitiaWorkFix : WorkFix
    {
        public SolvitiaWorkFix(String WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            // Starts dwgterminalData as an empty table; SolvitiaPreFix later assigns its own
            // table.
            dwgterminalData = new StringTable();
        }
        //压缩线
        StringTable _prepare_wire_info()
        {
            // Rows with a 短路线号 key feed two lookups used further down: z1 holds the E1 values,
            // whose positions are dropped from shield-wire positions, and dwcl holds the wire
            // numbers named in 短路线号 or 搭接, which mark wires labelled 短接线.
            StringTable sourceWireInfo = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            List<string> z1 = new List<string>();//短接线号
            List<string> v1 = new List<string>();
            List<string> dwcl = new List<string>();
            foreach (StringPair p in sourceWireInfo)
            {
                if (p.Keys.Contains("E1")&&p["E1"] != "")
                {
                    z1.Add(p["E1"]);
                }
                if (p.Keys.Contains("短路线号") && p["短路线号"] != "")
                {
                    // 短路线号 may list several wire numbers separated by '/': for "W1/W2" with 搭接
                    // "W3", v1 becomes W1, W2, W3 and all three are appended to dwcl.
                    v1 = p["短路线号"].Split('/').ToList();
                }
                if (p.Keys.Contains("搭接") && p["搭接"] != "")
                {
                    v1.Add(p["搭接"]);
                }
                // A doubled or trailing '/' yields empty entries; they are removed so dwcl holds
                // no empty wire number.
                v1.RemoveAll(s => s == "");
                v1.Distinct();
                foreach (string str in v1)
                {
                    dwcl.Add(str);
                }
            }
            dwcl.Distinct();




            // Only rows with a 线号 key are wire rows; the ^ operator is then given the 工位/workCode
            // pair to get this workstation's rows.
            StringTable dwgwireData = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            StringTable workwireData = dwgwireData ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            StringTable workwireContentd = new StringTable();
            List<String> lineNumbersds = new List<string>();
            // Keeps the first row for each 线号, so a wire listed twice for this workstation is
            // drawn once.
            foreach (StringPair p in workwireData)
            {
                if (p.Keys.Contains("线号") && !lineNumbersds.Contains(p["线号"]))
                {
                    lineNumbersds.Add(p["线号"]);
                    workwireContentd.Add(p);
                }
            }
            #region 颜色转换代码
            // Each row is rebuilt through ToDictionary into a new dictionary before the color and
            // label keys are edited below.
            workwireContentd = new StringTable(workwireContentd.Select(p => p.Select(q => q).ToDictionary(k => k.Key,k => k.Value)).ToList());
            #region
            // Each row is combined through the * operator with the six keys the wire list uses;
            // the fields read below come from this result.
            StringTable wireInfo = new StringTable(workwireContentd.Select(p => p * new string[] { "位置", "线号", "线种", "线径", "颜色", "备注" }).ToList());
            StringTable wireContent = new StringTable();
            WireColor wireColor = new WireColor(this.colorDict);
            foreach (StringPair wire in wireInfo)
            {
                // RecordColorParse yields 颜色1 and 颜色2; when they are equal the wire is
                // single-colored and only 颜色1 is stored, otherwise both replace any earlier
                // values. Example: parts "R" and "R" leave only 颜色1 = R.
                StringPair PColor = wireColor.RecordColorParse(wire);
                if (PColor.Keys.Contains("颜色1") && PColor.Keys.Contains("颜色2") && PColor["颜色1"] == PColor["颜色2"])
                {
                    PColor.Remove("颜色2");
                    if (wire.Keys.Contains("颜色1"))
                        wire.Remove("颜色1");
                    wire.Add("颜色1", PColor["颜色1"]);
                }
                else
                {
                    if (wire.Keys.Contains("颜色1") || wire.Keys.Contains("颜色2"))
                    {
                        wire.Remove("颜色1");
                        wire.Remove("颜色2");
                    }
                    wire.Add("颜色1", PColor["颜色1"]);
                    wire.Add("颜色2", PColor["颜色2"]);
                }
                // Translation runs only when a color dictionary is set: curys "1" uses
                // ecColorTrans2, "2" uses ecColorTrans, and any other value leaves the parsed
                // colors unchanged.
                if (this.colorDict != null)
                    switch (this.curys)
                {
                    case "1":
                        if (wire.Keys.Contains("颜色") && wire["颜色"] != "") wire["颜色"] = wireColor.ecColorTrans2(wire["颜色"]);
                        if (wire.Keys.Contains("颜色1") && wire["颜色1"] != "") wire["颜色1"] = wireColor.ecColorTrans2(wire["颜色1"]);
                        if (wire.Keys.Contains("颜色2") && wire["颜色2"] != "") wire["颜色2"] = wireColor.ecColorTrans2(wire["颜色2"]);
                        break;
                    case "2":
                        if (wire.Keys.Contains("颜色") && wire["颜色"] != "") wire["颜色"] = wireColor.ecColorTrans(wire["颜色"]);
                        if (wire.Keys.Contains("颜色1") && wire["颜色1"] != "") wire["颜色1"] = wireColor.ecColorTrans(wire["颜色1"]);
                        if (wire.Keys.Contains("颜色2") && wire["颜色2"] != "") wire["颜色2"] = wireColor.ecColorTrans(wire["颜色2"]);
                        break;
                    default:
                        break;
                }
                String wireMaterial = "";
                // The material text is built when type, gauge or color is filled in: type FLRY,
                // gauge 0.5 and colors R and W give "FLRY-0.5-R/W"; with no 颜色2 it is
                // "FLRY-0.5-R".
                if (wire["线种"] != "" || wire["线径"] != "" || wire["颜色"] != "")
                {
                    if (wire.Keys.Contains("颜色2") && wire["颜色2"] != "")
                        wireMaterial = wire["线种"] + "-" + wire["线径"] + "-" + wire["颜色1"] + "/" + wire["颜色2"];
                    else
                        wireMaterial = wire["线种"] + "-" + wire["线径"] + "-" + wire["颜色1"];
                }
                //屏蔽线：
                String BeginTag = "";
                String Lno = wire["线号"];
                wire.Remove("备注");
                String otherLNo = "";
                List<String> otherLNos = new List<string>();
                List<Double> len = new List<double>();
                List<String> pos = new List<string>();
                String newPos = "";
                String Fs = "";
                // A 线号 starting with HT or ht marks a shield wire. Its first three characters form
                // the group tag, and every workwireContent row whose 线号 starts with the same three
                // characters is folded into this one entry.
                if (Lno.Length >= 2 && Lno.Substring(0, 2) == "HT" || Lno.Length >= 2 && Lno.Substring(0, 2) == "ht")
                {
                    wire.Add("备注", "屏蔽线");
                    BeginTag = Lno.Substring(0, 3);
                    foreach(StringPair swire in workwireContent)
                          {
                        if (swire["线号"] != "" && swire["线号"].Length>=3 && swire["线号"].Substring(0, 3) == BeginTag)
                        {                           
                            // Matched rows get the same color parsing and translation as the main
                            // wire, but only when their 颜色 is filled in.
                            if (swire.Keys.Contains("颜色") && swire["颜色"] != "")
                            {                              
                                    StringPair SColor = wireColor.RecordColorParse(swire);
                                    if (SColor.Keys.Contains("颜色1") && SColor.Keys.Contains("颜色2") && SColor["颜色1"] == SColor["颜色2"])
                                    {
                                        SColor.Remove("颜色2");
                                        if (swire.Keys.Contains("颜色1"))
                                            swire.Remove("颜色1");
                                        swire.Add("颜色1", SColor["颜色1"]);
                                    }
                                    else
                                    {
                                        if (swire.Keys.Contains("颜色1") || swire.Keys.Contains("颜色2"))
                                        {
                                            swire.Remove("颜色1");
                                            swire.Remove("颜色2");
                                        }
                                        swire.Add("颜色1", SColor["颜色1"]);
                                        swire.Add("颜色2", SColor["颜色2"]);
                                    }
                                    if (this.colorDict != null)
                                        switch (this.curys)
                                        {
                                            case "1":
                                                if (swire.Keys.Contains("颜色") && swire["颜色"] != "") swire["颜色"] = wireColor.ecColorTrans2(swire["颜色"]);
                                                if (swire.Keys.Contains("颜色1") && swire["颜色1"] != "") swire["颜色1"] = wireColor.ecColorTrans2(swire["颜色1"]);
                                                if (swire.Keys.Contains("颜色2") && swire["颜色2"] != "") swire["颜色2"] = wireColor.ecColorTrans2(swire["颜色2"]);
                                                break;
                                            case "2":
                                                if (swire.Keys.Contains("颜色") && swire["颜色"] != "") swire["颜色"] = wireColor.ecColorTrans(swire["颜色"]);
                                                if (swire.Keys.Contains("颜色1") && swire["颜色1"] != "") swire["颜色1"] = wireColor.ecColorTrans(swire["颜色1"]);
                                                if (swire.Keys.Contains("颜色2") && swire["颜色2"] != "") swire["颜色2"] = wireColor.ecColorTrans(swire["颜色2"]);
                                                break;
                                            default:
                                                break;
                                        }
                                }
                            String newcolor = "";
                            if (swire.Keys.Contains("颜色2") && swire["颜色2"] != "")
                                newcolor = swire["颜色1"] + "/" + swire["颜色2"];
                            else
                                newcolor = swire["颜色1"];
                            // Joins the matched numbers with '#' and their colors with '+': HT1A
                            // in R and HT1B in B/W give 线号 "HT1A#HT1B" and Fs "R+B/W".
                            if (otherLNo == "")
                            {
                                otherLNo = swire["线号"];
                                Fs = newcolor;
                            }
                            else
                            {
                                otherLNo = otherLNo + "#" + swire["线号"];
                                Fs = Fs + "+" + newcolor;
                            }
                            otherLNos.Add(swire["线号"]);
                            if (swire.Keys.Contains("裁线长度") && swire["裁线长度"] != "")
                            {
                                // Double.Parse throws if 裁线长度 holds text that is not a number, and
                                // the exception leaves the whole preparation.
                                len.Add(Double.Parse(swire["裁线长度"]));
                            }
                                // 位置1 and 位置2 of the matched rows are gathered once each, in
                                // first-seen order.
                                if (swire.Keys.Contains("位置1") && swire["位置1"] != "" && !pos.Contains(swire["位置1"]))
                                {
                                    pos.Add(swire["位置1"]);
                                }
                                if (swire.Keys.Contains("位置2") && swire["位置2"] != "" && !pos.Contains(swire["位置2"]))
                                {
                                    pos.Add(swire["位置2"]);
                                }
                            }
                          }
                    wire.Remove("位置");
                    // Positions found among the E1 values in z1 are left out; the rest are joined
                    // with '#' into the new 位置.
                    foreach (string item in pos)
                    {
                        if (!z1.Contains(item))
                        {
                            if (newPos == "")
                                newPos = item;
                            else
                                newPos = newPos + "#" + item;
                        }
                        
                    }
                    wire.Add("位置", newPos);
                    wire.Remove("线号");
                    wire.Add("线号", otherLNo);
                    // Replaces the material built above: for type FLRY, gauge 0.5 and two matched
                    // rows in R and B it reads "FLRY 2*0.5+0.5B(R+B)".
                    wireMaterial = wire["线种"]+" "+otherLNos.Count().ToString()+ "*"+wire["线径"] + "+0.5B" + "(" + Fs+")";
                    // The longest cut length among the matched rows becomes this entry's 裁线长度, so
                    // the lookup by 线号 further down is skipped for it.
                    if (len.Count() > 0)
                    {
                        len.Distinct();
                        wire.Add("裁线长度", len.Max().ToString());
                    }

                }
                //双绞线连接器
                else if (Lno.Length >= 2 && Lno.Substring(0, 2) == "JX" || Lno.Length >= 2 && Lno.Substring(0, 2) == "jx")
                {
                    wire.Add("备注", "双绞线");
                }

                //短接线
                else if(dwcl.Contains(wire["线号"]))
                {
                    wire.Add("备注", "短接线");
                }
                else 
                {
                    wire.Add("备注", "直通线");
                }
                if (wireMaterial != "")
                    wire.Add("线材", wireMaterial);
                // A wire still without a length takes it from the first workwireContent row the ^
                // operator returns for its 线号; an empty value there leaves the wire without 裁线长度.
                if (!wire.Keys.Contains("裁线长度"))
                {
                    StringTable workwireContentr = workwireContent ^ new StringPair(new string[] { "线号" }, new string[] { wire["线号"] });
                    if (workwireContentr.Count() > 0)
                    {
                        StringPair wirerow = workwireContentr[0];
                        if (wirerow.Keys.Contains("裁线长度") && wirerow["裁线长度"] != "")
                        {
                            wire.Add("裁线长度", wirerow["裁线长度"]);
                        }
                    }
                }
                // 颜色1 and 颜色2 served only to build 线材 and are dropped from the row before it is
                // stored.
                if (wire.Keys.Contains("颜色1")) wire.Remove("颜色1");
                if (wire.Keys.Contains("颜色2")) wire.Remove("颜色2");
                wireContent.Add(wire);
            }

            #endregion
            StringTable normalLine = new StringTable();
            List<String> lineNumbers = new List<string>();
            // Deduplicates again by 线号: wires of one shield group end up with the same joined 线号,
            // so only the first of them is kept.
            foreach (StringPair p in wireContent)
            {
                if (p.Keys.Contains("线号") && !lineNumbers.Contains(p["线号"]))
                {
                    lineNumbers.Add(p["线号"]);
                    normalLine.Add(p);
                }
            }
            if (normalLine.Count() > 0)
            {
                // Sorts by the 备注 label with string.CompareTo, a culture-sensitive comparison, to
                // group wires of one kind together; List.Sort is not stable, so order within one
                // label may change.
                normalLine.Sort((p, q) =>
                {
                    string str1 = p["备注"];
                    string str2 = q["备注"];
                    return str1.CompareTo(str2);
                });
            }
            #endregion
                return normalLine;
        }
        /// <summary>
        /// 账页表体
        /// </summary>
        protected override void DrawTable()
        {
            ObjectId tempId = ObjectId.Null;
            StringTable wireInfo = _prepare_wire_info();

            //账页静态属性
            StringPair tilesContent = new StringPair(this.tilesContent);
            // Title attributes get this workstation's code plus total and current page, which
            // count workstations; every page block of one workstation therefore shows the same 页码.
            tilesContent.Add("工位", workCode);
            if (tilesContent.Keys.Contains("总页")) tilesContent.Remove("总页");
            tilesContent.Add("总页", totalPage.ToString());
            if (tilesContent.Keys.Contains("页码")) tilesContent.Remove("页码");
            tilesContent.Add("页码", currentPage.ToString());
            //分页
            List<StringTable> workWireInfo = new List<StringTable>();
            Int32 i = 0;
            StringTable temp = null;
            foreach (StringPair p in wireInfo)
            {
                // A new page starts every 37 rows: 80 wires give pages of 37, 37 and 6 rows, and
                // an empty list gives no page.
                if (i % 37 == 0)
                {
                    temp = new StringTable();
                    temp.Add(p);
                    workWireInfo.Add(temp);
                }
                else
                {
                    temp.Add(p);
                }
                i++;
            }
            //插入静态属性
            Dictionary<int, Point3d> dictPoint = new Dictionary<int, Point3d>();
            
            if (workWireInfo.Count > 0)
            {
                for (int t = 0; t < workWireInfo.Count; t++)
                {
                    // dictPoint records each page's point before startPoint moves 250 up, so page
                    // t sits at the first point plus t times 250 in Y.
                    dictPoint.Add(t, startPoint);
                    // Block name and insertion keys are removed and added again on each pass
                    // because the same tilesContent serves every page; the insertion keys are
                    // always "0.0".
                    tilesContent.Remove("块名");
                    tilesContent.Remove("插入点X");
                    tilesContent.Remove("插入点Y");
                    tilesContent.Add("块名", "重庆博能预装外框");
                    tilesContent.Add("插入点X", "0.0");
                    tilesContent.Add("插入点Y", "0.0");
                    StringTable tblwire = new StringTable();
                    Int32 j = 0;
                    // Row keys get the row's 1-based number on the page, so row 3's 线号 becomes 线号3
                    // and the rows stay distinct once merged into one pair.
                    foreach (StringPair p in workWireInfo[t])
                    {
                        j++;
                        StringPair Temp = new StringPair();
                        foreach (String k in p.Keys)
                        {
                            Temp.Add(k + j, p[k]);
                        }
                        tblwire.Add(Temp);
                    }
                    
                    tblwire.Add(tilesContent);
                    // Aggregate folds the numbered rows and the title pair into one StringPair
                    // with the + operator, and that pair is the attribute data for InsertBlock.
                    StringPair sourceData = tblwire.Aggregate((p, n) => n = n + p);
                    tempId = AttribBlock.InsertBlock(sourceData, startPoint);
                    startPoint += new Vector3d(0, 250, 0);
                    List<ObjectId> fixEntity = new List<ObjectId>();
                    fixEntity.Add(tempId);
                    // Each page block is stored in workfixlist as its own entity list.
                    workfixlist.Add(fixEntity);

                }
                // Connectors start 30 left of and 250 below the first page's point.
                _current_insert_point = dictPoint[0] - new Vector3d(30, 250, 0); ;//左上               
            }
            else
            {
                // With no wires a single block with only the title attributes is drawn; startPoint
                // does not move, and connectors start 30 left of and 450 below it.
                StringTable tblwire = new StringTable();
                tilesContent.Remove("块名");
                tilesContent.Remove("插入点X");
                tilesContent.Remove("插入点Y");
                tilesContent.Add("块名", "重庆博能预装外框");
                tilesContent.Add("插入点X", "0.0");
                tilesContent.Add("插入点Y", "0.0");
                tblwire.Add(tilesContent);
                StringPair sourceData = tblwire.Aggregate((p, n) => n = n + p);
                tempId = AttribBlock.InsertBlock(sourceData, startPoint);
                _current_insert_point = startPoint - new Vector3d(30, 450, 0);
                List<ObjectId> fixEntity = new List<ObjectId>();
                fixEntity.Add(tempId);
                workfixlist.Add(fixEntity);
            }
        }
        protected override void DrawConnector(String posit)
        {
            // allinfors collects the connector's description lines in order: the position when
            // non-empty, the 功能 text, the connector line, then one line per accessory.
            List<String> allinfors = new List<string>();
            if (posit != "")
                allinfors.Add(posit);
            String coninfors = "";
            // Rows for a 连接器 block at this position are followed by those for a 虚拟连接器 block; only
            // the first row found is described.
            StringTable resContent = sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", posit });
            resContent += sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit });
            if (resContent.Count() > 0)
            {
                StringPair tempContent = resContent[0];
                if (tempContent.Keys.Contains("功能") && tempContent["功能"] != "")
                {
                    allinfors.Add(tempContent["功能"]);
                }
                if (tempContent.Keys.Contains("名称") && tempContent["名称"] != "")
                {
                    // The connector line is 名称, a full-width colon and 编码, then the supplier in
                    // parentheses or "()" when none is given: name X, code 123 and supplier S give
                    // "X：123(S)".
                    coninfors = tempContent["名称"];
                }
                if (tempContent.Keys.Contains("编码") && tempContent["编码"] != "")
                {
                    coninfors = coninfors + "：" + tempContent["编码"];
                }
                if (tempContent.Keys.Contains("供应商") && tempContent["供应商"] != "")
                {
                    coninfors = coninfors + "(" + tempContent["供应商"] + ")";
                }
                else
                {
                    coninfors += "()";
                }
                allinfors.Add(coninfors);
            }
            // Accessories at the same position are listed, except those named 端子 or 防水栓.
            StringTable termContent = sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "附件", posit });
            // Rows without a 名称 key are kept.
            termContent.RemoveAll(p=>p.Keys.Contains("名称") && p["名称"] == "端子");
            termContent.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");
            if (termContent.Count() > 0)
            {
                for (int i = 0; i < termContent.Count(); i++)
                {
                    string termination = "";
                    StringPair tempContent = termContent[i];
                    if (tempContent.Keys.Contains("名称") && tempContent["名称"] != "")
                    {
                        termination = tempContent["名称"];
                    }
                    if (tempContent.Keys.Contains("编码") && tempContent["编码"] != "")
                    {
                        // Accessory lines use an ASCII colon and the same "()" when no supplier is
                        // given.
                        termination = termination + ":" + tempContent["编码"];
                    }
                    if (tempContent.Keys.Contains("供应商") && tempContent["供应商"] != "")
                    {
                        termination = termination + "(" + tempContent["供应商"] + ")";
                    }
                    else
                    {
                        termination += "()";
                    }
                    allinfors.Add(termination);
                }
            }
            // The connector is drawn at _current_insert_point with the collected lines and the
            // shared color settings, with fsdflag set to true.
            ConnectorFix temp = new SolvitiaConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
                temp.colorDict = colorDict;
            temp.curys = curys;
            ((SolvitiaConnectorFix)temp).allinfors = allinfors;
            ((SolvitiaConnectorFix)temp).fsdflag = true;
            temp.Draw();
            List<ObjectId> tempEntitys = temp.entitys;
            workfixlist.Add(tempEntitys);
            // The next connector starts 40 below the point MinCorner returns, so successive calls
            // stack connectors downward.
            _current_insert_point = temp.MinCorner() - new Vector3d(0, 40, 0);
        }
        /// <summary>
        /// Assigned by SolvitiaPreFix to each workstation before its Draw call.
        /// </summary>
        public StringTable dwgterminalData {get;set;}
    }
}
