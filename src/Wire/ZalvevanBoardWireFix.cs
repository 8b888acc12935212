/*
 * Redraws wiring onto a board layout at the positions it shares with the source drawing.
 * ZalvevanBoardPrefix.Draw collects the connector positions named in sourceContent and matches
 * them against the start and end positions of the rows in boardContent. For each match it works
 * out a direction and draws one ZalvevanBoardConnectorFix. That connector's _draw_wire override
 * keeps the sourceContent rows that carry a wire number, narrows them to its own position, and
 * optionally resolves their colours through colorDict. It then draws one BoardWireFix per row at
 * the connector's offset.
 */
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Differs from BoardWireFix only in setting blockName to its own value.
    /// </summary>
    public class ZalvevanBoardWireFix : BoardWireFix
    {
        public ZalvevanBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "工装预装";
        }
    }

    public class ZalvevanBoardConnectorFix : BoardConnectorFix
    {
        public ZalvevanBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, System.Collections.Generic.List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg) { }

        /// <summary>
        /// Builds the wire rows for this connector, warns once about wires with no colour, and
        /// draws every row.
        /// </summary>
        protected override void _draw_wire()
        {
            // Filtering works on cont, which is sourceContent combined with an empty table, and
            // not on sourceContent itself.
            StringTable cont = this.sourceContent + new StringTable();
            // Rows without a 线号 key are dropped, so only wire rows reach the colour and drawing
            // steps.
            cont.RemoveAll(p => !p.Keys.Contains("线号"));

            string[] cols = new string[] { "位置" };
            string[] vals = new string[] { this.gx };

            StringPair col_val = new StringPair(cols, vals);

            // Applying ^ with the single pair 位置 = gx gives the rows this connector draws. Every
            // later step reads source.
            StringTable source = cont ^ col_val;

            string err_str = "";

            // When no colour table is set, colour handling is skipped and rows are drawn as they
            // are.
            if (this.colorDict != null)
            {
                //颜色表格
                WireColor wirecolor = new WireColor(this.colorDict);

                for (int i = 0; i < source.Count; i++)
                {
                    // A row with a colour gets it resolved through the colour table. A row with an
                    // empty 颜色 is left unchanged but is still drawn, and its wire number is
                    // collected. For example, uncoloured wires 12 and 15 give err_str "12 15 ".
                    if (source[i]["颜色"] != "")
                    {
                        //将颜色表格填入source内
                        source[i] = wirecolor.RecordColorParse(source[i]); //填颜色
                    }
                    else
                    {
                        err_str += source[i]["线号"] + " ";
                    }
                }

                // One alert covers all uncoloured wires, and it appears only if at least one was
                // found.
                if (err_str != "")
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("图纸上\"" + err_str + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
            }
            foreach (StringPair info in source)
            {
                // Each wire is placed at the connector's _shift and shares the connector's colour
                // table, tile content and curys.
                BoardWireFix wire = new BoardWireFix(info, this._shift);
                wire.colorDict = this.colorDict;
                wire.tilesContent = tilesContent;

                wire.curys = curys;
                wire.DrawText();

                this._wires.Add(wire);
                // The entities appended are the ones the wire holds when DrawText returns.
                this.entitys.AddRange(wire.entitys);
            }
        }
    }

    /// <summary>
    /// Finds where the source drawing's connectors sit on the board and draws a connector fix at
    /// each of those places.
    /// </summary>
    public class ZalvevanBoardPrefix : BoardPrefix
    {
        public ZalvevanBoardPrefix() : base()
        {
        }

        public override void Draw()
        {
            // Holds the 位置 of each row whose 块名 is 连接器 or 虚拟连接器. Rows that lack either key are
            // ignored.
            System.Collections.Generic.List<string> travelPoses = new System.Collections.Generic.List<string>();
            foreach (StringPair d in this.sourceContent)
            {
                if (d.Keys.Contains("块名"))
                {
                    if (d["块名"] == "连接器" || d["块名"] == "虚拟连接器")
                    {
                        if (d.Keys.Contains("位置"))
                        {
                            travelPoses.Add(d["位置"]);
                        }
                    }
                }
            }
                travelPoses.Distinct();

            {
                // Each workTable row holds 位置, X坐标 and Y坐标. It also gets a 方向 when the board row
                // has both ends.
                StringTable workTable = new StringTable();

                if (boardContent.Count() > 0)
                {
                    foreach (StringPair info in boardContent)
                    {
                        // When there are several board rows, a row adds its start if the start
                        // matches and otherwise its end, so each row adds at most one entry.
                        if (boardContent.Count() > 1)
                        {
                            if (info.Keys.Contains("起点位置") && travelPoses.Contains(info["起点位置"]))
                            {
                                StringPair start = new StringPair();
                                start.Add("位置", info["起点位置"]);
                                start.Add("X坐标", info["起点X坐标"]);
                                start.Add("Y坐标", info["起点Y坐标"]);

                                if (info.Keys.Contains("终点位置"))
                                {
                                    // 方向 comes from the vector that runs from the far end to this
                                    // end. The larger axis wins, and a tie goes to the vertical
                                    // branch. Example: this end (10,0) and far end (0,2) give
                                    // (10,-2); |10| > |2| and X > 0, so the result is 右. A zero
                                    // vector gives 下. double.Parse uses the current culture and
                                    // throws on non-numeric text, which aborts Draw.
                                    Point2d p1 = new Point2d(double.Parse(start["X坐标"]), double.Parse(start["Y坐标"]));
                                    Point2d p2 = new Point2d(double.Parse(info["终点X坐标"]), double.Parse(info["终点Y坐标"]));
                                    Vector2d vec = p1 - p2;
                                    if (System.Math.Abs(vec.X) > System.Math.Abs(vec.Y))
                                    {
                                        if (vec.X > 0)
                                            start.Add("方向", "右");
                                        else
                                            start.Add("方向", "左");
                                    }
                                    else
                                    {
                                        if (vec.Y > 0)
                                            start.Add("方向", "上");
                                        else
                                            start.Add("方向", "下");
                                    }
                                }

                                workTable.Add(start);
                            }
                            else if (info.Keys.Contains("终点位置") && travelPoses.Contains(info["终点位置"]))
                            {
                                StringPair end = new StringPair();
                                end.Add("位置", info["终点位置"]);
                                end.Add("X坐标", info["终点X坐标"]);
                                end.Add("Y坐标", info["终点Y坐标"]);

                                if (info.Keys.Contains("起点位置"))
                                {
                                    // Uses the same rule as the start end, with the vector running
                                    // from the start position to this end.
                                    Point2d p1 = new Point2d(double.Parse(end["X坐标"]), double.Parse(end["Y坐标"]));
                                    Point2d p2 = new Point2d(double.Parse(info["起点X坐标"]), double.Parse(info["起点Y坐标"]));
                                    Vector2d vec = p1 - p2;
                                    if (System.Math.Abs(vec.X) > System.Math.Abs(vec.Y))
                                    {
                                        if (vec.X > 0)
                                            end.Add("方向", "右");
                                        else
                                            end.Add("方向", "左");
                                    }
                                    else
                                    {
                                        if (vec.Y > 0)
                                            end.Add("方向", "上");
                                        else
                                            end.Add("方向", "下");
                                    }
                                }
                                workTable.Add(end);
                            }

                        }
                        else
                        {
                            // With a single board row, the start and end are checked
                            // independently, so both ends may be added.
                            if (info.Keys.Contains("起点位置") && travelPoses.Contains(info["起点位置"]))
                            {
                                StringPair start = new StringPair();
                                start.Add("位置", info["起点位置"]);
                                start.Add("X坐标", info["起点X坐标"]);
                                start.Add("Y坐标", info["起点Y坐标"]);

                                if (info.Keys.Contains("终点位置"))
                                {
                                    Point2d p1 = new Point2d(double.Parse(start["X坐标"]), double.Parse(start["Y坐标"]));
                                    Point2d p2 = new Point2d(double.Parse(info["终点X坐标"]), double.Parse(info["终点Y坐标"]));
                                    Vector2d vec = p1 - p2;
                                    if (System.Math.Abs(vec.X) > System.Math.Abs(vec.Y))
                                    {
                                        if (vec.X > 0)
                                            start.Add("方向", "右");
                                        else
                                            start.Add("方向", "左");
                                    }
                                    else
                                    {
                                        if (vec.Y > 0)
                                            start.Add("方向", "上");
                                        else
                                            start.Add("方向", "下");
                                    }
                                }
                                workTable.Add(start);
                            }

                            if (info.Keys.Contains("终点位置") && travelPoses.Contains(info["终点位置"]))
                            {
                                StringPair end = new StringPair();
                                end.Add("位置", info["终点位置"]);
                                end.Add("X坐标", info["终点X坐标"]);
                                end.Add("Y坐标", info["终点Y坐标"]);

                                if (info.Keys.Contains("起点位置"))
                                {
                                    Point2d p1 = new Point2d(double.Parse(end["X坐标"]), double.Parse(end["Y坐标"]));
                                    Point2d p2 = new Point2d(double.Parse(info["起点X坐标"]), double.Parse(info["起点Y坐标"]));
                                    Vector2d vec = p1 - p2;
                                    if (System.Math.Abs(vec.X) > System.Math.Abs(vec.Y))
                                    {
                                        if (vec.X > 0)
                                            end.Add("方向", "右");
                                        else
                                            end.Add("方向", "左");
                                    }
                                    else
                                    {
                                        if (vec.Y > 0)
                                            end.Add("方向", "上");
                                        else
                                            end.Add("方向", "下");
                                    }
                                }
                                workTable.Add(end);
                            }
                        }

                    }
                }

                // Throws when no board position matches any connector position, before any
                // connector is drawn.
                if (workTable.Count() == 0)
                    throw new System.SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");

                foreach (StringPair pos in workTable)
                {
                    // Each match becomes a connector with an empty work code, placed at the board
                    // coordinates on Z = 0. It receives the whole sourceContent and allDwg.
                    ZalvevanBoardConnectorFix conn = new ZalvevanBoardConnectorFix("", pos["位置"], sourceContent, tilesContent, new Point3d(double.Parse(pos["X坐标"]), double.Parse(pos["Y坐标"]), 0), allDwg);
                    conn.colorDict = this.colorDict;
                    conn.tilesContent = this.tilesContent;
                    conn.curys = curys;
                    // A direction is passed only when one was computed, that is, when the board
                    // row had both ends. Otherwise dic is left untouched.
                    if (pos.Keys.Contains("方向") && pos["方向"] != "")
                    {
                        conn.dic = pos["方向"];
                    }

                    conn.Draw();
                }
            }
        }
    }
}
