/*
 * Draws one connector of an assembly board: its outline, the wires ending at its position, and a
 * column of label text, then mirrors, packs and groups the resulting entities. Draw fixes the
 * order of steps. _auto_locate_skitchs runs first because it fills either holeInfo (when curyztx
 * is "1") or _shift (otherwise), and _draw_wire reads whichever one the current mode uses. In mode
 * "1" the outline comes from a rear-view drawing found by connectorCode in ljqtable, and each wire
 * is placed on the coordinates of its hole. In the other mode the outline is copied from existing
 * entities found by position, and all wires share one offset.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Fenbevia;
using System.Text.RegularExpressions;
using System;

namespace Wire
{
    public class PelnozaBoardConnectorFix : BoardConnectorFix
    {
        /// <summary>
        /// Start point reduced to 2D; in mode "1" it is reset from startPoint and handed to the
        /// hole-pose lookup as the place where the rear view goes.
        /// </summary>
        public Point2d curstartpoint = new Point2d();
        /// <summary>
        /// Code looked up in the 编码 column of ljqtable; while it stays empty, mode "1" skips the
        /// rear-view lookup, so holeInfo stays empty and no wires are drawn.
        /// </summary>
        public string connectorCode = "";
        /// <summary>
        /// File name of the rear view, which is later widened to a full path under the zx-temp
        /// folder of the user's documents.
        /// </summary>
        public string path
        {
            set;
            get;
        }
        /// <summary>
        /// One row per hole with keys 孔位, 插入点X and 插入点Y, rebuilt by _auto_locate_skitchs and read
        /// by _draw_wire to place the wires.
        /// </summary>
        public StringTable holeInfo
        {
            set;
            get;
        }
        /// <summary>
        /// Position value used to filter wire rows and to find outline entities; PelnozaBoardPrefix
        /// assigns it after construction.
        /// </summary>
        public string posit
        {
            set;
            get;
        }
        /// <summary>
        /// Label lines that _draw_connector writes beside the connector, one text per entry;
        /// declared new, so it hides the base member of the same name.
        /// </summary>
        public new List<string> allinfors
        {
            set;
            get;
        }
        /// <summary>
        /// Sets only path and the collections to empty values; posit, connectorCode and the mode
        /// settings are filled in by the creator before Draw.
        /// </summary>
        public PelnozaBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            path = "";
            holeInfo = new StringTable();
            allinfors = new List<string>();
        }

        protected override void _draw_wire()
        {
            // 绘制线
            var table = sourceContent + new StringTable();
            // Rows without a 线号 key are removed, and the remaining rows are matched on 位置 against
            // posit.
            table.RemoveAll(p => !p.Keys.Contains("线号"));
            var filtered = table ^ new StringPair(new string[] { "位置" }, new string[] { posit });


            var wires = new StringTable();

            var wires3 = filtered;
            foreach (var p in wires3)
            {
                // Rows with an empty wire number are dropped here, so only real wires reach the
                // drawing code.
                if (p.Keys.Contains("线号") && p["线号"] != "")
                {
                    wires.Add(p);
                }
            }

            string con = "";
            // Colour parsing runs only when a colour dictionary is set; rows with an empty 颜色
            // value stay unparsed, and their wire numbers are joined, each followed by a space,
            // into one alert.
            if (this.colorDict != null)
            {
                var wc = new WireColor(this.colorDict);
                for (int i = 0; i < wires.Count; i++)
                {
                    if (wires[i]["颜色"] != "")
                    {
                        wires[i] = wc.RecordColorParse(wires[i]);
                    }
                    else
                    {
                        con = con + wires[i]["线号"] + " ";
                    }
                }

                if (con != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + con + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // Mode "1": each wire is drawn at the hole it names rather than at its own stored
            // insertion point.
            if (this.curyztx == "1")
            {
                if (holeInfo.Count() > 0)
                {
                    foreach (var data in holeInfo)
                    {
                        // Wires whose 孔位 equals this hole; a hole with no wire is skipped.
                        var linetable = wires ^ new StringPair(new string[] { "孔位" }, new string[] { data["孔位"] });
                        if (linetable.Count != 0)
                        {
                            if (linetable.Count == 1)
                            {
                                var datatable = linetable[0];
                                // The row's 插入点X and 插入点Y are removed and replaced with the hole's
                                // coordinates, so the wire is drawn at the hole.
                                datatable = new StringPair(datatable.Keys, datatable.Values);
                                datatable.Remove("插入点X");
                                datatable.Remove("插入点Y");
                                datatable.Add("插入点X", data["插入点X"]);
                                datatable.Add("插入点Y", data["插入点Y"]);
                                // A single wire sits exactly on the hole, so its offset is zero;
                                // DrawSeHuan2 is the variant used in the hole-placement mode.
                                var wfnompal = new PelnozaWireFix(datatable, new Point3d(0, 0, 0));
                                wfnompal.colorDict = this.colorDict;
                                wfnompal.curys = this.curys;
                                wfnompal.DrawSeHuan2();
                                wfnompal.DrawText();
                                _wires.Add(wfnompal);
                                this.entitys.AddRange(wfnompal.entitys);
                            }
                            else if (linetable.Count > 1)
                            {
                                // Several wires in one hole are spread along X in steps of 0.5.
                                // middle uses integer division of the count: with 3 wires, 3/2 is
                                // 1, so middle is 0.5 and the offsets are -0.5, 0 and 0.5; with 2
                                // wires, middle is also 0.5 and the offsets are -0.5 and 0.
                                double between = 0.5;
                                double middle = linetable.Count / 2 * between;
                                for (int i = 0; i < linetable.Count; i++)
                                {
                                    var datatable = linetable[i];
                                    datatable = new StringPair(datatable.Keys, datatable.Values);
                                    datatable.Remove("插入点X");
                                    datatable.Remove("插入点Y");
                                    datatable.Add("插入点X", data["插入点X"]);
                                    datatable.Add("插入点Y", data["插入点Y"]);
                                    var _shiftv = between * i - middle;
                                    var wfnompal = new PelnozaWireFix(datatable, new Point3d(_shiftv, 0, 0));
                                    wfnompal.colorDict = this.colorDict;
                                    wfnompal.curys = this.curys;
                                    wfnompal.DrawSeHuan2();
                                    wfnompal.DrawText();
                                    _wires.Add(wfnompal);
                                    this.entitys.AddRange(wfnompal.entitys);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // In the other mode each wire keeps its own row and shares the _shift offset
                // worked out by _auto_locate_skitchs, which is why that method must run first.
                foreach (var datatable in wires)
                {
                    var wfnompal = new PelnozaWireFix(datatable, _shift);
                    wfnompal.colorDict = this.colorDict;
                    wfnompal.curys = this.curys;
                    wfnompal.DrawSeHuan();
                    wfnompal.DrawText();
                    _wires.Add(wfnompal);
                    this.entitys.AddRange(wfnompal.entitys);
                }
            }

        }
        /// <summary>
        /// Places the connector outline and prepares what _draw_wire needs. Mode "1" loads the rear
        /// view for connectorCode and rebuilds holeInfo; any other mode copies the existing outline
        /// to startPoint and stores the offset in _shift.
        /// </summary>
        protected override void _auto_locate_skitchs()
        {
            if (curyztx == "1")
            {
                curstartpoint = new Point2d(startPoint.X, startPoint.Y);


                if (connectorCode != "")
                {
                    // Only the first row with this code is used; no row, or an empty CAD后视图 value,
                    // ends the method with an alert and leaves holeInfo as it was.
                    var linetable = ljqtable ^ new StringPair(new string[] { "编码" }, new string[] { connectorCode });
                    if (linetable.Count() > 0)
                    {
                        var datatable = linetable[0];
                        if (datatable.Keys.Contains("CAD后视图") && datatable["CAD后视图"] != "")
                        {
                            path = datatable["CAD后视图"];
                            // Keeps the text after the last slash, so "a/b/rear.dwg" gives
                            // "rear.dwg"; with no slash, LastIndexOf returns -1 and the whole
                            // string stays.
                            path = path.Substring(path.LastIndexOf("/") + 1);

                            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            var ed = doc.Editor;
                            try
                            {
                                if (!string.IsNullOrEmpty(path))
                                {
                                    path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\zx-temp\\" + path;

                                    var db = doc.Database;

                                    // The returned list is read by position: entries 0 and 1 hold
                                    // space-separated coordinates, entry 2 holds space-separated
                                    // hexadecimal handles, and each later entry is a hole name
                                    // followed by its X and Y.
                                    var collist = CallLisp.GetSocketHolePose(path, curstartpoint);

                                    // Fewer than three entries means the handle entry is missing,
                                    // so the method alerts and returns without filling holeInfo.
                                    if (collist.Count < 3)
                                    {
                                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单此编码：" + connectorCode + " 的连接器上传后视图孔位标记不规范导致孔位坐标解析异常，请检查!");
                                        return;
                                    }

                                    var arr1 = Regex.Split(collist[0], " ").Select(p => double.Parse(p)).ToArray();
                                    var point1 = new Point3d(arr1);

                                    var arr2 = Regex.Split(collist[1], " ").Select(p => double.Parse(p)).ToArray();
                                    var point2 = new Point3d(arr2);

                                    // Each hexadecimal handle is parsed to a 64-bit value and
                                    // resolved in the active database without creating missing
                                    // ids, so the rear-view entities join entitys and are grouped
                                    // with the rest.
                                    var ids = Regex.Split(collist[2], " ").Select(p => db.GetObjectId(false, new Autodesk.AutoCAD.DatabaseServices.Handle(Int64.Parse(p, System.Globalization.NumberStyles.HexNumber)), 0)).ToList();

                                    entitys.AddRange(ids);

                                    // ' 建立孔位与插入点的对应关系表
                                    holeInfo.Clear();
                                    // holeInfo was just cleared, so it holds only holes from this
                                    // lookup; each entry is split into three fields for the three
                                    // keys.
                                    for (int i = 3; i < collist.Count; i++)
                                    {
                                        var strlst = Regex.Split(collist[i], " ").ToArray();
                                        var pair = new StringPair(new string[] { "孔位", "插入点X", "插入点Y" }, strlst);
                                        holeInfo.Add(pair);
                                    }
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                // An AutoCAD runtime error is reported as a missing file in
                                // zx-temp, written to the command line with the exception text,
                                // and then rethrown, so Draw stops.
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                                ed.WriteMessage("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                                ed.WriteMessage(e.ToString());
                                throw e;
                            }
                        }
                        else
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单此编码：" + connectorCode + " 的连接器未上传后视图，完成后再执行本功能!");
                            return;
                        }
                    }
                    else
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单中未找到此编码：" + connectorCode + " 的连接器，请检查并录制，完成后再执行本功能!");
                        return;
                    }

                }
            }
            else
            {
                // Finds entities already tagged with this position; finding none is an error,
                // because there is nothing to copy.
                var ents = ConnectorFix._get_end_skitchs(posit, this.allDwg);
                if (ents.Count() == 0)
                {
                    throw new Exception("程序没有发现护套外形图有位置 " + this.posit + "归属， 请确认已经将护套位置的图元赋位置值了。");
                }

                var topoint = EntityQuery.MinCorner(ents);
                var topoint2 = EntityQuery.MaxCorner(ents);
                // The anchor is the outline's top-left corner (minimum X, maximum Y), and the
                // shift moves it onto startPoint. For example, an outline spanning (10,20) to
                // (30,50) with startPoint (100,100) gives anchor (10,50) and shift (90,50).
                var Middlepoint2 = new Point2d(topoint.X, topoint2.Y);

                this._shift = new Point3d(startPoint.X - Middlepoint2.X, startPoint.Y - Middlepoint2.Y, 0);

                // entitys is replaced by the copied outline, so anything it held before is
                // dropped.
                this.entitys = ConnectorFix._copy_end_skitchs(posit, this._shift, ents);

            }
        }

        /// <summary>
        /// Writes allinfors as a column of left-aligned lines beside the drawn entities, starting 5
        /// right of and 5 below their maximum corner and stepping 3.5 down per line. A corner at
        /// (50,40) puts the lines at (55,35), (55,31.5) and so on. This runs after _mirror, so it
        /// measures the mirrored geometry.
        /// </summary>
        protected override void _draw_connector()
        {
            var point = EntityQuery.MaxCorner(entitys);
            var curpoint = new Point2d(point.X + 5, point.Y - 5);

            if (allinfors.Count() > 0)
            {
                foreach (string shujucolln in allinfors)
                {
                    Point2d point2;
                    point2 = new Point2d(curpoint.X, curpoint.Y);
                    this._draw_squre_text(point2, shujucolln, 'L');

                    curpoint = new Point2d(point2.X, point2.Y - 3.5);
                }


            }

        }
        /// <summary>
        /// Draws one text through a new CadSimpleSkitch, using the same point as both insertion and
        /// alignment point. It records the id in entitys, so the text is packed and grouped, and
        /// then commits the sketch.
        /// </summary>
        protected void _draw_squre_text(Point2d insert, string infor,char al)
        {
            ObjectId objid = default(ObjectId);
            // ' 中线文字
            var text = infor;
            var tc = al;
            var skitch = new CadSimpleSkitch();
            objid = skitch.DrawText(text, insert, insert, 2.5, 0.8, tc);
            this.entitys.Add(objid);
            skitch.Commit();

        }
        /// <summary>
        /// The order is fixed: locating fills holeInfo or _shift for _draw_wire, mirroring follows
        /// the wires, labels are placed from the mirrored extent, and packing and grouping take the
        /// final entitys. Mode "1" turns mirroring off before any step runs.
        /// </summary>
        public override void Draw()
        {

            if (this.curyztx == "1")
            {
                this.mirror = false;
            }
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            _draw_connector();
            pack();
            _group_entitys();
        }

    }
}
