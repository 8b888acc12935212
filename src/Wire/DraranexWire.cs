/*
 * Draws wiring pre-assembly drawings for the Draranex variant by specialising the board, wire,
 * connector, work-station, whole-job and short-circuit drawers. DraranexPreFix creates one
 * DraranexWorkFix per work code and lays them out side by side. Each work fix supplies a table
 * block built from wire and material rows, and connector drawing through DraranexConnectorFix,
 * which draws its wires in two passes with DraranexWireFix. DraranexBoardPrefix matches connector
 * positions in the source rows against board line ends. AllShortCutDraranex draws one
 * short-circuit figure per description and packs the figures into framed, numbered pages. Rows are
 * StringPair records keyed by column names, and colorDict and curys are handed down from each
 * drawer to the ones it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.Colors;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Places connector drawings on a board at the coordinates where board lines start or end at a
    /// position that also holds a connector or virtual connector block in the source rows.
    /// </summary>
    public class DraranexBoardPrefix : BoardPrefix
    {
        public DraranexBoardPrefix()
            : base()
        {
        }

        /// <summary>
        /// Collects connector positions, turns matching board line ends into rows of position, X
        /// and Y with an optional direction, then draws one board connector fix per row. It throws
        /// when nothing matches.
        /// </summary>
        public override void Draw()
        {
            // Holds the 位置 of every source row whose 块名 is 连接器 or 虚拟连接器; rows lacking 块名 or 位置 add
            // nothing.
            List<string> posits = new List<string>();
            foreach (var c in sourceContent)
            {
                if (c.Keys.Contains("块名"))
                {
                    if (c["块名"] == "连接器" || c["块名"] == "虚拟连接器")
                    {
                        if (c.Keys.Contains("位置"))
                        {
                            posits.Add(c["位置"]);
                        }
                    }
                }
            }
            posits.Distinct();

            StringTable tempc = new StringTable();
            if (boardContent.Count() > 0)
            {
                foreach (var c in boardContent)
                {
                    // With more than one board row, each row yields at most one entry: the start
                    // end wins when its position matches, and the end is tried only otherwise.
                    if (boardContent.Count() > 1)
                    {
                        if (c.Keys.Contains("起点位置") && posits.Contains(c["起点位置"]))
                        {
                            StringPair m = new StringPair();
                            m.Add("位置", c["起点位置"]);
                            m.Add("X坐标", c["起点X坐标"]);
                            m.Add("Y坐标", c["起点Y坐标"]);
                            // A direction needs both points, so it is only added when the row also
                            // has the other end.
                            if (c.Keys.Contains("终点位置"))
                            {
                                Point2d p1 = new Point2d(double.Parse(m["X坐标"]), double.Parse(m["Y坐标"]));
                                Point2d p2 = new Point2d(double.Parse(c["终点X坐标"]), double.Parse(c["终点Y坐标"]));
                                // The vector points from the other end toward the matched end.
                                // Example: start (10,0) and end (0,3) give v = (10,-3); 10 > 3 and
                                // X > 0, so 右. Equal magnitudes fall to the vertical test, and
                                // coinciding ends give 下. Coordinates are parsed with the current
                                // culture.
                                Vector2d v = p1 - p2;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        m.Add("方向", "右");
                                    }
                                    else
                                    {
                                        m.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        m.Add("方向", "上");
                                    }
                                    else
                                    {
                                        m.Add("方向", "下");
                                    }
                                }
                            }
                            tempc.Add(m);
                        }
                        else if (c.Keys.Contains("终点位置") && posits.Contains(c["终点位置"]))
                        {
                            // Same as the start case with the ends swapped, so the direction
                            // points from the start toward this end.
                            StringPair m = new StringPair();
                            m.Add("位置", c["终点位置"]);
                            m.Add("X坐标", c["终点X坐标"]);
                            m.Add("Y坐标", c["终点Y坐标"]);
                            if (c.Keys.Contains("起点位置"))
                            {
                                Point2d p1 = new Point2d(double.Parse(m["X坐标"]), double.Parse(m["Y坐标"]));
                                Point2d p2 = new Point2d(double.Parse(c["起点X坐标"]), double.Parse(c["起点Y坐标"]));
                                Vector2d v = p1 - p2;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        m.Add("方向", "右");
                                    }
                                    else
                                    {
                                        m.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        m.Add("方向", "上");
                                    }
                                    else
                                    {
                                        m.Add("方向", "下");
                                    }
                                }
                            }
                            tempc.Add(m);
                        }
                    }
                    else
                    {
                        // With a single board row, the start and end checks are two separate ifs,
                        // so a line with both ends at connector positions adds two entries.
                        if (c.Keys.Contains("起点位置") && posits.Contains(c["起点位置"]))
                        {
                            StringPair m = new StringPair();
                            m.Add("位置", c["起点位置"]);
                            m.Add("X坐标", c["起点X坐标"]);
                            m.Add("Y坐标", c["起点Y坐标"]);
                            if (c.Keys.Contains("终点位置"))
                            {
                                Point2d p1 = new Point2d(double.Parse(m["X坐标"]), double.Parse(m["Y坐标"]));
                                Point2d p2 = new Point2d(double.Parse(c["终点X坐标"]), double.Parse(c["终点Y坐标"]));
                                Vector2d v = p1 - p2;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        m.Add("方向", "右");
                                    }
                                    else
                                    {
                                        m.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        m.Add("方向", "上");
                                    }
                                    else
                                    {
                                        m.Add("方向", "下");
                                    }
                                }
                            }
                            tempc.Add(m);
                        }
                        if (c.Keys.Contains("终点位置") && posits.Contains(c["终点位置"]))
                        {
                            StringPair m = new StringPair();
                            m.Add("位置", c["终点位置"]);
                            m.Add("X坐标", c["终点X坐标"]);
                            m.Add("Y坐标", c["终点Y坐标"]);
                            if (c.Keys.Contains("起点位置"))
                            {
                                Point2d p1 = new Point2d(double.Parse(m["X坐标"]), double.Parse(m["Y坐标"]));
                                Point2d p2 = new Point2d(double.Parse(c["起点X坐标"]), double.Parse(c["起点Y坐标"]));
                                Vector2d v = p1 - p2;
                                if (Math.Abs(v.X) > Math.Abs(v.Y))
                                {
                                    if (v.X > 0)
                                    {
                                        m.Add("方向", "右");
                                    }
                                    else
                                    {
                                        m.Add("方向", "左");
                                    }
                                }
                                else
                                {
                                    if (v.Y > 0)
                                    {
                                        m.Add("方向", "上");
                                    }
                                    else
                                    {
                                        m.Add("方向", "下");
                                    }
                                }
                            }
                            tempc.Add(m);
                        }
                    }
                }
            }

            // No entries remain when the board has no rows or when no line end shares a position
            // with a connector in the drawing.
            if (tempc.Count() == 0)
            {
                throw new SystemException("在原图及工装板上没有找到任何一个共同位置，请确认所选工装板是用所选图纸生成的...");
            }

            foreach (var p in tempc)
            {
                // Each entry gets an empty work code and its board coordinates at Z = 0; the
                // shared values are assigned before Draw.
                DraranexBoardConnectorFix hbc = new DraranexBoardConnectorFix("", p["位置"], sourceContent, tilesContent, new Point3d(double.Parse(p["X坐标"]), double.Parse(p["Y坐标"]), 0), allDwg);
                hbc.colorDict = colorDict;
                hbc.tilesContent = tilesContent;
                hbc.curys = curys;
                // Entries from lines with only one end carry no 方向, so dic keeps whatever value
                // the fix already holds.
                if (p.Keys.Contains("方向") && p["方向"] != ""){
				     hbc.dic = p["方向"];
				}
                hbc.Draw();
            }
        }

    }

    /// <summary>
    /// Wire drawer whose blockName is assigned a fixed value after the base constructor has run.
    /// </summary>
    public class DraranexWireFix:WireFix
    {
        public DraranexWireFix(StringPair Describ,Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            blockName = "亨通预装";
        }
    }

    public class DraranexConnectorFix : ConnectorFix
    {
        public DraranexConnectorFix(string WorkCode,string Posit,StringTable SourceContent,StringPair TilesContent,Point3d StartPoint,List<ObjectId> AllDwg):base(WorkCode,Posit,SourceContent,TilesContent,StartPoint,AllDwg)
        {
        }

        /// <summary>
        /// Selects this connector's wire rows, applies colour parsing and draws every wire twice,
        /// once for the wire graphics and once for its text.
        /// </summary>
        protected override void _draw_wire()
        {
            StringTable tempc = sourceContent + new StringTable();
            // Only rows carrying a 线号 are wire rows; all other rows are dropped before matching.
            tempc.RemoveAll(p => !p.Keys.Contains("线号"));
            
            // loc pairs 位置 with gx and 工位 with workCode, and it is applied to the wire rows
            // through StringTable's ^ operator.
            StringPair loc = new StringPair(new[] { "位置", "工位" }, new[] { this.gx, this.workCode });
            var wires = tempc ^ loc;

            string nocolorwire = "";
            // Colour parsing only happens when a colour dictionary was supplied; without one, rows
            // keep their raw 颜色 values and no alert appears.
            if (this.colorDict != null)
            {
                WireColor wc = new WireColor(this.colorDict);
                for (int i = 0; i < wires.Count; i++)
                {
                    if (wires[i]["颜色"] != "")
                    {
                        wires[i] = wc.RecordColorParse(wires[i]);
                    }
                    else
                    {
                        // Wire numbers with an empty colour are collected with a trailing space
                        // each, e.g. W1 and W5 give W1 W5 plus a space. They are reported in a
                        // single alert after the loop.
                        nocolorwire = nocolorwire + wires[i]["线号"] + " ";
                    }
                }
                if (nocolorwire != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + nocolorwire + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // First pass: one DraranexWireFix per wire at _shift, drawn with DrawSeHuan2.
            foreach (var v in wires)
            {
                WireFix hwf = new DraranexWireFix(v, this._shift);
                hwf.DrawSeHuan2();
                this._wires.Add(hwf);
                this.entitys.AddRange(hwf.entitys);
            }
            // Second pass: a fresh fix per wire, given colorDict and curys, draws the text. Both
            // passes add to _wires and entitys, so each wire is listed twice, and all first-pass
            // objects come before any second-pass ones.
            foreach (var v in wires)
            {
                WireFix hwf = new DraranexWireFix(v, this._shift);
                hwf.colorDict = this.colorDict;
                hwf.curys = this.curys;                
                hwf.DrawText();
                this._wires.Add(hwf);
                this.entitys.AddRange(hwf.entitys);
            }
        }
    }

    /// <summary>
    /// Work-station drawer that inserts one table block from wire and material rows and draws each
    /// connector below the previous one.
    /// </summary>
    public class DraranexWorkFix : WorkFix
    {
        public DraranexWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg) { }

        /// <summary>
        /// Builds the wire rows for this work code, fills missing E1 values from short-wire rows,
        /// and suffixes every column with its row number.
        /// </summary>
        StringTable _prepare_wire_info()
        {
            StringTable wirec = new StringTable(this.sourceContent.FindAll(p => p.Keys.Contains("线号")));
            StringPair loc = new StringPair();
            loc.Add("工位", this.workCode);
            wirec = wirec ^ loc;
            List<string> wires = new List<string>();
            foreach (var p in wirec)
            {
                wires.Add(p["线号"]);
            }
            wires.Distinct();

            //项目中存在一种情况是两个或多个线号连接起来构建成一个短路线，当类似情况时，为线表中增加“短路线号”这一列，添加短路线号包含的线号并用‘/’隔开
            //为了线号下面显示短路线主体，应当在显示线号是将主体线号显示成与短路线一样的数据。
            StringTable shortWireData=new StringTable(this.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            // Maps each wire number to the E1 of the first short-wire row that lists it. Example:
            // 短路线号 W1/W2/ with 搭接 W3 and E1 S1 maps W1, W2 and W3 to S1, and the empty piece after
            // the trailing slash is dropped.
            StringPair shortWires=new StringPair();
            foreach(var itm in shortWireData)
            {
                string wr=itm["短路线号"];
                var wrs=wr.Split('/').ToList();
                if(itm.Keys.Contains("搭接")){
                    wrs.Add(itm["搭接"]);
                }
                wrs.RemoveAll(p=>p=="");
                wrs.Distinct();
                // Every short-wire row is expected to carry an E1 column.
                string str=itm["E1"];
                foreach(var w in wrs)
                {
                    //将线号和短路线相关数据关联起来
                    if(!shortWires.Keys.Contains(w))
                        shortWires.Add(w,str);
                }
            }
            // ToDictionary builds a new dictionary for each row, so the E1 added below goes into
            // these dictionaries and not into the rows they were read from.
            wirec=new StringTable((from p in wirec select p.Select(q=>q).ToDictionary(k=>k.Key,k=>k.Value)).ToList());
            //找到未标出E1but有短路线相关信息的线，并赋予短路线相关的E1值
            wirec=new StringTable(wirec.Select(p=>{ if(!p.Keys.Contains("E1")&&shortWires.Keys.Contains(p["线号"])) { p.Add("E1",shortWires[p["线号"]]); } return p; }).ToList());

            //按顺序显示线束信息内容
            StringTable wirec2 = new StringTable(((from p in wirec select (p * new[] { "序号", "线号", "线种", "线径", "颜色", "E1" })).ToList()));
            StringTable wirec3 = new StringTable();
            // Rows are numbered from 1. A row without 序号 takes its number as 序号, and every key
            // gets the number appended, e.g. 线号 in the third row becomes 线号3, so all rows can
            // later be folded into one attribute set.
            int i = 0;
            foreach (var r in wirec2)
            {
                i++;
                if (!r.Keys.Contains("序号"))
                {
                    r.Add("序号", i.ToString());
                }
                StringPair p = new StringPair();
                foreach (var k in r.Keys)
                {
                    p.Add(k + i.ToString(), r[k]);
                }
                wirec3.Add(p);
            }
            return wirec3;
        }

        /// <summary>
        /// Builds one row per part group of the blocks at this work code's connector positions,
        /// with the summed quantity in 汇总, numbered like the wire rows.
        /// </summary>
        StringTable _prepare_mat_info()
        {
            // Connector and virtual connector blocks at this work code decide which positions are
            // counted.
            StringTable mats = new StringTable(this.sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            StringPair loc = new StringPair(new[] { "工位" }, new[] { this.workCode });
            mats = mats ^ loc;
            List<string> poss = new List<string>();
            foreach (var mt in mats)
            {
                if (mt.Keys.Contains("位置"))
                {
                    poss.Add(mt["位置"]);
                }
            }
            poss.Distinct();
            //把本工位上所有同位置的块放在同一个StringTable中
            StringTable condata = new StringTable();
            // All source rows at those positions are gathered whatever their block name or work
            // code, and wire rows are removed afterwards so only part blocks remain.
            foreach (var cd in this.sourceContent)
            {
                if (cd.Keys.Contains("位置") && poss.Contains(cd["位置"]))
                {
                    condata.Add(cd);
                }
            }
            condata.RemoveAll(p => p.Keys.Contains("线号"));

            StringTable temp = new StringTable();
            // mark comes from StringTable's / operator over the columns 名称, 编码 and 供应商; each of
            // its rows is matched back against condata with ^ to get that part's blocks.
            StringTable mark = condata / (new string[] { "名称", "编码", "供应商" }).ToList();
            StringTable parttb;
            foreach (var t in mark)
            {
                parttb = condata ^ t;
                // The quantity total counts 1 for each block whose "数量" is missing, empty or not
                // a number. For example, "2", "x" and an empty value sum to 4. A decimal such as
                // "1.5" counts as 1.5.
                double sum = parttb.Sum(p => { if (p.Keys.Contains("数量") && !string.IsNullOrEmpty(p["数量"])) { string num = p["数量"]; bool boo = double.TryParse(num, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty); if (boo) { return qty; } else { return 1d; } } else { return 1d; } });
                // Parsing uses the invariant culture and allows only digits and a decimal point,
                // so -2, 1,000 or a value with spaces counts as 1. The total is written with the
                // current culture.
                t.Add("汇总", sum.ToString());
                temp.Add(t);
            }
            StringTable tempA = new StringTable();
            int i = 0;
            foreach (var v in temp)
            {
                // Same numbering as the wire rows: 序号 defaults to the row number, and each key
                // gets that number as a suffix.
                i++;
                if (!v.Keys.Contains("序号"))
                {
                    v.Add("序号", i.ToString());
                }
                StringPair p = new StringPair();
                foreach (var k in v.Keys)
                {
                    p.Add(k + i.ToString(), v[k]);
                }
                tempA.Add(p);
            }
            return tempA;
        }

        /// <summary>
        /// Inserts one attribute block at startPoint holding every wire row, every material row and
        /// the page data, records it as one group, and moves the insertion point down 100.
        /// </summary>
        protected override void DrawTable()
        {
            List<ObjectId> ents = new List<ObjectId>();
            StringTable wirec = this._prepare_wire_info();
            StringTable matc = this._prepare_mat_info();

            // The tile data gets this work code and the page numbers. 块名 and the insertion point
            // are removed before being added again, so the fixed block name and the 0.0
            // coordinates replace any values carried over.
            StringPair tileContent = new StringPair(this.tilesContent);
            tileContent.Add("工位", this.workCode);
            tileContent.Add("总页", totalPage.ToString());
            tileContent.Add("页码", currentPage.ToString());
            tileContent.Remove("块名");
            tileContent.Remove("插入点X");
            tileContent.Remove("插入点Y");
            tileContent.Add("块名", "亨通分装图");
            tileContent.Add("插入点X", "0.0");
            tileContent.Add("插入点Y", "0.0");

            var temp = wirec + matc;
            temp.Add(tileContent);
            // Aggregate folds all rows into one StringPair with StringPair's + operator, putting
            // each next row on the left of the result so far. temp always holds tileContent, so
            // Aggregate never sees an empty sequence.
            var p = temp.Aggregate((acc, n) => { return n = n + acc; });
            ObjectId id = AttribBlock.InsertBlock(p, this.startPoint);
            ents.Add(id);

            workfixlist.Add(ents);
            this._current_insert_point -= new Vector3d(0, 100, 0);
        }

        /// <summary>
        /// Draws the connector at the current insertion point and keeps its entities as one group.
        /// The next connector goes 20 below this one's lowest corner, so connectors stack downward.
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            ConnectorFix conf = new DraranexConnectorFix(this.workCode, posit, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
            if (this.colorDict != null)
            {
               conf.colorDict = this.colorDict;
            }
            conf.curys = this.curys;
            conf.Draw();
            var ents = conf.entitys;

            this.workfixlist.Add(ents);
            this._current_insert_point = conf.MinCorner() - new Vector3d(0, 20, 0);
        }

    }

    public class DraranexPreFix : PreFix
    {
        /// <summary>
        /// Lays out one work drawing per work code, left to right from the point _get_point
        /// returns. With a start at (0,0) and three codes, they start at x = 0, 500 and 1000. Each
        /// drawing gets its page number i and the total count.
        /// </summary>
        public override void Draw()
        {
            this.startPoint = this._get_point();
            this._current_insert_point = this.startPoint;
            this.stride = 500;
            int i = 0;
            foreach (var w in this.workCodes)
            {
                i++;
                WorkFix wk = new DraranexWorkFix(w, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
                if (this.colorDict != null)
                {
                    wk.colorDict = this.colorDict;
                }
                wk.curys = this.curys;
                wk.totalPage = this.workCodes.Count;
                wk.currentPage = i;
                wk.Draw();
                this._current_insert_point += new Vector3d(this.stride, 0, 0);
            }
        }
    }

    /// <summary>
    /// Short-circuit drawer that passes its colour dictionary to every figure and packs the figures
    /// into framed pages.
    /// </summary>
    public class AllShortCutDraranex : AllShortCut
    {
        /// <summary>
        /// 线束的颜色字典
        /// </summary>
        public WireColor colorDict { get; set; }

        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            // Always creates a ShortCutDraranex, which the cast in Draw relies on.
            ShortCut sc = new ShortCutDraranex();
            sc.wireContent = wireContent;
            sc.sourceContent = sourceContent;
            sc.wireEnds = this._wireEnds;
            sc.shortDescrib = shortDescrib;
            sc.center = insertPoint;
            return sc;
        }

        /// <summary>
        /// _extract_wire_ends runs first because _wireEnds is handed to every figure. Short
        /// descriptions are drawn before merge descriptions, each one 150 to the right of the
        /// previous.
        /// </summary>
        public override void Draw()
        {
            this._extract_wire_ends();
            StringTable temps = this._extract_short_describ();
            temps.AddRange(this._extract_merge_describ());

            var point = this._get_point();
            Point2d p1 = new Point2d(point.X, point.Y);
            foreach (var des in temps)
            {
                ShortCut sc = this._init_one_short(this.wireContent, this.sourceContent, this._wireEnds, des, p1);
                ((ShortCutDraranex)sc).colorDict = colorDict;
                sc.Draw();
                this._shortCuts.Add(sc);
                p1 = p1 + new Vector2d(150, 0);
            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> ids = new List<List<ObjectId>>();
            foreach (var sc in this._shortCuts)
            {
                ids.Add(sc.entitys);
            }

            var point = this._get_point();

            // The frame takes its attributes from the first source row holding both 线束名称 and 线束编号,
            // with 块名 replaced by the frame block name and the insertion keys removed. Without
            // such a row, the frame carries only the block name.
            StringPair framedesc = this.sourceContent.Find(p => p.Keys.Contains("线束名称") && p.Keys.Contains("线束编号"));
            if (framedesc != null)
            {
                framedesc = new StringPair(framedesc.Keys, framedesc ^ framedesc.Keys);
                framedesc.Remove("块名");
                framedesc.Remove("插入点X");
                framedesc.Remove("插入点Y");
                framedesc.Add("块名", "短路工艺卡外框");
            }
            else
            {
                framedesc = new StringPair(new[] { "块名" }, new[] { "短路工艺卡外框" });
            }

            int i = 0;
            List<EntityPack> eps = new List<EntityPack>();
            // Each pass asks EntityPack to place groups from ids inside one frame within the given
            // shift bounds. After the alert, a failed pass drops the first group so the loop can
            // move on. A successful pass keeps the page and moves the next frame 300 down.
            while (ids.Count > 0)
            {
                EntityPack ep = new EntityPack();
                ep.outFrame = framedesc;
                ep.minShift = new Point2d(0, -240.02);
                ep.maxShift = new Point2d(180.03, -10);
                ep.insertPoint = new Point2d(point.X, point.Y);
                bool b = ep.Pack(ids);
                if (!b)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if(ids.Count>0)
                         ids.RemoveAt(0);
                }
                else
                {
                    eps.Add(ep);
                    point -= new Vector3d(0, 300, 0);
                }
            }
            // Pages are numbered from 1 only after packing, because the total count is known only
            // then.
            for (i = 0; i < eps.Count; i++)
            {
                eps[i].SetPage(1 + i);
                eps[i].TotalPage(eps.Count);
            }
        }
    }
}
