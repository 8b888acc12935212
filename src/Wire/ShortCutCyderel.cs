/*
 * Draws one simple short-circuit fixture: a small rectangle, wires to either side and text labels
 * around them. The geometry comes from _prepare_geo_param. Each label method reads one wire's row
 * through _get_side_wire, builds its text, draws it with a CadSimpleSkitch, adds the entity to
 * _short_ents and commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    /// <summary>
    /// Uses the shared colorDict to turn colour codes into names on the wire labels.
    /// </summary>
    public class ShortCutCyderel : ShortCut
    {
        /// <summary>
        /// 为短接工装提供颜色从编码到中文的转换功能
        /// </summary>
        /// <value></value>
        public WireColor colorDict { get; set; }

        /// <summary>
        /// 绘制短接工装需要相关的初始化参数，供类内部调用
        /// </summary>
        protected override void _prepare_geo_param()
        {
            // Fixed local layout: the rectangle is centred on the origin with size (15, 2.5), and
            // the label above it also uses _recSize.Y.
            _center = new Point2d(0, 0);
            _recSize = new Point2d(15, 2.5);
            _slopWide = 10;
            _slopInter = 10;
            _horExt = 35;
        }

        /// <summary>
        /// 绘制短接工装位于中间矩形框的方法，供类内部调用
        /// </summary>
        protected override void _draw_center_squre()
        {
            CadSimpleSkitch cs = new CadSimpleSkitch();
            this._short_ents.Add(cs.DrawSqure(_center, _recSize));
            cs.Commit();
        }

        /// <inheritdoc />
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            StringPair lAll = _get_side_wire(side, num);
            // Picks cable type, gauge, colour and cut length in that order, so index 2 is the
            // colour code that colorDict translates.
            List<string> test2 = lAll ^ new string[] { "线种", "线径", "颜色", "裁线长度" };
            //如果需要改变色彩编码的绘制信息那么就将其输入后在地表即修改
            if (colorDict != null && colorDict != null)
            {
                test2[2] = colorDict.ecColorTrans(test2[2]);
            }
            // After Reverse, the Aggregate puts each next item in front, which restores the
            // original order: [裁线长度, 颜色, 线径, 线种] builds '线种 线径 颜色 裁线长度'.
            test2.Reverse();
            char align = 'C';
            CadSimpleSkitch cs = new CadSimpleSkitch();
            _short_ents.Add(cs.DrawText(test2.Aggregate((p, n) => { return n = n + " " + p; }), insert, insert, 2.5, 0.8, align));
            cs.Commit();
        }

        /// <summary>
        /// 绘制简单短接工装线缆端子编号，根据是否为并压判断所取的端子。
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            StringPair lAll = _get_side_wire(side, num);
            // Chooses which terminal column, 端子1 or 端子2, belongs to this wire end. With a 孔位 the
            // end must match both 位置 and 孔位; when both ends share one 位置, the end without its own
            // 孔位 is taken; otherwise 位置 alone decides.
            string ans = "";
            string ddz = "";
            //对左右端子类型进行判断，是否并压
            if (lAll.Keys.Contains("孔位"))
            {
                if (lAll["位置"] == lAll["位置1"] && lAll["孔位"] == lAll["孔位1"])
                {
                    ans = "端子1";
                }
                else if (lAll["位置"] == lAll["位置2"] && lAll["孔位"] == lAll["孔位2"])
                {
                    ans = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (lAll["位置1"] == lAll["位置2"])
            {
                if (lAll["位置"] == lAll["位置1"] && !lAll.Keys.Contains("孔位1"))
                {
                    ans = "端子1";
                }
                else if (lAll["位置"] == lAll["位置2"] && !lAll.Keys.Contains("孔位2"))
                {
                    ans = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else
            {
                if (lAll["位置"] == lAll["位置1"])
                {
                    ans = "端子1";
                }
                else if (lAll["位置"] == lAll["位置2"])
                {
                    ans = "端子2";
                }
                else if(_leftByPass!=null && lAll["线号"] !=_leftByPass["线号"])
                {
                    // When no end matches, an alert is raised only if a bypass wire is set and
                    // this wire's 线号 differs from it, with the left bypass checked first.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                }
                else if(_rightByPass!=null && lAll["线号"] !=_rightByPass["线号"])
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                }
            }
            // If no terminal column was chosen, ans stays empty, and an empty value from the
            // lookup is drawn as '?'.
            List<string> test2 = lAll ^ new string[] { ans };
            ddz = test2[0];
            if (ddz == "")
            {
                ddz = "?";
            }
            char align = 'C';
            CadSimpleSkitch cs = new CadSimpleSkitch();
            _short_ents.Add(cs.DrawText(ddz, insert, insert, 2.5, 0.8, align));
            cs.Commit();
        }

        /// <inheritdoc />
        protected override void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch cs = new CadSimpleSkitch();
            string dhf = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"];
            // The text is 对应簧片 and E1 joined by '*', placed from _center and _recSize rather than
            // insert; with the values from _prepare_geo_param that is (0, 3.5).
            Point2d insert_ = _center + new Vector2d(0, _recSize.Y + 1);
            _short_ents.Add(cs.DrawText(dhf, insert_, insert_, 2.5, 0.8, 'c'));
            cs.Commit();
        }

        /// <summary>
        /// 本方法是为给短接工装矩形框下方绘制辅助信息提供的
        /// </summary>
        /// <param name="insert"></param>
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string fz = "";
            // Without a 辅助 entry an empty text is still drawn.
            if (shortDescrib.Keys.Contains("辅助"))
            {
                fz = shortDescrib["辅助"];
            }
            char align = 'C';
            CadSimpleSkitch cs = new CadSimpleSkitch();
            _short_ents.Add(cs.DrawText(fz, insert, insert, 2.5, 0.8, align));
            cs.Commit();
        }

        /// <inheritdoc />
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair lAll = _get_side_wire(side, num);
            string xh = "";
            List<string> test2 = lAll ^ new string[] { "线号" };
            char align;
            // Left-side numbers are right-aligned and right-side ones left-aligned at insert, and
            // the text is lowered 1.5 units; a missing 线号 is drawn as '?'.
            if (side == "left")
            {
                align = 'R';
            }
            else
            {
                align = 'L';
            }
            xh = test2[0];
            if (xh == "")
            {
                xh = "?";
            }
            insert -= new Vector2d(0, 1.5);
            CadSimpleSkitch cs = new CadSimpleSkitch();
            _short_ents.Add(cs.DrawText(xh, insert, insert, 2.5, 0.8, align));
            cs.Commit();
        }

        /// <inheritdoc />
        public override void Pack()
        {
            // Packing does nothing for this fixture.
            return;
        }
    }
}
