/*
 * Builds the pre-assembly drawing for one connector position. Draw locates the sketch, draws the
 * wires, mirrors, writes the connector label and the attachment labels, then scales, in that
 * order. Wire rows for the current position and work code are color-parsed. They are then either
 * placed on socket-hole coordinates fetched through CallLisp or placed at the common shift. The
 * connector label is anchored just outside the bounding box of the entities already drawn. It sets
 * curstartpoint, which the attachment labels then step downward, so _draw_connector must run
 * before _draw_attachment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
using Exception = System.Exception;

namespace Wire
{
    public class BelneviaConnectorFix : ConnectorFix
    {
        /// <summary>
        /// Rows with the keys 孔位, 插入点X and 插入点Y, one per socket hole; cleared and refilled whenever
        /// _draw_wire takes the socket-hole path.
        /// </summary>
        public StringTable holeInfo { set; get; }
        /// <summary>
        /// Anchor of the most recent label line; _draw_connector sets it and _draw_attachment moves
        /// it down 4 units per attachment.
        /// </summary>
        public Point2d curstartpoint;

        public BelneviaConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) :
            base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            curstartpoint = new Point2d();
            holeInfo = new StringTable();
        }

        /// <summary>
        /// 重载布置线的位置
        /// </summary>
        protected override void _draw_wire()
        {
            StringTable BuffSCtable = sourceContent + new StringTable();//首先剔除连接器和虚拟连接器
            // Only rows carrying a 线号 key survive; per the comment above, this drops the connector
            // and virtual-connector rows.
            BuffSCtable.RemoveAll((p) => true != p.Keys.Contains("线号"));
            StringPair BuffMtable = new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            // The ^ operator is used here to select the rows whose 位置 is gx and whose 工位 is
            // workCode.
            StringTable curatable = BuffSCtable ^ BuffMtable;
            string framename = ""; //针对于颜色为空时进行的报错
            // Colors are parsed only when a color dictionary exists; rows with an empty 颜色 keep
            // their raw values and their wire numbers are gathered into a single alert.
            if (colorDict != null)
            {
                WireColor wcc = new WireColor(colorDict);
                for (int i = 0; i < curatable.Count; i++)
                {
                    if (curatable[i]["颜色"] != "")
                    {
                        curatable[i] = wcc.RecordColorParse(curatable[i]);
                    }
                    else
                    {
                        // For example, wires W1 and W2 with empty colors build "W1 W2 " and
                        // produce one dialog naming both.
                        framename = framename + curatable[i]["线号"] + " ";
                    }
                }
                if (framename != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + framename + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            //遍历该位置所有的线，如果线数大于0
            if (curatable.Count > 0 && curatable[0].Keys.Contains("块名") && curatable[0]["块名"].Substring(0, 2) != "电线")
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                var handles = _connector_handles();
                // Each returned hole string is expected to hold three space-separated fields:
                // hole, X and Y.
                var holes = CallLisp.GetSocketHole(handles);

                holeInfo.Clear();
                for (int i = 0; i < holes.Count; i++)
                {
                    StringPair pair = new StringPair(new string[] { "孔位", "插入点X", "插入点Y" }, holes[i].Split(' ').ToArray());
                    holeInfo.Add(pair);
                }

                if (holeInfo.Count() > 0)
                {
                    foreach (var pair in holeInfo)
                    {
                        // Wires whose 孔位 equals this hole; holes with no matching wire are
                        // skipped.
                        StringTable curTable = curatable ^ new StringPair(new string[] { "孔位" }, new string[] { pair["孔位"] });
                        if (curTable.Count != 0)
                        {
                            if (curTable.Count == 1)
                            {
                                StringPair item = curTable[0];
                                // A new StringPair is built from the row's keys and values, then
                                // its 插入点X/Y are replaced by the hole's coordinates, so the wire
                                // is drawn at the socket hole.
                                item = new StringPair(item.Keys, item.Values);
                                item.Remove("插入点X");
                                item.Remove("插入点Y");
                                item.Add("插入点X", pair["插入点X"]);
                                item.Add("插入点Y", pair["插入点Y"]);
                                WireFix w = new BelneviaWireFix(item, new Point3d(0, 0, 0));
                                w.colorDict = colorDict;
                                w.curys = curys;
                                w.DrawText();
                                _wires.Add(w);
                                entitys.AddRange(w.entitys);
                            }
                            else if (curTable.Count > 1)
                            {
                                double space = 0.5;
                                // Integer division centers the group. With 3 wires x is 0.5 and
                                // the offsets are -0.5, 0, 0.5. With 4 wires x is 1.0 and the
                                // offsets are -1.0, -0.5, 0, 0.5, so even counts lean left.
                                double x = (curTable.Count / 2) * space;
                                for (int i = 0; i < curTable.Count; i++)
                                {
                                    StringPair pp = curTable[i];
                                    pp = new StringPair(pp.Keys, pp.Values);
                                    pp.Remove("插入点X");
                                    pp.Remove("插入点Y");
                                    pp.Add("插入点X", pair["插入点X"]);
                                    pp.Add("插入点Y", pair["插入点Y"]);
                                    double posit = (space * i) - x;
                                    WireFix w = new BelneviaWireFix(pp, new Point3d(posit, 0, 0));
                                    w.colorDict = colorDict;
                                    w.curys = curys;
                                    w.DrawText();
                                    _wires.Add(w);
                                    entitys.AddRange(w.entitys);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Rows of the 电线 kind, or any table without a 块名 key, are all drawn at the shared
                // _shift.
                foreach (StringPair item in curatable)
                {
                    WireFix w = new BelneviaWireFix(item, _shift);
                    w.colorDict = colorDict;
                    w.curys = curys;
                    w.DrawText();
                    _wires.Add(w);
                    entitys.AddRange(w.entitys);
                }
            }
        }
        protected override void _draw_connector()
        {
            // Connector and virtual-connector rows at this position are combined; only the first
            // row supplies the label.
            StringTable BuffMtable = sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new[] { "连接器", gx });
            BuffMtable += sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new[] { "虚拟连接器", gx });
            StringPair curPair = BuffMtable[0];

            //获得 包围盒 的最大值
            Point3d maxPoint = EntityQuery.MaxCorner(entitys);
            // The label starts 5 units right of and 5 below the top-right corner of everything
            // drawn so far. For example, a corner of (100,50) gives (105,45), so the position line
            // sits at (105,49) and the name line at (105,45).
            curstartpoint = new Point2d(maxPoint.X + 5, maxPoint.Y - 5);

            List<Point2d> ptt = new List<Point2d>();
            ptt.Add(curstartpoint + new Vector2d(0, 4));
            ptt.Add(curstartpoint);

            // text的内容
            List<string> text = new List<string>();
            if (BuffMtable.Count() > 0)
            {
                if (curPair.Keys.Contains("位置") && curPair["位置"] != "")
                {
                    text.Add(curPair["位置"]);
                }
                if (curPair.Keys.Contains("名称") && curPair["名称"] != "")
                {
                    string temp = curPair["名称"];
                    if (curPair.Keys.Contains("供方编码") && curPair["供方编码"] != "")
                    {
                        // The supplier code is appended after a colon, for example "name:code".
                        temp = temp + ":" + curPair["供方编码"];
                    }

                    text.Add(temp);
                }
                CadSimpleSkitch hd = new CadSimpleSkitch();
                // At most two lines are drawn; if 位置 is missing, the name line takes the upper
                // slot.
                for (int i = 0; i < 2; i++)
                {
                    if (text.Count > i && ptt.Count > i && text[i] != null)
                    {
                        Point2d p = ptt[i];
                        entitys.Add(hd.DrawText(text[i], ptt[i], ptt[i], 2.5, 0.5, 'L'));//绘制文字
                    }
                }
                hd.Commit();
            }
            else
            {
                // A position with no connector or virtual-connector row stops the drawing with
                // this message.
                throw new Exception("在位置" + gx + "没有找到对应的连接器属性块请核查。");
            }
        }
        protected override void _draw_attachment()
        {
            string[] keys = new[] { "块名", "位置" };
            StringPair sp = new StringPair(keys, new[] { "附件", gx });
            StringTable curTable = sourceContent ^ sp;
            // Terminals and waterproof plugs are excluded from the attachment labels.
            curTable.RemoveAll(p => (p.Keys.Contains("名称") && p["名称"] == "端子"));
            curTable.RemoveAll(p => (p.Keys.Contains("名称") && p["名称"] == "防水栓"));
            if (curTable.Count() > 0)
            {
                //遍历表
                for (int i = 0; i < curTable.Count(); i++)
                {
                    // Each attachment sits 4 units below the previous line; after the example
                    // connector label, the first attachment lands at (105,41).
                    curstartpoint = curstartpoint - new Vector2d(0, 4);
                    StringPair pair = curTable[i];
                    string strs = "";
                    if (pair.Keys.Contains("名称"))
                    {
                        // A row without 名称 still draws a text entity, with empty content.
                        strs = pair["名称"];
                        if (pair.Keys.Contains("供方编码") && pair["供方编码"] != "")
                        {
                            strs = strs + ":" + pair["供方编码"];
                        }
                    }
                    CadSimpleSkitch hd = new CadSimpleSkitch();
                    entitys.Add(hd.DrawText(strs, curstartpoint, curstartpoint, 2.5, 0.5, 'L'));//绘制文字
                    hd.Commit();
                }
            }
        }
        /// <summary>
        /// The connector label reads the bounding box of entitys, so the wires must be drawn and
        /// mirrored before it. Attachments follow the connector because they continue from
        /// curstartpoint, and scaling runs last, after every label has been added.
        /// </summary>
        public override void Draw()
        {
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            _draw_connector();
            _draw_attachment();
            _scale(basePoint, factor);
        }
    }
}
