/*
 * Places one connector's drawing and the wires that leave it, then writes the connector's text
 * lines next to it. Draw runs in a fixed order: locate the outline, draw the wires, mirror, write
 * the text, then scale. It has two modes keyed on curyztx. When curyztx is "1", hole positions are
 * read from a back-view file named in ljqtable, and each wire is drawn at its hole. Otherwise the
 * outline drawing for position gx is copied from allDwg to startPoint, and wires are placed with
 * the same shift. Every created ObjectId is gathered in entitys, which the later steps use for
 * extents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 连接器
    /// </summary>
    public class PelnozaConnectorFix : ConnectorFix
    {
        /// <summary>
        /// Starts as the back-view file name taken after the last '/', then becomes the full path
        /// under the Documents "zx-temp" folder.
        /// </summary>
        public string path { get; set; }

        /// <summary>
        /// Holds one row per hole with the keys 孔位, 插入点X and 插入点Y. It is filled by
        /// _auto_locate_skitchs and read by _draw_wire, so it is only populated in the curyztx "1"
        /// mode.
        /// </summary>
        public StringTable holeInfo { get; set; }

        /// <summary>
        /// Holds the lines of text written beside the connector by _draw_connector; the work view
        /// assigns it before Draw, and if it stays empty no text is drawn.
        /// </summary>
        public List<string> allinfors { get; set; }        

        /// <summary>
        /// When this is left empty, the hole-based mode finds no outline and no holes, so
        /// _draw_wire draws no wires in that mode.
        /// </summary>
        public string connectorCode = "";
        public Point2d curstartpoint = new Point2d();

        public PelnozaConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            this.path = "";
            holeInfo = new StringTable();
            allinfors = new List<string>();
        }
        // 自动扫描并定位连接器（护套）和附件的图元。
        protected override void _auto_locate_skitchs()
        {
            // The "1" mode gets geometry from the back-view file, and the other mode copies
            // template drawings found by position.
            if (curyztx == "1")
            {
                curstartpoint = new Point2d(startPoint.X, startPoint.Y);
                if (connectorCode != "")
                {
                    // Looks up the connector row in ljqtable by 编码; only the first match is used.
                    StringTable outtable = ljqtable ^ new StringPair(new string[] { "编码" }, new string[] { connectorCode });
                    if (outtable.Count() > 0)
                    {
                        StringPair temppare = outtable[0];
                        if (temppare.Keys.Contains("CAD后视图") && temppare["CAD后视图"] != "")
                        {
                            path = temppare["CAD后视图"];
                            // Keeps only the file name, so "a/b/X.dwg" becomes "X.dwg", which is
                            // then looked for in the local zx-temp folder.
                            path = path.Substring(path.LastIndexOf("/") + 1);

                            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            Editor ed = doc.Editor;
                            try
                            {
                                if (!string.IsNullOrEmpty(path))
                                {
                                    // The file is expected in the Personal (Documents) folder
                                    // under zx-temp, whatever directory the 后视图 value named.
                                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\zx-temp\\" + path;

                                    //-----孔位----
                                    Database db = doc.Database;

                                    //搜索出来的数据：1.首行是起点和终点坐标。2.中线工位块的ID列表。3.孔信息，
                                    List<string> allinfos = Fenbevia.CallLisp.GetSocketHolePose(path, curstartpoint);

                                    // At least three lines are needed: two coordinate lines and
                                    // one line of hex handles; any further lines are holes. With
                                    // fewer, an alert is shown and nothing is located.
                                    if (allinfos.Count < 3)
                                    {

                                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单此编码：" + connectorCode +
                                            " 的连接器上传后视图孔位标记不规范导致孔位坐标解析异常，请检查!");
                                        return;
                                    }


                                    //第2项 终点
                                    Point3d endpoint = new Point3d(Regex.Split(allinfos[0], " ").Select(p => double.Parse(p)).ToArray());

                                    //第1项 起点
                                    Point3d startpoint = new Point3d(Regex.Split(allinfos[1], " ").Select(p => double.Parse(p)).ToArray());

                                    //第3项 id.
                                    List<ObjectId> tempallids = Regex.Split(allinfos[2], " ").Select(p => db.GetObjectId(false, new Handle(long.Parse(p,System.Globalization.NumberStyles.HexNumber)), 0)).ToList();
                                    // The handle line is split on spaces and each part is read as
                                    // a hex handle, so "1F3" becomes handle 499; the matching
                                    // ObjectIds become part of this connector's entities.
                                    this.entitys.AddRange(tempallids);


                                    // Clearing first keeps holes from an earlier call from adding
                                    // to this one.
                                    holeInfo.Clear();
                                    //第4项起  孔信息
                                    for (int i = 3; i < allinfos.Count; i++)
                                    {
                                        // Each hole line is split on spaces and paired in order
                                        // with the three keys; "A1 12.5 -3" gives 孔位=A1,
                                        // 插入点X=12.5, 插入点Y=-3.
                                        StringPair tempptr = new StringPair(new string[] { "孔位", "插入点X", "插入点Y" }, Regex.Split(allinfos[i], " ").ToArray());
                                        this.holeInfo.Add(tempptr);
                                    }

                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {
                               // Only AutoCAD runtime exceptions reach this handler. The message
                               // is shown both as an alert and on the command line before the
                               // exception is thrown again.
                               Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                                ed.WriteMessage("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");

                                ed.WriteMessage(ex.ToString());
                                throw ex;
                            }


                        }
                        else
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单此编码：" + connectorCode +
                           " 的连接器未上传后视图，完成后再执行本功能!");
                            return;
                        }

                    }
                    else
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("绘制连接器异常，中线数据库在连接器表单中未找到此编码：" + connectorCode +
                            " 的连接器，请检查并录制，完成后再执行本功能!");
                        return;
                    }
                }
            }
            else
            {
                //向数据库查询护套的示意图中属于此处位置的终点图元，将图元们从DB中复制至此位置。
                List<ObjectId> ids = _get_end_skitchs(gx, allDwg);
                // An empty result for position gx stops the drawing with an exception, because
                // there is no outline to anchor the shift.
                if (ids.Count() == 0)
                    throw new Exception("程序没有发现护套外形图有位置 " + gx + "归属， 请确认已经将护套位置的图元赋位置值了。");
                Point3d min = ids.MinCorner();
                Point3d max = ids.MaxCorner();
                // The anchor is the top-left corner of the template's extents.
                Point2d oriPoint = new Point2d(min.X, max.Y);
                // The shift moves that corner onto startPoint; with min (10,20), max (50,80) and
                // start (100,0), the anchor is (10,80) and the shift is (90,-80). The other-mode
                // wires in _draw_wire reuse this shift.
                _shift = new Point3d(startPoint.X - oriPoint.X, startPoint.Y - oriPoint.Y, 0);
                entitys = _copy_end_skitchs(gx, _shift, ids);
            }
        }

        //绘制连接器沿线
        protected override void _draw_wire()
        {
            //按照连接器提供线号绘制此连接器沿线的线
            //构造查询表
            StringTable pickTemp = (sourceContent + new StringTable ());
            // Only rows that have a 线号 key take part in wire drawing.
            pickTemp.RemoveAll(p => !p.Keys.Contains ("线号"));

            string strlinehao="";
            // Narrows the rows to this connector's position and this work code.
            StringTable left = (pickTemp ^ new StringPair(new string[]{ "位置","工位"},new string[]{ gx,workCode}));
            StringTable left1 = new StringTable();
            // Rows whose 线号 key is present but empty are dropped here.
            foreach (StringPair item in left)
            {
                if (item.Keys.Contains("线号") && item["线号"] != "")
                    left1.Add(item);
            }
            // When there is no color dictionary, rows keep their raw color values and no
            // empty-color warning is shown.
            if (colorDict != null)
            {
                WireColor cc = new WireColor(this.colorDict);
                for (int i = 0; i < left1.Count; i++)
                {
                    // Rows with a color are rewritten through WireColor. Rows with an empty 颜色 are
                    // left unchanged, and their wire numbers are gathered for a single warning.
                    if (left1[i]["颜色"] != "")
                    {
                        left1[i] = cc.RecordColorParse(left1[i]);
                    }
                    else
                    {
                        strlinehao = strlinehao + left1[i]["线号"]+" ";
                    }
                }
                if (strlinehao != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\""+strlinehao +"\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            if (curyztx == "1")
            {
                // Wires are only drawn for holes that were read; a 孔位 that appears in no hole line
                // gets no wire.
                if (holeInfo.Count() > 0)
                {
                    foreach (StringPair stemp in holeInfo)
                    {
                        //有孔位数据，则取出此孔位的沿线清单,然后画出。
                        StringTable outwire = left1 ^ new StringPair(new string[] { "孔位"}, new string[] { stemp["孔位"] });
                        // A hole with no matching wire is skipped.
                        if (outwire.Count() == 0)
                            continue;
                        if (outwire.Count() == 1)
                        {
                            StringPair ptr = outwire[0];
                            // Builds a new pair before removing keys, so the row held in left1
                            // keeps its own insert point.
                            ptr = new StringPair(ptr.Keys, ptr.Values);
                            ptr.Remove("插入点X");
                            ptr.Remove("插入点Y");
                            ptr.Add("插入点X",stemp["插入点X"]);
                            ptr.Add("插入点Y",stemp["插入点Y"]);
                            WireFix tt = new PelnozaWireFix(ptr, new Point3d(0,0,0));
                            tt.colorDict = this.colorDict;
                            tt.curys =this.curys ;
                            tt.DrawSeHuan2();
                            tt.DrawText();
                            this._wires.Add(tt);
                            this.entitys.AddRange(tt.entitys); 
                        }
                        else if (outwire.Count() > 1)
                        {
                            //多根 往外散去
                            double stride = 0.5;
                            // Wires that share a hole are spread along X in steps of 0.5. The
                            // start uses integer division of the count: for 3 wires, 3/2 = 1, so
                            // the start is -0.5 and the offsets are -0.5, 0 and 0.5.
                            double xx = outwire.Count() / 2 * stride;
                            for (int i = 0; i < outwire.Count(); i++)
                            {
                                StringPair ptr = outwire[i];
                                ptr = new StringPair(ptr.Keys, ptr.Values);
                                ptr.Remove("插入点X");
                                ptr.Remove("插入点Y");
                                ptr.Add("插入点X", stemp["插入点X"]);
                                ptr.Add("插入点Y", stemp["插入点Y"]);
                                double yy = stride * i - xx;
                                WireFix tt = new PelnozaWireFix(ptr, new Point3d(yy,0,0));
                                tt.colorDict = this.colorDict;
                                tt.curys = this.curys;
                                tt.DrawSeHuan2();
                                tt.DrawText();
                                this._wires.Add(tt);
                                this.entitys.AddRange(tt.entitys); 
                            }
                        }
                    }
                }
            }
            else
            {
                // In this mode each wire row keeps its own insert point and is moved by the
                // template shift found in _auto_locate_skitchs; DrawSeHuan is used here instead of
                // DrawSeHuan2.
                foreach (StringPair p in left1)
                {
                    WireFix tt = new PelnozaWireFix(p, this._shift);
                    tt.colorDict = this.colorDict;
                    tt.curys = this.curys;
                    tt.DrawSeHuan();
                    tt.DrawText();
                    this._wires.Add(tt);
                    this.entitys.AddRange(tt.entitys);
                }
            }
        }

        //绘制连接器对应图框右边连接信息
        protected override void _draw_connector()
        {
            // The extents include the outline and the wires, so the text starts beside everything
            // already drawn.
            Point3d max_corner = entitys.MaxCorner();

            // The first line sits 5 to the right of and 5 below the top-right corner; with a max
            // corner of (200,150), the lines fall at (205,145), (205,141.5) and so on.
            Point2d insert = new Point2d(max_corner.X + 5, max_corner.Y - 5);
            if (allinfors.Count() > 0)
            {
                foreach (string item in allinfors)
                {
                    Point2d temp = new Point2d(insert.X, insert.Y);
                    _draw_squre_text(temp, item,'L'/*文字靠左对齐*/);
                    insert = new Point2d(temp.X, temp.Y - 3.5);//行间距为3.5
                }
            }
        }

        /// <summary>
        /// Draws one text line left-aligned at insert, records its id in entitys so that later
        /// scaling includes it, and commits right away.
        /// </summary>
        protected void _draw_squre_text(Point2d insert, string infor,char al)
        {
            ObjectId id = new ObjectId();

            id = default(ObjectId);
            char temp_al = al;
            CadSimpleSkitch tt = new CadSimpleSkitch();
            id = tt.DrawText(infor, insert, insert, 2.5, 0.8,temp_al);
            entitys.Add(id);
            tt.Commit();
        }

        //绘制
        public override void Draw()
        {
            // Mirroring is turned off in the hole mode, so the hole coordinates from the back view
            // are drawn as they were read.
            if (curyztx == "1") 
            {
                mirror = false;
            }
            // The order matters: wires need the holes or the shift from locating, and the text is
            // placed from the extents that mirroring leaves. Scaling comes last, so it covers
            // every id gathered in entitys.
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            _draw_connector();
            _scale(basePoint, factor);
        }
    }
}
