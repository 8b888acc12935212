/*
 * Draws the text labels for the wires of a ShortCut card and wraps them in a card frame. The
 * overridden hooks place colour and length above a horizontal wire, the wire's construct number
 * below it, an auxiliary note under the square, and wire number, gauge and terminal at the wire
 * end. Every hook adds its entities to _short_ents, which Pack then frames with a block sized by
 * how many wires sit on each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class ShortCutBrabetor:ShortCut
    {
        public Fenbevia.StringTable wireConstruct;
        public Fenbevia.StringTable shortcutConstruct;
        public WireColor colorDict { get; set; }

        /// <summary>
        /// Shows colour then cut length separated by a space. The pair is reversed and Aggregate
        /// puts each next item before the running text, so colour R and length 120 become [120, R]
        /// and then R 120. When colorDict is set, the colour is translated first.
        /// </summary>
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair sideWire = this._get_side_wire(side, num);
            List<string> res = sideWire ^ new[] { "颜色", "裁线长度" };
            if (colorDict != null)
            {
                res[0] = colorDict.ecColorTrans(res[0]);
            }
            res.Reverse();
            char layerNum = 'C';
            var dt = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(dt.DrawText(res.Aggregate((p, n) => n = n + " " + p), insert, insert, 1.5, layerNum));
            dt.Commit();
        }
        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            string construct="";
            Fenbevia.StringPair sideWire = this._get_side_wire(side, num);
            string wireNum = sideWire["线号"];
            // Takes the first wireConstruct row whose 线号 matches. When there is no match or its
            // 构成号 is empty, an empty text is still drawn.
            var readyFors = this.wireConstruct ^ new Fenbevia.StringPair(new[] { "线号" }, new[] { wireNum });
            if (readyFors.Count() > 0)
            {
                Fenbevia.StringPair ready = readyFors[0];
                if (ready["构成号"] != "")
                {
                    construct = ready["构成号"];
                }
                
            }
            char layerNum = 'C';
            var dt = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(dt.DrawText(construct, insert, insert, 1.5, layerNum));
            dt.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert)
        {
            string construct = "";
            if (shortDescrib.Keys.Contains("辅助"))
            {
                construct = shortDescrib["辅助"];
            }
            char layerNum = 'C';
            var dt = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(dt.DrawText(construct, insert, insert, 1.5, layerNum));
            dt.Commit();
        }

        /// <summary>
        /// Decides which terminal column belongs to this end. With a 孔位, both 位置 and 孔位 must equal
        /// those of end 1 or end 2. When both ends share one 位置, the end without its own 孔位 is
        /// chosen. Otherwise 位置 alone decides.
        /// </summary>
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair sideWire = this._get_side_wire(side, num);
            string flag = "";
            if(sideWire.Keys.Contains("孔位"))
            {
                if (sideWire["位置"] == sideWire["位置1"] && sideWire["孔位"] == sideWire["孔位1"])
                {
                    flag = "端子1";
                }
                else if (sideWire["位置"] == sideWire["位置2"]&&sideWire["孔位"]==sideWire["孔位2"])
                {
                    flag = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (sideWire["位置1"] == sideWire["位置2"])
            {
                if (sideWire["位置"] == sideWire["位置1"] && !sideWire.Keys.Contains("孔位1"))
                {
                    flag = "端子1";
                }
                else if (sideWire["位置"] == sideWire["位置2"] && !sideWire.Keys.Contains("孔位2"))
                {
                    flag = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else
            {
                if (sideWire["位置"] == sideWire["位置1"])
                {
                    flag = "端子1";
                }
                else if(sideWire["位置"] == sideWire["位置2"])
                {
                    flag = "端子2";
                }
                else if (_leftByPass != null && sideWire["线号"] != _leftByPass["线号"])
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                }
                else if(_rightByPass!=null&&sideWire["线号"]!=_rightByPass["线号"])
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
                }
            }
            List<string> wire = sideWire ^ new[] { "线号", "线径", flag };
            // An empty terminal value is drawn as a question mark.
            if (wire[2] == "")
            {
                wire[2] = "?";
            }
            // The three texts stack 2 units apart: 线号 above the end point, 线径 on it, and the
            // terminal below it.
            List<Point2d> inserts = new List<Point2d>();
            inserts.Add(insert + new Vector2d(0, 2));
            inserts.Add(insert + new Vector2d(0, 0));
            inserts.Add(insert - new Vector2d(0, 2));
            char layerNum;
            // Layer R is used for the left side and L for every other side.
            if (side == "left")
            {
                layerNum = 'R';
            }
            else
            {
                layerNum = 'L';
            }
            var dt = new Fenbevia.CadSimpleSkitch();
            for (int i = 0; i < 3; i++)
            {
                _short_ents.Add(dt.DrawText(wire[i], inserts[i], inserts[i], 1.5, layerNum));
            }
            dt.Commit();
        }

        /// <summary>
        /// Builds the frame attributes for the current card type and packs _short_ents inside the
        /// frame, then adds the frame entity itself to _short_ents.
        /// </summary>
        public override void Pack()
        {
            List<List<ObjectId>> packs = new List<List<ObjectId>>();
            packs.Add(this._short_ents);
            Dictionary<string, string> outFrame = new Dictionary<string, string>();
            outFrame.Add("序号", this.curshortnum.ToString());
            outFrame.Add("类别", curleibie);
            if (this.tilesContent != null && this.tilesContent.Keys.Contains("产品编码") && this.tilesContent["产品编码"] != "")
            {
                string cp = this.tilesContent["产品编码"];
                outFrame.Add("产品编码", cp);
            }
            string cfwz = "";
            if (curleibie == "打卡")
            {
                outFrame.Add("操作内容", "1.取如下构成物料     2.按图示打卡     3.卡点保护     4.转下道工序");
                outFrame.Add("备注", shortDescrib["备注"]);
                cfwz = shortDescrib["E1"];
            }
            else if(curleibie=="共压")
            {
                outFrame.Add("操作内容", "1.取如下构成物料     2.按图示共压     3.端子保护     4.转下道工序");
                string cz = "";
                // Joins the 备注 of every source row at the same 位置 and 孔位, in reverse row order:
                // notes a then b give a&, then b&a&, which is trimmed to b&a. At least one row
                // must match, because on an empty string Substring gets a length of -1 and throws.
                foreach (Fenbevia.StringPair sp in this.sourceContent)
                {
                    if (sp.Keys.Contains("位置") && sp["位置"] == shortDescrib["位置"] && sp.Keys.Contains("孔位") && sp["孔位"] == shortDescrib["孔位"])
                    {
                        cz = sp["备注"] + "&" + cz;
                    }
                }
                cz = cz.Substring(0, cz.Length - 1);
                outFrame.Add("备注", cz);
                cfwz = shortDescrib["位置"] + "#" + shortDescrib["孔位"];
            }
            // The 看板号 field takes the first shortcutConstruct row whose 位置 equals E1 for 打卡, or
            // 位置#孔位 for 共压.
            var readyFors = this.shortcutConstruct ^ new Fenbevia.StringPair(new[] { "位置" }, new[] { cfwz });
            if (readyFors.Count() > 0)
            {
                Fenbevia.StringPair ready = readyFors[0];
                if (ready["构成号"] != "")
                {
                    outFrame.Add("看板号", ready["构成号"]);
                }
                
            }

            // Up to four wires per side fit the smaller frame. More on either side selects the
            // larger frame, which has a deeper minimum shift.
            if (this._leftWire.Count <= 4 && this._rightWire.Count <= 4)
            {

                outFrame.Add("块名", "短路卡片4");
                Fenbevia.EntityPack outPack = new Fenbevia.EntityPack();
                outPack.outFrame = outFrame;
                outPack.minShift = new Point2d(25.88, -6 * 10);
                outPack.maxShift = new Point2d(2.525 * 74, -2 * 10);
                outPack.insertPoint = this._center;
                outPack.Pack(packs);
                this._short_ents.Add(outPack.framObj);

            }
            else
            {
                outFrame.Add("块名", "短路卡片10");
                Fenbevia.EntityPack outPack = new Fenbevia.EntityPack();
                outPack.outFrame = outFrame;
                outPack.minShift = new Point2d(25.88, -12 * 10);
                outPack.maxShift = new Point2d(2.525 * 74, -23);
                outPack.insertPoint = this._center;
                outPack.Pack(packs);
                this._short_ents.Add(outPack.framObj);
            }
        }
    }
}
