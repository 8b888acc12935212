/*
 * Draws the preinstall sheets: BelratiaPreFix creates one BelratiaWorkFix per work code, each
 * starting 350 units right of the previous one and given its page number and the page total. A
 * station first inserts its material table blocks, summarised from its connectors' positions, and
 * then sets the point where its connectors start. Each connector placed afterwards moves that
 * point to 40 units below itself. Every inserted object id goes into workentitys, and each table
 * block and each connector also adds one list to workfixlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Linq.Expressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using winform = System.Windows.Forms;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 康木预装图单张工位绘制
    /// </summary>
    public class BelratiaWorkFix : WorkFix
    {
        public List<ObjectId> workentitys { get; set; }

        public BelratiaWorkFix(string WorkCode, StringTable SourceContent,
                        StringPair TilesContent,
                        Point3d StartPoint,
                        List<ObjectId> AllDwg) : base(WorkCode, SourceContent,
                                                TilesContent,
                                                StartPoint,
                                                AllDwg)
        {
            workentitys = new List<ObjectId>();
        }

        /// <summary>
        /// Builds the material summary for this station. It has one record per distinct 名称 and 编码
        /// among the parts placed at this station's connector positions, with the summed quantity
        /// under 汇总.
        /// </summary>
        private StringTable _prepare_mat_info()
        {
            //0、筛选工序信息
            var _connetorList = new StringTable(this.sourceContent.FindAll(delegate (StringPair p)
            {
                return p["块名"] == "连接器" || p["块名"] == "虚拟连接器";   //有一些连接器在绘制过程中都被转为虚拟连接器
            }));
            //过滤出	本工艺、本工位的所有连接器列表
            _connetorList = _connetorList ^ new StringPair(new[] { "工位" }, new[] { workCode });
            //得到所有相关位置的语典
            var _connectPosit = new List<string>();
            foreach (var item in _connetorList)
            {
                if (item.Keys.Contains("位置"))
                {
                    _connectPosit.Add(item["位置"]);
                }
            }

            _connectPosit.Distinct();


            //1、根据位置得到源内容
            var _source = new StringTable();
            // Every source record at one of those positions is taken, whatever its 工位. Wire and
            // accessory records are removed only after that.
            foreach (var item in this.sourceContent)
            {
                if (item.Keys.Contains("位置") && _connectPosit.Contains(item["位置"]))
                {
                    _source.Add(item);
                }
            }

            //2.去掉器件的线号、附件。只要器件
            _source.RemoveAll(delegate (StringPair p)
            {
                return p.Keys.Contains("线号");
            });
            _source.RemoveAll(delegate (StringPair p)
            {
                return p["块名"] == "附件";
            });

            //3、根据名称和编码获得数量统计.
            StringTable _filter = new StringTable();

            // Each unique pair is matched back against _source with ^ so that its quantities can
            // be summed.
            var _unique = _source / (new[] { "名称", "编码" }).ToList();   //取唯一的名称和编码

            foreach (var item in _unique)
            {
                var _matches = _source ^ item;
                var _cnt = _matches.Sum(delegate (StringPair p)
                {
                    // A record with a number adds its value; an empty, missing or non-numeric
                    // quantity such as "-1" counts as 1. Example: quantities "3", "", "x"
                    // add up to 5.
                    if (p.Keys.Contains("数量") && !string.IsNullOrEmpty(p["数量"]))
                    {
                        bool flage = double.TryParse(p["数量"], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                        if (flage == true)          //判断是否为数字
                            //申领工艺  汇总                          
                            return qty;
                        else
                            return 1;
                    }
                    else                    
                        return 1;           //数量为空则默认为1
                });
                // The total is written as a string on the unique record itself, for example 汇总 =
                // 5.
                item.Add("汇总", _cnt.ToString());
                _filter.Add(item);
            }
            return _filter;

        }
        /// <summary>
        /// 康木预装图绘制函数
        /// </summary>
        protected override void DrawTable()
        {
            ObjectId workID = new ObjectId();

            var _source = _prepare_mat_info();  //整理工艺信息

            // Title fields for this station: the work code, plus 总页 and 页码 from totalPage and
            // currentPage, which replace any values already in tilesContent.
            StringPair _tilesPart = new StringPair(tilesContent);
            _tilesPart.Add("工位", workCode);

            //区分总页和当前页
            if (_tilesPart.Keys.Contains("总页"))
                _tilesPart.Remove("总页");
            _tilesPart.Add("总页", totalPage.ToString());

            if (_tilesPart.Keys.Contains("页码"))
                _tilesPart.Remove("页码");
            _tilesPart.Add("页码", currentPage.ToString());
            //================================================================================

            List<StringTable> tbls = new List<StringTable>();   //拆分成多个块 

            int n = 0;
            StringTable combine = null;
            // 32 records give blocks of 15, 15 and 2. An empty summary gives no block and takes
            // the else branch below.
            foreach (var item in _source)
            {
                if (n % 15 == 0)        //每个块15行
                {
                    combine = new StringTable();
                    combine.Add(item);
                    tbls.Add(combine);
                }
                else
                {
                    combine.Add(item);
                }
                n += 1;
            }

            Dictionary<int, Point3d> indexMapPoint = new Dictionary<int, Point3d>();

            if (tbls.Count > 0)
            {
                for (int i = 0; i < tbls.Count; i++)
                {
                    indexMapPoint.Add(i, this.startPoint);
                    //===============================================
                    _tilesPart.Remove("块名");
                    _tilesPart.Remove("插入点X");
                    _tilesPart.Remove("插入点Y");

                    _tilesPart.Add("块名", "康木分装图");
                    _tilesPart.Add("插入点X", "0.0");
                    _tilesPart.Add("插入点Y", "0.0");

                    var _currentPart = new StringTable();
                    int cz = 0;
                    if (i < tbls.Count)
                    {
                        foreach (var item in tbls[i])
                        {
                            cz += 1;
                            StringPair _curPart = new StringPair();
                            // Row keys get the 1-based row number within the block, so the 名称 of
                            // the third row becomes 名称3. Numbering restarts at 1 in each block.
                            foreach (var pair in item.Keys)
                            {
                                _curPart.Add(pair + cz.ToString(), item[pair]);
                            }
                            _currentPart.Add(_curPart);
                        }
                    }


                    StringTable c1 = _currentPart;        //尾行
                    c1.Add(_tilesPart);
                    // Folds the row pairs and the title pair into one pair, so a single block
                    // insert fills every row's and the title's attributes.
                    var combinePart = c1.Aggregate((p, acc) => acc += p);

                    workID = AttribBlock.InsertBlock(combinePart, this.startPoint);

                    this.workentitys.Add(workID);

                    // Each further block is inserted 220 units above the previous one.
                    this.startPoint = this.startPoint + new Vector3d(0, 220, 0);
                    List<ObjectId> dn = new List<ObjectId>();
                    dn.Add(workID);
                    this.workfixlist.Add(dn);
                }
                // Connectors start 30 units right of and 215 below the first block's point,
                // however many blocks were stacked. For example, (100,500) gives (130,285).
                this._current_insert_point = indexMapPoint[0] - new Vector3d(-30, +215, 0);
            }

            else
            {
                // With no material rows, a single block carrying only the title fields is
                // inserted, and connectors start 30 units right of and 330 below it.
                var batch = new StringTable();

                _tilesPart.Remove("块名");
                _tilesPart.Remove("插入点X");
                _tilesPart.Remove("插入点Y");

                _tilesPart.Add("块名", "康木分装图");
                _tilesPart.Add("插入点X", "0.0");
                _tilesPart.Add("插入点Y", "0.0");

                batch.Add(_tilesPart);

                var combinePart = batch.Aggregate((p, acc) => acc += p);

                workID = AttribBlock.InsertBlock(combinePart, this.startPoint);
                this.workentitys.Add(workID);
                this._current_insert_point = this.startPoint - new Vector3d(-30, +330, 0);
                List<ObjectId> bo = new List<ObjectId>();
                bo.Add(workID);
                this.workfixlist.Add(bo);
            }
        }

        /// <summary>
        /// 康木预装图连接器绘制
        /// </summary>
        /// <param name="posit"></param>
        protected override void DrawConnector(string posit)
        {
            // Each connector is drawn at the current insert point with this station's colour
            // mapping and curys.
            var worker = new BelratiaConnectorFix(this.workCode, posit, this.sourceContent, this.tilesContent, _current_insert_point, this.allDwg);
            if (this.colorDict != null)
            {
                worker.colorDict = this.colorDict;
            }
            worker.curys = this.curys;

            worker.Draw();

            var _as = worker.entitys;
            this.workfixlist.Add(_as);
            for (int i = 0; i < _as.Count; i++)
            {
                this.workentitys.Add(_as[i]);
            }
            // The next connector starts 40 units below the minimum corner of this one's drawing.
            this._current_insert_point = worker.MinCorner() - new Vector3d(+0, 40, 0);
        }
    }


    /// <summary>
    /// 康木预装图组装类
    /// </summary>
    public class BelratiaPreFix : PreFix
    {
        public List<BelratiaWorkFix> allBelratiaWorkFix { get; set; }
        public BelratiaPreFix()
        {
            allBelratiaWorkFix = new List<BelratiaWorkFix>();
        }

        private Point3d firstpoint = new Point3d();
        /// <summary>
        /// 康木预装图绘制
        /// </summary>
        public override void Draw()
        {
            this.startPoint = _get_point();
            this.firstpoint = startPoint;
            this._current_insert_point = this.startPoint;
            // Stations advance 350 units along X, so with a start of (0,0) the third station
            // starts at (700,0).
            this.stride = 350;
            int i = 0;
            foreach (var item in this.workCodes)
            {
                i += 1;
                WorkFix fix = new BelratiaWorkFix(item, sourceContent, tilesContent, this._current_insert_point, allDwg);

                if (this.colorDict != null)
                {
                    fix.colorDict = this.colorDict;
                }
                fix.curys = this.curys;

                // The cast holds because fix was just created as BelratiaWorkFix.
                this.allBelratiaWorkFix.Add((BelratiaWorkFix)fix);

                // Page data is set before Draw. DrawTable copies it into 总页 and 页码, giving pages 1
                // to 4 of 4 for four work codes.
                fix.totalPage = this.workCodes.Count;
                fix.currentPage = i;
                fix.Draw();


                this._current_insert_point = this._current_insert_point + new Vector3d(this.stride, 0, 0);
            }
            pack();
        }

        public void pack()
        {

        }
    }
}
