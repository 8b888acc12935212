/*
 * Draws the Ixteto variant of the ShortCut figure: a centre square with two hidden marker lines,
 * plus text around each wire. Colour and cut length go above the wire, its construct number from
 * wireConstruct below it, and a 辅助 note below the square. Wire number, gauge and chosen terminal
 * go at the wire end. Each method draws through its own CadSimpleSkitch, commits, and adds what it
 * created to _short_ents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class ShortCutIxteto:ShortCut
    {
        public Fenbevia.StringTable wireConstruct;
        public WireColor colorDict { get; set; }
        protected override void _draw_center_squre()
        {
            CadSimpleSkitch cad = new CadSimpleSkitch();
            // The square is added first and the marker lines after it, so the Hide calls below
            // find the lines as the last two entries.
            _short_ents.Add(cad.DrawSqure(_center,_recSize));
            //成端正方形中间短线
            Point2d p1 = _center + new Vector2d(-85, -28);
            // The ±85 by ±28 offsets match the sub-frame corners in IxtetoSpinCard.Draw, so
            // square and card get the same pair of tiny marker lines.
            Point2d p2 = _center + new Vector2d(85, 28);
            Point2d p3 = _center + new Vector2d(-85.01, -28);
            Point2d p4 = _center + new Vector2d(85.01, 28);
            _short_ents.Add(cad.DrawLine(new Point3d(p1.X, p1.Y, 0), new Point3d(p3.X, p3.Y, 0)));
            _short_ents.Add(cad.DrawLine(new Point3d(p2.X, p2.Y, 0), new Point3d(p4.X, p4.Y, 0)));
            cad.Commit();
            //短线需遮盖
            cad = new CadSimpleSkitch();
            cad.Hide(_short_ents[_short_ents.Count - 1]);
            cad.Hide(_short_ents[_short_ents.Count - 2]);
            cad.Commit();
        }
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            StringPair pair = _get_side_wire(side,num);
            // With two values, the Reverse and the lambda, which puts the next element before the
            // accumulated text, cancel out. Values a and b reversed become b, a, and folding gives
            // "a b", so the text keeps the order ^ returned them in.
            List<string> keys = pair^new string[] { "颜色", "裁线长度" } ;
            keys.Reverse();
            char justify = 'C';
            CadSimpleSkitch cad = new CadSimpleSkitch();
            _short_ents.Add(cad.DrawText(keys.Aggregate((p,n)=>n = n + " " + p),insert,insert,1.5,justify));
            cad.Commit();
        }
        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            string text = "";
            StringPair pair = _get_side_wire(side, num);
            string code = pair["线号"];
            // Only the first row with this wire number is used. A missing row, missing 构成号 or
            // empty 构成号 leaves the text blank, and the blank text is still drawn.
            StringTable rows = wireConstruct ^ new StringPair(new string[] { "线号" }, new string[] { code });
            if (rows.Count() > 0)
            {
                StringPair row = rows[0];
                if (row.Keys.Contains("构成号")&&row["构成号"]!="")
                {
                    text = row["构成号"];
                }
            }
            char justify = 'C';
            CadSimpleSkitch cad = new CadSimpleSkitch();
            _short_ents.Add(cad.DrawText(text, insert, insert, 1.5, justify));
            cad.Commit();
        }
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string text = "";
            // The note is blank when shortDescrib has no 辅助 entry.
            if (shortDescrib.Keys.Contains("辅助"))
            {
                text = shortDescrib["辅助"];
            }
            char justify = 'C';
            CadSimpleSkitch cad = new CadSimpleSkitch();
            _short_ents.Add(cad.DrawText(text, insert, insert, 1.5, justify));
            cad.Commit();
        }
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair pair = _get_side_wire(side, num);
            //并压
            string terminal = "";
            // With a 孔位, the wire must match end 1 or end 2 on both 位置 and 孔位.
            if (pair.Keys.Contains("孔位"))
            {
                if (pair["位置"] == pair["位置1"] && pair["孔位"] == pair["孔位1"])
                {
                    terminal = "端子1";
                }
                else if (pair["位置"] == pair["位置2"] && pair["孔位"] == pair["孔位2"])
                {
                    terminal = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (pair["位置1"] == pair["位置2"])
            {
                if (pair["位置"] == pair["位置1"] && !pair.Keys.Contains("孔位1"))
                {
                    terminal = "端子1";
                }
                else if (pair["位置"] == pair["位置2"] && !pair.Keys.Contains("孔位2"))
                {
                    terminal = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (pair["位置"] == pair["位置1"])
            {
                terminal = "端子1";
            }
            else if (pair["位置"] == pair["位置2"])
            {
                terminal = "端子2";
            }
            else if (_leftByPass != null && pair["线号"] != _leftByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            else if (_rightByPass != null && pair["线号"] != _rightByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            // The values are wire number, gauge and chosen terminal, in that order; an empty
            // terminal value is drawn as ?.
            List<string> texts = pair ^ new string[] { "线号","线径", terminal };
            if (texts[2] == "")
            {
                texts[2] = "?";
            }
            List<Point2d> pots = new List<Point2d>();
            // Stacked 2 units apart: wire number above, gauge at insert, terminal below.
            pots.Add(insert + new Vector2d(0, 2));
            pots.Add(insert);
            pots.Add(insert - new Vector2d(0, 2));
            char justify;
            // Left-end text is right-aligned, so it ends at insert; text for any other side starts
            // at insert.
            if(side=="left")
            {
                justify = 'R';
            }
            else 
            {
                justify = 'L';
            }
            CadSimpleSkitch cad = new CadSimpleSkitch();
            for (int i = 0; i < 3; i++)
            {
                _short_ents.Add(cad.DrawText(texts[i], pots[i], pots[i], 1.5, justify));
            }
            cad.Commit();
        }
        /// <summary>
        /// Overrides the base packing with no action, so the entities in _short_ents stay where the
        /// draw methods placed them.
        /// </summary>
        public override void Pack()
        {

        }
    }
}
