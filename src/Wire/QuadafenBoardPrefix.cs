using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    public class QuadafenBoardPrefix : BoardPrefix
    {
        public QuadafenBoardPrefix()
            : base()
        {

        }
       
        /// <summary>
        /// Finds every board line endpoint that has the same position as a connector or virtual
        /// connector in the drawing, then draws one connector view at each.
        /// </summary>
        public override void Draw()
        {
            //过滤
            List<string> poisits = new List<string>();
            foreach (StringPair pair in this.sourceContent)
            {
                if (pair.Keys.Contains("块名"))
                {
                    if (pair["块名"] == "连接器" || pair["块名"] == "虚拟连接器")
                    {
                        if (pair.Keys.Contains("位置"))
                        {
                            poisits.Add(pair["位置"]);
                        }
                    }
                }
            }
            // The result of Distinct is discarded, so poisits still holds duplicates; this is
            // harmless because it is only used with Contains.
            poisits.Distinct();
            //boardContent整理，提取起点位置，终点位置
            StringTable boards = new StringTable();
            if (this.boardContent.Count() > 0)
            {
                foreach (StringPair line in this.boardContent)
                {
                    // With several segments, a line adds at most one position and the start end
                    // wins; with a single segment, both ends can add one.
                    if (this.boardContent.Count() > 1)
                    {
                        if (line.Keys.Contains("起点位置") && poisits.Contains(line["起点位置"]))
                        {
                            StringPair pair = new StringPair();
                            pair.Add("位置", line["起点位置"]);
                            pair.Add("X坐标", line["起点X坐标"]);
                            pair.Add("Y坐标", line["起点Y坐标"]);
                            if (line.Keys.Contains("终点位置"))
                            {
                                Point2d endPt = new Point2d(double.Parse(pair["X坐标"]), double.Parse(pair["Y坐标"]));
                                Point2d beginPt = new Point2d(double.Parse(line["终点X坐标"]), double.Parse(line["终点Y坐标"]));
                                // The direction points away from the other end. The larger
                                // component decides it, and a tie goes to the vertical case; for
                                // example, (10,4) gives right and (3,3) gives up.
                                Vector2d vector = endPt - beginPt;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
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
                                    if (vector.Y > 0)
                                    {
                                        pair.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pair.Add("方向", "下");
                                    }
                                }
                            }
                            boards.Add(pair);
                        }
                        else if (line.Keys.Contains("终点位置") && poisits.Contains(line["终点位置"]))
                        {
                            StringPair pair = new StringPair();
                            pair.Add("位置", line["终点位置"]);
                            pair.Add("X坐标", line["终点X坐标"]);
                            pair.Add("Y坐标", line["终点Y坐标"]);
                            if (line.Keys.Contains("起点位置"))
                            {
                                Point2d endPt = new Point2d(double.Parse(pair["X坐标"]), double.Parse(pair["Y坐标"]));
                                Point2d beginPt = new Point2d(double.Parse(line["起点X坐标"]), double.Parse(line["起点Y坐标"]));
                                Vector2d vector = endPt - beginPt;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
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
                                    if (vector.Y > 0)
                                    {
                                        pair.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pair.Add("方向", "下");
                                    }
                                }
                            }
                            boards.Add(pair);
                        }
                    }//说明是多段线
                    else
                    {//单直线
                        if (line.Keys.Contains("起点位置") && poisits.Contains(line["起点位置"]))
                        {
                            StringPair pair = new StringPair();
                            pair.Add("位置", line["起点位置"]);
                            pair.Add("X坐标", line["起点X坐标"]);
                            pair.Add("Y坐标", line["起点Y坐标"]);
                            if (line.Keys.Contains("终点位置"))
                            {
                                Point2d endPt = new Point2d(double.Parse(pair["X坐标"]), double.Parse(pair["Y坐标"]));
                                Point2d beginPt = new Point2d(double.Parse(line["终点X坐标"]), double.Parse(line["终点Y坐标"]));
                                Vector2d vector = endPt - beginPt;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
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
                                    if (vector.Y > 0)
                                    {
                                        pair.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pair.Add("方向", "下");
                                    }
                                }
                            }
                            boards.Add(pair);
                        }

                        if (line.Keys.Contains("终点位置") && poisits.Contains(line["终点位置"]))
                        {
                            StringPair pair = new StringPair();
                            pair.Add("位置", line["终点位置"]);
                            pair.Add("X坐标", line["终点X坐标"]);
                            pair.Add("Y坐标", line["终点Y坐标"]);
                            if (line.Keys.Contains("起点位置"))
                            {
                                Point2d endPt = new Point2d(double.Parse(pair["X坐标"]), double.Parse(pair["Y坐标"]));
                                Point2d beginPt = new Point2d(double.Parse(line["起点X坐标"]), double.Parse(line["起点Y坐标"]));
                                Vector2d vector = endPt - beginPt;
                                if (Math.Abs(vector.X) > Math.Abs(vector.Y))
                                {
                                    if (vector.X > 0)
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
                                    if (vector.Y > 0)
                                    {
                                        pair.Add("方向", "上");
                                    }
                                    else
                                    {
                                        pair.Add("方向", "下");
                                    }
                                }
                            }
                            boards.Add(pair);
                        }
                    }
                }
            }
            // No shared position means the board was not made from this drawing, so the run stops.
            if (boards.Count() == 0)
            {
                throw new System.SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }
            //连接器位置绘制
            foreach (StringPair positPair in boards)
            {
                string posit = "";
                List<string> allinfors = new List<string>();
                if (positPair.Keys.Contains("位置")&&positPair["位置"]!="")
                {
                    posit = positPair["位置"];
                    allinfors.Add(posit);
                }
                if (posit != "")
                {
                    string name = "";
                    StringPair connect = new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", posit });
                    StringPair vircon = new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit });
                    // Both real and virtual connectors at the position are collected, with real
                    // ones first; only the first match is shown.
                    StringTable conn = (this.sourceContent ^ connect) + (this.sourceContent ^ vircon);
                    if (conn.Count() > 0)
                    {                       
                        StringPair con=conn[0];
                        if(con.Keys.Contains("功能")&& con["功能"]!="")
                        {
                            allinfors.Add(con["功能"]);
                        }
                        if (con.Keys.Contains("名称") && con["名称"] != "")
                        {
                            name=con["名称"];
                        }
                        if (con.Keys.Contains("供方编码") && con["供方编码"] != "")
                        {
                            name = name + "：" + con["供方编码"];
                        }
                        // The name line is added even when empty whenever a connector matched,
                        // giving "name：supplier code" or just "：code".
                        allinfors.Add(name); 
                    }
                   
                    StringPair sealPair = new StringPair(new string[] { "块名", "位置" }, new string[] { "附件", posit });
                    StringTable seal = this.sourceContent ^ sealPair;
                    // Terminals and waterproof plugs are left out of the accessory lines.
                    seal.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");
                    seal.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");
                    if (seal.Count() > 0)
                    {
                        for (int i = 0; i < seal.Count();++i )
                        {
                            string sealInfor = "";
                            StringPair sealOne = seal[i];
                            if (sealOne.Keys.Contains("名称") && sealOne["名称"] != "")
                            {
                                sealInfor=sealOne["名称"];
                            }
                            if (sealOne.Keys.Contains("供方编码") && sealOne["供方编码"] != "")
                            {
                                sealInfor = sealInfor + ":" + sealOne["供方编码"];
                            }
                            allinfors.Add(sealInfor);
                        }
                    }
                    
                }
                // The position and coordinates are read without a presence check, so every board
                // entry must have them; they are parsed with the current culture's number format.
                ConnectorFix pre = new QuadafenBoardConnectorFix("",
                    positPair["位置"], this.sourceContent, this.tilesContent, new Point3d(double.Parse(positPair["X坐标"]),
                    double.Parse(positPair["Y坐标"]), 0), this.allDwg);
                pre.colorDict = this.colorDict;
                pre.tilesContent = this.tilesContent;
                pre.curys = this.curys;
                (pre as QuadafenBoardConnectorFix).posit=posit;
                (pre as QuadafenBoardConnectorFix).allinfors = allinfors;
                if (positPair.Keys.Contains("方向") && positPair["方向"] != "")
                {
                    (pre as QuadafenBoardConnectorFix).dic = positPair["方向"];
                }
                pre.Draw();
            }
        }
    }
}
