/*
 * Builds the short-circuit group drawings for a wire harness and lays them out on the sheet.
 * Construction runs after the ShortGroupBase constructor, so it can read the inherited
 * sourceContent and wireContent. It collects the UL-gauge wire rows and asks the user to
 * window-select the cutting table (下线表). It then overwrites each wire's 裁线长度 with the table's 切断长.
 * ProcessShortCut draws every group through DrawOneGroup, records each drawn group in
 * allShortGroup and sets firstpoint, so it must run before Pack, which lays out the recorded
 * groups from that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 定制工艺图生成
    /// </summary>
    public class ShortGroupBaseTalvolor : ShortGroupBase
    {
        /// <summary>
        /// Handed unchanged to every ShortNodeTalvolor that DrawOneGroup creates.
        /// </summary>
        public WireColor colorDict { get; set; }
        public List<ShortGroupTalvolor> allShortGroup { get; set; }
        //UL线径表格
        public StringTable dwgdxData { get; set; }
        protected StringTable constructContent;
        protected StringTable shortConstruct;
        /// <summary>
        /// Title row chosen in the constructor: the first source row that has 车型 and either 线束名称 or
        /// 线束编码.
        /// </summary>
        protected StringPair _tilesContent;
        //下线表
        public StringTable xxfxContent { get; set; }

        /// <summary>
        /// Set by ProcessShortCut to the first group's position, then read and moved right by Pack
        /// for each packing area.
        /// </summary>
        Point3d firstpoint = new Point3d();

        public ShortGroupBaseTalvolor()
        {
            allShortGroup = new List<ShortGroupTalvolor>();
            _tilesContent =  sourceContent.Find(p => p.Keys.Contains("车型") && (p.Keys.Contains("线束名称") || p.Keys.Contains("线束编码")));
            dwgdxData = new StringTable();
            foreach (StringPair sp in sourceContent)
            {
                // Only rows of the 电线3-UL block with a non-empty UL线径 are kept, so wires without a
                // UL gauge have no row here.
                if(sp.Keys.Contains("块名") && sp["块名"] == "电线3-UL" && sp.Keys.Contains("UL线径") && sp["UL线径"] != "")
                {
                    List<string> wireInfo = new List<string>() { "线号", "线径", "UL线径" };
                    // The new row keeps only 线号, 线径 and UL线径, taken from the source row in that
                    // order; each node and each spin card looks up UL线径 by 线号.
                    StringPair dwg = new StringPair(wireInfo, sp ^ wireInfo);
                    dwgdxData.Add(dwg);
                }
            }

            try
            {
                // Prompts the user to select the table in the drawing; any failure becomes an
                // exception with a fixed message, so the object is not constructed.
                xxfxContent = TableProcess.ParseDrawingTable("\n请框选下线表");
            }
            catch (System.Exception)
            {
                throw new Exception("没有框选下线表");
            }
            //裁线长度值按下线表的切断长调整（修改电线表属性，不反映在独立表格）
            {
                string wireName = "";
                {
                    double sbfc = 0;//切断长
                    {
                        double jyl1 = 0;//加大余量1
                        {
                            double jyl2 = 0; //加大余量2
                            {
                                // A wire with no match in the cutting table gets the cut length 0.
                                StringTable findTable = new StringTable();
                                StringPair finds = new StringPair();
                                foreach (StringPair group in wireContent)
                                {
                                    // Reset for each wire, so one wire's cut length never carries
                                    // over to the next.
                                    sbfc = 0;
                                    //替换线束中的裁线长度
                                    if (group.Keys.Contains("线号") && group["线号"] != "")
                                    {
                                        wireName = group["线号"];
                                        // A wire's 线号 is matched against the 回路号 column, and only
                                        // the first matching row is used.
                                        findTable = xxfxContent ^ new StringPair(new List<string> { "回路号" }, new List<string> { wireName });
                                        if (findTable.Count() > 0)
                                        {
                                            finds = findTable[0];
                                            //切断长
                                            if (finds.Keys.Contains("切断长") && finds["切断长"] != "")
                                            {
                                                sbfc = Convert.ToDouble(finds["切断长"]);
                                            }
                                        }
                                    }
                                    //将裁线长度置为切断长
                                    if (group.Keys.Contains("裁线长度"))
                                    {
                                        // Remove then Add replaces the value; a wire whose row has
                                        // no 裁线长度 column is left unchanged. Example: 切断长 "1250"
                                        // gives "1250".
                                        group.Remove("裁线长度");
                                        group.Add("裁线长度", sbfc.ToString());
                                    }
                                    //取出加余量
                                    if (group.Keys.Contains("加余量1") && group["加余量1"] != "")
                                    {
                                        jyl1 = Convert.ToDouble(group["加余量1"]);
                                    }
                                    if (group.Keys.Contains("加余量2") && group["加余量2"] != "")
                                    {
                                        jyl2 = Convert.ToDouble(group["加余量2"]);
                                    }

                                } //foreach end
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a SpliceSpliter for the group, turns each row of group info into a node, then
        /// draws the group and moves it to middlePoint.
        /// </summary>
        protected override void DrawOneGroup(StringTable oneGroup, StringTable wireTable, Point3d middlePoint)
        {
            //生成短路组信息，并获得spliter
            SpliceSpliter spliter = new SpliceSpliter(wireTable, oneGroup);
            // The spliter needs sourceContent before _one_group_info runs, because that method
            // receives the spliter by ref.
            spliter.sourceContent = sourceContent;

            //绘制短路组
            List<List<string>> oneGroupInfo = _one_group_info(oneGroup, wireTable, middlePoint, ref spliter);
            ShortGroup sg = new ShortGroupTalvolor(wireTable);
            sg.spliter = spliter;
            //为短路组添加节点
            foreach (List<string> group in oneGroupInfo)
            {
                // Each node gets the same colour dictionary and UL-gauge rows, so colour and gauge
                // lookups match across all groups.
                ShortNode sn = new ShortNodeTalvolor(group.ToArray());
                ((ShortNodeTalvolor)sn).colorDict = colorDict;
                ((ShortNodeTalvolor)sn).dwgdxData = dwgdxData;
                sg.Add(sn);
            }
            // A group with no info rows is neither drawn nor recorded, so Pack never sees it.
            if (oneGroupInfo.Count() > 0)
            {
                sg.TryParent();
                sg.Draw();
                allShortGroup.Add((ShortGroupTalvolor)sg);
                // Shift runs after Draw and after the group is recorded, so the recorded group
                // refers to the moved drawing.
                sg.Shift(middlePoint);
            }
        }
        public override void ProcessShortCut()
        {
            List<StringTable> allOneGroup = _get_short_group();
            Point3d point = _get_point();
            // Pack starts its layout at this first group position.
            firstpoint = point;
            foreach (StringTable oneGroup in allOneGroup)
            {
                this.DrawOneGroup(oneGroup, this.wireContent, point);
                // Groups are placed 400 units apart along X. Example: the third group lands at the
                // start point plus 800.
                point += new Vector3d(400, 0, 0);
            }
        }
        /// <summary>
        /// 短路组打包
        /// </summary>
        public override void Pack()
        {
            List<List<ObjectId>> allpack = new List<List<ObjectId>>();
            foreach (ShortGroupTalvolor shortgroup in allShortGroup)
            {
                // Each group's entity list is one unit that is packed as a whole.
                allpack.Add(shortgroup.spentitys);
            }
            // Each pass opens a new packing area 300 units to the right. The loop ends only when
            // allpack is empty or when Pack returns false, which shows an alert and stops.
            while (allpack.Count > 0)
            {
                EntityPack ep = new EntityPack() { minShift = new Point2d(25, -3000000), maxShift = new Point2d(3000000, -20), vertShift = new Point2d(100, 0), insertPoint = new Point2d(firstpoint.X, firstpoint.Y) };
                if (!ep.Pack(allpack))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路组超出预设边界，请核查！");
                    return;
                }
                firstpoint += new Vector3d(300, 0, 0);
            }
        }
    }
}
