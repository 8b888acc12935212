/*
 * Draws one short-circuit card: a small centre rectangle with wires fanning out to the left and to
 * the right, each labelled with its properties, number, terminal and seal. Draw first calls
 * _left_right_wire and _by_pass_wire, whose results (_leftWire, _rightWire, _byPassed) decide how
 * many rows each side gets; then the geometry and text steps run. Every created entity id is
 * collected in _short_ents so the owning collection can pack the card. A bypass adds one extra row
 * per side and a dashed line across the rectangle.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wire
{
    public class ShortCutObvobex:ShortCut
    {
        public WireColor colorDict
        {
            get;
            set;
        }
        /// <summary>
        /// Left and right ends of the centre rectangle on its centre line, set by
        /// _draw_center_squre and used as the ends of the bypass dashed line; they only hold
        /// meaningful values after that method runs.
        /// </summary>
        protected Point3d _recstartpoint;
        protected Point3d _recendpoint;

        /// <summary>
        /// 横线正上方导线对应端子信息位置计算，即通过导线线号查找
        /// </summary>
        protected Point2d _hori_end_above_point(string side, int num)
        {
            // Places the terminal label 15 units outward from the wire end and 3.5 up: a left end
            // at (100, 50) gives (85, 53.5), a right end gives (115, 53.5).
            Point2d endPoint = _hori_end_point(side, num);
            if (side == "left")
            {
                endPoint = endPoint - new Vector2d(15, -3.5);
            }
            else
            {
                endPoint = endPoint + new Vector2d(15, 3.5);
            }
            return endPoint;
        }


        /// <summary>
        /// 横线正下方导线对应端子信息位置计算，即通过导线线号查找
        /// </summary>
        protected Point2d _hori_end_below_point(string side, int num)
        {
            // Same outward shift as the above point but 3.5 down, e.g. a left end at (100, 50)
            // gives (85, 46.5).
            Point2d endPoint = _hori_end_point(side, num);
            if (side == "left")
            {
                endPoint = endPoint - new Vector2d(15, 3.5);
            }
            else
            {
                endPoint = endPoint + new Vector2d(15, -3.5);
            }
            return endPoint;
        }
        /// <summary>
        /// 横线正前方导线对应端子信息位置计算，即通过导线线号查找
        /// </summary>
        protected Point2d _hori_end_ahead_point(string side, int num)
        {
            // Same outward direction, but 25 units and with no vertical offset.
            Point2d endPoint = _hori_end_point(side, num);
            if (side == "left")
            {
                endPoint = endPoint - new Vector2d(25, 0);
            }
            else
            {
                endPoint = endPoint + new Vector2d(25, 0);
            }
            return endPoint;
        }

        //处理孔位 各类情况：
        //1.只有一个端子，一进一出，没有做扣点，有位置
        //2.一个端子做了扣点，
        //3.两个端子，分居200线的两侧，
        protected void _draw_text_at_end_infor(Point2d insert, string side, int num, string infor)
        {
            // Nothing is drawn unless the row has a 位置 key and one of the branches below picks a
            // suffix; the alerts only inform the user, and drawing continues with the next label.
            Fenbevia.StringPair sideWire = _get_side_wire(side, num);
            string sideInfor = "";
            string highLightWire = "";
            if (sideWire.Keys.Contains("位置"))
            {
                // With a 孔位 the suffix is the numbered slot whose position and hole both match,
                // with slot 1 checked before slot 2.
                if (sideWire.Keys.Contains("孔位"))  //只处理一端
                {
                    if (sideWire.Keys.Contains("位置1") && sideWire.Keys.Contains("孔位1") && sideWire["位置"] == sideWire["位置1"] && sideWire["孔位"] == sideWire["孔位1"])  
                    {
                        sideInfor = infor + "1";
                    }
                    else if (sideWire.Keys.Contains("位置2") && sideWire.Keys.Contains("孔位2") && sideWire["位置"] == sideWire["位置2"] && sideWire["孔位"] == sideWire["孔位2"])  
                    {
                        sideInfor = infor + "2";
                    }
                    else
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                    }
                }
                else
                {
                    // Without a 孔位, when slots 1 and 2 share one position, the slot that has no
                    // hole number of its own is chosen; otherwise the slot whose position equals
                    // 位置 wins.
                    if (sideWire.Keys.Contains("位置1") && sideWire.Keys.Contains("位置2") && sideWire["位置1"] == sideWire["位置2"])
                    {
                        if (sideWire["位置"] == sideWire["位置1"] && !sideWire.Keys.Contains("孔位1"))
                        {
                            sideInfor = infor + "1";
                        }
                        else if (sideWire["位置"] == sideWire["位置2"] && !sideWire.Keys.Contains("孔位2"))
                        {
                            sideInfor = infor + "2";
                        }
                        else
                        {
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                        }
                    }
                    else if (sideWire.Keys.Contains("位置1") && sideWire["位置"] == sideWire["位置1"])
                    {
                        sideInfor = infor + "1";
                    }
                    else if (sideWire.Keys.Contains("位置2") && sideWire["位置"] == sideWire["位置2"])
                    {
                        sideInfor = infor + "2";
                    }
                    else if (_leftByPass != null && sideWire["线号"] != _leftByPass["线号"])
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }
                    else if (_rightByPass != null && sideWire["线号"] != _rightByPass["线号"])
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }

                }
            }
            
            if (sideInfor != "")
            {
                // The key read is infor plus the suffix, e.g. 端子 with slot 2 reads the row's 端子2
                // value, which is then drawn centred at insert.
                List<string> remainWire = sideWire ^ new string[] { sideInfor };
                highLightWire = remainWire[0];
                char align = 'C';
                Fenbevia.CadSimpleSkitch drawing = new Fenbevia.CadSimpleSkitch();
                _short_ents.Add(drawing.DrawText(highLightWire, insert, insert, 2.5, 0.8, align));
                drawing.Commit();
            }
        }


        /// <summary>
        /// 绘制虚拟短路线
        /// </summary>
        protected void _draw_virtualwire_line(Point3d startpoint, Point3d endpoint)
        {
            // Uses its own transaction on the active document, separate from the CadSimpleSkitch
            // helpers used elsewhere.
            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = dwg.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //处理线型
                LinetypeTable linetypeTable = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                string linetype = "ACAD_ISO03W100";
                // The dashed linetype must exist in the drawing's linetype table before the line
                // can use it, so it is loaded from acad.lin on first need.
                if (!linetypeTable.Has(linetype))
                {
                    db.LoadLineTypeFile(linetype, "acad.lin");
                }
                BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord blockTableRec = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                Line line1 = new Line(startpoint, endpoint);
                line1.SetDatabaseDefaults();
                line1.Linetype = linetype;
                line1.LinetypeScale = 0.02;
                blockTableRec.AppendEntity(line1);
                tr.AddNewlyCreatedDBObject(line1, true);
                // Adding the id to _short_ents makes the dashed line part of the card's entities
                // that get packed.
                _short_ents.Add(line1.Id);
                tr.Commit();
            }
        }
        /// <summary>
        /// 定义工艺卡短路的必要图元
        /// </summary>
        protected override void _prepare_geo_param()
        {
            //插入点
            _center = new Point2d();
            //中心正方形半边长,长宽
            _recSize= new Point2d(15,2.5);
            //斜线距离起始高度
            _slopWide = 10; //从矩形开始的间距 
            //斜线高度间距
            _slopInter = 12;
            //水平线延长
            _horExt = 35;
        }
        /// <summary>
        /// 绘制中心正方形、及四条辅助线
        /// </summary>
        protected override void _draw_center_squre()
        {
            Fenbevia.CadSimpleSkitch drawing = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(drawing.DrawSqure(_center, _recSize));   //原方框
            Point2d leftTop = _center + new Vector2d(-120-15, -28);
            Point2d rightTop = _center + new Vector2d(70+15, 28);
            Point2d leftBelow = _center + new Vector2d(-120.01-15, -28);
            Point2d rightBelow = _center + new Vector2d(70.01+15, 28);
            // Both extension lines are drawn first; the second sketch then hides the last two ids
            // in _short_ents, which are exactly these lines only because nothing is added in
            // between.
            _short_ents.Add(drawing.DrawLine(new Point3d(leftTop.X, leftTop.Y, 0), new Point3d(leftBelow.X, leftBelow.Y, 0)));   //左侧延长线
            _short_ents.Add(drawing.DrawLine(new Point3d(rightTop.X, rightTop.Y, 0), new Point3d(rightBelow.X, rightBelow.Y, 0)));   //右侧延长线
            drawing.Commit();
            drawing = new Fenbevia.CadSimpleSkitch();
            drawing.Hide(_short_ents[_short_ents.Count - 1]);
            drawing.Hide(_short_ents[_short_ents.Count - 2]);
            drawing.Commit();
            // With the centre at (0, 0) and half width 15, these ends are (-15, y) and (15, y).
            _recstartpoint = new Point3d(_center.X - _recSize.X, center.Y, 0);
            _recendpoint = new Point3d(_center.X + _recSize.X, center.Y, 0);
        }
        /// <summary>
        /// 计算斜线坐标
        /// </summary>
        protected override List<Point2d> _by_pass_line_cacu(string side, int num)
        {
            // Three points starting at the rectangle edge: a slope 10 outward rising num*12, then
            // 35 horizontal. With the centre at (0, 0) and num 2 on the left, this gives (-15, 0),
            // (-25, 24), (-60, 24); row 0 is flat, so the first wire runs straight out. The right
            // side is mirrored around _center.
            List<Point2d> lines = new List<Point2d>();
            lines.Add(new Point2d(_center.X - _recSize.X, _center.Y));
            lines.Add(new Point2d(_center.X - _recSize.X - _slopWide, _center.Y + num * _slopInter));
            lines.Add(new Point2d(_center.X - _recSize.X - _slopWide - _horExt, _center.Y + num * _slopInter));
            if (side == "right")
            {
                lines = lines.Select(p => _mirror(p, _center)).ToList();
            }
            return lines;
        }


        /// <summary>
        /// 处理中心方框及连接线路的方框文本，包括簧片、E1
        /// </summary>
        protected override void _draw_text_above_squre(Point2d insert)
        {
            Fenbevia.CadSimpleSkitch drawing = new Fenbevia.CadSimpleSkitch();
            string huangpian = shortDescrib["对应簧片"];
            string E1 = shortDescrib["E1"];
            // The spring text sits 1 unit above the rectangle's top edge and the E1 text 6 units
            // above it.
            Point2d huangpianPin = _center + new Vector2d(0, _recSize.Y + 1);
            Point2d E1Pin = _center + new Vector2d(0, _recSize.Y + 6);
            _short_ents.Add(drawing.DrawText(huangpian, huangpianPin, huangpianPin, 2.5, 0.8, 'c'));
            _short_ents.Add(drawing.DrawText(E1, E1Pin, E1Pin, 2.5, 0.8, 'c'));
            drawing.Commit();
        }
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string fuzhu = "";
            // A missing 辅助 key still draws an empty text entity rather than skipping the draw.
            if (shortDescrib.Keys.Contains("辅助"))
            {
                fuzhu = shortDescrib["辅助"];
            }
            char align = 'C';
            Fenbevia.CadSimpleSkitch drawing = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(drawing.DrawText(fuzhu, insert, insert, 2.5, 0.8, align));
            drawing.Commit();
        }
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair sideWire = _get_side_wire(side, num);
            // The code takes position 2 of the result as the colour, which is translated only when
            // a colour table is set.
            List<string> texts = sideWire ^ new string[] { "线种", "线径", "颜色", "裁线长度" };
            if(colorDict!=null)
            {
                texts[2] = colorDict.ecColorTrans(texts[2]);
            }
            // Reversing and then prepending each item restores the requested order: [A, B, C, D]
            // becomes [D, C, B, A], which aggregates to "C D", then "B C D", then "A B C D".
            texts.Reverse();
            string text = (texts).Aggregate((p, n) => n = n + " " + p);   //两边处理不同，修正
            char align = 'C';
            Fenbevia.CadSimpleSkitch drawing = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(drawing.DrawText(text, insert, insert, 2.5, 0.8, align));
            drawing.Commit();
        }
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair sideWire = _get_side_wire(side, num);
            string text = "";
            List<string> texts = sideWire ^ new string[] {"线号"};
            char align;
            // Right alignment on the left side makes the number end at the wire end and run
            // outward; left alignment does the same on the right side.
            if (side == "left")
            {
                align = 'R';
            }
            else
            {
                align = 'L';
            }
            text = texts[0];
            Fenbevia.CadSimpleSkitch drawing = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(drawing.DrawText(text, insert, insert, 2.5, 0.8, align));
            drawing.Commit();
        }
        /// <summary>
        /// 绘制单个短路卡
        /// </summary>
        public override void Draw()
        {
            // These two calls must come first, because the row counts and _byPassed read below
            // depend on them.
            _left_right_wire();
            _by_pass_wire();
            _draw_center_squre();
            _draw_text_above_squre(_squre_blow_point());  //簧片、E1线位置
            _draw_text_below_squre(_squre_blow_point());
            int leftNum = _leftWire.Count;    //左侧导线绘制
            // The extra row is index Count, one past the ordinary wires of that side.
            if (_byPassed)  //如果有跨接线，增加一行
            {
                leftNum++; 
            }
            for (int i = 0; i < leftNum; i++)
            {
                _draw_wire_line("left", i);
                _draw_text_above_hori(_hori_above_point("left", i), "left", i);
                _draw_text_below_hori(_hori_below_point("left", i), "left", i);
                _draw_text_at_end(_hori_end_point("left",i), "left", i);
                // Each row gets a terminal label above its end and a seal label below it, using
                // the 端子 and 防水栓 field families.
                _draw_text_at_end_infor(_hori_end_above_point("left", i), "left", i, "端子");
                _draw_text_at_end_infor(_hori_end_below_point("left", i), "left", i, "防水栓");
            }
            int rightNum = _rightWire.Count;   //右侧导线绘制
            if (_byPassed)
            {
                rightNum++;   //如果有跨接线，增加一行
            }
            for (int i = 0; i < rightNum; i++)
            {
                _draw_wire_line("right", i);
                _draw_text_above_hori(_hori_above_point("right", i), "right", i);
                _draw_text_below_hori(_hori_below_point("right", i), "right", i);
                _draw_text_at_end(_hori_end_point("right", i), "right", i);
                _draw_text_at_end_infor(_hori_end_above_point("right", i), "right", i, "端子");
                _draw_text_at_end_infor(_hori_end_below_point("right", i), "right", i, "防水栓");
            }
            if (_byPassed)   //绘制跨接线
            {
                // The dashed line runs between the rectangle ends stored by _draw_center_squre.
                _draw_virtualwire_line(_recstartpoint, _recendpoint);  //虚拟线
            }
            // Pack is empty here; cards are packed later by AllShortCutObvobex.Pack.
            Pack();
        }
        public override void Pack()
        {
        }

    }
}
