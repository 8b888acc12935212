/*
 * Draws one work-code sheet: a frame block whose attributes summarise the station's connectors,
 * then one connector group per position. The first connector is then moved relative to the others,
 * and lines join it to each of them. Draw runs these steps in order: _get_connector from the base
 * class, then DrawTable, which sets the insertion point below the frame. Next, DrawConnector for
 * each position moves that point down after every group, followed by _adjust_main_connector and
 * _draw_interline. Every created id is collected in workentitys so the caller can pack the sheet
 * as a whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using Fenbevia;

namespace Wire
{
    public class TeltadorWorkFix : WorkFix
    {
        // 独有字段（风路系统独有）
        private int Flag = 0;
        /// <summary>
        /// Connector groups in drawing order; _adjust_main_connector and _draw_interline treat
        /// index 0 as the main connector.
        /// </summary>
        public List<ConnectorFix> allConnectorFix { get; set; }
        /// <summary>
        /// Ids of everything drawn for this sheet: the frame, each connector's entities and the
        /// connecting lines.
        /// </summary>
        public List<ObjectId> workentitys { get; set; }
        /// <summary>
        /// Connection points built by _draw_interline: one per connector, in allConnectorFix order.
        /// </summary>
        public List<Point2d> interpoint = new List<Point2d>();

        // 所有外部和内部工位的构造器
        public TeltadorWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            this.allConnectorFix = new List<ConnectorFix>();
            this.workentitys = new List<ObjectId>();
        }
        // 准备分装图表格用到的信息。映射源码库
        private StringTable _prepare_mat_info()
        {
            // 连接器-虚拟连接器
            var temp = new StringTable(this.sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            
            // 筛选出本工位的连接器，块的工位属性等于本工位，收集其位置属性
            temp = temp ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            // Collects the 位置 of every connector or virtual-connector row whose 工位 is this work
            // code; rows without 位置 are skipped.
            List<string> all_committish = new List<string>();
            foreach (var item in temp)
            {
                if (item.Keys.Contains("位置"))
                {
                    all_committish.Add(item["位置"]);
                }
            }
            all_committish.Distinct();

            // 筛选出本工位的散装（不限制是否连接器）
            StringTable sanzhuang = new StringTable();
            // Keeps every source row at one of those positions, whatever its 工位 or block type.
            foreach (var item in sourceContent)
            {
                if (item.Keys.Contains("位置"))
                {
                    if (all_committish.Contains(item["位置"]))
                    {
                        sanzhuang.Add(item);
                    }   
                }
            }
            // 先计算连接器小计
            var sanzhuang_lianjieqi = sanzhuang ^ new StringPair(new string[] { "块名" }, new string[] { "连接器" });
            var sanzhuang_xulianjieqi = sanzhuang ^ new StringPair(new string[] { "块名" }, new string[] { "虚拟连接器" });
            // 将散装连接器相关部分表格加起来
            var lianjieqi_tograph = sanzhuang_lianjieqi + sanzhuang_xulianjieqi;
            StringTable allstr = new StringTable();

            // Groups the connector rows by 名称 and 编码. For example, rows with 数量 "3" and one with
            // no 数量 give 汇总 "4个".
            foreach (var group in lianjieqi_tograph / new List<string> { "名称", "编码" })
            {
                var constr = lianjieqi_tograph ^ group;
                // A missing, empty or non-numeric 数量 counts as 1; "2.5" adds 2.5.
                Double g = constr.Sum(p => {
                    if (p.Keys.Contains("数量") && !string.IsNullOrEmpty(p["数量"]))
                    {
                        string num = p["数量"];
                        // AllowDecimalPoint allows only digits and a dot, so "-1", "1,000" or " 2"
                        // fail to parse and count as 1.
                        var a = Double.TryParse(num, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out Double qty);
                        if(a)
                        {
                            return qty;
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
                group.Add("汇总", g.ToString() + "个");
                allstr.Add(group);
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // More than 10 groups only triggers a warning; every group is still returned and
            // written into the table.
            if (allstr.Count() > 10)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("工位" + workCode + "连接器编码超过模板预定义的10个，如果要显示全部，请调整分装图模板！");
                ed.WriteMessage("\n工位" + workCode + "连接器编码超过模板预定义的10个，如果要显示全部，请调整分装图模板！");
            }
            StringTable _rt = new StringTable();
            int i = 0;
            // Suffixes each key with the 1-based group index, so the template's numbered
            // attributes are filled: the second group's 名称 becomes 名称2.
            foreach (StringPair sp in allstr)
            {
                i++;
                StringPair p = new StringPair();
                foreach (string key in sp.Keys)
                {
                    p.Add(key + i.ToString(), sp[key]);
                }
                _rt.Add(p);
            }

            return _rt;
        }
        // 绘制表格
        protected override void DrawTable()
        {
            StringTable sourceframe = this._prepare_mat_info();

            // 准备表格字段，合并tilescontent
            StringPair ss = new StringPair(tilesContent);
            // Header fields come from tilesContent, but 总页, 页码 and 日期 are removed first so this
            // sheet's values replace any supplied ones.
            ss.Add("工位", this.workCode);
            if (ss.Keys.Contains("总页"))
                ss.Remove("总页");
            ss.Add("总页", this.totalPage.ToString());
            if (ss.Keys.Contains("页码"))
                ss.Remove("页码");
            ss.Add("页码", this.currentPage.ToString());

            if (ss.Keys.Contains("日期"))
                ss.Remove("日期");
            ss.Add("日期", DateTime.Now.ToString("yyyy-MM-dd")); // 补充默认值
            // Block name and insertion point are reset so the frame block is inserted at the
            // offset given to InsertBlock.
            ss.Remove("块名");
            ss.Remove("插入点X");
            ss.Remove("插入点Y");
            ss.Add("块名", "株洲湘威分装图");
            ss.Add("插入点X", "0.0");
            ss.Add("插入点Y", "0.0");

            // 此时ss就可以作为表的键值对
            sourceframe.Add(ss);
            // Combines the numbered connector rows and the header pair into one attribute set for
            // the frame block, using StringPair's + operator.
            var dwg_frame = sourceframe.Aggregate((p, n) => n = n + p);

            // 插入表
            ObjectId frameID = AttribBlock.InsertBlock(dwg_frame, this.startPoint);
            // The frame is recorded with the sheet's entities, and connectors start 50 units left
            // of and 300 units below startPoint.
            this.workentitys.Add(frameID);
            // 表格插入点
            _current_insert_point = startPoint - new Vector3d(50, 300, 0);
        }
        ///<summary>
        /// 绘制虚拟连接器
        ///</summary>
        protected override void DrawConnector(string posit)
        {
            // 得到下一个to插入点，动态修改this._current_insert_point
            ConnectorFix fix = new TeltadorConnectorFix(this.workCode, posit, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
            // Each connector gets the current insertion point, and its ids join workentitys so
            // packing moves it together with the frame.
            this.allConnectorFix.Add(fix);
            if (this.colorDict != null)
            {
                fix.colorDict = this.colorDict;
            }
            fix.curys = curys;
            fix.Draw();
            var ids = fix.entitys;
            for (int i = 0; i < ids.Count(); i++)
            {
                this.workentitys.Add(ids[i]);
            }
            // Flag counts the connectors drawn. Only after the first one does the next point go
            // right and up: a min corner of (100, -500) gives (500, -220). Later ones go 30 units
            // below the previous group's min corner.
            Flag++;
            if (Flag < 2)
            {
                // 内部“/2”，z折叠起来，虚拟连接器表头可能被遮挡
                this._current_insert_point = fix.MinCorner() - new Vector3d(-400, -280, 0);
            }
            else
            {
                this._current_insert_point = fix.MinCorner() - new Vector3d(0, 30, 0);
            }
        }
        /// <summary>
        /// 只在不少于2个时才调整
        /// </summary>
        protected void _adjust_main_connector()
        {
            // Needs at least two groups, because the target position comes from the groups after
            // the first.
            if (this.allConnectorFix.Count() < 2)
            { // 只有一个的时候，不需要调整
                return;
            }
            // 先求虚拟连接器的最小和最大值
            var allPoint = new List<Point3d>();
            // Starts at 1 so the main connector's own extent does not affect its target.
            for (int i = 1; i < this.allConnectorFix.Count(); i++)
            {
                Point3d min = allConnectorFix[i].entitys.MinCorner();
                Point3d max = allConnectorFix[i].entitys.MaxCorner();
                allPoint.Add(min);
                allPoint.Add(max);
            }
            double minX = allPoint.Select(p => p.X).Min();
            double minY = allPoint.Select(p => p.Y).Min();
            double maxY = allPoint.Select(p => p.Y).Max();
            // The target X lies left of the others' min X by (minY + maxY) / 8 + 20, and the
            // target Y is their vertical middle. With minX 500, minY -600 and maxY -200 this gives
            // (580, -400).
            Point3d dif = new Point3d(minX - (minY + maxY) / 8 - 20, (minY + maxY) / 2, 0);
            // 得到第一个连接器的坐标
            var first_connec = this.allConnectorFix.First();
            Point3d connect_min = first_connec.entitys.MinCorner();
            Point3d connect_max = first_connec.entitys.MaxCorner();
            // The anchor is the middle of the first connector's right edge; the displacement moves
            // that anchor onto the target point.
            Point3d connect_new = new Point3d(connect_max.X, (connect_min.Y + connect_max.Y) / 2, 0);
            // 得到链接器距离原点的差距
            Matrix3d matrix = Matrix3d.Displacement(dif - connect_new);
            var wantobe_main = this.allConnectorFix.First().entitys;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // All entities of the first connector are moved inside one transaction, and the change
            // is kept only when Commit runs.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId eid in wantobe_main)
                {
                    Entity entity = trans.GetObject(eid, OpenMode.ForWrite) as Entity;
                    entity.TransformBy(matrix);
                }
                trans.Commit();
            }
        }
        /// <summary>
        /// 画线
        /// </summary>
        protected void _draw_interline()
        {
            if (this.allConnectorFix.Count() > 0)
            {
                for (int i = 0; i < this.allConnectorFix.Count(); i++)
                {
                    Point2d temp = new Point2d();
                    Point3d temp_min = allConnectorFix[i].entitys.MinCorner();
                    Point3d temp_max = allConnectorFix[i].entitys.MaxCorner();
                    // The first connector connects from the middle of its right edge, and the
                    // others from the middle of their left edge.
                    if (i == 0)
                    {
                        temp = new Point2d(temp_max.X, temp_max.Y - (temp_max.Y - temp_min.Y) / 2);
                    }
                    else
                    {
                        temp = new Point2d(temp_min.X, temp_max.Y - (temp_max.Y - temp_min.Y) / 2);
                    }
                    interpoint.Add(temp);
                }
            }
            if (this.interpoint.Count() > 0)
            {
                Point2d start = this.interpoint[0];
                Point3d startpoint = new Point3d(start.X,start.Y,0);
                // Draws one line from the first point to each other point, so they fan out from
                // the main connector. Each line is drawn and committed through its own sketch.
                for (int i = 1; i < this.interpoint.Count(); i++)
                {
                    Point2d end = this.interpoint[i];
                    Point3d endpoint = new Point3d(end.X,end.Y,0);
                    var sk = new CadSimpleSkitch();
                    ObjectId lineID = sk.DrawLine(startpoint,endpoint);
                    this.workentitys.Add(lineID);
                    sk.Commit();
                }
            }
        }
        /// <summary>
        /// 画图主方法
        /// </summary>
        public override void Draw()
        {
            // _current_insert_point一开始是this.startPoint，是定义在Prefix那边的
            this._current_insert_point = this.startPoint;
            // 获取连接器
            this._get_connector();
            // 绘制表单
            this.DrawTable();
            // 绘制连接器,参数表示块编号
            try
            {
                // An exception in any connector skips the remaining connectors, the adjustment and
                // the lines. The frame and the groups already drawn stay in the drawing.
                foreach(var i in _all_posit)
                {
                    this.DrawConnector(i);
                }
                this._adjust_main_connector();
                this._draw_interline();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("绘制连接器异常:"+ex.Message);

            }
        }
    }
}
