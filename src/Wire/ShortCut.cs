/*
 * Builds a schematic card for one short-circuit point in AutoCAD, working from the point's block
 * attributes (shortDescrib) and the wiring table (wireContent). Draw is the entry point. It first
 * sorts the point's wires into a left and a right list, using the hole position, the explicit
 * left/right wire lists or each wire's route. It then applies fold-back swaps and derives an
 * optional pair of bypass wires from an overlap wire. Next, the geometry helpers compute polylines
 * and text anchors for every wire slot around a central rectangle, and each draw step adds
 * ObjectIds to one shared list. Pack wraps that list in a frame block. The side lists, _leftNode
 * and _byPassed are shared state, so the split must run before the bypass and the bypass before
 * any geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 归总短路点的插入坐标，线束列表，和图块属性
    /// </summary>
    public class ShortCut :Archtec
    {
        #region 数据成员
        /// <summary>
        /// Filled only by the route-based split in _short_left_right_wire with the neighbouring
        /// stop chosen as the left side; _by_pass_wire compares overlap-route neighbours against it
        /// to decide which way is left.
        /// </summary>
        public string _leftNode;
        /// <summary>
        /// Neighbouring stop chosen as the right side by the route-based split; it is set only when
        /// two distinct neighbours were found.
        /// </summary>
        public string _rightNode;
        /// <summary>
        /// 左侧的线束属性表
        /// </summary>
        protected StringTable _leftWire;
        /// <summary>
        /// 右侧的线束属性表，按到短路点的顺序排列
        /// </summary>
        protected StringTable _rightWire;

        /// <summary>
        /// 左侧旁路线属性
        /// </summary>
        public StringPair _leftByPass;
        /// <summary>
        /// 右侧旁路线属性
        /// </summary>
        public StringPair _rightByPass;
        /// <summary>
        /// 是否有旁路线，必须配对，否则没有
        /// </summary>
        protected bool _byPassed;
        /// <summary>
        /// 本短路块具有的线束,已配对，按从回折到非回，上到下排序
        /// </summary>
        public StringTable wireContent { get; set; }
        /// <summary>
        /// 本短路块具有的线束
        /// </summary>
        public StringTable sourceContent { get; set; }
        /// <summary>
        /// 线束的端子信息
        /// </summary>
        public StringTable wireEnds { get; set; }
        /// <summary>
        /// 无名块中提供的属性
        /// </summary>
        public StringPair shortDescrib { get; set; }
        /// <summary>
        /// 曾用名，无名快的属性
        /// </summary>
        public StringPair tilesContent { get; set; }
        /// <summary>
        /// 本地的端子编码信息表
        /// </summary>
        public StringTable dwgterminalData { get; set; }
        /// <summary>
        /// 本地的分支编码信息表
        /// </summary>
        public StringTable dwgfssData { get; set; }

        /// <summary>
        /// CadSimpleSkitch的文字颜色
        /// </summary>
        public int textcolor { get; set; }
        /// <summary>
        /// CadSimpleSkitch的文字高度
        /// </summary>
        public double textheight { get; set; }
        /// <summary>
        /// CadSimpleSkitch的文字宽高比
        /// </summary>
        public double textwidth { get; set; }
        /// <summary>
        /// CadSimpleSkitch的线颜色
        /// </summary>
        public int linecolor { get; set; }

        /// <summary>
        /// 短路块的当前短路个数
        /// </summary>
        public int curshortnum;
        /// <summary>
        /// 本短路块的当前类别
        /// </summary>
        public string curleibie;
        public List<string> WiresSign;
        public StringTable WiresFlag;
        #region 几何参数
        /// <summary>
        /// 中心矩形的中点坐标
        /// </summary>
        protected Point2d _center = new Point2d(0, 0);
        /// <summary>
        /// Insertion point of the card; every geometry helper offsets from it, and Pack uses it as
        /// the frame insert point, so set it before calling Draw.
        /// </summary>
        public Point2d center
        {
            get
            {
                return _center;
            }
            set
            {
                _center = value;
            }
        }
        /// <summary>
        /// 中心矩形的范围
        /// </summary>
        protected Point2d _recSize;
        /// <summary>
        /// 倾斜线的倾斜幅度，向X正轴方向的值
        /// </summary>
        protected double _slopWide;
        /// <summary>
        /// 倾斜线的倾斜高度，向Y正轴方向的值
        /// </summary>
        protected double _slopInter;
        /// <summary>
        /// 倾斜线的向外延伸幅度，向X正轴方向的值
        /// </summary>
        protected double _horExt;
        #endregion
        #region cad实体列表
        /// <summary>
        /// 产生的Cad实体对象
        /// </summary>  
        protected List<ObjectId> _short_ents = new List<ObjectId>();

        /// <summary>
        /// Exposes the same list that every draw step appends to; assigning a new list redirects
        /// later drawing and what Pack wraps.
        /// </summary>
        public List<ObjectId> entitys
        {
            get
            {
                return _short_ents;
            }
            set
            {
                _short_ents = value;
            }
        }
        /// <summary>
        /// Editor of the document that was active at construction, used to echo lookup errors to
        /// the command line alongside alert dialogs.
        /// </summary>
        protected Editor ed;
        #endregion
        #endregion
        #region 构造函数
        /// <summary>
        /// Initialises every table to empty and sets the drawing defaults, so a fresh instance can
        /// be filled with shortDescrib and wireContent before Draw.
        /// </summary>
        public ShortCut()
        {
            WiresSign = new List<string>();
            WiresFlag = new StringTable();

            // Virtual call from the constructor: a subclass override runs here, before the
            // subclass's own constructor body, and it must set the geometry fields itself.
            _prepare_geo_param();
            wireContent = new StringTable();
            sourceContent = new StringTable();
            wireEnds = new StringTable();
            shortDescrib = new StringPair();
            curleibie = "";
            tilesContent = new StringPair();
            // Construction needs an open active document, because the Editor is taken from it
            // here.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            dwgterminalData = new StringTable();
            dwgfssData = new StringTable();
            #region 设置文字参数默认值
            // Default text and line settings that create_css copies into every sketch; the values
            // can be changed after construction.
            textcolor = 0;
            textheight = 2.5;
            textwidth = 0.8;
            linecolor = 0;

            #endregion
            // Only an exact ShortCut instance calls loadConfig here; subclasses do not reach it
            // from this constructor.
            if (this.GetType() == typeof(ShortCut))
            {
                this.loadConfig();
            }
        }
        /// <summary>
        /// Makes a fresh sketch carrying this card's colour and text settings; each draw method
        /// takes its own sketch and commits it after adding entities.
        /// </summary>
        public virtual CadSimpleSkitch create_css()
        {
            CadSimpleSkitch ret = new CadSimpleSkitch();
            ret.textcolor = this.textcolor;
            ret.textheight = this.textheight;
            ret.textwidth = this.textwidth;
            ret.linecolor = this.linecolor;
            return ret;
        }
        
        #endregion

        #region 短路线处理
        /// <summary>
        /// 根据短路线属性分解出的短路线列表
        /// </summary>
        /// <param name="shortCut">无名图块的属性表</param>
        /// <returns>所有的短路线号放在一个列表里</returns>
        List<string> _short_get_wire(StringPair shortCut)
        {
            // Splitting on "/" keeps empty segments, e.g. "1/2//3" gives "1","2","","3", so both
            // callers filter out empty entries before looking anything up.
            List<string> wire_seg = Regex.Split(shortCut["短路线号"], "/").ToList();
            return wire_seg;

        }
        /// <summary>
        /// 短路点标注了孔位时，所有短路线都放到左侧，
        /// 并按短路点的位置与孔位确定每根线另一端的位置与孔位
        /// </summary>
        /// <param name="_leftWire"></param>
        /// <param name="_rightWire"></param>
        /// <returns>true：已按孔位处理;false：没有孔位，未处理</returns>
        protected bool _merge_left_right_wire(ref StringTable _leftWire, ref StringTable _rightWire)
        {
            // The presence of a "孔位" key in the short-point attributes selects this branch; every
            // wire then goes to the left list and _rightWire is left untouched.
            if (shortDescrib.Keys.Contains("孔位"))
            {
                List<string> wire_seg = _short_get_wire(shortDescrib);
                List<string> _working_list = new List<string>();
                foreach (string item in wire_seg)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        _working_list.Add(item);
                    }
                }
                foreach (string short_wire in _working_list)
                {
                    StringPair sp = new StringPair();
                    // Looks the wire up in the wiring table by "线号"; only the first matching row
                    // is used, and no match leaves sp as an empty pair, which leads to the alert
                    // below.
                    StringTable result = this.wireContent ^ new StringPair(new string[] { "线号" }, new string[] { short_wire });
                    if (result.Count() > 0)
                    {
                        sp = result[0];
                    }
                    if (sp != null && sp.Keys.Count != 0)
                    {
                        // A wire whose two ends share both position and hole cannot be oriented.
                        // The user is warned, but processing continues.
                        if (sp.Keys.Contains("位置1") && sp.Keys.Contains("位置2") && sp.Keys.Contains("孔位1") && sp.Keys.Contains("孔位2") && sp["位置1"] == sp["位置2"] && sp["孔位1"] == sp["孔位2"])
                        {
                            Application.ShowAlertDialog("线号\"" + short_wire + "\"两端的位置与孔位完全一致，请检查图纸!");
                        }
                        // The edits below go to this new pair, not to the row object held by
                        // wireContent.
                        sp = new StringPair(sp.Keys, sp.Values);
                        // Both results are compared element by element: index 0 is the position
                        // and index 1 is the hole, for the short point and for each wire end.
                        List<string> location_hole = shortDescrib ^ new string[] { "位置", "孔位" };
                        List<string> location1_hole1 = sp ^ new string[] { "位置1", "孔位1" };
                        // If end 1 is the short point, the wire's displayed "位置"/"孔位" become end
                        // 2, its far end. Example: short point at X hole 3, wire end 1 at X hole 3
                        // and end 2 at Y hole 7, gives 位置 Y and 孔位 7.
                        if (location_hole[0] == location1_hole1[0] && location_hole[1] == location1_hole1[1])
                        {
                            if (sp.Keys.Contains("位置2"))
                            {
                                sp.Remove("位置");
                                sp.Add("位置", sp["位置2"]);
                            }
                            if (sp.Keys.Contains("孔位2"))
                            {
                                sp.Remove("孔位");
                                sp.Add("孔位", sp["孔位2"]);
                            }
                        }
                        // The mirror check runs second, so when both ends equal the short point
                        // (the alerted case), the end 1 values overwrite the end 2 values set just
                        // above.
                        List<string> location2_hole2 = sp ^ new string[] { "位置2", "孔位2" };
                        if (location_hole[0] == location2_hole2[0] && location_hole[1] == location2_hole2[1])
                        {
                            if (sp.Keys.Contains("位置1"))
                            {
                                sp.Remove("位置");
                                sp.Add("位置", sp["位置1"]);
                            }
                            if (sp.Keys.Contains("孔位1"))
                            {
                                sp.Remove("孔位");
                                sp.Add("孔位", sp["孔位1"]);
                            }
                        }
                        // In hole mode every found wire is placed on the left, in the order given
                        // by "短路线号".
                        _leftWire.Add(sp);
                    }
                    else
                    {
                        // A missing wire is reported and skipped, and the method still returns
                        // true, so the route-based split is not attempted for the remaining wires.
                        Application.ShowAlertDialog("没有在接线表中找到线号:\"" +
                                    short_wire + "\",请检查接线表!");
                        ed.WriteMessage("没有在接线表中找到线号:\"" +
                                    short_wire + "\",请检查接线表!");
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// v5.3.0主要开发：使短路线划分以左右命名
        /// </summary>
        /// <param name="_leftWire"></param>
        /// <param name="_rightWire"></param>
        /// <returns></returns>
        protected bool _short_left_right_wire(ref StringTable _leftWire, ref StringTable _rightWire)
        {

            // Routes ("途径") are split on '-' further down, so a position name containing '-' could
            // not be matched against route stops and is rejected with an exception.
            string shortLocation = shortDescrib["E1"];    //读取短路点的位置
            if (shortLocation.IndexOf('-') > -1)
            {
                throw new SystemException("为了避免不必要的程序冲突，短路点\"" + shortLocation + "\"不要包含\"-\"字符，请检查！");
            }
            List<string> wire_seg = _short_get_wire(shortDescrib);
            List<string> _working_list = new List<string>();    //将短路线号中的空线号过滤掉
            foreach (string item in wire_seg)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    _working_list.Add(item);
                }
            }
            List<List<string>> routeList = new List<List<string>>(); //绘图路径列表路由列表
            StringTable wireList = new StringTable();                   //存储短路线在接线表中的数据
            #region  Step01.优先使用新逻辑
            try
            {
                // Step01 applies when either explicit list "左端线号" or "右端线号" is non-empty; it
                // replaces route analysis entirely and returns before Step02.
                if (shortDescrib.Keys.Contains("左端线号") && shortDescrib["左端线号"] != "" ||
                    shortDescrib.Keys.Contains("右端线号") && shortDescrib["右端线号"] != "")
                {
                    List<string> leftList = new List<string>();
                    List<string> rightList = new List<string>();
                    if (shortDescrib.Keys.Contains("左端线号") && shortDescrib["左端线号"] != "")
                    {
                        leftList = Regex.Split(shortDescrib["左端线号"], "/").ToList();
                    }
                    if (shortDescrib.Keys.Contains("右端线号") && shortDescrib["右端线号"] != "")
                    {
                        rightList = Regex.Split(shortDescrib["右端线号"], "/").ToList();
                    }
                    // A wire number listed on both sides is taken off the left list, so the
                    // right-hand list wins for duplicates.
                    foreach (string w in rightList)
                    {
                        if (leftList.Contains(w))
                        {
                            leftList.Remove(w);
                        }
                    }
                    foreach (string wireNum in _working_list)
                    {
                        StringPair tempPair = new StringPair();
                        tempPair.Add("线号", wireNum);
                        StringTable TempTable = (this.wireContent ^ tempPair);
                        if (TempTable == null || TempTable.Count == 0)
                        {
                            Application.ShowAlertDialog("没有在接线表中找到线号:\"" +
                                        wireNum + "\",请检查接线表!");
                            ed.WriteMessage("没有在接线表中找到线号:\"" +
                                        wireNum + "\",请检查接线表!");
                        }
                        else
                        {
                            StringPair wireInfo = new StringPair() + TempTable[0];
                            // Picks the far end as the displayed position: if end 1 ("位置1") is the
                            // short point E1, end 2 is shown, otherwise end 1, with the matching
                            // hole when that end has one.
                            if (wireInfo["位置1"] == shortDescrib["E1"])
                            {
                                wireInfo.Add("位置", wireInfo["位置2"]);
                                if (wireInfo.Keys.Contains("孔位2"))
                                {
                                    wireInfo.Remove("孔位");
                                    wireInfo.Add("孔位", wireInfo["孔位2"]);
                                }
                            }
                            else
                            {
                                wireInfo.Add("位置", wireInfo["位置1"]);
                                if (wireInfo.Keys.Contains("孔位1"))
                                {
                                    wireInfo.Remove("孔位");
                                    wireInfo.Add("孔位", wireInfo["孔位1"]);
                                }
                            }
                            // Only wires named in the left list go left; every other found wire,
                            // including one named in neither list, goes right.
                            if (leftList.Contains(wireNum))
                            {
                                wireList.Add(wireInfo);
                                _leftWire.Add(wireInfo);
                            }
                            else
                            {
                                wireList.Add(wireInfo);
                                _rightWire.Add(wireInfo);
                            }
                        }
                    }
                    // Returning here means the route checks, the overlap handling and the
                    // unassigned-wire report of Step02 do not run for explicit lists.
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            #endregion
            #region  Step02.
            try
            {
                // Step02 derives the sides from each wire's route. Every wire must start or end at
                // the short point, or an exception stops the whole split.
                foreach (string wireNum in _working_list)
                {
                    StringPair tempPair = new StringPair();
                    tempPair.Add("线号", wireNum);
                    StringTable TempTable = (this.wireContent ^ tempPair);
                    if (TempTable == null || TempTable.Count == 0)
                    {
                        Application.ShowAlertDialog("没有在接线表中找到线号:\"" +
                                    wireNum + "\",请检查接线表!");
                        ed.WriteMessage("没有在接线表中找到线号:\"" +
                                    wireNum + "\",请检查接线表!");
                    }
                    else
                    {
                        StringPair wireInfo = new StringPair() + TempTable[0];
                        if (wireInfo.Keys.Contains("途径") && wireInfo["途径"] != "")
                        {
                            // The route is reversed when needed so that index 0 is always the
                            // short point. Example: "A-B-S" at short point S becomes S,B,A, and B
                            // is its first neighbour.
                            List<string> routeStr = Regex.Split(wireInfo["途径"], "-").ToList();
                            if (routeStr[0] != shortLocation &&
                                routeStr[routeStr.Count - 1] != shortLocation)
                            {
                                throw new System.SystemException("\n电线" + wireInfo["线号"] + "没有到达短路点。");
                            }
                            else
                            {
                                if (routeStr[0] != shortLocation)
                                {
                                    routeStr.Reverse();
                                }
                                routeList.Add(routeStr);
                            }
                        }
                        else
                        {
                            throw new System.SystemException("短路点\"" + shortLocation + "\"中的线号\"" +
                            wireInfo["线号"] + "\"在接线表中途径为空，请检查！");
                        }
                        // routeList and wireList are appended together only for found wires, so
                        // index i refers to the same wire in both lists; the side loops below rely
                        // on this.
                        wireList.Add(wireInfo);
                    }
                }
                List<string> nodes = new List<string>();
                // With an overlap wire ("搭接"), the two sides are taken from the neighbours of the
                // short point along that wire's route instead of from the short wires' own routes.
                if (shortDescrib.Keys.Contains("搭接") && shortDescrib["搭接"] != "")//2015.10.30出现搭接起始点选用的不是组成短路的两端之一,走另一条路
                {
                    StringPair wa = new StringPair();
                    wa.Add("线号", shortDescrib["搭接"]);
                    StringTable wb = this.wireContent ^ wa;
                    if (wb == null || wb.Count == 0)
                    {
                        Application.ShowAlertDialog("没有在接线表中找到线号:\"" +
                                     shortDescrib["搭接"] + "\",请检查接线表!");
                        ed.WriteMessage("没有在接线表中找到线号:\"" +
                                     shortDescrib["搭接"] + "\",请检查接线表!");
                    }
                    else
                    {
                        StringPair wc = new StringPair() + wb[0];
                        List<string> wt = Regex.Split(wc["途径"], "-").ToList();
                        // The overlap wire's route must pass through the short point; otherwise an
                        // exception is thrown.
                        if (wt.Find(p => p == shortLocation) == null)
                        {
                            throw new System.SystemException("\n电线" + wc["线号"] + "没有到达短路点。");
                        }
                        bool finded = false;
                        // The stateful predicate keeps every stop from the short point onward.
                        // Example: route A-B-S-C-D at S gives S,C,D, and wt1[1] is C, the
                        // neighbour after S.
                        List<string> wt1 = wt.FindAll(p =>
                            {
                                if (p == shortLocation)
                                {
                                    finded = true;
                                }
                                return finded;
                            }).ToList();
                        if (wt1.Count < 2)
                        {
                            throw new System.SystemException("\n搭接点在电线" + wc["线号"] + "端点上了");
                        }
                        // The same scan over the reversed route D-C-S-B-A gives S,B,A, so wt2[1]
                        // is B. Fewer than two entries on either side means the short point is an
                        // end of the overlap wire, which throws.
                        wt.Reverse();
                        finded = false;
                        List<string> wt2 = wt.FindAll(p =>
                        {
                            if (p == shortLocation)
                            {
                                finded = true;
                            }
                            return finded;
                        }).ToList();
                        if (wt2.Count < 2)
                        {
                            throw new System.SystemException("\n搭接点在电线" + wc["线号"] + "端点上了");
                        }
                        // For the example the two candidate nodes are B and C; the sort below then
                        // decides which one is left.
                        string otherNode1 = wt2[1];
                        string otherNode2 = wt1[1];
                        nodes = new List<string> { otherNode1, otherNode2 };
                    }
                }
                else
                {
                    foreach (List<string> sub_route_list in routeList)    //决定终点的座位，命名为左右
                    {
                        // Without an overlap wire, each short wire contributes the first stop
                        // after the short point, taken from its reversed route.
                        nodes.Add(sub_route_list[1]);
                    }
                    #region  //剔除重复项
                    // After StringList.Uniq, more than two neighbours means the point branches
                    // three ways, which is rejected.
                    nodes = StringList.Uniq(nodes);

                    #endregion
                    if (nodes.Count > 2)
                    {
                        throw new System.SystemException("\n到达短路点" + shortDescrib["E1"] + "有三个不同的分支。");
                    }
                }

                // The neighbour that sorts first becomes the left node, e.g. {"C","B"} gives left
                // B and right C; the side is fixed by name order, not by geometry.
                nodes.Sort();
                if (nodes.Count >= 1)      //把左到达线路排序
                {
                    string termI = nodes[0];
                    _leftNode = nodes[0];
                    // A route joins the left side if it contains the left node anywhere along it,
                    // not only at its second stop.
                    for (int i = 0; i < routeList.Count; i++)
                    {
                        if (routeList[i].Contains(termI))
                        {
                            StringPair sp = wireList[i];
                            // If no "位置" is set yet, the route's last stop (the far end) becomes
                            // the displayed position, and the hole is taken from whichever
                            // numbered end equals it.
                            if (!sp.Keys.Contains("位置"))
                            {
                                sp.Add("位置", routeList[i].Last());
                                if (sp.Keys.Contains("位置1") && sp.Keys.Contains("孔位1") && sp["位置"] == sp["位置1"])
                                {
                                    sp.Remove("孔位");
                                    sp.Add("孔位", sp["孔位1"]);
                                }
                                if (sp.Keys.Contains("位置2") && sp.Keys.Contains("孔位2") && sp["位置"] == sp["位置2"])
                                {
                                    sp.Remove("孔位");
                                    sp.Add("孔位", sp["孔位2"]);
                                }
                            }
                            _leftWire.Add(wireList[i]);
                        }
                    }
                }
                // The right side is filled only when two distinct nodes exist; with one node all
                // matched wires go left and _rightNode keeps its earlier value.
                if (nodes.Count >= 2)      //把右到达线路的解决排序
                {
                    string termII = nodes[1];
                    _rightNode = nodes[1];
                    for (int i = 0; i < routeList.Count; i++)
                    {
                        if (routeList[i].Contains(termII))
                        {
                            StringPair sp = wireList[i];
                            if (!sp.Keys.Contains("位置"))
                            {
                                sp.Add("位置", routeList[i].Last());
                                if (sp.Keys.Contains("位置1") && sp.Keys.Contains(("孔位1")) && sp["位置"] == sp["位置1"])
                                {
                                    sp.Remove("孔位");
                                    sp.Add("孔位", sp["孔位1"]);
                                }
                                if (sp.Keys.Contains("位置2") && sp.Keys.Contains(("孔位2")) && sp["位置"] == sp["位置2"])
                                {
                                    sp.Remove("孔位");
                                    sp.Add("孔位", sp["孔位2"]);
                                }
                            }
                            _rightWire.Add(wireList[i]);
                        }
                    }
                }
                // Every non-empty short wire is searched in both side lists by "线号". Wires found
                // on neither side are collected into one space-separated list and reported in a
                // single alert.
                StringTable FindedTable = new StringTable();         //一遍万一短路点的信息有问题,有些线查找不到的话,错误提示
                string NotFindedNum = "";
                foreach (string r in _working_list)
                {
                    string r1 = r;
                    FindedTable = _leftWire ^ new StringPair(new string[] { "线号" }, new string[] { r1 });
                    if (FindedTable.Count() == 0)
                    {
                        FindedTable = _rightWire ^ new StringPair(new string[] { "线号" }, new string[] { r1 });
                        if (FindedTable.Count() == 0)
                        {
                            NotFindedNum = NotFindedNum + r1 + " ";
                        }
                    }
                }
                if (NotFindedNum != "")
                {
                    Application.ShowAlertDialog("短路点\"" + shortLocation + "\"中的线号\"" +
                        NotFindedNum + "\"在第三分支上,短点位置不应该有三个分支,请检查图纸!");
                }

                return true;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            #endregion
        }

        /// <summary>
        /// Applies "回折" (fold-back): each listed wire number is moved to the opposite side. Returns
        /// true only when a fold-back list was applied.
        /// </summary>
        protected bool _short_apply_roll_back(ref StringTable _leftWire, ref StringTable _rightWire)
        {
            try
            {
                if (shortDescrib.Keys.Contains("回折") && shortDescrib["回折"] != "")
                {
                    if (shortDescrib.Keys.Contains("左端线号") && shortDescrib["左端线号"] != "" ||
                    shortDescrib.Keys.Contains("右端线号") && shortDescrib["右端线号"] != "")
                    {
                       // Explicit left/right lists combined with fold-back are allowed but warned
                       // about, since fold-back then swaps wires the user already placed.
                       Application.ShowAlertDialog("短路点:" + shortDescrib["E1"] + 
                       "既标注了左端线号或右端线号, 又标注了回折，可能会造成混淆!");
                       ed.WriteMessage("短路点:" + shortDescrib["E1"] + 
                       "既标注了左端线号或右端线号, 又标注了回折，可能会造成混淆!");
                    }
                    StringTable TempTable;
                    //采取回折逻辑，解析出回折线
                    if (shortDescrib.Keys.Contains("回折") && shortDescrib["回折"] != "")
                    {
                        // Example: left {1,2}, right {3}, "回折" = "2/3". Wire 2 is collected from
                        // the left and wire 3 from the right, both are removed, giving left {1,3}
                        // and right {2}; moved wires go to the end of their new list.
                        List<string> roll_back = Regex.Split(shortDescrib["回折"], "/").ToList();
                        TempTable = new StringTable(
                            _leftWire.FindAll(p => roll_back.Contains(p["线号"])));
                        
                        StringTable right2left = new StringTable(
                            _rightWire.FindAll(p => roll_back.Contains(p["线号"])));


                        _leftWire.RemoveAll(p => roll_back.Contains(p["线号"]));
                        _rightWire.RemoveAll(p => roll_back.Contains(p["线号"]));
                        // The parameters shadow the fields and are ref, so reassigning them with
                        // the combined tables updates _leftWire and _rightWire in the caller.
                        _leftWire = _leftWire + right2left;
                        _rightWire = _rightWire + TempTable;
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return false;
        }
        /// <summary>
        /// 把短路线划分到左右两侧：有孔位时按孔位处理，否则按左右线号或途径处理，
        /// 最后应用回折
        /// </summary>
        public void _left_right_wire()
        {
            // Fresh tables on every call, so a repeated Draw does not append to the previous
            // split.
            _leftWire = new StringTable();
            _rightWire = new StringTable();

            // Hole mode has priority; the left/right-number or route split runs only when no "孔位"
            // is present, and fold-back always runs last on whatever result was produced.
            if (!_merge_left_right_wire(ref _leftWire, ref _rightWire))
            {
                _short_left_right_wire(ref _leftWire, ref _rightWire);
            }
            _short_apply_roll_back(ref _leftWire, ref _rightWire);
        }

        #endregion
        #region 短点的旁路线处理
        /// <summary>
        /// 添加旁路线         
        /// </summary>
        public virtual void _by_pass_wire()
        {
            // Builds a left and a right bypass from the overlap wire ("搭接"). Each bypass is a copy
            // of that wire's row pointed at the nearest stop on one side of the short point, with
            // a cut length measured from the short point. Any lookup gap returns early without a
            // bypass.
            if (shortDescrib.Keys.Contains("搭接") && shortDescrib["搭接"] != "")
            {
                StringPair wa = new StringPair();
                wa.Add("线号", shortDescrib["搭接"]);
                StringTable wb = this.wireContent ^ wa;
                StringPair wc = new StringPair();
                if (wb.Count() != 0)
                {
                    wc = wb[0];
                }
                else
                {
                    return;
                }
                if (!wc.Keys.Contains("途径"))
                {
                    return;
                }
                // Route stops are split on '-'; the same wire and route are used by the left/right
                // split above.
                List<string> wt = wc["途径"].Split(new char[] { '-' }).ToList();
                string thisPosition = shortDescrib["E1"];
                string findNode = "";
                // Keeps the stops from the short point to the end of the route. Example: A-B-S-C-D
                // at S gives S,C,D.
                List<string> wt1 = wt.FindAll(p =>
                {
                    if (p == thisPosition)
                    {
                        findNode = thisPosition;
                    }
                    if (findNode != "")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
                findNode = "";
                // result is read before findNode is updated, so the stops up to and including the
                // short point are kept: A,B,S, reversed below to S,B,A.
                List<string> wt2 = wt.FindAll(p =>
                {
                    bool result = findNode == "";
                    if (p == thisPosition)
                    {
                        findNode = thisPosition;
                    }
                    return result;
                });
                wt2.Reverse();
                string otherNode1 = "";
                string otherNode2 = "";
                // The branch whose first neighbour equals _leftNode supplies the left far end. In
                // the example, with _leftNode C, otherNode1 is D and otherNode2 is A. If neither
                // neighbour matches, both stay empty and the method returns.
                if (wt1[1] == _leftNode)
                {
                    otherNode1 = wt1.Last();
                    otherNode2 = wt2.Last();
                }
                else if (wt2[1] == _leftNode)
                {
                    otherNode1 = wt2.Last();
                    otherNode2 = wt1.Last();
                }
                if (otherNode1.Length == 0 || otherNode2.Length == 0)
                {
                    return;
                }
                WirePath dr = new WirePath();
                dr.sourceContent = sourceContent;
                dr.wireContent = wireContent;

                // StripDist is read here as a map from stop name to a distance along the wire,
                // held as numeric text; the values are parsed as doubles below.
                StringPair ska = dr.StripDist(wc["线号"], "scale");

                List<KeyValuePair<string, string>> skb = ska.ToList();
                // Sorted by ascending distance, the stops follow the wire in physical order.
                // Example distances A 0, B 100, S 250, C 400, D 500 give A,B,S,C,D.
                skb.Sort((p, q) => double.Parse(p.Value).CompareTo(double.Parse(q.Value)));
                bool isFinded = false;
                // Blanks out the stops before the short point, then drops them, leaving S,C,D in
                // the example; skc[1] is the stop nearest to S in that direction.
                List<string> skc = skb.Select(p =>
                {
                    if (p.Key == thisPosition)
                    {
                        isFinded = true;
                    }
                    if (isFinded)
                    {
                        return p.Key;
                    }
                    else
                    {
                        return "";
                    }
                }).ToList<string>();
                skc.RemoveAll(p => p == "");
                // The far end found on this side is replaced by the stop adjacent to the short
                // point, e.g. otherNode1 D becomes C. A list ending in neither far end throws.
                if (skc.Last() == otherNode1)
                {
                    otherNode1 = skc[1];
                }
                else if (skc.Last() == otherNode2)
                {
                    otherNode2 = skc[1];
                }
                else
                {
                    throw new System.SystemException("搭接距离列表上没有找到电线的端头位置");
                }

                // Repeats the scan in descending distance for the opposite direction: D,C,S,B,A
                // gives S,B,A, so A becomes B.
                skb.Reverse();
                isFinded = false;
                skc = skb.Select(p =>
                {
                    if (p.Key == thisPosition)
                    {
                        isFinded = true;
                    }
                    if (isFinded)
                    {
                        return p.Key;
                    }
                    else
                    {
                        return "";
                    }
                }).ToList<string>();
                skc.RemoveAll(p => p == "");
                if (skc.Last() == otherNode1)
                {
                    otherNode1 = skc[1];
                }
                else if (skc.Last() == otherNode2)
                {
                    otherNode2 = skc[1];
                }
                else
                {
                    throw new System.SystemException("搭接距离列表上没有找到电线的端头位置");
                }
                // Both bypass ends landing on the same stop would give no distinct sides, so it
                // throws.
                if (otherNode1 == otherNode2)
                {
                    throw new System.SystemException("电线左端位置和右端位置在同一个位置了");
                }
                // Copies of the overlap row get "位置" set to one bypass end and "孔位" set to the
                // matching numbered end's hole, when that hole is non-empty.
                StringPair pb = new StringPair(wc.Keys, wc.Values);
                pb.Add("位置", otherNode1);
                if (pb.Keys.Contains("位置1") && pb["位置1"] == otherNode1 && pb.Keys.Contains("孔位1") && pb["孔位1"] != "")
                {
                    pb.Add("孔位", pb["孔位1"]);
                }
                if (pb.Keys.Contains("位置2") && pb["位置2"] == otherNode1 && pb.Keys.Contains("孔位2") && pb["孔位2"] != "")
                {
                    pb.Add("孔位", pb["孔位2"]);
                }

                StringPair pc = new StringPair(wc.Keys, wc.Values);
                pc.Add("位置", otherNode2);
                if (pc.Keys.Contains("位置1") && pc["位置1"] == otherNode2 && pc.Keys.Contains("孔位1") && pc["孔位1"] != "")
                {
                    pc.Add("孔位", pc["孔位1"]);
                }
                if (pc.Keys.Contains("位置2") && pc["位置2"] == otherNode2 && pc.Keys.Contains("孔位2") && pc["孔位2"] != "")
                {
                    pc.Add("孔位", pc["孔位2"]);
                }
                _leftByPass = pb;

                // Cut length is the absolute distance between the short point and the bypass end,
                // to one decimal. Example: S at 250 and C at 400 give "150.0", replacing any
                // existing "裁线长度".
                double d1 = double.Parse(ska[thisPosition]);
                double d2 = double.Parse(ska[_leftByPass["位置"]]);
                double d3 = Math.Abs(d2 - d1);
                if (_leftByPass.Keys.Contains("裁线长度"))
                { _leftByPass.Remove("裁线长度"); }
                _leftByPass.Add("裁线长度", d3.ToString("f1"));

                _rightByPass = pc;

                // Distances are fetched again for the right bypass by its "线号", which is the
                // overlap wire's number, before its cut length is computed the same way.
                ska = dr.StripDist(_rightByPass["线号"], "scale");
                d1 = double.Parse(ska[thisPosition]);
                d2 = double.Parse(ska[_rightByPass["位置"]]);
                d3 = Math.Abs(d2 - d1);
                if (_rightByPass.Keys.Contains("裁线长度"))
                { _rightByPass.Remove("裁线长度"); }
                _rightByPass.Add("裁线长度", d3.ToString("f1"));
            }
            // _byPassed becomes true only when both bypass pairs exist and are non-empty; the draw
            // counts and slot 0 geometry then change.
            if (_leftByPass != null && _rightByPass != null &&
                _leftByPass.Count > 0 && _rightByPass.Count > 0)
            {
                _byPassed = true;
            }
        }
        #endregion
        #region 图素获取
        /// <summary>
        /// 准备GEO参数
        /// </summary>
        protected virtual void _prepare_geo_param()
        {
            // Default geometry around the centre: rectangle half-extent 10 by 2.5, slope 20 wide
            // and 10 high per slot, then a 20-unit horizontal tail.
            _center = default(Point2d);
            _recSize = new Point2d(10, 2.5);
            _slopWide = 20;
            _slopInter = 10;
            _horExt = 20;
        }
        /// <summary>
        /// 获取侧位线路属性
        /// </summary>
        /// <param name="side">left/right</param>
        /// <param name="num">第几号线架</param>
        /// <returns></returns>
        protected StringPair _get_side_wire(string side, int num)
        {
            // Slot order for drawing: with a bypass, slot 0 is the bypass and the side's wires
            // follow from slot 1, matching the +1 count in Draw.
            StringTable sour = new StringTable();
            if (side == "left")
            {
                sour.AddRange(_leftWire);
                if (_byPassed)
                {
                    sour.Insert(0, _leftByPass);
                }
            }
            else
            {
                sour.AddRange(_rightWire);
                if (_byPassed)
                {
                    sour.Insert(0, _rightByPass);
                }
            }
            return sour[num];
        }
        /// <summary>
        /// 关于中心点对称的点坐标
        /// </summary>
        /// <param name="point"></param>
        /// <param name="center"></param>
        /// <returns></returns>
        public Point2d _mirror(Point2d point, Point2d center)
        {
            // Reflects across the vertical line through center: x becomes 2·cx − x and y is
            // unchanged; e.g. x −30 about cx 0 becomes 30.
            double x = point.X;
            double centerx = center.X;
            x = 2 * centerx - x;
            return new Point2d(x, point.Y);
        }
        #region 中心矩形
        /// <summary>
        /// 矩形上方的文字坐标
        /// </summary>
        /// <returns></returns>
        protected virtual Point2d _squre_above_point()
        {
            // The anchor sits just above the rectangle's top edge, 0.2 above _recSize.Y.
            return _center + new Vector2d(0, _recSize.Y + 0.2);
        }
        /// <summary>
        /// 矩形下方的文字坐标
        /// </summary>
        /// <returns></returns>
        protected virtual Point2d _squre_blow_point()
        {
            // The anchor sits 3.2 below the rectangle's lower edge.
            return _center - new Vector2d(0, _recSize.Y + 3.2);//加上3.2其实是为了增加与线的距离
        }
        /// <summary>
        /// 绘制中心矩形
        /// </summary>
        protected virtual void _draw_center_squre()
        {
            // The rectangle's ObjectId joins _short_ents, so Pack wraps it with the rest.
            CadSimpleSkitch cs = create_css();
            _short_ents.Add(cs.DrawSqure(_center, _recSize));
            cs.Commit();
        }
        /// <summary>
        /// 矩形上方的文字绘制
        /// </summary>
        /// <param name="insert"></param>
        protected virtual void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch cs = create_css();
            // The label joins "对应簧片" and "E1" with "*" and is centred at the rectangle's top edge,
            // computed from _center; the insert argument is not read.
            string text = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"];
            Point2d loc = _center + new Vector2d(0, _recSize.Y);
            _short_ents.Add(cs.DrawText(text, loc, loc, 'c'));
            cs.Commit();
        }
        /// <summary>
        /// 矩形下方的文字绘制
        /// 曾用名,长期没有用到
        /// </summary>
        /// <param name="insert"></param>
        protected virtual void _draw_text_below_squre(Point2d insert)
        {
        }
        #endregion
        #region 水平端
        /// <summary>
        /// 添加旁路线的绘制数据
        /// </summary>
        /// <param name="side"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        protected virtual List<Point2d> _by_pass_line_cacu(string side, int num)
        {
            // Left-side slot polyline. It starts at the rectangle's left edge (or at the centre
            // for bypass slot 0), slopes out to num·_slopInter in height, then runs _horExt
            // further out. Defaults, num 2: (−10,0), (−30,20), (−50,20).
            List<Point2d> points = new List<Point2d>();
            if (num == 0 && _byPassed)
            {
                points.Add(new Point2d(_center.X, _center.Y));
            }
            else
            {
                points.Add(new Point2d(_center.X - _recSize.X, _center.Y));
            }
            points.Add(new Point2d(_center.X - _recSize.X - _slopWide, _center.Y + num * _slopInter));
            points.Add(new Point2d(_center.X - _recSize.X - _slopWide - _horExt, _center.Y + num * _slopInter));
            // Right-side slots reuse the left calculation mirrored about the centre, e.g. (−50,20)
            // becomes (50,20).
            if (side == "right")
            {
                points = points.Select(p => _mirror(p, _center)).ToList<Point2d>();
            }
            return points;
        }
        /// <summary>
        /// 基线的坐标计算
        /// </summary>
        /// <param name="side"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        protected virtual List<Point2d> _gene_line_cacu(string side, int num)
        {
            // Shifts all slots down so that the fan is centred on the rectangle: wi =
            // −floor((N−1)/2)·_slopInter. With 4 wires wi is −10 and the slots sit at y −10, 0,
            // 10, 20; with 5 wires they sit at −20..20.
            double wi;
            if (side == "left")
            {
                int leftN = _leftWire.Count;
                wi = (Math.Floor((leftN - 1) / 2.0)) * _slopInter * (-1.0);
            }
            else
            {
                int rightN = _rightWire.Count;
                wi = (Math.Floor((rightN - 1) / 2.0)) * _slopInter * (-1.0);
            }
            List<Point2d> points = _by_pass_line_cacu(side, num);
            return new List<Point2d> {
                points[0],
                points[1]+new Vector2d(0,wi),
                points[2]+new Vector2d(0,wi)
            };
        }
        /// <summary>
        /// 终端位置上的文字
        /// 曾用名，由于没有空间，这个没有在产生此处的文字
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected virtual void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            return;
        }
        /// <summary>
        /// 终端位置下的文字
        /// 曾用名，由于没有空间，这个没有在产生此处的文字
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected virtual void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            return;
        }
        /// <summary>
        /// 终端位置上的定位点
        /// 曾用名
        /// </summary>
        /// <param name="side"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        protected virtual Point2d _hori_above_point(string side, int num)
        {
            // With a bypass no centring offset is applied; otherwise the centred line is used. The
            // anchor is the midpoint of the horizontal tail, 0.7 above it. Example: (−30,20) and
            // (−50,20) give (−40,20.7).
            List<Point2d> lp;
            if (_byPassed)
            {
                lp = _by_pass_line_cacu(side, num);
            }
            else
            {
                lp = _gene_line_cacu(side, num);
            }
            Point2d insert = lp[1] + lp[2].GetAsVector();
            insert = new Point2d(insert.X / 2, insert.Y / 2);
            insert = insert + new Vector2d(0, 0.7);
            return insert;
        }
        /// <summary>
        /// 终端位置下的定位点
        /// 曾用名
        /// </summary>
        /// <param name="side"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        protected virtual Point2d _hori_below_point(string side, int num)
        {
            List<Point2d> lp;
            if (_byPassed)
            {
                lp = _by_pass_line_cacu(side, num);
            }
            else
            {
                lp = _gene_line_cacu(side, num);
            }
            Point2d insert = lp[1] + lp[2].GetAsVector();
            insert = new Point2d(insert.X / 2, insert.Y / 2);
            // Same tail midpoint, 3.2 below the line, e.g. (−40,16.8).
            insert = insert - new Vector2d(0, 3.2);
            return insert;
        }
        /// <summary>
        /// 端口线号的定位点
        /// </summary>
        /// <param name="side"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        protected virtual Point2d _hori_text_circle_point(string side, int num)
        {
            List<Point2d> lp;
            if (_byPassed)
            {
                lp = _by_pass_line_cacu(side, num);
            }
            else
            {
                lp = _gene_line_cacu(side, num);
            }
            Point2d insert = lp[1] + lp[2].GetAsVector();
            insert = new Point2d(insert.X / 2, insert.Y / 2);
            // Same tail midpoint, 5.7 above the line, for the wire-number marker.
            insert = insert + new Vector2d(0, 5.7);
            return insert;
        }
        /// <summary>
        /// 端口位置的文字的上方的线
        /// 由于实在没有空间，这个基本上都没用了
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected virtual void _draw_circle_above_hori_text(Point2d insert, string side, int num)
        {
        }
        /// <summary>
        /// 获取线端点坐标
        /// </summary>
        /// <param name="side"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        protected virtual Point2d _hori_end_point(string side, int num)
        {
            List<Point2d> lp;
            if (_byPassed)
            {
                lp = _by_pass_line_cacu(side, num);
            }
            else
            {
                lp = _gene_line_cacu(side, num);
            }
            // The outer end of the tail, where _draw_text_at_end places the wire's labels.
            return lp[2];
        }
        /// <summary>
        /// 线的末端添加旁路线标注
        /// </summary>
        /// <param name="endPoint"></param>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected virtual void _draw_text_at_end(Point2d endPoint, string side, int num)
        {
            StringPair shian = _get_side_wire(side, num);
            // Three labels are taken in this order ("线号", "线径", "颜色") and stacked 2 units apart,
            // centred vertically on the line end.
            List<string> tname = shian ^ new string[] { "线号", "线径", "颜色" };
            List<Point2d> _loc = new List<Point2d>();

            _loc.Add(endPoint + new Vector2d(0, 2));
            _loc.Add(endPoint);
            _loc.Add(endPoint - new Vector2d(0, 2));
            char alignment;
            // Alignment 'R' is passed on the left side and 'L' on the right.
            if (side == "left")
            {
                alignment = 'R';
            }
            else
            {
                alignment = 'L';
            }
            CadSimpleSkitch cs = this.create_css();
            for (int i = 0; i < 3; i++)
            {
                _short_ents.Add(cs.DrawText(tname[i], _loc[i], _loc[i], alignment));
            }
            cs.Commit();
        }
        /// <summary>
        /// 绘制到达端点的引出线,和旁路线
        /// </summary>
        /// <param name="side"></param>
        /// <param name="num"></param>
        protected virtual void _draw_wire_line(string side, int num)
        {
            // Uses the same bypass-or-centred choice as the anchor helpers, so the line and its
            // labels stay aligned for each slot.
            List<Point2d> lp = new List<Point2d>();
            if (_byPassed)
            {
                lp = _by_pass_line_cacu(side, num);
            }
            else
            {
                lp = _gene_line_cacu(side, num);
            }
            CadSimpleSkitch cs = this.create_css();
            _short_ents.Add(cs.DrawPolyLine(lp, false));
            cs.Commit();
        }
        /// <summary>
        /// 查询在dwg中封装的端子编码，在短点图标上绘制端子编码
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="infor"></param>
        /// <returns></returns>
        protected string _get_dwgterminalcode(string flag, string infor)
        {
            // Looks up a code in the terminal table when flag is "端子", otherwise in the branch
            // table, and returns the first match's "供方编码". An empty code, no match or an empty
            // supplier code gives "".
            string retVal = "";
            StringTable dwgTable = new StringTable();
            if (infor != "")
            {
                if (flag == "端子")
                {
                    dwgTable = this.dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                }
                else
                {
                    dwgTable = this.dwgfssData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                }
                if (dwgTable.Count() > 0)
                {
                    StringPair dwgInfo = dwgTable[0];
                    if (dwgInfo.Keys.Contains("供方编码") && dwgInfo["供方编码"] != "")
                    {
                        retVal = dwgInfo["供方编码"];
                    }
                }
            }
            return retVal;
        }
        #endregion
        #endregion

        #region 实体绘制和打包

        public virtual void Draw()
        {
            // Order matters: the split fills the side lists and _leftNode, and the bypass reads
            // _leftNode and sets _byPassed, which every later geometry call depends on.
            _left_right_wire();
            _by_pass_wire();
            _draw_center_squre();
            _draw_text_above_squre(_squre_blow_point());
            _draw_text_below_squre(_squre_blow_point());
            //左侧
            int leftn = _leftWire.Count;
            // With a bypass each side gets one extra slot, slot 0, so the loop covers the bypass
            // plus every wire.
            if (_byPassed)
            {
                leftn = leftn + 1;
            }
            for (int i = 0; i < leftn; i++)
            {
                _draw_wire_line("left", i);
                _draw_text_above_hori(_hori_above_point("left", i), "left", i);
                _draw_text_below_hori(_hori_below_point("left", i), "left", i);
                _draw_text_at_end(_hori_end_point("left", i), "left", i);
            }
            //右侧
            int rightn = _rightWire.Count;
            if (_byPassed)
            {
                rightn = rightn + 1;
            }
            for (int i = 0; i < rightn; i++)
            {
                _draw_wire_line("right", i);
                _draw_text_above_hori(_hori_above_point("right", i), "right", i);
                _draw_text_below_hori(_hori_below_point("right", i), "right", i);
                _draw_text_at_end(_hori_end_point("right", i), "right", i);
            }
            // Packing runs after all entities exist, so the frame encloses the whole card.
            Pack();
        }
        /// <summary>
        /// 将图素包起来
        /// </summary>
        public virtual void Pack()
        {
            List<List<ObjectId>> lOI = new List<List<ObjectId>>();
            lOI.Add(_short_ents);
            Dictionary<string, string> taskpane = new Dictionary<string, string>();
            // Card size is chosen by wire counts without the bypass: both sides at most 4 use the
            // "短路卡片4" frame, otherwise "短路卡片10", which is given a deeper minimum offset.
            if (_leftWire.Count <= 4 && _rightWire.Count <= 4)
            {
                taskpane.Add("块名", "短路卡片4");
                EntityPack ep = new EntityPack();
                ep.outFrame = taskpane;
                ep.minShift = new Point2d(25.88, -60);
                ep.maxShift = new Point2d(186.85, -18);
                ep.insertPoint = _center;
                ep.Pack(lOI);
                // The frame's id is appended after packing, so it is not part of the list just
                // packed but remains in entitys for the caller.
                _short_ents.Add(ep.framObj);
            }
            else
            {
                taskpane.Add("块名", "短路卡片10");
                EntityPack ep = new EntityPack();
                ep.outFrame = taskpane;
                ep.minShift = new Point2d(25.88, -120);
                ep.maxShift = new Point2d(186.85, -21);
                ep.insertPoint = _center;
                ep.Pack(lOI);
                _short_ents.Add(ep.framObj);
            }

        }
        #endregion
    }
}
