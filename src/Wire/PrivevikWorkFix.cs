/*
 * Builds the station summary sheet and the connector drawings for one work code. DrawTable merges
 * two numbered tables, wire rows from _prepare_wire_info and material rows from _prepare_mat_info,
 * with the title record into one attribute pair and inserts it as a single block at startPoint. It
 * then moves _current_insert_point 100 units down. DrawConnector draws one PrivevikConnectorFix at
 * _current_insert_point and moves that point below the connector, so successive calls stack
 * connectors downward. Both methods append the ids they create to workfixlist.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

using Fenbevia;

namespace Wire
{
    public class PrivevikWorkFix : WorkFix
    {
        public PrivevikWorkFix(string WorkCode, StringTable SourceContent,
                                 StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) :
            base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        { }

        /// <summary>
        /// 处理原始线号数据，生成ID，用于后续绘制一段
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_wire_info()
        {
            // 获取输入数据中线号属性
            var wires = new StringTable(
                sourceContent.FindAll(p => p.Keys.Contains("线号"))
                );

            //在预装图中进行数据过滤，并生成序号
            StringPair sp = new StringPair();
            sp.Add("工位", workCode);
            var data = wires ^ sp;

            //列出图中所有的线号
            List<string> allwires = new List<string>();
            foreach (var p in data)
            {
                allwires.Add(p["线号"]);
            }
            allwires.Distinct();

            //获取短路线号的线号（获取短线的模组编号）
            var shortLines = new StringTable(
                sourceContent.FindAll(p => p.Keys.Contains("短路线号"))
                );


            //生成新的数据结构(StrngPair)（module存储短路线号的E1。其中的线号属性可能存在问题需再检查）
            StringPair module = new StringPair();
            // Maps each short-circuit member to the E1 of its record: "A1/A2" with "搭接" = "A3" and
            // E1 "X" maps A1, A2 and A3 to X. Empty pieces, as from "A1//A2", are dropped, and a
            // member already mapped keeps the E1 of the first record that named it.
            foreach (var p in shortLines)
            {
                //处理短路线号
                string temp = p["短路线号"];
                var templist = temp.Split('/').ToList();
                if (p.Keys.Contains("搭接")) 
                {
                    templist.Add(p["搭接"]);
                }

                templist.RemoveAll(q => q == "");
                templist.Distinct();
                string E1 = p["E1"];
                foreach (var q in templist)
                {
                    if (!module.Keys.Contains(q))
                    {
                        module.Add(q, E1);
                    }
                }

            }

            #region 对data中的E1属性进行处理
            //复制data中的数据
            data = new StringTable(
                data.Select(p => p.ToDictionary(q => q.Key, q => q.Value))
                     .ToList()
                );

            //将data中E1属性为空的情况，加入E1属性，并赋当前值为空
            data = new StringTable(
                data.Select(p =>
                {
                    // The rows are new dictionaries from the copy step above, so adding E1 here
                    // leaves sourceContent untouched. A row gains E1 only if it has none and its
                    // "线号" is a mapped short-circuit member.
                    if (!p.Keys.Contains("E1"))
                    {
                        if (module.Keys.Contains(p["线号"]))
                        {
                            p.Add("E1", module[p["线号"]]);
                            return p;
                        }
                        else
                        {
                            return p;
                        }
                    }
                    else
                    {
                        return p;
                    }
                }).ToList()
                );
            #endregion

            #region 对data进行表头的重新排列及序号添加
            var endTable = new StringTable(
                data.Select(p => p * new[] { "序号", "线号", "线种", "线径", "颜色", "E1" }).ToList());
            
            var entry = new StringTable();
            var numm = 0;
            foreach (var p in endTable)
            {   
                // The counter rises before use, so numbering starts at 1. A row that already has
                // "序号" keeps that value, but its keys still take the counter as suffix.
                numm++;
                if (!p.Keys.Contains("序号"))
                {
                    p.Add("序号", numm.ToString());
                }

                var tempd = new StringPair();
                foreach (var q in p.Keys)
                {
                    tempd.Add(q + numm.ToString(), p[q]);
                }
                entry.Add(tempd);
            }
            #endregion

            return entry;
        }

        /// <summary>
        /// 处理原始材料数据，生成ID，用于后续绘制材料列表
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_mat_info()
        {
            // 从原始数据中筛选出连接器数据
            var connect = new StringTable(
                sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器")
                );

            // Connector records are narrowed to this work code so that only their "位置" values
            // select the material rows below.
            StringPair s1 = new StringPair(new string[] { "工位" }, new string[] { workCode });
            var conn1 = connect ^ s1;

            // 获取在预装图上的连接器
            var locations = new List<string>();

            foreach (var p in conn1)
            {
                if (p.Keys.Contains("位置"))
                {
                    locations.Add(p["位置"]);
                }
            }
            locations.Distinct();

            // 获取预装图对应位置上的全部原始数据
            StringTable List = new StringTable();
            // Collects every source record at those positions, then drops the connectors
            // themselves and any wire record, leaving the parts to be counted.
            foreach (var p in sourceContent)
            {
                if (p.Keys.Contains("位置") && locations.Contains(p["位置"]))
                {
                    List.Add(p);
                }
            }

            List.RemoveAll(p => p["块名"] == "连接器");
            List.RemoveAll(p => p["块名"] == "虚拟连接器");
            List.RemoveAll(p => p.Keys.Contains("线号"));

            var result = new StringTable();

            var ready = List / new List<string> { "名称", "编码", "供应商" };//* 按照名称，编码，供应商分类
            // Each group key pair gets a "汇总" total and becomes one result row; the group's member
            // records are found again by applying ^ to List with that pair.
            foreach (var p in ready)
            {
                var newlist = List ^ p;//进入循环，根据“名称”等数据的顺序进行数据过滤

                var sum = newlist.Sum(
                    p0 => {

                        // A missing, empty or non-numeric quantity counts as 1. For example,
                        // quantities "2", "" and "x" total 4.
                        if (p0.Keys.Contains("数量") && !string.IsNullOrEmpty(p0["数量"])) {
                                string num = p0["数量"];
                                // AllowDecimalPoint alone accepts no sign, whitespace or thousands
                                // separator, so "-1" or " 2" also counts as 1, while "2.5" counts
                                // as 2.5.
                                if (double.TryParse(num, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty)) {
                                    return qty;
                                }
                            return 1;
                        }
                        return 1;
                    }
                );//根据“数量”属性获取每一个物料的总数

                p.Add("汇总", sum.ToString());
                result.Add(p);
            }

            //为每个键值对加上序号，
            var endResult = new StringTable();
            var num = 0;
            foreach (var p in result)
            {
                // Same numbering as the wire rows, giving keys such as "名称1" and "汇总1".
                num++;
                if (!p.Keys.Contains("序号"))
                {
                    p.Add("序号", num.ToString());
                }
                //对键值对加上序号的编号
                var emptyStrPair = new StringPair();
                foreach (var q in p.Keys)
                {
                    emptyStrPair.Add(q + num.ToString(), p[q]);
                }
                endResult.Add(emptyStrPair);
            }

            //返回图中所有的物料数据,包括序号，名称，编码，供应商，总和
            return endResult;
        }

        /// <summary>
        /// inherited from workfix class, do specific thing
        /// and it's the place of the core code
        /// </summary>
        protected override void DrawTable()
        {
            // store all the objectid generated in this method to this list,
            // the list is added to the workfix list
            List<ObjectId> newidlist = new List<ObjectId>();

            // 1、处理数据
            var wire_info = _prepare_wire_info();
            var mat_info = _prepare_mat_info();

            // 2、生成工装板预装总表
            StringPair describ0 = new StringPair(tilesContent);
            describ0.Add("工位", workCode);
            describ0.Add("总页", totalPage.ToString());
            describ0.Add("页码", currentPage.ToString());
            // Block name and insertion point keys are removed before being re-added so the Add
            // calls never meet an existing key; the block itself is placed by startPoint.
            describ0.Remove("块名");
            describ0.Remove("插入点X");
            describ0.Remove("插入点Y");
            describ0.Add("块名", "亨通分装图");
            describ0.Add("插入点X", "0.0");
            describ0.Add("插入点Y", "0.0");

            var data = wire_info + mat_info;
            data.Add(describ0);
            // data always holds describ0, so Aggregate never sees an empty sequence; it folds all
            // rows into one pair with +=, which lets a single block carry every row.
            var combineData = data.Aggregate((m, n) => n += m);
            var dwginfo = AttribBlock.InsertBlock(combineData, startPoint);// 插入合并后的属性块
            newidlist.Add(dwginfo);
            workfixlist.Add(newidlist);
            // Leaves a 100-unit gap below the table for whatever is drawn next at
            // _current_insert_point.
            _current_insert_point -= new Vector3d(0, 100, 0);
        }

        /// <summary>
        /// 绘制一个连接器
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            #region 设置线颜色
            // The connector receives the whole source content and selects its own rows inside its
            // drawing code.
            ConnectorFix connector = new PrivevikConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);//*
            if (colorDict != null)
            {
                connector.colorDict = colorDict;
            }
            // curys is passed even when null, while colorDict keeps the connector's own value when
            // ours is null.
            connector.curys = curys;
            #endregion
            connector.Draw();

            var newidlist = connector.entitys;
            workfixlist.Add(newidlist);
            // The next connector starts 20 units below this one's minimum corner, e.g. a corner at
            // y = -250 puts the next insertion point at y = -270.
            _current_insert_point = connector.MinCorner();
            _current_insert_point -= new Vector3d(0, 20, 0);//该处是用来确定连接器间距的
        }
    }
}
