/*
 * Builds the pre-assembly drawing for a whole tooling board by matching connector positions in the
 * source drawing against the start and end positions listed in the board rows. Draw first collects
 * the positions of connector and virtual-connector blocks from sourceContent. It then walks
 * boardContent and turns each matching row end into an insertion point with board coordinates and,
 * when the row names both ends, a direction word. If no position is shared it throws before
 * drawing anything. Otherwise each insertion point gets its own ThBoardConnectorFix, which is
 * given the board's colorDict, tilesContent and curys before its Draw is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

using Fenbevia;

namespace Wire
{
    // 工装板信息结构体
    //       |起点位置|终点位置| 起点X坐标 |起点Y坐标 | 终点X坐标   |终点Y坐标  |
    // 0     |   (空) |   M    | 143.054   |332.347   | 151.1435    |338.847    |
    // 1     |  F     |   (空) | 138.3437  |325.43    | 142.9537    | 332.48    |

    public class ThBoardPrefix : BoardPrefix
    {
        /// <summary>
        /// Adds no state of its own. sourceContent, boardContent, tilesContent, colorDict, curys
        /// and allDwg used by Draw are inherited, not set here.
        /// </summary>
        public ThBoardPrefix() : base() { }

        /// <summary>
        /// 负责整工装板预装图的绘制
        /// </summary>
        public override void Draw()
        {
            //处理板数据，生成一个需要插入内容的列表
            List<string> Loc = new List<string>();
            // Collects the positions of real and virtual connectors in the source drawing. Rows
            // without a block name or position are ignored.
            foreach (StringPair p in sourceContent)
            {
                if (p.Keys.Contains("块名"))
                {
                    if (p["块名"] == "连接器" || p["块名"] == "虚拟连接器")
                    {
                        if (p.Keys.Contains("位置"))
                        {
                            Loc.Add(p["位置"]);
                        }
                    }
                }
            }
            Loc.Distinct();

            //处理板数据，生成一个列表，包含需要处理的内容及其方向(先获取关系数据)
            StringTable result = new StringTable();
            // Each board row links a start and an end position. When either end matches a
            // connector position, that end becomes an insertion point, with a direction taken from
            // its offset to the other end.
            if (boardContent.Count() > 0)
            {
                // Rows are string maps, so coordinates stay as text until they are parsed for the
                // direction test or for the insertion point.
                foreach (StringPair p in boardContent)
                {
                    // With more than one row, a row yields at most one point, and the start end
                    // wins if both match. A lone row can yield both ends.
                    if (boardContent.Count() > 1)
                    {
                        // Matching is exact string equality against the collected positions, so a
                        // position spelled differently on the board, even by spacing or case, will
                        // not match.
                        if (p.Keys.Contains("起点位置") && Loc.Contains(p["起点位置"]))
                        {
                            var temp = new StringPair();
                            temp.Add("位置", p["起点位置"]);
                            // The insertion point takes the board's coordinates for the matched
                            // end, not the connector's location in the source drawing.
                            temp.Add("X坐标", p["起点X坐标"]);
                            temp.Add("Y坐标", p["起点Y坐标"]);
                            // A row without an other-end position still yields a point, but with
                            // no 方向 entry, so that connector later keeps its default layout.
                            if (p.Keys.Contains("终点位置"))
                            {
                                // double.Parse uses the current culture and throws on a
                                // non-numeric coordinate, which stops the whole board.
                                var start = new Point2d(double.Parse(temp["X坐标"]), double.Parse(temp["Y坐标"]));
                                var end = new Point2d(double.Parse(p["终点X坐标"]), double.Parse(p["终点Y坐标"]));
                                // Example: start (143.054, 332.347), end (151.1435, 338.847) gives
                                // d = (-8.0895, -6.5). |X| is larger and X is negative, so the
                                // direction is 左.
                                var d = start - end;
                                // The larger axis decides. A tie goes to the vertical branch, and
                                // a zero offset gives 下.
                                if (Math.Abs(d.X) > Math.Abs(d.Y))
                                {
                                    if (d.X > 0)
                                    {
                                        temp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (d.Y > 0)
                                    {
                                        temp.Add("方向", "上");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "下");
                                    }
                                }
                            }
                            result.Add(temp);
                        }
                        else if (p.Keys.Contains("终点位置") && Loc.Contains(p["终点位置"]))
                        {
                            var temp = new StringPair();
                            temp.Add("位置", p["终点位置"]);
                            temp.Add("X坐标", p["终点X坐标"]);
                            temp.Add("Y坐标", p["终点Y坐标"]);
                            if (p.Keys.Contains("起点位置"))
                            {
                                var end = new Point2d(double.Parse(temp["X坐标"]), double.Parse(temp["Y坐标"]));
                                var start = new Point2d(double.Parse(p["起点X坐标"]), double.Parse(p["起点Y坐标"]));
                                // The offset is again the matched point minus the other end, so
                                // the label says on which side of the other end the connector
                                // sits. Example: matched end (10, 0) and start (4, 2) give d = (6,
                                // -2). |X| is larger and X is positive, so the direction is 右.
                                var d = end - start;
                                if (Math.Abs(d.X) > Math.Abs(d.Y))
                                {
                                    if (d.X > 0)
                                    {
                                        temp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (d.Y > 0)
                                    {
                                        temp.Add("方向", "上");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "下");
                                    }
                                }
                            }
                            result.Add(temp);
                        }
                    }
                    else
                    {
                        // Only a board with exactly one row takes this path.
                        if (p.Keys.Contains("起点位置") && Loc.Contains(p["起点位置"]))
                        {
                            var temp = new StringPair();
                            temp.Add("位置", p["起点位置"]);
                            temp.Add("X坐标", p["起点X坐标"]);
                            temp.Add("Y坐标", p["起点Y坐标"]);
                            if (p.Keys.Contains("终点位置"))
                            {
                                // Same rule as the multi-row start branch: the offset is the
                                // matched start minus the end.
                                var start = new Point2d(double.Parse(temp["X坐标"]), double.Parse(temp["Y坐标"]));
                                var end = new Point2d(double.Parse(p["终点X坐标"]), double.Parse(p["终点Y坐标"]));
                                var d = start - end;
                                if (Math.Abs(d.X) > Math.Abs(d.Y))
                                {
                                    if (d.X > 0)
                                    {
                                        temp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (d.Y > 0)
                                    {
                                        temp.Add("方向", "上");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "下");
                                    }
                                }
                            }
                            result.Add(temp);
                        }
                        // A plain if rather than else-if lets both ends of the lone row be added.
                        // When both match, their offsets are negatives of each other, so they get
                        // opposite labels. For example, d = (3, 3) gives 上 and d = (-3, -3) gives
                        // 下. A zero offset is the exception and labels both ends 下.
                        if (p.Keys.Contains("终点位置") && Loc.Contains(p["终点位置"]))
                        {
                            var temp = new StringPair();
                            temp.Add("位置", p["终点位置"]);
                            temp.Add("X坐标", p["终点X坐标"]);
                            temp.Add("Y坐标", p["终点Y坐标"]);
                            if (p.Keys.Contains("起点位置"))
                            {
                                var end = new Point2d(double.Parse(temp["X坐标"]), double.Parse(temp["Y坐标"]));
                                var start = new Point2d(double.Parse(p["起点X坐标"]), double.Parse(p["起点Y坐标"]));
                                var d = end - start;
                                if (Math.Abs(d.X) > Math.Abs(d.Y))
                                {
                                    if (d.X > 0)
                                    {
                                        temp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (d.Y > 0)
                                    {
                                        temp.Add("方向", "上");
                                    }
                                    else
                                    {
                                        temp.Add("方向", "下");
                                    }
                                }
                            }
                            result.Add(temp);
                        }
                    }
                }
            }
            // No shared position means the board was not made from this drawing, so abort before
            // anything is drawn.
            if (result.Count() == 0)
            {
                // An empty boardContent also ends here, since result is filled only inside the row
                // loop.
                throw new System.SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }

            //绘制图形 并移动连接器到工装板上
            foreach (StringPair p in result)
            {
                // One connector is drawn per matched point, placed at the board coordinates.
                var cnt = new ThBoardConnectorFix("", p["位置"], sourceContent, tilesContent,
                                                new Point3d(double.Parse(p["X坐标"]), double.Parse(p["Y坐标"]), 0), allDwg);

                #region 设置线颜色

                // These are set after construction and before Draw, so the connector draws with
                // the board's colorDict, tilesContent and curys. tilesContent is assigned again
                // even though the constructor already received it.
                cnt.colorDict = colorDict;
                cnt.tilesContent = tilesContent;
                cnt.curys = curys;

                #endregion


                //如果方向为空则不进行处理，启用默认的生成参数（包含了方向）
                cnt.basePoint = new Point3d(Convert.ToDouble(p["X坐标"]), Convert.ToDouble(p["Y坐标"]), 0); //添加针对板的基点
                // Without a direction the connector keeps its default layout.
                if (p.Keys.Contains("方向") && p["方向"] != "")
                {
                    // Only 右, 左, 上 or 下 can reach here, since those are the only values the row
                    // loop writes under 方向.
                    cnt.dic = p["方向"];
                }               
                // Connectors are drawn one at a time in result order, which follows the order of
                // rows in boardContent and, within a lone row, puts the start end before the end.
                cnt.Draw();
            }
        }
    }
}
