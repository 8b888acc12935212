/*
 * Draws one Melnedex splice card. Its parts are a centre square with two hidden marker lines, a
 * label above, helper text below and three text lines at each wire end. The label is resolved from
 * 对应簧片: a matching supplier code from dwgterminalData replaces it, and weld-type or blank values
 * become 高频焊. End texts translate the colour through colorDict in the mode chosen by curys. Pack
 * does nothing here, because AllShortCutMelnedex packs the cards as a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    /// <summary>
    /// Melnedex splice card: draws the centre square with the supplier reed code above it and the
    /// wire number, gauge and colour at each end.
    /// </summary>
    public class ShortCutMelnedex : ShortCut
    {
        public WireColor colorDict { get; set; }
        public StringTable dwgterminalData { get; set; }
        public string curys { get; set; }

        public ShortCutMelnedex()
            : base()
        {
            // Melnedex cards use a slope interval of 11 instead of the base value.
            _slopInter = 11;
        }
        /// <summary>
        /// Besides the square, adds two lines only 0.01 long at (−85,−28) and (85,28) from the
        /// centre, marking a 170 by 56 extent around it. Hide runs in a second CadSimpleSkitch
        /// after the first Commit and targets the last two entities added.
        /// </summary>
        protected override void _draw_center_squre()
        {
            CadSimpleSkitch cs = new CadSimpleSkitch();
            this._short_ents.Add(cs.DrawSqure(this._center, this._recSize));
            Point2d point1 = this._center + new Vector2d(-85, -28);
            Point2d point2 = this._center + new Vector2d(85, 28);
            Point2d point3 = this._center + new Vector2d(-85.01, -28);
            Point2d point4 = this._center + new Vector2d(85.01, 28);
            this._short_ents.Add(cs.DrawLine(new Point3d(point1.X, point1.Y, 0), new Point3d(point3.X, point3.Y, 0)));
            this._short_ents.Add(cs.DrawLine(new Point3d(point2.X, point2.Y, 0), new Point3d(point4.X, point4.Y, 0)));
            cs.Commit();
            cs = new CadSimpleSkitch();
            cs.Hide(this._short_ents[this._short_ents.Count - 1]);
            cs.Hide(this._short_ents[this._short_ents.Count - 2]);
            cs.Commit();
        }
        /// <summary>
        /// Sorts in place, first by text in descending order, then by length with the longest
        /// first, and returns the same list. For example, ["12","7","105"] becomes ["7","12","105"]
        /// and then ["105",…], so [0] is "105".
        /// </summary>
        protected List<string> _get_min_str(List<string> strings)
        {
            strings.Sort((p, q) => q.CompareTo(p));
            strings.Sort((p, q) => q.Length > p.Length ? 1 : q.Length == p.Length ? 0 : -1);
            return strings;
        }
        protected override void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch cs = new CadSimpleSkitch();

            // When 对应簧片 is set, a terminal row whose 编码 equals it can replace it with that row's
            // 供方编码, but only if that code is non-empty.
            if (this.shortDescrib.Keys.Contains("对应簧片") && this.shortDescrib["对应簧片"] != "")
            {
                string shortSupply = this.shortDescrib["对应簧片"];
                StringTable supply = this.dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { shortSupply });
                if (supply.Count() > 0)
                {
                    StringPair newSupply = supply[0];
                    if (newSupply["供方编码"] != "")
                    {
                        this.shortDescrib.Remove("对应簧片");
                        this.shortDescrib.Add("对应簧片",newSupply["供方编码"]);
                    }
                }
            }
            //对应簧片
            if ((this.shortDescrib.Keys.Contains("对应簧片") && this.shortDescrib["对应簧片"] == "超声波")
                 || (this.shortDescrib.Keys.Contains("对应簧片") && this.shortDescrib["对应簧片"] == "高频焊")
                  || (this.shortDescrib.Keys.Contains("对应簧片") && this.shortDescrib["对应簧片"] == "")
                 || (this.shortDescrib.Keys.Contains("对应簧片") && this.shortDescrib["对应簧片"] == " ")
                )
            {//此时增加对应簧片工艺卡、钰淳漏了对应簧片
                // The values 超声波, 高频焊, empty and a single space all normalise to 高频焊. A missing
                // key is added with 高频焊 just below, so the key always exists from here on.
                this.shortDescrib.Remove("对应簧片");
                this.shortDescrib.Add("对应簧片", "高频焊");
            }
            if (!this.shortDescrib.Keys.Contains("对应簧片"))
            {
                this.shortDescrib.Add("对应簧片", "高频焊");
            }           

            string text1 = "";
            // With a 孔位 the label is just the reed text. Otherwise it is the reed text, then ※,
            // then the longest non-blank entry among the 短路线号 parts and 搭接. For example, "12/7"
            // with 搭接 "105" gives "高频焊※105".
            if (this.shortDescrib.Keys.Contains("孔位") && this.shortDescrib["孔位"] != "")
            {
                text1 = this.shortDescrib["对应簧片"];
            }
            else
            {
                //短颗粒的搭接可能是个空串，""，最短长度为0，放在最后
                string nums = "";
                if (this.shortDescrib.Keys.Contains("短路线号") && this.shortDescrib["短路线号"] != "")
                {
                    List<string> nums_str = this.shortDescrib["短路线号"].Split(new char[] { '/' }).ToList();
                    if (this.shortDescrib.Keys.Contains("搭接"))
                    {
                        nums_str.Add(this.shortDescrib["搭接"]);
                    }
                    nums_str.RemoveAll(p => p.CompareTo("") == 0 || p.CompareTo(" ") == 0);
                    if (nums_str.Count > 0)
                    {
                        nums = _get_min_str(nums_str)[0];
                    }
                
                }
                text1 = this.shortDescrib["对应簧片"] + "※" + nums;
            }

            // The label is centred 1 + _recSize.Y above the centre; the insert argument is not
            // used here.
            Point2d bottomPt = _center + new Vector2d(0, _recSize.Y + 1);            
            _short_ents.Add(cs.DrawText(text1, bottomPt, bottomPt, 3, 0.7, 'c'));
            cs.Commit();
        }
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string text1 = "";
           
            if (this.shortDescrib.Keys.Contains("辅助"))
            {
                text1 = this.shortDescrib["辅助"];
            }
            Char direct = 'C';

            CadSimpleSkitch cs = new CadSimpleSkitch();
            // Draws the 辅助 text centred at insert, or an empty text when that key is absent.
            _short_ents.Add(cs.DrawText(text1, insert, insert, 3, direct));
            cs.Commit();
        }
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair endWire = this._get_side_wire(side, num);
            // Takes the wire number, gauge and colour from the end's row in that order, so index 2
            // is the colour.
            List<string> infors = endWire ^ new string[] { "线号", "线径", "颜色" };

            // A curys of "1" or "2" selects one of two colour translations; any other value leaves
            // the colour unchanged. Empty colours are never translated.
            if (this.colorDict != null && infors[2] != "")
            {
                if (this.curys == "1")
                {
                    infors[2] = this.colorDict.ecColorTrans2(infors[2]);
                }
                else if (this.curys == "2")
                {
                    infors[2] = this.colorDict.ecColorTrans(infors[2]);
                }
            }
           
            List<Point2d> pt = new List<Point2d>();
            pt.Add(insert + new Vector2d(0, 3.2));
            pt.Add(insert);
            pt.Add(insert - new Vector2d(0, 3.2));
            Char direct;

            // Left-side texts are right-aligned; any other side value gives left alignment.
            if (side == "left")
            {
                direct = 'R';
            }
            else
            {
                direct = 'L';
            }
            CadSimpleSkitch cs = new CadSimpleSkitch();
            for (int i = 0; i < 3; i++)
            {
                this._short_ents.Add(cs.DrawText(infors[i], pt[i], pt[i], 3, 0.7, direct));
            }
            cs.Commit();
        }
        /// <summary>
        /// Left empty on purpose: cards are packed as a set by AllShortCutMelnedex.PackOperating.
        /// </summary>
        public override void Pack()
        {
        }
    }
}
