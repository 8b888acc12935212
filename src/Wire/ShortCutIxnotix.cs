/*
 * Draws a single short-circuit point and its own process card. The base class calls these
 * overrides to draw a centre rectangle, the wire labels above and below each horizontal lead, the
 * text above and below the rectangle, and the card numbers at the lead ends. Card numbers and pull
 * values are looked up in xxfxContent by wire number, and colours are translated through
 * colorDict. Pack fills the inner frame's attributes from the title fields, the running number,
 * the wire lists and the description, and packs the drawn entities into that frame. It then
 * appends the frame to _short_ents so the outer packer moves the frame with the entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class ShortCutIxnotix : ShortCut
    {
        public WireColor colorDict { get; set; }
        public int allcuts = new int();
        public Fenbevia.StringTable xxfxContent;
        /// <summary>
        /// Fixes the local geometry: the centre at the origin, a 15 by 2.5 rectangle, slope width
        /// and spacing of 10, and a horizontal extension of 38.
        /// </summary>
        protected override void _prepare_geo_param()
        {
            _center = new Point2d(0, 0);
            _recSize = new Point2d(15, 2.5);
            _slopWide = 10;
            _slopInter = 10;
            _horExt = 38;
        }

        /// <summary>
        /// Besides the rectangle, two 0.01-long lines are drawn at opposite corners, 85 by 28 units
        /// from the centre, and then hidden. This gives the entity list the card's full extent
        /// without showing anything.
        /// </summary>
        protected override void _draw_center_squre()        //绘制了中心矩形和引线
        {
            Fenbevia.CadSimpleSkitch basic = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(basic.DrawSqure(_center, _recSize));
            Point2d leftEnd = _center + new Vector2d(-85, -28);
            Point2d rightEnd = _center + new Vector2d(85, 28);
            Point2d hideLeftEnd = _center + new Vector2d(-85.01, -28);
            Point2d hideRightEnd = _center + new Vector2d(85.01, 28);
            _short_ents.Add(basic.DrawLine(new Point3d(leftEnd.X, leftEnd.Y, 0), new Point3d(hideLeftEnd.X, hideLeftEnd.Y, 0)));
            _short_ents.Add(basic.DrawLine(new Point3d(rightEnd.X, rightEnd.Y, 0), new Point3d(hideRightEnd.X, hideRightEnd.Y, 0)));
            basic.Commit();

            basic = new Fenbevia.CadSimpleSkitch();
            // The lines are hidden after the first commit, when they are the last two entries in
            // _short_ents.
            basic.Hide(_short_ents[_short_ents.Count - 1]);
            basic.Hide(_short_ents[_short_ents.Count - 2]);
            basic.Commit();
        }

        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair wire = _get_side_wire(side, num);
            // The fields are read in the order wire number, wire type, diameter, colour and cut
            // length, so texts[0], texts[3] and texts[4] are the number, colour and length.
            List<string> texts = wire ^ (new string[] { "线号", "线种", "线径", "颜色", "裁线长度" });

            // The wire number is shown in parentheses.
            texts[0] = "(" + texts[0] + ")";
            if (colorDict != null)
            {
                // The colour is translated only when a colour dictionary was supplied.
                texts[3] = colorDict.ecColorTrans(texts[3]);
            }

            // The cut length loses any decimals and is rounded on its last digit: 1 or 2 becomes
            // 0, 3, 4, 6 or 7 becomes 5, and 8 or 9 carries up to the next ten, while 0 and 5
            // stay. For example, 1238.6 becomes 1238 and then 1240, and 1236 becomes 1235.
            if (texts[4] != "")
            {
                string aa = texts[4];
                if (aa.IndexOf('.') > -1)
                {
                    aa = aa.Remove(aa.IndexOf('.'));
                }
                string bb = aa.Substring(0, aa.Length - 1);
                string cc = aa.Substring(aa.Length - 1, 1);
                if (cc == "1" || cc == "2")
                {
                    texts[4] = bb + "0";
                }
                else if (cc == "3" || cc == "4")
                {
                    texts[4] = bb + "5";
                }
                else if (cc == "6" || cc == "7")
                {
                    texts[4] = bb + "5";
                }
                else if (cc == "8" || cc == "9")
                {
                    texts[4] = (Convert.ToInt32(bb) + 1).ToString() + "0";
                }
            }
            // After reversing, each step puts the next item in front of the accumulated string.
            // The fields therefore come out in their original order, for example "(W1) type 0.5
            // red 1240".
            texts.Reverse();

            char flag = 'C';
            Fenbevia.CadSimpleSkitch basic = new Fenbevia.CadSimpleSkitch();
            this._short_ents.Add(basic.DrawText(texts.Aggregate<string>((p, n) => n = n + " " + p), insert, insert, 2.5, 0.8, flag));
            basic.Commit();
        }

        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair wire = _get_side_wire(side, num);
            string end = "";
            string text = "";
            // A wire that has 孔位 is a parallel-crimped end. Its terminal is the end whose 位置 and
            // 孔位 both match the wire's own, and an alert is shown when neither end matches.
            if (wire.Keys.Contains("孔位"))     //针对并压端子判断端子
            {
                if (wire["位置"] == wire["位置1"] && wire["孔位"] == wire["孔位1"])
                {
                    end = "端子1";
                }
                else if (wire["位置"] == wire["位置2"] && wire["孔位"] == wire["孔位2"])
                {
                    end = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (wire["位置1"] == wire["位置2"])   //通过位置信息来判断端子
            {
                if (wire["位置"] == wire["位置1"] && !wire.Keys.Contains("孔位1"))
                {
                    end = "端子1";
                }
                else if (wire["位置"] == wire["位置2"] && !wire.Keys.Contains("孔位2"))
                {
                    end = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            //对端子不等长的特殊处理
            else if (wire["位置"] == wire["位置1"])
            {
                end = "端子1";
            }
            else if (wire["位置"] == wire["位置2"])
            {
                end = "端子2";
            }
            else if (_leftByPass != null && wire["线号"] != _leftByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            else if (_rightByPass != null && wire["线号"] != _rightByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }

            // The label is the value of the chosen terminal field, and "?" is shown when that
            // lookup gives an empty string.
            List<string> texts = wire ^ new string[] { end };
            text = texts[0];
            if (text == "")
            {
                text = "?";
            }
            char flag = 'C';
            Fenbevia.CadSimpleSkitch basic = new Fenbevia.CadSimpleSkitch();
            this._short_ents.Add(basic.DrawText(text, insert, insert, 2.5, 0.8, flag));
            basic.Commit();
        }

        protected override void _draw_text_above_squre(Point2d insert)
        {
            Fenbevia.CadSimpleSkitch basic = new Fenbevia.CadSimpleSkitch();
            // The label joins 对应簧片 and E1 with "*" and is placed 1 unit above the rectangle's
            // half-height from the centre, not at insert.
            string texts = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"];
            Point2d textInsert = _center + new Vector2d(0, _recSize.Y + 1);
            this._short_ents.Add(basic.DrawText(texts, textInsert, textInsert, 2.5, 0.8, 'c'));
            basic.Commit();
        }
    
        protected override void _draw_text_below_squre(Point2d insert)
        {
            String text = "";
            // The label is the 辅助 value, or empty when the description has none.
            if (shortDescrib.Keys.Contains("辅助"))
            {
                text = shortDescrib["辅助"];
            }
            char flag = 'C';
            Fenbevia.CadSimpleSkitch basic = new Fenbevia.CadSimpleSkitch();
            this._short_ents.Add(basic.DrawText(text, insert, insert, 2.5, 0.8, flag));
            basic.Commit();
        }

        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair wire = _get_side_wire(side, num);
            List<string> texts = wire ^ (new string[] { "线号" });
            string text = "";
            if (texts[0] != "")
            {
                // The card number comes from the first row of xxfxContent whose 线号 equals this
                // wire's. It stays empty when the wire has no number, no row matches or the row
                // has no 卡号.
                Fenbevia.StringTable cards = xxfxContent^ new Fenbevia.StringPair( new string[] { "线号" }, new string[] { texts[0] });
                if (cards.Count() > 0)
                {
                    if (cards[0].Keys.Contains("卡号") && cards[0]["卡号"] != "")
                    {
                        text = cards[0]["卡号"].ToString();
                    }
                }
            }

            char flag;
            // Left-side text is right-aligned and right-side text is left-aligned, so each label
            // sits outward from its lead end.
            if (side == "left")
            {
                flag = 'R';
            }
            else
            {
                flag = 'L';
            }
            Fenbevia.CadSimpleSkitch basic = new Fenbevia.CadSimpleSkitch();
            this._short_ents.Add(basic.DrawText(text, insert, insert, 2.5, 0.8, flag));
            basic.Commit();
        }

        public override void Pack()
        {
            List<List<ObjectId>> entityGroups = new List<List<ObjectId>>();
            // The short point's own entities form the only group packed into this inner frame.
            entityGroups.Add(_short_ents);

            Dictionary<string, string> outfram = new Dictionary<string, string>();
            if (tilesContent != null)
            {
                string codeHead = "";
                string codeEnd = "";
                if (tilesContent.Keys.Contains("线束编号") && tilesContent["线束编号"]!="")
                {
                    codeHead = tilesContent["线束编号"];
                }
                if (tilesContent.Keys.Contains("线束名称") && tilesContent["线束名称"] != "")
                {
                    codeEnd = tilesContent["线束名称"];
                }
                // The harness type joins the code and the name with a space. With only a code of
                // H1 present, it becomes "H1 ".
                string code = codeHead + " " + codeEnd;
                outfram.Add("线束型号", code);
                if (tilesContent.Keys.Contains("版本") && tilesContent["版本"] != "")
                {
                    string version = tilesContent["版本"];
                    outfram.Add("版本", version);
                }
                if (tilesContent.Keys.Contains("图号") && tilesContent["图号"] != "")
                {
                    string pic = tilesContent["图号"];
                    outfram.Add("图号", pic);
                }

            }
            // The page number is this cut's running number and the total is allcuts, both set by
            // AllShortCutIxnotix.Draw before drawing.
            if (curshortnum.ToString() != "")
            {
                outfram.Add("页码", curshortnum.ToString());
            }
            if (allcuts.ToString() != "")
            {
                outfram.Add("总页", allcuts.ToString());
            }

            double diameter = 0;
            // The pattern accepts optional signs and digits around at most one dot. Values that
            // fail it are excluded from the diameter sum and trigger an alert.
            Regex isNum = new Regex(@"^[+-]?\d*[.]?\d*$",RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (_leftWire.Count() > 0)
            {
                // Wire numbers are keyed per side from 1 upward, as 左端线号1, 左端线号2 and so on.
                for (int iW = 0; iW < _leftWire.Count(); iW++)
                {
                    if (_leftWire[iW].Keys.Contains("线号") && _leftWire[iW]["线号"] != "")
                    {
                        outfram.Add("左端线号" + (iW + 1).ToString(),_leftWire[iW]["线号"]);
                    }
                    if (_leftWire[iW].Keys.Contains("线径") && _leftWire[iW]["线径"] != "")
                    {
                        string wirdiameter = _leftWire[iW]["线径"];
                        if (isNum.Match(wirdiameter).Success)
                        {
                            diameter += Convert.ToDouble(wirdiameter);
                        }
                        else
                        {
                            Application.ShowAlertDialog(_leftWire[iW]["线号"] + "线号的线径输入非数值类型，可能会造成工艺卡上的线径和不准确，请检查图纸！");
                        }
                    }
                }
            }
            if (_rightWire.Count() > 0)
            {
                for (int iW = 0; iW < _rightWire.Count(); iW++)
                {
                    // Right-side wires are numbered separately from 1 upward, as 右端线号1 and so on,
                    // and their diameters add to the same sum.
                    if (_rightWire[iW].Keys.Contains("线号") && _rightWire[iW]["线号"] != "")
                    {
                        outfram.Add("右端线号" + (iW + 1).ToString(),_rightWire[iW]["线号"]);
                    }
                    if (_rightWire[iW].Keys.Contains("线径") && _rightWire[iW]["线径"] != "")
                    {
                        string wirdiameter = _rightWire[iW]["线径"];
                        if (isNum.Match(wirdiameter).Success)
                        {
                            diameter += Convert.ToDouble(wirdiameter); 
                        }
                        else
                        {
                            Application.ShowAlertDialog(_rightWire[iW]["线号"] + "线号的线径输入非数值类型，可能会造成工艺卡上的线径和不准确，请检查图纸！");
                        }
                    }
                }
            }

            int wiresum = _leftWire.Count() + _rightWire.Count();
            // The short code is the diameter sum, a dash and the wire count on both sides. Left
            // wires of 0.5 and 0.75 with one right wire of 1 give "2.25-3".
            string Dichdiameter = diameter.ToString() + "-" + wiresum.ToString();
            outfram.Add("短路线号", Dichdiameter);

            if (shortDescrib.Keys.Contains("对应簧片") && shortDescrib["对应簧片"] != "")
            {
                string kindW = shortDescrib["对应簧片"];
                outfram.Add("对应簧片", kindW);
            }

            if (shortDescrib.Keys.Contains("辅助") && shortDescrib["辅助"] != "")
            {
                string getSheiht = shortDescrib["辅助"];
                outfram.Add("辅助", getSheiht);
            }

            Fenbevia.StringTable wiresCards = _leftWire + _rightWire;
            // Wires are sorted by diameter, largest first, and a missing or non-numeric diameter
            // counts as 0.
            wiresCards.Sort((Fenbevia.StringPair p, Fenbevia.StringPair q) =>
            {
                double pNum = 0, qNum = 0;
                if (p.Keys.Contains("线径"))
                {
                    string pp = p["线径"];
                    if (pp != "" && isNum.Match(pp).Success)
                    {
                        pNum = Double.Parse(pp);
                    }
                }
                else
                {
                    pNum = 0;
                }

                if (q.Keys.Contains("线径"))
                {
                    string qq = q["线径"];
                    if (qq != "" && isNum.Match(qq).Success)
                    {
                        qNum = Double.Parse(qq);
                    }
                }
                else
                {
                    qNum = 0;
                }

                if (pNum > qNum)
                {
                    return -1;
                }
                else if (qNum > pNum)
                {
                    return 1;
                }
                return 0;
            });
            // The first wire after sorting has the largest diameter, and at least one wire on
            // either side is needed for this index. Its number is used to look up the pull value.
            Fenbevia.StringPair thinwire = wiresCards[0];
            string tensile = "";
            if (thinwire["线号"].ToString() != "")
            {
                // 拉力 is written only when a matching row in xxfxContent has a non-empty value.
                Fenbevia.StringTable cards = xxfxContent^new Fenbevia.StringPair( new string[] { "线号" }, new string[] { thinwire["线号"] });
                if (cards.Count() > 0)
                {
                    if (cards[0].Keys.Contains("拉力") && cards[0]["拉力"] != "")
                    {
                        tensile = cards[0]["拉力"].ToString();
                        outfram.Add("拉力", tensile);
                    }
                }
            }

            outfram.Add("块名", "短路工艺卡内框");
            Fenbevia.EntityPack processCard = new Fenbevia.EntityPack();
            processCard.outFrame = outfram;
            // The inner frame area spans 200 units across and runs from 30.2 to 120 units below
            // the centre.
            processCard.minShift = new Point2d(0, -120);
            processCard.maxShift = new Point2d(200, -30.2);
            processCard.insertPoint = _center;

            if (!processCard.Pack(entityGroups))
            {
                Application.ShowAlertDialog("当前短路点超出短路工艺卡內框，请核查！");
            }
            // The frame id is appended even when packing failed, so the outer packer moves it
            // along with this short point's entities.
            _short_ents.Add(processCard.framObj);
        }
    }
}
