/*
 * Draws a short-circuit (splice) diagram: a center rectangle with wires fanning out to the left
 * and right, labelled with wire data and end details. Draw fixes the order of work. Wires are
 * split by side first, then an optional bypass (搭接) wire is resolved into one copy per side with
 * its own position and cut length, and then the rectangle and all labels are drawn. Every created
 * entity id is collected in _short_ents. _draw_center_squre sets _recstartpoint/_recendpoint, and
 * Draw later uses them for the dashed bypass line, so the rectangle must be drawn before that
 * line. When a bypass exists, _byPassed makes each side loop one index past its wire count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Fenbevia;

using cadSimple = Fenbevia.CadSimpleSkitch;

namespace Wire
{
    public class ShortCutBelratia : ShortCut
    {
        /// <summary>
        /// Left and right edge points of the center rectangle at its center height. They are set in
        /// _draw_center_squre and are the ends of the dashed bypass line.
        /// </summary>
        protected Point3d _recstartpoint;
        protected Point3d _recendpoint;

        /// <summary>
        /// Optional color converter; when null, _draw_text_above_hori prints the raw color value.
        /// </summary>
        public WireColor colorDict { get; set; }

        /// <summary>
        /// Shifts a wire end point 15 outward and 3.5 up. Left goes to (x-15, y+3.5) and right to
        /// (x+15, y+3.5), giving the anchor for the 端子 text.
        /// </summary>
        protected Point2d _hori_end_above_point(string side, int num)
        {
            Point2d re = _hori_end_point(side, num);
            if (side =="left")
            {
                re -= new Vector2d(15, -3.5);
            }
            else
            {
                re += new Vector2d(15, 3.5);
            }
            return re;
        }

        /// <summary>
        /// Mirror of the above helper, 3.5 below instead: left (x-15, y-3.5) and right (x+15,
        /// y-3.5). This anchors the 防水栓 text.
        /// </summary>
        protected Point2d _hori_end_below_point(string side, int num)
        {
            Point2d re = _hori_end_point(side, num);
            if (side == "left")
            {
                re -= new Vector2d(15, 3.5);
            }
            else
            {
                re += new Vector2d(15, - 3.5);
            }
            return re;
        }

        /// <summary>
        /// Moves the end point 25 further outward on the same line, to anchor the position label
        /// beyond the end texts.
        /// </summary>
        protected Point2d _hori_end_ahead_point(string side, int num)
        {
            Point2d re = _hori_end_point(side, num);
            if (side == "left")
            {
                re -= new Vector2d(25, 0);
            }
            else
            {
                re += new Vector2d(25, 0);
            }
            return re;
        }

        /// <summary>
        /// Works out which end of the wire (1 or 2) sits at this connector, then prints the value
        /// of infor plus that digit, for example 端子2 or 防水栓1. "?" is printed when that value is
        /// empty.
        /// </summary>
        protected void _draw_text_at_end_infor(Point2d insert, string side, int num, string infor)
        {
            StringPair tmp = _get_side_wire(side, num);
            string infors = "";
            string ss = "";

            // When the record carries a hole (孔位), an end only matches if both its position and
            // its hole equal the record's own.
            if (tmp.Keys.Contains("孔位"))
            {
                if (tmp["位置"] == tmp["位置1"] && tmp["孔位"] == tmp["孔位1"])
                {
                    infors = infor + "1";
                }
                else if (tmp["位置"] == tmp["位置2"] && tmp["孔位"] == tmp["孔位2"])
                {
                    infors = infor + "2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }

            }
            else if (tmp["位置1"] == tmp["位置2"])
            {
                if (tmp["位置"] == tmp["位置1"] && !tmp.Keys.Contains("孔位1"))
                {
                    infors = infor + "1";
                }
                else if (tmp["位置"] == tmp["位置2"] && !tmp.Keys.Contains("孔位2"))
                {
                    infors = infor + "2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else
            {

                // The ends are at different positions, so the position alone picks the end.
                if (tmp["位置"] == tmp["位置1"])
                {
                    infors = infor + "1";
                }
                else if (tmp["位置"] == tmp["位置2"])
                {
                    infors = infor + "2";
                }
                else
                {
                    // The alert is skipped when no bypass copy exists, or when this record's 线号
                    // equals the bypass copy's.
                    if (_leftByPass != null && tmp["线号"] != _leftByPass["线号"])
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }
                    else if (_rightByPass != null && tmp["线号"] != _rightByPass["线号"])
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }
                }
            }

            // The ^ lookup returns the values for the listed keys; its first entry is the single
            // requested field.
            List<string> res = tmp ^ new string[] { infors };
            ss = res[0];
            if (ss== "")
            {
                ss = "?";
            }
            char align = 'C';
            cadSimple cdsp = new cadSimple();
            _short_ents.Add(cdsp.DrawText(ss, insert, insert, 2.5, 0.8, align));
            cdsp.Commit();
        }

        /// <summary>
        /// Prints the wire's own position (位置) beyond the end texts, or "?" when the key is absent
        /// or empty.
        /// </summary>
        protected void _draw_text_at_end_ahead(Point2d insert, string side, int num)
        {
            StringPair tmp = _get_side_wire(side, num);
            string infors = "";
            if (tmp.Keys.Contains("位置")&& tmp["位置"]!="")
            {
                infors= tmp["位置"];
            }
            if (infors == "")
            {
                infors = "?";
            }
            char align = 'C';
            cadSimple cdsp = new cadSimple();
            _short_ents.Add(cdsp.DrawText(infors, insert, insert, 2.5, 0.8, align));
            cdsp.Commit();
        }

        /// <summary>
        /// Draws a dashed line in model space in its own transaction. The ISO dash linetype is
        /// loaded from acad.lin only if the drawing lacks it, because assigning an unloaded
        /// linetype name to the line would fail. The 0.02 linetype scale shrinks the dashes to the
        /// small scale of this diagram.
        /// </summary>
        protected void _draw_virtualwire_line(Point3d startpoint, Point3d endpoint)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LinetypeTable lt = (LinetypeTable)trans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                string linetypename = "ACAD_ISO03W100";
                if (!lt.Has(linetypename))
                {
                    db.LoadLineTypeFile(linetypename, "acad.lin");
                }

                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                Line line = new Line(startpoint, endpoint);
                line.SetDatabaseDefaults();
                line.Linetype = linetypename;
                line.LinetypeScale = 0.02;
                btr.AppendEntity(line);
                trans.AddNewlyCreatedDBObject(line, true);
                _short_ents.Add(line.Id);
                trans.Commit();
            }
        }

        /// <summary>
        /// Resolves the wire named in 搭接 into two one-sided copies, _leftByPass and _rightByPass,
        /// each with its own 位置 and cut length. It returns early, leaving both unset, when no wire
        /// has that number, the wire has no 途径, or the route gives no side ends.
        /// </summary>
        public override void _by_pass_wire()
        {
            if (shortDescrib.Keys.Contains("搭接")&& shortDescrib["搭接"] != "")
            {
                //获取对应的线号数据
                StringPair cond = new StringPair();
                cond.Add("线号", shortDescrib["搭接"]);
                StringTable wires = wireContent ^ cond;
                StringPair wire = new StringPair();
                //找到对应线号的线数据
                if (wires.Count() != 0)
                {
                    wire = wires[0];
                }
                else
                {
                    return;
                }
                if (!wire.Keys.Contains("途径"))
                {
                    return;
                }
                //获得线的途径点
                List<string> paths = wire["途径"].Split('-').ToList();
                string thisPosition = shortDescrib["E1"];
                //从路径出发看看电线的端头的可能位置
                string findNode = "";
                // leftpath holds the route from this position to the route end, inclusive.
                // rightpath holds the route from the start up to this position, reversed so it
                // starts here. Example: route A-B-C-D at B gives leftpath [B,C,D] and rightpath
                // [B,A].
                List<string> leftpath = paths.FindAll(p => { if (p == thisPosition) { findNode = thisPosition; }; if (findNode != "") { return true; } else { return false; } });
                findNode = "";
                List<string> rightpath = paths.FindAll(p => { bool re = (findNode == "") ; if (p == thisPosition) { findNode = thisPosition; }; return re; });
                rightpath.Reverse();
                //获取左右边的可能位置节点
                string left = "", right = "";
                // The neighbour after this position decides the orientation. If it is _leftNode,
                // the far end of leftpath becomes the left end; otherwise the sides are swapped.
                if (leftpath[1]== _leftNode)
                {

                    left = leftpath.Last();
                    right = rightpath.Last();
                }
                else if (rightpath[1] == _leftNode)
                {
                    left = rightpath.Last(); 
                    right = leftpath.Last();
                }
                if (left.Length == 0 || right.Length == 0)
                {
                    return;
                }
                //看看去除头尾的线长位置里是否有这两个位置节点
                WirePath wp = new WirePath();
                wp.sourceContent = sourceContent;
                wp.wireContent = wireContent;
                var distDict = wp.StripDist(wire["线号"], "noscale");
                List<KeyValuePair<string, string>> distDictSort = distDict.ToList();
                // Distances are parsed as doubles so ordering is numeric, not by string.
                distDictSort.Sort((p, q) => { return double.Parse(p.Value).CompareTo(double.Parse(q.Value)); });
                bool isFinded = false;
                // Keeps the positions from this one onward in ascending distance order. If the
                // last one is a side's far end, that side is replaced by the nearest position
                // beyond this one. Example: A=0, B=100, C=250, D=400 at B gives [B,C,D], so left D
                // becomes C.
                List<string> findleft = distDictSort.Select(p => { if (p.Key == thisPosition) { isFinded = true; } if (isFinded) { return p.Key; } else { return ""; } }).ToList();
                findleft.RemoveAll(p => { return p == ""; });
                if (findleft.Last() == left)
                {
                    left = findleft[1];
                }
                else if (findleft.Last() == right)
                {
                    right = findleft[1];
                }
                else
                {
                    throw new System.SystemException("搭接距离列表上没有找到电线的端头位置");
                }
                // The same step in descending order handles the other direction. In the example
                // this gives [B,A], so right stays A.
                distDictSort.Reverse();
                isFinded = false;
                List<string> findright = distDictSort.Select(p => { if (p.Key == thisPosition) { isFinded = true; } if (isFinded) { return p.Key; } else { return ""; } }).ToList();
                findright.RemoveAll(p => { return p == ""; });

                if (findright.Last() == left)
                {
                    left = findright[1];
                }
                else if (findright.Last() == right)
                {
                    right = findright[1];
                }
                else
                {
                    throw new System.SystemException("搭接距离列表上没有找到电线的端头位置");
                }

                //判断电线两端是否位置相同
                if (left== right)
                {
                    throw new System.SystemException("电线左端位置和右端位置在同一个位置了");
                }
                //产生到对应电线的副本
                StringPair leftshortwire = new StringPair(wire.Keys,wire.Values);
                leftshortwire.Add("位置", left);
                StringPair rightshortwire = new StringPair(wire.Keys, wire.Values);
                rightshortwire.Add("位置", right);
                //计算距离保存起来
                _leftByPass = leftshortwire;
                string thisdist = distDict[thisPosition];
                string bydist = distDict[_leftByPass["位置"]]; 
                // The cut length is the absolute distance gap, formatted to one decimal. In the
                // example, the left copy at C gets |250-100| = 150.0 and the right copy at A gets
                // 100.0. Any existing 裁线长度 is removed first, so Add does not collide with it.
                double dist = Math.Abs(double.Parse(bydist)- double.Parse(thisdist));
                if (_leftByPass.Keys.Contains("裁线长度")) { _leftByPass.Remove("裁线长度"); }
                _leftByPass.Add("裁线长度", dist.ToString("f1"));
                //右边的
                _rightByPass = rightshortwire;
                distDict = wp.StripDist(_rightByPass["线号"], "noscale");
                thisdist= distDict[thisPosition];
                bydist = distDict[_rightByPass["位置"]];
                dist = Math.Abs(double.Parse(bydist) - double.Parse(thisdist));
                if (_rightByPass.Keys.Contains("裁线长度")) { _rightByPass.Remove("裁线长度"); }
                _rightByPass.Add("裁线长度", dist.ToString("f1"));

            }

            // This runs whether or not 搭接 was present, so _byPassed reflects whatever bypass
            // copies exist at this point.
            if (_leftByPass != null && _rightByPass != null&& _leftByPass.Count>0 && _rightByPass.Count > 0)
            {
                _byPassed = true;
            }
        }

        /// <summary>
        /// Layout constants: 15 from the center to each rectangle edge, 10 for the sloped run, 12
        /// of vertical spacing per wire index, and 35 for the horizontal tail.
        /// </summary>
        protected override void _prepare_geo_param()
        {
            _center = new Point2d();
            _recSize = new Point2d(15, 2.5);
            _slopWide = 10;
            _slopInter = 12;
            _horExt = 35;
        }

        protected override void _draw_center_squre()
        {
            cadSimple cdsp = new cadSimple();
            _short_ents.Add(cdsp.DrawSqure(_center, _recSize));
            //加上断针线的画法
            Point2d tpe1 = _center + new Vector2d(-85, -28);
            Point2d tpe2 = _center + new Vector2d(85, 28);
            Point2d ttpe1 = _center + new Vector2d(-85.01, -28);
            Point2d ttpe2 = _center + new Vector2d(85.01, 28);
            _short_ents.Add(cdsp.DrawLine(new Point3d(tpe1.X, tpe1.Y, 0), new Point3d(ttpe1.X, ttpe1.Y, 0)));
            _short_ents.Add(cdsp.DrawLine(new Point3d(tpe2.X, tpe2.Y, 0), new Point3d(ttpe2.X, ttpe2.Y, 0)));
            cdsp.Commit();
            cdsp = new cadSimple();
            // Hide targets the last two ids, so nothing may be added to _short_ents between the
            // two DrawLine calls and this step.
            cdsp.Hide(_short_ents[_short_ents.Count - 1]);
            cdsp.Hide(_short_ents[_short_ents.Count - 2]);
            cdsp.Commit();
            _recstartpoint = new Point3d(_center.X-_recSize.X, center.Y, 0);
            _recendpoint = new Point3d(_center.X + _recSize.X, center.Y, 0);
        }

        /// <summary>
        /// Builds the polyline for wire num: from the rectangle's left edge, sloping out 10 and up
        /// num*12, then running 35 horizontally. For num=1 at the origin this gives (-15,0),
        /// (-25,12), (-60,12). The right side mirrors these points about the center.
        /// </summary>
        protected override List<Point2d> _by_pass_line_cacu(string side, int num)
        {
            List<Point2d> ret = new List<Point2d>();
            ret.Add(new Point2d(_center.X - _recSize.X, _center.Y));
            ret.Add(new Point2d(_center.X - _recSize.X - _slopWide, _center.Y + num * _slopInter));
            ret.Add(new Point2d(_center.X - _recSize.X - _slopWide-_horExt, _center.Y + num * _slopInter));
            if (side == "right")
            {
                ret = ret.Select(p => _mirror(p, _center)).ToList();
            }
            return ret;
        }

        /// <summary>
        /// The insert argument is ignored; the 对应簧片*E1 label is placed 1 above the rectangle's
        /// upper offset, at center + (0, 3.5).
        /// </summary>
        protected override void _draw_text_above_squre(Point2d insert)
        {
            cadSimple cdsp = new cadSimple();
            string datas = (shortDescrib["对应簧片"]+"*"+shortDescrib["E1"]);
            Point2d ins = _center + new Vector2d(0, _recSize.Y+1);
            _short_ents.Add(cdsp.DrawText(datas, ins, ins, 2.5, 0.8, 'c'));
            cdsp.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert)
        {
            string infor = "";
            if (shortDescrib.Keys.Contains("辅助"))
            {
                infor = shortDescrib["辅助"];
            }
            char align = 'C';
            cadSimple cdsp = new cadSimple();
            _short_ents.Add(cdsp.DrawText(infor, insert, insert, 2.5, 0.8, align));
            cdsp.Commit();
        }

        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            StringPair wire = _get_side_wire(side, num);
            // Gives type, gauge, color and length in that order; indexes 2 and 3 below depend on
            // this order.
            List<string> infors = wire ^ new string[] { "线种", "线径", "颜色", "裁线长度" };
            if (colorDict != null)
            {
                infors[2] = colorDict.ecColorTrans(infors[2]);

            }
            int intInfors = 0;
            if (infors[3] != "")
            {
                // The length is rounded to a whole number with Convert.ToInt32, which rounds
                // halves to even: 150.5 becomes 150 and 151.5 becomes 152.
                double dbInfors = Convert.ToDouble(infors[3]);
                intInfors = Convert.ToInt32(dbInfors);
                infors[3] = intInfors.ToString();
            }
            // Reversing first and then folding with n + " " + p restores the original order. For
            // example [t, g, c, 150] becomes "t g c 150".
            infors.Reverse();
            char align = 'C';
            cadSimple cdsp = new cadSimple();
            _short_ents.Add(cdsp.DrawText(infors.Aggregate((p, n) => n = n + " " + p), insert, insert, 2.5, 0.8, align));
            cdsp.Commit();
        }

        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair tmp = _get_side_wire(side, num);
            string infors = "";
            List<string> index = tmp ^ new string[] { "线号" };
            char align;
            // Left-side numbers are right-aligned so the text ends at the wire end, and right-side
            // numbers start there.
            if (side == "left")
            {
                align = 'R';
            }
            else
            {
                align = 'L';
            }
            infors = index[0];
            if (infors== "")
            {
                infors = "?";
            }
            cadSimple cdsp = new cadSimple();
            _short_ents.Add(cdsp.DrawText(infors, insert, insert, 2.5, 0.8, align));
            cdsp.Commit();
        }

        public override void Draw()
        {
            _left_right_wire();
            _by_pass_wire();
            _draw_center_squre();
            _draw_text_above_squre(_squre_blow_point());
            _draw_text_below_squre(_squre_blow_point());

            // When a bypass exists, each side runs one index past its own wire count.
            int chs = _leftWire.Count;
            if (_byPassed)
            {
                chs += 1;
            }
            for (int i = 0; i < chs; i++)
            {
                _draw_wire_line("left", i);
                _draw_text_above_hori(_hori_above_point("left", i), "left", i);
                _draw_text_below_hori(_hori_below_point("left", i), "left", i);
                _draw_text_at_end(_hori_end_point("left", i), "left", i);
                _draw_text_at_end_infor(_hori_end_above_point("left", i), "left", i,"端子");
                _draw_text_at_end_infor(_hori_end_below_point("left", i), "left", i,"防水栓");
                _draw_text_at_end_ahead(_hori_end_ahead_point("left", i), "left", i);
            }

            int chs2 = _rightWire.Count;
            if (_byPassed)
            {
                chs2 += 1;
            }
            for (int i = 0; i < chs2; i++)
            {
                _draw_wire_line("right", i);
                _draw_text_above_hori(_hori_above_point("right", i), "right", i);
                _draw_text_below_hori(_hori_below_point("right", i), "right", i);
                _draw_text_at_end(_hori_end_point("right", i), "right", i);
                _draw_text_at_end_infor(_hori_end_above_point("right", i), "right", i,"端子");
                _draw_text_at_end_infor(_hori_end_below_point("right", i),"right", i,"防水栓");
                _draw_text_at_end_ahead(_hori_end_ahead_point("right", i), "right", i);
            }
            if (_byPassed)
            {
                // The dashed line joins the rectangle's two edges only when a bypass was resolved.
                _draw_virtualwire_line(_recstartpoint, _recendpoint);

            }
            Pack();
        }

        public override void Pack()
        {            
            
        }
    }

}
