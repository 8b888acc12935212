/*
 * Draws a diagram in the active AutoCAD drawing: a small rectangle at _center with wire lines
 * running out to its left and right, each labelled from the wire and terminal tables held by the
 * inherited ShortCut members. Draw fixes the order of work: the base class prepares the side wire
 * lists and bypass data, _draw_center_squre draws the rectangle and records its edge points, the
 * rectangle labels are placed, and then each wire index on each side gets its line and its labels.
 * Every created entity id is appended to _short_ents, which _draw_center_squre also reads back by
 * position. When the wires are bypassed, a dashed line across the rectangle is drawn last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire {
    public class ShortCutBelnevia : ShortCut {
        /// <summary>
        /// Left and right edge points of the rectangle. They are set only in _draw_center_squre and
        /// read by _draw_virtualwire_line, so Draw must draw the rectangle before the dashed bypass
        /// line.
        /// </summary>
        protected Point3d _recstartpoint;
        protected Point3d _recendpoint;
        /// <summary>
        /// When null, the colour text above each wire is drawn untranslated.
        /// </summary>
        public WireColor colorDict {
            get;
            set;
        }
        /// <summary>
        /// Selects the colour translation: "1" uses ecColorTrans2, "2" uses ecColorTrans, and any
        /// other value leaves the colour as it is.
        /// </summary>
        public string curys {
            get;
            set;
        }

        /// <summary>
        /// Offsets the wire end point 15 units outward and 3.5 up. For example, a left end at (-60,
        /// 12) gives (-75, 15.5), and a right end at (60, 12) gives (75, 15.5).
        /// </summary>
        protected Point2d _hori_end_above_point(string side, int num) {
            Point2d a = _hori_end_point(side, num);
            if (side == "left") {
                a -= new Vector2d(15d, -3.5);
            } else {
                a += new Vector2d(15d, 3.5);
            }
            return a;
        }

        /// <summary>
        /// Mirrors the point above it, 15 units outward and 3.5 down. A left end at (-60, 12) gives
        /// (-75, 8.5).
        /// </summary>
        protected Point2d _hori_end_below_point(string side, int num) {
            Point2d a = _hori_end_point(side, num);
            if (side == "left") {
                a -= new Vector2d(15d, 3.5);
            } else {
                a += new Vector2d(15d, -3.5);
            }
            return a;
        }

        /// <summary>
        /// Chooses whether this wire end uses the "1" or "2" column for infor, such as "端子1" or
        /// "防水栓2". It matches the wire's "位置" against "位置1"/"位置2", and also "孔位" against
        /// "孔位1"/"孔位2" when the wire has a "孔位" key. If no rule picks a column, an alert is shown
        /// and the suffix stays empty.
        /// </summary>
        protected void _draw_text_at_end_infor(Point2d insert, string side, int num, string infor) {
            Fenbevia.StringPair a = _get_side_wire(side, num);
            string b = "";
            string c = "";
            if (a.Keys.Contains("孔位")) {
                if (a["位置"] == a["位置1"] && a["孔位"] == a["孔位1"]) {
                    b = infor + "1";
                } else if (a["位置"] == a["位置2"] && a["孔位"] == a["孔位2"]) {
                    b = infor + "2";
                } else {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            } else if (a["位置1"] == a["位置2"]) {
                if (a["位置"] == a["位置1"] && !a.Keys.Contains("孔位1")) {
                    b = infor + "1";
                } else if (a["位置"] == a["位置2"] && !a.Keys.Contains("孔位2")) {
                    b = infor + "2";
                } else {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            } else if (a["位置"] == a["位置1"]) {
                b = infor + "1";
            } else if (a["位置"] == a["位置2"]) {
                b = infor + "2";
            } else if (_leftByPass != null && a["线号"] != _leftByPass["线号"]) {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            } else if (_rightByPass != null && a["线号"] != _rightByPass["线号"]) {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }

            var d = a ^ new string[] { b };
            c = d[0];

            // A non-empty part value is replaced by its drawing code: "端子" values get a "T:"
            // prefix and any other infor gets an "S:" prefix. A lookup that returns empty draws
            // empty text.
            if (c != "") {
                if (infor == "端子") {
                    c = _get_dwgterminalcode("端子", c);
                    if (c != "") {
                        c = "T:" + c;
                    }
                } else {
                    c = _get_dwgterminalcode("防水栓", c);
                    if (c != "") {
                        c = "S:" + c;
                    }
                }
            }

            char e = 'C';
            var sw = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(sw.DrawText(c, insert, insert, 2.5, 0.8, e));
            sw.Commit();
        }

        /// <summary>
        /// Draws the wire's "位置" centred at insert, or "?" when the key is absent or empty.
        /// </summary>
        protected void _draw_text_at_end_ahead(Point2d insert, string side, int num) {
            Fenbevia.StringPair a = _get_side_wire(side, num);
            string b = "";
            if (a.Keys.Contains("位置") && a["位置"] != "") {
                b = a["位置"];
            }
            if (b == "") {
                b = "?";
            }

            char c = 'C';
            var sw = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(sw.DrawText(b, insert, insert, 2.5, 0.8, c));
            sw.Commit();
        }

        /// <summary>
        /// Adds a dashed line to model space in its own transaction. It loads the ACAD_ISO03W100
        /// linetype from acad.lin first if the drawing lacks it, because assigning an unloaded
        /// linetype name would fail. The 0.02 linetype scale sets the dash size.
        /// </summary>
        protected void _draw_virtualwire_line(Point3d startpoint, Point3d endpoint) {
            Document a = Application.DocumentManager.MdiActiveDocument;
            Database b = a.Database;
            using (Transaction trans = b.TransactionManager.StartTransaction()) {
                LinetypeTable lt = trans.GetObject(b.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                string h = "ACAD_ISO03W100";
                if (!lt.Has(h)) {
                    b.LoadLineTypeFile(h, "acad.lin");
                }

                BlockTable bt = trans.GetObject(b.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                Line line = new Line(startpoint, endpoint);
                line.SetDatabaseDefaults();
                line.Linetype = h;
                line.LinetypeScale = 0.02;

                btr.AppendEntity(line);
                trans.AddNewlyCreatedDBObject(line, true);
                _short_ents.Add(line.Id);
                trans.Commit();
            }
        }

        /// <summary>
        /// Geometry used by the path and label calculations: the rectangle edge sits 15 units
        /// either side of _center, each wire rises 12 units per index over a 10-unit slope, then
        /// runs 35 units horizontally.
        /// </summary>
        protected override void _prepare_geo_param() {
            _center = default(Point2d);
            _recSize = new Point2d(15d, 2.5);
            _slopWide = 10d;
            _slopInter = 12d;
            _horExt = 35d;
        }

        protected override void _draw_center_squre() {
            var sw = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(sw.DrawSqure(_center, _recSize));

            // Two 0.01-unit segments at opposite corners, 85 and 28 units from the centre.
            Point2d a = _center + new Vector2d(-85d, -28d);
            Point2d b = _center + new Vector2d(85d, 28d);
            Point2d c = _center + new Vector2d(-85.01, -28d);
            Point2d d = _center + new Vector2d(85.01, 28d);

            _short_ents.Add(sw.DrawLine(new Point3d(a.X, a.Y, 0d), new Point3d(c.X, c.Y, 0d)));
            _short_ents.Add(sw.DrawLine(new Point3d(b.X, b.Y, 0d), new Point3d(d.X, d.Y, 0d)));
            sw.Commit();

            // The two segments are the last two ids in _short_ents because they were added just
            // above, so they must be hidden before anything else is appended.
            sw = new Fenbevia.CadSimpleSkitch();
            sw.Hide(_short_ents[_short_ents.Count - 1]);
            sw.Hide(_short_ents[_short_ents.Count - 2]);
            sw.Commit();

            _recstartpoint = new Point3d(_center.X - _recSize.X, center.Y, 0d);
            _recendpoint = new Point3d(_center.X + _recSize.X, center.Y, 0d);
        }

        /// <summary>
        /// Builds the left-side path for wire index num: the rectangle edge, then the end of the
        /// slope, then the end of the horizontal run. With _center at (0,0) and num 1 this gives
        /// (-15,0), (-25,12), (-60,12). Right-side points are the same points passed through
        /// _mirror with _center.
        /// </summary>
        protected override List<Point2d> _by_pass_line_cacu(string side, int num) {
            List<Point2d> a = new List<Point2d>();
            a.Add(new Point2d(_center.X - _recSize.X, _center.Y));
            a.Add(new Point2d(_center.X - _recSize.X - _slopWide, _center.Y + num * _slopInter));
            a.Add(new Point2d(_center.X - _recSize.X - _slopWide - _horExt, _center.Y + num * _slopInter));

            if (side == "right") {
                a = a.Select(p => _mirror(p, _center)).ToList();
            }

            return a;
        }

        /// <summary>
        /// Builds the label over the rectangle from "E1", plus "-孔位" when that is set, plus "&amp;"
        /// and the summed wire gauge in mm². The gauge sum takes the '/'-separated "短路线号" list plus
        /// "搭接", drops empty entries and duplicates, and adds the "线径" of the first wireContent row
        /// for each wire number. For example, "A1/A2/A1" with 搭接 "A3" and gauges 0.5, 0.35, 0.5
        /// gives 1.35. The insert argument is not used; the text sits 3.5 above _center.
        /// </summary>
        protected override void _draw_text_above_squre(Point2d insert) {
            string a = "";
            string b = "";

            var sw = new Fenbevia.CadSimpleSkitch();

            string c = "";
            double d = 0d;
            if (shortDescrib.Keys.Contains("短路线号") && shortDescrib["短路线号"] != "") {
                c = shortDescrib["短路线号"];
                var wireList = c.Split('/').ToList();

                if (shortDescrib.Keys.Contains("搭接")) {
                    wireList.Add(shortDescrib["搭接"]);
                }

                wireList.RemoveAll(p => p == "");
                wireList = wireList.Distinct().ToList();

                foreach (var item in wireList) {
                    Fenbevia.StringTable table = wireContent ^ new Fenbevia.StringPair(new string[] { "线号" }, new string[] { item });

                    if (table.Count() > 0) {
                        Fenbevia.StringPair row = table[0];

                        if (row.Keys.Contains("线径") && row["线径"] != "") {
                            d = d + double.Parse(row["线径"]);
                        }
                    }
                }
            }

            // "E1" is read without a key check, so shortDescrib is expected to contain it.
            if (shortDescrib.Keys.Contains("孔位") && shortDescrib["孔位"] != "") {
                b = shortDescrib["E1"] + "-" + shortDescrib["孔位"];
            } else {
                b = shortDescrib["E1"];
            }

            if (d != 0d) {
                a = b + "&" + d.ToString() + "mm²";
            } else {
                a = b;
            }

            Point2d pt = _center + new Vector2d(0d, _recSize.Y + 1d);
            _short_ents.Add(sw.DrawText(a, pt, pt, 2.5, 0.8, 'c'));
            sw.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert) {
            string a = "";
            string b = "";

            // Converts the "对应簧片" code into "T:" plus the "供方编码" of the first matching
            // dwgterminalData row. If no row or supplier code is found, the text is empty.
            if (shortDescrib.Keys.Contains("对应簧片") && shortDescrib["对应簧片"] != "") {
                b = shortDescrib["对应簧片"];
                Fenbevia.StringTable table = dwgterminalData ^ new Fenbevia.StringPair(new string[] { "编码" }, new string[] { b });

                if (table.Count() > 0) {
                    Fenbevia.StringPair row = table[0];
                    if (row.Keys.Contains("供方编码") && row["供方编码"] != "") {
                        b = "T:" + row["供方编码"];
                    } else {
                        b = "";
                    }
                } else {
                    b = "";
                }
            }

            // The "辅助" text goes one 3.5-unit line below the terminal text.
            Point2d pt2 = insert - new Vector2d(0d, 3.5);

            if (shortDescrib.Keys.Contains("辅助") && shortDescrib["辅助"] != "") {
                a = shortDescrib["辅助"];
            }

            char e = 'C';
            var sw = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(sw.DrawText(b, insert, insert, 2.5, 0.8, e));
            _short_ents.Add(sw.DrawText(a, pt2, pt2, 2.5, 0.8, e));
            sw.Commit();
        }

        protected override void _draw_text_above_hori(Point2d insert, string side, int num) {
            Fenbevia.StringPair a = _get_side_wire(side, num);
            // Collects wire number, gauge, colour and cut length in that order. Index 2 is the
            // colour, which may be translated before joining.
            var b = a ^ new string[] { "线号", "线径", "颜色", "裁线长度" };

            if (colorDict != null && b[2] != "") {
                if (curys == "1") {
                    b[2] = colorDict.ecColorTrans2(b[2]);
                } else if (curys == "2") {
                    b[2] = colorDict.ecColorTrans(b[2]);
                }
            }

            char e = 'C';
            var sw = new Fenbevia.CadSimpleSkitch();
            ObjectId textId;

            textId = new ObjectId();

            string text = "";
            // Joins the values with spaces, except that the colour is appended straight after the
            // gauge. For example, "W12", "0.5", "R", "350" becomes "W12 0.5R 350". An empty
            // running text is replaced by the next item.
            for (int i = 0; i < b.Count(); i++) {
                string item = b[i];

                if (text != "") {
                    if (i == 2) {
                        text += item;
                    } else {
                        text = text + " " + item;
                    }
                } else {
                    text = item;
                }
            }

            textId = sw.DrawText(text, insert, insert, 2.5, 0.8, e);
            _short_ents.Add(textId);
            sw.Commit();
        }

        /// <summary>
        /// Labels the wire end with "位置", or with "位置-孔位" when a hole is set, such as "X5-3".
        /// </summary>
        protected override void _draw_text_at_end(Point2d insert, string side, int num) {
            Fenbevia.StringPair a = _get_side_wire(side, num);
            string b = "";

            var c = a ^ new string[] { "位置", "孔位" };

            if (c[1] != "") {
                b = c[0] + "-" + c[1];
            } else {
                b = c[0];
            }

            // The text is right-aligned on the left side and left-aligned on the right, so it
            // extends outward from the wire end.
            char e;
            if (side == "left") {
                e = 'R';
            } else {
                e = 'L';
            }

            var sw = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(sw.DrawText(b, insert, insert, 2.5, 0.8, e));
            sw.Commit();
        }

        public override void Draw() {
            _left_right_wire();
            _by_pass_wire();
            _draw_center_squre();
            _draw_text_above_squre(_squre_blow_point());
            _draw_text_below_squre(_squre_blow_point());

            // A bypassed splice adds one extra index on each side, so the bypass wire is drawn
            // with the same calls as the listed wires.
            int leftCount = _leftWire.Count;
            if (_byPassed) {
                leftCount++;
            }
            int left;
            for (left = 0; left < leftCount; left++) {
                _draw_wire_line("left", left);
                _draw_text_above_hori(_hori_above_point("left", left), "left", left);
                _draw_text_below_hori(_hori_below_point("left", left), "left", left);
                _draw_text_at_end(_hori_end_point("left", left), "left", left);
                _draw_text_at_end_infor(_hori_end_above_point("left", left), "left", left, "端子");
                _draw_text_at_end_infor(_hori_end_below_point("left", left), "left", left, "防水栓");
            }

            int rightCount = _rightWire.Count;
            if (_byPassed) {
                rightCount++;
            }
            for (int right = 0; right < rightCount; right++) {
                _draw_wire_line("right", right);
                _draw_text_above_hori(_hori_above_point("right", right), "right", right);
                _draw_text_below_hori(_hori_below_point("right", right), "right", right);
                _draw_text_at_end(_hori_end_point("right", right), "right", right);
                _draw_text_at_end_infor(_hori_end_above_point("right", right), "right", right, "端子");
                _draw_text_at_end_infor(_hori_end_below_point("right", right), "right", right, "防水栓");
            }

            if (_byPassed) {
                _draw_virtualwire_line(_recstartpoint, _recendpoint);
            }

            Pack();
        }

        /// <summary>
        /// Left empty, so the final call in Draw adds no further processing.
        /// </summary>
        public override void Pack() {
        }
    }
}
