/*
 * Drawing styles for exporting board wiring. BelneviaBoardPrefix finds each board end whose
 * position also appears as a connector or virtual connector in the source rows, works out which
 * way that end faces relative to the board's other end, and builds a BelneviaBoardConnectorFix
 * there. Each connector fix then does the following in order: places its wires, mirrors them,
 * writes connector and attachment labels beside the drawn geometry, then scales, packs and groups
 * the result. The two wire fix classes only set the block name on top of their bases.
 * curstartpoint is shared state: _draw_connector sets it and _draw_attachment moves it down.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Fenbevia;
using System.Text.RegularExpressions;
namespace Wire
{
    //风格类定义
    //用于板线导出工作
    //属性块格式引用 块名“工装预装”（已在类中写定）
    public class BelneviaBoardWireFix : BoardWireFix
    {
        /// <summary>
        /// blockName is set after the base constructor has run.
        /// </summary>
        public BelneviaBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "工装预装";
        }
    }

    public class BelneviaBoardConnectorFix : BoardConnectorFix
    {
        /// <summary>
        /// Holds the hole number and insertion X/Y for each socket hole. It is rebuilt on every
        /// _draw_wire call from the connector's hole query.
        /// </summary>
        public StringTable holeInfo { get; set; }

		/// <summary>
		/// This is the anchor for label text. _draw_connector sets it beside the drawn geometry,
		/// and _draw_attachment moves it 4 units down for each attachment.
		/// </summary>
		public Point2d curstartpoint = new Point2d();
		
        public BelneviaBoardConnectorFix(string WorkCode,string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            curstartpoint = new Point2d();
            holeInfo = new StringTable();
        }

        protected override void _draw_wire()
        {
            //绘制线色
            var wstb = sourceContent + new StringTable();
            // Rows without a wire number are dropped. The rest are narrowed with ^ to rows whose
            // position equals this fix's gx.
            wstb.RemoveAll(p => !p.Keys.Contains("线号"));
            StringPair condition = new StringPair(new List<string> { "位置" }, new List<string> { this.gx });
            var cwstb = wstb ^ condition;

            string emptyColorList = "";
            // Colour parsing runs only when a colour dictionary is set. Rows with an empty colour
            // are left unparsed, and their wire numbers are joined, space separated, into one
            // alert rather than one alert per wire.
            if (this.colorDict != null)
            {
                var mywirecolor = new WireColor(this.colorDict);
                for (int i = 0; i < cwstb.Count; i++)
                {
                    if (cwstb[i]["颜色"] != "")
                    {
                        cwstb[i] = mywirecolor.RecordColorParse(cwstb[i]);
                    }else
                    {
                        emptyColorList += cwstb[i]["线号"] + " ";
                    }
                }
                if (emptyColorList != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + emptyColorList + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            //连接导线
            if (cwstb.Count > 0 && cwstb[0].Keys.Contains("块名") && cwstb[0]["块名"].Substring(0, 2) != "电线")
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                List<string> socket = this._connector_handles();
                // Each returned string is split on single spaces into hole number, X and Y in that
                // order, e.g. "3 10.5 20" gives hole 3 at (10.5, 20).
                List<string> innfo = CallLisp.GetSocketHole(socket);

                // Cleared first so that holes from an earlier call do not pile onto this one.
                this.holeInfo.Clear();
                for (int i = 0; i < innfo.Count; i++)
                {
                    var tmptb = new StringPair(new List<string> { "孔位", "插入点X", "插入点Y" }, Regex.Split(innfo[i], " ").ToArray());
                    holeInfo.Add(tmptb);
                }

                if (this.holeInfo.Count() > 0)
                {
                    foreach (var piece in this.holeInfo)
                    {
                        // These are the wires whose hole number matches this hole; a hole with no
                        // matching wire is skipped.
                        var tmptb = cwstb ^ new StringPair(new List<string> { "孔位" }, new List<string> { piece["孔位"] });
                        if (tmptb.Count != 0)
                        {
                            if (tmptb.Count == 1)
                            {
                                var tmpsp = tmptb[0];
                                // The row's insertion point keys are removed and then re-added
                                // with the hole's coordinates. This way the wire is drawn at the
                                // hole rather than at the row's own point. A single wire in a hole
                                // gets no offset.
                                tmpsp = new StringPair(tmpsp.Keys, tmpsp.Values);
                                tmpsp.Remove("插入点X"); tmpsp.Remove("插入点Y");
                                tmpsp.Add("插入点X", piece["插入点X"]); tmpsp.Add("插入点Y", piece["插入点Y"]);

                                var mywirefix = (WireFix)new BelneviaWireFix(tmpsp, new Point3d(0, 0, 0));
                                mywirefix.colorDict = this.colorDict;
                                mywirefix.curys = this.curys;
                                mywirefix.DrawText();

                                _wires.Add(mywirefix);
                                entitys.AddRange(mywirefix.entitys);
                            }
                            else if (tmptb.Count > 1)
                            {
                                // Several wires in one hole are spread along X in steps of 0.5.
                                // mid uses integer division of the count, so for 3 wires mid = 1 *
                                // 0.5 = 0.5 and the shifts are -0.5, 0 and 0.5, while for 2 wires
                                // they are -0.5 and 0.
                                var dis = 0.5;
                                var mid = (tmptb.Count / 2) * dis;
                                for (int i = 0; i < tmptb.Count; i++)
                                {
                                    var tmpsp = tmptb[i];
                                    tmpsp = new StringPair(tmpsp.Keys, tmpsp.Values);
                                    tmpsp.Remove("插入点X"); tmpsp.Remove("插入点Y");
                                    tmpsp.Add("插入点X", piece["插入点X"]); tmpsp.Add("插入点Y", piece["插入点Y"]);

                                    var curshift = dis * i - mid;
                                    var mywirefix = (WireFix)new BelneviaWireFix(tmpsp, new Point3d(curshift, 0, 0));
                                    mywirefix.colorDict = this.colorDict;
                                    mywirefix.curys = this.curys;
                                    mywirefix.DrawText();

                                    _wires.Add(mywirefix);
                                    entitys.AddRange(mywirefix.entitys);
                                }

                            }
                        }
                    }
                }

            }
            else
            {
                //连接尾位
                foreach (var item in cwstb)
                {
                    // Each wire keeps its own row data and is offset by this fix's _shift.
                    var mywirefix = (WireFix)new BelneviaWireFix(item, this._shift);
                    mywirefix.colorDict = this.colorDict;
                    mywirefix.curys = this.curys;
                    mywirefix.DrawText();

                    _wires.Add(mywirefix);
                    entitys.AddRange(mywirefix.entitys);
                }
            }

        }
        
        /// <summary>
        /// Labels the connector at this position from the first connector or virtual connector row.
        /// The position goes on the upper line and name[:supplier code] on the lower line. If there
        /// is no such row, it throws.
        /// </summary>
        protected override void _draw_connector()
        {
            //绘制连接器
            StringPair condition = new StringPair(new List<string> { "块名", "位置" }, new List<string> { "连接器", gx });
            StringPair lacondition = new StringPair(new List<string> { "块名", "位置" }, new List<string> { "虚拟连接器", gx });
            var cnstb = sourceContent ^ condition;
            cnstb += sourceContent ^ lacondition;

            var cur = cnstb.Count() > 0 ? cnstb[0] : null;

            // This must run after the wires are drawn and mirrored, because the anchor comes from
            // the extents of entitys. With a max corner of (100, 50) the anchor is (105, 45) and
            // the upper line sits at (105, 49).
            Point3d maxp = Fenbevia.EntityQuery.MaxCorner(this.entitys);
            curstartpoint = new Point2d(maxp.X + 5, maxp.Y - 5);

            List<Point2d> textpos = new List<Point2d>();
            textpos.Add(curstartpoint + new Vector2d(0, 4));
            textpos.Add(curstartpoint);

            List<string> finalConnector = new List<string>();
            if (cnstb.Count() > 0)
            {
                // If the position is empty, the name moves up into the first slot and only the
                // upper line is drawn.
                if (cur.Keys.Contains("位置") && cur["位置"] != "")
                {
                    finalConnector.Add(cur["位置"]);
                }

                if (cur.Keys.Contains("名称") && cur["名称"] != "")
                {
                    var tmpstr = cur["名称"];

                    if (cur.Keys.Contains("供方编码") && cur["供方编码"] != "")
                    {
                        tmpstr = tmpstr + ":" + cur["供方编码"];
                    }

                    finalConnector.Add(tmpstr);
                }

                CadSimpleSkitch myskitch = new CadSimpleSkitch();
                for (int i = 0; i < 2; i++)
                {
                    // At most two lines are drawn, one for each entry of finalConnector.
                    if (finalConnector.Count > i && textpos.Count > i && finalConnector[i] != null)
                    {
                        this.entitys.Add(myskitch.DrawText(finalConnector[i], textpos[i], textpos[i], 2.5, 0.5, 'L'));
                    }
                }

                myskitch.Commit();
            }
            else
            {
                throw new System.Exception("在位置" + this.gx + "没有找到对应的连接器属性块请核查。");
            }
        }

        /// <summary>
        /// Labels each remaining attachment at this position on its own line, moving 4 units down
        /// from the connector's lower label each time. With an anchor of (105, 45), the first
        /// attachment goes at (105, 41) and the next at (105, 37).
        /// </summary>
        protected override void _draw_attachment()
        {
            //绘制附件
            StringPair condition = new StringPair(new List<string> { "块名", "位置" }, new List<string> { "附件", gx });
            var casstb = sourceContent ^ condition;

            // Terminals and seals are not labelled. Rows without a "名称" key are kept.
            casstb.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");
            casstb.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");

            if (casstb.Count() > 0)
            {
                for (int i = 0; i < casstb.Count(); i++)
                {
                    this.curstartpoint -= new Vector2d(0, 4);

                    var repo = casstb[i];
                    string finalWord = "";
                    // A row without 名称 leaves finalWord empty but still uses up a line.
                    if (repo.Keys.Contains("名称"))
                    {
                        finalWord = repo["名称"];

                        if (repo.Keys.Contains("供方编码") && repo["供方编码"] != "")
                        {
                            finalWord = finalWord + ":" + repo["供方编码"];
                        }
                    }

                    CadSimpleSkitch myskitch = new CadSimpleSkitch();
                    this.entitys.Add(myskitch.DrawText(finalWord, curstartpoint, curstartpoint, 2.5, 0.5, 'L'));
                    myskitch.Commit();
                }
            }
        }

        /// <summary>
        /// Labels are placed after mirroring so they sit beside the mirrored geometry. They are
        /// already in entitys when _scale, pack and _group_entitys run.
        /// </summary>
        public override void Draw()
        {
            //连接器处理
            _auto_locate_skitchs();
            //处理导线
            this._draw_wire();
            //镜像
            this._mirror();
            //绘制连接器
            this._draw_connector();
            //绘制附件
            this._draw_attachment();
            //缩放
            this._scale(this.basePoint, this.factor);
            this.pack();
            //成组
            this._group_entitys();
        }

    }
    public class BelneviaBoardPrefix : BoardPrefix
    {
        public BelneviaBoardPrefix() : base()
        {
        }

        /// <summary>
        /// Builds one BelneviaBoardConnectorFix for each board end whose position also names a
        /// connector or virtual connector in the source rows. If no end matches, it throws.
        /// </summary>
        public override void Draw()
        {
            //----------------------------------------- 新增 不在原图列表的定位packname放到新列表中
            List<string> packlist = new List<string>();
            // Gathers the positions of all connector and virtual connector rows. Only board ends
            // at these positions get drawn.
            foreach (StringPair row in sourceContent)
            {
                if (row.Keys.Contains("块名"))
                {
                    if (row["块名"] == "连接器" || row["块名"] == "虚拟连接器")
                    {
                        if (row.Keys.Contains("位置"))
                        {
                            packlist.Add(row["位置"]);
                        }
                    }
                }
            }
            //-----------------------------------------

            //遍历每个工装板
            StringTable resstb = new StringTable();
            if (this.boardContent.Count() > 0)
            {
                foreach (var board in this.boardContent)
                {
                    // When there are several boards, each board gives at most one end, and the
                    // start end wins if both match. When there is a single board, both ends can be
                    // added.
                    if (this.boardContent.Count() > 1)
                    {
                        if (board.Keys.Contains("起点位置") && packlist.Contains(board["起点位置"]))
                        {
                            //四个方位
                            StringPair stt = new StringPair();
                            stt.Add("位置", board["起点位置"]);
                            stt.Add("X坐标", board["起点X坐标"]);
                            stt.Add("Y坐标", board["起点Y坐标"]);
                            // Direction is this end relative to the other end, with diff = this -
                            // other. The larger absolute component picks the axis and its sign
                            // picks the side. For example, start (10, 0) and end (0, 2) give diff
                            // (10, -2), so 右. When the components are equal in size, the vertical
                            // case is used. Without an opposite end, no 方向 is set.
                            if (board.Keys.Contains("终点位置"))
                            {
                                Point2d b = new Point2d(double.Parse(stt["X坐标"]), double.Parse(stt["Y坐标"]));
                                Point2d c = new Point2d(double.Parse(board["终点X坐标"]), double.Parse(board["终点Y坐标"]));
                                Vector2d diff = b - c;
                                if (Math.Abs(diff.X) > Math.Abs(diff.Y))
                                {
                                    if (diff.X > 0)
                                    {
                                        stt.Add("方向", "右");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (diff.Y > 0)
                                    {
                                        stt.Add("方向", "上");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "下");
                                    }
                                }
                            }
                            resstb.Add(stt);
                        }
                        else if (board.Keys.Contains("终点位置") && packlist.Contains(board["终点位置"]))
                        {
                            //四个方位
                            StringPair stt = new StringPair();
                            stt.Add("位置", board["终点位置"]);
                            stt.Add("X坐标", board["终点X坐标"]);
                            stt.Add("Y坐标", board["终点Y坐标"]);
                            // Same rule, but with the end point as this end and the start as the
                            // other.
                            if (board.Keys.Contains("起点位置"))
                            {
                                Point2d b = new Point2d(double.Parse(stt["X坐标"]), double.Parse(stt["Y坐标"]));
                                Point2d c = new Point2d(double.Parse(board["起点X坐标"]), double.Parse(board["起点Y坐标"]));
                                Vector2d diff = b - c;
                                if (Math.Abs(diff.X) > Math.Abs(diff.Y))
                                {
                                    if (diff.X > 0)
                                    {
                                        stt.Add("方向", "右");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (diff.Y > 0)
                                    {
                                        stt.Add("方向", "上");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "下");
                                    }
                                }
                            }
                            resstb.Add(stt);
                        }
                    }
                    else
                    {
                        if (board.Keys.Contains("起点位置") && packlist.Contains(board["起点位置"]))
                        {
                            //四个方位
                            StringPair stt = new StringPair();
                            stt.Add("位置", board["起点位置"]);
                            stt.Add("X坐标", board["起点X坐标"]);
                            stt.Add("Y坐标", board["起点Y坐标"]);
                            if (board.Keys.Contains("终点位置"))
                            {
                                Point2d b = new Point2d(double.Parse(stt["X坐标"]), double.Parse(stt["Y坐标"]));
                                Point2d c = new Point2d(double.Parse(board["终点X坐标"]), double.Parse(board["终点Y坐标"]));
                                Vector2d diff = b - c;
                                if (Math.Abs(diff.X) > Math.Abs(diff.Y))
                                {
                                    if (diff.X > 0)
                                    {
                                        stt.Add("方向", "右");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (diff.Y > 0)
                                    {
                                        stt.Add("方向", "上");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "下");
                                    }
                                }
                            }
                            resstb.Add(stt);
                        }
                        if (board.Keys.Contains("终点位置") && packlist.Contains(board["终点位置"]))
                        {
                            //四个方位
                            StringPair stt = new StringPair();
                            stt.Add("位置", board["终点位置"]);
                            stt.Add("X坐标", board["终点X坐标"]);
                            stt.Add("Y坐标", board["终点Y坐标"]);
                            if (board.Keys.Contains("起点位置"))
                            {
                                Point2d b = new Point2d(double.Parse(stt["X坐标"]), double.Parse(stt["Y坐标"]));
                                Point2d c = new Point2d(double.Parse(board["起点X坐标"]), double.Parse(board["起点Y坐标"]));
                                Vector2d diff = b - c;
                                if (Math.Abs(diff.X) > Math.Abs(diff.Y))
                                {
                                    if (diff.X > 0)
                                    {
                                        stt.Add("方向", "右");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (diff.Y > 0)
                                    {
                                        stt.Add("方向", "上");
                                    }
                                    else
                                    {
                                        stt.Add("方向", "下");
                                    }
                                }
                            }
                            resstb.Add(stt);
                        }
                    }

                }
            }

            // No board end shares a position with the drawing's connectors.
            if (resstb.Count() == 0)
            {
                throw new System.SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }

            foreach (var scstb in resstb)
            {
                // Each connector is placed at its board end's coordinates and takes the prefix's
                // colour dictionary, tiles content and curys. dic is set only when a direction was
                // found.
                BelneviaBoardConnectorFix tmpcontr = new BelneviaBoardConnectorFix("", scstb["位置"], this.sourceContent, this.tilesContent, new Point3d(double.Parse(scstb["X坐标"]), double.Parse(scstb["Y坐标"]), 0), this.allDwg);
                tmpcontr.colorDict = this.colorDict;
                tmpcontr.tilesContent = this.tilesContent;
                tmpcontr.curys = this.curys;
                if (scstb.Keys.Contains("方向") && scstb["方向"] != "")
                {
                    tmpcontr.dic = scstb["方向"];
                }

                tmpcontr.Draw();
            }

        }
    }

    public class BelneviaWireFix : WireFix
    {
        /// <summary>
        /// blockName is set after the base constructor has run.
        /// </summary>
        public BelneviaWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "南京创源预装";
        }
    }
}
