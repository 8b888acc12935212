/*
 * Builds the Solmenia pre-assembly sheets. SolmeniaPreFix gives each work code its own
 * SolmeniaWorkFix, placed 350 units to the right of the last. DrawTable inserts title-block sheets
 * that list the station's wires and summed parts. It also sets _current_insert_point below the
 * first sheet, where DrawConnector draws each connector position through SolmeniaConnectorFix.
 * Each connector draws its wires twice with SolmeniaWireFix, once for colour rings and once for
 * text. Page numbers, colorDict and curys are passed down from PreFix to WorkFix, ConnectorFix and
 * WireFix.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Wire
{
    public class SolmeniaWireFix : WireFix
    {
        public SolmeniaWireFix(Fenbevia.StringPair Describ, Point3d InsertPoint)
            :base(Describ, InsertPoint)
        {
            // Only the block name is set here; the rest of the wire drawing is inherited from
            // WireFix.
            blockName = "三贤预装";
        }
    }

    public class SolmeniaConnectorFix : ConnectorFix
    {
        public SolmeniaConnectorFix(string WorkCode, string Posit, Fenbevia.StringTable SourceContent, Fenbevia.StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg) { ;}
        protected override void _draw_wire()
        {
            // Only records with a 线号 are used. The ^ match keeps those whose 位置 equals gx and
            // whose 工位 equals workCode.
            Fenbevia.StringTable otherPondWires = sourceContent + new Fenbevia.StringTable();
            otherPondWires.RemoveAll(p => p.Keys.Contains("线号") == false);//删除没有线号的记录个
            string[] keys = { "位置", "工位" };
            Fenbevia.StringTable wps = otherPondWires ^ new Fenbevia.StringPair(keys, new string[] { gx, workCode });//查找属于本边的连接线
            string noColorWires = "";
            // Colours are parsed only when a colour dictionary is set. Records with an empty 颜色
            // are left unparsed, and their wire numbers are joined with spaces into a single alert
            // shown after the loop.
            if (colorDict != null)
            {
                WireColor c1 = new WireColor(colorDict);
                for (int i = 0; i < wps.Count; i++)
                {
                    if (wps[i]["颜色"] != "") { wps[i] = c1.RecordColorParse(wps[i]); }
                    else { noColorWires = noColorWires + wps[i]["线号"] + " "; }
                }
                if (noColorWires != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + noColorWires + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            // Runs two passes over the same records. The first draws colour rings with DrawSeHuan.
            // The second builds new WireFix objects with colorDict and curys and draws text. Both
            // add to _wires and entitys, so each wire appears twice in _wires.
            foreach (Fenbevia.StringPair wp in wps)
            {
                WireFix fix = new SolmeniaWireFix(wp, _shift);
                fix.DrawSeHuan();
                _wires.Add(fix);
                entitys.AddRange(fix.entitys);
            }

            foreach (Fenbevia.StringPair wp in wps)
            {
                WireFix fix = new SolmeniaWireFix(wp, _shift);
                fix.colorDict = colorDict;
                fix.curys = curys;
                fix.DrawText();
                _wires.Add(fix);
                entitys.AddRange(fix.entitys);
            }
        }
    }

    public class SolmeniaWorkFix : WorkFix
    {
        public SolmeniaWorkFix(string WorkCode, Fenbevia.StringTable SourceContent, Fenbevia.StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg) { ;}

        /// <summary>
        /// Builds the wire rows for this station from records with a 线号 whose 工位 equals workCode,
        /// keeping one row per 线号 in first-seen order. A row without E1 takes it from the
        /// short-circuit records. Rows are cut to six columns and numbered where 序号 is missing.
        /// </summary>
        private Fenbevia.StringTable _prepare_wire_info()
        {
            Fenbevia.StringTable wires = new Fenbevia.StringTable(this.sourceContent.FindAll(p => p.Keys.Contains("线号")));
            string[] keys = { "工位" };
            wires = wires ^ new Fenbevia.StringPair(keys, new string[] { workCode });
            Fenbevia.StringTable wires1 = new Fenbevia.StringTable();
            List<string> wnumbers = new List<string>();
            foreach (Fenbevia.StringPair wp in wires)
            {
                // Only the first record for a wire number is kept, so two rows with 线号 W1 leave
                // one.
                if (wp.Keys.Contains("线号") && !wnumbers.Contains(wp["线号"])) { wnumbers.Add(wp["线号"]); wires1.Add(wp); }
            }
            // Maps each wire number in a 短路线号 value, split on '/', plus any 搭接 value, to that
            // record's E1. For example, "W1//W2" with E1 5 maps W1 and W2 to 5, and the empty
            // middle part is dropped. A wire named by several records keeps the first E1.
            Fenbevia.StringTable wires2 = new Fenbevia.StringTable(this.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            Fenbevia.StringPair shortWires = new Fenbevia.StringPair();
            foreach (Fenbevia.StringPair sp in wires2)
            {
                string shortWi = sp["短路线号"];
                List<string> shortWireList = shortWi.Split('/').ToList();
                if (sp.Keys.Contains("搭接")) { shortWireList.Add(sp["搭接"]); }
                shortWireList.RemoveAll(p => p == "");
                shortWireList.Distinct();
                string ercheng = sp["E1"];
                foreach (string str in shortWireList)
                {
                    if (!shortWires.Keys.Contains(str)) { shortWires.Add(str, ercheng); }
                }

            }
            {
                // ToDictionary creates new dictionaries, so the E1 entries added in the next step
                // go into them and not into the records taken from sourceContent.
                List<Dictionary<string, string>> some = wires1.Select(p => p.ToDictionary(k => k.Key, k => k.Value)).ToList();
                wires1 = new Fenbevia.StringTable(some);
            }
            // An existing E1 is never overwritten. A record without E1 gets one only if its 线号
            // appears in the short-circuit map.
            wires1 = new Fenbevia.StringTable(wires1.Select(p => { if (!p.Keys.Contains("E1") && shortWires.Keys.Contains(p["线号"])) { p.Add("E1", shortWires[p["线号"]]); return p; } else { return p; } }).ToList());

            {
                // Shapes each record to 序号, 线号, 线种, 线径, 颜色 and E1 for the table.
                Fenbevia.StringTable wiresResult = new Fenbevia.StringTable(wires1.Select(x => x * new string[] { "序号", "线号", "线种", "线径", "颜色", "E1" }).ToList());
                Fenbevia.StringTable wiresResult1 = new Fenbevia.StringTable();
                int j = 0;
                foreach (Fenbevia.StringPair wp in wiresResult)
                {
                    j++;
                    // j counts every row, so a missing 序号 becomes the row's 1-based position. For
                    // example, the third row gets "3" even when earlier rows carry their own 序号.
                    if (!wp.Keys.Contains("序号")) { wp.Add("序号", j.ToString()); }
                    wiresResult1.Add(wp);
                }
                return wiresResult1;
            }
        }//线材部分
        /// <summary>
        /// Collects the parts for this station. The 位置 values of its connector and virtual
        /// connector records select every record at those positions. Connectors and wire records
        /// are then removed, and the rest are grouped and counted.
        /// </summary>
        private Fenbevia.StringTable _prepare_mat_info()
        {
            Fenbevia.StringTable mats = new Fenbevia.StringTable(this.sourceContent.FindAll(p => p["块名"]=="连接器"||p["块名"]=="虚拟连接器"));
            string[] keys = { "工位" };
            mats = mats ^ new Fenbevia.StringPair(keys, new string[] { workCode });
            List<string> positions = new List<string>();
            foreach (Fenbevia.StringPair wp in mats)
            {
                if (wp.Keys.Contains("位置")) { positions.Add(wp["位置"]); }
            }
            positions.Distinct();

            Fenbevia.StringTable allMats = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair sp in this.sourceContent)
            {
                // Each record is added at most once, because the loop runs over sourceContent and
                // only tests whether its 位置 is in positions.
                if (sp.Keys.Contains("位置") && positions.Contains(sp["位置"])) { allMats.Add(sp); }
            }
            allMats.RemoveAll(p => p["块名"]=="连接器");
            allMats.RemoveAll(p => p["块名"] == "虚拟连接器");
            allMats.RemoveAll(p => p.Keys.Contains("线号"));

            {
                Fenbevia.StringTable matsResult = new Fenbevia.StringTable();
                // Groups the records by 名称, 编码 and 供应商, then sums 数量 over each group into 汇总. An
                // empty, missing or non-numeric 数量 counts as 1, e.g. "2", "" and "1.5" total 4.5.
                Fenbevia.StringTable matTypes = allMats / new string[] { "名称", "编码", "供应商" }.ToList();
                foreach (Fenbevia.StringPair ms in matTypes)
                {
                    {
                        Fenbevia.StringTable sameMats = allMats ^ ms;
                        double d = sameMats.Sum(p => { if (p.Keys.Contains("数量") && !string.IsNullOrEmpty(p["数量"])) { if (double.TryParse(p["数量"], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty)) { return qty; } else { return 1; } } else { return 1; } });
                        ms.Add("汇总", d.ToString());
                        matsResult.Add(ms);
                    }
                }
                return matsResult;
            }
        }//物料部分
        /// <summary>
        /// Fills 三贤分装图 title blocks. Each inserted block's id becomes its own entry in workfixlist,
        /// and _current_insert_point is set for the connector drawing that follows.
        /// </summary>
        override protected void DrawTable()
        {
            ObjectId id = new ObjectId();

            Fenbevia.StringTable wies = _prepare_wire_info();
            Fenbevia.StringTable mets = _prepare_mat_info();

            // Remove before Add keeps one value each for 总页 and 页码, set to totalPage and
            // currentPage.
            Fenbevia.StringPair tileContent1 = new Fenbevia.StringPair(tilesContent);//标题栏
            tileContent1.Add("工位", workCode);
            if (tileContent1.Keys.Contains("总页"))
            {
                tileContent1.Remove("总页");
            }
            tileContent1.Add("总页", totalPage.ToString());
            if (tileContent1.Keys.Contains("页码"))
            {
                tileContent1.Remove("页码");
            }
            tileContent1.Add("页码", currentPage.ToString());

            // A new page starts at every index divisible by the page size. Wires use 24 per page,
            // so 50 wires give pages of 24, 24 and 2. Parts use 17, so 20 parts give 17 and 3.
            List<Fenbevia.StringTable> wirePages = new List<Fenbevia.StringTable>(); int i = 0; Fenbevia.StringTable pageRows = null; foreach (Fenbevia.StringPair item in wies) { if (i % 24 == 0) { pageRows = new Fenbevia.StringTable(); pageRows.Add(item); wirePages.Add(pageRows); } else { pageRows.Add(item); }; i++; }
            List<Fenbevia.StringTable> partPages = new List<Fenbevia.StringTable>(); i = 0; foreach (Fenbevia.StringPair item in mets) { if (i % 17 == 0) { pageRows = new Fenbevia.StringTable(); pageRows.Add(item); partPages.Add(pageRows); } else { pageRows.Add(item); }; i++; }

            {
                Dictionary<int, Point3d> points = new Dictionary<int, Point3d>();
                // The larger of the wire and parts page counts drives the page count, and each
                // sheet is placed 220 units above the previous one.
                if (wirePages.Count > 0)
                {
                    for (int j = 0; j < Math.Max(wirePages.Count, partPages.Count); j++)
                    {
                        points.Add(j, startPoint);

                        // The same tileContent1 is reused for every sheet, so 块名 and the insert
                        // coordinates are replaced each time instead of added twice.
                        tileContent1.Remove("块名"); tileContent1.Remove("插入点X"); tileContent1.Remove("插入点Y");
                        tileContent1.Add("块名", "三贤分装图"); tileContent1.Add("插入点X", "0.0"); tileContent1.Add("插入点Y", "0.0");
                        Fenbevia.StringTable stPairs = new Fenbevia.StringTable();
                        int k = 0;
                        // When wires have fewer pages than parts, an empty table stands in and
                        // adds no rows. Each key gets the row's 1-based index on the page, so 线号
                        // on the third row becomes 线号3.
                        foreach (Fenbevia.StringPair w1 in (j < wirePages.Count ? wirePages[j] : new Fenbevia.StringTable()))
                        {
                            k++;
                            Fenbevia.StringPair wp = new Fenbevia.StringPair();
                            foreach (string k1 in w1.Keys) { wp.Add(k1 + k.ToString(), w1[k1]); }
                            stPairs.Add(wp);
                        }

                        Fenbevia.StringTable stPairs1 = new Fenbevia.StringTable();
                        k = 0;
                        // Parts rows are numbered from 1 on each sheet, separately from the wire
                        // rows.
                        if (j < partPages.Count)
                        {
                            foreach (Fenbevia.StringPair w1 in partPages[j])
                            {
                                k++;
                                Fenbevia.StringPair wp = new Fenbevia.StringPair();
                                foreach (string k1 in w1.Keys) { wp.Add(k1 + k.ToString(), w1[k1]); }
                                stPairs1.Add(wp);
                            }
                        }
                        Fenbevia.StringTable blockString = stPairs + stPairs1;

                        blockString.Add(tileContent1);
                        // Merges every row and the title fields into one StringPair with +, which
                        // becomes the attribute set of the inserted block.
                        Fenbevia.StringPair finalBlockContent = blockString.Aggregate((p, n) => n = n + p);
                        id = Fenbevia.AttribBlock.InsertBlock(finalBlockContent, startPoint);
                        startPoint = startPoint + new Vector3d(0, 220 + 0, 0);
                        List<ObjectId> blockEnts = new List<ObjectId>();
                        blockEnts.Add(id);
                        workfixlist.Add(blockEnts);
                    }
                    // Connectors start 30 units to the left of and 250 units below the first
                    // sheet's insertion point.
                    _current_insert_point = points[0] - new Vector3d(30, 250, 0);
                }
                else
                {
                    if (partPages.Count > 0)
                    {
                        // Parts-only sheets go 350 units apart, not 220.
                        for (int j = 0; j < partPages.Count; j++)
                        {
                            points.Add(j, startPoint);
                            tileContent1.Remove("块名"); tileContent1.Remove("插入点X"); tileContent1.Remove("插入点Y");
                            tileContent1.Add("块名", "三贤分装图"); tileContent1.Add("插入点X", "0.0"); tileContent1.Add("插入点Y", "0.0");
                            int k = 0;
                            Fenbevia.StringTable stPairs1 = new Fenbevia.StringTable();
                            if (j < partPages.Count)
                            {
                                foreach (Fenbevia.StringPair w1 in partPages[j])
                                {
                                    k++;
                                    Fenbevia.StringPair wp = new Fenbevia.StringPair();
                                    foreach (string k1 in w1.Keys) { wp.Add(k1 + k.ToString(), w1[k1]); }
                                    stPairs1.Add(wp);
                                }
                            }
                            Fenbevia.StringTable blockString = stPairs1;
                            blockString.Add(tileContent1);
                            Fenbevia.StringPair finalBlockContent = blockString.Aggregate((p, n) => n = n + p);
                            id = Fenbevia.AttribBlock.InsertBlock(finalBlockContent, startPoint);
                            startPoint = startPoint + new Vector3d(0, 350, 0);
                            List<ObjectId> blockEnts = new List<ObjectId>();
                            blockEnts.Add(id);
                            workfixlist.Add(blockEnts);
                        }
                        _current_insert_point = points[0] - new Vector3d(30, 250, 0);
                    }
                    else//无线材，无物料的情况
                    {
                        // With no wires and no parts, one title-only sheet is inserted and the
                        // connector start goes 450 units below it.
                        Fenbevia.StringTable st = new Fenbevia.StringTable();
                        tileContent1.Remove("块名"); tileContent1.Remove("插入点X"); tileContent1.Remove("插入点Y");
                        tileContent1.Add("块名", "三贤分装图"); tileContent1.Add("插入点X", "0.0"); tileContent1.Add("插入点Y", "0.0");
                        st.Add(tileContent1);
                        Fenbevia.StringPair blockCon = st.Aggregate((p, n) => n = n + p);
                        id = Fenbevia.AttribBlock.InsertBlock(blockCon, startPoint);
                        _current_insert_point = startPoint - new Vector3d(30, 450, 0);
                        List<ObjectId> blockEnts = new List<ObjectId>();
                        blockEnts.Add(id);
                        workfixlist.Add(blockEnts);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one connector position at _current_insert_point, then moves that point 20 units
        /// below the connector's lowest corner, so later calls stack downward.
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            ConnectorFix cfix = new SolmeniaConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null) { cfix.colorDict = colorDict; }
            cfix.curys = curys;
            cfix.Draw();
            List<ObjectId> ids = cfix.entitys;
            workfixlist.Add(ids);
            _current_insert_point = cfix.MinCorner() - new Vector3d(0, 20, 0);
        }
    }

    public class SolmeniaPreFix : PreFix
    {
        /// <summary>
        /// Takes the start from _get_point and draws one WorkFix per work code, each 350 units to
        /// the right of the last. Pages are numbered 1 to workCodes.Count in list order.
        /// </summary>
        public override void Draw()
        {
            this.startPoint = _get_point();
            this._current_insert_point = this.startPoint;
            stride = 350;
            int j = 0;
            foreach (string wc in this.workCodes)
            {
                j++;
                WorkFix wfix = new SolmeniaWorkFix(wc, this.sourceContent, this.tilesContent, _current_insert_point, this.allDwg);
                if (colorDict != null) { wfix.colorDict = colorDict; }
                wfix.curys = curys;
                wfix.totalPage = workCodes.Count;
                wfix.currentPage = j;
                wfix.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }
        }//绘制主体，因为机型的差异需要提供Draw方法
    }
}
