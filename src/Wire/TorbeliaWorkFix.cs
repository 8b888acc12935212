/*
 * Builds the drawing for one work code. DrawTable gathers wire rows and a material list from the
 * shared source rows, splits both into pages and inserts one attributed border block per sheet. It
 * then sets _current_insert_point, which DrawConnector starts from and moves again after each
 * connector frame. Wire rows are deduplicated by 线号 and may take an E1 value from shorting rows.
 * Material rows are grouped by 名称 and 编码 with their quantities summed. Every block or entity group
 * created is appended to workfixlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    public class TorbeliaWorkFix : WorkFix
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="WorkCode">工序号</param>
        /// <param name="SourceContent">块属性数据</param>
        /// <param name="startPoint">左下角插入点</param>
        public TorbeliaWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg) { }
        /// <summary>
        /// 整理线束信息
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_wire_info()
        {
            // Wire rows are those with a 线号 key. The next step applies the StringTable ^ operator
            // with a one-key 工位 pair holding this work code.
            StringTable newTable = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            StringTable wireWorkTable=newTable ^ new StringPair(new string[]{"工位"}, new string[]{workCode});
            StringTable wireSelect = new StringTable();
            List<string> wireAdd = new List<string>();

            // Keeps the first row seen for each 线号 and skips later rows with the same number, so
            // two rows both numbered 12 yield one entry with the first row's fields.
            foreach (var line in wireWorkTable)
            {
                if (line.Keys.Contains("线号") && !wireAdd.Contains(line["线号"]))
                {
                    wireAdd.Add(line["线号"]);
                    wireSelect.Add(line);
                }
            }

            StringTable shortTable = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            StringPair shortWires = new StringPair();

            // Each row with 短路线号 lists wire numbers separated by '/', plus an optional 搭接 number,
            // and each listed number maps to that row's E1. The first mapping for a wire stays:
            // "5/7" with E1 A followed by "7/9" with E1 B gives 5→A, 7→A, 9→B.
            foreach(StringPair pair in shortTable)
            {
                string numLines = pair["短路线号"];
                List<string> wireNumLines = numLines.Split('/').ToList();
                if(pair.Keys.Contains("搭接"))
                {
                    wireNumLines.Add(pair["搭接"]);
                }
                // Drops empty pieces from doubled or trailing separators, e.g. "5//7/" splits to
                // 5, "", 7, "" and leaves 5 and 7.
                wireNumLines.RemoveAll(p => p == "");
                wireNumLines.Distinct();

                string wire_m1=pair["E1"];
                foreach (string line in wireNumLines)
                {
                    if (!shortWires.Keys.Contains(line))
                    {
                        shortWires.Add(line, wire_m1);
                    }
                }
            }

            // Rebuilds every kept row from a new dictionary made by ToDictionary before E1 values
            // are added in the next step.
            wireSelect = new StringTable(wireSelect.Select(p => p.ToDictionary(k => k.Key, k => k.Value)).ToList());
            // A wire that already has E1 keeps it. Otherwise it takes the E1 of the shorting row
            // that listed its 线号, and a wire in neither case stays without E1.
            wireSelect = new StringTable(wireSelect.Select(p =>
            {
                if (!p.Keys.Contains("E1") && shortWires.Keys.Contains(p["线号"]))
                {
                    p.Add("E1", shortWires[p["线号"]]);
                }
                return p;
            }).ToList());
            var newWireSelect = new StringTable(wireSelect.Select(p => p * new string[] { "序号", "线号", "线种", "线径", "颜色", "E1" }).ToList());
            
            var wireResult = new StringTable();
            {
                // num counts every row, including those that already have 序号, so a missing 序号 gets
                // the row's 1-based position. If rows 1 and 2 carry 序号 and row 3 lacks it, row 3
                // gets "3".
                int num = 0;
                foreach (var wireLine in newWireSelect)
                {
                    num++;
                    if (!wireLine.Keys.Contains("序号"))
                    {
                        wireLine.Add("序号", num.ToString());
                    }
                    wireResult.Add(wireLine);
                }
            }
            return wireResult;
        }
        /// <summary>
        /// 整理清单信息
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_mat_info()
        {
            // Connector and virtual connector rows, after the 工位 step, supply the 位置 values that
            // decide which material rows are listed.
            StringTable wirebinWorkTable = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            wirebinWorkTable = wirebinWorkTable ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            List<string> posits = new List<string>();
            foreach (StringPair wirebin in wirebinWorkTable)
            {
                if (wirebin.Keys.Contains("位置"))
                {
                    posits.Add(wirebin["位置"]);
                }
            }
            posits.Distinct();
            StringTable buyTable = new StringTable();
            // Scans all source rows, not just connector rows, so any block sharing one of these 位置
            // values joins the list. 附件 rows and rows with a 线号 are then removed.
            foreach (StringPair pair in sourceContent)
            {
                if (pair.Keys.Contains("位置") && posits.Contains(pair["位置"]))
                {
                    buyTable.Add(pair);
                }
            }
            buyTable.RemoveAll(p => p["块名"] == "附件");
            buyTable.RemoveAll(p => p.Keys.Contains("线号"));            
            StringTable buyResult = new StringTable();
            // Each row produced by the / operator over 名称 and 编码 is used with ^ against buyTable.
            // The quantities of the resulting rows are summed into that row's 汇总.
            StringTable addTable = buyTable / new List<string> { "名称", "编码" };
            foreach (var line in addTable)
            {
                var tempTable = buyTable ^ line;
                // A missing, empty or non-numeric 数量 counts as 1, so e.g. rows with "3", "" and
                // "2.5" give 3 + 1 + 2.5 = 6.5.
                double total = tempTable.Sum(p =>
                {
                    if (p.Keys.Contains("数量") && !String.IsNullOrEmpty(p["数量"]))
                    {
                        string temp = p["数量"];
                        // AllowDecimalPoint under the invariant culture accepts digits with an
                        // optional '.', but no sign, thousands separator or surrounding space. So
                        // "-2", "1,5" or " 3" fail and count as 1.
                        bool res = double.TryParse(temp, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                        if (res)
                        {
                            return qty; ;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                });
                // The sum is written onto the group row itself, which becomes the material list
                // entry.
                line.Add("汇总", total.ToString());
                buyResult.Add(line);
            }
            return buyResult;
        }

        protected override void DrawTable()
        {
            ObjectId id=new ObjectId();
            #region 围绕总体需求整理信息
            StringTable wireWorkTable = _prepare_wire_info();
            StringTable buyResult = _prepare_mat_info();
            #endregion
            #region 围绕模板整理插入属性
            // Border attributes start from the template content and then get this work code and
            // its page position. 总页 and 页码 are removed first so that totalPage and currentPage
            // replace any template values.
            StringPair outBorderInfos = new StringPair(tilesContent);
            outBorderInfos.Add("工位", workCode);
            if (outBorderInfos.Keys.Contains("总页"))
            {
                outBorderInfos.Remove("总页");
            }
            outBorderInfos.Add("总页", totalPage.ToString());

            if (outBorderInfos.Keys.Contains("页码"))
            {
                outBorderInfos.Remove("页码");
            }
            outBorderInfos.Add("页码", currentPage.ToString());
            #endregion 围绕模板整理插入内容
            #region 1.分割线束过长表格,形成按照页面分割的线束内容列表，保存到pagetables列表中
            List<StringTable> pageTables = new List<StringTable>();
            int count = 0;
            StringTable pagetable = null;
            // Splits wire rows into pages of 24: a new page starts whenever count is a multiple of
            // 24. So 50 rows give pages of 24, 24 and 2, and no rows give no pages.
            foreach (StringPair lineinfo in wireWorkTable)
            {
                if (count % 24 == 0)
                {
                    pagetable = new StringTable();
                    pagetable.Add(lineinfo);
                    pageTables.Add(pagetable);
                }
                else
                {
                    pagetable.Add(lineinfo);
                }
                count++;
            }

            #endregion 分割线束过长表格
            #region 1.1分割清单过长表格,形成按照页面分割的清单内容列表，保存到pagetableNames列表中
            List<StringTable> pageNames = new List<StringTable>();
            count = 0;
            // Same paging for the material list at 17 rows per page, reusing pagetable: 40 rows
            // give pages of 17, 17 and 6.
            foreach (StringPair buyline in buyResult)
            {
                if (count % 17 == 0)
                {
                    pagetable = new StringTable();
                    pagetable.Add(buyline);
                    pageNames.Add(pagetable);
                }
                else
                {
                    pagetable.Add(buyline);
                }
                count++;
            }
            #endregion 1.1分割清单过长表格
            #region 2.插入块
            // Keeps each sheet's insertion point by index because startPoint itself moves up after
            // every sheet. Only entry 0 is read afterwards, to place what follows.
            Dictionary<int, Point3d> innerBorderBaseInsertPoint = new Dictionary<int, Point3d>();//每张页面的底层起始点的初始化0,记录插入点
            // With wire pages, the material pages are paired by index; the sheet count is the
            // larger of the wire page count and the material page count.
            if (pageTables.Count > 0)
            {
                // One sheet per index up to the larger page count. With 3 wire pages and 1
                // material page, the first of 3 sheets carries both and the other two carry only
                // wire rows. With 1 wire page and 2 material pages, the second sheet has an empty
                // wire part.
                for (int num = 0; num < Math.Max(pageTables.Count, pageNames.Count); num++)
                {
                    innerBorderBaseInsertPoint.Add(num, startPoint);
                    //插入外框
                    outBorderInfos.Remove("块名");
                    outBorderInfos.Remove("插入点X");
                    outBorderInfos.Remove("插入点Y");
                    outBorderInfos.Add("块名", "长春正扬预装外框");
                    outBorderInfos.Add("插入点X", "0.0");
                    outBorderInfos.Add("插入点Y", "0.0");

                    StringTable ptable = new StringTable();
                    int pCount = 0;
                    foreach (StringPair pline in (num < pageTables.Count ? pageTables[num] : new StringTable()))
                    {
                        pCount++;
                        StringPair paircache = new StringPair();
                        foreach (string key in pline.Keys)
                        {
                            // Suffixes each key with the row's 1-based position on this page, e.g.
                            // the third row's 线号 becomes 线号3, so all rows can merge into one
                            // attribute set for the block.
                            paircache.Add(key + pCount.ToString(), pline[key]);
                        }
                        ptable.Add(paircache);
                    }
                    //生成清单
                    StringTable nTable = new StringTable();
                    if (num < pageNames.Count)
                    {
                        //插入表格
                        int nCount = 0;
                        foreach (StringPair pname in pageNames[num])
                        {
                            nCount++;
                            StringPair paircache = new StringPair();
                            foreach (string key in pname.Keys)
                            {
                                paircache.Add(key + nCount.ToString(), pname[key]);
                            }
                            nTable.Add(paircache);
                        }
                    }
                    StringTable block = ptable + nTable;
                    block.Add(outBorderInfos);
                    // block always holds at least the border row, so Aggregate has an element to
                    // start from. It folds all rows with the StringPair + operator into the single
                    // pair passed to InsertBlock.
                    StringPair blockPair = block.Aggregate((p, n) => n = n + p);

                    id = AttribBlock.InsertBlock(blockPair, startPoint);
                    // Wire sheets are stacked 220 units apart upward from the first; material-only
                    // sheets use 350 instead.
                    startPoint = startPoint + new Vector3d(0, 220, 0);

                    List<ObjectId> temp = new List<ObjectId>();
                    temp.Add(id);
                    // Each sheet's block id goes into workfixlist as its own one-element list.
                    workfixlist.Add(temp);
                }
                // Leaves _current_insert_point 30 left of and 250 below the first sheet's base
                // point, from where DrawConnector starts.
                _current_insert_point = innerBorderBaseInsertPoint[0] - new Vector3d(30, 250, 0);
            }
            else
            {
                if (pageNames.Count > 0)
                {
                    for (int num = 0; num < pageNames.Count; num++)
                    {
                        innerBorderBaseInsertPoint.Add(num, startPoint);
                        //插入外框
                        outBorderInfos.Remove("块名");
                        outBorderInfos.Remove("插入点X");
                        outBorderInfos.Remove("插入点Y");
                        outBorderInfos.Add("块名", "长春正扬预装外框");
                        outBorderInfos.Add("插入点X", "0.0");
                        outBorderInfos.Add("插入点Y", "0.0");

                        //生成清单
                        int nCount2 = 0;
                        StringTable nTable2 = new StringTable();
                        if (num < pageNames.Count)
                        {
                            //插入表格
                            foreach (StringPair pname in pageNames[num])
                            {
                                nCount2++;
                                StringPair paircache = new StringPair();
                                foreach (string key in pname.Keys)
                                {
                                    paircache.Add(key + nCount2.ToString(), pname[key]);
                                }
                                nTable2.Add(paircache);
                            }
                        }
                        StringTable block2 = nTable2;
                        block2.Add(outBorderInfos);
                        StringPair blockPair2 = block2.Aggregate((p, n) => n = n + p);

                        id = AttribBlock.InsertBlock(blockPair2, startPoint);
                        startPoint = startPoint + new Vector3d(0, 350, 0);

                        List<ObjectId> temp = new List<ObjectId>();
                        temp.Add(id);
                        workfixlist.Add(temp);
                    }
                    _current_insert_point = innerBorderBaseInsertPoint[0] - new Vector3d(30, 250, 0);
                }
                else
                {
                    // With neither wire rows nor material rows, one border without table rows is
                    // still inserted, and the next point is set 450 below it instead of 250.
                    StringTable block3 = new StringTable();
                    //外框
                    outBorderInfos.Remove("块名");
                    outBorderInfos.Remove("插入点X");
                    outBorderInfos.Remove("插入点Y");
                    outBorderInfos.Add("块名", "长春正扬预装外框");
                    outBorderInfos.Add("插入点X", "0.0");
                    outBorderInfos.Add("插入点Y", "0.0");

                    block3.Add(outBorderInfos);                  
                    StringPair blockPair3 = block3.Aggregate((p, n) => n = n + p);
                    id = AttribBlock.InsertBlock(blockPair3, startPoint);
                    _current_insert_point = startPoint - new Vector3d(30, 450, 0);

                    List<ObjectId> temp = new List<ObjectId>();
                    temp.Add(id);
                    workfixlist.Add(temp);
                }
            }


            #endregion
        }


        protected override void DrawConnector(string posit)
        {
            // The connector frame is placed at _current_insert_point for this work code and
            // position, and gets colorDict when present and curys from this object.
            ConnectorFix connectorFrame = new TorbeliaConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                connectorFrame.colorDict = colorDict;
            }
            connectorFrame.curys = curys;
            connectorFrame.Draw();
            // The frame's entities are kept as one group in workfixlist, alongside the sheet ids
            // added by DrawTable.
            List<ObjectId> tempids = connectorFrame.entitys;
            workfixlist.Add(tempids);
            // Moves the insertion point 20 units below the point returned by the frame's
            // MinCorner, so the next connector starts from there.
            _current_insert_point = connectorFrame.MinCorner()-new Vector3d(0,20,0);
        }







    }
}
