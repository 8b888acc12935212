/*
 * Draws one connector position of a pre-assembly sheet in AutoCAD. Draw runs five steps in a fixed
 * order, and each step hands state to the next through fields. _draw_connector writes the
 * connector's description text and stores connectorCode. _draw_attachment stacks attachment labels
 * beneath it and moves curstartpoint down. _auto_locate_skitchs uses connectorCode to find the
 * back-view drawing, reads the hole positions into holeInfo and records the plug rules in ljqlx,
 * fsdFlag and curkwandfsd, and _draw_wire then places a wire or a 梅花球 block at each hole, with all
 * drawn ids gathered in entitys before _mirror runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 连接器Fix
    /// </summary>
    public class MelnedexConnectorFix : ConnectorFix
    {
        /// <summary>
        /// 连接器块绘制起始点
        /// </summary>
        public Point2d curstartpoint;
        /// <summary>
        /// 当前连接器编码
        /// </summary>
        public string connectorCode;
        /// <summary>
        /// 当前连接器类型
        /// </summary>
        public string ljqlx;
        /// <summary>
        /// 指示当前连接器是否需要适配防水堵0代表不适配，1代表适配
        /// </summary>
        public int fsdFlag;
        /// <summary>
        /// 使用CAD的后视图，连接器布局位置图
        /// </summary>
        public string path { get; set; }
        /// <summary>
        /// CAD后视图中包含的孔位信息
        /// </summary>
        public StringTable holeInfo { get; set; }
        /// <summary>
        /// 当前特殊连接器孔位对应的防水堵情况
        /// </summary>
        public StringTable curkwandfsd { get; set; }
        /// <summary>
        /// 连接器Fix
        /// 设置mirror为false
        /// </summary>
        /// <param name="WorkCode"></param>
        /// <param name="Posit"></param>
        /// <param name="SourceContent"></param>
        /// <param name="TilesContent"></param>
        /// <param name="StartPoint"></param>
        /// <param name="AllDwg"></param>
        public MelnedexConnectorFix(string WorkCode, string Posit, StringTable SourceContent,
                     StringPair TilesContent, Point3d StartPoint,List<ObjectId> AllDwg) : 
            base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            // Each field except fsdFlag is reset here. fsdFlag is never assigned, so it starts at
            // 0 and can later only be raised to 1.
            curstartpoint = new Point2d();
            connectorCode = "";
            path = "";
            holeInfo = new StringTable();
            curkwandfsd = new StringTable();
            mirror = false;
        }
        
        /// <summary>
        /// 绘制连接器及连接器上的附件
        /// </summary>
        protected override void _draw_connector()
        {
            // 根据位置从源表格中找到连接器
            var topquery1 = sourceContent ^ new StringPair(new[] { "块名", "位置" }, new[] { "连接器", gx });
            // Rows from the 连接器 and 虚拟连接器 queries at the same position are combined, with the 连接器
            // query placed first. Only row 0 of the result is drawn.
            var topquery2 = sourceContent ^ new StringPair(new[] { "块名", "位置" }, new[] { "虚拟连接器", gx });
            StringTable resultTable = topquery1 + topquery2;
            // 确定连接器块起始位置
            curstartpoint = new Point2d(startPoint.X, startPoint.Y);
            // 确定连接器块所有文本起始绘制位置
            List<Point2d> texttpositlist = new List<Point2d>();
            // There are two text slots: the first sits 4 units above the block start and the
            // second at the start itself. For example, a start of (100, 50) gives (100, 54) and
            // (100, 50).
            texttpositlist.Add(curstartpoint + new Vector2d(0, 4));
            texttpositlist.Add(curstartpoint);
            var curtextcontent = new List<string>();
            if (resultTable.Count() > 0)
            {
                var item = resultTable[0];
                // 绘制连接器基本描述信息：功能、名称
                if (item.Keys.Contains("功能") && item["功能"] != "")
                    curtextcontent.Add(item["功能"]);
                if (item.Keys.Contains("名称") && item["名称"] != "")
                {
                    var name = item["名称"];
                    // For example, 名称 X with 供方编码 Y yields the text X:Y.
                    if (item.Keys.Contains("供方编码") && item["供方编码"] != "") name += ":" + item["供方编码"];
                    curtextcontent.Add(name);
                    // connectorCode is set only in this branch. If 名称 is empty it stays empty,
                    // _auto_locate_skitchs skips its lookup, and no hole, plug or wire is drawn
                    // for this position.
                    connectorCode = item["编码"];//保护当前连接器的编码，用以后续操作
                }

                CadSimpleSkitch css = new CadSimpleSkitch();
                for (var i = 0; i < 2; ++i)
                {
                    // Guards against having fewer than two text lines or a null entry.
                    if (curtextcontent.Count > i && texttpositlist.Count > i && curtextcontent[i] != null)
                    {
                        entitys.Add(css.DrawText(curtextcontent[i], texttpositlist[i], texttpositlist[i], 2.5, 0.5, 'L'));
                    }
                }
                css.Commit();
            }
            else
            {
                // 没有找到对应的连接器属性块，就抛出异常
                throw new System.Exception(@"在位置" + gx + @"没有找到对应的连接器属性块请核查。");
            }
        }
        
        /// <summary>
        /// 绘制连接器附件（比如防水堵，目前不绘制端子）
        /// </summary>
        protected override void _draw_attachment()
        {
            var topquery = sourceContent ^ new StringPair(new[] { "块名", "位置" },new[] { "附件", gx });
            // Terminal and 防水栓 rows are dropped, so only the other attachments get a label line.
            topquery.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");//不绘制端子
            topquery.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");//不绘制防水栓
            if (topquery.Count() > 0)
            {
                for (int i = 0; i < topquery.Count(); ++i)
                {
                    // Each attachment moves curstartpoint 4 units down before its label is drawn.
                    // From (100, 50), two attachments land at (100, 46) and (100, 42), and
                    // curstartpoint keeps the last value for the hole search.
                    curstartpoint = curstartpoint - new Vector2d(0, 4);
                    var item = topquery[i];
                    var curstr = "";
                    // A row without 名称 still uses up a line and draws an empty text.
                    if (item.Keys.Contains("名称"))
                    {
                        curstr = item["名称"];
                        if (item.Keys.Contains("编码") && item["编码"] != "")
                            curstr += ":" + item["编码"];
                    }
                    CadSimpleSkitch css = new CadSimpleSkitch();
                    entitys.Add(css.DrawText(curstr, curstartpoint, curstartpoint, 2.5, 0.5, 'L'));
                    css.Commit();                    
                }
            }
        }

        /// <summary>
        /// 自动生成线号的绘制点
        /// </summary>
        protected override void _auto_locate_skitchs()
        {
            //从连接器料件表中获得连接器编码，查找后视图CAD图纸的文件名
            if (connectorCode != "")
            {
                // The material row is looked up in ljqtable by the code stored in _draw_connector,
                // and only the first match is used.
                var connectorquery = ljqtable ^ new StringPair(new string[] { "编码" }, new string[] { connectorCode });
                if (connectorquery.Count() > 0)
                {
                    var connector = connectorquery[0];
                    if (connector.Keys.Contains("CAD后视图") && connector["CAD后视图"] != "")
                    {
                        path = connector["CAD后视图"];
                        // Only the part after the last slash is kept, so a/b/c.dwg becomes c.dwg.
                        // A value with no slash is kept whole, because LastIndexOf returns -1 and
                        // the substring then starts at 0.
                        path = path.Substring(path.LastIndexOf("/") + 1);
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Editor ed = doc.Editor;
                        try {
                            if (!string.IsNullOrEmpty(path)) {
                                // The back view is expected in the zx-temp folder under the user's
                                // Documents folder, for example Documents\zx-temp\c.dwg.
                                path =Environment.GetFolderPath(Environment.SpecialFolder.Personal)+@"\zx-temp\"+ path;
                            }

                        } catch (Autodesk.AutoCAD.Runtime.Exception ex) {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            ed.WriteMessage("\n我的文档“zx-temp”目录没有找到文件" + path + ", 请确认是否正确设置了文件查找路径？ 退出...\n");
                            ed.WriteMessage(ex.ToString());
                            throw ex;
                        }
                    }
                    if (connector.Keys.Contains("类型") && connector["类型"] != "")
                    {
                        ljqlx = connector["类型"];
                    }

                    // For a 常规 connector, any non-empty 适配防水堵 value switches plug fitting on for
                    // every empty hole.
                    if (connector.Keys.Contains("类型") && connector["类型"] == "常规")
                    {
                        if (connector.Keys.Contains("适配防水堵") && connector["适配防水堵"] != "")
                        {
                            fsdFlag = 1;
                        }
                    }
                    else if (connector.Keys.Contains("类型") && connector["类型"] == "特殊")
                    {
                        // For a 特殊 connector, the rule is set per hole from tsljqtable. Each row
                        // with a 孔位 is stored in curkwandfsd with fsdFlag "1" when its 防水堵 is
                        // non-empty and "0" otherwise.
                        var tsf = tsljqtable ^ new StringPair(new string[] { "编码" }, new string[] { connectorCode });
                        if (tsf.Count() > 0)
                        {
                            foreach (var cell in tsf)
                            {
                                if(cell.Keys.Contains("孔位") && cell["孔位"] != "")
                                {
                                    if (cell.Keys.Contains("防水堵") && cell["防水堵"] != "")
                                    {
                                        curkwandfsd.Add(new StringPair(new string[] { "孔位", "fsdFlag" }, new string[] { cell["孔位"], "1" }));
                                    }
                                    else 
                                    { 
                                        curkwandfsd.Add(new StringPair(new string[] { "孔位", "fsdFlag" }, new string[] { cell["孔位"], "0" }));
                                    }
                                }
                            }
                        }

                    }
                }
            }
            //强制向下偏移1个单位
            var startlocate = curstartpoint - new Vector2d(0, 1);
            // The hole search starts 1 unit below curstartpoint, that is, below the last
            // attachment label. After the two labels above, this is (100, 41).
            if (!string.IsNullOrEmpty(path))
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                // GetSocketHolePose returns space-separated text lines: two points, then a line of
                // hexadecimal handles, then one line per hole. With fewer than three lines the
                // method returns early and holeInfo is left as it was.
                var location = CallLisp.GetSocketHolePose(path, startlocate);
                if (location.Count < 3) return;
                // Each point line is split on spaces into doubles, and these build a Point3d.
                Point3d pointleft = new Point3d(Regex.Split(location[0], " ").Select(p => double.Parse(p)).ToArray());
                Point3d pointright = new Point3d(Regex.Split(location[1], " ").Select(p => double.Parse(p)).ToArray());
                // Handles are parsed as hexadecimal and turned into ObjectIds of the active
                // database, so the back-view objects join entitys.
                var objids = Regex.Split(location[2], " ").Select(p => db.GetObjectId(false, new Handle(long.Parse(p, System.Globalization.NumberStyles.HexNumber)), 0)).ToList();
                entitys.AddRange(objids);
                // holeInfo is cleared only once a new result has arrived. Each remaining line then
                // becomes a row of 孔位, 插入点X and 插入点Y, in that order.
                holeInfo.Clear();
                for (var i = 3; i < location.Count; ++i)
                {
                    var tempstr = Regex.Split(location[i], " ").ToArray();
                    var tempsp = new StringPair(new string[] { "孔位", "插入点X", "插入点Y" }, tempstr);
                    holeInfo.Add(tempsp);
                }
            }
        }

        /// <summary>
        /// 绘制线号
        /// </summary>
        protected override void _draw_wire()
        {
            // The work is done on a copy, so removing rows leaves sourceContent unchanged.
            var temp = sourceContent + new StringTable();//复制一份
            temp.RemoveAll(p => !p.Keys.Contains("线号"));//清除没有线号的行
            var filter = new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            var result = temp ^ filter;//过滤需要的行
            string colornull = "";
            // Colors are parsed only when colorDict is set. A row with an empty 颜色 is left
            // unparsed and its 线号 is collected for a single alert, such as "W1 W2 ".
            if (colorDict != null)
            {
                var colorparser = new WireColor(colorDict);
                for (var i = 0; i < result.Count; i++)//颜色解析
                {
                    if (result[i]["颜色"] != "")
                    {
                        result[i] = colorparser.RecordColorParse(result[i]);
                    } else
                    {
                        colornull += result[i]["线号"] + " ";
                    }
                }
                if (colornull != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(
                        @"图纸上""" + colornull + @"""线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            //区分常规连接器和特殊连接器
            //从连接器的预装极限表中得到孔位与防水堵的配置关系
            foreach (var hole in holeInfo)
            {
                // Each back-view hole is matched by 孔位 against the wire rows. The match count
                // picks one of three cases: no wire, one wire, or several wires sharing the hole.
                var curhole = result ^ new StringPair(new string[] { "孔位" }, new string[] { hole["孔位"] });
                //处理没有线的孔位。1、如果连接器是常规会出现没有线的孔位，处理方式：判断防水堵，“0”无，“1”有；
                //2如果连接器特殊，，处理方式：判断防水堵，“0”无，“1”有；
                if (curhole.Count == 0)
                {
                    if (ljqlx == "常规")
                    {
                        // An empty hole in a 常规 connector gets a 梅花球 block at the hole's own
                        // insertion point when fsdFlag is 1.
                        if (fsdFlag == 1)
                        {
                            var aa = new StringPair(new string[] { "块名", "孔位", "位置", "数量", "插入点X", "插入点Y" },
                                new string[] { "梅花球", hole["孔位"], gx, "1", hole["插入点X"], hole["插入点Y"] });
                            var obid = AttribBlock.InsertBlock(aa, new Point3d(0, 0, 0));
                            entitys.Add(obid);
                        }
                    }
                    else if (ljqlx == "特殊")
                    {
                        // For a 特殊 connector, the plug depends on that hole's row in curkwandfsd.
                        // A hole with no row there gets nothing.
                        var tsljqquery = curkwandfsd ^ new StringPair(new string[] { "孔位" }, new string[] { hole["孔位"] });
                        if (tsljqquery.Count() > 0)
                        {
                            var curtscell = tsljqquery[0];
                            if (curtscell.Keys.Contains("fsdFlag") && curtscell["fsdFlag"] == "1")
                            {
                                var aa = new StringPair(new string[] { "块名", "孔位", "位置", "数量", "插入点X", "插入点Y" },
                                    new string[] { "梅花球", hole["孔位"], gx, "1", hole["插入点X"], hole["插入点Y"] });
                                var obid = AttribBlock.InsertBlock(aa, new Point3d(0, 0, 0));
                                entitys.Add(obid);
                            }

                        }
                    }
                }
                else if (curhole.Count == 1)
                {
                    //格式化属性匹配到的行
                    var newitem = curhole[0];
                    // The matched row is copied and its insertion point replaced with the hole's
                    // back-view coordinates, so the wire is drawn at the hole without changing the
                    // row in result.
                    newitem = new StringPair(newitem.Keys, newitem.Values);
                    newitem.Remove("插入点X");
                    newitem.Remove("插入点Y");
                    newitem.Add("插入点X", hole["插入点X"]);
                    newitem.Add("插入点Y", hole["插入点Y"]);
                    WireFix wirefix = new MelnedexWireFix(newitem, new Point3d(0, 0, 0));
                    wirefix.colorDict = colorDict;
                    wirefix.curys = curys;
                    wirefix.DrawSeHuan2();
                    wirefix.DrawText();
                    _wires.Add(wirefix);
                    // The wire's ids are collected only after both drawing calls have run.
                    entitys.AddRange(wirefix.entitys);
                }
                else if (curhole.Count > 1)
                {
                    var stride = 0.5;
                    // Wires sharing a hole are spread 0.5 apart around it, and the offset uses
                    // integer division. So 3 wires give an offset of 0.5 and dx of -0.5, 0, 0.5,
                    // while 4 wires give an offset of 1.0 and dx of -1.0, -0.5, 0, 0.5.
                    var offset = curhole.Count / 2 * stride;
                    for (int i = 0; i < curhole.Count; i++)
                    {
                        var item = curhole[i];
                        var newitem = new StringPair(item.Keys, item.Values);
                        newitem.Remove("插入点X");
                        newitem.Remove("插入点Y");
                        newitem.Add("插入点X", hole["插入点X"]);
                        newitem.Add("插入点Y", hole["插入点Y"]);
                        var dx = stride * i - offset;
                        WireFix wirefix = new MelnedexWireFix(newitem, new Point3d(dx, 0, 0));
                        wirefix.colorDict = colorDict;
                        wirefix.curys = curys;
                        wirefix.DrawSeHuan2();
                        wirefix.DrawText();
                        _wires.Add(wirefix);
                        entitys.AddRange(wirefix.entitys);
                    }
                }
            }
        }

        /// <summary>
        /// 绘制连接器Fix
        /// </summary>
        public override void Draw()
        {
            // The order matters. connectorCode from the first step drives the lookup, the
            // attachments set curstartpoint for the hole search, _auto_locate_skitchs fills the
            // hole and plug data that _draw_wire reads, and _mirror runs last over everything
            // drawn. A missing connector throws in the first step and stops the rest.
            _draw_connector();//绘制连接器
            _draw_attachment();//绘制连接器附属物件
            _auto_locate_skitchs();//自动确定线的绘制位置
            _draw_wire();//绘制线
            _mirror();//镜像
        }

    }
}
