/*
 * Lays out the assembly sheets for one work station. DrawTable filters the source rows for the
 * station into a wire table and a material summary. It splits them into pages of 24 wires and 17
 * materials and inserts one attribute block per page, with attribute keys numbered by row.
 * DrawTable leaves _current_insert_point below the frames; DrawConnector draws each connector
 * there and moves the point down after it. DrabezaPreFix goes through the work codes and places
 * one DrabezaWorkFix per code 350 units apart in X, giving each its page number and the total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.OleDb;
using System.Linq;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Exception = System.Exception;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

#region 工艺表格生成之【工装控制函数】
namespace Wire
{
    public class DrabezaWorkFix : WorkFix
    {
        public DrabezaWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint,
           List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {

        }


        /// <summary>
        /// Returns one row per wire number at this station with 序号, 线号, 线径, 颜色, 位置1 and 位置2. 位置1 is
        /// the wire's own position. 位置2 is its far end, taken from a short row that names the wire,
        /// or else from another row of the same wire at a different position.
        /// </summary>
        StringTable _prepare_wire_info()
        {
            /** 1. 以对象为单位，整理excel数据 **/
            StringTable _wv1 = new StringTable(this.sourceContent.FindAll(p => p.Keys.Contains("线号")));
            StringTable _wv2 = _wv1 ^ new StringPair(new[] { "工位" }, new[] { this.workCode });
            // 按照线号过滤重复
            StringTable _wv3 = new StringTable();
            List<string> wire_dict = new List<string>();
            foreach (var _p in _wv2)
            {
                // The first row seen for each wire number is kept, and later rows with the same
                // number are skipped.
                if (_p.Keys.Contains("线号") && !wire_dict.Contains(_p["线号"]))
                {
                    wire_dict.Add(_p["线号"]);
                    _wv3.Add(_p);
                }
            }
            // 双端子的头roller
            foreach (var _p in _wv3)
            {
                // 位置1 defaults to 位置, so rows with one terminal fit the two-ended layout.
                if (_p.Keys.Contains("位置") && !_p.Keys.Contains("位置1"))
                {
                    _p.Add("位置1", _p["位置"]);
                }
            }
            // 短路信息写入
            StringTable _short = new StringTable(this.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            StringPair _shortPos = new StringPair();
            foreach (var _i in _short)
            {
				// Each short row lists wires separated by '/', plus its 搭接 wire if present. Each
				// listed wire maps to that row's E1, and the first mapping found for a wire wins.
				List<string> temp = (_i["短路线号"]).Split('/').ToList();
				if (_i.Keys.Contains("搭接"))
				{
					temp.Add(_i["搭接"]);
				}
				temp.RemoveAll(p => p == "");
				temp.Distinct();

				var _piece_no = _i["E1"];
				foreach (var _i2 in temp)
				{
					if (!_shortPos.Keys.Contains(_i2))
					{
						_shortPos.Add(_i2, _piece_no);
					}
				}
            }
            _wv3 = new StringTable(_wv3.Select(p => p.ToDictionary(q => q.Key, q => q.Value)).ToList());

            // 该处终端2的逻辑
            _wv3 = new StringTable(_wv3.Select(p => {
                // A wire takes 位置2 from the short map only when its row has no E1. In every other
                // case 位置2 starts empty.
                if (!p.Keys.Contains("E1") && _shortPos.Keys.Contains(p["线号"]))
                {
                    p.Add("位置2", _shortPos[p["线号"]]);
                    return p;
                }
                else
                {
                    p.Add("位置2", "");
                    return p;
                }
            }).ToList());
            // 单线的tail
            StringTable singleWires = new StringTable(_wv3.Select(p => p * new[] { "序号", "线号", "线径", "颜色", "位置1", "位置2" }).ToList());
            foreach (var _i in singleWires)
            {
				// A wire still without a far end looks at every row of the same wire number in
				// _wv1, which is not limited to this station. A row at a different 位置 supplies
				// 位置2, and when there are several such rows the last one wins.
				if (string.IsNullOrEmpty(_i["位置2"]))
				{
					StringTable _nWires = _wv1 ^ new StringPair(new[] { "线号" }, new[] { _i["线号"] });
					if (_nWires.Count() > 0)
					{
						foreach (var _j in _nWires)
						{
							if (_j.Keys.Contains("位置"))
							{
								if (_i["位置1"] != _j["位置"])
								{
									_i.Remove("位置2");
									_i.Add("位置2", _j["位置"]);
								}
							}
						}
					}
				}
            }
            // 排序
            StringTable sortWires = new StringTable();
            // 序号 is filled only where missing, using the row's 1-based position, so the third row
            // gets "3".
            int sortpoint = 0;
            foreach (var _i in singleWires)
            {
                sortpoint += 1;
                if (!_i.Keys.Contains("序号"))
                {
                    _i.Add("序号", sortpoint.ToString());
                }
                sortWires.Add(_i);
            }
            return sortWires;
        }

        /// <summary>
        /// Summarises materials at this station's connector positions. It collects the 位置 values of
        /// the station's 连接器 and 虚拟连接器 rows and takes every source row at those positions. Each
        /// 名称/编码/供应商 entry in _mt4 gets the summed quantity of its matching rows as 汇总.
        /// </summary>
        StringTable _prepare_mat_info() {
            /** 1. 以对象为单位，整理excel数据 **/
            StringTable _mt1 = new StringTable(this.sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            StringTable _mt2 = _mt1 ^ new StringPair(new[] { "工位" }, new[] { this.workCode });
            List<string> terminal_pos = new List<string>();
            foreach (var _i in _mt2)
            {
                if (_i.Keys.Contains("位置"))
                {
                    terminal_pos.Add(_i["位置"]);
                }
            }
            terminal_pos.Distinct();
            // 提取 [物料数据]
            StringTable _mt3_a = new StringTable();
            foreach (var _i in this.sourceContent)
            {
                if (_i.Keys.Contains("位置") && terminal_pos.Contains(_i["位置"]))
                {
                    _mt3_a.Add(_i);
                }
            }
            // Wire rows at those positions are removed, so only material rows are counted.
            _mt3_a.RemoveAll(p => p.Keys.Contains("线号"));
            StringTable _mt3_b = new StringTable();
            StringTable _mt4 = _mt3_a / new List<string>(new[] { "名称", "编码", "供应商" });
            foreach (var _i in _mt4)
            {
                StringTable _mt5 = _mt3_a ^ _i;

				// A missing, empty or non-numeric quantity counts as 1; for example, quantities "2",
				// "", "x" sum to 4.
				double sum = _mt5.Sum(p => { 
                    if (p.Keys.Contains("数量") && !string.IsNullOrEmpty(p["数量"]))
                    {
						// 判断是否是个数字
						string count = p["数量"];
						// Parsing uses the invariant culture and allows only digits and a decimal
						// point, so "1,5" or "-2" counts as 1.
						bool bol = double.TryParse(count, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                        if (bol == true ) {
							return (qty);
						}
						else { return 1; }

					}
                    else
                    {
                        return 1;
                    }
                });
                _i.Add("汇总", sum.ToString());
                _mt3_b.Add(_i);
                   
            }
            return _mt3_b;
        }


		/**
         * 执行过程：数据整理【SheetB、SheetC】->
         * **/
		protected override void DrawTable()
        {
            // There are three layouts. With wires, one 泛华分装图 block is inserted per page up to the
            // larger page count, 220 units apart. With materials only, one block goes per material
            // page, 350 apart. With neither, a single empty frame is inserted. Each layout sets
            // _current_insert_point for the connectors and records the block ids in workfixlist.
            ObjectId oid = new ObjectId();
            var table_wire = _prepare_wire_info();
            var table_mat = _prepare_mat_info();
            /** 插入分装图框头 **/
            StringPair _fixframe_data = new StringPair(this.tilesContent);

            _fixframe_data.Add("工位", this.workCode);
            // 总页 and 页码 are removed before being re-added, so keys already in the title data do
            // not clash. Their values come from DrabezaPreFix.
            if (_fixframe_data.Keys.Contains("总页"))
            {
                _fixframe_data.Remove("总页");
            }
            _fixframe_data.Add("总页", this.totalPage.ToString());
            if (_fixframe_data.Keys.Contains("页码"))
            {
                _fixframe_data.Remove("页码");
            }
            _fixframe_data.Add("页码", this.currentPage.ToString());
            

            // 保证按每页 24线 划分 分装图插入数据
            List<StringTable> wire_groups = new List<StringTable>();
            int wire_index = 0;
            StringTable wire_t = null;

            foreach (var _i in table_wire)
            {
                // A new group starts at indexes 0, 24, 48 and so on, so 50 wires give pages of 24,
                // 24 and 2.
                if (wire_index % 24 == 0)
                {
                    wire_t = new StringTable();
                    wire_t.Add(_i);
                    wire_groups.Add(wire_t);
                }
                else
                {
                    wire_t.Add(_i);
                }
                wire_index += 1;
            }
            // 保证按每页17行物料插入数据

            List<StringTable> mat_groups = new List<StringTable>();
            wire_index = 0;
            foreach (var _i in table_mat)
            {
                // Materials are split the same way every 17 rows, so 35 rows give 17, 17 and 1.
                // wire_t is reused here as the current group.
                if (wire_index % 17 == 0)
                {
                    wire_t = new StringTable();
                    wire_t.Add(_i);
                    mat_groups.Add(wire_t);
                }
                else
                {
                    wire_t.Add(_i);
                }
                wire_index += 1;
            }


            //暂存插入点数据
            Dictionary<int, Point3d> pointhead = new Dictionary<int, Point3d>();

            // When there are wires, the larger of the wire and material page counts sets the frame
            // count.
            if (wire_groups.Count > 0)
            {
                for (int i = 0; i < Math.Max(wire_groups.Count, mat_groups.Count); i++)
				{

                    pointhead.Add(i,this.startPoint);
                    // 块名 and the insertion keys are reset on each page so repeated Add calls on
                    // the shared _fixframe_data do not duplicate them.
                    _fixframe_data.Remove("块名");
                    _fixframe_data.Remove("插入点X");
                    _fixframe_data.Remove("插入点Y");
                    _fixframe_data.Add("块名", "泛华分装图");
                    _fixframe_data.Add("插入点X", "0.0");
                    _fixframe_data.Add("插入点Y", "0.0");
                    StringTable _pw = new StringTable();
                    int li_p = 0;
                    // Pages past the last wire group get no wire attributes.
                    foreach (var _j in (i < wire_groups.Count ? wire_groups[i] : new StringTable()))
                    {
                        li_p += 1;
                        StringPair _pw_pair = new StringPair();
                        foreach (string _s in _j.Keys)
                        {
                            // Keys get the 1-based row number. A key ending in 1 becomes stem +
                            // row + "A", one ending in 2 becomes stem + row + "B", and any other
                            // becomes key + row. On row 3, 位置1 becomes 位置3A, 位置2 becomes 位置3B and
                            // 线号 becomes 线号3.
                            if (_s.Substring(_s.Length - 1, 1) == "1")
                            {
                                _pw_pair.Add(_s.Substring(0, _s.Length - 1) + (li_p).ToString() + "A", _j[_s]);
                            }
                            else if (_s.Substring(_s.Length - 1, 1) == "2")
                            {
                                _pw_pair.Add(_s.Substring(0, _s.Length - 1) + (li_p).ToString() + "B", _j[_s]);
                            }
                            else
                            {
                                _pw_pair.Add(_s + (li_p).ToString(), _j[_s]);
                            }
                        }
                        _pw.Add(_pw_pair);
                    }

                    StringTable _pm = new StringTable();
                    li_p = 0;
                    if (i < mat_groups.Count)
                    {
                        foreach (var _j in mat_groups[i])
                        {
                            li_p += 1;
                            StringPair _pm_pair = new StringPair();
                            foreach (string _s in _j.Keys)
                            {
                                // Material keys just get the row number appended, so 名称 on row 2
                                // becomes 名称2.
                                _pm_pair.Add(_s + (li_p).ToString(), _j[_s]);
                            }
                            _pm.Add(_pm_pair);
                        }
                    }

                    // Wire rows, material rows and the frame data are folded into one StringPair
                    // that fills the block's attributes.
                    StringTable _pcombine = _pw + _pm;
                    _pcombine.Add(_fixframe_data);
                    var _ptable = _pcombine.Aggregate((p, n) => n += p);

                    oid = AttribBlock.InsertBlock(_ptable, this.startPoint);

                    // Each page is placed 220 units above the previous one.
                    this.startPoint += new Vector3d(0,220,0);

                    List<ObjectId> adds = new List<ObjectId>();
                    adds.Add(oid);
                    this.workfixlist.Add(adds);
                }

                // Connectors start from the first frame's point, 130 units right and 250 units
                // down.
                this._current_insert_point = pointhead[0] - new Vector3d(-130, 250, 0);
                return;
            }
            if (mat_groups.Count > 0)
            {
                for (int i = 0; i < mat_groups.Count; i++)
                {
                    pointhead.Add(i, this.startPoint);
                    _fixframe_data.Remove("块名");
                    _fixframe_data.Remove("插入点X");
                    _fixframe_data.Remove("插入点Y");
					_fixframe_data.Add("块名", "泛华分装图");
					_fixframe_data.Add("插入点X", "0.0");
                    _fixframe_data.Add("插入点Y", "0.0");
                    
                    int li_p = 0;
                    StringTable _pm = new StringTable();
                    if (i < mat_groups.Count)
                    {
                        foreach (var _j in mat_groups[i])
                        {
                            li_p += 1;
                            StringPair _pm_pair = new StringPair();
                            foreach (string _s in _j.Keys)
                            {
                                _pm_pair.Add(_s + (li_p).ToString(), _j[_s]);
                            }
                            _pm.Add(_pm_pair);
                        }
                    }

                    StringTable _pcombine = _pm;
                    _pcombine.Add(_fixframe_data);
                    var _ptable = _pcombine.Aggregate((p, n) => n += p);

                    oid = AttribBlock.InsertBlock(_ptable, this.startPoint);

                    // Material-only pages step 350 units up.
                    this.startPoint += new Vector3d(0, 350, 0);

                    List<ObjectId> adds = new List<ObjectId>();
                    adds.Add(oid);
                    this.workfixlist.Add(adds);
                }

                this._current_insert_point = pointhead[0] - new Vector3d(-130, 250, 0);
                return;
            }
            
            // 如果什么都没有画，提供一个提示
            StringTable _tmp = new StringTable();
            _fixframe_data.Remove("块名");
            _fixframe_data.Remove("插入点X");
            _fixframe_data.Remove("插入点Y");
            _fixframe_data.Add("块名", "泛华分装图");
            _fixframe_data.Add("插入点X", "0.0");
            _fixframe_data.Add("插入点Y", "0.0");
            _tmp.Add(_fixframe_data);
            StringPair _ptmp = _tmp.Aggregate((p, n) => n += p);
            oid = AttribBlock.InsertBlock(_ptmp, this.startPoint);


            // After the empty frame, connectors start 130 units right and 450 units below it.
            this._current_insert_point = startPoint - new Vector3d(-130, 450, 0);
            List<ObjectId> add = new List<ObjectId>();
            add.Add(oid);
            this.workfixlist.Add(add);


        }

        

		/// <summary>
		/// Draws the connector at posit from _current_insert_point and records its entities in
		/// workfixlist beside the frames. It then moves the point to 20 units below the connector's
		/// MinCorner, so the next connector stacks beneath it.
		/// </summary>
		protected override void DrawConnector(string posit)
        {
			// DrabezaConnectorFix 继承自 ConnectorFix 类
            ConnectorFix _cfix = new DrabezaConnectorFix(this.workCode, posit, this.sourceContent,
                this.tilesContent, this._current_insert_point, this.allDwg);
            if (this.colorDict != null)
            {
                _cfix.colorDict = this.colorDict;
            }

            _cfix.curys = curys;
            _cfix.Draw();
            var entitys = _cfix.entitys;
            this.workfixlist.Add(entitys);
            this._current_insert_point = _cfix.MinCorner() - new Vector3d(0, 20, 0);
        }


    }

    /// <summary>
    /// Draws the assembly sheets for every work code in turn.
    /// </summary>
    public class DrabezaPreFix : PreFix
    {
        public override void Draw()
        {
            // The first station starts at the picked point, and each later station starts 350
            // units to the right of the one before.
            this.startPoint = _get_point();
            this._current_insert_point = this.startPoint;
            this.stride = 350;
            int i = 0;
            foreach (string _w in this.workCodes)
            {
                i += 1;
                WorkFix _wfix = new DrabezaWorkFix(_w, this.sourceContent, this.tilesContent, this._current_insert_point, 
                    this.allDwg);
                if (this.colorDict != null)
                {
                    _wfix.colorDict = this.colorDict;
                }

                _wfix.curys = curys;
                // Page numbers run from 1 to the number of work codes, one page per station.
                _wfix.totalPage = this.workCodes.Count;
                _wfix.currentPage = i;
                _wfix.Draw();
                this._current_insert_point += new Vector3d(this.stride, 0, 0);
            }
        }
    }

    #endregion
}
