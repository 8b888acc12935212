/*
 * Draws pre-assembly wiring onto a fixture board. ZentadorBoardPrefix.Draw finds which board-route
 * endpoints sit at connector positions of the source drawing, works out a direction for each, and
 * draws one ZentadorBoardConnectorFix per endpoint at its board coordinates. Each connector fix
 * takes the source rows that carry a 线号, optionally parses their colours, and draws two marks per
 * wire: a colour ring to the right of the shift point and a text label to the left.
 * ZentadorBoardWireFix only swaps in its own block name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acad = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices.Core;


namespace Wire
{
    public class ZentadorBoardWireFix : BoardWireFix
    {
        public ZentadorBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            // Uses the 工装预装 block in place of the base block name; everything else comes from
            // BoardWireFix.
            blockName = "工装预装";
        }
    }
    
    public class ZentadorBoardConnectorFix : BoardConnectorFix
    {
        public ZentadorBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent,
               StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }
        protected override void _draw_wire()
        {
            StringTable conn = sourceContent + new StringTable();
            // Rows without a 线号 key are dropped here, so every later conn[i]["线号"] lookup has that
            // key.
            conn.RemoveAll(p => !(p.Keys.Contains("线号")));

            string[] key1 = new string[] { "位置" };
            StringPair pp = new StringPair(key1, new string[] { gx });
            conn = conn ^ pp;

            // Colour parsing runs only when a colour dictionary is set. Rows with an empty 颜色 are
            // left as they are, and their 线号 values are gathered, space-separated, into one alert;
            // for example, wires W3 and W7 give "W3 W7 ".
            String emptyCode = "";
            if (colorDict != null)
            {
                WireColor wco = new WireColor(colorDict);
                for (int i = 0; i < conn.Count; i++)
                {
                    if (conn[i]["颜色"] != "")
                    {
                        // The row is replaced by the record WireColor.RecordColorParse returns for
                        // it.
                        conn[i] = wco.RecordColorParse(conn[i]);
                    }
                    else
                    {
                        emptyCode += conn[i]["线号"] + " ";
                    }
                }
                if (emptyCode != "")
                {
                    Acad.Core.Application.ShowAlertDialog("图纸上\"" + emptyCode + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // The rows are walked twice. The first pass draws colour rings 2.5 units right of
            // _shift; the second draws text 2 units left of it, with the colour dictionary, title
            // fields and curys set. Each wire therefore adds two WireFix objects to _wires and
            // their entities to entitys.
            foreach (StringPair v in conn)
            {
                WireFix ww = new BoardWireFix(v, _shift + new Vector3d(2.5, 0, 0));
                ww.DrawSeHuan();
                _wires.Add(ww);
                entitys.AddRange(ww.entitys);
            }
            foreach (StringPair v in conn)
            {
                WireFix ww = new BoardWireFix(v, _shift + new Vector3d(-2, 0, 0));
                ww.colorDict = colorDict;
                (ww as BoardWireFix).tilesContent = tilesContent;
                ww.curys = curys;
                ww.DrawText();
                _wires.Add(ww);
                entitys.AddRange(ww.entitys);
            }
        }
    }

    public class ZentadorBoardPrefix : BoardPrefix
    {
        public ZentadorBoardPrefix()
        {
        }
        
        public override void Draw()
        {
            // Positions of the source rows whose 块名 is 连接器 or 虚拟连接器; only board endpoints at these
            // positions get a connector drawing.
            List<String> connCode = new List<String>();
            foreach (StringPair sc in sourceContent)
                if (sc.Keys.Contains("块名"))
                    if (sc["块名"] == "连接器" || sc["块名"] == "虚拟连接器")
                        if (sc.Keys.Contains("位置"))
                            connCode.Add(sc["位置"]);

            connCode.Distinct();

            // Holds one record per matched endpoint with its 位置 and board X/Y coordinates. 方向 is
            // added when the row also has the other end's position.
            StringTable common = new StringTable();
            if (boardContent.Count() > 0)
                foreach (StringPair sp in boardContent)
                {
                    // With several board rows, each row yields at most one record, and the start
                    // end wins when both ends are connectors. With a single row, both ends may
                    // each yield a record.
                    if (boardContent.Count() > 1)
                    {
                        if (sp.Keys.Contains("起点位置") && connCode.Contains(sp["起点位置"]))
                        {
                            StringPair n = new StringPair();
                            n.Add("位置", sp["起点位置"]);
                            n.Add("X坐标", sp["起点X坐标"]);
                            n.Add("Y坐标", sp["起点Y坐标"]);
                            if (sp.Keys.Contains("终点位置"))
                            {
                                // Double.Parse throws on text that is not a number, so one bad
                                // coordinate ends the whole draw.
                                Point2d p = new Point2d(Double.Parse(n["X坐标"]), Double.Parse(n["Y坐标"]));
                                Point2d p1 = new Point2d(Double.Parse(sp["终点X坐标"]), Double.Parse(sp["终点Y坐标"]));
                                // The direction comes from the vector pointing from the far end to
                                // this end. The larger of |X| and |Y| picks the axis, with ties
                                // going to the vertical one, and the sign picks the side. For
                                // example, this end (10, 0) and far end (0, 3) give (10, -3), so
                                // 右; (5, -5) is a tie and gives 下.
                                Vector2d v = p - p1;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        n.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        n.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n.Add("方向", "下");
                                    }
                                }
                            }

                            common.Add(n);
                        }
                        else if (sp.Keys.Contains("终点位置") && connCode.Contains(sp["终点位置"]))
                        {
                            StringPair n = new StringPair();
                            n.Add("位置", sp["终点位置"]);
                            n.Add("X坐标", sp["终点X坐标"]);
                            n.Add("Y坐标", sp["终点Y坐标"]);
                            if (sp.Keys.Contains("起点位置"))
                            {
                                // Same direction rule as for a start end, using the vector from
                                // the start point to this end point.
                                Point2d p = new Point2d(Double.Parse(n["X坐标"]), Double.Parse(n["Y坐标"]));
                                Point2d p1 = new Point2d(Double.Parse(sp["起点X坐标"]), Double.Parse(sp["起点Y坐标"]));
                                Vector2d v = p - p1;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        n.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        n.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n.Add("方向", "下");
                                    }
                                }
                            }

                            common.Add(n);
                        }
                    }
                    else
                    {
                        // A single board row is checked at both ends independently. A route
                        // between two connectors gives two records with opposite directions,
                        // unless both ends coincide, in which case both get 下.
                        if (sp.Keys.Contains("起点位置") && connCode.Contains(sp["起点位置"]))
                        {
                            StringPair n = new StringPair();
                            n.Add("位置", sp["起点位置"]);
                            n.Add("X坐标", sp["起点X坐标"]);
                            n.Add("Y坐标", sp["起点Y坐标"]);
                            if (sp.Keys.Contains("终点位置"))
                            {
                                Point2d p = new Point2d(Double.Parse(n["X坐标"]), Double.Parse(n["Y坐标"]));
                                Point2d p1 = new Point2d(Double.Parse(sp["终点X坐标"]), Double.Parse(sp["终点Y坐标"]));
                                Vector2d v = p - p1;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        n.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        n.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n.Add("方向", "下");
                                    }
                                }
                            }

                            common.Add(n);
                        }
                        if (sp.Keys.Contains("终点位置") && connCode.Contains(sp["终点位置"]))
                        {
                            StringPair n = new StringPair();
                            n.Add("位置", sp["终点位置"]);
                            n.Add("X坐标", sp["终点X坐标"]);
                            n.Add("Y坐标", sp["终点Y坐标"]);
                            if (sp.Keys.Contains("起点位置"))
                            {
                                Point2d p = new Point2d(Double.Parse(n["X坐标"]), Double.Parse(n["Y坐标"]));
                                Point2d p1 = new Point2d(Double.Parse(sp["起点X坐标"]), Double.Parse(sp["起点Y坐标"]));
                                Vector2d v = p - p1;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        n.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        n.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n.Add("方向", "下");
                                    }
                                }
                            }

                            common.Add(n);
                        }
                    }
                    
                }

            // An empty result, including the case of an empty boardContent, stops with an
            // exception before any connector is drawn.
            if (common.Count() == 0) throw new SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");

            foreach (StringPair c in common)
            {
                // Each connector fix gets an empty work code, the endpoint's position, and the
                // board coordinates as its start point. 方向 is passed as dic only when present and
                // non-empty.
                ZentadorBoardConnectorFix bc = new ZentadorBoardConnectorFix("", c["位置"],
                    sourceContent, tilesContent,
                    new Point3d(Double.Parse(c["X坐标"]), Double.Parse(c["Y坐标"]), 0)
                    , allDwg);
                bc.colorDict = colorDict;
                bc.tilesContent = tilesContent;
                bc.curys = curys;
                if (c.Keys.Contains("方向"))
                    if (c["方向"] != "")
                        bc.dic = c["方向"];
                bc.Draw();
            }
        }
        
    }

    
}
