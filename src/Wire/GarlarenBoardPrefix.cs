/*
 * Matches the connector positions of a drawing against the endpoints of board rows, then draws one
 * connector for each match at the board's coordinates. First the positions of source rows whose 块名
 * is 连接器 or 虚拟连接器 are collected. Then each row of boardContent is turned into records holding a
 * position, X and Y coordinates, and, when the row also names its opposite end, a 方向 taken from
 * the larger axis of the vector between the two ends. If no record results, Draw throws; otherwise
 * each record becomes a GarlarenBoardConnectorFix that receives this object's shared content and
 * is drawn at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 工装板预装项目入口,主要负责分配生成工装图的连接器列表
    /// </summary>
    public class GarlarenBoardPrefix : BoardPrefix
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GarlarenBoardPrefix():base()
        {
        }
        /// <summary>
        /// 绘图
        /// </summary>
        public override void Draw()
        {
            //连接器属性列表处理
            List<string> Component = new List<string>();
            // Collects the distinct positions of real and virtual connectors, first seen first.
            // Duplicates are already skipped here.
            foreach (var connector in sourceContent)
            {
                // Rows without a 块名 key are skipped before the key is read, so other kinds of row
                // in sourceContent may lack it.
                if (connector.Keys.Contains("块名"))
                {
                    // Positions are compared as exact strings by List.Contains, so "A1" and "A1 "
                    // count as two different positions, both here and in the later matching.
                    if ((connector["块名"] == "连接器" || connector["块名"] == "虚拟连接器") && connector.Keys.Contains("位置") && !Component.Contains(connector["位置"]))
                    {
                        Component.Add(connector["位置"]);
                    }
                }
            }
            Component.Distinct();
            //工装板连接器属性与框内连接器属性求交
            var pt = new StringTable();
            // With no board rows the loop is skipped, pt stays empty and the exception below is
            // thrown.
            if (boardContent.Count() > 0)
            {
                foreach (var s in boardContent)
                {
                    // When there are several board rows, each row contributes at most one
                    // endpoint, with the start position checked first. A single row may contribute
                    // both ends.
                    if (boardContent.Count() > 1)
                    {
                        // Only the position key is checked; the start X and Y keys are read as if
                        // they are always present alongside it.
                        if (s.Keys.Contains("起点位置") && Component.Contains(s["起点位置"]))
                        {
                            var newsps = new StringPair();
                            newsps.Add("位置", s["起点位置"]);
                            newsps.Add("X坐标", s["起点X坐标"]);
                            newsps.Add("Y坐标", s["起点Y坐标"]);
                            // A direction needs the opposite end; without 终点位置 the record is still
                            // added, holding only position and coordinates.
                            if (s.Keys.Contains("终点位置"))
                            {
                                // The direction says which way this end lies relative to the other
                                // end. Example: start (10,0) and end (0,0) gives dist.X of 10,
                                // which is "右".
                                Point2d start = new Point2d(double.Parse(newsps["X坐标"]), double.Parse(newsps["Y坐标"]));
                                // double.Parse uses the current culture and throws FormatException
                                // on text that is not a number, which stops Draw before any
                                // connector is drawn.
                                Point2d end = new Point2d(double.Parse(s["终点X坐标"]), double.Parse(s["终点Y坐标"]));
                                Vector2d dist = start - end;
                                // Ties, including equal points, fall to the vertical branch; a
                                // zero Y then gives "下".
                                if (Math.Abs(dist.X) > Math.Abs(dist.Y))
                                {
                                    // X decides only when |X| is strictly greater than |Y|, so X
                                    // cannot be zero here and 左 always means a strictly negative
                                    // X.
                                    if (dist.X > 0)
                                    {
                                        newsps.Add("方向", "右");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    // Here Y decides; for example start (1,4) and end (0,0) give
                                    // dist (1,4), 1 is not greater than 4, and Y is positive, so
                                    // 方向 is 上.
                                    if (dist.Y > 0)
                                    {
                                        newsps.Add("方向", "上");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "下");
                                    }

                                }
                            }
                            pt.Add(newsps);
                        }
                        else if (s.Keys.Contains("终点位置") && Component.Contains(s["终点位置"]))
                        {
                            // This branch runs only when the start did not match, so a row with
                            // both ends on the drawing yields just its start in the multi-row
                            // case.
                            var newsps = new StringPair();
                            newsps.Add("位置", s["终点位置"]);
                            newsps.Add("X坐标", s["终点X坐标"]);
                            newsps.Add("Y坐标", s["终点Y坐标"]);
                            if (s.Keys.Contains("起点位置"))
                            {
                                Point2d end = new Point2d(double.Parse(newsps["X坐标"]), double.Parse(newsps["Y坐标"]));
                                Point2d start = new Point2d(double.Parse(s["起点X坐标"]), double.Parse(s["起点Y坐标"]));
                                // The subtraction is reversed, so 方向 gives the end's side relative
                                // to the start; for example end (0,5) and start (0,0) give dist
                                // (0,5), X does not dominate and Y is positive, so 上.
                                Vector2d dist = end - start;
                                if (Math.Abs(dist.X) > Math.Abs(dist.Y))
                                {
                                    if (dist.X > 0)
                                    {
                                        newsps.Add("方向", "右");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (dist.Y > 0)
                                    {
                                        newsps.Add("方向", "上");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "下");
                                    }

                                }
                            }

                            pt.Add(newsps);
                        }
                    }
                    else
                    {
                        // With a single board row both ends are tested on their own, so pt can
                        // hold two records for that row, the start first.
                        if (s.Keys.Contains("起点位置") && Component.Contains(s["起点位置"]))
                        {
                            var newsps = new StringPair();
                            newsps.Add("位置", s["起点位置"]);
                            newsps.Add("X坐标", s["起点X坐标"]);
                            newsps.Add("Y坐标", s["起点Y坐标"]);
                            if (s.Keys.Contains("终点位置"))
                            {
                                Point2d start = new Point2d(double.Parse(newsps["X坐标"]), double.Parse(newsps["Y坐标"]));
                                Point2d end = new Point2d(double.Parse(s["终点X坐标"]), double.Parse(s["终点Y坐标"]));
                                Vector2d dist = start - end;
                                if (Math.Abs(dist.X) > Math.Abs(dist.Y))
                                {
                                    if (dist.X > 0)
                                    {
                                        newsps.Add("方向", "右");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (dist.Y > 0)
                                    {
                                        newsps.Add("方向", "上");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "下");
                                    }

                                }
                            }
                            pt.Add(newsps);
                        }
                        if (s.Keys.Contains("终点位置") && Component.Contains(s["终点位置"]))
                        {
                            var newsps = new StringPair();
                            newsps.Add("位置", s["终点位置"]);
                            newsps.Add("X坐标", s["终点X坐标"]);
                            newsps.Add("Y坐标", s["终点Y坐标"]);
                            if (s.Keys.Contains("起点位置"))
                            {
                                Point2d end = new Point2d(double.Parse(newsps["X坐标"]), double.Parse(newsps["Y坐标"]));
                                Point2d start = new Point2d(double.Parse(s["起点X坐标"]), double.Parse(s["起点Y坐标"]));
                                // The same rule applies as above; for example end (-3,1) and start
                                // (0,0) give dist (-3,1), |-3| is greater than |1| and X is
                                // negative, so 方向 is 左.
                                Vector2d dist = end - start;
                                if (Math.Abs(dist.X) > Math.Abs(dist.Y))
                                {
                                    if (dist.X > 0)
                                    {
                                        newsps.Add("方向", "右");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "左");
                                    }

                                }
                                else
                                {
                                    if (dist.Y > 0)
                                    {
                                        newsps.Add("方向", "上");
                                    }
                                    else
                                    {
                                        newsps.Add("方向", "下");
                                    }

                                }
                            }

                            pt.Add(newsps);

                        }
                    }

                }
            }

            // An empty result means the board and the drawing share no connector position, so
            // nothing can be placed.
            if (pt.Count() == 0)
            {
                // The message asks the user to confirm that the chosen board was generated from
                // the chosen drawing; no connector has been created before this check.
                throw new System.SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }
            else
            {
                // Records are drawn in the order they were added: board rows in sequence, and
                // within a single row the start before the end.
                foreach (var row in pt)
                {
                    // The coordinates are parsed twice, once for StartPoint and once for
                    // basePoint, so both point to the same location.
                    var comp = new GarlarenBoardConnectorFix("", row["位置"], sourceContent, tilesContent, new Point3d(Double.Parse(row["X坐标"]), Double.Parse(row["Y坐标"]), 0), allDwg)
                    {
                        // Every connector is given the same colorDict, tilesContent and curys as
                        // this object, with tilesContent passed both to the constructor and
                        // through this initializer.
                        colorDict = colorDict,
                        tilesContent = tilesContent,
                        curys = curys,
                        basePoint = new Point3d(Convert.ToDouble(row["X坐标"]), Convert.ToDouble(row["Y坐标"]), 0)
                    };
                    // Rows without an opposite end have no 方向, which leaves comp.dic at its
                    // default value.
                    if (row.Keys.Contains("方向") && row["方向"] != "")
                    {
                        // An empty 方向 string is treated the same as a missing one, so comp.dic is
                        // set only for a real direction label.
                        comp.dic = row["方向"];
                    }
                    // Each connector is drawn as soon as it is built; nothing here catches an
                    // exception from Draw, so a failure leaves the remaining records undrawn.
                    comp.Draw();
                }
            }

        }
    }



}
