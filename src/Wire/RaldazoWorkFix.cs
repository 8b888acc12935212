/*
 * Draws the pre-assembly pages for each work station. RaldazoPreFix.Draw creates one
 * RaldazoWorkFix per work code, each placed 500 units further along X and given the colour
 * dictionary, curys and page numbers. DrawTable inserts the title frame for a station and moves
 * the shared cursor _current_insert_point down. DrawConnector draws one RaldazoConnectorFix at
 * that cursor and moves the cursor below it. Every drawn group of ids is appended to workfixlist.
 * Two private helpers turn sourceContent into wire and material tables whose keys are suffixed
 * with row numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
namespace Wire
{
    public class RaldazoWorkFix : WorkFix
    {
        public RaldazoWorkFix(string WorkCode, Fenbevia.StringTable SourceContent, Fenbevia.StringPair TilesContent,Point3d StartPoint,List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }
        /// <summary>
        /// 线束信息表
        /// </summary>
        /// <returns></returns>
        private Fenbevia.StringTable _prepare_wire_info()
        {
            //工位的行
            Fenbevia.StringTable wireInfo = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            Fenbevia.StringPair Keys = new Fenbevia.StringPair();
            Keys.Add("工位", workCode);
            wireInfo=wireInfo^Keys;
            #region 处理E1
            // Maps each short-circuit wire number to the "E1" of its row. "短路线号" is split on '/'
            // and the row's "搭接" value is appended when present. For "A/B/" with 搭接 "C", the empty
            // piece is dropped and A, B and C all map to that row's E1. If a number repeats, the
            // first row seen wins.
            Fenbevia.StringTable shortWireEnd1 = new Fenbevia.StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            Fenbevia.StringPair shortWires = new Fenbevia.StringPair();
            foreach (Fenbevia.StringPair p in shortWireEnd1)
            {
                string temp=p["短路线号"];
                List<string> sublist = temp.Split('/').ToList();
                if (p.Keys.Contains("搭接"))
                {
                    sublist.Add(p["搭接"]);
                }
                sublist.RemoveAll(t=>t=="");
                string end1 = p["E1"];
                foreach (string sub in sublist)
                {
                    if (!shortWires.Keys.Contains(sub))
                        shortWires.Add(sub, end1);
                }
            }
            // Copies each row into a new dictionary before the next step adds E1 to rows.
            wireInfo = new Fenbevia.StringTable(wireInfo.Select(p => p.Select(q=>q).ToDictionary(k=>k.Key,k=>k.Value)).ToList());
            wireInfo = new Fenbevia.StringTable(wireInfo.Select(p =>
                {
                    // Fills E1 only for rows that lack one and whose 线号 is in the short-circuit
                    // map; an E1 the row already has is kept.
                    if (!p.Keys.Contains("E1") && shortWires.Keys.Contains(p["线号"]))
                    {
                        p.Add("E1", shortWires[p["线号"]]);
                        return p;
                    }
                    return p;
                }).ToList());
            #endregion
            #region 添加序号并重新调整并确定这种结构真的存在
            Fenbevia.StringTable temptable = new Fenbevia.StringTable(wireInfo.Select(p => p * (new string[] { "序号", "线号", "线种", "线径", "颜色", "E1" })).ToList());
            Fenbevia.StringTable rettable = new Fenbevia.StringTable();
            // Numbers rows from 1. 序号 is added only if absent, but every key is suffixed with the
            // running count, so the second row's "线号" becomes "线号2" even when its own 序号 differs.
            int eachNum = 0;
            foreach (Fenbevia.StringPair p in temptable)
            {
                eachNum++;
                if(!p.Keys.Contains("序号"))
                    p.Add("序号", eachNum.ToString());
                Fenbevia.StringPair temp = new Fenbevia.StringPair();
                foreach (string key in p.Keys)
                {
                    temp.Add(key + eachNum.ToString(), p[key]);
                }
                rettable.Add(temp);
            }
            return rettable;
            #endregion
        }
        
        private Fenbevia.StringTable _prepare_mat_info()
        {
            //1、料单筛选工位数据
            Fenbevia.StringTable tempInfo = new Fenbevia.StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            tempInfo = tempInfo ^ (new Fenbevia.StringPair(new string[] { "工位" }, new string[] { workCode }));
            //2、获取所有的位置
            List<string> posits = new List<string>();
            foreach (Fenbevia.StringPair pos in tempInfo)
            {
                if (pos.Keys.Contains("位置"))
                {
                    posits.Add(pos["位置"]);
                }
            }
            //3、筛选这些位置下所有的信息
            Fenbevia.StringTable matInfo = new Fenbevia.StringTable();
            // Collects every source row at those positions. Rows of the connectors themselves and
            // rows with a wire number are then removed, which leaves the part rows. Repeated
            // positions do no harm because only Contains is checked.
            foreach (Fenbevia.StringPair infos in sourceContent)
            {
                if (infos.Keys.Contains("位置") && posits.Contains(infos["位置"]))
                {
                    matInfo.Add(infos);
                }
            }
            matInfo.RemoveAll(p => p["块名"] == "连接器");
            matInfo.RemoveAll(p => p["块名"] == "虚拟连接器");
            matInfo.RemoveAll(p => p.Keys.Contains("线号"));
            Fenbevia.StringTable matInfo1 = new Fenbevia.StringTable();
            // For each pair that the / operator gives over name, code and supplier, sums the
            // quantities of the matching rows and stores the total under "汇总".
            Fenbevia.StringTable sets = matInfo / new List<string>() {  "名称","编码","供应商"};
            foreach (Fenbevia.StringPair set in sets)
            {
                Fenbevia.StringTable tatStrs = matInfo ^ set;
                double num = tatStrs.Sum(p =>
                    {
                        // A missing, empty or non-numeric quantity counts as 1. So a group of "2",
                        // "" and "1.5" sums to 2 + 1 + 1.5 = 4.5.
                        if (p.Keys.Contains("数量")&&!string.IsNullOrEmpty(p["数量"]))
                        {
                            string temp=p["数量"];
                            // AllowDecimalPoint permits no sign, thousands separator or
                            // surrounding spaces, so "-2", "1,000" and " 2" all fail to parse and
                            // count as 1.
                            bool bol=double.TryParse(temp, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);
                            if (bol)
                            {
                                // TryParse has already read the string as a double, so a very long
                                // run of digits does not overflow int-sized expectations.
                                return qty;
                            }
                            else {
                                    return 1;
                            }
                        }
                        return 1;
                    });
                    set.Add("汇总", num.ToString());
                    matInfo1.Add(set);
            }
            Fenbevia.StringTable rettable = new Fenbevia.StringTable();
            int eachNum = 0;
            // Uses the same row numbering and key suffixing as the wire table, so the third
            // group's "汇总" becomes "汇总3".
            foreach (Fenbevia.StringPair p in matInfo1)
            {
                eachNum++;
                if (!p.Keys.Contains("序号"))
                    p.Add("序号", eachNum.ToString());
                Fenbevia.StringPair temp = new Fenbevia.StringPair();
                foreach (string key in p.Keys)
                {
                    temp.Add(key + eachNum.ToString(), p[key]);
                }
                rettable.Add(temp);
            }

            return rettable;
        }
        protected override void DrawTable()
        {
            //填充成和3D软件需要一样的
            List<ObjectId> work = new List<ObjectId>();
            // Copies the title attributes and sets 工位, 总页 and 页码, removing any earlier values
            // first so each key is added once. The frame's own insertion-point attributes are
            // fixed at 0.0, while the block itself is inserted at startPoint.
            Fenbevia.StringPair tiles = new Fenbevia.StringPair(tilesContent);
            tiles.Add("工位", workCode);
            if (tiles.Keys.Contains("总页"))
                tiles.Remove("总页");
            tiles.Add("总页", totalPage.ToString());
            if (tiles.Keys.Contains("页码"))
                tiles.Remove("页码");
            tiles.Add("页码", currentPage.ToString());
            tiles.Remove("块名");
            tiles.Remove("插入点X");
            tiles.Remove("插入点Y");
            tiles.Add("块名", "鄞州恒通预装外框");
            tiles.Add("插入点X","0.0");
            tiles.Add("插入点Y", "0.0");
            Fenbevia.StringTable table = new Fenbevia.StringTable();
            table.Add(tiles);
            // The table holds a single pair, and LINQ's Aggregate returns a lone element without
            // calling the lambda, so alltiles is tiles.
            Fenbevia.StringPair alltiles = table.Aggregate((p, n) => n + p);
            ObjectId id = Fenbevia.AttribBlock.InsertBlock(alltiles, startPoint);
            work.Add(id);
            workfixlist.Add(work);
            // Moves the cursor 100 units down so the first connector is drawn below the frame.
            _current_insert_point -= new Vector3d(0, 100, 0);
        }

        protected override void DrawConnector(string posit)
        {
            ConnectorFix connectorFix = new RaldazoConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                connectorFix.colorDict = colorDict;
            }
            connectorFix.curys = curys;
            connectorFix.Draw();
            List<ObjectId> work=connectorFix.entitys;

            workfixlist.Add(work);

            Point3d temp=connectorFix.MinCorner();
            // Keeps X and sets Y to 20 below the connector's lowest corner. With the cursor at
            // (0,-100) and a connector reaching down to Y=-180, the next connector starts at
            // (0,-200).
            _current_insert_point = new Point3d(_current_insert_point.X, temp.Y, 0.0) - new Vector3d(0, 20, 0);
        }

    }




    public class RaldazoPreFix : PreFix
    {
        public override void Draw()
        {
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 500.0;
            int num = 0;
            foreach (string vartemp in workCodes)
            {
                num++;
                WorkFix wFix = new RaldazoWorkFix(vartemp, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    wFix.colorDict = colorDict;
                }
                wFix.curys = curys;
                // Pages are numbered from 1 in workCodes order, so the third of five codes gets
                // page 3 of 5 and is drawn 1000 units right of the start point.
                wFix.totalPage = workCodes.Count;
                wFix.currentPage = num;

                wFix.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);

            }
        }
    }
}
