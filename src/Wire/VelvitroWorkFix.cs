/*
 * Builds one station's sheet from the shared source table: paged wire and material lists in frame
 * blocks, plus the label lines for connector drawings. DrawTable calls _prepare_wire_info and
 * _prepare_mat_info, splits their rows into pages of 60 wires and 30 materials, numbers each cell
 * key by its row, and inserts one frame block per page, stacking the frames 330 units upward. It
 * leaves _current_insert_point 30 units right of and 330 below the first frame. DrawConnector
 * collects the connector, accessory and closed-tube codes at a position, passes them as allinfors
 * to a VelvitroConnectorFix drawn at _current_insert_point, and then moves that point below the
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    /// <summary>
    /// Only the table step and the connector step are overridden here; Draw itself comes from
    /// WorkFix and is what VelvitroPreFix calls.
    /// </summary>
    public class VelvitroWorkFix : WorkFix
    {
        /// <summary>
        /// Passes everything to WorkFix unchanged; the caller sets workwireContent, the page
        /// numbers, colorDict and curys after construction.
        /// </summary>
        public VelvitroWorkFix(String WorkCode, Fenbevia.StringTable SourceContent, Fenbevia.StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : 
            base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg) { }

        // 整理线缆信息
        private Fenbevia.StringTable _prepare_wire_info()
        {
            // The candidate wires are the rows that carry 线号, combined through ^ with the pair 工位
            // = this work code.
            var WireInfo = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")))^new Fenbevia.StringPair(new string[] { "工位" }, new string[] { workCode });

            var TempTable = new Fenbevia.StringTable();
            List<String> WireTemp = new List<string>();

            // Keeps the first row for each wire number, so the rows W1, W2, W1 leave W1 and W2 in
            // their first-seen order.
            foreach (var item in WireInfo)
            {
                if (item.Keys.Contains("线号") && !WireTemp.Contains(item["线号"]))
                {
                    WireTemp.Add(item["线号"]);
                    TempTable.Add(item);
                }
            }

            // Builds a map from every wire named in a 短路线号 row (slash-separated, plus any 搭接
            // value) to that row's E1 value. E1 is read without a key check.
            var sourceShort = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            var shortWires = new Fenbevia.StringPair();

            foreach (var item in sourceShort)
            {
                var Ss = item["短路线号"];
                var SL = Ss.Split('/').ToList();
                if (item.Keys.Contains("搭接"))
                {
                    SL.Add(item["搭接"]);
                }

                // Splitting "A//B" produces an empty entry; removing it keeps "" out of the wire
                // map.
                SL.RemoveAll(p => p == "");

                SL.Distinct();

                var end = item["E1"];

                foreach (var rr in SL)
                {
                    // Only the first E1 seen for a wire is kept; a later row naming the same wire
                    // is ignored.
                    if (!shortWires.Keys.Contains(rr))
                    {
                        shortWires.Add(rr, end);
                    }
                }
            }

            // 规范化名称
            TempTable = new Fenbevia.StringTable(TempTable.Select(p => p.ToDictionary(k => k.Key, k => k.Value)).ToList());

            // 类型 is filled only when a row lacks it. A wire in the short map becomes 结合线.
            // Otherwise a 线号 containing JX or jx becomes 绞线, then one containing HT or ht becomes
            // 护套线, and anything else becomes 单支线. For example, HTJX1 becomes 绞线 because JX is
            // tested first; mixed case such as Jx matches neither test. A row that already has a
            // type keeps it.
            TempTable = new Fenbevia.StringTable(TempTable.Select(p =>
            {
                if (!p.Keys.Contains("类型") && shortWires.Keys.Contains(p["线号"]))
                {
                    p.Add("类型", "结合线");
                }
                else
                {
                    if (!p.Keys.Contains("类型"))
                    {
                        if (p["线号"].IndexOf("JX") != -1 || p["线号"].IndexOf("jx") != -1)
                        {
                            p.Add("类型", "绞线");
                        }
                    }

                    if (!p.Keys.Contains("类型"))
                    {
                        if (p["线号"].IndexOf("HT") != -1 || p["线号"].IndexOf("ht") != -1)
                        {
                            p.Add("类型", "护套线");
                        }
                    }

                    if (!p.Keys.Contains("类型"))
                    {
                        p.Add("类型", "单支线");
                    }
                }
                return p;
            }).ToList());

            // 按顺序重组 并列序号
            TempTable = new Fenbevia.StringTable(TempTable.Select(p => p * new string[] { "线号", "线种", "线径", "颜色" }).ToList());

            Fenbevia.StringTable List = new Fenbevia.StringTable();

            // 加入序号,数值略过。加入裁线长度
            int cnt = 0;
            // Rows with an empty 线号 are skipped and do not advance cnt, so wires A, "", B get 1
            // and 2. A row that already has 序号 keeps it but still uses up a number.
            foreach (var item in TempTable)
            {
                if (!String.IsNullOrEmpty(item["线号"]))
                {
                    var wname = item["线号"];
                    cnt++;
                    // Looks the wire up in the user-selected wiring table and copies 裁线长度 from the
                    // first matching row. A wire missing from that table gets no 裁线长度 key.
                    var Times = workwireContent^new Fenbevia.StringPair(new string[] { "线号" }, new string[] { wname });
                    if (Times.Count > 0)
                    {
                        var times = Times[0];
                        item.Add("裁线长度", times["裁线长度"]);
                    }

                    if (!item.Keys.Contains("序号"))
                    {
                        item.Add("序号", cnt.ToString());
                    }

                    List.Add(item);
                }
            }

            return List;
        }

        // 整理材料信息
        private Fenbevia.StringTable _prepare_mat_info()
        {
            // 规则是：以连接器为准，位置统一作为筛选标准

            var ConneInfo = new Fenbevia.StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器")) ^ new Fenbevia.StringPair(new string[] { "工位" }, new string[] { workCode });

            // Gathers the 位置 of every connector and virtual connector at this station; these
            // positions decide which source rows count as material.
            List<String> posits = new List<string>();
            foreach (var item in ConneInfo)
            {
                if (item.Keys.Contains("位置"))
                {
                    posits.Add(item["位置"]);
                }
            }

            posits.Distinct();

            var MatInfo = new Fenbevia.StringTable();
            // Any source row at one of those positions is taken, whatever its 块名, so wires and
            // accessories come along here and are removed further down.
            foreach (var item in sourceContent)
            {
                if (item.Keys.Contains("位置"))
                {
                    if (posits.Contains(item["位置"]))
                    {
                        MatInfo.Add(item);
                    }
                }
            }

            // 加入管子
            var Gzlist = new Fenbevia.StringTable();
            List<String> gzuse = new List<String> { };
            // Only closed tubes (名称 containing 闭口) with a non-empty 编码 are candidates for the
            // material list.
            foreach (var item in sourceContent ^ new Fenbevia.StringPair(new string[] { "块名" }, new string[] { "管" }))
            {
                if (item.Keys.Contains("名称")
                    && item["名称"].IndexOf("闭口") > -1
                    && item.Keys.Contains("编码")
                    && item["编码"] != ""
                    && !gzuse.Contains(item["编码"]))
                {
                    Gzlist.Add(item);
                }
            }

            // A tube position such as "P1/P2" names several positions; the tube is added once when
            // any of them matches and the position loop above has not added it, so a tube spanning
            // two connectors of this station counts once.
            List<String> gzp = new List<string> { };
            foreach (var item in Gzlist)
            {
                if (item.Keys.Contains("位置"))
                {
                    // 带 / , 分割
                    if (item["位置"].IndexOf("/") > -1)
                    {
                        // Splitting "P1/P2" gives P1 and P2, and each part is checked against this
                        // station's positions.
                        gzp = System.Text.RegularExpressions.Regex.Split(item["位置"], "/"
                            , System.Text.RegularExpressions.RegexOptions.None).ToList();
                    }
                    else
                    {
                        gzp = new List<string> { item["位置"] };
                    }

                    foreach (var pit in gzp)
                    {
                        if (posits.Contains(pit))
                        {
                            if (!MatInfo.Contains(item)) MatInfo.Add(item);
                            break;
                        }
                    }
                }
            }

            // 删除所有的线缆
            MatInfo.RemoveAll(p => p.Keys.Contains("线号"));
            // Wires, terminal accessories and waterproof plugs are left out of the material list;
            // these filters index 块名 directly, so every row must carry it. Rows without a 名称 key are kept.
            MatInfo.RemoveAll(p => (p.Keys.Contains("名称") && p["名称"] == "端子" && p["块名"] == "附件"));
            MatInfo.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");

            // 按名称排序
            if (MatInfo.Count() > 0)
            {
                // Rows without 名称 sort as the empty string and so come first; string.Compare here
                // uses the current culture.
                MatInfo.Sort((p, q) =>
                {
                    string x = p.Keys.Contains("名称") ? p["名称"] : "", y = q.Keys.Contains("名称") ? q["名称"] : "";
                    return string.Compare(x, y);
                });
            }


            // 再次统计？（编码和名称）
            var stc = new Fenbevia.StringTable();
            // Each row of the / result keyed by 名称 and 编码 is matched back against MatInfo with ^.
            // The 数量 values of the matching rows are then summed into that row's 汇总.
            var one = MatInfo/(new List<string> { "名称", "编码" });

            foreach (var item in one)
            {
                var tres = MatInfo^item;
                // A numeric quantity is added as its value; a missing, empty or
                // non-numeric quantity such as "-1" counts as 1. Three rows with quantities
                // "2", "", "x" sum to 4.
                var sum = tres.Sum(p =>
                {
                    if (p.Keys.Contains("数量") && !String.IsNullOrEmpty(p["数量"]))
                    {
                        string ed = p["数量"];
                        // AllowDecimalPoint with the invariant culture accepts "2" and "1.5" but
                        // rejects thousands separators and surrounding spaces, so "1,000" or " 3"
                        // also count as 1.
                        var bol = double.TryParse(ed, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                        if (bol)
                        {
                            return qty;
                        }
                        else
                        {
                            return 1.0;
                        }
                    }
                    else
                    {
                        return 1.0;
                    }
                });

                item.Add("汇总", sum.ToString());
                stc.Add(item);
            }

            // 加入材料表序号
            var resTab = new Fenbevia.StringTable();
            // M序号 numbers the grouped materials from 1. A row that already has M序号 keeps it but
            // still advances the count, and 单位 defaults to 个 when missing.
            var cnt = 0;
            foreach (var item in stc)
            {
                cnt++;
                if (!item.Keys.Contains("M序号"))
                {
                    item.Add("M序号", cnt.ToString());
                }

                if (!item.Keys.Contains("单位"))
                {
                    item.Add("单位", "个");
                }

                resTab.Add(item);
            }

            return resTab;
        }

        // 重载框架
        protected override void DrawTable()
        {
            var WireInfo = _prepare_wire_info();
            var accInfo = _prepare_mat_info();
            // 图框信息
            var TableInfo = new Fenbevia.StringPair(tilesContent);

            // 工位 and 日期 (as yyyy-MM-dd) are filled only when the title data lacks them, while 总页
            // and 页码 are always replaced with this sheet's page values.
            if (!TableInfo.Keys.Contains("工位"))
            {
                TableInfo.Add("工位", workCode);
            }

            if (!TableInfo.Keys.Contains("日期"))
            {
                TableInfo.Add("日期", DateTime.Now.ToString("yyyy-MM-dd"));
            }

            if (TableInfo.Keys.Contains("总页"))
            {
                TableInfo.Remove("总页");
            }

            TableInfo.Add("总页", totalPage.ToString());

            if (TableInfo.Keys.Contains("页码"))
            {
                TableInfo.Remove("页码");
            }

            TableInfo.Add("页码", currentPage.ToString());

            var wireTables = new List<Fenbevia.StringTable>();

            int cnt = 0;
            Fenbevia.StringTable TempTable = null;

            // Wires are paged at 60: cnt 0, 60 and 120 each start a new table, so 130 wires give
            // pages of 60, 60 and 10.
            foreach (var item in WireInfo)
            {
                if (cnt % 60 == 0)
                {
                    TempTable = new Fenbevia.StringTable();
                    TempTable.Add(item);
                    wireTables.Add(TempTable);
                }
                else
                {
                    TempTable.Add(item);
                }
                cnt++;
            }

            var accTables = new List<Fenbevia.StringTable>();

            cnt = 0;
            // Materials are paged at 30. TempTable still points at the last wire page, but it is
            // reassigned at cnt 0 before any Add, so material rows never land on a wire page.
            foreach (var item in accInfo)
            {
                if (cnt % 30 == 0)
                {
                    TempTable = new Fenbevia.StringTable();
                    TempTable.Add(item);
                    accTables.Add(TempTable);
                }
                else
                {
                    TempTable.Add(item);
                }
                cnt++;
            }

            // Records each frame's insert point by page index; only points[0] is read afterwards.
            Dictionary<int, Point3d> points = new Dictionary<int, Point3d>();
            if (wireTables.Count > 0)
            {
                // One frame is drawn per wire or material page, whichever count is larger; pages
                // past the wire pages get an empty wire section, and wire pages past the material
                // pages get an empty material section.
                for (int k = 0; k < Math.Max(wireTables.Count, accTables.Count); k++)
                {
                    // 有线表
                    points.Add(k, startPoint);
                    // The block name and a 0,0 insert offset are removed and re-added on every
                    // pass, so they override whatever the title data carried.
                    TableInfo.Remove("块名");
                    TableInfo.Remove("插入点X");
                    TableInfo.Remove("插入点Y");
                    TableInfo.Add("块名", "保定亿源预装外框");
                    TableInfo.Add("插入点X", "0.0");
                    TableInfo.Add("插入点Y", "0.0");

                    // 制备线表
                    var wt = new Fenbevia.StringTable();

                    int index = 0;

                    // Each cell key gets the row's 1-based index appended, so the second wire's 线号
                    // becomes 线号2 and rows on one page cannot collide in the merged attribute set.
                    foreach (var item in k < wireTables.Count ? wireTables[k] : new Fenbevia.StringTable())
                    {
                        index++;
                        Fenbevia.StringPair TB = new Fenbevia.StringPair();

                        foreach (var kk in item.Keys)
                        {
                            TB.Add(kk + index.ToString(), item[kk]);
                        }

                        wt.Add(TB);
                    }

                    // 制备材料表
                    var mat = new Fenbevia.StringTable();
                    index = 0;
                    if (k < accTables.Count)
                    {
                        foreach (var item in accTables[k])
                        {
                            index++;
                            Fenbevia.StringPair TM = new Fenbevia.StringPair();

                            foreach (var kk in item.Keys)
                            {
                                TM.Add(kk + index.ToString(), item[kk]);
                            }

                            mat.Add(TM);
                        }
                    }

                    // The wire and material rows are joined, the title data is appended, and
                    // Aggregate folds all rows with + into the single StringPair that InsertBlock
                    // receives.
                    var FullInfo = wt + mat;
                    FullInfo.Add(TableInfo);

                    var Para = FullInfo.Aggregate((p, n) => n = n + p);
                    Fenbevia.AttribBlock.InsertBlock(Para, startPoint);
                    // startPoint itself is advanced, so after the loop it sits 330 units above the
                    // last frame.
                    startPoint += new Vector3d(0, 330, 0);
                }

                // Subtracting (-30, 330, 0) moves 30 right and 330 down, so a first frame at (0,0)
                // leaves the insert point at (30,-330).
                _current_insert_point = points[0] - new Vector3d(-30, 330, 0);
            }
            else
            {
                // 没有线表
                if (accTables.Count > 0)
                {
                    // With no wires, one frame is drawn per material page, laid out and stacked
                    // the same way.
                    for (int k = 0; k < accTables.Count; k++)
                    {
                        points.Add(k, startPoint);
                        TableInfo.Remove("块名");
                        TableInfo.Remove("插入点X");
                        TableInfo.Remove("插入点Y");
                        TableInfo.Add("块名", "保定亿源预装外框");
                        TableInfo.Add("插入点X", "0.0");
                        TableInfo.Add("插入点Y", "0.0");

                        // 制备材料表
                        int index = 0;
                        var mat = new Fenbevia.StringTable();
                        if (k < accTables.Count)
                        {
                            foreach (var item in accTables[k])
                            {
                                index++;
                                Fenbevia.StringPair TM = new Fenbevia.StringPair();

                                foreach (var kk in item.Keys)
                                {
                                    TM.Add(kk + index.ToString(), item[kk]);
                                }

                                mat.Add(TM);
                            }
                        }

                        var FullInfo = mat;
                        FullInfo.Add(TableInfo);

                        var Para = FullInfo.Aggregate((p, n) => n = n + p);
                        Fenbevia.AttribBlock.InsertBlock(Para, startPoint);
                        startPoint += new Vector3d(0, 330, 0);
                    }

                    _current_insert_point = points[0] - new Vector3d(-30, 330, 0);
                }
                else
                {
                    // 无材料表
                    Fenbevia.StringTable table = new Fenbevia.StringTable();
                    TableInfo.Remove("块名");
                    TableInfo.Remove("插入点X");
                    TableInfo.Remove("插入点Y");
                    TableInfo.Add("块名", "保定亿源预装外框");
                    TableInfo.Add("插入点X", "0.0");
                    TableInfo.Add("插入点Y", "0.0");

                    table.Add(TableInfo);
                    Fenbevia.StringPair Para = table.Aggregate((p, n) => n = n + p);
                    Fenbevia.AttribBlock.InsertBlock(Para, startPoint);
                    _current_insert_point = startPoint - new Vector3d(-30, 330, 0);
                }
            }
        }

        /// <summary>
        /// Builds the label lines for the connector at posit and hands them to a
        /// VelvitroConnectorFix drawn at _current_insert_point. If anything was drawn, the insert
        /// point then moves 40 units below the point returned by MinCorner.
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            // 替换该方法，否则，护套打印不出
            var allinfor = new List<String>()
            {
            };

            // 信息按以下顺序搜集：护套、附件、管

            // 搜集连接器线路信息
            Fenbevia.StringTable connector = (sourceContent ^ new Fenbevia.StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", posit }))
            + (sourceContent ^ new Fenbevia.StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit }));

            // Only the first match is used, so a real connector wins over a virtual one at the
            // same position. Its label is 名称:编码, or 护套:编码 when 名称 is empty or missing; an empty or
            // missing 编码 adds no line.
            if (connector.Count() > 0)
            {
                var connect = connector[0];

                if (connect.Keys.Contains("编码") && connect["编码"] != "")
                {
                    if (connect.Keys.Contains("名称") && connect["名称"] != "")
                    {
                        allinfor.Add(connect["名称"] + ":" + connect["编码"]);
                    }
                    else
                    {
                        allinfor.Add("护套:" + connect["编码"]);
                    }
                }
            }

            // 增加附件
            Fenbevia.StringTable accessory = sourceContent ^ new Fenbevia.StringPair(new string[] { "块名", "位置" }, new string[] { "附件", posit });
            if (accessory.Count() > 0)
            {
                for (int i = 0; i < accessory.Count(); i++)
                {
                    var node = accessory[i];
                    // An accessory with a non-empty 功能 adds its bare 编码, read without a key check.
                    // If it also has both 编码 and 名称, it adds 名称:编码 as well, giving two lines for
                    // one accessory.
                    if (node.Keys.Contains("功能") && node["功能"] != "")
                    {
                        allinfor.Add(node["编码"]);
                    }

                    if (node.Keys.Contains("编码") && node["编码"] != "" && node.Keys.Contains("名称") && node["名称"] != "")
                    {
                        allinfor.Add(node["名称"] + ":" + node["编码"]);
                    }
                }
            }

            // 增加管
            Fenbevia.StringTable tube = new Fenbevia.StringTable();
            List<String> tudeUse = new List<String> { };
            // Uses the same closed-tube selection as _prepare_mat_info.
            foreach (var item in sourceContent ^ new Fenbevia.StringPair(new string[] { "块名" }, new string[] { "管" }))
            {
                if (item.Keys.Contains("名称")
                    && item["名称"].IndexOf("闭口") > -1
                    && item.Keys.Contains("编码")
                    && item["编码"] != ""
                    && !tudeUse.Contains(item["编码"]))
                {
                    tube.Add(item);
                }
            }

            if (tube.Count() > 0)
            {
                List<String> gzp = new List<string> { };
                foreach (var item in tube)
                {
                    if (item.Keys.Contains("位置"))
                    {
                        // 带 / , 分割
                        if (item["位置"].IndexOf("/") > -1)
                        {
                            gzp = System.Text.RegularExpressions.Regex.Split(item["位置"], "/"
                                , System.Text.RegularExpressions.RegexOptions.None).ToList();
                        }
                        else
                        {
                            gzp = new List<string> { item["位置"] };
                        }

                        // A tube whose 位置 is "P1/P2" is listed for both P1 and P2.
                        if (gzp.Contains(posit))
                        {
                            allinfor.Add(item["名称"] + ":" + item["编码"]);
                        }

                    }
                }
            }

            // Work is typed as ConnectorFix, so the label list is set through a cast to
            // VelvitroConnectorFix.
            ConnectorFix Work = new VelvitroConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);

            if (colorDict != null)
            {
                Work.colorDict = colorDict;
            }

            Work.curys = curys;

            ((VelvitroConnectorFix)Work).allinfors = allinfor;

            Work.Draw();

            // When the connector drew no entities, the insert point stays where it was, so the
            // next drawing starts at the same place.
            if (Work.entitys.Count() > 0)
            {
                _current_insert_point = Work.MinCorner() - new Vector3d(0, 40, 0);
            }
        }
    }
}
