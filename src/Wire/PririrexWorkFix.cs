/*
 * Draws each station's pre-assembly card: a framed table of the station's wires and summed
 * materials, followed by its connectors drawn below it. DrawTable builds the wire rows and the
 * material rows and splits them into page-sized chunks. It inserts one frame block per page, whose
 * attributes carry every row under numbered keys. It then sets _current_insert_point, which
 * DrawConnector uses and moves down after each connector. Each frame and each connector is added
 * to workfixlist as its own list of ids.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Fenbevia;

namespace Wire
{
    public class PririrexWorkFix : WorkFix
    {
        public PririrexWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {

        }

        /// <summary>
        /// 将线束信息过滤以满足工艺卡需求
        /// linq无法键不一致，
        /// 工艺卡内部会自动按键来对齐信息
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_wire_info()
        {

            // Rows are limited to those with a wire number, so every temp2 row carries one, which
            // the E1 lookup below relies on.
            StringTable saveSource = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));

            // 过滤工位
            var temp1 = saveSource
                ^ new StringPair(new string[] { "工位" }, new string[] { workCode });

            //过滤掉重复的线号
            StringTable temp2 = new StringTable();
            // Only the first row for each wire number is kept; rows W1, W2, W1 give W1 and W2 in
            // that order.
            List<string> lineCodes = new List<string>();
            foreach (var p in temp1)
            {
                if (p.Keys.Contains("线号") && !lineCodes.Contains(p["线号"]))
                {
                    lineCodes.Add(p["线号"]);
                    temp2.Add(p);
                }
            }

            // 将短路线信息归类
            var saveTempSource = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));

            // Maps each wire named in a short-circuit row to that row's E1 value; when a wire
            // appears in several rows, the first row wins.
            StringPair shortWires = new StringPair();

            foreach (var p in saveTempSource)
            {
                string tempLineCode = p["短路线号"];
                // A short-circuit value such as A1/A2/ with a 搭接 value of A3 yields A1, A2 and A3
                // once the empty entries are removed.
                var tempShortWires = tempLineCode.Split('/').ToList();
                if (p.Keys.Contains("搭接"))
                {
                    tempShortWires.Add(p["搭接"]);
                }
                tempShortWires.RemoveAll(pp => pp == "");
                tempShortWires.Distinct();

                string endPoint = p["E1"];
                foreach (var one in tempShortWires)
                {
                    if (!shortWires.Keys.Contains(one))
                    {
                        shortWires.Add(one, endPoint);
                    }

                }
            }

            // linq将过滤后的列表的字典合并以获取E1；无关数据已排除可以这么用
            temp2 = new StringTable(temp2.Select(p => p.Select(q => q).ToDictionary(k => k.Key, k => k.Value)).ToList());

            // A wire with no E1 of its own takes the E1 of the short circuit it belongs to; wires
            // with their own E1 keep it.
            temp2 = new StringTable(temp2.Select(p =>
            {
                if (!p.Keys.Contains("E1") && shortWires.Keys.Contains(p["线号"]))
                {
                    p.Add("E1", shortWires[p["线号"]]);
                }
                return p;
            }).ToList());

            //对线列表表头排序并且取出不需要的字段
            var tab = new StringTable(temp2.Select(p => p * new List<string>() { "序号", "线号", "线种", "线径", "颜色", "E1" }).ToList());
            // Rows without a 序号 get their 1-based position in the table, so the third row gets 3;
            // rows that already have one keep it.
            int indexs = 0;
            StringTable tempTable = new StringTable();
            foreach (var p in tab)
            {
                indexs++;
                if (!p.Keys.Contains("序号"))
                {
                    p.Add("序号", indexs.ToString());
                }
                tempTable.Add(p);
            }

            return tempTable;

        }

        /// <summary>
        /// 将物料信息过滤以满足工艺卡要求
        /// 过滤一定是物料的工位
        /// 线号标记的物料跳过
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_mat_info()
        {
            // This station's connector and virtual connector rows supply the positions whose parts
            // make up the material list.
            var saveSource = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));

            //过滤工位
            var temp1 = saveSource
                ^ new StringPair(new string[] { "工位" }, new string[] { workCode });

            //得到插入点列表
            List<string> temp1InsertPoints = new List<string>();
            foreach (var p in temp1)
            {
                if (p.Keys.Contains("位置"))
                {
                    temp1InsertPoints.Add(p["位置"]);
                }
            }
            temp1InsertPoints.Distinct();

            //过滤掉非同工位表格，排除附件，有线号的
            StringTable temp2 = new StringTable();
            // Rows are taken from the whole source at those positions, not only from this station;
            // attachments and rows with a wire number are then dropped.
            foreach (var p in sourceContent)
            {
                if (p.Keys.Contains("位置") && temp1InsertPoints.Contains(p["位置"]))
                {
                    temp2.Add(p);
                }
            }
            temp2.RemoveAll(p => p["块名"] == "附件");
            temp2.RemoveAll(p => p.Keys.Contains("线号"));

            // 对工位相关的表进行汇总
            StringTable tempResult = new StringTable();

            // Each row of tempKeySummary, built with / from temp2 and the 名称 and 编码 keys, selects
            // its matching rows of temp2 with ^, and the quantities of those rows are summed.
            StringTable tempKeySummary = temp2 / new List<string> { "名称", "编码" };

            foreach (var p in tempKeySummary)
            {
                var tempPPP = temp2 ^ p;
                // An empty, missing or non-numeric quantity counts as 1. Quantities "3", "" and
                // "2.5" give 3 + 1 + 2.5 = 6.5.
                double tempTotal = tempPPP.Sum(pp => pp.Keys.Contains("数量") && !string.IsNullOrEmpty(pp["数量"]) ? (double.TryParse(pp["数量"], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty) ? qty : 1) : 1);
                // The total is stored as text under 汇总, for example 6.5.
                p.Add("汇总", tempTotal.ToString());
                tempResult.Add(p);
            }

            return tempResult;
        }

        /// <summary>
        /// 绘制工艺卡本体，绘制后保存startpoint
        /// </summary>
        protected override void DrawTable()
        {
            ObjectId outBoderId = new ObjectId();

            //准备插入数据
            StringTable wireInfo = _prepare_wire_info();
            StringTable matInfo = _prepare_mat_info();
            // baseInfo is a new pair built from the title content plus this station, and it
            // carries the same values onto every page.
            StringPair baseInfo = new StringPair(tilesContent);
            baseInfo.Add("工位",workCode);

            // Page keys from the title content are replaced, so the card shows this work fix's
            // page number and total.
            if (baseInfo.Keys.Contains("总页"))
            {
                baseInfo.Remove("总页");
            }
            baseInfo.Add("总页", totalPage.ToString());

            if (baseInfo.Keys.Contains("页码"))
            {
                baseInfo.Remove("页码");
            }
            baseInfo.Add("页码", currentPage.ToString());

            // Wire rows are split into pages of 24, so 50 rows give chunks of 24, 24 and 2.
            List<StringTable> wireCollect = new List<StringTable>();
            int tempCount = 0;
            StringTable oneCollect = null;
            foreach (var p in wireInfo)
            {
                if (tempCount % 24 == 0)
                {
                    oneCollect = new StringTable();
                    oneCollect.Add(p);
                    wireCollect.Add(oneCollect);
                }
                else
                {
                    oneCollect.Add(p);
                }
                tempCount++;
            }

            // Material rows are split into pages of 17, so 20 rows give 17 and 3; oneCollect is
            // reused for these chunks.
            List<StringTable> matCollect = new List<StringTable>();
            tempCount = 0;
            foreach (var p in matInfo)
            {
                if (tempCount % 17 == 0)
                {
                    oneCollect = new StringTable();
                    oneCollect.Add(p);
                    matCollect.Add(oneCollect);
                }
                else
                {
                    oneCollect.Add(p);
                }
                tempCount++;
            }

            //依次绘制

            Dictionary<int, Point3d> workStartPoint = new Dictionary<int, Point3d>();

            // When there are wires, the page count is the larger of the two chunk counts, so 2
            // wire pages and 3 material pages give 3 frames, the third holding only materials.
            // With no wires there is one frame per material chunk, and with neither there is a
            // single frame holding only the base fields.
            if (wireCollect.Count > 0)
            {
                for (int i = 0; i < Math.Max(wireCollect.Count, matCollect.Count); i++)
                {
                    workStartPoint.Add(i, startPoint);

                    // baseInfo is reused across pages, so the frame block name and the zero
                    // insertion values are reset on each pass.
                    baseInfo.Remove("块名");
                    baseInfo.Remove("插入点X");
                    baseInfo.Remove("插入点Y");
                    baseInfo.Add("块名", "辽宁天海预装外框");
                    baseInfo.Add("插入点X", "0.0");
                    baseInfo.Add("插入点Y", "0.0");

                    var tempSth = new StringTable();
                    int tabCount = 0;
                    // Each key gets the row's 1-based index within the page appended, so the
                    // second row's 线号 becomes 线号2 and one block holds every row as distinct
                    // attributes; material numbering restarts at 1.
                    foreach (var p in (i < wireCollect.Count ? wireCollect[i] : new StringTable()))
                    {
                        tabCount++;
                        var P = new StringPair();
                        foreach (var key in p.Keys)
                        {
                            P.Add(key + tabCount.ToString(), p[key]);
                        }
                        tempSth.Add(P);
                    }

                    var tempAnother = new StringTable();
                    tabCount = 0;
                    if (i < matCollect.Count)
                    {
                        foreach (var p in matCollect[i])
                        {
                            tabCount++;
                            var P = new StringPair();
                            foreach (var key in p.Keys)
                            {
                                P.Add(key + tabCount.ToString(), p[key]);
                            }
                            tempAnother.Add(P);
                        }
                    }

                    StringTable dynamicParts = tempSth + tempAnother;
                    dynamicParts.Add(baseInfo);
                    // Aggregate folds all pairs of the page, base fields included, into a single
                    // pair with +, which InsertBlock takes as the frame's values at startPoint.
                    outBoderId = AttribBlock.InsertBlock(dynamicParts.Aggregate((p, n) => n = n + p), startPoint);

                    // The next frame is placed 220 units above this one.
                    startPoint += new Vector3d(0, 220, 0);

                    List<ObjectId> pageIds = new List<ObjectId>();

                    pageIds.Add(outBoderId);
                    // Each frame is recorded in workfixlist as its own one-item id list.
                    this.workfixlist.Add(pageIds);
                }
                // Connectors start 30 units to the left of and 250 units below the first frame's
                // insert point; workStartPoint[0] exists because the loop ran at least once.
                _current_insert_point = workStartPoint[0] - new Vector3d(30, 250, 0);
            }
            else if (matCollect.Count > 0)
            {
                for (int i = 0; i < matCollect.Count; i++)
                {
                    workStartPoint.Add(i, startPoint);

                    baseInfo.Remove("块名");
                    baseInfo.Remove("插入点X");
                    baseInfo.Remove("插入点Y");
                    baseInfo.Add("块名", "辽宁天海预装外框");
                    baseInfo.Add("插入点X", "0.0");
                    baseInfo.Add("插入点Y", "0.0");

                    int tabCount = 0;
                    var tempAnother = new StringTable();

                    if (i < matCollect.Count)
                    {
                        foreach (var p in matCollect[i])
                        {
                            tabCount++;
                            var P = new StringPair();
                            foreach (var key in p.Keys)
                            {
                                P.Add(key + tabCount.ToString(), p[key]);
                            }
                            tempAnother.Add(P);
                        }
                    }

                    StringTable dynamicParts = tempAnother;
                    dynamicParts.Add(baseInfo);
                    outBoderId = AttribBlock.InsertBlock(dynamicParts.Aggregate((p, n) => n = n + p), startPoint);

                    // Material-only frames are spaced 350 units apart vertically.
                    startPoint += new Vector3d(0, 350, 0);

                    List<ObjectId> pageIds = new List<ObjectId>();

                    pageIds.Add(outBoderId);
                    this.workfixlist.Add(pageIds);
                }
                _current_insert_point = workStartPoint[0] - new Vector3d(30, 250, 0);
            }
            else
            {
                var tempAnother = new StringTable();
                baseInfo.Remove("块名");
                baseInfo.Remove("插入点X");
                baseInfo.Remove("插入点Y");
                baseInfo.Add("块名", "辽宁天海预装外框");
                baseInfo.Add("插入点X", "0.0");
                baseInfo.Add("插入点Y", "0.0");
                tempAnother.Add(baseInfo);

                StringTable dynamicParts = tempAnother;
                // With no wires or materials, the connector area begins 30 units to the left of
                // and 450 units below the single frame.
                outBoderId = AttribBlock.InsertBlock(dynamicParts.Aggregate((p, n) => n = n + p), startPoint);

                //工作区域定义
                _current_insert_point = startPoint - new Vector3d(30, 450, 0);
                List<ObjectId> pageIds = new List<ObjectId>();
                pageIds.Add(outBoderId);
                this.workfixlist.Add(pageIds);

            }
        }

        /// <summary>
        /// 绘制连接器
        /// </summary>
        /// <param name="posit"></param>
        protected override void DrawConnector(string posit)
        {
            //构建所需要的实体类
            var temp = new PririrexConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            // colorDict is passed only when set; curys is passed every time.
            if (this.colorDict != null)
            {
                temp.colorDict = this.colorDict;
            }
            temp.curys = this.curys;

            temp.Draw();
            var allpoint = temp.entitys;
            this.workfixlist.Add(allpoint);
            // The next connector starts 20 units below temp.MinCorner(), so connectors stack
            // downward.
            _current_insert_point = temp.MinCorner() - new Vector3d(0, 20, 0);
        }
    }
}
