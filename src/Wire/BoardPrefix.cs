/*
 * Finds connector positions that appear both in the selected source drawing and on the work board,
 * works out which way each board wire leaves that position, and hands each match to a
 * BoardConnectorFix to draw. The constructor loads the data at once: first the selected entities
 * and their attribute rows, then the board rows. Callers then set tilesContent, colorDict and
 * curys before calling Draw, which passes those values on. Draw is virtual, so derived prefix
 * classes can replace the matching and drawing step while reusing the loaded state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class BoardPrefix
    {

        /// <summary>
        /// Attribute rows read from the entities in allDwg. Draw scans them for connector blocks
        /// and also passes them to every BoardConnectorFix it creates.
        /// </summary>
        public StringTable sourceContent
        {
            get;set;
        }

        /// <summary>
        /// Title-block parameter row. Draw hands it to each BoardConnectorFix twice, through the
        /// constructor and again by property.
        /// </summary>
        public StringPair tilesContent
        {
            get;set;
        }

        /// <summary>
        /// Rows carrying an ACI色码值 key, as the callers collect them. Draw copies this table onto
        /// each BoardConnectorFix.
        /// </summary>
        public StringTable colorDict
        {
            get;set;
        }


        /// <summary>
        /// Work-board wire rows holding 起点 and 终点 position and coordinate keys, loaded by
        /// _init_from_board.
        /// </summary>
        public StringTable boardContent
        {
            get; set;
        }

        /// <summary>
        /// Object ids returned by AttribBlock.SelectDwg. The same list feeds sourceContent and each
        /// BoardConnectorFix.
        /// </summary>
        public List<ObjectId> allDwg
        {
            get; set;
        }

        public bool mirror
        {
            get; set;
        }

        /// <summary>
        /// Filled by the download LISP entry point with connector rows that carry a 类型 key.
        /// </summary>
        public StringTable ljqtable
        {
            get; set;
        }

        /// <summary>
        /// Filled by the LISP entry points from CallLisp.GetColor. Draw copies it onto each
        /// BoardConnectorFix.
        /// </summary>
        public string curys
        {
            get; set;
        }

        public string curyztx
        {
            get; set;
        }

        public string companyno
        {
            get; set;
        }

        /// <summary>
        /// Construction does the loading: _init_from_drawing runs first, then _init_from_board. A
        /// new instance therefore already holds the drawing selection and the board rows before any
        /// property is assigned.
        /// </summary>
        public BoardPrefix()
        {
            this._init_from_drawing();
            this._init_from_board();
        }

        public void _init_from_drawing()
        {
            // sourceContent is built from exactly these entities, so the connector search in Draw
            // only sees what this call returns.
            allDwg = AttribBlock.SelectDwg();
            sourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(allDwg));

            mirror = false;
        }

        public void _init_from_board()
        {
            // Replaces any earlier board rows. Draw depends on them, because it throws when no
            // board row shares a position with the drawing.
            boardContent =WorkBoard.WorkBoardInfo();


        }

        public virtual void Draw()
        {


            

            // Collect the 位置 value of each source row whose 块名 is 连接器 or 虚拟连接器. Rows lacking
            // either key are skipped.
            List<string> pwizName = new List<string>();
            foreach (StringPair item in sourceContent)
            {
                if (item.Keys.Contains("块名"))
                {
                    if (item["块名"] == "连接器" || item["块名"] == "虚拟连接器")
                    {
                        if (item.Keys.Contains("位置"))
                        {
                            pwizName.Add(item["位置"]);
                        }
                    }
                }
            }

            pwizName.Distinct();

            // Each row added here carries 位置, X坐标 and Y坐标, plus 方向 when the wire's other end is
            // present. One BoardConnectorFix is drawn per row.
            StringTable posAndDic = new StringTable();
            if (boardContent.Count() > 0)
            {
                foreach (StringPair line in boardContent)
                {
                    // With more than one board row, a wire contributes at most one entry. That
                    // entry is its start when the start position is a connector, otherwise its
                    // end. So a wire joining two connectors yields only its start side.
                    if (boardContent.Count() > 1)
                    {
                        if (line.Keys.Contains("起点位置") && pwizName.Contains(line["起点位置"]))
                        {
                            StringPair vline = new StringPair();
                            vline.Add("位置", line["起点位置"]);
                            // Coordinate keys are read here without a presence check. double.Parse
                            // below throws on text that is not a number, which aborts the whole
                            // Draw.
                            vline.Add("X坐标", line["起点X坐标"]);
                            vline.Add("Y坐标", line["起点Y坐标"]);
                            if (line.Keys.Contains("终点位置"))
                            {
                                // The direction vector is this end minus the other end. Example:
                                // this end (10, 0) and other end (0, 2) give (10, -2). Since |10|
                                // > |-2| and X > 0, 方向 becomes 右. Equal magnitudes fall to the Y
                                // test, and a zero-length wire ends up as 下.
                                Point2d startPosition = new Point2d(double.Parse(vline["X坐标"]), double.Parse(vline["Y坐标"]));
                                Point2d endPosition = new Point2d(double.Parse(line["终点X坐标"]), double.Parse(line["终点Y坐标"]));
                                Vector2d vector = startPosition - endPosition;
                                if (System.Math.Abs(vector.X) > System.Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        vline.Add("方向", "右");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        vline.Add("方向", "上");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "下");
                                    }
                                }
                            }
                            posAndDic.Add(vline);
                        }
                        else if (line.Keys.Contains("终点位置") && pwizName.Contains(line["终点位置"]))
                        {
                            // Mirror of the start case with the roles swapped: the end position
                            // becomes 位置, and the start point is the other end in the vector.
                            StringPair vline = new StringPair();
                            vline.Add("位置", line["终点位置"]);
                            vline.Add("X坐标", line["终点X坐标"]);
                            vline.Add("Y坐标", line["终点Y坐标"]);
                            if (line.Keys.Contains("起点位置"))
                            {
                                Point2d startPosition = new Point2d(double.Parse(vline["X坐标"]), double.Parse(vline["Y坐标"]));
                                Point2d endPosition = new Point2d(double.Parse(line["起点X坐标"]), double.Parse(line["起点Y坐标"]));
                                Vector2d vector = startPosition - endPosition;
                                if (System.Math.Abs(vector.X) > System.Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        vline.Add("方向", "右");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        vline.Add("方向", "上");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "下");
                                    }
                                }
                            }
                            posAndDic.Add(vline);
                        }

                    }
                    else if (boardContent.Count() == 1)
                    {
                        // With a single board row, both ends are tested independently. A wire
                        // whose two ends are both connectors therefore yields two entries, one per
                        // end, each with its own direction.
                        if (line.Keys.Contains("起点位置") && pwizName.Contains(line["起点位置"]))
                        {
                            StringPair vline = new StringPair();
                            vline.Add("位置", line["起点位置"]);
                            vline.Add("X坐标", line["起点X坐标"]);
                            vline.Add("Y坐标", line["起点Y坐标"]);
                            if (line.Keys.Contains("终点位置"))
                            {
                                Point2d startPosition = new Point2d(double.Parse(vline["X坐标"]), double.Parse(vline["Y坐标"]));
                                Point2d endPosition = new Point2d(double.Parse(line["终点X坐标"]), double.Parse(line["终点Y坐标"]));
                                Vector2d vector = startPosition - endPosition;
                                if (System.Math.Abs(vector.X) > System.Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        vline.Add("方向", "右");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        vline.Add("方向", "上");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "下");
                                    }
                                }
                            }
                            posAndDic.Add(vline);
                        }
                        // This is a separate if rather than an else if, which is what lets both
                        // ends of the single wire be added.
                        if (line.Keys.Contains("终点位置") && pwizName.Contains(line["终点位置"]))
                        {
                            StringPair vline = new StringPair();
                            vline.Add("位置", line["终点位置"]);
                            vline.Add("X坐标", line["终点X坐标"]);
                            vline.Add("Y坐标", line["终点Y坐标"]);
                            if (line.Keys.Contains("起点位置"))
                            {
                                Point2d startPosition = new Point2d(double.Parse(vline["X坐标"]), double.Parse(vline["Y坐标"]));
                                Point2d endPosition = new Point2d(double.Parse(line["起点X坐标"]), double.Parse(line["起点Y坐标"]));
                                Vector2d vector = startPosition - endPosition;
                                if (System.Math.Abs(vector.X) > System.Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        vline.Add("方向", "右");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        vline.Add("方向", "上");
                                    }
                                    else
                                    {
                                        vline.Add("方向", "下");
                                    }
                                }
                            }
                            posAndDic.Add(vline);
                        }
                    }
                }
            }


            // An empty result means no connector position in the drawing matched any board end;
            // this includes the case of no board rows at all. The board-prefix LISP entry point
            // catches this exception and shows its message.
            if (posAndDic.Count() == 0)
            {
                throw new SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }
            else
            {
                foreach (StringPair line in posAndDic)
                {
                    // Each connector is placed at the board coordinates with Z fixed at 0.
                    // colorDict, tilesContent and curys must already be set on this instance,
                    // since they are copied onto the new object before its Draw runs.
                    var bci = new BoardConnectorFix("", line["位置"], sourceContent, tilesContent, new Point3d(double.Parse(line["X坐标"]), double.Parse(line["Y坐标"]), 0), allDwg);
                    bci.colorDict = colorDict;
                    bci.tilesContent = tilesContent;
                    bci.curys = curys;
                    // basePoint is taken from the new object's startPoint, so this assignment must
                    // follow the constructor that receives the point.
                    bci.basePoint = bci.startPoint;
                    // When the wire's other end was absent, no 方向 was computed and dic keeps
                    // whatever BoardConnectorFix starts with.
                    if (line.Keys.Contains("方向") && line["方向"] != "")
                    {
                        bci.dic = line["方向"];
                    }

                    bci.Draw();

                }
            }

        }

    }
}
