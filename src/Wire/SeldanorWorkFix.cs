/*
 * Draws one work code's preassembly sheet: paged wire and material tables in a fixed frame block,
 * plus connector drawings. _prepare_wire_info selects the work code's wire rows, deduplicates them
 * by 线号, fills a missing E1 end from short-circuit rows and numbers them. _prepare_mat_info
 * collects the non-wire rows at the positions of the work code's connectors and totals their
 * quantities per 名称 and 供方编码. DrawTable pages both tables into frame blocks and records each
 * inserted block in workfixlist. It leaves _current_insert_point below the first frame, the point
 * from which DrawConnector places connectors, each one moving it below itself. Page fields come
 * from totalPage and currentPage as set by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

using Aspose.Cells;

namespace Wire
{
    public class SeldanorWorkFix : WorkFix
    {
        public SeldanorWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Autodesk.AutoCAD.Geometry.Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint,AllDwg)
        {

        }
      
        private StringTable _prepare_wire_info()//准备线材表数据
        {
            //检测是否存在工位信息
            //所有带有线号的行
            StringTable allWires = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            // Only wire rows whose 工位 equals this sheet's work code are kept; the loop below then
            // keeps the first row seen for each 线号 and drops later ones.
            var allworkwires = allWires ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            //去掉重复项
            var wires = new StringTable();
            List<String> wirecode = new List<String>();
            foreach (StringPair p in allworkwires)
            {
                if (p.Keys.Contains("线号") && !wirecode.Contains(p["线号"]))
                {
                    wirecode.Add(p["线号"]);
                    wires.Add(p);
                }
            }
            StringPair shortWires = new StringPair();
            //再根据所有的短路线号得到短路线a1a2
            {
                StringTable allShortWires = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
                foreach (StringPair p in allShortWires)
                {
                    string shortWireNumber = p["短路线号"];
                    // A 短路线号 such as W1/W2 splits into W1 and W2, and a 搭接 value joins the list;
                    // every number maps to this row's E1, and the first row naming a number keeps
                    // it. Example: a row W1/W2 with E1 A3, then a row W2 with E1 B5, gives W1 to
                    // A3 and W2 to A3.
                    List<string> allShortWireNumber = shortWireNumber.Split('/').ToList<string>();
                    if (p.Keys.Contains("搭接"))
                    {
                        allShortWireNumber.Add(p["搭接"]);
                    }
                    allShortWireNumber.RemoveAll(value => value == "");
                    allShortWireNumber.Distinct();
                    string A1 = p["E1"];
                    //以键值唯一性的判定增加对对应插孔的判定
                    foreach (string sn in allShortWireNumber)
                    {
                        if (!shortWires.Keys.Contains(sn))
                        {
                            shortWires.Add(sn, A1);
                        }


                    }
                }
            }
            //最新处理，在shortWires中以键值唯一性的判定增加对对应插孔的判定
            //此处的A1字段为短路线的末端，对照过线路进行处理
            wires = new StringTable(wires.Select(p => p.ToDictionary(k => k.Key, k => k.Value)).ToList());
            // Rows are first rebuilt from new dictionaries; then a wire without its own E1 takes
            // the E1 recorded for its 线号 among the short-circuit rows, while a wire that already
            // has E1 keeps it.
            wires = new StringTable(wires.Select(p=> {  if (!p.Keys.Contains("E1") && shortWires.Keys.Contains(p["线号"])){
                                    p.Add("E1", shortWires[p["线号"]]);
                                    return p;}
                                else { return p; } }).ToList());
            {
                // Each row then goes through * with the six column names the wire table uses.
                wires = new StringTable(wires.Select(p => p * (new List<string>() { "序号", "线号", "线种", "线径", "颜色", "E1" })).ToList());
                //增加序号
                StringTable wiresnew = new StringTable();
                {
                    int i = 0;
                    foreach (StringPair p in wires)
                    {
                        i++;
                        // 序号 follows row position and counts every row, so a third row without 序号
                        // gets 3 even when earlier rows carry their own numbers.
                        if (!p.Keys.Contains("序号"))
                        {
                            p.Add("序号", i.ToString());
                        }
                        wiresnew.Add(p);
                    }
                  return wiresnew;//返回线材数据
                }
            }           

        }

        private StringTable _prepare_mat_info()//准备附件表数据
        {
            //所有块 =》过滤出连接器块 =》 找出所有位置（位置 得到所有线号）
            var allconnector = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));//连接器表
            // Connector and virtual connector rows of this work code supply the 位置 values; the
            // materials are the other rows that share one of those positions.
            var allconnectorworkcode = allconnector ^ new StringPair(new string[] { "工位" }, new string[] { workCode });//具体工位的信息

            var PositionCodes = new List<string>();//所有的位置信息
            foreach (StringPair p in allconnectorworkcode)//增加工位的判定
            {
                if (p.Keys.Contains("位置"))
                {
                    PositionCodes.Add(p["位置"]);
                }     
            }
            //至此已经得到的工位信息，以下开始获取材料
            PositionCodes.Distinct();
            {
                //获取有工位的部分数据，需要从整体的数据进行选择
                var workallwires = new StringTable();//有工位的所有线材数据
                foreach (StringPair p in sourceContent)//增加工位的判定
                {
                    // Rows are taken from all of sourceContent, not only this work code's rows, so
                    // any row whose 位置 matches is counted on this sheet.
                    if (p.Keys.Contains("位置") && PositionCodes.Contains( p["位置"]))
                    {
                        workallwires.Add(p);
                    }
                }

                // Rows of 附件 blocks and any row with 线号 are dropped, leaving only the other rows
                // at those positions to be counted.
                workallwires.RemoveAll(p => p["块名"] == "附件");
                workallwires.RemoveAll(p => p.Keys.Contains("线号"));

                //根据具体的工位获取信息
                StringTable allconnectormat = new StringTable();
                {
                    //获取连接器的器件信息
                    var allconnectormatcodefinds = workallwires / new List<string>() { "名称", "供方编码" };
                    // Each 名称 and 供方编码 combination from the / grouping is matched back with ^ to
                    // collect its rows, and their quantities are summed into a 汇总 field added to
                    // that combination.
                    foreach (StringPair p in allconnectormatcodefinds)
                    {
                        //获取具体的数量和单位等信息
                        var targetinfo = workallwires ^ p;
                        //求取数量的和(采集主器件的材料则加入主器件的信息）
                        double sum = targetinfo.Sum(pt =>
                        {
                            // A missing, empty or non-numeric quantity counts as 1, so "2" adds 2,
                            // "1.5" adds 1.5 and a blank adds 1.
                            if (pt.Keys.Contains("数量") && !String.IsNullOrEmpty(pt["数量"]))
                            {
                                string temp = pt["数量"];
                                // AllowDecimalPoint with the invariant culture accepts 3 or 2.5
                                // but rejects a sign, exponent, surrounding space or thousands
                                // separator, so -1 or 1,000 also count as 1.
                                bool isNum = Double.TryParse(temp, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                                if (isNum)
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
                        }
                            );

                    //增加 汇总 信息
                    p.Add("汇总", sum.ToString());

                    //加入数据库中
                    allconnectormat.Add(p);
                    }
                  // Example: three matching rows with 数量 2, blank and 1.5 give a 汇总 of 4.5.
                  return allconnectormat;
               }
           }
        }

        /// <summary>
        /// Draws one frame for every 24 wires; material rows are paged 8 per frame, and extra
        /// frames are drawn when material pages outnumber wire pages.
        /// </summary>
        protected override void DrawTable()//绘制线材表，附件数据表，以及文本数据表
        {
            ObjectId attrBlock = new ObjectId();

            //获得线材数据和附件数据
            StringTable wires = _prepare_wire_info();//线材数据
            StringTable mats = _prepare_mat_info();//附件数据
            
            //获得文本数据表
            StringPair tiles = new StringPair(tilesContent);
            //增加工位数据
            tiles.Add("工位", workCode);
            #region 额外增加数据
            // 总页 and 页码 are replaced rather than added, because tiles is built from the title
            // fields, which may already carry them.
            if (tiles.Keys.Contains("总页"))
            {
                tiles.Remove("总页");
            }
            tiles.Add("总页", totalPage.ToString());

            if (tiles.Keys.Contains("页码"))
            {
                tiles.Remove("页码");
            }
            tiles.Add("页码", currentPage.ToString());
            #endregion

            //对两个表数据分页
            List<StringTable> wiretablerecord = new List<StringTable>();
            {
                int i = 0;
                StringTable temp=null;
                foreach (StringPair p in wires)
                {
                    // A new page starts at every 24th row, so 50 wires give pages of 24, 24 and 2.
                    // The material loop below does the same with 8, so 20 materials give pages of
                    // 8, 8 and 4.
                    if (i % 24 == 0)
                    {
                        temp = new StringTable();
                        temp.Add(p);
                        wiretablerecord.Add(temp);//增加数据
                    }
                    else
                    {
                        temp.Add(p);
                    }
                    i++;
                }
            }
            List<StringTable> mattablerecord = new List<StringTable>();
            {
                int i = 0;
                StringTable temp = null;
                foreach (StringPair p in mats)
                {
                    
                    if (i % 8 == 0)
                    {
                        temp = new StringTable();
                        temp.Add(p);
                        mattablerecord.Add(temp);//增加数据
                    }
                    else
                    {
                        temp.Add(p);
                    }
                    i++;
                }
            }
            #region 绘制表格
            //线材表大于0的情况
            if (wiretablerecord.Count > 0 )
            {
                Dictionary<int, Point3d> draed = new Dictionary<int, Point3d>();
                // The frame count is the larger of the two page counts: 30 wires (2 pages) and 20
                // materials (3 pages) draw 3 frames, and the third frame holds material rows only.
                for(int i=0;i<Math.Max(wiretablerecord.Count, mattablerecord.Count);i++)//一个图形分页，每个图框都记录绘制引导点
                {
                    draed.Add(i,this.startPoint);//最末尾记录绘制指示点
                    // Removing before adding lets the same tiles pair be reused on every frame
                    // with one value per key for block name and insertion point.
                    tiles.Remove("块名");
                    tiles.Remove("插入点X");
                    tiles.Remove("插入点Y");
                    tiles.Add("块名", "福马预装外框");
                    tiles.Add("插入点X", "0.0");
                    tiles.Add("插入点Y", "0.0");
                    //增加线材数据
                    StringTable wireindextable = new StringTable();
                    {
                        int j = 0;
                        foreach (StringPair p in (i < wiretablerecord.Count ? wiretablerecord[i] : new StringTable()))
                        {
                            j++;
                            StringPair newpair = new StringPair();
                            foreach (String key in p.Keys)
                            {
                                // Each key gets the row's 1-based index on its page, so 线号 of the
                                // second row becomes 线号2; without the suffix the rows would
                                // collide when they are merged into one pair below.
                                newpair.Add(key + j.ToString(), p[key]);
                            }
                            wireindextable.Add(newpair);
                        }
                    }//增加附件数据
                    StringTable matindextable = new StringTable();
                    {
                        int j = 0;
                        if (i < mattablerecord.Count)
                        {
                            foreach (StringPair p in mattablerecord[i])
                            {
                                j++;
                                StringPair newpair = new StringPair();
                                foreach (String key in p.Keys)
                                {
                                    newpair.Add(key + j.ToString(), p[key]);
                                }
                                matindextable.Add(newpair);
                            }
                        }
                    }

                    // temp always contains at least tiles, so the Aggregate below never runs on an
                    // empty sequence. It folds every numbered row pair and the title fields into
                    // one StringPair with +, which becomes the attribute data for one frame block.
                    StringTable temp = wireindextable + matindextable;
                    temp.Add(tiles);//增加全局变量
                   
                    StringPair current = temp.Aggregate(new Func<StringPair, StringPair, StringPair>((p, n) => { return n = n + p; }));//累加进行数据统合
                    attrBlock = AttribBlock.InsertBlock(current, this.startPoint);

                    // Each further frame sits 220 units above the previous one; the material-only
                    // branch below uses 350.
                    startPoint += new Vector3d(0, 220, 0); //偏移量
                                                           //记录结果
                    List<ObjectId> add = new List<ObjectId>();
                    add.Add(attrBlock);//加入该集合判定完成防止重复绘制
                    // Every inserted frame is recorded in workfixlist as a list of its own.
                    workfixlist.Add(add);
                }
                // Whatever the frame count, the connectors' start point is taken from the first
                // frame, 30 to the left and 250 below it.
                _current_insert_point = draed[0] - new Vector3d(30, 250, 0);//备份位置方案二
                return;//绘制完成退出
            }

            // This branch is reached only when there are no wire rows; each frame then carries one
            // 8-row page of material rows alone.
            if (mattablerecord.Count > 0 && wiretablerecord.Count == 0)
                {
                    Dictionary<int, Point3d> draed = new Dictionary<int, Point3d>();
                    for (int i=0;i<mattablerecord.Count;i++)
                    {
                        draed.Add(i,this.startPoint);//最末尾记录绘制指示点
                        tiles.Remove("块名");
                        tiles.Remove("插入点X");
                        tiles.Remove("插入点Y");
                        tiles.Add("块名", "福马预装外框");
                        tiles.Add("插入点X", "0.0");
                        tiles.Add("插入点Y", "0.0");
                        //增加附件数据
                        StringTable matindextable = new StringTable();
                        {
                            int j = 0;
                            if (i < mattablerecord.Count)
                            {
                                foreach (StringPair p in mattablerecord[i])
                                {
                                    j++;
                                    StringPair newpair = new StringPair();
                                    foreach (String key in p.Keys)
                                    {
                                        newpair.Add(key + j.ToString(), p[key]);
                                    }
                                    matindextable.Add(newpair);
                                }
                            }
                        }

                        StringTable temp = matindextable;
                        temp.Add(tiles);

                        StringPair current = temp.Aggregate(new Func<StringPair, StringPair, StringPair>((p, n) => { return n = n + p; }));//累加进行数据统合
                        attrBlock = AttribBlock.InsertBlock(current, this.startPoint);

                        startPoint += new Vector3d(0, 350, 0); //偏移量
                                                               //记录结果
                        List<ObjectId> add = new List<ObjectId>();
                        add.Add(attrBlock);//加入该集合判定完成防止重复绘制
                        workfixlist.Add(add);
                }
                _current_insert_point = draed[0] - new Vector3d(30, 250, 0);
                return;
            }
            {
                //执行默认的操作，执行作图操作
                StringTable info = new StringTable();
                // With neither wires nor materials, one frame is still drawn holding only the
                // title and page fields, and connectors start 450 below it instead of 250.
                tiles.Remove("块名");
                tiles.Remove("插入点X");
                tiles.Remove("插入点Y");
                tiles.Add("块名", "福马预装外框");
                tiles.Add("插入点X", "0.0");
                tiles.Add("插入点Y", "0.0");
                info.Add(tiles);
                StringPair tile = info.Aggregate(new Func<StringPair, StringPair, StringPair>((p, n) => { return n = n + p; }));//累加进行数据统合
                attrBlock = AttribBlock.InsertBlock(tile, this.startPoint);
                _current_insert_point = this.startPoint - new Vector3d(30, 450, 0);//备份位置方案二
                                                                                   //加入该集合判定完成防止重复绘制
                List<ObjectId> add = new List<ObjectId>();
                add.Add(attrBlock);
                workfixlist.Add(add);

                return;
            }


            #endregion

        }

        protected override void DrawConnector(string posit)//绘制连接器图形
        {

            {
                // The connector drawing starts at the current insert point and receives this
                // sheet's source rows and title fields.
                ConnectorFix connsFix = new SeldanorConnectorFix(workCode, posit, sourceContent, tilesContent, this._current_insert_point, allDwg);//绘制连接器图
                if (colorDict != null)
                {
                    connsFix.colorDict = colorDict;
                }
                //增加端子编码
                connsFix.curys = curys;
                connsFix.Draw();
                //记录数据
                var add = connsFix.entitys;
                // Its entities are recorded in workfixlist, like the frames.
                workfixlist.Add(add);
                // The next connector starts 20 units below the lowest corner of this one, so
                // connectors stack downwards.
                _current_insert_point = connsFix.MinCorner() - new Vector3d(0, 20, 0);
            }
        }
    }
}
