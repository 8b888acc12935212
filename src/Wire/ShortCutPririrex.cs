/*
 * Supplies the drawing steps of a ShortCut diagram: a centre square, text above and below it, text
 * over and under each horizontal wire, and wire and construct numbers at the wire ends. Each
 * method creates its own CadSimpleSkitch, adds the new entities to _short_ents and commits that
 * sketch. Wire rows come from _get_side_wire using a side and an index. Texts are built from the
 * row fields, with wireConstruct filling in missing construct numbers and colorDict translating
 * colours when it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

using Color = Autodesk.AutoCAD.Colors.Color;
using Autodesk.AutoCAD.Colors;
using Fenbevia;

namespace Wire
{
    public class ShortCutPririrex : ShortCut
    {
        /// <summary>
        /// Rows holding "线号" and "构成号"; it is used to fill the construct number shown at wire ends.
        /// </summary>
        public StringTable wireConstruct;
        public WireColor colorDict { get; set; }
       

        /// <summary>
        /// After the square, two 0.01-long lines are drawn at opposite corners, (-85,-28) and
        /// (85,28) from the centre. A second sketch then hides them; they are the last two entries
        /// in _short_ents, so the hide must run right after they are added.
        /// </summary>
        protected override void _draw_center_squre()
        {
           
            CadSimpleSkitch ss = new CadSimpleSkitch();
           
            _short_ents.Add(ss.DrawSqure(_center, _recSize));

            Point2d point1 = _center + new Vector2d (-85, -28);
            Point2d point2 = _center + new Vector2d(85, 28);

            Point2d point3 = _center + new Vector2d(-85.01, - 28);
            Point2d point4 = _center + new Vector2d(85.01, 28);

            _short_ents.Add(ss.DrawLine(new Point3d(point1.X, point1.Y, 0), new Point3d(point3.X, point3.Y, 0)));
            _short_ents.Add(ss.DrawLine(new Point3d(point2.X, point2.Y, 0), new Point3d(point4.X, point4.Y, 0)));
            ss.Commit();

            ss = new CadSimpleSkitch();
            ss.Hide(_short_ents[_short_ents.Count - 1]);
            ss.Hide(_short_ents[_short_ents.Count - 2]);
            ss.Commit();
            
            
        }
        
        protected override void _draw_text_above_squre(Point2d insert)
        {
            

            CadSimpleSkitch ss = new CadSimpleSkitch();
           
            // The label is "对应簧片", "*" and "E1", placed one unit above the square's height from
            // the centre. This method does not use the insert parameter.
            string text = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"] ;
            Point2d point = _center + new Vector2d(0, _recSize.Y + 1);
            _short_ents.Add(ss.DrawText(text, point,point, 2.5, 0.8, 'c'));
            ss.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert)
        {
            // With no "辅助" key the text is empty but still drawn, at the smaller size 1.5.
            string text = "";
            if (shortDescrib.Keys.Contains("辅助"))
            {
                text = shortDescrib["辅助"];
            }
           

            Char alignment = 'C';


            
            CadSimpleSkitch ss = new CadSimpleSkitch();
            _short_ents.Add(ss.DrawText(text, insert, insert, 1.5, alignment));
            ss.Commit();
            

        }

        /// <summary>
        /// 横撇文字在上面
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected override void _draw_text_above_hori(Point2d insert,string side, int num)
        {
            StringPair st = _get_side_wire(side, num);

            // After this lookup, temp[0], temp[1] and temp[2] are treated as gauge, colour and cut
            // length.
            List<string> temp = st ^ new string[] { "线径", "颜色", "裁线长度" };
            if (colorDict != null && colorDict !=null)
            {
                temp[1] = colorDict.ecColorTrans(temp[1]);
            }
            Int32 nCounts = 0;
            if (temp[2] != "")
            {
                // Cut length is parsed and rounded with Convert.ToInt32, which rounds halves to
                // even, so "120.4" gives "120" and "122.5" gives "122".
                Double num1 = Convert.ToDouble(temp[2]);
                nCounts = Convert.ToInt32(num1);
                temp[2] = nCounts.ToString();
            }
            // Reversing and then joining with n + " " + p restores the original order. [120,R,0.5]
            // builds "R 120" and then "0.5 R 120", so the text reads gauge, colour, length.
            temp.Reverse();

            
            Char alignment = 'C';
            

            CadSimpleSkitch ss = new CadSimpleSkitch();
            _short_ents.Add(ss.DrawText(temp.Aggregate((p, n) => n = n + " " + p), insert, insert, 2.5, 0.8, alignment));
            ss.Commit();
            
        }

        /// <summary>
        /// 横撇文字在下面
        /// </summary>
        protected override void _draw_text_below_hori(Point2d insert, String side, int num)
        {
            StringPair st = _get_side_wire(side, num);
            string key = "";
            string text = "";

            // A row with "孔位" needs both the position and the hole to match one end. If both ends
            // share a position, the end without a hole field is chosen. Otherwise the position
            // alone decides. If nothing is found, an alert is shown and key stays "".
            if (st.Keys.Contains("孔位"))
            {
                if (st["位置"] == st["位置1"] && st["孔位"] == st["孔位1"])
                {
                    key = "端子1";
                }
                else if (st["位置"] == st["位置2"] && st["孔位"] == st["孔位2"])
                {
                    key = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (st["位置1"] == st["位置2"])
            {
                if (st["位置"] == st["位置1"] && !st.Keys.Contains("孔位1"))
                {
                    key = "端子1";
                }
                else if (st["位置"] == st["位置2"] && !st.Keys.Contains("孔位2"))
                {
                    key = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (st["位置"] == st["位置1"])
            {
                key = "端子1";
            }
            else if (st["位置"] == st["位置2"])
            {
                key = "端子2";
            }
            else if (_leftByPass != null && st["线号"] != _leftByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            else if (_rightByPass != null && st["线号"] != _rightByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }

            List<string> temp = st ^ new string[] { key };
            text = temp[0];
            // An unresolved or empty terminal is drawn as "?" so it stands out on the drawing.
            if (text == "")
            {
                text = "?";
            }
            

            Char alignment = 'C';
           

            CadSimpleSkitch ss = new CadSimpleSkitch();
            _short_ents.Add(ss.DrawText(text, insert, insert, 2.5, 0.8, alignment));
            ss.Commit();
        }

        /// <summary>
        /// 文字在端头
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected override void _draw_text_at_end(Point2d insert, String side, int num)
        {
            string construct = "";

            StringPair st = _get_side_wire(side, num);
            string code = st["线号"];
            // Takes the first wireConstruct row with this "线号"; an empty "构成号" there leaves
            // construct as "".
            StringPair stp = (wireConstruct ^ new StringPair(new string[] { "线号" }, new string[] { code })).FirstOrDefault();
            if ( stp != null)
            {
                if (stp["构成号"] != "")
                {
                    construct = stp["构成号"];
                }
            }
            // This writes into the side wire row itself, but only when the row has no "构成号" yet.
            if (!st.Keys.Contains("构成号")) st.Add("构成号", construct);
           

            List<string> temp = st ^ new string[] { "线号", "构成号" };

            List<Point2d> points = new List<Point2d>();
            Char alignment;
            // Left ends are right-aligned 2 units to the left and right ends left-aligned 2 units
            // to the right. The wire number sits 1.5 above the end and the construct number 3
            // below it.
            if (side == "left")
            {
                alignment = 'R';
                points.Add(insert + new Vector2d(-2, 1.5));
                points.Add(insert - new Vector2d(2, 3));
            }
            else
            {
                alignment = 'L';
                points.Add(insert + new Vector2d(2, 1.5));
                points.Add(insert - new Vector2d(-2, 3));
            }
          

            CadSimpleSkitch ss = new CadSimpleSkitch();
            for (int i = 0; i < 2; i++)
            {
                _short_ents.Add(ss.DrawText(temp[i], points[i], points[i], 2.5, 0.8, alignment));
            }
            ss.Commit();
        }

        /// <summary>
        /// With an empty body, calling Pack on this class does nothing.
        /// </summary>
        public override void Pack()
        {
          

        }
    }
}
