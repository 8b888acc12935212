/*
 * Places the connectors that the source drawing and the fixture board have in common. It collects
 * the 位置 values of source rows whose 块名 is 连接器 or 虚拟连接器, then finds board rows whose start or end
 * position is one of them. For each match it records that end's coordinates and a 方向 derived from
 * the other end. For each recorded position it reads the connector's 编码 and 功能 and the 卡扣/二次锁片
 * codes from sourceContent, then hands them with the shared tables to an ObvobexBoardConnectorFix
 * and draws it at the recorded point.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class ObvobexBoardPrefix : BoardPrefix
    {
        public ObvobexBoardPrefix() : base()
        {
        }

        public override void Draw()
        {
            var poses = new List<string>();

            // Rows lacking 块名 or 位置 are skipped, so only connector and virtual-connector positions
            // become candidates.
            foreach (var item in sourceContent)
            {
                if (item.Keys.Contains("块名"))
                {
                    if (item["块名"] == "连接器" || item["块名"] == "虚拟连接器")
                    {
                        if (item.Keys.Contains("位置")) poses.Add(item["位置"]);
                    }
                }
            }

            poses.Distinct();

            var ints = new StringTable();

            foreach (var item in boardContent)
            {
                // A board row matched on its start end takes this branch; the end branch is tried
                // only when the start position is absent or not a candidate, so each row yields at
                // most one entry.
                if (item.Keys.Contains("起点位置") && poses.Contains(item["起点位置"]))
                {
                    var sp = new StringPair();
                    sp.Add("位置", item["起点位置"]);
                    sp.Add("X坐标", item["起点X坐标"]);
                    sp.Add("Y坐标", item["起点Y坐标"]);
                    if (item.Keys.Contains("终点位置"))
                    {
                        // The vector points from the other end toward this end; e.g. this end
                        // (10,2) and other end (4,5) give (6,-3), and since |6| > |3| and X > 0,
                        // 方向 is 右.
                        var btPoint = new Point2d(double.Parse(sp["X坐标"]), double.Parse(sp["Y坐标"]));
                        var etPoint = new Point2d(double.Parse(item["终点X坐标"]), double.Parse(item["终点Y坐标"]));

                        var direction = btPoint - etPoint;
                        // Ties where |X| equals |Y| fall to the vertical test, so a zero-length
                        // row, with a zero vector, gets 下.
                        if (System.Math.Abs(direction.X) > System.Math.Abs(direction.Y))
                        {
                            if (direction.X > 0)
                            {
                                sp.Add("方向", "右");
                            }
                            else
                            {
                                sp.Add("方向", "左");
                            }
                        }
                        else
                        {
                            if (direction.Y > 0)
                            {
                                sp.Add("方向", "上");
                            }
                            else
                            {
                                sp.Add("方向", "下");
                            }
                        }
                    }

                    ints.Add(sp);
                }
                else if (item.Keys.Contains("终点位置") && poses.Contains(item["终点位置"]))
                {
                    var sp = new StringPair();
                    sp.Add("位置", item["终点位置"]);
                    sp.Add("X坐标", item["终点X坐标"]);
                    sp.Add("Y坐标", item["终点Y坐标"]);

                    // Same rule as the start branch with the roles swapped: the vector runs from
                    // the start end to this end.
                    if (item.Keys.Contains("起点位置"))
                    {
                        var btPoint = new Point2d(double.Parse(sp["X坐标"]), double.Parse(sp["Y坐标"]));
                        var etPoint = new Point2d(double.Parse(item["起点X坐标"]), double.Parse(item["起点Y坐标"]));

                        var direction = btPoint - etPoint;
                        if (System.Math.Abs(direction.X) > System.Math.Abs(direction.Y))
                        {
                            if (direction.X > 0)
                            {
                                sp.Add("方向", "右");
                            }
                            else
                            {
                                sp.Add("方向", "左");
                            }
                        }
                        else
                        {
                            if (direction.Y > 0)
                            {
                                sp.Add("方向", "上");
                            }
                            else
                            {
                                sp.Add("方向", "下");
                            }
                        }
                    }

                    ints.Add(sp);
                }
            }

            // With no shared position nothing can be placed, so the run stops with an exception
            // instead of drawing an empty board.
            if (ints.Count() == 0)
            {
                throw new System.SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }

            foreach (var item in ints)
            {
                string pos = "";
                if (item.Keys.Contains("位置") && item["位置"] != "") pos = item["位置"];

                string funName = "";
                string connectorCode = "";
                string fjInfo = "";
                if (pos != "")
                {
                    // Only the first row of the combined result supplies 编码 and 功能; empty or
                    // missing values leave them as empty strings.
                    var iCont1 = (sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", pos })) +
                    (sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", pos }));
                    if (iCont1.Count() > 0)
                    {
                        var iPair1 = iCont1[0];
                        if (iPair1.Keys.Contains("编码") && iPair1["编码"] != "") connectorCode = iPair1["编码"];
                        if (iPair1.Keys.Contains("功能") && iPair1["功能"] != "") funName = iPair1["功能"];
                    }

                    var iCont2 = (sourceContent ^ new StringPair(new string[] { "名称", "位置" }, new string[] { "卡扣", pos })) + (sourceContent ^ new StringPair(new string[] { "名称", "位置" }, new string[] { "二次锁片", pos }));//工装板上若有卡扣或二次锁片也要相应填写
                    if (iCont2.Count() > 0)
                    {
                        // Every non-empty 编码 is appended: the first follows the fixed instruction
                        // text and later ones are joined with 、, e.g. codes A then B give the
                        // instruction text followed by A、B.
                        for (int i = 0; i < iCont2.Count(); i++)
                        {
                            var iPair2 = iCont2[i];
                            if (iPair2.Keys.Contains("编码") && iPair2["编码"] != "")
                            {
                                if (fjInfo == "")
                                {
                                    fjInfo = "导线插入后，锁好二次锁片 " + iPair2["编码"];
                                }
                                else
                                {
                                    fjInfo = fjInfo + "、" + iPair2["编码"];
                                }
                            }
                        }
                    }
                }


                // item always holds 位置, X坐标 and Y坐标 because both branches above add them; the
                // coordinates must parse as doubles or Draw throws.
                var rBoardAC = new ObvobexBoardConnectorFix("", item["位置"], sourceContent, tilesContent, new Point3d(double.Parse(item["X坐标"]), double.Parse(item["Y坐标"]), 0), allDwg);
                rBoardAC.colorDict = colorDict;
                rBoardAC.tilesContent = tilesContent;
                rBoardAC.curys = curys;
                rBoardAC.ljqtable = ljqtable;
                rBoardAC.connectorCode = connectorCode;
                rBoardAC.connectorCode = connectorCode;
                rBoardAC.posit = pos;
                rBoardAC.funname = funName;
                rBoardAC.fjinfo = fjInfo;

                // 方向 exists only when the board row had both ends; otherwise dic is left
                // untouched.
                if (item.Keys.Contains("方向") && item["方向"] != "") rBoardAC.dic = item["方向"];
                rBoardAC.Draw();
            }
        }
    }
}
