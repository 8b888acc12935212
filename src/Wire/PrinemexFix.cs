/*
 * Draws Prinemex pre-assembly sheets from attribute-block rows. PrinemexPreFix.Draw creates one
 * PrinemexWorkFix per work code and places each page 500 units to the right of the previous one.
 * It passes down colorDict, curys and the page numbers. Each work page inserts one 大连分装图 table
 * block that merges numbered wire rows, summed material rows and title attributes. It then draws
 * connectors through PrinemexConnectorFix, stacking them downward on the shared
 * _current_insert_point. Each connector inserts its 附件 blocks and draws its wires with
 * PrinemexWireFix, mapping recorded colours through WireColor first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    /// <summary>
    /// Uses WireFix as it is; PrinemexConnectorFix sets blockName, colorDict and curys on each
    /// instance before calling Draw.
    /// </summary>
    public class PrinemexWireFix : WireFix
    {
        public PrinemexWireFix(Fenbevia.StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint) { }
    }

    public class PrinemexConnectorFix : ConnectorFix
    {
        public PrinemexConnectorFix(string WorkCode, string Posit, Fenbevia.StringTable SourceContent, Fenbevia.StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            mirror = false;
        }

        /// <summary>
        /// Inserts one block for each row that the ^ operator selects with the rule 块名 = 附件 and 位置
        /// = gx, offset by _shift, and records each id in entitys so it belongs to this connector's
        /// group.
        /// </summary>
        protected override void _draw_attachment()
        {
            var find_attachment_rule = new Fenbevia.StringPair(new string[] { "块名", "位置" }.ToList(),
                new string[] { "附件", gx }.ToList());
            Fenbevia.StringTable tmp = sourceContent ^ find_attachment_rule;
            if (tmp.Count() > 0)
            {
                for (int i = 0; i < tmp.Count(); i++)
                {
                    Fenbevia.StringPair row = tmp[i];
                    var id = Fenbevia.AttribBlock.InsertBlock(row, _shift);
                    entitys.Add(id);
                }
            }
        }

        /// <summary>
        /// Takes the rows that carry a 线号 and match this connector's position gx and station
        /// workCode, optionally rewrites their colours, then draws each one as a PrinemexWireFix
        /// and collects its entities.
        /// </summary>
        protected override void _draw_wire()
        {
            Fenbevia.StringTable tmp = sourceContent + new Fenbevia.StringTable();
            // Rows without 线号 are dropped before the position and station rule is applied, so only
            // wire rows reach the drawing loop.
            tmp.RemoveAll(p => !p.Keys.Contains("线号"));
            var find_wire_rule = new Fenbevia.StringPair(new string[] { "位置", "工位" }.ToList(),
                new string[] { gx, workCode }.ToList());
            Fenbevia.StringTable wires = tmp ^ find_wire_rule;
            string errWires = "";
            if (colorDict != null)
            {
                var colorObj = new WireColor(colorDict);
                for (int i = 0; i < wires.Count; i++)
                {
                    var row = wires[i];
                    if (row.Keys.Contains("颜色")&& row["颜色"] != "")
                    {
                        // Colour parsing runs only when a colour dictionary was supplied and the
                        // wire has a colour. Without one, recorded colours are drawn unchanged.
                        row = wires[i] = colorObj.RecordColorParse(wires[i]);
                        string recordColor = row["颜色"];
                        string drawColor = colorObj.ecColorTrans(recordColor);
                        // An empty translation keeps the recorded colour; otherwise 颜色 is replaced
                        // by the drawing colour.
                        if (drawColor!="")
                        {
                            row.Remove("颜色");
                            row.Add("颜色", drawColor);
                        }
                        
                    }
                    else
                    {
                        // Wires without a colour are gathered into one space-separated list, e.g.
                        // "W3 W7 ", so that a single alert after the loop names all of them; this
                        // check runs only when colorDict is set.
                        errWires = errWires + wires[i]["线号"] + " ";
                    }
                }
                if (errWires != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + errWires + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
                
            }

            foreach (Fenbevia.StringPair row in wires)
            {
                var wf = new PrinemexWireFix(row, _shift);
                wf.colorDict = colorDict;
                wf.curys = curys;
                // Rows that carry UL线径 get the UL variant of the block, and all others get the
                // plain one.
                if (row.Keys.Contains("UL线径"))
                {
                    wf.blockName = "大连预装-UL";
                }
                else
                {
                    wf.blockName = "大连预装";
                }
                wf.Draw();
                _wires.Add(wf);
                entitys.AddRange(wf.entitys);
            }
        }
    }

    public class PrinemexWorkFix : WorkFix
    {
        public PrinemexWorkFix(string WorkCode, Fenbevia.StringTable SourceContent, Fenbevia.StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint,AllDwg) { }

        /// <summary>
        /// Builds the wire part of the table from the rows with 线号 at this station. It fills E1
        /// from short-circuit rows where E1 is missing, then numbers the rows.
        /// </summary>
        private Fenbevia.StringTable _prepare_wire_info()
        {
            Fenbevia.StringTable wire_info = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            var wire_rule = new Fenbevia.StringPair();
            wire_rule.Add("工位", workCode);
            wire_info = wire_info ^ wire_rule;

            #region add E1 by shortWire info

            List<string> tmp = new List<string>();
            foreach (Fenbevia.StringPair row in wire_info)
            {
                tmp.Add(row["线号"]);
            }
            tmp.Distinct();

            // Maps every wire named in a short-circuit row to that row's E1. Example: 短路线号 "W1/W2"
            // with 搭接 "W3" and E1 "X5" maps W1, W2 and W3 to X5. Empty parts, such as those from
            // doubled slashes, are dropped.
            var short_wires_tmp = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            var shortWires = new Fenbevia.StringPair();
            foreach (Fenbevia.StringPair row in short_wires_tmp)
            {
                string wireString = row["短路线号"];
                var wires = wireString.Split('/').ToList();
                if (row.Keys.Contains("搭接")) { wires.Add(row["搭接"]); }
                wires.RemoveAll(p => p == "");
                wires.Distinct();
                string position = row["E1"];
                foreach (string wire in wires)
                {
                    // When a wire appears in several short-circuit rows, the first row read wins.
                    if (!shortWires.Keys.Contains(wire))
                    {
                        shortWires.Add(wire, position);
                    }
                }
            }
            // Each row is rebuilt as a new dictionary, so adding E1 below changes these copies and
            // not the rows of sourceContent.
            wire_info = new Fenbevia.StringTable(
                            wire_info.Select(
                                p => p.Select(
                                    q => q).ToDictionary(
                                        k => k.Key, 
                                        k => k.Value)).ToList());
            wire_info = new Fenbevia.StringTable(
                            wire_info.Select(
                                p => {
                                    // An E1 already on the wire row is kept; the short-circuit
                                    // value only fills a gap.
                                    if ((!p.Keys.Contains("E1")) && (shortWires.Keys.Contains(p["线号"])))
                                    {
                                        p.Add("E1", shortWires[p["线号"]]);
                                        return p;
                                    }
                                    return p;
                                }
                            ).ToList()
                        );

            #endregion 
            
            #region mix data

            var wire_list = new Fenbevia.StringTable(
                wire_info.Select(
                    p => p * new string[] { "序号", "线号", "线种", "线径", "颜色", "E1" } 
                    ).ToList());
            
            // Every key gets the running row number as a suffix, e.g. 线号 of the second row becomes
            // 线号2, so that the rows of this list can be folded into one attribute set. 序号 is added
            // with the same number only when it is missing.
            Fenbevia.StringTable wire_list_tr = new Fenbevia.StringTable();
            int i = 0;
            foreach (Fenbevia.StringPair row in wire_list)
            {
                i += 1;
                if (!row.Keys.Contains("序号"))
                {
                    row.Add("序号", i.ToString());
                }
                var xx = new Fenbevia.StringPair();
                foreach (string k in row.Keys)
                {
                    xx.Add(k + i.ToString(), row[k]);
                }
                wire_list_tr.Add(xx);
            }

            return wire_list_tr;
            #endregion
        }

        /// <summary>
        /// Lists the materials mounted at this station's connector positions. It collects the 位置 of
        /// each 连接器 or 虚拟连接器 row at this station and takes every source row at one of those
        /// positions. It then drops the connectors themselves and the wire rows.
        /// </summary>
        private Fenbevia.StringTable _prepare_mat_info()
        {
            Fenbevia.StringTable sheathMat = new Fenbevia.StringTable(sourceContent.FindAll(p => ((p["块名"] == "连接器") || (p["块名"] == "虚拟连接器"))));
            var find_rule = new Fenbevia.StringPair();
            find_rule.Add("工位", workCode);
            sheathMat = sheathMat ^ find_rule;
        
            List<string>posits=new List<string>();
            foreach (Fenbevia.StringPair row in sheathMat)
            {
                if (row.Keys.Contains("位置"))
                {
                    posits.Add(row["位置"]);
                }
            }
            posits.Distinct();
        
            Fenbevia.StringTable mat_list = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair row in sourceContent)
            {
                if (row.Keys.Contains("位置") && posits.Contains(row["位置"]))
                {
                    mat_list.Add(row);
                }
            }
        
            mat_list.RemoveAll(p => p["块名"] == "连接器");
            mat_list.RemoveAll(p => p["块名"] == "虚拟连接器");
            mat_list.RemoveAll(p => p.Keys.Contains("线号"));


            Fenbevia.StringTable mat_list_tr = new Fenbevia.StringTable();
            // col_list comes from the / operator with 名称, 编码 and 供应商. Each of its rows serves as a
            // filter on mat_list, and the quantities of the matched rows are summed into 汇总.
            var col_list = mat_list / new List<string> { "名称", "编码", "供应商"  };
            foreach (Fenbevia.StringPair row in col_list)
            {
                Fenbevia.StringTable temp_table = mat_list ^ row;
                // Quantities that are missing, empty or not a number each count as 1. For
                // example 2, blank and 1.5 add up to 2 + 1 + 1.5 = 4.5.
                Func<Fenbevia.StringPair, double> get_Num = p=>{
                    if (p.Keys.Contains("数量") && !string.IsNullOrEmpty(p["数量"]))
                    {
                        string temp = p["数量"];
                        // AllowDecimalPoint alone rejects signs, thousands separators and
                        // surrounding spaces, so values like "-1" or " 2" count as 1.
                        bool istrue = double.TryParse(temp, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                        if (istrue)
                        {
                            return qty;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                };
                double num = temp_table.Sum(get_Num);
                row.Add("汇总", num.ToString());
                mat_list_tr.Add(row);
            }

            Fenbevia.StringTable mat_list_tr1 = new Fenbevia.StringTable();
            // Numbers the material rows like the wire list, with its own counter starting at 1, so
            // material keys become e.g. 名称1, 名称2.
            int index = 0;
            foreach (Fenbevia.StringPair row in mat_list_tr)
            {
                index += 1;
                if (!row.Keys.Contains("序号"))
                {
                    row.Add("序号", index.ToString());
                }
                var xx = new Fenbevia.StringPair();
                foreach (string k in row.Keys)
                {
                    xx.Add(k+index.ToString(), row[k]);
                }
                mat_list_tr1.Add(xx);
            }
            return mat_list_tr1;
        }

        /// <summary>
        /// Inserts the station's table block at startPoint, with every wire, material and title
        /// attribute merged into a single pair, and records its id as its own group in workfixlist.
        /// </summary>
        protected override void DrawTable()
        {
            var workfix = new List<ObjectId>();
            var wire_info = _prepare_wire_info();
            var mat_info = _prepare_mat_info();

            var tiles=new Fenbevia.StringPair(tilesContent);
            tiles.Add("工位", workCode);
            tiles.Add("总页", totalPage.ToString());
            tiles.Add("页码", currentPage.ToString());
            // The title's own block name and insertion point are replaced by 大连分装图 at 0.0, 0.0,
            // removing each key before adding it again.
            tiles.Remove("块名");
            tiles.Remove("插入点X");
            tiles.Remove("插入点Y");
            tiles.Add("块名", "大连分装图");
            tiles.Add("插入点X", "0.0");
            tiles.Add("插入点Y", "0.0");
            var data_list = wire_info + mat_info;
            data_list.Add(tiles);
            // Folds all rows into one pair with the + operator, keeping the accumulated pair on
            // the right at each step.
            var p1 = data_list.Aggregate((p, n) => n = n + p);
            var id = Fenbevia.AttribBlock.InsertBlock(p1, startPoint);

            workfix.Add(id);

            // Lowers the running insertion point by 130 units; DrawConnector reads and advances
            // the same point.
            _current_insert_point = _current_insert_point - new Vector3d(0, 130, 0);


            workfixlist.Add(workfix);
        }

        /// <summary>
        /// Draws the connector at posit from the running insertion point and adds its entities as
        /// one group. It then moves the point to 20 units below the connector's lowest corner, e.g.
        /// a lowest corner at Y = -300 puts the next start at Y = -320.
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            var cf = new PrinemexConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null) { cf.colorDict = colorDict; }
            cf.curys = curys;
            cf.Draw();
            List<ObjectId> idList = cf.entitys;

            workfixlist.Add(idList);

            Point3d newPoint=new Point3d(_current_insert_point.X,cf.MinCorner().Y-20,0);
            _current_insert_point = newPoint; 
        }
    }

    public class PrinemexPreFix : PreFix
    {
        /// <summary>
        /// Gets a start point from _get_point, then draws one page per work code. Page numbers run
        /// from 1 to the count, e.g. three codes give pages 1/3, 2/3 and 3/3 at X offsets 0, 500
        /// and 1000.
        /// </summary>
        public override void Draw()
        {
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 500;
            int pageNum = 0;
            foreach (string code in workCodes)
            {
                pageNum += 1;
                var w = new PrinemexWorkFix(code, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null) { w.colorDict = colorDict; }
                w.curys = curys;
                w.totalPage = workCodes.Count;
                w.currentPage = pageNum;
                w.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }
        }
    }
}
