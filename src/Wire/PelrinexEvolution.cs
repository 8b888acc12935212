/*
 * Specialises the board wire, connector and board prefix classes to draw a pre-assembly board for
 * one drawing. PelrinexBoardPrefix.Draw collects connector positions from the source rows and
 * matches them to board segment endpoints. Each match gets coordinates and a facing direction, and
 * becomes one PelrinexBoardConnectorFix. The prefix copies its colour dictionary, tiles content
 * and curys onto that connector before calling Draw. The connector overrides _draw_wire to filter
 * the source rows, resolve wire colours through WireColor, and draw each wire row twice with
 * BoardWireFix: a ring pass, then a text pass.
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
    /// A BoardWireFix whose blockName is set to "工装预装" in the constructor body, so it replaces
    /// whatever value the base constructor assigned.
    /// </summary>
    public class PelrinexBoardWireFix : BoardWireFix
    {
        public PelrinexBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint) { blockName = "工装预装"; }
    }

    /// <summary>
    /// Connector view used by PelrinexBoardPrefix; only the wire drawing step differs from
    /// BoardConnectorFix.
    /// </summary>
    public class PelrinexBoardConnectorFix : BoardConnectorFix
    {
        /// <summary>
        /// All arguments are forwarded unchanged to the base constructor; the prefix passes an
        /// empty WorkCode.
        /// </summary>
        public PelrinexBoardConnectorFix(String WorkCode, String Posit,
                                StringTable SourceContent, StringPair TilesContent,
                                Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg) { }
        
        /// <summary>
        /// Only rows at this position are drawn, with no workstation filter. Colour rings are drawn
        /// for all wires first, then the text labels, and both sets are added to _wires.
        /// </summary>
        protected override void _draw_wire()
        {
            StringTable soure = sourceContent + new StringTable();
            // Rows with no "线号" key are dropped before the position filter, so every row that
            // reaches the colour loop can be read by "线号".
            soure.RemoveAll(p => { return !p.Keys.Contains("线号"); });
            StringTable wireDescrib = soure ^ new StringPair(new List<String>() { "位置" }, new List<String>() { gx });

            // s accumulates the "线号" of each row whose "颜色" is empty, space separated; for rows A1
            // and B2 it ends as "A1 B2 ".
            String s = "";
            // With no colour dictionary, no row is colour-parsed and s stays empty, so no alert is
            // shown.
            if (colorDict != null)
            {
                WireColor cp = new WireColor(colorDict);
                for (int i1 = 0; i1 < wireDescrib.Count; i1++)
                {
                    if (wireDescrib[i1]["颜色"] != "")
                    {
                        // The row is replaced in place by the parsed record, so both drawing
                        // passes below see the parsed values. Rows with an empty colour keep their
                        // original record and are still drawn.
                        wireDescrib[i1] = cp.RecordColorParse(wireDescrib[i1]);
                    }
                    else
                    {
                        s = s + wireDescrib[i1]["线号"] + " ";
                    }
                }
            }
            if (s != "")
            {
                // One alert lists all wires with an empty colour at once, after the loop, instead
                // of one dialog per wire. Drawing still continues afterwards.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + s + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
            }
            // Ring pass: these wire objects receive only the record and _shift, without colorDict,
            // tilesContent or curys. Their entities are appended to entitys before any text
            // entity.
            foreach (StringPair p in wireDescrib)
            {
                WireFix wire = new BoardWireFix(p, _shift);
                wire.DrawSeHuan();
                _wires.Add(wire);
                entitys.AddRange(wire.entitys);
            }
            // Text pass: a second, separate BoardWireFix per row, so each row adds two objects to
            // _wires.
            foreach (StringPair p in wireDescrib)
            {
                WireFix wire = new BoardWireFix(p, _shift);
                // Unlike the ring pass, this instance is given the colour dictionary, tiles
                // content and curys before DrawText is called.
                wire.colorDict = colorDict;
                ((BoardWireFix)wire).tilesContent = tilesContent;
                wire.curys = curys;
                wire.DrawText();
                _wires.Add(wire);
                entitys.AddRange(wire.entitys);
            }
        }
    }

    /// <summary>
    /// Board-level drawing that turns shared source and board positions into connector views.
    /// </summary>
    public class PelrinexBoardPrefix : BoardPrefix
    {
        public PelrinexBoardPrefix() { }

        /// <summary>
        /// Connector positions in the source drawing are matched against board segment endpoints.
        /// Each common endpoint becomes a connector view, placed at its board coordinates.
        /// </summary>
        public override void Draw()
        {
            // innerlocs holds the "位置" of every source row whose "块名" is "连接器" or "虚拟连接器". Rows
            // missing either key are skipped.
            List<string> innerlocs = new List<string>();
            foreach (StringPair item in sourceContent)
            {
                if (item.Keys.Contains("块名"))
                {
                    if (item["块名"] == "连接器" || item["块名"] == "虚拟连接器")
                    {
                        if (item.Keys.Contains("位置"))
                        {
                            innerlocs.Add(item["位置"]);
                        }
                    }
                }
            }
            // Distinct's result is discarded, so innerlocs may still hold duplicates. Contains
            // ignores them.
            innerlocs.Distinct();

            StringTable topoint = new StringTable();
            // An empty boardContent leaves topoint empty, which leads to the exception below.
            if (boardContent.Count() > 0)
            {
                foreach (StringPair p in boardContent)
                {
                    // When there is more than one segment, only one endpoint per segment is used,
                    // with the start endpoint taking priority. A lone segment can yield both
                    // endpoints.
                    if (boardContent.Count() > 1)
                    {
                        // The start endpoint is tested first, and the else-if means the end
                        // endpoint is only considered when the start does not match.
                        if (p.Keys.Contains("起点位置") && innerlocs.Contains(p["起点位置"]))
                        {
                            StringPair n1 = new StringPair();
                            n1.Add("位置", p["起点位置"]);
                            n1.Add("X坐标", p["起点X坐标"]);
                            n1.Add("Y坐标", p["起点Y坐标"]);
                            // A direction is only derived when the opposite endpoint's position
                            // key exists. Otherwise n1 has no "方向" key, and the connector keeps
                            // its own dic.
                            if (p.Keys.Contains("终点位置"))
                            {
                                // A coordinate that is not numeric makes double.Parse throw.
                                var point_1 = new Point2d(double.Parse(n1["X坐标"]), double.Parse(n1["Y坐标"]));
                                var point_2 = new Point2d(double.Parse(p["终点X坐标"]), double.Parse(p["终点Y坐标"]));
                                // The direction points from the other end toward this end, along
                                // the dominant axis. For example, (10,0)-(0,3) gives "右". Ties go
                                // to the vertical branch, and a zero vector gives "下".
                                var vector = point_1 - point_2;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        n1.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        n1.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "下");
                                    }
                                }
                            }
                            // The entry is added whether or not a direction was set.
                            topoint.Add(n1);
                        }
                        else if (p.Keys.Contains("终点位置") && innerlocs.Contains(p["终点位置"]))
                        {
                            StringPair n1 = new StringPair();
                            n1.Add("位置", p["终点位置"]);
                            n1.Add("X坐标", p["终点X坐标"]);
                            n1.Add("Y坐标", p["终点Y坐标"]);
                            if (p.Keys.Contains("起点位置"))
                            {
                                // Mirror of the start case: the vector runs from the start toward
                                // this end. For end (0,0) and start (0,5) it is (0,-5), giving
                                // "下".
                                var point_1 = new Point2d(double.Parse(n1["X坐标"]), double.Parse(n1["Y坐标"]));
                                var point_2 = new Point2d(double.Parse(p["起点X坐标"]), double.Parse(p["起点Y坐标"]));
                                var vector = point_1 - point_2;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        n1.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        n1.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "下");
                                    }
                                }
                            }
                            topoint.Add(n1);
                        }
                    }
                    else
                    {
                        // With a single segment, the two independent ifs can add both endpoints.
                        // For start (0,0) and end (4,0), the start gets "左" and the end gets "右",
                        // since each points away from the other.
                        if (p.Keys.Contains("起点位置") && innerlocs.Contains(p["起点位置"]))
                        {
                            StringPair n1 = new StringPair();
                            n1.Add("位置", p["起点位置"]);
                            n1.Add("X坐标", p["起点X坐标"]);
                            n1.Add("Y坐标", p["起点Y坐标"]);
                            if (p.Keys.Contains("终点位置"))
                            {
                                var point_1 = new Point2d(double.Parse(n1["X坐标"]), double.Parse(n1["Y坐标"]));
                                var point_2 = new Point2d(double.Parse(p["终点X坐标"]), double.Parse(p["终点Y坐标"]));
                                var vector = point_1 - point_2;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        n1.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        n1.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "下");
                                    }
                                }
                            }
                            topoint.Add(n1);
                        }
                        // Not an else-if, so a match here is added even when the start endpoint
                        // matched too.
                        if (p.Keys.Contains("终点位置") && innerlocs.Contains(p["终点位置"]))
                        {
                            StringPair n1 = new StringPair();
                            n1.Add("位置", p["终点位置"]);
                            n1.Add("X坐标", p["终点X坐标"]);
                            n1.Add("Y坐标", p["终点Y坐标"]);
                            if (p.Keys.Contains("起点位置"))
                            {
                                var point_1 = new Point2d(double.Parse(n1["X坐标"]), double.Parse(n1["Y坐标"]));
                                var point_2 = new Point2d(double.Parse(p["起点X坐标"]), double.Parse(p["起点Y坐标"]));
                                var vector = point_1 - point_2;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
                                    {
                                        n1.Add("方向", "右");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (vector.Y > 0)
                                    {
                                        n1.Add("方向", "上");
                                    }
                                    else
                                    {
                                        n1.Add("方向", "下");
                                    }
                                }
                            }
                            topoint.Add(n1);
                        }
                    }
                }
            }
            // No shared position means the selected board does not belong to this drawing.
            if (topoint.Count() == 0)
            {
                // Thrown before any connector is drawn, so a mismatch draws nothing.
                throw new System.SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }
            // One connector view is created and drawn per entry in topoint, in the order the
            // segments were scanned.
            foreach (StringPair lp in topoint)
            {
                // An empty workstation code is passed, so the connector is not filtered by
                // workstation.
                PelrinexBoardConnectorFix connect = new PelrinexBoardConnectorFix("", lp["位置"], sourceContent, tilesContent, new Point3d(double.Parse(lp["X坐标"]), double.Parse(lp["Y坐标"]), 0), allDwg);
                // The prefix's colour dictionary, tiles content and curys are copied onto each
                // connector before Draw.
                connect.colorDict = colorDict;
                connect.tilesContent = tilesContent;
                connect.curys = curys;
                // Only company numbers 20 and 42 get the extended layout.
                if (companyno == "20" || companyno == "42")
                {
                    connect.extend = true;
                }
                if (lp.Keys.Contains("方向") && lp["方向"] != "")
                {
                    // An empty or missing direction leaves dic as the connector instance already
                    // had it.
                    connect.dic = lp["方向"];
                }
                connect.Draw();
            }
        }
    }
}
