/*
 * Draws one connector for the fixture drawing from its rear-view data. Draw runs three steps in
 * order. _auto_locate_skitchs looks the connector code up in ljqtable, loads the rear-view file
 * through a LISP call, and fills holeInfo with one row per hole plus the returned entity handles.
 * _draw_wire then selects this position's and station's wires, converts their colours and places
 * an ObvobexWireFix at each hole's coordinates, and _mirror runs last. holeInfo is the state the
 * first two steps share, so a failed lookup leaves it empty and no wires are drawn.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class ObvobexConnectorFix : ConnectorFix
    {
        public Point2d curstartpoint;
        public string path { get; set; }
        public string connectorCode;
        public StringTable holeInfo { get; set; }

        /// <summary>
        /// The defaults leave connectorCode, path and holeInfo empty, so _auto_locate_skitchs only
        /// records the start point until a caller sets connectorCode.
        /// </summary>
        public ObvobexConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            curstartpoint = new Point2d();
            connectorCode = "";
            path = "";
            holeInfo = new StringTable();
            mirror = false;
        }

        /// <summary>
        /// 按连接器后视图定位孔位
        /// </summary>
        protected override void _auto_locate_skitchs()
        {
            curstartpoint = new Point2d(base.startPoint.X, base.startPoint.Y);
            if (connectorCode != "")
            {
                // The first ljqtable row yielded for this 编码 is used; when there is none, only an
                // alert is shown and the caller gets no error.
                var iTable1 = ljqtable ^ new StringPair(new string[] { "编码" }, new string[] { connectorCode });
                if (iTable1.Count() > 0)
                {
                    var iPair1 = iTable1[0];
                    if (iPair1.Keys.Contains("CAD后视图") && iPair1["CAD后视图"] != "")
                    {
                        path = iPair1["CAD后视图"];
                        // Only the part after the last / is kept, e.g. a/b/c.dwg becomes c.dwg,
                        // which is then looked for in the zx-temp directory under the Personal
                        // folder.
                        path = path.Substring(path.LastIndexOf("/") + 1);
                        var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        var ed = doc.Editor;

                        try
                        {
                            if (!string.IsNullOrEmpty(path))
                            {
                                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\zx-temp\\" + path;
                                var db = doc.Database;
                                List<string> holePoses = Fenbevia.CallLisp.GetSocketHolePose(path, curstartpoint);
                                // The result must hold at least three lines: two coordinate lines,
                                // one handle line, then zero or more hole lines.
                                if (holePoses.Count < 3)
                                {
                                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单此编码：" + connectorCode + " 的连接器上传后视图孔位标记不规范导致孔位坐标解析异常，请检查!");
                                    return;
                                }

                                var x1 = new Point3d(holePoses[0].Split(' ').Select<string, double>((p => { return double.Parse(p); })).ToArray<double>());
                                var x2 = new Point3d(holePoses[1].Split(' ').Select<string, double>((p => { return double.Parse(p); })).ToArray<double>());
                                // Each space-separated handle is parsed as base 16, e.g. 1A3
                                // becomes 419, and resolved to an ObjectId in the active database.
                                var x3 = holePoses[2].Split(' ').Select<string, ObjectId>((p => { return db.GetObjectId(false, new Handle(long.Parse(p, System.Globalization.NumberStyles.HexNumber)), 0); })).ToList();//句柄转换为ObjectId
                                entitys.AddRange(x3);
                                // holeInfo is replaced only after the header lines have parsed, so
                                // an exception in them leaves the previous holes in place.
                                holeInfo.Clear();
                                for (int i = 3; i < holePoses.Count; i++)
                                {
                                    // Each hole line must split into 孔位, insertion X and insertion
                                    // Y in that order.
                                    var sp = new StringPair(new string[] { "孔位", "插入点X", "插入点Y" }, holePoses[i].Split(' '));
                                    holeInfo.Add(sp);
                                }
                            }

                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // Only AutoCAD runtime exceptions are reported here, with an alert and
                            // an editor message, and then rethrown; parse errors pass through
                            // unreported.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            ed.WriteMessage("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            ed.WriteMessage(ex.ToString());//...捕获异常

                            throw ex;
                        }
                    }
                    else
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单此编码：" + connectorCode + " 的连接器未上传后视图，完成后再执行本功能!");

                        return;
                    }
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单中未找到此编码：" + connectorCode + " 的连接器，请检查并录制，完成后再执行本功能!");
                }

            }
        }

        /// <summary>
        /// 绘制所属线材图
        /// </summary>
        protected override void _draw_wire()
        {
            //工装图dwg未标线号的线材，线号字段简称nn，此处为了工装图绘制不出现nn标记线材，修正一下绘制数据源，剔除线号为空的元素
            var source2 = sourceContent + new StringTable();
            source2.RemoveAll(p => { return !p.Keys.Contains("线号"); });
            // Rows without 线号 are dropped first, then only rows for this position gx and station
            // workCode are kept.
            var aTable = source2 ^ new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            var bTable = new StringTable();

            #region 剔除带有位置字段，但线号为空的数据项
            // Rows whose 线号 is present but empty are also excluded, so unnumbered wires never
            // reach the drawing.
            foreach (var item in aTable)
            {
                if (item.Keys.Contains("线号") && item["线号"] != "")
                {
                    bTable.Add(item);
                }
            }
            #endregion

            string ystr = "";
            // Without a colour dictionary, colours stay as stored; with one, each row that has a
            // colour is rewritten to its ACI value, and rows without a colour are listed together
            // in a single alert.
            if (colorDict != null)
            {
                var wirecolor = new WireColor(colorDict);
                for (int i = 0; i < bTable.Count; i++)
                {
                    if (bTable[i]["颜色"] != "")
                    {
                        bTable[i] = wirecolor.RecordColorParse(bTable[i]);//转换颜色为aci值
                    }
                    else
                    {
                        ystr = ystr + bTable[i]["线号"] + " ";
                    }
                }
                if (ystr != "")
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + ystr + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
            }
            #region 孔位导线按中线的孔位坐标分组摆放
            if (holeInfo.Count() > 0)
            {

                foreach (var item in holeInfo)
                {
                    // Wires are grouped by 孔位, and a hole with no matching wire is skipped.
                    var ghole = bTable ^ new StringPair(new string[] { "孔位" }, new string[] { item["孔位"] });
                    if (ghole.Count == 0) continue;
                    if (ghole.Count == 1)
                    {
                        var sp = ghole[0];
                        sp = new StringPair(sp.Keys, sp.Values);//浅复制
                        sp.Remove("插入点X"); sp.Remove("插入点Y");//工艺表录入的坐标是字符有问题
                        sp.Add("插入点X", item["插入点X"]); sp.Add("插入点Y", item["插入点Y"]);//替换为中线数据库的坐标
                        var dWire = new ObvobexWireFix(sp, new Point3d(0, 0, 0));
                        dWire.colorDict = colorDict;
                        dWire.curys = (curys);
                        dWire.DrawSeHuan2();
                        dWire.DrawText();

                        _wires.Add(dWire);
                        entitys.AddRange(dWire.entitys);
                    }
                    else if (ghole.Count > 1)
                    {
                        double stepwire = (double)0.5;
                        // Wires in one hole are spread 0.5 apart, starting at minus (count/2)*0.5
                        // with integer division; e.g. 3 wires give lenthall 0.5 and offsets -0.5,
                        // 0, 0.5, and 4 wires give 1.0 and offsets -1, -0.5, 0, 0.5.
                        var lenthall = ((ghole.Count()) / 2) * stepwire;
                        double lenth;
                        for (int i = 0; i < ghole.Count(); i++)
                        {
                            var sp = ghole[i];
                            sp = new StringPair(sp.Keys, sp.Values);//浅复制
                            sp.Remove("插入点X"); sp.Remove("插入点Y");
                            sp.Add("插入点X", item["插入点X"]); sp.Add("插入点Y", item["插入点Y"]);
                            lenth = (double)( stepwire) * i - lenthall ;
                            var dWire = new ObvobexWireFix(sp, new Point3d(lenth, 0, 0));
                            dWire.colorDict = colorDict;
                            dWire.curys = (curys);
                            dWire.DrawSeHuan2();
                            dWire.DrawText();

                            _wires.Add(dWire);
                            entitys.AddRange(dWire.entitys);
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 绘制连接器 = 绘制导线 + 标记连接点
        /// </summary>
        public override void Draw()
        {
            // Order matters: locating fills the holeInfo and curstartpoint that wire drawing
            // relies on, and _mirror runs only after the wires have been added.
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
        }
    }
}
