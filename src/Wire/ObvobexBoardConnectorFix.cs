/*
 * Builds a connector fixture drawing in stages. A rear-view drawing is looked up for connectorCode
 * and passed with the start point to CallLisp.GetSocketHolePose, which reports bounds, entity
 * handles and hole positions. Each wire row is then drawn at its hole through ObvobexWireFix, and
 * everything is framed with a titled border. Draw fixes the order: _auto_locate_skitchs fills
 * path, holeInfo and the socket entities before _draw_wire reads holeInfo, and _draw_boundingbox
 * runs after _mirror and pack. Every drawn object id goes into the inherited entitys list, which
 * _group_entitys works on last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class ObvobexBoardConnectorFix : BoardConnectorFix
    {
        /// <summary>
        /// Full file name of the rear-view drawing, built in _auto_locate_skitchs from the "CAD后视图"
        /// column; while it stays empty no socket or holes are located.
        /// </summary>
        public string path { get; set; }
        /// <summary>
        /// 2D copy of startPoint with Z dropped, set in _auto_locate_skitchs and passed to the Lisp
        /// hole query.
        /// </summary>
        public Point2d curstartpoint;
        /// <summary>
        /// One row per hole with keys "孔位", "插入点X" and "插入点Y"; refilled from the Lisp result and
        /// read by _draw_wire to place wires.
        /// </summary>
        public StringTable holeInfo { get; set; }
        public string posit { get; set; }
        public string funname { get; set; }
        public string fjinfo { get; set; }
        /// <summary>
        /// Matched against the "编码" column of ljqtable; when empty the lookup is skipped and path
        /// keeps its earlier value.
        /// </summary>
        public string connectorCode;

        public ObvobexBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            curstartpoint = new Point2d();
            connectorCode = "";
            path = "";
            holeInfo = new StringTable();
            // mirror is an inherited flag, set false here before _mirror runs in Draw.
            mirror = false;
        }

        protected override void _draw_wire()
        {
            var filtered_sourcecontent = sourceContent + new StringTable();
            // Rows lacking a "线号" key are dropped, so the later lookups of that key find it.
            filtered_sourcecontent.RemoveAll(p => !p.Keys.Contains("线号"));
            var pos_dict = new StringPair(new string[] { "位置" }, new string[] { posit });

            // The ^ operator is applied with a one-entry "位置"=posit pair; the same pattern is used
            // below with "孔位" per hole and with "编码" for connectorCode.
            var rightcontent = filtered_sourcecontent ^ pos_dict;
            var c_content = new StringTable();
            // Only rows whose "线号" is non-empty are kept for drawing.
            foreach (var pair in rightcontent)
            {
                if (pair.Keys.Contains("线号") && pair["线号"] != "")
                {
                    c_content.Add(pair);
                }
            }
            // Wire numbers with an empty "颜色" are collected space-separated, so one alert lists
            // them all, e.g. "12 15 ".
            string outColorInfo = "";
            // Without colorDict, rows keep their raw colour fields and no alert is shown.
            if (colorDict != null)
            {
                var colordict = new WireColor(colorDict);
                for (int i = 0; i < c_content.Count; ++i)
                {
                    if (c_content[i]["颜色"] != "")
                    {
                        c_content[i] = colordict.RecordColorParse(c_content[i]);
                    }
                    else
                    {
                        outColorInfo = outColorInfo + c_content[i]["线号"] + " ";
                    }
                }

                if (outColorInfo != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + outColorInfo + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }


            // Hole rows with no matching wire are skipped; each matching wire takes its hole's
            // insertion point in place of its own.
            foreach (var item in holeInfo)
            {
                var filterWire = c_content ^ new StringPair(new string[] { "孔位" }, new string[] { item["孔位"] });
                if (filterWire.Count == 0){continue;}

                if (filterWire.Count == 1)
                {
                    var onepairs = filterWire[0];
                    // A new StringPair is built from the row's keys and values, so the
                    // insertion-point edits land on that new pair and not on the row object held
                    // in c_content.
                    onepairs = new StringPair(onepairs.Keys, onepairs.Values);
                    onepairs.Remove("插入点X");
                    onepairs.Remove("插入点Y");
                    onepairs.Add("插入点X", item["插入点X"]);
                    onepairs.Add("插入点Y", item["插入点Y"]);

                    var f = new ObvobexWireFix(onepairs, new Point3d());
                    f.colorDict = colorDict;
                    f.curys = curys;
                    f.DrawSeHuan();
                    f.DrawText();
                    // Each fixture is kept in _wires and its entities join entitys, so mirroring,
                    // packing, the frame and grouping include them.
                    _wires.Add(f);
                    entitys.AddRange(f.entitys);
                }

                else if (filterWire.Count > 1)
                {
                    // Several wires at one hole are spread 0.5 apart along X around the hole.
                    // MidSD uses integer division: 3 wires give MidSD 0.5 and x = -0.5, 0, 0.5; 4
                    // wires give MidSD 1.0 and x = -1, -0.5, 0, 0.5.
                    var singleDis = 0.5;
                    var MidSD = (filterWire.Count / 2) * singleDis;
                    for (int i = 0; i < filterWire.Count; ++i)
                    {
                        var onepairs = filterWire[i];
                        onepairs = new StringPair(onepairs.Keys, onepairs.Values);
                        onepairs.Remove("插入点X");
                        onepairs.Remove("插入点Y");
                        onepairs.Add("插入点X", item["插入点X"]);
                        onepairs.Add("插入点Y", item["插入点Y"]);
                        var x = singleDis * i - MidSD;

                        var f = new ObvobexWireFix(onepairs, new Point3d(x, 0, 0));
                        f.colorDict = colorDict;
                        f.curys = curys;
                        f.DrawSeHuan();
                        f.DrawText();
                        _wires.Add(f);
                        entitys.AddRange(f.entitys);
                    }
                }
            }
        }

        protected override void _auto_locate_skitchs()
        {
            // Only a non-empty connectorCode triggers the lookup; otherwise path keeps whatever
            // value it had, possibly one set through its public setter.
            if (connectorCode != "")
            {
                // 处理线排定位块
                var tmp_seltable = ljqtable ^ new StringPair(new string[] { "编码" }, new string[] { connectorCode });

                // When several rows share the code, only the first is used.
                if (tmp_seltable.Count() > 0)
                {
                    var selpair = tmp_seltable[0];
                    if (selpair.Keys.Contains("CAD后视图") && selpair["CAD后视图"] != "")
                    {
                        path = selpair["CAD后视图"];
                        // Keeps the text after the last "/", so "a/b/X.dwg" becomes "X.dwg"; with
                        // no "/" LastIndexOf returns -1 and the whole value is kept.
                        path = path.Substring(path.LastIndexOf("/") + 1);
                        var doc = Application.DocumentManager.MdiActiveDocument;
                        Editor edr = doc.Editor;

                        try
                        {
                            if (!string.IsNullOrEmpty(path))
                            {
                                // The bare file name is resolved under the zx-temp folder in the
                                // user's Documents.
                                path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\zx-temp\\" + path;
                            }

                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            edr.WriteMessage("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            edr.WriteMessage(ex.ToString());
                            throw ex;
                        }
                    }
                }
            }

            curstartpoint = new Point2d(startPoint.X, startPoint.Y);
            if (!string.IsNullOrEmpty(path))
            {
                var actDoc = Application.DocumentManager.MdiActiveDocument;
                Database db = actDoc.Database;

                // The returned list is read by position: entries 0 and 1 are space-separated
                // coordinates, entry 2 holds space-separated hex entity handles, and each entry
                // from 3 on is one hole as "孔位 X Y".
                var FixHoleInfo = CallLisp.GetSocketHolePose(path, curstartpoint);

                // With fewer than three entries the method returns early, leaving holeInfo and
                // entitys unchanged.
                if (FixHoleInfo.Count < 3)
                    return;
                var LeftBottom = new Point3d(FixHoleInfo[0].Split(' ').Select(p => double.Parse(p)).ToArray());
                var UpRight = new Point3d(FixHoleInfo[1].Split(' ').Select(p => double.Parse(p)).ToArray());
                // Each hex handle is turned into an ObjectId in the active drawing's database,
                // e.g. "2A1F" parses to handle 0x2A1F.
                var SocketEntity = FixHoleInfo[2].Split(' ').Select(p => db.GetObjectId(false, new Handle(long.Parse(p, System.Globalization.NumberStyles.HexNumber)), 0)).ToList();

                // Adding the socket's entities to entitys puts them inside the frame bounds and
                // the final group.
                entitys.AddRange(SocketEntity);

                // holeInfo is cleared only after a usable result and then refilled; an entry "5
                // 12.5 -4" becomes 孔位=5, 插入点X=12.5, 插入点Y=-4.
                holeInfo.Clear();
                for (int i = 3; i < FixHoleInfo.Count; i++)
                {
                    var tmppair = new StringPair(new string[] { "孔位", "插入点X", "插入点Y" }, FixHoleInfo[i].Split(' ').ToArray());
                    holeInfo.Add(tmppair);
                }
            }
        }

        /// <summary>
        /// Frames the drawing with a rectangle 10 units outside the extents of entitys plus a
        /// two-row header strip above it. For extents (0,0)-(100,40) the frame spans x -10..110 and
        /// y -10..50. The header rows sit at y 50..53.5 and 53.5..57, and a divider at x -2 splits
        /// off the left cell of the lower row.
        /// </summary>
        protected void _draw_boundingbox()
        {
            var tmp_base = new Point2d();
            var tmp_base_offset = new Point2d();
            var minPoint = EntityQuery.MinCorner(entitys);
            var maxPoint = EntityQuery.MaxCorner(entitys);
            tmp_base = new Point2d((minPoint.X + (maxPoint.X - minPoint.X) / 2), (minPoint.Y + (maxPoint.Y - minPoint.Y) / 2));
            // tmp_base is the centre of the extents and tmp_base_offset is the half-size plus 10.
            // That makes corner 1 top-right, 2 bottom-right, 3 bottom-left and 4 top-left.
            tmp_base_offset = new Point2d((maxPoint.X - minPoint.X) / 2 + 10, (maxPoint.Y - minPoint.Y) / 2 + 10);

            var tmp_base_offset1 = new Point2d(tmp_base_offset.X, tmp_base_offset.Y) + tmp_base.GetAsVector();
            var tmp_base_offset2 = new Point2d(tmp_base_offset.X, -tmp_base_offset.Y) + tmp_base.GetAsVector();
            var tmp_base_offset3 = new Point2d(-tmp_base_offset.X, -tmp_base_offset.Y) + tmp_base.GetAsVector();
            var tmp_base_offset4 = new Point2d(-tmp_base_offset.X, tmp_base_offset.Y) + tmp_base.GetAsVector();

            var tmp_basep1 = new Point3d(tmp_base_offset1.X, tmp_base_offset1.Y, 0);
            var tmp_basep2 = new Point3d(tmp_base_offset2.X, tmp_base_offset2.Y, 0);
            var tmp_basep3 = new Point3d(tmp_base_offset3.X, tmp_base_offset3.Y, 0);
            var tmp_basep4 = new Point3d(tmp_base_offset4.X, tmp_base_offset4.Y, 0);

            var surround1 = new Point3d((maxPoint.X + 10), (maxPoint.Y + 10), 0.0);
            var surround2 = new Point3d(surround1.X, surround1.Y + 3.5, surround1.Z);
            var surround3 = new Point3d((minPoint.X - 10), (maxPoint.Y + 10), 0);
            var surround4 = new Point3d(surround3.X, surround3.Y + 3.5, surround3.Z);
            var surround5 = new Point3d(surround4.X + 8, surround4.Y, surround4.Z);
            var surround6 = new Point3d(surround5.X, surround5.Y - 3.5, surround5.Z);

            var surround7 = new Point3d(surround2.X, surround2.Y + 3.5, surround2.Z);
            var surround8 = new Point3d(surround4.X, surround4.Y + 3.5, surround4.Z);

            _draw_interline(surround1, surround2);
            _draw_interline(surround2, surround4);
            _draw_interline(surround3, surround4);
            _draw_interline(surround5, surround6);
            _draw_interline(surround3, surround1);
            _draw_interline(surround2, surround7);
            _draw_interline(surround7, surround8);
            _draw_interline(surround8, surround4);

            // Only three sides of the rectangle are drawn; its top edge coincides with the header
            // line from surround3 to surround1, both at maxY + 10.
            _draw_interline(tmp_basep1, tmp_basep2);
            _draw_interline(tmp_basep2, tmp_basep3);
            _draw_interline(tmp_basep3, tmp_basep4);

            // connectorCode is centred in the upper header row, nudged 1.5 left and 0.8 down; in
            // the example it lands at (48.5, 54.45).
            var tmp1 = new Point2d(surround8.X + (surround7.X - surround8.X) / 2 - 1.5, surround2.Y + (surround7.Y - surround2.Y) / 2 - .8);

            // posit is centred in the left cell of the lower row, and funname starts 5 units to
            // its right, left-aligned; in the example these are (-6, 50.95) and (-1, 50.95).
            var tmp2 = new Point2d(surround4.X + (surround5.X - surround4.X) / 2, surround6.Y + (surround5.Y - surround6.Y) / 2 - .8);

            var tmp3 = new Point2d(tmp2.X + 5, tmp2.Y);

            _draw_squre_text(tmp1, connectorCode, 'C');
            _draw_squre_text(tmp2, posit, 'C');
            _draw_squre_text(tmp3, funname, 'L');
            // fjinfo goes 1.5 in from the frame's bottom-left corner, left-aligned, e.g. at (-8.5,
            // -8.5).
            if (fjinfo != "")
            {
                var tmp_x1 = new Point2d(-tmp_base_offset.X, -tmp_base_offset.Y) + tmp_base.GetAsVector();
                tmp_x1 = new Point2d(tmp_x1.X + 1.5, tmp_x1.Y + 1.5);
                _draw_squre_text(tmp_x1, fjinfo, 'L');
            }

        }

        protected void _draw_interline(Point3d start, Point3d end)
        {
            // Each line uses its own CadSimpleSkitch, committed right after drawing, and its id is
            // added to entitys.
            var tmp_skitch = new CadSimpleSkitch();
            entitys.Add(tmp_skitch.DrawLine(start, end));
            tmp_skitch.Commit();
        }

        protected void _draw_squre_text(Point2d insert, string infor, char al)
        {
            var align = al;
            // Text is drawn with insert as both point arguments, 2.0 and .8 as size values, and al
            // as the alignment ('C' or 'L' in this file).
            var tmp_skitch = new CadSimpleSkitch();
            entitys.Add(tmp_skitch.DrawText(infor, insert, insert, 2.0, .8, align));
            tmp_skitch.Commit();
        }

        /// <summary>
        /// Hole positions must exist before wires are placed, and the frame is measured only after
        /// mirroring and packing.
        /// </summary>
        public override void Draw()
        {
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            pack();
            _draw_boundingbox();
            _group_entitys();
        }
    }
}
