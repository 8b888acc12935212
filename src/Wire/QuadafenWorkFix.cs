/*
 * Builds one work code's wiring sheet and connector notes. _prepare_wire_info takes the source
 * rows with a wire number for this work code and keeps the first row for each number. It then cuts
 * each row to six columns and adds material text, cut length and terminal descriptions taken from
 * the selected wiring table and the drawing terminal list. DrawTable splits these rows into pages
 * of 31, suffixes each key with its row number, merges the rows with the title fields and inserts
 * one frame block per page, stacking pages 250 units upward. DrawConnector gathers the connector's
 * function, name, code and accessory rows into text lines, hands them to a QuadafenConnectorFix,
 * and then moves the insert point below that connector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Fenbevia;

namespace Wire
{
    public class QuadafenWorkFix : WorkFix
    {
        #region 属性定义
        /// <summary>
        /// 图纸端子清单数据
        /// </summary>
        public StringTable dwgterminalData { get; set; }
        #endregion //属性定义

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="WorkCode"></param>
        /// <param name="SourceContent"></param>
        /// <param name="TilesContent"></param>
        /// <param name="StartPoint"></param>
        /// <param name="AllDwg"></param>
        public QuadafenWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent,
                                Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            // Starts empty, so terminal lookups find no match until the creator assigns the list.
            dwgterminalData = new StringTable();
        }
        #endregion //构造函数

        #region 私有方法
        /// <summary>
        /// 清单安交底排序
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_wire_info()
        {
            //线号线径线种颜色
            StringTable temp = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            //线对应工序
            StringTable wires = temp ^ new StringPair(new string[] { "工位" }, new string[] { workCode });

            StringTable newwires = new StringTable();//定义一个暂存器
            List<string> indexss = new List<string>();

            #region 查找线号
            // Keeps only the first row seen for each 线号, and indexss records the numbers already
            // taken. For example, two rows numbered 12 leave only the earlier one.
            foreach (var w in wires)
            {
                if (w.Keys.Contains("线号") && !indexss.Contains(w["线号"]))
                {
                    indexss.Add(w["线号"]);
                    newwires.Add(w);
                }


            }
            #endregion

            #region 处理颜色表达式

            // Each row is rebuilt with ToDictionary into a new dictionary holding the same keys
            // and values.
            newwires = new StringTable(newwires.Select(p => p.ToDictionary(kv => kv.Key, kv => kv.Value)).ToList());
            #endregion //对颜色处理

            // rt holds the rows produced by applying * with the six column names. The loop below
            // reads and extends these rt rows, and rt is what the method returns.
            StringTable rt = new StringTable(
                newwires.Select(p => p * new string[] { "线号", "供应商", "线种", "线径", "颜色", "备注" }).ToList());

            #region 线材和端子 
            #region 如果配置文件特殊处理

            int currenti = 0;
            foreach (var p in rt)
            {
                currenti += 1;
                #region  颜色转换
                // With curys "1" a non-empty colour goes through ecColorTrans2, with "2" through
                // ecColorTrans, and any other value leaves it unchanged. A WireColor is built anew
                // for each row.
                if (colorDict != null)
                {
                    WireColor wc = new WireColor(colorDict);
                    #region 颜色进行中英文转化
                    //.0颜色颜色线宽预装图要
                    switch (curys)
                    {
                        case "1":
                            if (p["颜色"] != "")
                                p["颜色"] = wc.ecColorTrans2(p["颜色"]);
                            break;
                        case "2":
                            if (p["颜色"] != "")
                                p["颜色"] = wc.ecColorTrans(p["颜色"]);
                            break;
                        default: break;
                    }
                    #endregion
                }
                #endregion //颜色转换

                //定义导线字段"线材"
                //指定并检验几个段
                #region （供应商，线种,线径,颜色）组成字符串信息

                string minfo = "";
                // The material text is built as supplier:type+gauge+colour, for example 供应商 "S",
                // 线种 "A", 线径 "0.5", 颜色 "R" gives "S:A0.5R", or "A0.5R" when there is no supplier.
                // 线种, 线径 and 颜色 are indexed directly, so every row must carry those keys.
                if (p.Keys.Contains("供应商") && p["供应商"] != "")
                {
                    minfo = p["供应商"] + ":" + p["线种"] + p["线径"] + p["颜色"];
                }
                else
                {
                    minfo = p["线种"] + p["线径"] + p["颜色"];
                }
                // An existing 线材 value is kept, and an empty result adds no key.
                if (!p.Keys.Contains("线材") && minfo != "")
                    p.Add("线材", minfo);
                #endregion //拼接线材

                //.0裁线长度、端子内容添加

                string varwiredz1 = "";
                // Both terminal strings are declared inside the loop, so one row's terminal text
                // never carries over to the next row.
                string varwiredz2 = "";
                #region 获取裁线长度

                StringTable sum_wires = new StringTable();

                if (!String.IsNullOrEmpty(p["线号"]))
                {
                    StringPair m = new StringPair(new string[] { "线号" }, new string[] { p["线号"] });
                    // Only the first row of the wiring table that matches this wire number is
                    // used.
                    sum_wires = workwireContent ^ m;
                    #region 拿到该线号对应的裁线长度并给裁线长度赋值
                    if (sum_wires.Count() > 0)
                    {
                        StringPair @sum = sum_wires[0];
                        // 裁线长度 is added only when the matched row has a non-empty value.
                        if (@sum.Keys.Contains("裁线长度") && @sum["裁线长度"] != "")
                            p.Add("裁线长度", @sum["裁线长度"]);
                        // Whenever the matched row has a 端子1 column, 端子A is added. It stays empty
                        // when 端子1 is blank or has no 编码 match in dwgterminalData. Otherwise it is
                        // "供应商:供方编码", or only 供方编码 when the supplier is empty.
                        if (@sum.Keys.Contains("端子1"))
                        {
                            if (@sum["端子1"] != "")
                            {
                                StringTable terminalp = dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { @sum["端子1"] });
                                if (terminalp.Count() > 0)
                                {
                                    if (terminalp[0].Keys.Contains("供应商") && terminalp[0]["供应商"] != "")
                                    {
                                        varwiredz1 = terminalp[0]["供应商"].ToString() + ":" + terminalp[0]["供方编码"].ToString();
                                    }
                                    else
                                    { varwiredz1 = terminalp[0]["供方编码"].ToString(); }
                                }
                            }

                            p.Add("端子A", varwiredz1);
                        }
                        // Same rule as 端子A, using 端子2 to produce 端子B.
                        if (@sum.Keys.Contains("端子2"))
                        {
                            if (@sum["端子2"] != "")
                            {

                                StringTable terminale = dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { @sum["端子2"] });//锁定该条端子B数据
                                if (terminale.Count() > 0)
                                {
                                    if (terminale[0].Keys.Contains("供应商") && terminale[0]["供应商"] != "")
                                    {
                                        varwiredz2 = terminale[0]["供应商"].ToString() + ":" + terminale[0]["供方编码"].ToString();
                                    }
                                    else
                                    { varwiredz2 = terminale[0]["供方编码"].ToString(); }
                                }
                            }

                            p.Add("端子B", varwiredz2);
                        }
                    }
                    #endregion
                }
                #endregion //获取裁线长度
            }
            #endregion  // 线材 
            #endregion //线束表头处理
            return rt;
        }
        #endregion //私有方法
        #region 公开方法
        /// <summary>
        /// 绘制表头表格
        /// </summary>
        protected override void DrawTable()
        {
            #region 首先绘制接线图表格
            ObjectId entityid = new ObjectId();
            StringTable newWires = _prepare_wire_info();//信息排序，对接灯芯绒目前是线材-线号-端子
            StringPair tiles = new StringPair(tilesContent);
            tiles.Add("工位", workCode);//新增工位属性绘图
            // 总页 and 页码 are removed first so the fresh page values from totalPage and currentPage
            // can be added without clashing with inherited title fields.
            if (tiles.Keys.Contains("总页")) tiles.Remove("总页");
            tiles.Add("总页", totalPage.ToString());
            if (tiles.Keys.Contains("页码")) tiles.Remove("页码");
            tiles.Add("页码", currentPage.ToString());
            List<StringTable> linestables = new List<StringTable>();
            int index = 0;
            StringTable itemLines = null;
            foreach (var item in newWires)
            {
                // A new page starts at every index divisible by 31. For example, 70 rows give
                // pages of 31, 31 and 8.
                if (index % 31 == 0)
                {
                    itemLines = new StringTable();
                    itemLines.Add(item);
                    linestables.Add(itemLines);
                }
                else
                    itemLines.Add(item);
                index++;
            }
            Dictionary<int, Point3d> startPoints = new Dictionary<int, Point3d>();
            if (linestables.Count > 0)
            {
                for (int i = 0; i < linestables.Count; i++)
                {
                    #region
                    //将开始点读入开始点数据
                    startPoints.Add(i, startPoint);

                    //移除块名 插入点
                    tiles.Remove("块名");
                    tiles.Remove("插入点X");
                    tiles.Remove("插入点Y");
                    //添加块名坐标
                    tiles.Add("块名", "重庆钰淳预装外框");
                    tiles.Add("插入点X", "0.0");
                    tiles.Add("插入点Y", "0.0");
                    StringTable rtt = new StringTable();
                    #region 加入序列号
                    int jjjj = 0;
                    foreach (var itemline in linestables[i])
                    {
                        jjjj++;
                        StringPair line_new = new StringPair();
                        foreach (var inlinekey in itemline.Keys)
                        {
                            // Each key gets the row's position within its page as a suffix, so the
                            // third row's 线号 becomes 线号3. Numbering restarts at 1 on every page.
                            line_new.Add(inlinekey + jjjj.ToString(), itemline[inlinekey]);
                        }

                        rtt.Add(line_new);
                    }
                    #endregion
                    rtt.Add(tiles);
                    // Aggregate folds all suffixed row pairs and the title pairs together with +,
                    // and the result is inserted as one block.
                    StringPair tilerties = rtt.Aggregate((p, n) => n = n + p);
                    entityid = AttribBlock.InsertBlock(tilerties, startPoint);
                    // The next page goes 250 units up. The startPoint field itself moves, so it
                    // keeps the shifted value after this method returns.
                    startPoint = startPoint + new Vector3d(0, 250, 0);
                    List<ObjectId> temp = new List<ObjectId>();
                    temp.Add(entityid);
                    workfixlist.Add(temp);//add all entityid together
                    #endregion

                }
                //为了连接器能偏移一个位置
                _current_insert_point = startPoints[0] - new Vector3d(30, 250, 0);
            }
            else
            {
                // With no wire rows, a single frame with only the title fields is still inserted,
                // and the connector point moves 30 left and 450 down.
                StringTable rttw = new StringTable();

                //移除块名 插入点
                tiles.Remove("块名");
                tiles.Remove("插入点X");
                tiles.Remove("插入点Y");
                //添加块名坐标
                tiles.Add("块名", "重庆钰淳预装外框");
                tiles.Add("插入点X", "0.0");
                tiles.Add("插入点Y", "0.0");
                rttw.Add(tiles);

                StringPair tilerties = rttw.Aggregate((p, n) => n = n + p);
                entityid = AttribBlock.InsertBlock(tilerties, startPoint);
                _current_insert_point = startPoint - new Vector3d(30, 450, 0);
                List<ObjectId> temp = new List<ObjectId>();
                temp.Add(entityid);
                workfixlist.Add(temp);//add all entityid together

            }
            #endregion //表格绘制
        }
        /// <summary>
        /// 绘制连接器表格
        /// </summary>
        /// <param name="posit"></param>
        protected override void DrawConnector(string posit)
        {
            List<string> infor = new List<string>();

            // The text line order is the position, then the function, then the name and code line,
            // then one line for each accessory row.
            if (posit != "")
                infor.Add(posit);

            string varsin = "";
            StringPair p1 = new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", posit });
            StringPair p2= new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit });
            // Regular and virtual connector rows at this position are combined, and only pr[0]
            // supplies the details.
            StringTable pr = (sourceContent ^ p1) + (sourceContent ^ p2);
            if (pr.Count > 0)
            {
                StringPair @as = pr[0];
                if (@as.Keys.Contains("功能") && @as["功能"] != "")
                    infor.Add(@as["功能"]);
                if (@as.Keys.Contains("名称") && @as["名称"] != "")
                    varsin = @as["名称"];
                if (@as.Keys.Contains("供方编码") && @as["供方编码"] != "")
                    varsin = varsin + "：" + @as["供方编码"];
                infor.Add(varsin);
            }

            //增加防水
            #region 防水栓信息
            
            StringPair p3 = new StringPair(new string[] { "块名", "位置" }, new string[] { "附件", posit });
            StringTable wterm = sourceContent ^ p3;
            // Accessory rows named 端子 or 防水栓 are excluded. Each remaining row adds a "名称:供方编码"
            // line, which may be empty.
            wterm.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");
            wterm.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");
            #region 有盲塞
            
            if (wterm.Count() > 0)
            {
                for (int i = 0; i < wterm.Count(); i++)
                {
                    string thiswinfo = "";
                    StringPair @as = wterm[i];
                    if (@as.Keys.Contains("名称") && @as["名称"] != "")
                    {
                        thiswinfo = @as["名称"];
                    }
                    if (@as.Keys.Contains("供方编码") && @as["供方编码"] != "")
                        thiswinfo = thiswinfo + ":" + @as["供方编码"];
                    infor.Add(thiswinfo);
                }
            }

            #endregion

            #endregion
            //放连接器的表
            ConnectorFix conn = new QuadafenConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            #region //颜色赋值

            if (colorDict != null)
            {
                conn.colorDict = colorDict;
            }
            (conn as QuadafenConnectorFix).curys = curys;
            (conn as QuadafenConnectorFix).allinfors = infor;
            (conn as QuadafenConnectorFix).fsdflag = true;
            #endregion //颜色赋值
            #region   .1几个赋值
            conn.Draw();
            #endregion  //几个复制

            List<ObjectId> temp = conn.entitys;
            workfixlist.Add(temp);//add all entityid together
            //为了连接器能偏移一个位置
            _current_insert_point = conn.MinCorner() - new Vector3d(0, 40, 0);
        }
        #endregion //公开方法
    }
}
