/*
 * Places connector drawings on a board by matching the board's wire endpoints against connector
 * positions in the source drawing. Draw first collects the 位置 values of 连接器 and 虚拟连接器 entries from
 * sourceContent, then scans boardContent for rows whose start or end position is among them. Each
 * match becomes a small record of position, coordinates and, when the other end is known, a
 * direction. Each record then drives one IxnotixBoardConnectorFix, which receives the shared
 * colour, tile and curys state from this instance before its own Draw runs. If nothing matches,
 * Draw throws before anything is placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Colors;
using Fenbevia;

using System.Runtime.Remoting.Messaging;

using Autodesk.AutoCAD.GraphicsInterface;
using System.Xml.Linq;
using Aspose.Cells;

namespace Wire
{
    /// <summary>
    /// A BoardPrefix whose only addition is Draw; sourceContent, boardContent, tilesContent,
    /// colorDict, curys and allDwg are not declared here, so they come from the base class and must
    /// be filled before Draw is called.
    /// </summary>
    public class IxnotixBoardPrefix : BoardPrefix
    {
        /// <summary>
        /// Adds no setup of its own beyond the base constructor.
        /// </summary>
        public IxnotixBoardPrefix()
            : base()
        {
        }

        /// <summary>
        /// Builds the list of matched endpoints first and draws only after the whole board has been
        /// scanned, so a board with no match draws nothing at all.
        /// </summary>
        public override void Draw()
        {
            // Holds the connector positions as plain strings, so matching is exact text equality:
            // positions that differ only in case or spacing do not match.
            List<string> boardposit = new List<string>();

            // Collect the positions of real and virtual connectors from the source drawing; only
            // board endpoints at these positions receive a drawing.
            foreach (var p in this.sourceContent)
            {
                // Entries without a 块名 key are skipped rather than treated as connectors.
                if (p.Keys.Contains("块名"))
                {
                    if (p["块名"] == "连接器" || p["块名"] == "虚拟连接器")
                    {
                        if (p.Keys.Contains("位置"))
                        {
                            // A connector entry lacking 位置 is skipped silently and cannot be
                            // matched later.
                            boardposit.Add(p["位置"]);
                        }
                    }
                }
            }

            // Distinct returns a new sequence that is thrown away here, so boardposit may still
            // hold duplicate positions; a later Contains check is unaffected by this.
            boardposit.Distinct();
            // Collects one StringPair per matched endpoint, with keys 位置, X坐标, Y坐标 and, only when
            // the row's other end has a position, 方向.
            StringTable sellect_boardcontent = new StringTable();

            // An empty boardContent skips the scan, leaves the collection empty and so reaches the
            // exception below.
            if (boardContent.Count() > 0)
            {
                //BoardContent即是整表内容
                foreach (var p in boardContent)
                {
                    // With more than one board row, an entry whose start position matches does not
                    // check its end position, so it adds at most one placement. With exactly one
                    // row, both ends are tried.
                    if (boardContent.Count() > 1)
                    {
                        // Only 起点位置 is checked for presence; the row is assumed to also carry
                        // 起点X坐标 and 起点Y坐标 whenever it has a start position.
                        if (p.Keys.Contains("起点位置") && boardposit.Contains(p["起点位置"]))
                        {
                            var pdict = new StringPair();
                            pdict.Add("位置", p["起点位置"]);
                            // Coordinates stay as text here and are parsed later with
                            // double.Parse, which throws FormatException on text that is not a
                            // number in the current culture.
                            pdict.Add("X坐标", p["起点X坐标"]);
                            pdict.Add("Y坐标", p["起点Y坐标"]);
                            // A row with no 终点位置 gets no 方向 entry, so the later fix keeps its
                            // default direction.
                            if (p.Keys.Contains("终点位置"))
                            {
                                // The direction points from the far end towards this end, along
                                // the larger axis. For example, this end at (100,0) and the far
                                // end at (0,20) give V=(100,-20), so the result is 右. Ties,
                                // including equal points, fall to the vertical branch, where zero
                                // counts as 下.
                                var A = new Point2d(double.Parse(pdict["X坐标"]), double.Parse(pdict["Y坐标"]));
                                var B = new Point2d(double.Parse(p["终点X坐标"]), double.Parse(p["终点Y坐标"]));
                                // Subtracting two Point2d values gives a Vector2d from B to A, so
                                // V points from the far end to this end.
                                var V = A - B;
                                if (Math.Abs(V.X) > Math.Abs(V.Y))
                                {
                                    if (V.X > 0)
                                    {
                                        pdict.Add("方向", "右");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (V.Y > 0)
                                    {
                                        pdict.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "下");
                                    }
                                }
                            }
                            sellect_boardcontent.Add(pdict);
                        }
                        else if (p.Keys.Contains("终点位置") && boardposit.Contains(p["终点位置"]))
                        {
                            var pdict = new StringPair();
                            pdict.Add("位置", p["终点位置"]);
                            pdict.Add("X坐标", p["终点X坐标"]);
                            pdict.Add("Y坐标", p["终点Y坐标"]);
                            if (p.Keys.Contains("起点位置"))
                            {
                                // Same rule with the roles swapped: A is the end point and B the
                                // start. For example, start (0,0) and end (0,50) give V=(0,50), so
                                // the result is 上.
                                var A = new Point2d(double.Parse(pdict["X坐标"]), double.Parse(pdict["Y坐标"]));
                                var B = new Point2d(double.Parse(p["起点X坐标"]), double.Parse(p["起点Y坐标"]));
                                var V = A - B;
                                if (Math.Abs(V.X) > Math.Abs(V.Y))
                                {
                                    if (V.X > 0)
                                    {
                                        pdict.Add("方向", "右");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (V.Y > 0)
                                    {
                                        pdict.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "下");
                                    }
                                }
                            }
                            sellect_boardcontent.Add(pdict);
                        }
                    }
                    else
                    {
                        // With a single row the two checks are independent, so both ends can
                        // match. For example, start (0,0) and end (10,0) give 左 for the start and
                        // 右 for the end.
                        if (p.Keys.Contains("起点位置") && boardposit.Contains(p["起点位置"]))
                        {
                            var pdict = new StringPair();
                            pdict.Add("位置", p["起点位置"]);
                            pdict.Add("X坐标", p["起点X坐标"]);
                            pdict.Add("Y坐标", p["起点Y坐标"]);
                            if (p.Keys.Contains("终点位置"))
                            {
                                var A = new Point2d(double.Parse(pdict["X坐标"]), double.Parse(pdict["Y坐标"]));
                                var B = new Point2d(double.Parse(p["终点X坐标"]), double.Parse(p["终点Y坐标"]));
                                var V = A - B;
                                if (Math.Abs(V.X) > Math.Abs(V.Y))
                                {
                                    if (V.X > 0)
                                    {
                                        pdict.Add("方向", "右");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (V.Y > 0)
                                    {
                                        pdict.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "下");
                                    }
                                }
                            }
                            // The start record is added before the end record, which fixes the
                            // order in which they are drawn.
                            sellect_boardcontent.Add(pdict);
                        }
                        // Needs 终点X坐标 and 终点Y坐标 whenever 终点位置 is present, as the start branch
                        // needs its own coordinates.
                        if (p.Keys.Contains("终点位置") && boardposit.Contains(p["终点位置"]))
                        {
                            var pdict = new StringPair();
                            pdict.Add("位置", p["终点位置"]);
                            pdict.Add("X坐标", p["终点X坐标"]);
                            pdict.Add("Y坐标", p["终点Y坐标"]);
                            if (p.Keys.Contains("起点位置"))
                            {
                                var A = new Point2d(double.Parse(pdict["X坐标"]), double.Parse(pdict["Y坐标"]));
                                var B = new Point2d(double.Parse(p["起点X坐标"]), double.Parse(p["起点Y坐标"]));
                                var V = A - B;
                                if (Math.Abs(V.X) > Math.Abs(V.Y))
                                {
                                    if (V.X > 0)
                                    {
                                        pdict.Add("方向", "右");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (V.Y > 0)
                                    {
                                        pdict.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pdict.Add("方向", "下");
                                    }
                                }
                            }
                            sellect_boardcontent.Add(pdict);
                        }

                    }
                }
            }
            // No shared position means the board was likely not generated from this drawing, so
            // the whole command is aborted.
            if (sellect_boardcontent.Count() == 0)
            {
                // Thrown before any IxnotixBoardConnectorFix is created, so a mismatched board
                // leaves the drawing untouched by this method.
                throw new SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }
            // Records are drawn in the order collected: rows in boardContent order, and within a
            // single row the start before the end.
            foreach (var i in sellect_boardcontent)
            {
                // The board position is passed twice, once as the start point and again as
                // basePoint; the workstation code is empty because board placement does not filter
                // by workstation.
                IxnotixBoardConnectorFix fix = new IxnotixBoardConnectorFix("", i["位置"], this.sourceContent, this.tilesContent, new Point3d(double.Parse(i["X坐标"]), double.Parse(i["Y坐标"]), 0), this.allDwg);
                // These assignments happen after construction and must stay before fix.Draw, which
                // is called at the end of each iteration.
                fix.colorDict = this.colorDict;
                fix.tilesContent = this.tilesContent;
                fix.curys = this.curys;
                // Parses the same two strings as the constructor's point, so basePoint and that
                // point hold the same coordinates.
                fix.basePoint = new Point3d(Convert.ToDouble(i["X坐标"]), Convert.ToDouble(i["Y坐标"]), 0);
                // An empty or missing direction leaves fix.dic at its default.
                if (i.Keys.Contains("方向") && i["方向"] != "")
                {
                    // Only the four values 右, 左, 上 and 下 can reach here, since the scan above
                    // writes no others.
                    fix.dic = i["方向"];
                }
                // There is no catch here, so an exception from one placement leaves the loop and
                // the remaining records are not drawn.
                fix.Draw();
            }
        }
    }
}
