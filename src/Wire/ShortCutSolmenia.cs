/*
 * Draws one short-cut symbol as CAD entities: a fixed-size rectangle, text above and below it, and
 * text above, below and at the end of each wire on either side. Each drawing override opens a
 * sketch from create_css, adds the entity it draws to _short_ents, then commits the sketch. Wire
 * text comes from _get_side_wire, and the rectangle text comes from shortDescrib. The base class
 * decides the order and positions of the calls.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json;

namespace Wire
{
    public class ShortCutSolmenia : ShortCut
    {

        public WireColor colorDict { get; set; }

        public ShortCutSolmenia()
        {
            // loadConfig runs only when the instance is exactly this type, not a subclass.
            if (this.GetType() == typeof(ShortCutSolmenia))
            {
                this.loadConfig();
            }
        }

        protected override void _prepare_geo_param()
        {
            // Fixed geometry: the rectangle is 15 by 2.5, centred at the origin, with a horizontal
            // extension of 35.
            this._center = new Autodesk.AutoCAD.Geometry.Point2d(0, 0);
            this._recSize = new Autodesk.AutoCAD.Geometry.Point2d(15, 2.5);
            this._slopWide = 10;
            this._slopInter = 10;
            this._horExt = 35;
        }

        protected override void _draw_center_squre()
        {
            Fenbevia.CadSimpleSkitch css = this.create_css();
            this._short_ents.Add(css.DrawSqure(this._center, this._recSize));
            css.Commit();
        }

        protected override void _draw_text_above_hori(Autodesk.AutoCAD.Geometry.Point2d insert, string side, int num)
        {
            
            var sp = this._get_side_wire(side, num);
            // The result holds the wire's fields in the order of the key array, so a[2] is the 颜色
            // entry.
            var a = sp ^ new string[] { "线种", "线径", "颜色", "裁线长度" };
            if (this.colorDict != null && this.colorDict != null)
            {
                // The colour is passed through colorDict's translation only when a colour table
                // has been set; otherwise the raw value is drawn.
                a[2] = this.colorDict.ecColorTrans(a[2]);
            }
            a.Reverse();
            char al = 'C';
            Fenbevia.CadSimpleSkitch css = this.create_css();
            // The aggregate puts each later field in front of the text built so far. For example,
            // fields A, B, C and D come out as "D C B A".
            this._short_ents.Add(css.DrawText(a.Aggregate((p, n) => n += " " + p), insert, insert, al));
            css.Commit();
        }

        protected override void _draw_text_below_hori(Autodesk.AutoCAD.Geometry.Point2d insert, string side, int num)
        {
            Fenbevia.StringPair sp = this._get_side_wire(side, num);
            string label = "";
            string label_a = "";
            // Picks which terminal field (端子1 or 端子2) describes this wire end. It does this by
            // matching the wire's own 位置/孔位 against the 位置1/孔位1 and 位置2/孔位2 values. When both
            // positions are equal, the 孔位 keys decide which terminal applies. If nothing matches,
            // an alert is shown and label stays empty.
            if (sp.Keys.Contains("孔位"))
            {
                if (sp["位置"] == sp["位置1"] && sp["孔位"] == sp["孔位1"])
                {
                    label = "端子1";
                }
                else if (sp["位置"] == sp["位置2"] && sp["孔位"] == sp["孔位2"])
                {
                    label = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if(sp["位置1"] == sp["位置2"])
            {
                if (sp["位置"] == sp["位置1"] && !sp.Keys.Contains("孔位1"))
                {
                    label = "端子1";
                }
                else if (sp["位置"] == sp["位置2"] && !sp.Keys.Contains("孔位2"))
                {
                    label = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (sp["位置"] == sp["位置1"])
            {
                label = "端子1";
            }
            else if (sp["位置"] == sp["位置2"])
            {
                label = "端子2";
            }
            else if (this._leftByPass != null && sp["线号"] != this._leftByPass["线号"])
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            else if (this._rightByPass != null && sp["线号"] != this._rightByPass["线号"])
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }


            // The chosen label is used as a key into the wire's fields. An empty result is drawn
            // as "?".
            var g = sp ^ new string[] { label };
            label_a = g[0];
            if (label_a == "")
            {
                label_a = "?";
            }
            char al = 'C';
            Fenbevia.CadSimpleSkitch css = this.create_css();
            this._short_ents.Add(css.DrawText(label_a, insert, insert, al));
            css.Commit();
        }

        protected override void _draw_text_above_squre(Autodesk.AutoCAD.Geometry.Point2d insert)
        {
            Fenbevia.CadSimpleSkitch css = this.create_css();
            string todis = this.shortDescrib["对应簧片"] + "*" + this.shortDescrib["E1"];
            // The text sits 1 unit above the rectangle's height, measured from the centre. With
            // the defaults this puts it at (0, 3.5).
            Autodesk.AutoCAD.Geometry.Point2d t = this._center + new Autodesk.AutoCAD.Geometry.Vector2d(0, this._recSize.Y + 1);
            this._short_ents.Add(css.DrawText(todis, t, t, 'c'));
            css.Commit();
        }

        protected override void _draw_text_below_squre(Autodesk.AutoCAD.Geometry.Point2d insert)
        {
            string s = "";
            // 辅助 is optional, and an empty string is drawn when it is absent.
            if(this.shortDescrib.Keys.Contains("辅助"))
            {
                s = this.shortDescrib["辅助"];
            }
            char al = 'C';
            Fenbevia.CadSimpleSkitch css = this.create_css();
            this._short_ents.Add(css.DrawText(s, insert, insert, al));
            css.Commit();
        }

        protected override void _draw_text_at_end(Autodesk.AutoCAD.Geometry.Point2d insert, string side, int num)
        {
            Fenbevia.StringPair sp = this._get_side_wire(side, num);
            string label = "";
            char al;
            // Left-side labels are right-aligned and all others left-aligned.
            if(side == "left")
            {
                al = 'R';
            }
            else
            {
                al = 'L';
            }
            // The wire's 线号 value is drawn at the end of the wire, with "?" when it is empty.
            var s = sp ^ new string[] { "线号" };
            label = s[0];
            if (label == "")
            {
                label = "?";
            }
            Fenbevia.CadSimpleSkitch css = this.create_css();
            this._short_ents.Add(css.DrawText(label, insert, insert, al));
            css.Commit();
        }

        public override void Pack()
        {

        }
    }
}
