/*
 * Finds the connector positions of a wiring drawing that also appear on an assembly board, and
 * draws a PelnozaBoardConnectorFix at each one. Positions come from sourceContent rows whose 块名 is
 * 连接器 or 虚拟连接器. Each boardContent row is checked at its start end first and then at its end; the
 * matching end supplies the coordinates and a direction taken from the other end. For every match
 * it builds label lines from the position, the connector's name and code, and any 附件 rows at that
 * position. It then copies its own settings onto the connector object and calls Draw.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class PelnozaBoardPrefix : BoardPrefix
    {
        public PelnozaBoardPrefix()
        {
            
        }

        public override void Draw()
        {
            var Posits = new List<string>();
            // Rows without a 块名 or 位置 key are skipped, so only connector rows contribute
            // positions.
            foreach (var datatables in sourceContent)
            {
                if (datatables.Keys.Contains("块名"))
                {
                    if (datatables["块名"] == "连接器" || datatables["块名"] == "虚拟连接器")
                    {
                        if (datatables.Keys.Contains("位置"))
                        {
                            Posits.Add(datatables["位置"]);
                        }
                    }
                }
            }

            Posits.Distinct();

            {
                var nompal = new StringTable();

                foreach (var datatables in boardContent)
                {
                    // The start end is tested first, so a board row with connector positions at
                    // both ends yields only its start, and a row with neither yields nothing.
                    if (datatables.Keys.Contains("起点位置") && Posits.Contains(datatables["起点位置"]))
                    {
                        var pair = new StringPair();
                        pair.Add("位置", datatables["起点位置"]);
                        pair.Add("X坐标", datatables["起点X坐标"]);
                        pair.Add("Y坐标", datatables["起点Y坐标"]);

                        // The direction needs the other end; without 终点位置 the pair has no 方向, and
                        // the connector gets no dic.
                        if (datatables.Keys.Contains("终点位置"))
                        {
                            var point0 = new Point2d(double.Parse(pair["X坐标"]), double.Parse(pair["Y坐标"]));
                            var point1 = new Point2d(double.Parse(datatables["终点X坐标"]), double.Parse(datatables["终点Y坐标"]));
                            // vec points from the other end to this end, and its larger component
                            // picks the axis; a tie goes to the vertical branch. This end (10,0)
                            // with the other end (0,2) gives vec (10,-2), so 右; equal ends give
                            // (0,0), so 下.
                            var vec = point0 - point1;
                            if (Math.Abs(vec.X) > Math.Abs(vec.Y))
                            {
                                if (vec.X > 0)
                                {
                                    pair.Add("方向", "右");
                                }
                                else
                                {
                                    pair.Add("方向", "左");
                                }
                            }
                            else
                            {
                                if (vec.Y > 0)
                                {
                                    pair.Add("方向", "上");
                                }
                                else
                                {
                                    pair.Add("方向", "下");
                                }
                            }
                     
                        }

                        nompal.Add(pair);

                    }
                    else if (datatables.Keys.Contains("终点位置") && Posits.Contains(datatables["终点位置"]))
                    {
                        var pair = new StringPair();
                        pair.Add("位置", datatables["终点位置"]);
                        pair.Add("X坐标", datatables["终点X坐标"]);
                        pair.Add("Y坐标", datatables["终点Y坐标"]);

                        // The same rule as above with the roles swapped: here the start end is the
                        // far point.
                        if (datatables.Keys.Contains("起点位置"))
                        {
                            var point0 = new Point2d(double.Parse(pair["X坐标"]), double.Parse(pair["Y坐标"]));
                            var point1 = new Point2d(double.Parse(datatables["起点X坐标"]), double.Parse(datatables["起点Y坐标"]));
                            var vec = point0 - point1;
                            if (Math.Abs(vec.X) > Math.Abs(vec.Y))
                            {
                                if (vec.X > 0)
                                {
                                    pair.Add("方向", "右");
                                }
                                else
                                {
                                    pair.Add("方向", "左");
                                }
                            }
                            else
                            {
                                if (vec.Y > 0)
                                {
                                    pair.Add("方向", "上");
                                }
                                else
                                {
                                    pair.Add("方向", "下");
                                }
                            }
                           
                        }

                        nompal.Add(pair);

                    }
                }
                // No shared position means the board and the drawing don't match, so drawing stops
                // with an exception.
                if (nompal.Count() == 0)
                {
                    throw new SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
                }

                foreach (var datatables in nompal)
                {
                    var posit = "";
                    var allinfor = new List<string>();
                    // An empty or missing 位置 leaves posit empty and the label list without a
                    // position line.
                    if (datatables.Keys.Contains("位置") && datatables["位置"] != "")
                    {
                        posit = datatables["位置"];
                        allinfor.Add(posit);
                    }

                    string connectorCode = "";
                    // Connector and virtual-connector rows at this position are combined, and only
                    // the first is used. A code with no name is labelled 护套:code, and no code adds
                    // no label.
                    var temtable = (sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", posit })) + (sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit }));
                    if (temtable.Count() > 0)
                    {
                        var onedata = temtable[0];

                        if (onedata.Keys.Contains("编码") && onedata["编码"] != "")
                        {
                            connectorCode = onedata["编码"];
                            
                            if (onedata.Keys.Contains("名称") && onedata["名称"] != "")
                            {
                                allinfor.Add(onedata["名称"] + ":" + connectorCode);
                            }
                            else
                            {
                                allinfor.Add("护套:" + connectorCode);
                            }
                        }
                           
                    }

                    // Each 附件 row at the position that has both a name and a code adds one
                    // name:code label line.
                    temtable = sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "附件", posit });
                    if (temtable.Count() > 0)
                    {
                        for (int i = 0; i < temtable.Count(); i++)
                        {
                            var onedata = temtable[i];

                            if (onedata.Keys.Contains("编码") && onedata["编码"] != "" && onedata.Keys.Contains("名称") && onedata["名称"] != "")
                            {
                                allinfor.Add(onedata["名称"] + ":" + onedata["编码"]);
                            }
                        }
                    }

                    // WorkCode is passed empty, and the start point is this end's board
                    // coordinate. The settings copied next must be set before Draw, because
                    // locating reads curyztx, connectorCode and ljqtable.
                    var wire_bundle_entitys = new PelnozaBoardConnectorFix("", datatables["位置"], sourceContent, tilesContent, new Point3d(double.Parse(datatables["X坐标"]), double.Parse(datatables["Y坐标"]), 0), allDwg);
                    wire_bundle_entitys.colorDict = this.colorDict;
                    wire_bundle_entitys.tilesContent = this.tilesContent;
                    wire_bundle_entitys.curys = this.curys;
                    wire_bundle_entitys.ljqtable = this.ljqtable;
                    wire_bundle_entitys.curyztx = this.curyztx;
                    wire_bundle_entitys.connectorCode = connectorCode;
                    wire_bundle_entitys.allinfors = allinfor;
                    wire_bundle_entitys.posit = posit;
                    
                    if (datatables.Keys.Contains("方向") && datatables["方向"] != "")
                    {
                        wire_bundle_entitys.dic = datatables["方向"];
                    }

                    wire_bundle_entitys.Draw();
                }
                   
            }
        }        
    }
}
