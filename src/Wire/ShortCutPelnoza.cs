/*
 * Draws one short-circuit point of a process card. It draws a small centre square with two hidden
 * marker lines and a label above the square naming the position and hole. Below the square it
 * writes a part code chosen from the summed wire gauges. Above each horizontal wire it writes a
 * text line with the wire's number, colour, gauge and terminal. Each hook draws at the point it is
 * given and adds its entities to _short_ents.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;

using System.Linq;

namespace Wire
{
    public class ShortCutPelnoza:ShortCut
    {
        #region 属性成员
        public WireColor colorDict { get; set; }
        /// <summary>
        /// "1" uses ecColorTrans2, "2" uses ecColorTrans, and any other value keeps the colour as
        /// read.
        /// </summary>
        public string curys { get; set; }
        #endregion
        #region 类内几何规则定义
        protected override void _prepare_geo_param()
        {
            // The centre is reset to the origin and the square size is (10, 2.5); _recSize.Y also
            // sets how high the label above the square sits.
            this._center = new Point2d(0, 0);
            this._recSize = new Point2d(10, 2.5);//预留空间
            this._slopWide = 20.0; //斜线外扩
            this._slopInter = 10.0; //两个斜线端点间距
            this._horExt = 35.0; //水平端子预留线长
        }
        #region 图层块图形绘制
        protected override void _draw_center_squre()
        {
            Fenbevia.CadSimpleSkitch css = new Fenbevia.CadSimpleSkitch();
            this._short_ents.Add(css.DrawSqure(this._center, this._recSize));

            //添加斜线1
            Point2d topLeft = this._center + new Vector2d(-85, -28);
            // Two 0.01-long lines at offsets (-85,-28) and (85,28) from the centre make the
            // point's entities reach those corners. They are hidden after the first commit, and
            // indices Count-1 and Count-2 rely on them being the last two entries.
            Point2d botRight = this._center + new Vector2d(85, 28);
            Point2d topLeftEnd = this._center + new Vector2d(-85.01, -28);
            Point2d botRightEnd = this._center + new Vector2d(85.01, 28);
            this._short_ents.Add(css.DrawLine(new Point3d(topLeft.X, topLeft.Y, 0), new Point3d(topLeftEnd.X, topLeftEnd.Y, 0)));
            this._short_ents.Add(css.DrawLine(new Point3d(botRight.X, botRight.Y, 0), new Point3d(botRightEnd.X, botRightEnd.Y, 0)));
            css.Commit();

            css = new Fenbevia.CadSimpleSkitch();
            css.Hide(this._short_ents[this._short_ents.Count - 1]);
            css.Hide(this._short_ents[this._short_ents.Count - 2]);
            css.Commit();
        }

        /// <summary>
        /// Chooses which terminal column to print by matching the wire's 位置 and 孔位 against its two
        /// ends. If both ends share one 位置, the end without a 孔位 key wins. When nothing matches, mk
        /// stays empty after any alert.
        /// </summary>
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair wire = this._get_side_wire(side, num);
            string mk = "";
            if (wire.Keys.Contains("孔位"))
            {
                if (wire["位置"] == wire["位置1"] && wire["孔位"] == wire["孔位1"])
                    mk = "端子1";
                else if (wire["位置"] == wire["位置2"] && wire["孔位"] == wire["孔位2"])
                    mk = "端子2";
                else
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
            }
            else
            {
                if (wire["位置1"] == wire["位置2"])
                {
                    if (wire["位置"] == wire["位置1"] && !wire.Keys.Contains("孔位1"))
                        mk = "端子1";
                    else if (wire["位置"] == wire["位置2"] && !wire.Keys.Contains("孔位2"))
                        mk = "端子2";
                    else
                        Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
                else
                {
                    // When neither end matches, the alert is raised only if a left or right bypass
                    // wire is set whose 线号 differs from this wire's.
                    if (wire["位置"] == wire["位置1"])
                        mk = "端子1";
                    else if (wire["位置"] == wire["位置2"])
                        mk = "端子2";
                    else if (this._leftByPass != null && wire["线号"] != this._leftByPass["线号"])
                        Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                    else if (this._rightByPass != null && wire["线号"] != this._rightByPass["线号"])
                        Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                }
            }
            // Values arrive in the order 线号, 颜色, 线径, terminal, so str[1] is the colour.
            List<string> str = wire ^ new string[]{ "线号", "颜色", "线径", mk };
            //翻译颜色
            if (colorDict != null && str[1] != "")
            {
                if (this.curys == "1")
                {
                    str[1] = colorDict.ecColorTrans2(str[1]);
                }
                else if (this.curys == "2")
                {
                    str[1] = colorDict.ecColorTrans(str[1]);
                }
            }
            // Reversing and then prepending each next item restores the original order: W1, R,
            // 0.5, T gives "W1 R 0.5 T".
            str.Reverse();

            char just = 'C';

            Fenbevia.CadSimpleSkitch css = new Fenbevia.CadSimpleSkitch();
            this._short_ents.Add(css.DrawText(str.Aggregate((p, n) => n = n + " " + p), insert, insert, just));
            css.Commit();
        }
        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
        }
        /// <summary>
        /// The label is 位置-孔位 when both are filled, empty when only 位置 is, and * followed by E1
        /// when 位置 is absent or empty. It sits _recSize.Y + 0.5 above the centre, which is 3.0 with
        /// the default size.
        /// </summary>
        protected override void _draw_text_above_squre(Point2d insert) 
        {
            string sub = "";
            if (this.shortDescrib.Keys.Contains("位置") && this.shortDescrib["位置"] != "")
            {
                if (this.shortDescrib.Keys.Contains("孔位") && this.shortDescrib["孔位"] != "")
                {
                    sub = this.shortDescrib["位置"] + "-" + this.shortDescrib["孔位"];
                }
            }
            else
            {
                sub = "*" + this.shortDescrib["E1"];
            }
            Fenbevia.CadSimpleSkitch css = this.create_css();
            Point2d mt = this._center + new Vector2d(0, this._recSize.Y + 0.5);
            this._short_ents.Add(
                css.DrawText(
                    sub,
                    mt,
                    mt,
                    'c'
                    ));
            css.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert)
        {
            string mk = "";
            string wireName = "";
            double length = 0;

            // Gauges of the distinct wire numbers in 短路线号 (split on /) plus 搭接 are summed. For
            // example, "A/B/" with 搭接 A leaves A and B, and gauges 0.5 and 2.0 give 2.5.
            if (this.shortDescrib.Keys.Contains("短路线号") && this.shortDescrib["短路线号"] != "")
            {
                wireName = this.shortDescrib["短路线号"];
                List<string> names = wireName.Split('/').ToList<string>();
                if (this.shortDescrib.Keys.Contains("搭接"))
                {
                    names.Add(this.shortDescrib["搭接"]);
                }
                names.RemoveAll(p=>p=="");
                names = names.Distinct().ToList<string>();
                foreach (string name in names)
                {
                    // Only the first wireContent row with the name counts. Names with no row or an
                    // empty 线径 add nothing, and a 线径 that isn't a number makes double.Parse throw.
                    Fenbevia.StringTable wire = this.wireContent ^ new Fenbevia.StringPair(new string[] { "线号" }, new string[] { name });

                    if (wire.Count() > 0)
                    {
                        var p = wire[0];
                        if (p.Keys.Contains("线径") && p["线径"] != "")
                        length = length + double.Parse(p["线径"]);
                    }
                    
                }
            }
            // A non-empty 孔位 takes the part from 对应簧片. Otherwise the sum picks the code: below
            // 2.5, 2.5 up to 5.5, 5.5 up to 7.5, or 7.5 and over, so 2.5 gives DJ454B.
            if (this.shortDescrib.Keys.Contains("孔位") && this.shortDescrib["孔位"] != "")
            {
                mk = this.shortDescrib["对应簧片"];
            }
            else if (length < 2.5)
            {
                mk = "DJ454A";
            }
            else if (length >= 2.5 && length < 5.5)
            {
                mk = "DJ454B";
            }
            else if (length >= 5.5 && length < 7.5)
            {
                mk = "DJ454C";
            }
            else
            {
                mk = "DJ459";
            }

            char just = 'C';

            Fenbevia.CadSimpleSkitch css = new Fenbevia.CadSimpleSkitch();
            this._short_ents.Add(css.DrawText(mk, insert, insert, just));
            css.Commit();
        }

        protected override void _draw_text_at_end(Point2d insert, string side, int num) { }
        #endregion
        #endregion

        #region 工艺卡包装
        public override void Pack()
        {
           
        }
        #endregion
    }
}
