/*
 * Builds the board pre-assembly drawing by finding the connectors that must be threaded onto the
 * board. It collects the 位置 of every 连接器 or 虚拟连接器 record in sourceContent, then walks the start
 * and end positions of each boardContent record and keeps those that also occur in the drawing.
 * Each kept point carries its board X/Y coordinates and, when the record has an opposite end, a 方向
 * taken from the dominant axis between the two ends. Every kept point then becomes a
 * RaldazoBoardConnectorFix, which receives the shared colour, tile and curys settings before being
 * drawn. The method throws if no position is shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;

namespace Wire
{
    /// <summary>
    /// 生成工装板预装图
    /// </summary>
    public class RaldazoBoardPrefix : BoardPrefix
    {


        /// <summary>
        /// Adds no state of its own. Draw reads sourceContent, boardContent, tilesContent, allDwg,
        /// colorDict and curys, none of which are set here, so they must be filled before Draw is
        /// called.
        /// </summary>
        public RaldazoBoardPrefix()
            : base()
        { }
        /// <summary>
        /// 绘制一定穿到工装板上的连接器
        /// </summary>
        public override void Draw()
        {
            // Collects the positions of all connectors and virtual connectors in the source
            // drawing, so they can be matched against board endpoints.
            List<string> listConn = new List<string>();
            foreach(StringPair item in sourceContent)
            {
                // The 块名 key is checked before it is read, so records without it are skipped.
                if(item.Keys.Contains("块名"))
                {
                    if(item["块名"]=="连接器" || item["块名"] == "虚拟连接器")
                    {
                        if(item.Keys.Contains("位置"))
                        {
                            listConn.Add(item["位置"]);
                        }
                    }
                }
            }
            // The Distinct result is discarded; this has no effect on the Contains checks below.
            listConn.Distinct();
            StringTable allConector = new StringTable();
            // With no board records, allConector stays empty and the check after the loop throws.
            if (boardContent.Count() > 0)
            {
                foreach (var item in boardContent)
                {
                    // With more than one board record, each record yields at most one connector,
                    // with the start point taking priority. With a single record, both ends can
                    // yield a connector.
                    if(boardContent.Count()>1)
                    {

                        // Positions match only by exact string equality through List.Contains, so
                        // "A1" and "A1 " count as different positions.
                        if(item.Keys.Contains("起点位置") && listConn.Contains(item["起点位置"]))
                        {
                            StringPair sp = new StringPair();
                            sp.Add("位置", item["起点位置"]);
                            // The X and Y coordinate keys are read without a key check. They are
                            // later parsed with double.Parse, so text that is not a number under
                            // the current culture raises FormatException.
                            sp.Add("X坐标", item["起点X坐标"]);
                            sp.Add("Y坐标", item["起点Y坐标"]);
                            // Without the opposite end, no 方向 is added, and the connector later
                            // keeps its default orientation.
                            if(item.Keys.Contains("终点位置"))
                            {

                                Point2d lcent = new Point2d(double.Parse(sp["X坐标"]), double.Parse(sp["Y坐标"]));
                                Point2d llend= new Point2d(double.Parse(item["终点X坐标"]), double.Parse(item["终点Y坐标"]));
                                // Direction points from the other end towards this connector,
                                // along the larger axis. For example, (100,0) minus (40,10) is
                                // (60,-10), giving 右. A tie between the axes falls to 上 or 下.
                                Vector2d tmp = lcent - llend;
                                if (Math.Abs(tmp.X) > Math.Abs(tmp.Y))
                                {
                                    if (tmp.X > 0)
                                    {
                                        sp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        sp.Add("方向", "左");
                                    }
                                }
                                else if (tmp.Y > 0)
                                {
                                    sp.Add("方向", "上");
                                }
                                else
                                {
                                    sp.Add("方向", "下");
                                }
                            }
                            // Entries are not de-duplicated, so a position found on several board
                            // records is added, and drawn, once per record.
                            allConector.Add(sp);
                        }
                        else if (item.Keys.Contains("终点位置") && listConn.Contains(item["终点位置"]))
                        {
                            // Reached only when the start point did not match. Here the direction
                            // points from the start towards the end connector; for example, end
                            // (0,50) minus start (0,20) is (0,30), giving 上.
                            StringPair sp = new StringPair();
                            sp.Add("位置", item["终点位置"]);
                            sp.Add("X坐标", item["终点X坐标"]);
                            sp.Add("Y坐标", item["终点Y坐标"]);
                            if (item.Keys.Contains("起点位置"))
                            {

                                Point2d lcent = new Point2d(double.Parse(sp["X坐标"]), double.Parse(sp["Y坐标"]));
                                Point2d llend = new Point2d(double.Parse(item["起点X坐标"]), double.Parse(item["起点Y坐标"]));
                                Vector2d tmp = lcent - llend;
                                // Subtracting 0 leaves this test the same as the start-point
                                // branch, so ties still fall to 上 or 下.
                                if (Math.Abs(tmp.X) > (Math.Abs(tmp.Y) - 0))
                                {
                                    if (tmp.X > 0)
                                    {
                                        sp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        sp.Add("方向", "左");
                                    }
                                }
                                else if (tmp.Y > 0)
                                {
                                    sp.Add("方向", "上");
                                }
                                else
                                {
                                    sp.Add("方向", "下");
                                }
                            }
                            allConector.Add(sp);
                        }
                    }
                    else
                    {
                        // In the single-record case the two checks are independent. A record whose
                        // two ends are both connectors yields two entries with opposite
                        // directions; for example, start (0,0) and end (10,0) give 左 for the start
                        // and 右 for the end.
                        if(item.Keys.Contains("起点位置") && listConn.Contains(item["起点位置"]))
                        {
                            StringPair sp = new StringPair();
                            sp.Add("位置", item["起点位置"]);
                            sp.Add("X坐标", item["起点X坐标"]);
                            sp.Add("Y坐标", item["起点Y坐标"]);
                            if(item.Keys.Contains("终点位置"))
                            {
                                Point2d lcent = new Point2d(double.Parse(sp["X坐标"]), double.Parse(sp["Y坐标"]));
                                Point2d llend = new Point2d(double.Parse(item["终点X坐标"]), double.Parse(item["终点Y坐标"]));
                                Vector2d tmp = lcent - llend;
                                if (Math.Abs(tmp.X) > Math.Abs(tmp.Y))
                                {
                                    if (tmp.X > 0)
                                    {
                                        sp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        sp.Add("方向", "左");
                                    }
                                }
                                else if (tmp.Y > 0)
                                {
                                    sp.Add("方向", "上");
                                }
                                else
                                {
                                    sp.Add("方向", "下");
                                }
                            }
                            allConector.Add(sp);
                        }
                        // This is a plain if rather than else if, so the end point is checked even
                        // when the start point already matched.
                        if (item.Keys.Contains("终点位置") && listConn.Contains(item["终点位置"]))
                        {
                            StringPair sp = new StringPair();
                            sp.Add("位置", item["终点位置"]);
                            sp.Add("X坐标", item["终点X坐标"]);
                            sp.Add("Y坐标", item["终点Y坐标"]);
                            if (item.Keys.Contains("起点位置"))
                            {
                                Point2d lcent = new Point2d(double.Parse(sp["X坐标"]), double.Parse(sp["Y坐标"]));
                                Point2d llend = new Point2d(double.Parse(item["起点X坐标"]), double.Parse(item["起点Y坐标"]));
                                Vector2d tmp = lcent - llend;
                                if (Math.Abs(tmp.X) > Math.Abs(tmp.Y))
                                {
                                    if (tmp.X > 0)
                                    {
                                        sp.Add("方向", "右");
                                    }
                                    else
                                    {
                                        sp.Add("方向", "左");
                                    }
                                }
                                else if (tmp.Y > 0)
                                {
                                    sp.Add("方向", "上");
                                }
                                else
                                {
                                    sp.Add("方向", "下");
                                }
                            }
                            allConector.Add(sp);
                        }
                    }
                    
                }
            }
            // No shared position means the board and the drawing do not match, so the method stops
            // before drawing anything.
            if (allConector.Count == 0)
            {
                throw new SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }
            // Connectors are drawn one at a time in the order they were collected, with no overlap
            // or duplicate check between them.
            foreach(var item in allConector)
            {
                // An empty work code is passed; board connectors are located only by position and
                // board coordinates.
                RaldazoBoardConnectorFix _connector = new RaldazoBoardConnectorFix("", item["位置"], sourceContent, tilesContent,
                new Point3d(double.Parse(item["X坐标"]), double.Parse(item["Y坐标"]), 0), allDwg);
                // The shared colour, tile and curys settings are assigned to each connector before
                // its Draw call. tilesContent is both passed to the constructor and assigned again
                // as a property.
                _connector.colorDict = colorDict;
                _connector.tilesContent = tilesContent;
                _connector.curys = curys;
                if(item.Keys.Contains("方向"))
                {
                    // A blank or missing 方向 keeps the connector's default orientation.
                    if((item["方向"]!=""))
                        _connector.dic = item["方向"];
                }

                // Any exception thrown while drawing one connector stops the loop, so the
                // connectors after it are not drawn.
                _connector.Draw();
            }
        }
    }
}
