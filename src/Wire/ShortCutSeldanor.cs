/*
 * Draws the annotated picture of one splice shortcut by overriding the ShortCut drawing hooks. It
 * draws a centre square with two hidden marker lines, the part code and "E1" value above the
 * square and an auxiliary note below it. For each side wire it prints size, colour and cut length
 * above the horizontal, the construction number below it, and the wire number with its terminal
 * code at the end. A code from the drawing is replaced by its "供方编码" value when dwgterminalData
 * has a row whose "编码" matches. Each hook commits its own CadSimpleSkitch batch and adds the
 * ObjectIds it creates to _short_ents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    public class ShortCutSeldanor : ShortCut
    {
        /// <summary>
        /// Optional; when set, its ecColorTrans converts the "颜色" value before it is printed above
        /// a wire.
        /// </summary>
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Rows keyed by "编码" whose "供方编码" column replaces the codes shown above the square and at
        /// wire ends; if no row matches, the original code is kept.
        /// </summary>
        public StringTable dwgterminalData { get; set; }
        /// <summary>
        /// Rows keyed by "线号" whose "构成号" column is printed below each wire's horizontal.
        /// </summary>
        public StringTable wireConstruct;

        /// <summary>
        /// Adds the square, then two horizontal lines only 0.01 long, one starting at centre +
        /// (-85, -28) and the other at centre + (85, 28).
        /// </summary>
        protected override void _draw_center_squre()
        {
            CadSimpleSkitch css = new CadSimpleSkitch();
            _short_ents.Add(css.DrawSqure(this._center, this._recSize));
            Point2d left1 = this._center + new Vector2d(-85, -28);
            Point2d right1 = this._center + new Vector2d(85, 28);
            Point2d left2 = this._center + new Vector2d(-85.01, -28);
            Point2d right2 = this._center + new Vector2d(85.01, 28);
            _short_ents.Add(css.DrawLine(new Point3d(left1.X, left1.Y, 0.0), new Point3d(left2.X, left2.Y, 0.0)));
            _short_ents.Add(css.DrawLine(new Point3d(right1.X, right1.Y, 0.0), new Point3d(right2.X, right2.Y, 0.0)));
            css.Commit();
            // The two lines are hidden in a second batch after the first has committed; Count - 1
            // is the right line and Count - 2 the left, because they were the last two entities
            // added.
            css = new CadSimpleSkitch();
            css.Hide(this._short_ents[this._short_ents.Count - 1]);
            css.Hide(this._short_ents[this._short_ents.Count - 2]);
            css.Commit();
        }
        protected override void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch css = new CadSimpleSkitch();
            // Replaces "对应簧片" with its "供方编码" when dwgterminalData lists it under "编码"; Remove
            // followed by Add puts the new value under the same key.
            if (this.shortDescrib.Keys.Contains("对应簧片") && this.shortDescrib["对应簧片"] != "")
            {
                string dwgcode = this.shortDescrib["对应簧片"];
                StringTable tabTmp = this.dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { dwgcode });
                if (tabTmp.Count() > 0)
                {
                    StringPair info = tabTmp[0];
                    if (info["供方编码"] != "") 
                    {
                        this.shortDescrib.Remove("对应簧片");
                        this.shortDescrib.Add("对应簧片", info["供方编码"]);
                    }
                }
            }
            // The label is the part code, an asterisk, then the "E1" value, placed recSize.Y + 1
            // above the centre.
            string text = this.shortDescrib["对应簧片"] + "*" + this.shortDescrib["E1"];
            Point2d p = this._center + new Vector2d(0, this._recSize.Y + 1);
            this._short_ents.Add(css.DrawText(text, p, p, 2.5, 0.8, 'c'));
            css.Commit();
        }
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string text = "";
            // With no "辅助" entry an empty string is drawn, so the call still adds an entity.
            if (this.shortDescrib.Keys.Contains("辅助"))
            {
                text = this.shortDescrib["辅助"];
            }
            char flag = 'C';
            CadSimpleSkitch css = new CadSimpleSkitch();
            this._short_ents.Add(css.DrawText(text, insert, insert, 1.5, flag));
            css.Commit();
        }
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            StringPair wireDescrib = this._get_side_wire(side, num);
            // The result is used by position: index 1 is the "颜色" value and index 2 the "裁线长度"
            // value.
            var describlist = wireDescrib ^ new string[] { "线径", "颜色", "裁线长度" };
            if (this.colorDict != null && colorDict != null)
                describlist[1] = colorDict.ecColorTrans(describlist[1]);
            var lengthint = 0;
            if (describlist[2] != "")
            {
                var lenghdou = Convert.ToDouble(describlist[2]);
                lengthint = Convert.ToInt32(lenghdou);
                describlist[2] = lengthint.ToString();
            }
            describlist.Reverse();
            char flag = 'C';
            CadSimpleSkitch css = new CadSimpleSkitch();
            // Aggregate puts each next element in front of the running text, so elements walked as
            // x, y, z join to "z y x"; the Reverse call above runs before it.
            this._short_ents.Add(css.DrawText(describlist.Aggregate((string p, string n) => { return n += " " + p; }), insert, insert, 2.5, 0.8, flag));
            css.Commit();
        }
        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            StringPair wireDescrib = this._get_side_wire(side, num);
            // Stays empty when wireConstruct has no row for this wire's "线号" or its "构成号" is
            // blank, so a blank text entity is still drawn.
            var wiretype = "";
            var wirenum = wireDescrib["线号"];
            var tabTmp = this.wireConstruct ^ new StringPair(new string[] { "线号" }, new string[] { wirenum });
            if (tabTmp.Count() > 0)
            {
                var tmp = tabTmp[0]["构成号"];
                if (tmp != "")
                {
                    wiretype = tmp;
                }
            }
            char flag = 'C';
            CadSimpleSkitch css = new CadSimpleSkitch();
            this._short_ents.Add(css.DrawText(wiretype, insert, insert, 2.5, 0.8, flag));
            css.Commit();
        }
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            // Decides whether this wire end belongs to "端子1" or "端子2", then prints the wire number
            // and that terminal's code beside the end.
            StringPair wireDescrib = this._get_side_wire(side, num);
            string terminalorpressure = "";
            string additionstr = "";
            // With a "孔位" entry, the end must match both the position and the hole of one
            // terminal; if neither matches, an alert is shown and the key stays empty.
            if (wireDescrib.Keys.Contains("孔位"))
            {
                if (wireDescrib["位置"] == wireDescrib["位置1"] && wireDescrib["孔位"] == wireDescrib["孔位1"])
                {
                    terminalorpressure = "端子1";
                }
                else if (wireDescrib["位置"] == wireDescrib["位置2"] && wireDescrib["孔位"] == wireDescrib["孔位2"])
                {
                    terminalorpressure = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (wireDescrib["位置1"] == wireDescrib["位置2"])
            {
                if (wireDescrib["位置"] == wireDescrib["位置1"] && !wireDescrib.Keys.Contains("孔位1"))
                {
                    terminalorpressure = "端子1";
                }
                else if (wireDescrib["位置"] == wireDescrib["位置2"] && !wireDescrib.Keys.Contains("孔位2"))
                {
                    terminalorpressure = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else
            {
                // When the positions differ, "位置" alone decides. If neither matches, the alert
                // appears only when _leftByPass, checked first, or else _rightByPass is set and
                // carries a different "线号".
                if (wireDescrib["位置"] == wireDescrib["位置1"])
                {
                    terminalorpressure = "端子1";
                }
                else if (wireDescrib["位置"] == wireDescrib["位置2"])
                {
                    terminalorpressure = "端子2";
                }
                else
                {
                    if (this._leftByPass != null && wireDescrib["线号"] != this._leftByPass["线号"])
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }
                    else if (this._rightByPass != null && wireDescrib["线号"] != this._rightByPass["线号"])
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    }
                }

            }

            // The terminal code taken from the chosen key goes through the same "供方编码" lookup as
            // the part code above the square.
            var describlist = wireDescrib ^ new string[] { "线号", terminalorpressure };
            if (describlist[1] != "")
            {
                string dwgcode = describlist[1];
                StringTable tabTmp = this.dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { dwgcode });
                if (tabTmp.Count() > 0)
                {
                    StringPair info = tabTmp[0];
                    if (info["供方编码"] != "")
                    {
                        describlist[1] = info["供方编码"];
                    }
                }
            }

            List<Point2d> inserts = new List<Point2d>();
            char flag;
            // Left ends are right-aligned two units left of insert, and right ends left-aligned
            // two units right of it. For example, insert (100, 50) on the left gives (98, 51.5)
            // for the wire number and (98, 47) for the code.
            if (side == "left")
            {
                flag = 'R';
                inserts.Add(insert + new Vector2d(-2, 1.5));
                inserts.Add(insert - new Vector2d(2, 3));
            }
            else
            {
                flag = 'L';
                inserts.Add(insert + new Vector2d(2, 1.5));
                inserts.Add(insert - new Vector2d(-2, 3));

            }
            CadSimpleSkitch css = new CadSimpleSkitch();
            // Index 0 draws the wire number on the upper point; index 1 draws the terminal code
            // below it, or "?" when that code is empty.
            for (int i = 0; i < 2; i++)
            {
                if (i == 1)
                {
                    additionstr = describlist[i];
                    if (additionstr == "")
                    {
                        describlist[1] = "?";
                    }
                }
                this._short_ents.Add(css.DrawText(describlist[i], inserts[i], inserts[i], 2.5, 0.8, flag));
            }
            css.Commit();
        }

        /// <summary>
        /// Pack has an empty body here.
        /// </summary>
        public override void Pack() { }
    }

}
