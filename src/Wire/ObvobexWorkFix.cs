/*
 * Lays out one work station's sheets and connector sketches in the current AutoCAD drawing, built
 * from the rows of sourceContent. DrawTable gathers this station's wire rows (deduplicated, typed,
 * numbered, with cut length) and its connector materials (grouped and totalled). It pages them 24
 * wires and 17 materials to a sheet and inserts one attribute block per sheet, each 330 units
 * above the last. It leaves _current_insert_point below the first sheet; DrawConnector draws each
 * connector there through ObvobexConnectorFix, frames it with a titled box and moves the point
 * below what was drawn, so that point is state handed from one drawing call to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;

namespace Wire
{
    public class ObvobexWorkFix : WorkFix
    {
        public ObvobexWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }

        #region 绘制PH1-细表
        /// <summary>
        /// 绘制细表
        /// </summary>
        protected override void DrawTable()
        {
            //取出线束信息
            StringTable wireTable = _prepare_wire_info();
            //取出物料信息
            StringTable matTable = _prepare_mat_info();
            //添加工位等信息
            StringPair tilesInfor = new StringPair(tilesContent);
            // The sheet attributes start from a copy of tilesContent plus the work code; 总页 and 页码
            // are dropped first if present, so each holds this object's totalPage and currentPage
            // rather than a value carried in from tilesContent.
            tilesInfor.Add("工位", workCode);
            if (tilesInfor.Keys.Contains("总页"))
                tilesInfor.Remove("总页");
            tilesInfor.Add("总页", totalPage.ToString());
            if (tilesInfor.Keys.Contains("页码"))
                tilesInfor.Remove("页码");
            tilesInfor.Add("页码", currentPage.ToString());

            //序对每24个取出一个具体列表作为后续绘制分块列表
            List<StringTable> wireList = new List<StringTable>();
            //临时计数器
            int i = 0;
            //临时值保存区
            StringTable temp = null;
            // Splits wire rows into chunks of 24: a new chunk starts whenever i is a multiple of
            // 24, so 50 rows give chunks of 24, 24 and 2. Because i starts at 0, temp is always
            // created before the else branch uses it.
            foreach (StringPair p in wireTable)
            {
                if (i % 24 == 0)
                {
                    temp = new StringTable();
                    temp.Add(p);
                    wireList.Add(temp);
                }
                else
                {
                    temp.Add(p);
                }
                i++;
            }
            //配件以17个一组分块
            List<StringTable> matList = new List<StringTable>();
            //临时计数器
            i = 0;
            // Same chunking for materials at 17 per chunk, so 20 rows give 17 and 3; temp is
            // replaced at i == 0, so no wire chunk is touched.
            foreach (StringPair p in matTable)
            {
                if (i % 17 == 0)
                {
                    temp = new StringTable();
                    temp.Add(p);
                    matList.Add(temp);
                }
                else
                {
                    temp.Add(p);
                }
                i++;
            }

            //开始逐一分块绘制
            //记录块的插入点
            Dictionary<int, Point3d> insertpoints = new Dictionary<int, Point3d>();
            //绘制块

            if (wireList.Count > 0)
            {
                // One sheet per chunk index up to the longer list: with 3 wire chunks and 2
                // material chunks, sheet 3 carries wires only; with more material chunks, the
                // later sheets get an empty wire table.
                for (int j = 0; j < Math.Max(wireList.Count, matList.Count); j++)
                {
                    // Only insertpoints[0] is read afterwards, to place the connector area
                    // relative to the first sheet.
                    insertpoints.Add(j, startPoint);

                    // Block name and insertion keys are reset on every sheet; the stored offset is
                    // 0,0 while the real position goes to InsertBlock as startPoint.
                    tilesInfor.Remove("块名");
                    tilesInfor.Remove("插入点X");
                    tilesInfor.Remove("插入点Y");

                    tilesInfor.Add("块名", "瑞润分装图");
                    tilesInfor.Add("插入点X", "0.0");
                    tilesInfor.Add("插入点Y", "0.0");

                    //修改键名
                    StringTable wiretemp = new StringTable();
                    // Suffixes each key with the row's 1-based position on this sheet, so the
                    // third wire row's 线号 becomes 线号3; this keeps keys distinct once all rows are
                    // merged into one StringPair, and k restarts on each sheet.
                    int k = 0;
                    foreach (StringPair key in j < wireList.Count ? wireList[j] : new StringTable())
                    {
                        k++;
                        StringPair sptemp = new StringPair();
                        foreach (string ck in key.Keys)
                        {
                            sptemp.Add(ck + k.ToString(), key[ck]);
                        }
                        wiretemp.Add(sptemp);
                    }
                    StringTable mattemp = new StringTable();
                    // Materials are numbered from 1 independently of the wires, so wire and
                    // material keys both end in 1, 2, … on the same sheet.
                    k = 0;
                    if (j < matList.Count)
                    {
                        foreach (StringPair key in matList[j])
                        {
                            k++;
                            StringPair sptemp = new StringPair();
                            foreach (string ck in key.Keys)
                            {
                                sptemp.Add(ck + k.ToString(), key[ck]);
                            }
                            mattemp.Add(sptemp);
                        }
                    }
                    StringTable block = wiretemp + mattemp;
                    block.Add(tilesInfor);
                    //插入表格到CAD空间
                    StringPair bp = block.Aggregate((p, n) => n = n + p);
                    AttribBlock.InsertBlock(bp, startPoint);
                    // Each following sheet is placed 330 units higher.
                    this.startPoint = this.startPoint + new Vector3d(0, 330, 0);
                }
                // Connector drawings start 30 to the right of and 330 below the first sheet: a
                // first point of (0,0) gives (30,-330).
                this._current_insert_point = insertpoints[0] - new Vector3d(-30, 330, 0);
                return;
            }


            // Reached only when there are no wire rows: each sheet holds one 17-row material
            // chunk.
            if (matList.Count > 0)
            {
                for (int j = 0; j < matList.Count; j++)
                {
                    insertpoints.Add(j, startPoint);

                    tilesInfor.Remove("块名");
                    tilesInfor.Remove("插入点X");
                    tilesInfor.Remove("插入点Y");

                    tilesInfor.Add("块名", "瑞润分装图");
                    tilesInfor.Add("插入点X", "0.0");
                    tilesInfor.Add("插入点Y", "0.0");

                    //修改键名
                    int k = 0;
                    StringTable mattemp = new StringTable();
                    if (j < matList.Count)
                    {
                        foreach (StringPair key in matList[j])
                        {
                            k++;
                            StringPair sptemp = new StringPair();
                            foreach (string ck in key.Keys)
                            {
                                sptemp.Add(ck + k.ToString(), key[ck]);
                            }
                            mattemp.Add(sptemp);
                        }
                    }
                    StringTable block = mattemp;
                    block.Add(tilesInfor);
                    //插入表格到CAD空间
                    StringPair bp = block.Aggregate((p, n) => n = n + p);
                    AttribBlock.InsertBlock(bp, startPoint);
                    this.startPoint = this.startPoint + new Vector3d(0, 330, 0);
                }
                this._current_insert_point = insertpoints[0] - new Vector3d(-30, 330, 0);
                return;
            }

            // With neither wires nor materials, one sheet carrying only the title entries is still
            // inserted, and startPoint is not advanced.
            StringTable blocks = new StringTable();
            tilesInfor.Remove("块名");
            tilesInfor.Remove("插入点X");
            tilesInfor.Remove("插入点Y");

            tilesInfor.Add("块名", "瑞润分装图");
            tilesInfor.Add("插入点X", "0.0");
            tilesInfor.Add("插入点Y", "0.0");

            blocks.Add(tilesInfor);

            StringPair block2 = blocks.Aggregate((p, n) => n = n + p);
            AttribBlock.InsertBlock(block2, startPoint);

            _current_insert_point = this.startPoint - new Vector3d(-30, 330, 0);
            return;

        }
        #endregion
        #region 线号排序
        /// <summary>
        /// 整理线号列表
        /// </summary>
        /// <returns>线号列表</returns>
        private StringTable _prepare_wire_info()
        {
            StringTable wires = new StringTable();
            //选取线表
            //线表中的【线号】不为空，同一工位的线号合并
            wires = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            // Keeps the 线号 rows, narrowed by the ^ operator against this work code.
            wires = wires ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            #region 过滤重复编码部分，主要用于主副表的导入
            // 过滤重复编码
            StringTable newDatas = new StringTable();
            List<string> fiterss = new List<String>();
            // Keeps the first row seen for each 线号 and drops later rows with the same number, so a
            // number repeated across imported tables appears once.
            foreach (StringPair info in wires)
            {
                if (info.Keys.Contains("线号"))
                    if (!fiterss.Contains(info["线号"]))
                    {
                        fiterss.Add(info["线号"]);
                        newDatas.Add(info);
                    }
            }
            wires = newDatas;
            #endregion
            #region
            //添加类型
            //先处理T接短路线和结合线，然后处理绞线和护套线

            //获取存在结合线的线号列表
            StringTable shortwires = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            StringPair shortings = new StringPair();
            // Maps each number listed in 短路线号 (split on '/') and in 搭接 to that row's E1 value,
            // skipping empty entries; when a number occurs in several rows, the first row's E1 is
            // kept. For example 短路线号 "W1/W2" with 搭接 "W3" maps W1, W2 and W3 to that row's E1.
            foreach (StringPair key in shortwires)
            {
                string strs = key["短路线号"];
                List<string> shorts = strs.Split('/').ToList();
                if (key.Keys.Contains("搭接"))
                {
                    shorts.Add(key["搭接"]);
                }
                //去除空白
                shorts.RemoveAll(p => p == "");
                //去重
                shorts.Distinct();
                string fromcode = key["E1"];
                foreach (string short1 in shorts)
                {
                    if (!shortings.Keys.Contains(short1))
                        shortings.Add(short1, fromcode);
                }
            }

            //复制每一行
            wires = new StringTable(
                wires.Select(p => p.Select(q => q)
                    .ToDictionary(k => k.Key, k => k.Value))
                    .ToList()
            );

            // Rows were rebuilt from their key/value pairs just above, so the 类型 added here goes
            // on new dictionaries. An existing 类型 is kept; otherwise the short-wire map wins, then
            // JX/jx, then HT/ht, else 单支线, so "HTJX1" becomes 绞线 and a mapped "JX5" becomes 结合线.
            wires = new StringTable(wires.Select(p =>
                {
                    if (!p.Keys.Contains("类型") && (shortings.Keys.Contains(p["线号"])))
                    {
                        p.Add("类型", "结合线");
                    }
                    else if (!p.Keys.Contains("类型") && (p["线号"].IndexOf("JX") != -1 || p["线号"].IndexOf("jx") != -1))
                    {
                        p.Add("类型", "绞线");
                    }
                    else if (!p.Keys.Contains("类型") && (p["线号"].IndexOf("HT") != -1 || p["线号"].IndexOf("ht") != -1))
                    {
                        p.Add("类型", "护套线");
                    }
                    else if (!p.Keys.Contains("类型"))
                    {
                        p.Add("类型", "单支线");
                    }

                    return p;
                }).ToList());
            #endregion

            //选取必要的列

            wires = new StringTable((from p in wires select p * new string[] { "线号", "线径", "颜色", "类型" }).ToList());
            //添加裁线长度
            StringTable newWires = new StringTable();

            //添加序号
            int i = 0;
            // Numbers rows from 1, counting only those with a non-empty 线号, and takes 裁线长度 from
            // the first workwireContent row with the same number; with no match that column is
            // left out. An existing 序号 is kept.
            foreach (StringPair p in wires)
            {
                if (string.IsNullOrEmpty(p["线号"]))
                {
                    continue;
                }
                string code = p["线号"];
                i++;
                StringTable wiretab = workwireContent ^ new StringPair(new string[] { "线号" }, new string[] { code });

                if (wiretab.Count > 0)
                {
                    StringPair pt = wiretab[0];
                    p.Add("裁线长度", pt["裁线长度"]);
                }
                if (!p.Keys.Contains("序号"))
                {
                    p.Add("序号", i.ToString());
                }
                newWires.Add(p);

            }

            return newWires;
        }

        /// <summary>
        /// Finds the positions of this station's connector and virtual connector rows, then gathers
        /// the non-wire rows at those positions, drops terminals, seals and plugs, and totals the
        /// rest per 名称/编码/供方编码.
        /// </summary>
        private StringTable _prepare_mat_info()
        {
            StringTable mats = new StringTable();

            mats = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            mats = mats ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            List<string> positions = new List<string>();
            foreach (StringPair key in mats)
            {
                if (key.Keys.Contains("位置"))
                    positions.Add(key["位置"]);
            }
            positions.Distinct();

            StringTable temp = new StringTable();
            // Rows come from the whole sourceContent, so an accessory at one of these positions is
            // included whatever its 工位.
            foreach (StringPair key in sourceContent)
            {
                if (key.Keys.Contains("位置") && positions.Contains(key["位置"]))
                {
                    temp.Add(key);
                }
            }

            //清除带线号的物料
            temp.RemoveAll(p => p.Keys.Contains("线号"));
            //清除不计数的物料
            temp.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "端子");
            //清除特定编码的物料
            temp.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "防水栓");
            //清除特定编码的物料
            temp.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "防水堵");
            //添加计数列
            //添加排序
            if (temp.Count() > 0)
            {
                // Sorts by 名称 with culture-sensitive string.Compare; rows without 名称 compare as
                // empty and so come first.
                temp.Sort((p, q) =>
                {
                    string str1 = p.Keys.Contains("名称") ? p["名称"] : "";
                    string str2 = q.Keys.Contains("名称") ? q["名称"] : "";
                    return string.Compare(str1, str2);
                });
            }


            StringTable matsend = new StringTable();
            // The / operator over 名称, 编码 and 供方编码 yields the rows looped over below; each is
            // matched back against temp with ^ to collect the rows whose quantities go into its
            // 汇总.
            StringTable first = temp / new List<string>() { "名称", "编码", "供方编码" };
            foreach (StringPair key in first)
            {
                StringTable key1 = (temp ^ key);

                // A numeric quantity is summed as its number, and anything else counts
                // as 1. For example, "2", "3" and "abc" give 6.
                double count = key1.Sum(p =>
                                   {
                                       if (p.Keys.Contains("数量") && !string.IsNullOrEmpty(p["数量"]) &&
                                         double.TryParse(p["数量"], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty))//判断是否为数字
                                           return qty;
                                       else
                                           return 1d;
                                   });
                // count.ToString() formats with the current culture, while the quantities were
                // parsed with the invariant culture.
                key.Add("汇总", count.ToString());
                matsend.Add(key);
            }

            return matsend;

        }

        #endregion


        /// <summary>
        /// 连接器包围盒插入点
        /// </summary>
        public List<Point2d> interpoint = new List<Point2d>();
        /// <summary>
        /// 绘制连接器附图
        /// </summary>
        /// <param name="posit">位置号</param>
        protected override void DrawConnector(string posit)
        {
            #region 获取连接器功能、编码信息
            string fun = "";
            //连接器编码
            string bianma = "";
            // Connector data comes from the first matching row, connector or virtual connector, at
            // this position; an empty 编码 or 功能 leaves the string empty.
            StringPair s1 = new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", posit });
            StringPair s2 = new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit });
            StringTable temps = (sourceContent ^ s1) + (sourceContent ^ s2);

            if (temps.Count() > 0)
            {
                StringPair temp = temps[0];
                if (temp.Keys.Contains("编码") && temp["编码"] != "")
                    bianma = temp["编码"];
                if (temp.Keys.Contains("功能") && temp["功能"] != "")
                    fun = temp["功能"];
            }
            #endregion

            #region 获取输出表

            //连接器的附图以线号列表来制定
            StringTable lineTable = this.sourceContent + new StringTable();
            // 仅限
            lineTable.RemoveAll(p => !p.Keys.Contains("线号"));

            // sp matches wire rows at this position in any station, and sp1 only those also in
            // this station.
            StringPair sp = new StringPair(new string[] { "位置" }, new string[] { posit });
            StringPair sp1 = new StringPair(new string[] { "位置", "工位" }, new string[] { posit, workCode });


            StringTable linedest = lineTable ^ sp;
            StringTable linesource = lineTable ^ sp1;
            StringTable send = new StringTable();
            foreach (StringPair key in linedest)
            {
                if (key.Keys.Contains("线号") && key["线号"] != "")
                    send.Add(key);
            }

            StringTable send2 = new StringTable();
            foreach (StringPair key in linesource)
            {
                if (key.Keys.Contains("线号") && key["线号"] != "")
                    send2.Add(key);
            }

            string bianma2 = "";
            // Equal counts mean every wire with a non-empty number at this position belongs to
            // this station; only then is the lock note built from the 编码 of the 卡扣 and 二次锁片 rows
            // there. For example, codes A and B give the fixed prefix followed by "A、B".
            if (send2.Count() == send.Count())
            {
                //取出卡扣部分连接线
                StringPair ss = new StringPair(new string[] { "名称", "位置" }, new string[] { "卡扣", posit });
                //'取出连接器部分连接线
                StringPair ss1 = new StringPair(new string[] { "名称", "位置" }, new string[] { "二次锁片", posit });

                StringTable si1 = sourceContent ^ ss;
                StringTable si2 = sourceContent ^ ss1;
                StringTable si = si1 + si2;
                if (si.Count() > 0)
                {
                    for (int j = 0; j < si.Count(); j++)
                    {
                        StringPair k = si[j];
                        if (k.Keys.Contains("编码") && k["编码"] != "")
                        {
                            if (bianma2 == "")
                                bianma2 = "导线插入后，锁好二次锁片 " + k["编码"];
                            else
                                bianma2 = bianma2 + "、" + k["编码"];
                        }
                    }
                }
            }


            #endregion





            // The connector drawer starts at _current_insert_point and shares this object's color
            // dictionary, curys and ljqtable; Draw must run before _draw_boundingbox because the
            // frame is sized from conn.entitys.
            ConnectorFix conn = new ObvobexConnectorFix(this.workCode, posit, this.sourceContent, this.tilesContent, this._current_insert_point, allDwg);
            //颜色字典
            if (this.colorDict != null)
                conn.colorDict = this.colorDict;
            conn.curys = this.curys;  //线与线端子折起线经对应表
            conn.ljqtable = this.ljqtable;
            (conn as ObvobexConnectorFix).connectorCode = bianma;
            conn.Draw();
            _draw_boundingbox(conn, bianma, posit, fun, bianma2);
            // The next connector begins 40 units below this one's lowest corner; if nothing was
            // drawn, the point stays where it was.
            if (conn.entitys.Count() > 0)
                this._current_insert_point = conn.MinCorner() - new Autodesk.AutoCAD.Geometry.Vector3d(0, 40, 0);

        }

        /// <summary>
        /// Frames the drawn connector with a 10-unit margin, adds a two-band title strip above it
        /// and writes the code, position, function and optional lock note; it draws nothing when
        /// the connector has no entities.
        /// </summary>
        protected void _draw_boundingbox(ConnectorFix connector, string bianma, string posit, string funname, string fjinfor)
        {

            if (connector.entitys.Count() == 0)
                return;
            Point3d c1 = connector.entitys.MinCorner();
            Point3d c2 = connector.entitys.MaxCorner();

            // For corners (0,0) and (40,20), center is (20,10) and rect is (30,20), half the size
            // plus the margin.
            Point2d center = new Point2d(c1.X + (c2.X - c1.X) / 2, c1.Y + (c2.Y - c1.Y) / 2);
            Point2d rect = new Point2d((c2.X - c1.X) / 2 + 10, (c2.Y - c1.Y) / 2 + 10);

            CadSimpleSkitch css = new CadSimpleSkitch();
            css.DrawSqure(center, rect);
            css.Commit();

            // The strip spans x from c1.X-10 to c2.X+10; with corners (0,0) and (40,20), the lower
            // band runs over y 30 to 33.5 and is split at x -2 by the a5–a6 line, and the upper
            // band runs over y 33.5 to 37.
            Point3d a1 = new Point3d(c2.X + 10, c2.Y + 10, 0);
            Point3d a2 = new Point3d(c2.X + 10, a1.Y + 3.5, 0);
            Point3d a3 = new Point3d(c1.X - 10, c2.Y + 10, 0);
            Point3d a4 = new Point3d(a3.X, a3.Y + 3.5, 0);

            Point3d a5 = new Point3d(a4.X + 8, a4.Y, 0);
            Point3d a6 = new Point3d(a5.X, a5.Y - 3.5, 0);

            Point3d a7 = new Point3d(a2.X, a2.Y + 3.5, 0);
            Point3d a8 = new Point3d(a4.X, a4.Y + 3.5, 0);

            this._draw_interline(a1, a2);
            this._draw_interline(a2, a4);
            this._draw_interline(a3, a4);
            this._draw_interline(a5, a6);
            this._draw_interline(a2, a7);
            this._draw_interline(a7, a8);
            this._draw_interline(a8, a4);

            // Centres the connector code in the upper band, shifted by 1.5 and 0.8: (18.5, 34.45)
            // in the example.
            Point2d b1 = new Point2d(a8.X + (a7.X - a8.X) / 2 - 1.5, a2.Y + (a7.Y - a2.Y) / 2 - 0.8);
            this._draw_squre_text(b1, bianma, 'C');

            // posit is centred in the 8-wide left cell of the lower band at (-6, 30.95), and
            // funname starts 5 units to its right, just past the divider.
            Point2d b2 = new Point2d(a4.X + (a5.X - a4.X) / 2, a6.Y + (a5.Y - a6.Y) / 2 - 0.8);
            this._draw_squre_text(b2, posit, 'C');
            Point2d b3 = new Point2d(b2.X + 5, b2.Y);
            this._draw_squre_text(b3, funname, 'L');

            if (fjinfor != "")
            {
                // The lock note starts 1.5 units inside the frame's lower-left corner: center
                // minus rect is (-10,-10), so (-8.5,-8.5) in the example.
                Point2d b4 = new Point2d(-rect.X, -rect.Y) + center.GetAsVector();
                b4 = new Point2d(b4.X + 1.5, b4.Y + 1.5);
                this._draw_squre_text(b4, fjinfor, 'L');
            }

        }

        /// <summary>
        /// Each call opens and commits its own CadSimpleSkitch, so every line is committed on its
        /// own.
        /// </summary>
        protected void _draw_interline(Point3d start, Point3d end)
        {
            CadSimpleSkitch css = new CadSimpleSkitch();
            css.DrawLine(start, end);
            css.Commit();
        }

        /// <summary>
        /// Writes the text with fixed sizes 2 and 0.8 and alignment al, such as the 'C' and 'L'
        /// used above, committed on its own.
        /// </summary>
        protected void _draw_squre_text(Point2d insert, string infor, char al)
        {
            char a = al;
            CadSimpleSkitch css = new CadSimpleSkitch();
            css.DrawText(infor, insert, insert, 2, 0.8, a);
            css.Commit();
        }
        protected override void pack()
        {


        }

    }
}
