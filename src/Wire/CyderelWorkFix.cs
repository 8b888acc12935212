/*
 * Draws the pre-assembly sheet for one work station: wire and material lists in a title block,
 * then the connector drawings below it. _prepare_wire_info and _prepare_mat_info turn
 * sourceContent into row tables for the current workCode. DrawTable splits those tables into
 * pages, merges each page into one attribute set and inserts one block per page. DrawConnector
 * then places connector drawings one after another. Both drawing methods add what they create to
 * workfixlist and move _current_insert_point, which sets where the next connector starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 预装配图局部图绘制类，基类为预装配基本类。
    /// </summary>
    public class CyderelWorkFix : WorkFix
    {
        /// <inheritdoc />
        /// <param name="WorkCode">该局部图绘制的工位号</param>
        /// <param name="SourceContent">该局部图绘制过滤前的原始数据</param>
        /// <param name="TilesContent">该图框的指定文本</param>
        /// <param name="StartPoint">该局部图绘制的起始坐标点</param>
        /// <param name="AllDwg">用于存储所有绘制的block的ObjectId的集合，最终需要通过添加该dwg集合的方式添加到指定的dwg当中</param>
        public CyderelWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg) { }

        /// <summary>
        /// 对数据进行清洗，过滤掉不属于该工位号的数据，排序同时去重
        /// </summary>
        /// <returns>清洗后的数据</returns>
        private StringTable _prepare_wire_info()
        {
            // Only rows carrying a 线号 column count as wires; the ^ operator then narrows them to
            // the rows whose 工位 is this workCode.
            StringTable filterd = new StringTable(sourceContent.FindAll(n => n.Keys.Contains("线号")));
            StringTable wireInfo = filterd ^ new StringPair(new List<string> { "工位" }, new List<string> { workCode });
            //默认不存在同线号的多条线缆，否则美方提出的规则是更加复杂
            StringTable distinctedWire = new StringTable();
            List<string> keys = new List<string>();
            // Keeps the first row seen for each 线号 and drops later rows with the same number, so
            // input order decides which one survives.
            foreach (var p in wireInfo)
            {
                if (p.Keys.Contains("线号") && !keys.Contains(p["线号"]))
                {
                    keys.Add(p["线号"]);
                    distinctedWire.Add(p);
                }
            }

            //对短接进行补全
            StringTable shortWire = new StringTable(sourceContent.FindAll(n => n.Keys.Contains("短路线号")));
            // Builds a map from each shorted wire number to the E1 of the row describing the
            // short. For 短路线号 '12/13/' with 搭接 '20' and E1 'K1', the empty piece is dropped and
            // 12, 13 and 20 map to K1. When several rows name the same wire, the first row read
            // wins.
            StringPair shortWires = new StringPair();
            foreach (var p in shortWire)
            {
                string allshortwire = p["短路线号"];
                List<string> diffshortwire = allshortwire.Split('/').ToList();
                if (p.Keys.Contains("搭接"))
                {
                    diffshortwire.Add(p["搭接"]);
                }
                diffshortwire.RemoveAll(tp => tp == "");
                diffshortwire.Distinct();
                string z_wire = p["E1"];
                foreach (var pdwire in diffshortwire)
                {
                    if (!shortWires.Keys.Contains(pdwire))
                    {
                        shortWires.Add(pdwire, z_wire);
                    }
                }
            }
            // ToDictionary rebuilds each wire row as a new Dictionary, so the E1 added on the next
            // line goes into these new rows rather than into the sourceContent rows.
            distinctedWire = new StringTable(distinctedWire.Select(p => p.ToDictionary(k => k.Key, k => k.Value)).ToList());
            // A wire without its own E1 takes the one from the short map; a row that already has
            // E1 is left unchanged.
            distinctedWire = new StringTable(distinctedWire.Select(p => { if (!p.Keys.Contains("E1") && shortWires.Keys.Contains(p["线号"])) { p.Add("E1", shortWires[p["线号"]]); return p; } else { return p;} }).ToList());
            // Each row is reduced via the * operator to the six listed columns.
            StringTable answer = new StringTable(distinctedWire.Select(p => p * new[] { "序号", "线号", "线种", "线径", "颜色", "E1" }).ToList());
            StringTable result = new StringTable();
            int num = 0;
            // A row without 序号 gets its 1-based place in this list, so a third row lacking 序号
            // becomes '3' even if other rows carry their own numbers.
            foreach (var p in answer)
            {
                num++;
                if (!p.Keys.Contains("序号"))
                {
                    p.Add("序号", num.ToString());
                }
                result.Add(p);
            }
            return result;
        }

        /// <summary>
        /// 对物料数据进行清洗过滤
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_mat_info()
        {
            // Starts from the connector and virtual-connector rows (块名 连接器 or 虚拟连接器) of this work
            // station and collects their 位置 values.
            StringTable matInfo = new StringTable(sourceContent.FindAll(n => n["块名"] == "连接器" || n["块名"] == "虚拟连接器"));
            matInfo = matInfo ^ new StringPair(new List<string> { "工位" }, new List<string> { workCode });
            List<string> positions = new List<string>();
            foreach (var p in matInfo)
            {
                if (p.Keys.Contains("位置"))
                {
                    positions.Add(p["位置"]);
                }
            }
            positions.Distinct();
            StringTable result = new StringTable();
            // Every source row at one of those positions is taken regardless of 工位; rows with a 线号
            // are then removed, so only material rows remain.
            foreach (var p in sourceContent)
            {
                if (p.Keys.Contains("位置") && positions.Contains(p["位置"]))
                {
                    result.Add(p);
                }
            }
            result.RemoveAll(p => p.Keys.Contains("线号"));
            StringTable distinctedMat = new StringTable();
            // Material rows are grouped with the / operator by 名称, 编码 and 供应商, and each group row
            // p is matched back against result with ^ to sum its quantities.
            StringTable matTypes = result / new List<string> { "名称", "编码", "供应商" };
            foreach (var p in matTypes)
            {
                StringTable subTable = result ^ p;
                // A quantity counts only when 数量 parses as an invariant-culture decimal with no
                // sign or thousands separator; a missing, empty or unparsable value counts as 1.
                // For 数量 values '2', '' and '1,5' the sum is 2 + 1 + 1 = 4.
                double sums = subTable.Sum(tp =>
                {
                    if (tp.Keys.Contains("数量") && !string.IsNullOrEmpty(tp["数量"]))
                    {
                        string tempNum = tp["数量"];
                        double parsed;
                        bool answer = double.TryParse(tempNum, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out parsed);
                        if (answer)
                        {
                            return parsed;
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
                p.Add("汇总", sums.ToString());
                distinctedMat.Add(p);
            }
            return distinctedMat;
        }

        /// <summary>
        /// 绘制预装配表的关键方法，绘制和绘制结束位置相关的参数均在此方法中求取和设定
        /// </summary>
        protected override void DrawTable()
        {
            ObjectId eib = new ObjectId();
            // 获取分类清洗后的代绘制的明细信息
            StringTable wireInfo = _prepare_wire_info();
            StringTable matInfo = _prepare_mat_info();

            //绘制标题栏需要的参数补全，首先是工位参数
            StringPair tilesContent = new StringPair(this.tilesContent);
            tilesContent.Add("工位", workCode);
            // Each page key is removed before it is re-added, so the new value replaces any
            // existing one.
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
            }
            tilesContent.Add("总页", totalPage.ToString());
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
            }
            tilesContent.Add("页码", currentPage.ToString());


            //对线材电线区域清单进行切割
            List<StringTable> subWireTables = new List<StringTable>();
            // Splits the wire rows into pages of 24: a new sub-table starts whenever the running
            // index is a multiple of 24, so 50 wires give pages of 24, 24 and 2.
            int index = 0;
            StringTable subTable = null;
            foreach (var p in wireInfo)
            {
                if (index % 24 == 0)
                {
                    subTable = new StringTable();
                    subTable.Add(p);
                    subWireTables.Add(subTable);
                }
                else
                {
                    subTable.Add(p);
                }
                index++;
            }

            //对物料清单进行切割
            List<StringTable> subMatTables = new List<StringTable>();
            // Material rows are split the same way into pages of 17, reusing subTable; 20 rows
            // give pages of 17 and 3.
            index = 0;
            foreach (var p in matInfo)
            {
                if (index % 17 == 0)
                {
                    subTable = new StringTable();
                    subTable.Add(p);
                    subMatTables.Add(subTable);
                }
                else
                {
                    subTable.Add(p);
                }
                index++;
            }

            //包括插入点在内 需要预先存储好特定页面的插入点，用于相关联的配样表插入
            Dictionary<int, Point3d> insertPoints = new Dictionary<int, Point3d>();


            //当同时存在有电线表格和物料清单的时候，优先按照电线表格进行切割与绘制
            if (subWireTables.Count > 0)
            {
                //线材电线区域清单进行切割
                for (int i = 0; i < Math.Max(subWireTables.Count, subMatTables.Count); i++)
                {
                    // The sheet count is the larger of the two page counts, so 3 wire pages and 2
                    // material pages give 3 blocks, the last with wires only. Connectors later
                    // start 30 left and 250 below the first page's point.
                    insertPoints.Add(i, startPoint);

                    //以下部分是为了将标题栏也添加到块属性插入的范围内
                    tilesContent.Remove("块名");
                    tilesContent.Remove("插入点X");
                    tilesContent.Remove("插入点Y");
                    // Every page uses the same block name and a 0,0 insertion attribute, which are
                    // reset on each pass.
                    tilesContent.Add("块名", "日盈分装图");
                    tilesContent.Add("插入点X", "0.0");
                    tilesContent.Add("插入点Y", "0.0");

                    //按照每个切片的大小进行分别制表绘制，电线表格整合为一个StringTable
                    StringTable wSt = new StringTable();
                    // Each column name gets the row's 1-based place on this page as a suffix, so
                    // the third row's 线号 becomes 线号3; numbering restarts on every page.
                    int num = 0;
                    foreach (var p in i < subWireTables.Count ? subWireTables[i] : new StringTable())
                    {
                        num++;
                        StringPair sp = new StringPair();
                        foreach (var sub in p.Keys)
                        {
                            sp.Add(sub + num.ToString(), p[sub]);
                        }
                        wSt.Add(sp);
                    }

                    //按照每个切片的大小进行分别制表绘制，物料清单整合为一个StringTable
                    StringTable mSt = new StringTable();
                    num = 0;
                    if (i < subMatTables.Count)
                    {
                        foreach (var p in subMatTables[i])
                        {
                            num++;
                            StringPair sp = new StringPair();
                            foreach (var sub in p.Keys)
                            {
                                sp.Add(sub + num.ToString(), p[sub]);
                            }
                            mSt.Add(sp);
                        }
                    }

                    //进行块属性插入需要的待插入字典准备
                    StringTable needInsertTable = wSt + mSt;
                    needInsertTable.Add(tilesContent);
                    // Wire rows, material rows and title text are merged with + into one
                    // StringPair, the single attribute set passed to InsertBlock.
                    StringPair needInsert = needInsertTable.Aggregate((p, n) => n = n + p);

                    //在指定点插入block
                    eib = Fenbevia.AttribBlock.InsertBlock(needInsert, startPoint);

                    //修正当前点
                    startPoint += new Vector3d(0, 220, 0);
                    //添加到总dwg集合中
                    List<ObjectId> add = new List<ObjectId>();
                    // Each page block sits 220 units above the previous one, and its ObjectId goes
                    // into workfixlist as a one-item list.
                    add.Add(eib);
                    workfixlist.Add(add);
                }

                //记录最后一个表所在的插入点
                _current_insert_point = insertPoints[0] - new Vector3d(30, 250, 0);
            }
            else if (subMatTables.Count > 0)
            {
                //物料切片
                //按照物料切片进行绘制
                for (int i = 0; i < subMatTables.Count; i++)
                {
                    // With no wires, pages follow the material list alone and each sits 350 units
                    // above the previous one.
                    insertPoints.Add(i, startPoint);

                    //以下部分是为了将标题栏也添加到块属性插入的范围内
                    tilesContent.Remove("块名");
                    tilesContent.Remove("插入点X");
                    tilesContent.Remove("插入点Y");
                    tilesContent.Add("块名", "日盈分装图");
                    tilesContent.Add("插入点X", "0.0");
                    tilesContent.Add("插入点Y", "0.0");

                    //按照每个切片的大小进行分别制表绘制，物料清单整合为一个StringTable
                    int num = 0;
                    StringTable wSt = new StringTable();
                    if (i < subMatTables.Count)
                    {
                        foreach (var p in subMatTables[i])
                        {
                            num++;
                            StringPair sp = new StringPair();
                            foreach (var sub in p.Keys)
                            {
                                sp.Add(sub + num.ToString(), p[sub]);
                            }
                            wSt.Add(sp);
                        }
                    }
                    //进行块属性插入需要的待插入字典准备
                    StringTable needInsertTable = wSt;
                    needInsertTable.Add(tilesContent);
                    StringPair needInsert = needInsertTable.Aggregate((p, n) => n = n + p);

                    //在指定点插入block
                    eib = Fenbevia.AttribBlock.InsertBlock(needInsert, startPoint);

                    //修正当前点
                    startPoint += new Vector3d(0, 350, 0);
                    List<ObjectId> add = new List<ObjectId>();
                    add.Add(eib);
                    //添加到总dwg集合中
                    workfixlist.Add(add);
                }

                //记录最后一个表所在的插入点
                _current_insert_point = insertPoints[0] - new Vector3d(30, 250, 0);
            }
            else
            {
                //像标题栏数据等没有task的情况也要考虑进去
                StringTable st = new StringTable();
                // With neither wires nor materials, a single title-only block is still inserted so
                // the station keeps its sheet.
                tilesContent.Remove("块名");
                tilesContent.Remove("插入点X");
                tilesContent.Remove("插入点Y");
                tilesContent.Add("块名", "日盈分装图");
                tilesContent.Add("插入点X", "0.0");
                tilesContent.Add("插入点Y", "0.0");
                st.Add(tilesContent);
                StringPair needInsert = st.Aggregate((p, n) => n = n + p);

                //在指定点插入block
                eib = Fenbevia.AttribBlock.InsertBlock(needInsert, startPoint);
                // Connector drawings then start 30 units left of and 450 units below this block's
                // point.
                _current_insert_point = startPoint - new Vector3d(30, 450, 0);
                List<ObjectId> add = new List<ObjectId>();
                add.Add(eib);
                //添加到总dwg集合中
                workfixlist.Add(add);
            }
        }



        /// <inheritdoc/>
        protected override void DrawConnector(string posit)
        {
            // Each connector drawing starts at _current_insert_point, which DrawTable and every
            // earlier call move.
            ConnectorFix cf = new CyderelConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                cf.colorDict = colorDict;
            }
            cf.curys = curys;
            cf.Draw();
            List<ObjectId> add = cf.entitys;
            workfixlist.Add(add);
            // The next connector starts 20 units below the lowest corner of this one, so
            // connectors stack downward.
            _current_insert_point = cf.MinCorner() - new Vector3d(0, 20, 0);
        }
    }
}
