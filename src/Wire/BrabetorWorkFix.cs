/*
 * Prepares and draws the assembly card for one station. DrawTable builds a wire list and a
 * material list from the source rows and turns both into numbered attribute keys. It merges them
 * with the title data into one attribute pair and inserts a single card block; DrawConnector then
 * draws each connector below it, moving downward. For wires that belong to a short, the branch
 * length is the sum of the node-to-node lengths along the wire's route, from its connector up to
 * the first short point, each looked up through nodeDist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
namespace Wire
{
    public class BrabetorWorkFix : WorkFix
    {
        StringTable NodeDists;
        public BrabetorWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg){}
        /// <summary>
        /// Looks up the length between two nodes in the source rows that carry the node-length
        /// block name. The pair matches in either order, the first matching row is used, and its L
        /// value is parsed as a number. NodeDists is rebuilt on every call.
        /// </summary>
        public double nodeDist(string start, string end)
        {//计算两节点间的长度
        	NodeDists = new StringTable(sourceContent.FindAll(p=>p["块名"]=="节点长度"));
        	StringTable tabs=new StringTable(NodeDists.FindAll(p=>p["E1"]==start && p["E2"]==end ||p["E2"]==start && p["E1"]==end));
        	StringPair nod = tabs[0];
            return double.Parse( nod["L"]);
        }
        StringTable _prepare_wire_info()
        {	//1.获取分装图各根线的信息表
            // Wire rows are the rows with a wire-number key, and the ^ match on station keeps only
            // those of the current station.
            var connectorDescribs = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));      
            var temp = new StringPair();
            //选择当前工位的线
            temp.Add("工位", workCode);
            StringTable temp1 = connectorDescribs ^ temp;
            //XendList:记录当前工位所有线的线号
            List<string> XendList = new List<string>();
            foreach (StringPair sp in temp1)
            {
                XendList.Add(sp["线号"]);
            }
            XendList.Distinct();
            temp1 = new StringTable(temp1.Select(p => p.ToDictionary(k => k.Key, k => k.Value)).ToList());
            //2.获取分装图短路线的信息表
            List<string> ShortTerm = new List<string>();
            List<string> ShortWires = new List<string>();
            // Each short row lists its wires separated by '/', plus an optional overlap wire;
            // "W1/W2" with overlap "W5" gives W1, W2 and W5. The row's E1 node is where the short
            // sits.
            StringTable shortinfo = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            foreach (StringPair sp in shortinfo)
            {
                string shortWireCode = sp["短路线号"];
                List<string> shortWireCodes = shortWireCode.Split('/').ToList();
                foreach (string str in shortWireCodes)
                {
                    ShortWires.Add(str);
                }
                if (sp.Keys.Contains("搭接") && sp["搭接"] != "")
                {
                    ShortWires.Add(sp["搭接"]);
                }
                ShortTerm.Add(sp["E1"]);               
            }
            ShortTerm.RemoveAll(p => p =="");
            ShortTerm.Distinct();
            ShortWires.RemoveAll(p => p == "");
            ShortWires.Distinct();
            // Only the wires of this station that also take part in a short get a branch length.
            List<string> CurWorkshortWires = new List<string>();
            foreach (string str in XendList)
            {
                if (ShortWires.Contains(str))
                {
                    CurWorkshortWires.Add(str);
                }
            }
            CurWorkshortWires.Distinct();
            //3.工序大线的跟踪信息：计算到达短路位置之前的分支长度
            StringTable ShortWiresInfo = new StringTable(workwireContent.FindAll(p => CurWorkshortWires.Contains(p["线号"])));
            foreach (StringPair sp in ShortWiresInfo)
            {
                string curWireCode = sp["线号"];//当前线编号
                StringPair currconnector = new StringPair();//当前线末端连接器
                // The wire's connector row at this station supplies the position where the route
                // has to start.
                StringTable cursordata = temp1 ^ new StringPair(new string[] { "线号" }, new string[] { curWireCode });
                if (cursordata.Count > 0) currconnector = cursordata[0];
                string connectPosit = currconnector["位置"];
                List<string> Tractpath = sp["途径"].Split('-').ToList();
                List<string> curTractpath = Tractpath.ToList();
                // A route may be written from either end, so reversing it makes the walk begin at
                // the connector.
                if (curTractpath[0] != connectPosit) curTractpath.Reverse(); 
                bool legel = true;//合法标志，该变量控制当前线是否已经达到了短路位置，按照逻辑，如果已经到达短路位置，则剩下的工作站应该删除掉
                List<string> reCurTractpath = new List<string>();//达到短路位置之前的工作站
                // Nodes are kept up to and including the first short point, so route A-B-C-D with
                // the short at C keeps A, B and C.
                foreach (string current in curTractpath)
                {
                    if (legel) reCurTractpath.Add(current); 
                    if (ShortTerm.Contains(current))
                    {
                        legel = false; //如果达到短路位置，剩下的工作站应该删除掉
                    }
                }
                double _DIST = 0;
                // Adds up adjacent segments: A, B, C gives nodeDist(A,B) + nodeDist(B,C), and a
                // route of a single node gives 0.
                for (int i = 0; i < reCurTractpath.Count - 1; i++)
                {
                    _DIST += nodeDist(reCurTractpath[i], reCurTractpath[i + 1]);
                }
                sp.Add("分支长度", _DIST.ToString());
            }
            // Each row is cut down to the columns the card displays.
            var AllWire = new StringTable(temp1.Select(p => p * new string[] { "序号", "线号", "线种", "线径", "颜色", "分支长度", "对应簧片" }).ToList());
            StringTable offsetWire = new StringTable();
            int start = 0;
            foreach (StringPair sp in AllWire)
            {
                start++;
                // A row without a sequence number gets its place in the list, counting from 1.
                if (!sp.Keys.Contains("序号")) sp.Add("序号", start.ToString());
                if (sp["线号"] != "")
                {
                    var cwname = sp["线号"];
                    StringTable tempTable = ShortWiresInfo ^ new StringPair(new string[] { "线号" }, new string[] { cwname });
                    if (tempTable.Count > 0)
                    {
                        StringPair WireShortBelong = tempTable[0];
                        sp.Add("分支长度", WireShortBelong["分支长度"]);
                    }
                }
                var addInfo = new StringPair();
                // Each key gets the row number appended so that all rows fit into one attribute
                // pair; key 线号 of row 2 becomes 线号2.
                foreach (string str in sp.Keys)
                {
                    addInfo.Add(str + start.ToString(), sp[str]);
                }
                offsetWire.Add(addInfo);
            }
            return offsetWire;
        }
        StringTable _prepare_mat_info()
        {//2.准备当前工序卡物料信息

            //2.1获取当前工位所有连接器的位置信息
            StringTable posits = new StringTable(sourceContent.FindAll(p => p["块名"] == "连接器" || p["块名"] == "虚拟连接器"));
            posits = posits ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            List<string> connBelong = new List<string>();
            foreach (StringPair sp in posits)
            {
                if (sp.Keys.Contains("位置")) connBelong.Add(sp["位置"]);
            }
            connBelong.Distinct();
            //2.2获取这些位置上除连接器和线以外的物料信息
            StringTable conns = new StringTable();
            foreach (StringPair sp in sourceContent)
            {
                if (sp.Keys.Contains("位置") && connBelong.Contains(sp["位置"])) conns.Add(sp);
            }
            conns.RemoveAll(p => p["块名"] == "连接器");
            conns.RemoveAll(p => p["块名"] == "虚拟连接器");
            conns.RemoveAll(p => p.Keys.Contains("线号"));                 //删除所有线的信息
            StringTable temptable = new StringTable();
            // Each row from the / split by name, code and supplier code is matched back against
            // conns with ^, and the quantities of the matching rows are totalled into 汇总.
            StringTable jointconns = conns / new string[] { "名称", "编码", "供方编码"}.ToList(); //提取名称、编码作为共用项
            foreach (StringPair sp in jointconns)
            {
                StringTable stemptable = conns ^ sp;
                // A missing, empty or non-numeric quantity counts as 1; "2.5" counts as 2.5.
                double summer = stemptable.Sum(p=>{if (p.Keys.Contains("数量")&&!string.IsNullOrEmpty(p["数量"])) {string st=p["数量"];bool isValid = double.TryParse(st, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double qty);if (isValid) {return qty;}else{return 1;};}else{return 1;}});
                sp.Add("汇总", summer.ToString());
                temptable.Add(sp);
            }
            StringTable offsetMat = new StringTable();//工序卡的物料清单
            int start = 0;
            foreach (StringPair sp in temptable)
            {
                start++;
                // A missing sequence number defaults to the row number, and a missing unit
                // defaults to PCS.
                if (!sp.Keys.Contains("序号")) sp.Add("序号", start.ToString());
                if (!sp.Keys.Contains("单位")) sp.Add("单位", "PCS");
                StringPair addInfo = new StringPair();
                foreach (string str in sp.Keys)
                {
                    if (str == "序号")
                    {
                        // Material rows get keys 序号A1, 序号A2 and so on, while wire rows use 序号1,
                        // 序号2.
                        addInfo.Add(str + "A" + start.ToString(), sp[str]); //避免与线部分序号冲突
                    }
                    else addInfo.Add(str + start.ToString(), sp[str]);
                }
                offsetMat.Add(addInfo);
            }
            return offsetMat;
        }
        protected override void DrawTable()
        {
            List<ObjectId> curfix = new List<ObjectId>();
            StringTable partWireFixTable = _prepare_wire_info();
            StringTable partConnFixTable = _prepare_mat_info(); //当前工序下的物料信息
            // Each key is removed and then added again, so the card's own block name, a zero
            // insertion point and today's date replace the title values.
            StringPair y = new StringPair(tilesContent); //标题栏信息，拷贝源表
            y.Add("工位", workCode);
            y.Add("总页", totalPage.ToString());    //添加工艺卡对应的头尾信息           
            y.Add("页码", currentPage.ToString());
            y.Remove("块名");
            y.Remove("插入点X");
            y.Remove("插入点Y");
            y.Add("块名", "山东时风分装图");
            y.Add("插入点X", "0.0");
            y.Add("插入点Y", "0.0");
            y.Remove("拟制日期");
            y.Add("拟制日期", DateTime.Now.ToString("yyyy-MM-dd"));
            StringTable temp0 = partWireFixTable + partConnFixTable;
            temp0.Add(y);
            // Folds every row into one pair with +, which gives the single attribute set used to
            // insert the card block.
            StringPair info = temp0.Aggregate((p, n) => n = n + p);
            ObjectId insertWorkFixId = AttribBlock.InsertBlock(info, startPoint); //插入块
            curfix.Add(insertWorkFixId);
            workfixlist.Add(curfix);
            // Connectors drawn after the card start 400 units below the current point.
            this._current_insert_point = this._current_insert_point - new Vector3d(0, 400, 0);
        }
        protected override void DrawConnector(string posit)

        {
            ConnectorFix cf = new BrabetorConnectorFix(this.workCode, posit, sourceContent, tilesContent, this._current_insert_point, this.allDwg);
            if (this.colorDict != null) cf.colorDict = this.colorDict;
            cf.curys = this.curys;
            cf.Draw();
            List<ObjectId> thispose = cf.entitys;
            this.workfixlist.Add(thispose);
            // The next connector starts 20 units below this one's lowest corner, so the connectors
            // go down the sheet one after another.
            this._current_insert_point = cf.MinCorner() - new Vector3d(0, 20, 0);
        }
    }
}
