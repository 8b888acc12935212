/*
 * Draws one short-cut diagram: a square at _center with hidden corner markers, a label above it,
 * an auxiliary note below it, and for each wire its terminal below the line and its number, gauge
 * and colour at its end. Every method adds its entities to _short_ents and commits its own
 * CadSimpleSkitch. Pack is empty, so pages are laid out by the owning collection.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core;

using System.Linq;
using System;
using System.Collections.Generic;

namespace Wire
{
    public class ShortCutPelrinex : ShortCut
    {
        /// <summary>
        /// 颜色属性块表格和其他不一样，自定义一个WireColor类解析其属性块
        /// </summary>
        public WireColor colorDict{get;set;}


        protected override void _draw_center_squre()
        {
            CadSimpleSkitch cadSimpleSkitch = new CadSimpleSkitch();
            // Besides the square, two 0.01-long lines are drawn at offsets (−85, −28) and (85, 28)
            // from the center. They mark opposite corners of a 170 by 56 box around the center.
            this._short_ents.Add(cadSimpleSkitch.DrawSqure(this._center, this._recSize));
            Point2d point = this._center + new Vector2d(-85.0, -28.00);
            Point2d point2 = this._center + new Vector2d(85.0, +28.00);
            Point2d point3 = this._center + new Vector2d(-85.01, -28.00);
            Point2d point4 = this._center + new Vector2d(85.01, 28.00);
            this._short_ents.Add(cadSimpleSkitch.DrawLine(new Point3d(point.X, point.Y, 0.0), new Point3d(point3.X, point3.Y, 0.0)));
            this._short_ents.Add(cadSimpleSkitch.DrawLine(new Point3d(point2.X, point2.Y, 0.0), new Point3d(point4.X, point4.Y, 0.0)));
            cadSimpleSkitch.Commit();
            // Hiding uses a new sketch after the first Commit and acts on the last two entries of
            // _short_ents, which are the two marker lines only if nothing is added in between. The
            // lines stay in _short_ents, so they remain part of this short cut's entities.
            cadSimpleSkitch = new CadSimpleSkitch();
            cadSimpleSkitch.Hide(this._short_ents[this._short_ents.Count - 1]);
            cadSimpleSkitch.Hide(this._short_ents[this._short_ents.Count - 2]);
            cadSimpleSkitch.Commit();
        }

        protected override void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch cadSimpleSkitch = new CadSimpleSkitch();
            // The label is the 对应簧片 value, a '*', then the E1 value, e.g. "A*2". It is centered
            // _recSize.Y + 1 units above the center.
            string text = this.shortDescrib["对应簧片"] + '*' + this.shortDescrib["E1"];
            Point2d insert2 = this._center + new Vector2d(0.0, this._recSize.Y + 1.0);
            this._short_ents.Add(cadSimpleSkitch.DrawText(text, insert2, insert2, 1.5, 'c'));
            cadSimpleSkitch.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert)
        {
            // Without a 辅助 key, an empty string is drawn.
            string text = "";
            if (this.shortDescrib.Keys.Contains("辅助"))
            {
                text = this.shortDescrib["辅助"];
            }
            char position = 'C';
            CadSimpleSkitch cadSimpleSkitch = new CadSimpleSkitch();
            this._short_ents.Add(cadSimpleSkitch.DrawText(text, insert, insert, 1.5, position));
            cadSimpleSkitch.Commit();
        }

        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            // First decides which end of the wire lies on this short point. The result is the name
            // of the column to print, 端子1 or 端子2.
            StringPair side_wire = this._get_side_wire(side, num);
            string text = "";
            string text2 = "";
            // With a 孔位 key, both position and hole must match one end's 位置/孔位 pair, and end 1 is
            // checked first.
            if (side_wire.Keys.Contains("孔位"))
            {
                if (side_wire["位置"] == side_wire["位置1"] && side_wire["孔位"] == side_wire["孔位1"])
                {
                    text = "端子1";
                }
                else
                {
                    if (!(side_wire["位置"] == side_wire["位置2"] && side_wire["孔位"] == side_wire["孔位2"]))
                    {
                        AcAp.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                    }
                    else
                    {
                        text = "端子2";
                    }
                }
            }
            else
            {
                // When both ends share a position, an end matches only if it has no hole key of
                // its own.
                if (side_wire["位置1"] == side_wire["位置2"])
                {
                    if (side_wire["位置"] == side_wire["位置1"] && !side_wire.Keys.Contains("孔位1"))
                    {
                        text = "端子1";
                    }
                    else
                    {
                        if (!(side_wire["位置"] == side_wire["位置2"] && !side_wire.Keys.Contains("孔位2")))
                        {
                            AcAp.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                        }
                        else
                        {
                            text = "端子2";
                        }
                    }
                }
                else    //只是普通的短接线
                {
                    // In the plain case, 位置 X3 with 位置1 X3 and 位置2 X5 gives 端子1. If neither end
                    // matches, an alert appears only when the left or right bypass wire exists and
                    // has a different 线号, and text stays empty.
                    if (side_wire["位置"] == side_wire["位置1"])
                    {
                        text = "端子1";
                    }
                    else
                    {
                        if (side_wire["位置"] == side_wire["位置2"])
                        {
                            text = "端子2";
                        }
                        else if (this._leftByPass != null && side_wire["线号"] != this._leftByPass["线号"])
                        {
                            AcAp.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                        }
                        else if (this._rightByPass != null && side_wire["线号"] != this._rightByPass["线号"])
                        {
                            AcAp.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                        }
                    }
                }
            }
            // The chosen column's value is read from the wire; an empty value is drawn as "?".
            List<string> result = side_wire ^ new string[] { text };
            text2 = result[0];
            if (text2 == "")
            {
                text2 = "?";
            }
            char position2 = 'C';
            CadSimpleSkitch cadSimpleSkitch = new CadSimpleSkitch();
            this._short_ents.Add(cadSimpleSkitch.DrawText(text2, insert, insert, 2.5, 0.8, position2));
            cadSimpleSkitch.Commit();
        }

        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair side_wire = this._get_side_wire(side, num);
            // The values of 线号, 线径 and 颜色 are drawn top to bottom: 2 units above insert, at
            // insert, and 2 units below insert.
            List<string> result = side_wire ^ new string[]
            {
                "线号",
                "线径",
                "颜色"
            };
            List<Point2d> list = new List<Point2d>();
            list.Add(insert + new Vector2d(0.0, 2.0));
            list.Add(insert);
            list.Add(insert - new Vector2d(0.0, 2.0));
            char position;
            // On the left side the text is right-aligned so it ends at insert; any other side
            // value left-aligns it.
            if (side == "left")
            {
                position = 'R';
            }
            else
            {
                position = 'L';
            }
            CadSimpleSkitch cadSimpleSkitch = new CadSimpleSkitch();
            for (int i = 0; i < 3; i++)
            {
                this._short_ents.Add(cadSimpleSkitch.DrawText(result[i], list[i], list[i], 1.5, position));
            }
            cadSimpleSkitch.Commit();
        }

        /// <summary>
        /// Does nothing here; the frames are placed by AllShortCutPelrinex.Pack.
        /// </summary>
        public override void Pack()
        {
        }


    }
}
