/*
 * Draws one work station's sub-assembly sheet and collects its entity ids in workentitys for
 * ZenverelPreFix.pack. Draw sets the insert point to startPoint, fills the position list through
 * _get_connector, and inserts the title block in DrawTable. It then draws a ZenverelConnectorFix
 * for each position and joins them with lines in _draw_interline. DrawTable has to run first
 * because it moves the insert point down to the first connector's place, and each DrawConnector
 * call moves it on for the next one. Errors while drawing connectors or lines are shown in a
 * message box; errors in DrawTable are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    public class ZenverelWorkFix : WorkFix
    {
        public List<ConnectorFix> allConnectorFix { get; set; }//用于保存图纸上所有对应的选定工位线束分装图的连接器进行连线
        /// <summary>
        /// Holds the midpoints of each connector's side edge, appended by _draw_interline; the list
        /// is not cleared, so a second call adds to the earlier points.
        /// </summary>
        public List<Point2d> interpoint = new List<Point2d>();
        public List<ObjectId> workentitys { get; set; }
        public ZenverelWorkFix(string WorkCode,
         StringTable SourceContent, StringPair TilesContent,
               Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, SourceContent,
               TilesContent, StartPoint, AllDwg) 
         {
             allConnectorFix = new List<ConnectorFix>();
             workentitys = new List<ObjectId>();
         }
        /// <summary>
        /// Counts the connectors this instance has drawn; DrawConnector uses it so that only the
        /// first connector is placed differently.
        /// </summary>
        int Flag=0;
        /// <summary>
        /// 除连接器所需要的字典列表(包括获取连接器编码、计算连接器数量)
        /// tilesContent中有总页码和页码，但由于这两个值不确定，固不采用，从_prepare_mat_info方法定义
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_mat_info()
        {
            // Starts from 连接器 and 虚拟连接器 rows, then narrows them to this station's 工位 to collect
            // their 位置 values.
            StringTable temp = new StringTable(this.sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
          
            temp = temp ^ new StringPair(new string[] { "工位" }, new string[] { this.workCode });
            List<string> tempList = new List<string>();
            foreach (StringPair pair in temp)
            {
                if (pair.Keys.Contains("位置"))
                {
                    tempList.Add(pair["位置"]);
                }
            }

            tempList.Distinct();
            StringTable pointScope = new StringTable();
            // Collects every source row, from any station, that shares a 位置 with those connectors,
            // then keeps only the two connector block types again, with 连接器 rows first.
            foreach (StringPair pair in sourceContent)
            {
                if (pair.Keys.Contains("位置") && tempList.Contains(pair["位置"]))
                {
                    pointScope.Add(pair);
                }
            }

            StringTable connector = pointScope ^ new StringPair(new string[] { "块名" }, new string[] { "连接器" });
            StringTable XuNiconnector = pointScope ^ new StringPair(new string[] { "块名" }, new string[] { "虚拟连接器" });

            StringTable allConnector = connector + XuNiconnector;
            //连接器编码信息加入StringTable里面
            StringTable allInfor = new StringTable();

            // Each row of connectorCode is used below as a filter over allConnector to total the
            // quantities of the matching connectors.
            StringTable connectorCode = allConnector / new string[] { "名称", "编码" }.ToList();

            foreach (StringPair item in connectorCode)
            {
                StringTable connectorCodeCount = allConnector ^ item;
                // A numeric 数量 counts at its value; a missing, empty or
                // non-numeric one counts as 1. For example, 2, blank and 3 sum to 6个.
                double ConnectorCodeCount = connectorCodeCount.Sum(p => {
                    if (p.Keys.Contains("数量") && (!string.IsNullOrEmpty(p["数量"])))
                    {
                        string str = p["数量"];
                        bool _bol = double.TryParse(str, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                        if (_bol == true)
                        {
                            return qty;
                        }
                        else
                        {
                            return 1d;
                        }

                    }
                    return 1d;
                });
                // 汇总 is added to the code row itself, so each allInfor row carries the name/code
                // values plus their total.
                item.Add("汇总", ConnectorCodeCount + "个");
                allInfor.Add(item);
            }

            Autodesk.AutoCAD.ApplicationServices.Document doc =
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // More than 10 codes only triggers a warning, as an alert and on the command line; all
            // codes are still numbered and passed to the block.
            if (allInfor.Count > 10)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("工位" + workCode + "连接器编码超过模板预定义的10个，如果要显示全部，请调整分装图模板！");
                ed.WriteMessage("\n工位" + workCode + "连接器编码超过模板预定义的10个，如果要显示全部，请调整分装图模板！");
            }
            StringTable result = new StringTable();
            int count = 0;
            foreach (StringPair item in allInfor)
            {
                //项目中只建议用连接器编码和数量这一个属性块
                count++;//结果禁止出现连接器10和连接器11,按连接器顺序排列
                StringPair strpair = new StringPair();
                foreach (string newitem in item.Keys)
                {
                    // Keys get a 1-based suffix so that each code fills its own block attributes;
                    // for example, the second code's 名称, 编码 and 汇总 become 名称2, 编码2 and 汇总2.
                    strpair.Add(newitem + count.ToString(), item[newitem]);
                }
                result.Add(strpair);
            }
            return result;
        }
        protected override void DrawTable()
        {
            //重复叠加十个工位的图签
            StringTable pointMat = _prepare_mat_info();
            // title starts from tilesContent; 工位, the page values, the date, the block name and
            // the base point are set on it before merging.
            StringPair title = new StringPair(this.tilesContent);

            title.Add("工位", this.workCode);
            if(title.Keys.Contains("总页"))
            {
                title.Remove("总页");
            }
        
            title.Add("总页", totalPage.ToString());
            if (title.Keys.Contains("页码"))
            {
                title.Remove("页码");
            }
            title.Add("页码", currentPage.ToString());
            if (title.Keys.Contains("日期"))
            {
               title.Remove("日期");
            }
            // 日期 is replaced with the current local date in year-month-day form, separated by
            // dashes.
            title.Add("日期", DateTime.Now.ToString("yyyy-MM-dd")); 

            title.Remove("块名");
            title.Remove("插入点X");
            title.Remove("插入点Y");
            title.Add("块名", "嘉晨分装图");
            title.Add("插入点X", "0.0");
            title.Add("插入点Y", "0.0");

          
            // title is appended last, so pointMat is never empty when Aggregate runs below.
            pointMat.Add(title);
            
            // Aggregate folds every row into one StringPair through n + p, giving a single
            // attribute set that holds all numbered connector keys plus the title keys.
            StringPair pair = pointMat.Aggregate((p, n) =>
            {
                n = n + p;
                return n;
            });
            ObjectId entity = AttribBlock.InsertBlock(pair, startPoint);

            workentitys.Add(entity);

            // The first connector starts 50 units to the left of and 300 units below the title
            // block's insert point.
            _current_insert_point = startPoint - new Vector3d(50, 300, 0);//多芯接插件的画法

        }
        protected override void DrawConnector(string posit)
        {
            ConnectorFix connector = new ZenverelConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            allConnectorFix.Add(connector);
            if (colorDict != null)
            {
                connector.colorDict = colorDict;
            }
            connector.curys = curys;
            connector.Draw();

            List<ObjectId> Conentity = connector.entitys;

            for (int i = 0; i < Conentity.Count(); i++)
            {
                workentitys.Add(Conentity[i]);
            }

                Flag++;
            
            // Only the first connector sees Flag 1, and the next point becomes its min corner plus
            // (400, 280); for example, a min corner at (100, -500) gives (500, -220). Later
            // connectors put the next one 30 units below their own min corner.
            if (Flag<2)
            {
                _current_insert_point = connector.MinCorner() - new Vector3d(-400, -280, 0);
            }
            else
            {
                _current_insert_point = connector.MinCorner() - new Vector3d(0, 30, 0);
            }
        }
        protected void _draw_interline()
        {
            if (allConnectorFix.Count() > 0)
            {
                for (int i=0; i < allConnectorFix.Count();i++)
                {
                    Point2d inter=new Point2d();
                    Point3d pointmin = EntityQuery.MinCorner(allConnectorFix[i].entitys);
                    Point3d pointmax = EntityQuery.MaxCorner(allConnectorFix[i].entitys);

                    // The first connector links from the middle of its right edge and the others
                    // from the middle of their left edge; a box from (0,0) to (80,40) gives
                    // (80,20) as the first point.
                    if (i==0)
                    {
                         inter = new Point2d(pointmax.X, pointmax.Y - (pointmax.Y - pointmin.Y) / 2);
                    }
                    else
                    {
                         inter = new Point2d(pointmin.X, pointmax.Y - (pointmax.Y - pointmin.Y) / 2);
                    }

                    
                    interpoint.Add(inter);
                }
            }

            if(interpoint.Count()>0)
            {
                Point2d temppoint = interpoint[0];
                Point3d temppoint3d = new Point3d(temppoint.X, temppoint.Y, 0);
                // Lines fan out from the first connector's point to each other point, each drawn
                // and committed with its own CadSimpleSkitch; with only one point, no line is
                // drawn.
                for (int i=1;i<interpoint.Count();i++)
                {
                    Point2d temppass = interpoint[i];
                    Point3d temppass3d = new Point3d(temppass.X, temppass.Y, 0);

                    CadSimpleSkitch skitch = new CadSimpleSkitch();
                    ObjectId entity = skitch.DrawLine(temppoint3d, temppass3d);
                    workentitys.Add(entity);
                    skitch.Commit();
                }
            }
        }

        public override void Draw()
        {
            _current_insert_point = this.startPoint;
            this._get_connector();
            DrawTable();
            try
            {
                foreach (string posit in this._all_posit)
                {
                    this.DrawConnector(posit);
                }
                _draw_interline();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("绘制连接器异常:" + ex.Message);
            }
        }
    }
}
