/*
 * Draws one workstation's assembly sheet: a title block carrying a material table, one connector
 * drawing per position, then packs the connectors into columns and joins them with middle lines.
 * Draw fixes the order. DrawTable sets the insert point below the table, and DrawConnector chains
 * each next point off the previous connector and records its entities in workfixlist and
 * workentitys. Pack then moves every group except the first, and _draw_interline reads the final
 * extents. workentitys gathers every entity of the sheet, and the whole-vehicle pack moves it as
 * one group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;

namespace Wire
{
    public class AlvotroWorkFix : WorkFix
    {
        public List<ConnectorFix> allConnectorFix { get; set; }
        public List<ObjectId> workentitys { get; set; }
        public List<Point2d> interpoint = new List<Point2d>();
        /// <summary>
        /// Counts connectors drawn so far; DrawConnector uses it to tell the first placement from
        /// later ones.
        /// </summary>
        private int Flag = 0;

        /// <summary>
        /// 构造函数生成工位装配图
        /// </summary>
        /// <param name="WorkCode">工位代码</param>
        /// <param name="SourceContent">线束源数据部分属性集</param>
        /// <param name="TilesContent">线束源数据标题属性集</param>
        /// <param name="StartPoint">工位装配图插入点</param>
        /// <param name="AllDwg">记录所有生成的工位装配图</param>
        public AlvotroWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent,
            Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            allConnectorFix = new List<ConnectorFix>();
            workentitys = new List<ObjectId>();
        }
        //处理材料信息的方法
        private StringTable _prepare_mat_info()
        {
            //所有连接器和虚拟连接器的数据
            StringTable sptConn = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            // Keeps only this workstation's connector and virtual-connector rows; their 位置 values
            // then pick the rows that feed the material table.
            sptConn = sptConn ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            List<string> listConn = new List<string>();
            foreach(StringPair item in sptConn)
            {
                if(item.Keys.Contains("位置"))
                {
                    listConn.Add(item["位置"]);
                }
            }
            listConn.Distinct();
            // Rows come from the whole sourceContent, so a row of another workstation is included
            // when its 位置 matches one here; rows without 位置 are skipped.
            StringTable sourceContentTmp = new StringTable();
            foreach (StringPair item in sourceContent)
            {
                if (item.Keys.Contains("位置"))
                {
                    if (listConn.Contains(item["位置"]))
                    {
                        sourceContentTmp.Add(item);
                    }
                }
            }

            StringTable sptConnTmp = sourceContentTmp ^ new StringPair(new string[] { "块名" }, new string[] { "连接器" });
            StringTable SptVirConnTmp = sourceContentTmp ^ new StringPair(new string[] { "块名" }, new string[] { "虚拟连接器" });
            StringTable one= sptConnTmp + SptVirConnTmp;
            //筛选出不同代码相同名称的连接器
            StringTable t = one / "名称,编码".Split(new char[] { ',' }).ToList();
            // Each row of t acts as a filter over one; the quantity total of the matching rows is
            // stored on that row under 汇总 with the suffix 个.
            foreach (var item in t)
            {
                StringTable t1 = one ^ item;
                // Sums 数量 for each group; a missing, empty or non-numeric value counts as 1. For
                // example, rows with "2", "" and "3A" give 2+1+1 = "4个".
                item.Add("汇总", (from p in t1
                              select ((p.Keys.Contains("数量") && (!string.IsNullOrEmpty(p["数量"]))) ? ((double.TryParse(p["数量"], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty))? qty:1):1)).Sum().ToString() + "个");
            }
            //创建材料统计表
            StringTable listMat = new StringTable();
            foreach(StringPair p in t)
            {
                listMat.Add(p);
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            // More than ten rows only raises a warning; all rows are still returned.
            if (listMat.Count > 10)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("工位" + workCode + "连接器编码超过模板预定义的10个，如果要显示全部，请调整分装图模板！");

                ed.WriteMessage("\n" + "工位" + workCode + "连接器编码超过模板预定义的10个，如果要显示全部，请调整分装图模板！");
            }
                // Each key gets the row's 1-based index appended, so the second row's 名称 becomes
                // 名称2 and keys from different rows stay distinct when merged.
                StringTable retListMat = new StringTable();
                int i = 0;
                foreach (StringPair item in listMat)
                {
                    i++;
                    var db = new StringPair();
                    foreach (string s in item.Keys)
                    {
                        db.Add(s + i.ToString(), item[s]);
                    }
                    retListMat.Add(db);
                }
                return retListMat;
        }

        /// <summary>
        /// 绘制工位装配图的信息表
        /// </summary>
        protected override void DrawTable()
        {
            StringTable dataCompose = _prepare_mat_info();
            StringPair tilesCompose = new StringPair(tilesContent);
            //替换工位代号和日期
            tilesCompose.Add("工位", workCode);
            // Page, total and date keys are removed before adding, so this sheet's page number,
            // page count and current date replace any values from tilesContent.
            if (tilesCompose.Keys.Contains("总页"))
            {
                tilesCompose.Remove("总页");
            }
            tilesCompose.Add("总页", totalPage.ToString());
            if (tilesCompose.Keys.Contains("页码"))
            {
                tilesCompose.Remove("页码");
            }
            tilesCompose.Add("页码", currentPage.ToString());
            if (tilesCompose.Keys.Contains("日期"))
            {
                tilesCompose.Remove("日期");
            }
            tilesCompose.Add("日期", DateTime.Now.ToString("yyyy-MM-dd"));
            // The block name and insert-point attributes are replaced with 德尔分装图 and 0.0, 0.0;
            // InsertBlock receives startPoint separately.
            tilesCompose.Remove("块名");
            tilesCompose.Remove("插入点X");
            tilesCompose.Remove("插入点Y");
            tilesCompose.Add("块名", "德尔分装图");
            tilesCompose.Add("插入点X", "0.0");
            tilesCompose.Add("插入点Y", "0.0");


            // The title row joins the numbered material rows, and Aggregate folds them into one
            // StringPair for a single block insert.
            dataCompose.Add(tilesCompose);
            //合并数据和标题属性集
            var sourceCompose = dataCompose.Aggregate((p, n) => n = n + p);
            //插入
            ObjectId id = AttribBlock.InsertBlock(sourceCompose, startPoint);
            workentitys.Add(id);
            // The first connector is drawn 50 units left of and 300 units below the table's insert
            // point.
            _current_insert_point = startPoint - new Vector3d(50, 300, 0);
        }
        /// <summary>
        /// 生成装配图内容主体
        /// </summary>
        /// <param name="posit"></param>
        protected override void DrawConnector(string posit)
        {
            ConnectorFix _connector = new AlvotroConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            allConnectorFix.Add(_connector);
            if(colorDict != null)
            {
                _connector.colorDict = colorDict;
            }
            _connector.curys = curys;
            _connector.Draw();


            // Each connector's entities become one group in workfixlist for pack and are also
            // copied into workentitys.
            List<ObjectId> listOj = _connector.entitys;
            workfixlist.Add(listOj);
            for (int i = 0; i < listOj.Count();i++ )
            {
                workentitys.Add(listOj[i]);
            }

            Flag++;
            //为下一插入点赋值 为第一次
            if (Flag < 2)
            {
                // After the first connector, the next point is its lower-left corner plus (400,
                // 280), so a corner at (100, -600) gives (500, -320).
                _current_insert_point = _connector.MinCorner() -
                    new Vector3d(-400, -280, 0);
            }
                //为下一插入点赋值 为第二次
            else
            {
            // Later connectors stack downward: each next point is 30 below the previous
            // connector's lower-left corner, at the same X.
            _current_insert_point = _connector.MinCorner() -
                new Vector3d(0, 30, 0);
            }
        }
        protected void _draw_interline()
        {
            //一个工位装配图分成两部分，两部分之间有一条中间线，用来区分连接起来
            //生成所有的连接器分装图
            if (allConnectorFix.Count() > 0)
            {
                for (int i = 0; i < allConnectorFix.Count(); i++)
                {
                    Point2d tempPoint = new Point2d();
                    Point3d minPoint = allConnectorFix[i].entitys.MinCorner();
                    Point3d maxPoint = allConnectorFix[i].entitys.MaxCorner();
                    // The first connector contributes the midpoint of its right edge and every
                    // other connector the midpoint of its left edge; bounds (0,0)-(200,100) give
                    // (200, 50) for the first.
                    if (i == 0)
                    {
                        tempPoint = new Point2d(maxPoint.X, maxPoint.Y - (maxPoint.Y - minPoint.Y) / 2);

                    }
                    else
                    {
                        tempPoint = new Point2d(minPoint.X, maxPoint.Y - (maxPoint.Y - minPoint.Y) / 2);
                    }
                    interpoint.Add(tempPoint);
                }
            }
            if (interpoint.Count > 0)
            {
                // nextPoint is never advanced, so every line runs from the first connector's right
                // midpoint to another connector's left midpoint; each line is committed on its
                // own.
                Point2d nexttemp = interpoint[0];
                Point3d nextPoint = new Point3d(nexttemp.X, nexttemp.Y,0);
                for (int j = 1; j < interpoint.Count();j++ )
                {
                    Point2d temp = interpoint[j];
                    Point3d end = new Point3d(temp.X, temp.Y,0);
                    CadSimpleSkitch _path = new CadSimpleSkitch();
                    ObjectId _path_id = _path.DrawLine(nextPoint, end);
                    workentitys.Add(_path_id);
                    _path.Commit();
                }

            }
        }
        /// <summary>
        /// 绘制
        /// </summary>
        public override void Draw()
        {
            // DrawTable must run before the connectors because it sets their start point, and
            // _draw_interline must run after pack because it reads the packed positions.
            _current_insert_point = startPoint;
            _get_connector();
            DrawTable();
            // An exception while drawing connectors, packing or drawing lines is shown in a
            // message box and swallowed; the table already inserted stays.
            try
            {
                //画连接器
                foreach (string item in _all_posit)
                {
                    DrawConnector(item);
                }
                pack();
                _draw_interline();
            }
            catch(Exception e)
            {
                MessageBox.Show("绘制连接器异常:" + e.Message);
            }
        }
        /// <summary>
        /// 图片排序
        /// </summary>
        protected override void pack()
        {
            // Starting at index 1 leaves the first connector where DrawConnector put it.
            List<List<ObjectId>> workfixlistToPack = new List<List<ObjectId>>();
            for (int i = 1; i < workfixlist.Count; i++)
            {
                workfixlistToPack.Add(workfixlist[i]);
            }
            // Pack removes the groups it places; each later pass packs from the right of the groups
            // placed so far.
            while (workfixlistToPack.Count > 0)
            {
                if (!(new EntityPack()
                {
                    //工装图纸排列时候j间距
                    minShift = new Point2d(525, -30000),
                    maxShift = new Point2d(30000, -30),
                    vertShift = new Point2d(0, 10),
                    //工装图纸排列方向 false为水平，true为垂直
                    vertical = true,
                    //工装图纸插入位置
                    insertPoint = new Point2d(firstpoint.X, firstpoint.Y)
                }).Pack(workfixlistToPack))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前工位信息超出预设边界，请核查！");
                    return;
                }
                // placed includes workfixlist[0], which never enters the pack list, so the first
                // connector also bounds where the next column starts.
                List<ObjectId> placed = workfixlist.Where(g => !workfixlistToPack.Contains(g)).SelectMany(g => g).ToList();
                firstpoint = new Point3d(placed.MaxCorner().X, firstpoint.Y, firstpoint.Z);
            }
        }
    }
}
