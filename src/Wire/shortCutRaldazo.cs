/*
 * Lays out the short-circuit diagram around a short point, overriding the ShortCut drawing hooks
 * with fixed geometry and this layout's labels. For each side wire it draws the polyline (bypass
 * or normal path) and, when the end has a preinstalled part, a small square. It also draws the
 * wire label above the line, with the cut length rewritten into strip-length segments, the
 * preinstall text below it, and four end lines of position, terminal, seal and auxiliary data.
 * SignWires finds wire numbers that occur more than once across all 短路线号 and 搭接 fields, numbers
 * them in WiresFlag and drives the circled marks above the labels. Drawn entities are collected in
 * _short_ents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class ShortCutRaldazo : ShortCut
    {
        // 几何参数
        override protected void _prepare_geo_param()
        {
            // Fixed geometry values for this layout, independent of the wire data.
            _center = new Point2d(0, 0);
            _recSize = new Point2d(10, 2.5);
            _slopWide = 10;
            _slopInter = 10;
            _horExt = 20;
        }

        public List<string> SignWires()
        {
            List<string> result = new List<string>();
            List<string> total = new List<string>();
            // Only rows of sourceContent that carry a 短路线号 key are considered.
            StringTable shortFinds = new StringTable(
                sourceContent.FindAll(
                    p => p.Keys.Contains("短路线号")
                    )
                );
            foreach (StringPair f in shortFinds)
            {
                string str = f["短路线号"];
                // 短路线号 holds several wire numbers separated by '/', e.g. "W1/W2" gives W1 and W2;
                // a non-empty 搭接 value is added as one more number.
                var splits = str.Split('/').ToList();
                foreach (string s in splits)
                {
                    total.Add(s);
                }
                if (f.Keys.Contains("搭接") && f["搭接"] != "")
                {
                    total.Add(f["搭接"]);
                }
            }
            // Empty entries are dropped, so "W1//W2" or an empty 搭接 adds nothing.
            total.RemoveAll(p => p == "");
            // A number is recorded once for each later equal entry, so with total [W1, W2, W1] the
            // result is [W1].
            for (int i = 0; i < total.Count; i++)
            {
                string strA = total[i];
                for (int j = i + 1; j < total.Count; j++)
                {
                    string strB = total[j];
                    if (strB == strA)
                    {
                        result.Add(strA);
                    }
                }
            }
            StringTable stringTable = new StringTable();
            StringPair stringPair = new StringPair();
            int index = 0;
            // Marks are numbered from 1 in the order the duplicates were found; WiresFlag is
            // replaced on each call.
            foreach (var s in result)
            {
                index += 1;
                string[] keys = { "线号", "标记" };
                stringPair = new StringPair(keys, new string[] { s, index.ToString() });
                stringTable.Add(stringPair);
            }
            WiresFlag = stringTable;
            return result;
        }

        /// <summary>
        /// Rewrites the side wire's 裁线长度 in place into dash-separated segments. Any exception, such
        /// as a missing key or a length that double.Parse rejects, is swallowed. The value then
        /// stays as it was, because the assignment is the last step in every branch.
        /// </summary>
        private void _raldazo_short_wire_length(StringPair sideWire)
        {
            try
            {
                var throughs = Regex.Split(sideWire["途径"], @"-").ToList();
                var pos = sideWire["位置"];
                // A length that already contains '-' has been rewritten before, so repeated calls
                // for the same wire leave it as it is.
                if (Regex.Split(sideWire["裁线长度"], @"-").Count() > 1)
                    return;
                // The overlap wire (搭接 equal to this 线号) is rewritten only at the first or last
                // stop of its 途径 list; at any other position its length stays unchanged.
                if (shortDescrib.Keys.Contains("搭接") && shortDescrib["搭接"] == sideWire["线号"])
                {
                    if (pos == throughs.First() || pos == throughs.Last())
                    {
                        var lineFinds = this.wireContent ^
                            new StringPair( new string[] { "线号" },new string[] { sideWire["线号"] });
                        if (lineFinds.Count != 0)
                        {
                            StringPair lineInfo = lineFinds[0];
                            // The overlap length is the wire table's length, a dash and this
                            // wire's own length rounded by Math.Round, e.g. "350" and "120.6" give
                            // "350-121". Math.Round rounds halves to even, so "120.5" gives "120".
                            sideWire["裁线长度"] = lineInfo["裁线长度"] + "-" +
                                Math.Round(double.Parse(sideWire["裁线长度"])).ToString();
                        }
                    }
                    return;
                }

                // When the drawn end is 位置1, the far-end strip length 剥皮2 is appended. 剥皮1 is
                // prefixed only if both ends appear as 短路点 blocks (matched by E1) in
                // sourceContent. With 剥皮1 "5", length "200" and 剥皮2 "7" the result is "5-200-7",
                // otherwise "200-7".
                if (sideWire["位置"] == sideWire["位置1"])
                {
                    var endFinds1 = this.sourceContent ^ new StringPair(
                        new string[] { "E1", "块名" }, new string[] { sideWire["位置2"],"短路点" });
                    var endFinds2 = this.sourceContent ^ new StringPair(
                        new string[] { "E1", "块名" }, new string[] { sideWire["位置1"], "短路点" });
                    if (endFinds1.Count != 0 && endFinds2.Count != 0)
                    {
                        sideWire["裁线长度"] = sideWire["剥皮1"] + "-" +
                                                      sideWire["裁线长度"] + "-" + sideWire["剥皮2"];
                    }
                    else
                    {
                        sideWire["裁线长度"] = sideWire["裁线长度"] + "-" +
                            sideWire["剥皮2"];
                    }
                }
                else
                {
                    // Mirror case for the 位置2 end: 剥皮2 comes first and 剥皮1 is appended, giving
                    // "7-200-5" with the same values.
                    var endFinds1 = this.sourceContent ^ new StringPair(
                        new string[] { "E1", "块名" }, new string[] { sideWire["位置1"], "短路点" });
                    var endFinds2 = this.sourceContent ^ new StringPair(
                        new string[] { "E1", "块名" }, new string[] { sideWire["位置2"], "短路点" });
                    if (endFinds2.Count != 0 && endFinds1.Count != 0)
                    {
                        sideWire["裁线长度"] = sideWire["剥皮2"] + "-" +
                                                      sideWire["裁线长度"] + "-" + sideWire["剥皮1"];
                    }
                    else
                    {
                        sideWire["裁线长度"] = sideWire["裁线长度"] + "-" +
                            sideWire["剥皮1"];
                    }
                }
            }
            catch { }
        }

        // 在水平线上面绘制小圆
        override protected void _draw_circle_above_hori_text(Point2d insert, string side, int num)
        {
            Point2d insertPoint = insert;
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            this._short_ents.Add(skitch.DrawCircle(new Point3d(insertPoint.X,insertPoint.Y,0)));
            skitch.Commit();
        }

        // 在水平线上面绘制文字
        override protected void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            // 获取导线的信息
            StringPair info = _get_side_wire(side, num);
            // The length is rewritten before the label strings are read, so the label shows the
            // segmented form.
            _raldazo_short_wire_length(info);
            var strings = info ^ new string[] { "线号", "线径", "颜色", "裁线长度" };
            strings.Reverse();
            char alignment = 'C';
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            // After the reverse, Aggregate builds next + "&" + accumulated, which restores the
            // original order. Values W1, 0.5, R, 200 for 线号, 线径, 颜色, 裁线长度 become "W1&0.5&R&200".
            // Aggregate throws if the list is empty.
            _short_ents.Add(skitch.DrawText(strings.Aggregate((p, n) => n = n +
                "&" + p), insert, insert, 1.5, alignment));
            skitch.Commit();
            // 绘制被标记的线号
            string lineCode = "";
            if (info.Keys.Contains("线号") &&
                !string.IsNullOrEmpty((string)info["线号"]))
            {
                lineCode = (string)info["线号"];
            }
            // Duplicates are recomputed for every label, so WiresFlag reflects the current
            // sourceContent before the lookup.
            WiresSign = SignWires();
            if (WiresSign.Contains(lineCode))
            {
                var wireFinds = this.WiresFlag ^ new StringPair(new string[] { "线号" }, new string[] { lineCode });
                if (wireFinds.Count() > 0)
                {
                    string wireCode = wireFinds[0]["标记"];
                    Point2d pointsign = _hori_text_circle_point(side, num);
                    _draw_circle_above_hori_text(pointsign, side, num);
                    // The mark number sits 1 unit below the circle point, at text height 2.5
                    // against 1.5 for the labels.
                    Point2d pointText = new Point2d(pointsign.X, pointsign.Y - 1);
                    CadSimpleSkitch skitch1 = new CadSimpleSkitch();
                    this._short_ents.Add(skitch1.DrawText(wireCode.ToString(), pointText, pointText, 2.5, alignment));
                    skitch1.Commit();
                }
            }
        }

        // 在水平线下面绘制文字
        // 预装头
        override protected void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            // A null prefix means the end has no preinstalled part, and nothing is drawn below the
            // line.
            string strDrawText = _wire_prefix(side, num);
            // 如果是空的，就不绘制
            if (strDrawText == null)
                return;
            char alignment = 'C';
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            _short_ents.Add(skitch.DrawText(strDrawText, insert, insert, 1.5, alignment));
            skitch.Commit();
        }

        // 在正方形下面绘制文字
        // 辅助线
        override protected void _draw_text_below_squre(Point2d insert)
        {
            string strDrawText = "";
            // Without a 辅助 value the text is still drawn, as an empty string.
            if (shortDescrib.Keys.Contains("辅助"))
                strDrawText = (string)shortDescrib["辅助"];
            char alignment = 'C';
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            _short_ents.Add(skitch.DrawText(strDrawText, insert, insert, 1.5, alignment));
            skitch.Commit();
        }

        // 绘制导线的前缀
        private string _wire_prefix(string side, int num)
        {
            // Returns the 预装 value for this wire's end at the chosen position, or null when there
            // is none. _draw_text_below_hori and _draw_wire_line both use a null result to skip
            // drawing.
            StringPair info = _get_side_wire(side, num);
            StringPair posStrPair;
            string prefixValue = info["线号"];
            string position;
            if (info.Keys.Contains("位置"))
            {
                position = info["位置"];
                // When the side wire carries 位置, its full row is looked up in wireContent by 线号
                // plus either end position; a missing row yields null.
                var lineFind = this.wireContent.Find(
                    p =>
                    {
                        return p.Keys.Contains("线号")
                        && (string)p["线号"] == prefixValue &&
                        ((p.Keys.Contains("位置1") && (string)p["位置1"] == position) ||
                         (p.Keys.Contains("位置2") && (string)p["位置2"] == position));
                    }
                    );
                if (lineFind == null) return null;
                posStrPair = lineFind;
            }
            else
            {
                posStrPair = info;
                // Without 位置, the position used is the end away from the short point E1: if 位置1
                // equals E1, 位置2 is taken, otherwise 位置1.
                if (posStrPair["位置1"] == shortDescrib["E1"])
                {
                    position = posStrPair["位置2"];
                }
                else
                {
                    position = posStrPair["位置1"];
                }
            }
            // 预装1 is checked first, so when both ends share the position and both prefixes are
            // set, 预装1 is returned. An empty prefix counts as none.
            if (posStrPair.Keys.Contains("位置1") && (string)posStrPair["位置1"] == position &&
                posStrPair.Keys.Contains("预装1") &&
                (string)posStrPair["预装1"] != "")
                return (string)posStrPair["预装1"];
            if (posStrPair.Keys.Contains("位置2") && (string)posStrPair["位置2"] == position &&
                posStrPair.Keys.Contains("预装2") &&
                (string)posStrPair["预装2"] != "")
                return (string)posStrPair["预装2"];
            return null;
        }

        // 绘制导线的旁路情况
        override protected void _draw_wire_line(string side, int num)
        {
            List<Point2d> points = new List<Point2d>();
            // _byPassed selects which path computation supplies the polyline points.
            if (_byPassed)
                points = _by_pass_line_cacu(side, num);
            else
                points = _gene_line_cacu(side, num);
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            this._short_ents.Add(skitch.DrawPolyLine(points,false));
            // 是否需要绘制小方块
            var prefixStr = _wire_prefix(side, num);
            if (prefixStr != null)
            {
                Point2d size = new Point2d(8, 0.4);
                // The square, 8 by 0.4, is centred between the second and third points, so the
                // computed line needs at least three points.
                Point2d insertPoint = new Point2d(
                    (points[1].X + points[2].X) / 2,
                     (points[1].Y + points[2].Y) / 2);
                this._short_ents.Add(skitch.DrawSqure(insertPoint, size));
            }
            skitch.Commit();
        }

        // 在端头标记文字
        override protected void _draw_text_at_end(Point2d endPoint, string side, int num)
        {
            var info = _get_side_wire(side, num);
            List<string> strings = new List<string>();
            // Keys are chosen for the end being drawn: the 1 set when 位置 equals 位置1, the 2 set for
            // 位置2, and unsuffixed keys otherwise. The result is indexed 0 to 3 below, so it needs
            // four entries.
            if (info.Keys.Contains("位置") && info["位置"] == info["位置1"])
                strings = info ^ new string[]
            {"位置1","端子1","防水栓1","辅助1"};
            else if (info.Keys.Contains("位置") && info["位置"] == info["位置2"])
                strings = info ^ new string[]
            {"位置2","端子2","防水栓2","辅助2"};
            else
                strings = info ^ new string[]
            {"位置","端子","防水栓","辅助"};
            strings[0] = "位置:" + strings[0];
            strings[1] = "端子:" + strings[1];
            strings[2] = "防水栓:" + strings[2];
            strings[3] = "辅助:" + strings[3];
            // Rows in wireEnds are matched on both 位置 and 线号. A 压接工序 of "2" replaces the terminal
            // and seal text with the second-crimp note.
            var tvFinds = this.wireEnds ^
                new StringPair(
                    new string[] { "位置", "线号" },
                    new string[] { info["位置"], info["线号"] });
            if (tvFinds.Count > 0 && tvFinds[0].Keys.Contains("压接工序") && tvFinds[0]["压接工序"] == "2")
            {
                strings[1] = "端子:二道压接";
                strings[2] = "防水栓:二道压接";
            }
            List<Point2d> points = new List<Point2d>();
            // Four lines are stacked at +3, +1, -1 and -3 from the end point, in the order 位置, 端子,
            // 防水栓, 辅助.
            points.Add(endPoint + new Vector2d(0, 3));
            points.Add(endPoint + new Vector2d(0, 1));
            points.Add(endPoint - new Vector2d(0, 1));
            points.Add(endPoint - new Vector2d(0, 3));
            char alignment;
            // Left-side text is right-aligned at the point, and right-side text left-aligned.
            if (side == "left")
                alignment = 'R';
            else
                alignment = 'L';
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            for (int i = 0; i < 4; i++)
            {
                this._short_ents.Add(skitch.DrawText(strings[i], points[i], points[i], 1.5, alignment));
            }
            skitch.Commit();
        }

        // 装配打包预览
        public override void Pack()
        {
        }
    }

}
