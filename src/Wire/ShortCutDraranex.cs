/*
 * Draws one short-circuit diagram in the Draranex style: a 15 by 2.5 rectangle at the origin, with
 * text above and below it, above each horizontal wire and at each wire end. Each drawing method
 * opens its own Fenbevia.CadSimpleSkitch, adds what it creates to _short_ents and commits. These
 * members override ShortCut, which supplies the insert points and side numbers. Pack is empty.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wire
{
    public class ShortCutDraranex : ShortCut
    {
        public WireColor colorDict { get; set; }
        /// <summary>
        /// All positions are relative to a centre at (0,0). The slope and extension values feed the
        /// inherited wire drawing.
        /// </summary>
        protected override void _prepare_geo_param()
        {
            _center = new Point2d(0, 0);
            _recSize = new Point2d(15, 2.5);//矩形尺寸大小
            _slopWide = 10;
            _slopInter = 10;
            _horExt = 35;
        }
        protected override void _draw_center_squre()
        {
            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(cad.DrawSqure(_center, _recSize));
            Point2d dimensionExt1PointLeft = _center + new Vector2d(-85, -28);
            Point2d dimensionExt1PointRight = _center + new Vector2d(85, 28);
            Point2d dimensionExt2PointLeft = _center + new Vector2d(-85.01, -28);
            Point2d dimensionExt2PointRight = _center + new Vector2d(85.01, 28);
            _short_ents.Add(cad.DrawLine(new Point3d(dimensionExt1PointLeft.X, dimensionExt1PointLeft.Y, 0), new Point3d(dimensionExt2PointLeft.X, dimensionExt2PointLeft.Y, 0)));
            _short_ents.Add(cad.DrawLine(new Point3d(dimensionExt1PointRight.X, dimensionExt1PointRight.Y, 0), new Point3d(dimensionExt2PointRight.X, dimensionExt2PointRight.Y, 0)));
            cad.Commit();
            cad = new Fenbevia.CadSimpleSkitch();
            // Count-1 and Count-2 are the two lines only because the rectangle and then the two
            // lines were the last three adds. The hide runs in a second CadSimpleSkitch after the
            // first Commit.
            cad.Hide(_short_ents[_short_ents.Count - 1]);
            cad.Hide(_short_ents[_short_ents.Count - 2]);
            cad.Commit();
        }

        protected override void _draw_text_above_squre(Point2d insert)
        {
            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            // For example, 对应簧片 "K1" and E1 "3" give "K1*3", centred 1 unit above the top of the
            // rectangle.
            string t2 = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"];
            Point2d u2 = _center + new Vector2d(0, _recSize.Y + 1);
            _short_ents.Add(cad.DrawText(t2, u2, u2, 2.5, 0.8, 'c'));
            cad.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert)
        {
            string t4 = "";
            // 辅助 is optional. Without it, an empty text entity is still drawn at insert.
            if (shortDescrib.Keys.Contains("辅助")) { t4 = shortDescrib["辅助"]; }
            char ch3 = 'C';
            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(cad.DrawText(t4, insert, insert, 2.5, 0.8, ch3));
            cad.Commit();
        }

        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair side_wd = _get_side_wire(side, num);
            // Index 2 is treated as the colour and translated only when colorDict is set.
            // Reversing and folding with n + " " + p restores the order: [a,b,c,d] becomes
            // [d,c,b,a], which folds to "a b c d".
            List<string> temp = side_wd ^ (new string[] { "线种", "线径", "颜色", "裁线长度" });
            if (colorDict != null) { temp[2] = colorDict.ecColorTrans(temp[2]); }
            temp.Reverse();char ch3 = 'C';
            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(cad.DrawText(temp.Aggregate((p, n) => n = n + " " + p), insert, insert, 2.5, 0.8, ch3));
            cad.Commit();
        }

        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair side_wd = _get_side_wire(side, num);
            List<string> temp = side_wd ^ (new string[] { "线号" });
            char ch3;
            // Any side other than "left" uses 'L'.
            if (side == "left") { ch3='R'; }
            else { ch3 = 'L'; }
            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(cad.DrawText(temp[0], insert, insert, 2.5, 0.8, ch3));
            cad.Commit();
        }
        public override void Pack()
        {
        }
    }
}
