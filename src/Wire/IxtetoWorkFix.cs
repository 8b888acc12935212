/*
 * Lays out the pre-assembly drawing for one work code. DrawTable collects this code's wires,
 * deduplicated by wire number and given cut lengths from workwireContent. It also collects the
 * connectors, grouped by code and given counts, merged functions, and colours and picture paths
 * from ljqtable. Wires are split into chunks of 24 and connectors into chunks of 11, and one
 * attribute block is inserted per page, each 350 units above the last, with connector pictures
 * placed into each frame. It leaves _current_insert_point below the first frame, where
 * DrawConnector stacks connector drawings downward, and each block or connector's entities are
 * added to workfixlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;


using Fenbevia;


namespace Wire
{
    public class IxtetoWorkFix : WorkFix
    {
        public IxtetoWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {

        }


        /// <summary>
        /// Returns one row per distinct non-empty wire number for this work code, numbered in order
        /// of first appearance; for wire numbers A, B, A, C the rows kept are A as 1, B as 2 and C
        /// as 3, and the second A is skipped.
        /// </summary>
        StringTable _prepare_wire_info()
        {
            // Only source rows that carry a wire number key count as wire rows; the next step
            // narrows them with ^ to rows whose work station equals workCode.
            StringTable ret_table = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            StringTable tmp_table = ret_table ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            tmp_table = new StringTable(tmp_table.Select(p => p.Select(q => q).ToDictionary(k => k.Key, k => k.Value)).ToList());
            // Each row is cut down with * to the wire number, type, gauge, colour and matching
            // reed columns before cut length and sequence are added.
            StringTable middle_table = new StringTable(tmp_table.Select(p => p * new string[] { "线号", "线种", "线径", "颜色", "对应簧片" }).ToList());
            StringTable RetTable = new StringTable();
            List<string> processed_wirekeys_list = new List<string>();
            // Counts distinct wire numbers only, so duplicate and empty numbers leave it
            // unchanged.
            int number = 0;
            foreach (Fenbevia.StringPair stp in middle_table)
            {
                if (!string.IsNullOrEmpty(stp["线号"]))
                {
                    var Wirekeys = stp["线号"];
                    if (!processed_wirekeys_list.Contains(Wirekeys))
                    {
                        number += 1;
                        // The first workwireContent row with the same wire number supplies the cut
                        // length; if none matches, the row gets no cut length key at all.
                        var searchTable = workwireContent ^ new StringPair(new string[] { "线号" }, new string[] { Wirekeys });
                        if (searchTable.Count > 0)
                        {
                            var stp_tmp = searchTable[0];
                            stp.Add("裁线长度", stp_tmp["裁线长度"]);
                        }
                        // A sequence value already in the row is kept; otherwise the running count
                        // is used.
                        if(!stp.Keys.Contains("序号"))
                        {
                            stp.Add("序号", number.ToString());
                        }
                        processed_wirekeys_list.Add(Wirekeys);
                        RetTable.Add(stp);
                    }
                }
            }
            return RetTable;
        }

        /// <summary>
        /// Returns one row per distinct non-empty connector code for this work code, with a count,
        /// joined functions, a colour and a picture path, and drops rows that have no code. For
        /// three rows with code X and functions "a", "b" and "", the result has count 3 and
        /// function "a&amp;b".
        /// </summary>
        StringTable _prepare_mat_info()
        {
            // Both real and virtual connector rows count; a row with any other block name is
            // ignored.
            StringTable middle_table1 = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            StringTable middle_table2 = middle_table1 ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            // Only the code, function, supplier code and quantity columns are passed to / here;
            // colour and picture are added in the second pass.
            StringTable middle_table3 = middle_table2 / new List<string> { "编码", "功能", "供方编码", "数量" };

            List<string> processed_code_list = new List<string>();
            StringTable RetTable = new StringTable();
            string code;
            string recordfunction;
            foreach(Fenbevia.StringPair stp in middle_table3)
            {
                code = "";
                // number is reset for every row, so a first occurrence always starts at 1,
                // whatever quantity the source row held.
                int number = 1;
                recordfunction = "";

                if (stp.Keys.Contains("编码") && stp["编码"] != "")
                {
                    code = stp["编码"];
                    if (!processed_code_list.Contains(code))
                    {
                        stp.Remove("数量");
                        stp.Add("数量", number.ToString());
                        processed_code_list.Add(code);
                        RetTable.Add(stp);
                    }
                    else
                    {
                        // A repeated code updates the row already in RetTable instead of adding a
                        // new one, so rows keep the order in which their codes first appeared.
                        var tmpTable = RetTable ^ new StringPair(new string[] { "编码" }, new string[] { code });
                        if (tmpTable.Count > 0)
                        {
                            var tmp_stp = tmpTable[0];
                            // Functions join as existing&new; an empty function on either side
                            // adds no separator, and if both are empty the function is written as
                            // empty.
                            if (tmp_stp.Keys.Contains("功能") && tmp_stp["功能"] != "")
                            {
                                recordfunction = tmp_stp["功能"];
                                if (stp.Keys.Contains("功能") && stp["功能"] != "")
                                {
                                    var recordfunction1 = stp["功能"];
                                    recordfunction += "&" + recordfunction1;
                                }
                            }
                            else if (stp.Keys.Contains("功能") && stp["功能"] != "")
                            {
                                var recordfunction2 = stp["功能"];
                                recordfunction = recordfunction2;
                            }
                            tmp_stp.Remove("功能");
                            tmp_stp.Add("功能", recordfunction);

                            // The stored count is parsed back, incremented and written again; for
                            // code X it reads 1 after the first row, 2 after the second and 3
                            // after the third.
                            int.TryParse(tmp_stp["数量"], out number);
                            number += 1;
                            tmp_stp.Remove("数量");
                            tmp_stp.Add("数量", number.ToString());
                        }
                    }
                }
            }
            StringTable RetTable2 = new StringTable();
            foreach (Fenbevia.StringPair stp in RetTable)
            {
                var col = stp["编码"];
                // A colour already in the row is kept; otherwise the first ljqtable row with the
                // same code supplies it, or an empty string is used when none matches.
                if(!stp.Keys.Contains("颜色"))
                {
                    string color_num = "";
                    if (col != "")
                    {
                        var ljq_color_search_result = ljqtable ^ new StringPair(new string[] { "编码" }, new string[] { col });
                        if (ljq_color_search_result.Count > 0)
                        {
                            color_num = ljq_color_search_result[0]["颜色"];
                        }
                    }
                    stp.Add("颜色", color_num);
                }
                // The picture key is always added, even as an empty string, so DrawTable can read
                // it for every connector row.
                if (!stp.Keys.Contains("图片"))
                {
                    string FileRecord = "";
                    if (col != "")
                    {
                        var search_result = ljqtable ^ new StringPair(new string[] { "编码" }, new string[] { col });
                        if (search_result.Count > 0)
                        {
                            FileRecord = search_result[0]["图片"];
                        }
                    }
                    if (FileRecord != "")
                    {
                        // Keeps only the text after the last "/", so "a/b/c.png" becomes "c.png",
                        // then places that name under the zx-temp folder in the user's Personal
                        // folder.
                        FileRecord = FileRecord.Substring(FileRecord.LastIndexOf("/") + 1);
                        var curdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        var edit = curdoc.Editor;
                        try
                        {
                            if (!string.IsNullOrEmpty(FileRecord))
                            {
                                FileRecord = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\zx-temp\\" + FileRecord;
                            }
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n我的文档“zx-temp”目录没有找到文件" + FileRecord + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            edit.WriteMessage("\n我的文档“zx-temp”目录没有找到文件" + FileRecord + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            edit.WriteMessage(ex.ToString());
                            throw;
                        }
                    }
                    stp.Add("图片", FileRecord);
                }
                // Copies the row with the colour key renamed by appending "A" and every other key
                // unchanged, so that once pages merge wire and connector rows into one pair, a
                // connector's colour does not use the same key as a wire's colour.
                StringPair stpA = new StringPair();

                foreach (var item in stp.Keys)
                {
                    if(item == "颜色")
                    {
                        stpA.Add(item + "A", stp[item]);
                    }
                    else
                    {
                        stpA.Add(item, stp[item]);
                    }
                }
                RetTable2.Add(stpA);
            }

            return RetTable2;
        }
        /// <summary>
        /// Draws one frame per page, where page i pairs wire chunk i with connector chunk i;
        /// pages run to whichever of the wire or connector chunk counts is larger.
        /// </summary>
        protected override void DrawTable()
        {
            // Holds the last inserted block id, which each branch adds to workfixlist.
            ObjectId objId = new ObjectId();
            //线表计数
            StringTable wireTable = _prepare_wire_info();

            //器材表计数
            StringTable matTable = _prepare_mat_info();

            //表头信息
            StringPair titleTable = new StringPair(tilesContent);
            // Page total and page number from tilesContent are removed first, then replaced by
            // this drawing's totalPage and currentPage.
            titleTable.Add("工位", workCode);
            if (titleTable.Keys.Contains("总页"))
            {
                titleTable.Remove("总页");
            }
            titleTable.Add("总页", totalPage.ToString());
            if (titleTable.Keys.Contains("页码"))
            {
                titleTable.Remove("页码");
            }
            titleTable.Add("页码", currentPage.ToString());

            //预处理表格
            List<StringTable> preWireTableList = new List<StringTable>();
            // Splits the wire rows into chunks of 24, starting a new chunk whenever j is a
            // multiple of 24; 50 rows give chunks of 24, 24 and 2.
            int j = 0;
            StringTable preStringTable = null;
            foreach (StringPair stp in wireTable)
            {
                if (j % 24 == 0)
                {
                    preStringTable = new StringTable();
                    preStringTable.Add(stp);
                    preWireTableList.Add(preStringTable);
                }
                else
                {
                    preStringTable.Add(stp);
                }
                j++;
            }

            List<StringTable> preMatTableList = new List<StringTable>();
            j = 0;
            foreach (StringPair stp in matTable)
            {
                // Connector rows go into chunks of 11, so 15 connectors give chunks of 11 and 4;
                // with the 50 wires above, 3 pages are drawn and the third has wires only.
                if (j % 11 == 0)
                {
                    preStringTable = new StringTable();
                    preStringTable.Add(stp);
                    preMatTableList.Add(preStringTable);
                }
                else
                {
                    preStringTable.Add(stp);
                }
                j++;
            }
            

            // Records each page's origin; only the first entry is read, to place
            // _current_insert_point.
            Dictionary<int, Point3d> wirepCount = new Dictionary<int, Point3d>();
            if (preWireTableList.Count > 0)
            {
                for (int i = 0; i < Math.Max(preWireTableList.Count, preMatTableList.Count); i++)
                {
                    wirepCount.Add(i, startPoint);
                    // Block name and insert point are reset on every page because the same
                    // titleTable is reused for all of them.
                    titleTable.Remove("块名");
                    titleTable.Remove("插入点X");
                    titleTable.Remove("插入点Y");
                    titleTable.Add("块名", "青岛悠进分装图");
                    titleTable.Add("插入点X", "0.0");
                    titleTable.Add("插入点Y", "0.0");
                    var preWireTable = new StringTable(); 
                    int num1 = 0;
                    // A page past the last wire chunk uses an empty table, so it carries no wire
                    // attributes.
                    foreach (StringPair stp in (i < preWireTableList.Count ? preWireTableList[i] : new StringTable()))
                    {
                        num1 += 1;
                        var newPairs = new StringPair();
                        foreach (string str in stp.Keys)
                        {
                            // Each key gets the row's 1-based place in its chunk appended, so keys
                            // from different rows do not collide when the page's rows are merged
                            // into one pair.
                            newPairs.Add(str + num1.ToString(), stp[str]);
                        }
                        preWireTable.Add(newPairs);
                    }
                    var preMatTable = new StringTable();
                    num1 = 0;
                    if (i < preMatTableList.Count)
                    {
                        foreach (StringPair stp in preMatTableList[i])
                        {
                            num1 += 1;
                            var newPairs = new StringPair();
                            foreach (string str in stp.Keys)
                            {
                                newPairs.Add(str + num1.ToString(), stp[str]);
                            }
                            preMatTable.Add(newPairs);
                        }
                    }
                    // Wire rows, connector rows and the title are combined with + and then folded
                    // with Aggregate into a single pair holding every attribute for the page's
                    // block.
                    var allTable = preWireTable + preMatTable;
                    allTable.Add(titleTable);

                    var resStringPair = allTable.Aggregate((p, n) => n = n + p);

                    objId = AttribBlock.InsertBlock(resStringPair, startPoint);

                    // Pictures start at this offset from the page origin and step 42.1 units right
                    // per connector row, even when a row has no picture, so each image stays in
                    // line with its own row.
                    var secWirestartPoint = startPoint + new Vector3d(29.46, -272.79, 0);
                    //根据条件向汇线图框里面插入图片
                    if (i < preMatTableList.Count)
                    {
                        for (int j1 = 0; j1 < preMatTableList[i].Count; j1++)
                        {
                            if (!string.IsNullOrEmpty(preMatTableList[i][j1]["图片"]))
                            {
                                var some_picture_path = preMatTableList[i][j1]["图片"];
                                BlockSync.RasterSampleCommand(some_picture_path, secWirestartPoint);
                            }
                            secWirestartPoint += new Vector3d(42.1, 0, 0);
                        }
                    }


                    // The next page sits 350 units above this one.
                    startPoint += new Vector3d(0, 350, 0);
                    List<ObjectId> pw1c = new List<ObjectId>();
                    pw1c.Add(objId);
                    workfixlist.Add(pw1c);
                }
                // Connector drawings begin 20 units left of and 450 below the first page's origin,
                // however many pages were drawn.
                _current_insert_point = wirepCount[0] - new Vector3d(20, 450, 0);
            }
            else
            {
                // With no wires, one page is drawn per connector chunk, using the same layout and
                // picture placement as above but without wire attributes.
                if (preMatTableList.Count > 0)
                {
                    for (int i = 0; i < preMatTableList.Count; i++)
                    {
                        wirepCount.Add(i, startPoint);
                        titleTable.Remove("块名");
                        titleTable.Remove("插入点X");
                        titleTable.Remove("插入点Y");
                        titleTable.Add("块名", "青岛悠进分装图");
                        titleTable.Add("插入点X", "0.0");
                        titleTable.Add("插入点Y", "0.0");
                        int num1 = 0;
                        var preMatTable = new StringTable();
                        if (i < preMatTableList.Count)
                        {
                            foreach (StringPair stp in preMatTableList[i])
                            {
                                num1 += 1;
                                var newPairs = new StringPair();
                                foreach (string str in stp.Keys)
                                {
                                    newPairs.Add(str + num1.ToString(), stp[str]);
                                }
                                preMatTable.Add(newPairs);
                            }
                        }
                        // allTable is the same table as preMatTable here, so the title is added
                        // straight into the connector rows before folding.
                        var allTable = preMatTable;
                        allTable.Add(titleTable);

                        var resStringPair = allTable.Aggregate((p, n) => n = n + p);

                        objId = AttribBlock.InsertBlock(resStringPair, startPoint);

                        var secWirestartPoint = startPoint + new Vector3d(29.46, -272.79, 0);
                        //根据条件向汇线图框里面插入图片
                        if (i < preMatTableList.Count)
                        {
                            for (int j1 = 0; j1 < preMatTableList[i].Count; j1++)
                            {
                                if (!string.IsNullOrEmpty(preMatTableList[i][j1]["图片"]))
                                {
                                    var some_pciture_path = preMatTableList[i][j1]["图片"];
                                    BlockSync.RasterSampleCommand(some_pciture_path, secWirestartPoint);
                                }
                                secWirestartPoint += new Vector3d(42.1, 0, 0);
                            }
                        }
                        startPoint += new Vector3d(0, 350, 0);
                        List<ObjectId> pw1c = new List<ObjectId>();
                        pw1c.Add(objId);
                        workfixlist.Add(pw1c);
                    }
                    _current_insert_point = wirepCount[0] - new Vector3d(20, 450, 0);
                }
                else
                {
                    // With neither wires nor connectors, a single page carrying only the title
                    // attributes is inserted.
                    StringTable pw1 = new StringTable();
                    titleTable.Remove("块名");
                    titleTable.Remove("插入点X");
                    titleTable.Remove("插入点Y");
                    titleTable.Add("块名", "青岛悠进分装图");
                    titleTable.Add("插入点X", "0.0");
                    titleTable.Add("插入点Y", "0.0");

                    pw1.Add(titleTable);

                    var resStringPair = pw1.Aggregate((p, n) => n = n + p);

                    objId = AttribBlock.InsertBlock(resStringPair, startPoint);
                    // Measured from startPoint itself, since no page loop moved it.
                    _current_insert_point = startPoint - new Vector3d(20, 450, 0);
                    var pw1c = new List<ObjectId>();
                    pw1c.Add(objId);
                    workfixlist.Add(pw1c);
                }
            }
        }

        /// <summary>
        /// Draws the connector at posit from _current_insert_point and records its entities as one
        /// group in workfixlist. It then moves the insert point 20 units below the point MinCorner
        /// returns, so each later connector is placed under the previous one.
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            ConnectorFix fix = new IxtetoConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                fix.colorDict = colorDict;
            }
            fix.curys = curys;
            fix.Draw();
            var rectList = fix.entitys;
            workfixlist.Add(rectList);
            _current_insert_point = fix.MinCorner()
                - new Vector3d(0, 20, 0);
        }
    }
}
