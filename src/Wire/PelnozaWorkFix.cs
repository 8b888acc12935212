/*
 * Draws the frame and the list of materials for one work code, then the connectors at each
 * position. _prepare_mat_info finds the positions of this work code's connectors and gathers the
 * non-wire rows at those positions. It groups them by 名称 and 编码, totals their quantities and
 * numbers them. DrawTable spreads that list over stacked frames of 16 rows each and sets
 * _current_insert_point. DrawConnector starts drawing at that point and moves it down after each
 * connector, so connectors stack without overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Point = Autodesk.AutoCAD.Geometry.Point3d;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 预装工位类
    /// </summary>
    public class PelnozaWorkFix : WorkFix
    {
        public List<Point2d> interpoint = new List<Point2d>();

        public PelnozaWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {

        }
        //通过 工位装配信息表  与  物料属性表 准备 物料清单分框.
        StringTable _prepare_mat_info()
        {
            // Only rows whose 块名 is 连接器 or 虚拟连接器 are used to decide which positions belong to this
            // work code. Every row must have a 块名 key here.
            StringTable temp = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            temp = temp ^ new StringPair(new string[] { "工位" }, new string[] { workCode });

            //暂存：此pdf涉及到的位置
            List<string> locations = new List<string>();
            foreach (StringPair item in temp)
            {
                if (item.Keys.Contains("位置"))
                    locations.Add(item["位置"]);
            }
            locations.Distinct();

            //查连接器沿线Table，位置属于此资料的各位置而来。
            StringTable _wires = new StringTable();
            foreach (StringPair item in sourceContent)
            {
                if (item.Keys.Contains("位置") && locations.Contains(item["位置"]))
                    _wires.Add(item);
            }
            // Rows with a 线号 key are wires and are left out. Terminal (端子) and seal (防水栓)
            // attachments are also dropped from the material list.
            _wires.RemoveAll(p => p.Keys.Contains("线号"));
            _wires.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "端子");
            _wires.RemoveAll(p => p["块名"] == "附件" && p.Keys.Contains("名称") && p["名称"] == "防水栓");

            if (_wires.Count() > 0)
                _wires.Sort((p, q) => string.Compare(p.Keys.Contains("名称") ? p["名称"] : "", q.Keys.Contains("名称") ? q["名称"] : ""));

            StringTable mat = new StringTable();

            // One row per distinct 名称 and 编码 pair comes from the / operator. Each of those rows is
            // then filled in from the rows it matches.
            StringTable uniq = _wires / (new string[] { "名称", "编码" }).ToList();
            foreach (StringPair item in uniq)
            {
                StringTable parts = _wires ^ item;
                // A missing, empty or unreadable 数量 counts as 1. Parsing allows only a decimal
                // point in invariant culture, so "2", "" and "1.5" add up to 4.5, while "-1"
                // counts as 1.
                double sum = parts.Sum(st => { if (st.Keys.Contains("数量") && (!string.IsNullOrEmpty(st["数量"])))
                    {
                        string tempstr = st["数量"];
                        double qty;
                        if (double.TryParse(tempstr, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out qty))
                          return qty;
                     return 1; }
                    return 1; });
                item.Add("汇总", sum.ToString());

                string memo = "";
                // The remark comes from the last non-empty 备注 among all rows with the same 编码,
                // whatever their 名称.
                StringTable meno = _wires ^ (new StringPair(new string[] { "编码" }, new string[] { item["编码"] }));
                if (meno.Count() > 0)
                {
                    foreach (StringPair item1 in meno)
                    {
                        if (item1.Keys.Contains("备注") && item1["备注"] != "")
                            memo = item1["备注"];
                    }
                }
                item.Add("备注", memo);

                mat.Add(item);
            }



            StringTable tt = new StringTable();
            int i = 0;
            //给分组编号
            foreach (StringPair item in mat)
            {
                i++;

                // A 序号 already in the row is kept; otherwise the row's place in the list, counted
                // from 1, is used.
                if (!item.Keys.Contains("序号"))
                    item.Add("序号", i.ToString());
                tt.Add(item);
            }

            return tt;
        }

  

        //绘制外框，通过工位页码状况判断   按页绘制   
        protected override void DrawTable()
        {
            // The frame's attributes are the title fields plus 工位, with 总页 and 页码 replaced by this
            // view's values.
            StringTable table = _prepare_mat_info();
            StringPair ss = new StringPair(tilesContent);
            ss.Add("工位", workCode);
            if (ss.Keys.Contains("总页"))
                ss.Remove("总页");

            ss.Add("总页", totalPage.ToString());
            if (ss.Keys.Contains("页码"))
                ss.Remove("页码");
            ss.Add("页码", currentPage.ToString());

            List<StringTable> tempList = new List<StringTable>();
            int temp = 0;
            StringTable ptr = null;

            //* * * 通过物料清单表 与  当前外框图框物料个数控制 外框与清单的数量、页码 * * * *
            foreach (StringPair item in table)
            {
                //16个放1个tempList
                if (temp % 16 == 0)
                {
                    // Every 16 rows start a new frame; 35 rows give frames of 16, 16 and 3.
                    ptr = new StringTable();
                    ptr.Add(item);
                    tempList.Add(ptr);
                }
                else
                {
                    ptr.Add(item);
                }
                temp++;
            }
            Dictionary<int, Point3d> DowngBlockPointPosition = new Dictionary<int, Point3d>();
            //* * * 准备好属性块，通过循环 插入N个 * * * *
            if (tempList.Count > 0)
            {
                for (int i = 0; i < tempList.Count; i++)
                {
                    // Only the first frame's position is read later; it becomes the anchor for the
                    // connectors.
                    DowngBlockPointPosition.Add(i, startPoint);
                    ss.Remove("块名");
                    ss.Remove("插入点X");
                    ss.Remove("插入点Y");
                    ss.Add("块名", "万润预装外框");
                    ss.Add("插入点X", "0.0");
                    ss.Add("插入点Y", "0.0");
                    StringTable mytable = new StringTable();
                    int seq = 0;
                    if (i < tempList.Count)
                    {
                        foreach (StringPair item in tempList[i])
                        {
                            seq++;
                            StringPair ptr1 = new StringPair();
                            foreach (string key in item.Keys)
                            {
                                // Each key gets the row's 1-based place in its frame added to it,
                                // so the third row's 名称 becomes 名称3. This lets the rows of one
                                // frame be merged into one attribute set.
                                ptr1.Add(key + seq.ToString(), item[key]);
                            }
                            mytable.Add(ptr1);
                        }
                    }
                    StringTable xx = mytable;
                    xx.Add(ss);
                    // Merges the numbered rows and the frame fields into one pair, which is passed
                    // to InsertBlock.
                    StringPair s = xx.Aggregate((p, n) => n = n + p);

                    //对预装图外部框插入
                    AttribBlock.InsertBlock(s, startPoint);
                    //偏移230
                    startPoint += new Vector3d(0, 230, 0);
                }

                // Connectors start 30 right of and 230 below the first frame's point; from (0,0)
                // that is (30,-230). The further frames are stacked 230 upward each.
                _current_insert_point = DowngBlockPointPosition[0] - new Vector3d(-30, 230, 0);
            }
            //解决当组件为空的时候预装图不绘制问题
            else
            {
                // An empty material list still gets one frame, so the connectors have an anchor.
                StringTable mytable = new StringTable();
                ss.Remove("块名");
                ss.Remove("插入点X");
                ss.Remove("插入点Y");
                ss.Add("块名", "万润预装外框");
                ss.Add("插入点X", "0.0");
                ss.Add("插入点Y", "0.0");
                mytable.Add(ss);

                //对预装图外部框插入
                StringPair s = mytable.Aggregate((p, n) => n = n + p);
                AttribBlock.InsertBlock(s, startPoint);
                // Uses the same offset from the single frame as the filled case.
                _current_insert_point = startPoint - new Vector3d(-30, 230, 0);
            }
        }

        //绘制连接器图块（对应于 预装图外部框左上角的连接信息表）
        protected override void DrawConnector(string posit)
        {
            // The text lines for the connector are the position, then the connector's name and
            // code, then each attachment's name and code.
            List<string> infos = new List<string>();
            if (posit != "")
                infos.Add(posit);

            string code = "";
            // Connector rows come before virtual connector rows, so a real connector at this
            // position wins.
            StringTable ss = (sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", posit })) + 
                (sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit }))
                ;
            if (ss.Count() > 0)
            {
                if (ss[0].Keys.Contains("编码") && ss[0]["编码"] != "")
                {
                    code = ss[0]["编码"];
                    if (ss[0].Keys.Contains("名称") && ss[0]["名称"] != "")
                        infos.Add(ss[0]["名称"] + ":" + code);
                    else
                        infos.Add("护套:" + code);
                }
            }
            StringPair query = new StringPair(new string[] { "块名", "位置" }, new string[] { "附件", posit });
            StringTable table = sourceContent ^ query;
            if (table.Count() > 0)
            {
                for (int i = 0; i < table.Count(); i++)
                {
                    StringPair temp = table[i];
                    // Attachments missing either 编码 or 名称 are left out of the text.
                    if (temp.Keys.Contains("编码") && temp["编码"] != "" &&
                        temp.Keys.Contains("名称") && temp["名称"] != "")
                    {
                        infos.Add(temp["名称"] + ":" + temp["编码"]);
                    }
                }
            }

            //* * * 图块插入 * * *
            ConnectorFix mytemp = new PelnozaConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
                mytemp.colorDict = colorDict;
            //增加预装图状元信息
            mytemp.curys = curys;
            mytemp.curyztx = curyztx;
            mytemp.ljqtable = this.ljqtable;
            (((PelnozaConnectorFix)(mytemp))).connectorCode = code;
             (((PelnozaConnectorFix)(mytemp))).allinfors= infos;

            mytemp.Draw();//绘制当前连接器
            // The next connector starts 20 below the lowest point of this one. A connector that
            // drew nothing leaves the insert point where it was.
            if (mytemp.entitys.Count() > 0)
            {
                //取出当前连接器下的图元最下一侧的位置，以便接下来的连接器能紧接着绘制，以不至于重叠版面。
                _current_insert_point = mytemp.MinCorner() - new Vector3d(0, 20, 0);
            }
        }
        protected override void pack()
        {

        }

    }
}
