/*
 * Builds the preassembly page for a single work code. _prepare_wire_info collects that station's
 * wire rows, keeps the first row per wire number, attaches short-link E1 values and numbers the
 * rows. _prepare_mat_info collects parts at the station's connector positions and sums their
 * quantities per name and code. DrawTable splits wires into pages of 24 and parts into pages of 9,
 * inserts one frame block per page with suffixed attributes, and sets _current_insert_point below
 * the first frame. DrawConnector gathers info lines for one position and hands them to a
 * LordevexConnectorFix, then moves the insert point below what it drew.
 */
using System;  
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 单工位预装标签
    /// </summary>
    public class LordevexWorkFix : WorkFix
    {
        public LordevexWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        { }

        /// <summary>
        /// 处理下料表数据
        /// </summary>
        /// <returns></returns>
        StringTable _prepare_wire_info()
        {
            // Only rows holding a 线号 key are wires; the ^ selector then keeps those whose 工位
            // matches this work code.
            StringTable result_temp = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            StringTable wire_orgin = result_temp ^ new StringPair(new List<string> { "工位" }, new List<string> { workCode }); ;
            //过滤填充图幅后准备数据---排除重复线号---------
            //-----关联属性块搭接/短路线量值------

            StringTable wire_result = new StringTable();

            //--目的：1.连接器线的输出；2.避免重复记录，用于统计信息的准确性

            List<string> shortWires_Check = new List<string>();

            foreach (StringPair wire in wire_orgin)
            {
                // The first row seen for each wire number wins; later rows with the same 线号 are
                // skipped so counts are not inflated.
                if ((wire.Keys.Contains("线号")) && !(shortWires_Check.Contains(wire["线号"])))
                {
                    shortWires_Check.Add(wire["线号"]);
                    wire_result.Add(wire);
                }
            }

            //记录搭接线，短路线，E1
            StringTable other2 = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));

            // Maps every wire number named in a short-link row to that row's E1 value.
            StringPair shortWires = new StringPair();

            foreach (StringPair infor in other2)
            {
                string jndl = infor["短路线号"];

                // A 短路线号 value such as "A/B" names several wires, and a 搭接 value adds one more.
                // Empty pieces from doubled or trailing slashes are removed below.
                List<string> alld = jndl.Split('/').ToList();

                if (infor.Keys.Contains("搭接"))
                {
                    alld.Add(infor["搭接"]);
                }

                alld.RemoveAll(p => p == "");

                alld.Distinct();

                string value = infor["E1"];

                foreach (string s in alld)
                {
                    // When a wire number appears in several short-link rows, the first row's E1 is
                    // kept.
                    if (!shortWires.Keys.Contains(s))
                    {
                        shortWires.Add(s, value);
                    }
                }
            }

            //把编码去掉
            wire_result = new StringTable(wire_result.Select(p => p.Select(q => q).ToDictionary(k => k.Key, k => k.Value)).ToList());
            //添加E1信息
            wire_result = new StringTable(wire_result.Select(p =>
            {
                // E1 is added only when the row lacks one and its wire number is in shortWires; an
                // E1 already on the wire row is never overwritten.
                if (!p.Keys.Contains("E1") && shortWires.Keys.Contains(p["线号"]))
                {
                    p.Add("E1", shortWires[p["线号"]]);
                    return p;
                }
                else
                {
                    return p;
                }
            }).ToList());


           
            //整理字段，因为每次都会继承端头的隐藏属性
            wire_result = new StringTable(wire_result.Select(p => p * new List<string> { "序号", "线号", "线种", "线径", "颜色", "E1"}).ToList());

            StringTable eighter = new StringTable();

            int i = 0;

            foreach (StringPair item in wire_result)
            {
                // i counts every row from 1 in order, so a row without 序号 in third place gets "3"
                // even if earlier rows carried their own numbers.
                i = i + 1;

                if (!item.Keys.Contains("序号"))
                {
                    item.Add("序号", i.ToString());
                }

                eighter.Add(item);
            }

            return eighter;
        }

        /// <summary>
        /// 数据筛选和整理
        /// </summary>
        /// <returns></returns>
        StringTable _prepare_mat_info()
        {
            //末端配套件筛选
            StringTable end_result = new StringTable(sourceContent.FindAll(p => (p["块名"] == "连接器" || p["块名"] == "虚拟连接器")));
            // Connector and virtual-connector rows for this work code give the positions whose
            // parts are listed.
            StringTable end_result2 = end_result ^ new StringPair(new List<string> { "工位" }, new List<string> { workCode });

            List<string> posits = new List<string>();

            foreach (StringPair item in end_result2)
            {
                if (item.Keys.Contains("位置"))
                {
                    posits.Add(item["位置"]);
                }
            }

            posits.Distinct();

            //插接件筛选
            StringTable selected = new StringTable();

            foreach (StringPair item in sourceContent)
            {
                // Any row at one of those positions is taken, whatever its work code.
                if (item.Keys.Contains("位置") && posits.Contains(item["位置"]))
                {
                    selected.Add(item);
                }
            }

            //****所有带线属性的实体块排除掉def攻略数据中混有线属性块名的数据会被笼统的删除掉
            selected.RemoveAll(p => p.Keys.Contains("线号"));
            // Rows for 附件 named 端子 or 防水栓 are left out of the parts list, as they are in
            // DrawConnector.
            selected.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "端子");
            selected.RemoveAll(p => p["块名"] == "附件"&& p.Keys.Contains("名称") && p["名称"]== "防水栓");

            //进行汇总数量的筛选和计算
            //属性接个统计，汇总的数量
            StringTable mat_result = new StringTable();
            // The / operator yields one key row per 名称 and 编码 combination; each key then selects
            // its matching rows to be summed.
            StringTable meg = selected / new List<string> { "名称", "编码" };
            foreach (StringPair key in meg)
            {
                StringTable meg2 = selected ^ key;

                //汇总数量
                double sum = meg2.Sum(p =>
                {
                    // A quantity counts only when it is a number; a missing, empty or
                    // non-numeric quantity counts as 1, so "2" and "" together sum to 3.
                    if (p.Keys.Contains("数量")&&!string.IsNullOrEmpty(p["数量"]))
                    {
                        string shuliang = p["数量"];
                        // AllowDecimalPoint with the invariant culture accepts "2" or "1.5" but
                        // not a sign, spaces or a thousands separator, so "-1" or "1,000" count as
                        // 1.
                        bool pdNum = Double.TryParse(shuliang, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty) ;
                        if (pdNum)
                          return qty;
                        return 1.0;
                    }
                    else
                    {
                        return 1.0;
                    }
                });

                // The total is stored on the key row itself under 汇总, and that row becomes the
                // part's entry.
                key.Add("汇总", sum.ToString());

                mat_result.Add(key);
            }

            return mat_result;
        }


        /// <summary>
        /// 绘制图框
        /// </summary>
        protected override void DrawTable()
        {
            ObjectId Insert = new ObjectId();

            StringTable wire_result = _prepare_wire_info();

            StringTable mat_result = _prepare_mat_info();

            //基础属性
            StringPair BaseAtt = new StringPair(tilesContent);

            // 工位 is added to the title attributes so every frame carries this work code.
            BaseAtt.Add("工位", workCode);

            if (BaseAtt.Keys.Contains("总页"))
            {
                BaseAtt.Remove("总页");
            }
            // Existing 总页 and 页码 values from the title data are removed first so each key holds
            // only this station's page values.
            BaseAtt.Add("总页", totalPage.ToString());

            if (BaseAtt.Keys.Contains("页码"))
            {
                BaseAtt.Remove("页码");
            }

            BaseAtt.Add("页码", currentPage.ToString());

            List<StringTable> wires_result_changed = new List<StringTable>();
            int flagT = 0;
            StringTable pageRows = null;
            foreach (StringPair key in wire_result)
            {
                // A new chunk starts at every 24th row, so 30 wires become chunks of 24 and 6.
                // Parts below are chunked by 9 the same way, starting afresh because flagP begins
                // at 0.
                if (flagT % 24 == 0)
                {
                    pageRows = new StringTable();
                    pageRows.Add(key);
                    wires_result_changed.Add(pageRows);
                }
                else
                {
                    pageRows.Add(key);
                }
                flagT = flagT + 1;
            }

            List<StringTable> mat_result_changed = new List<StringTable>();
            int flagP = 0;
            foreach (StringPair key in mat_result)
            {
                if (flagP % 9 == 0)
                {
                    pageRows = new StringTable();
                    pageRows.Add(key);
                    mat_result_changed.Add(pageRows);
                }
                else
                {
                    pageRows.Add(key);
                }
                flagP = flagP + 1;
            }

            Dictionary<int, Point3d> locateDict = new Dictionary<int, Point3d>();

            // When there are wires, the page count follows the larger of the wire and part chunk
            // counts.
            if (wires_result_changed.Count > 0)
            {
                // The page count is the larger chunk count. For example, 30 wires and 20 parts
                // give 2 wire chunks and 3 part chunks, so 3 frames, with the last carrying parts
                // only.
                for (int i = 0; i < Math.Max(wires_result_changed.Count, mat_result_changed.Count); i++)
                {
                    locateDict.Add(i, startPoint);
                    // The block name and insert-point attributes are reset on every page, so each
                    // frame uses the 威海锦腾预装外框 block at 0,0.
                    BaseAtt.Remove("块名");
                    BaseAtt.Remove("插入点X");
                    BaseAtt.Remove("插入点Y");
                    BaseAtt.Add("块名", "威海锦腾预装外框");
                    BaseAtt.Add("插入点X", "0.0");
                    BaseAtt.Add("插入点Y", "0.0");

                    StringTable wire_result_now = new StringTable();
                    int k = 0;
                    // Pages past the last wire chunk get an empty wire set, leaving only parts on
                    // them.
                    foreach (StringPair item in (i < wires_result_changed.Count ? wires_result_changed[i] : new StringTable()))
                    {
                        k = k + 1;
                        StringPair newone = new StringPair();
                        foreach (string key in item.Keys)
                        {
                            // Each key gets the row's 1-based index within the page, so rows
                            // become 线号1, 线号2 and so on, giving every value its own attribute name
                            // in one block.
                            newone.Add(key + k.ToString(), item[key]);
                        }
                        wire_result_now.Add(newone);
                    }

                    StringTable mat_result_now = new StringTable();
                    k = 0;
                    if (i < mat_result_changed.Count)
                    {
                        foreach (StringPair item in mat_result_changed[i])
                        {
                            k = k + 1;
                            StringPair newone = new StringPair();
                            foreach (string key in item.Keys)
                            {
                                newone.Add(key + k.ToString(), item[key]);
                            }
                            mat_result_now.Add(newone);
                        }
                    }

                    //摆放标识的位置
                    StringTable result_temp = wire_result_now + mat_result_now;

                    result_temp.Add(BaseAtt);

                    // Wire, part and base attributes are merged by + into a single attribute set
                    // for one frame insert.
                    StringPair result = result_temp.Aggregate((p, n) => n = n + p);

                    Insert = AttribBlock.InsertBlock(result, startPoint);
                    // Frames stack upward 220 units apart here, and 350 apart in the parts-only
                    // branch.
                    startPoint = startPoint + new Vector3d(0, 20 * 11, 0);
                    List<ObjectId> blockList = new List<ObjectId>();
                    blockList.Add(Insert);
                    // Each frame id is stored as its own list in workfixlist, so a caller that
                    // groups these lists gets one group per page.
                    workfixlist.Add(blockList);
                }
                // Only the first frame's point is used: the next drawing starts 30 left of and 250
                // below it.
                _current_insert_point = locateDict[0] - new Vector3d(30, 25 * 10, 0);
                return;
            }

            // This branch is reached only with no wires, and draws one frame per part chunk.
            if (mat_result_changed.Count > 0)
            {
                for (int i = 0; i < mat_result_changed.Count; i++)
                {
                    locateDict.Add(i, startPoint);
                    BaseAtt.Remove("块名");
                    BaseAtt.Remove("插入点X");
                    BaseAtt.Remove("插入点Y");
                    BaseAtt.Add("块名", "威海锦腾预装外框");
                    BaseAtt.Add("插入点X", "0.0");
                    BaseAtt.Add("插入点Y", "0.0");

                    int k = 0;

                    StringTable mat_result_now = new StringTable();
                    if (i < mat_result_changed.Count)
                    {
                        foreach (StringPair item in mat_result_changed[i])
                        {
                            k = k + 1;
                            StringPair newone = new StringPair();
                            foreach (string key in item.Keys)
                            {
                                newone.Add(key + k.ToString(), item[key]);
                            }
                            mat_result_now.Add(newone);
                        }
                    }

                    //摆放标识的位置
                    StringTable result_temp = mat_result_now;

                    result_temp.Add(BaseAtt);

                    StringPair result = result_temp.Aggregate((p, n) => n = n + p);

                    Insert = AttribBlock.InsertBlock(result, startPoint);
                    startPoint = startPoint + new Vector3d(0, 350, 0);
                    List<ObjectId> blockList = new List<ObjectId>();
                    blockList.Add(Insert);
                    workfixlist.Add(blockList);
                }
                _current_insert_point = locateDict[0] - new Vector3d(30, 25 * 10, 0);
                return;
            }


            // With neither wires nor parts, a single frame carrying only the base attributes is
            // inserted, and the next point is set 30 left of and 450 below it.
            StringTable wire_result_now1 = new StringTable();

            BaseAtt.Remove("块名");
            BaseAtt.Remove("插入点X");
            BaseAtt.Remove("插入点Y");
            BaseAtt.Add("块名", "威海锦腾预装外框");
            BaseAtt.Add("插入点X", "0.0");
            BaseAtt.Add("插入点Y", "0.0");
            wire_result_now1.Add(BaseAtt);

            StringTable result_temp1 = wire_result_now1;

            StringPair result1 = result_temp1.Aggregate((p, n) => n = n + p);

            Insert = AttribBlock.InsertBlock(result1, startPoint);
            _current_insert_point = startPoint - new Vector3d(30, 25 * 18, 0);
            List<ObjectId> blockList1 = new List<ObjectId>();
            blockList1.Add(Insert);
            workfixlist.Add(blockList1);
            return;
        }

        /// <summary>
        /// 绘制连接器标识
        /// </summary>
        /// <param name="posit"></param>
        protected override void DrawConnector(string posit)
        {
            List<string> myinfor = new List<string>();
            //每个连接器标识两类信息：
            //一个是 线束名称+线束位置，
            //另一个是对插线束名称+线束位置

            if (posit != "")
            {
                // The position itself is the first info line when it is non-empty.
                myinfor.Add(posit);
            }

            string code = "";

            //连接器属性块中的“线束名称”----变成“连接器---“连接器名称”
            //连接器识别，只需要标识的信息：1.连接器的位置； 2.连接器所在线束的名称，工位；两个显示条件。
            string[] keys = { "块名", "位置" };
            string[] values = { "连接器", posit };
            StringPair selector = new StringPair(keys, values);
            string[] keys1 = { "块名", "位置" };
            string[] values1 = { "虚拟连接器", posit };
            StringPair selector1 = new StringPair(keys1, values1);
            // Connector rows come before virtual-connector rows, so taking the first match below
            // prefers a 连接器 row at this position.
            StringTable result_left1 = (sourceContent ^ selector) + (sourceContent ^ selector1);

            if (result_left1.Count() > 0)
            {
                StringPair myStr = result_left1[0];

                // A line is added only when 编码 is non-empty; without a 名称 it is labelled 护套, so
                // code "123" alone gives "护套:123".
                if (myStr.Keys.Contains("编码") && (myStr["编码"] != ""))
                {
                    code = myStr["编码"];

                    if (myStr.Keys.Contains("名称") && (myStr["名称"] != ""))
                    {
                        myinfor.Add(myStr["名称"] + ":" + code);
                    }
                    else
                    {
                        myinfor.Add("护套:" + code);
                    }
                }
            }

            //自身插头-----entity
            //连接器属性块中的“线束名称”----变成“连接器---“连接器名称”
            //连接器识别，只需要标识的信息：1.连接器的位置； 2.连接器所在线束的名称，工位；两个显示条件。
            string[] key = { "块名", "位置" };
            string[] value = { "附件", posit };
            StringPair selector12 = new StringPair(key, value);
            StringTable result_left12 = sourceContent ^ selector12;

            // Attachments at this position other than 端子 and 防水栓 each add a "名称:编码" line, but only
            // when both values are non-empty.
            result_left12.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "端子");
            result_left12.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "防水栓");

            if (result_left12.Count() > 0)
            {
                for (int H = 0; H < result_left12.Count(); H++)
                {
                    StringPair myStr = result_left12[H];

                    if (myStr.Keys.Contains("编码") && (myStr["编码"] != "") && myStr.Keys.Contains("名称") && (myStr["名称"] != ""))
                    {
                        myinfor.Add(myStr["名称"] + ":" + myStr["编码"]);
                    }
                }
            }

            // The connector label is drawn at the current insert point with the gathered lines,
            // and its entities form one workfixlist entry.
            ConnectorFix TempPosit = new LordevexConnectorFix(workCode, posit, sourceContent,tilesContent, _current_insert_point, allDwg);

            if (colorDict != null)
            {
                TempPosit.colorDict = this.colorDict;
            }
            TempPosit.curys = this.curys;
            ((LordevexConnectorFix)TempPosit).allinfors = myinfor;
            TempPosit.Draw();
            List<ObjectId> poslist = TempPosit.entitys;
            workfixlist.Add(poslist);
            // The next connector starts 20 below the lowest corner of this one, so labels stack
            // downward.
            _current_insert_point = TempPosit.MinCorner() - new Vector3d(0, 20, 0);
        }
    }
}
