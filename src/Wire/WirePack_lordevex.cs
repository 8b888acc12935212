/*
 * Lays out wiring process cards in the AutoCAD drawing for one customer layout: short-circuit
 * cards, twisted-pair (spin) cards, sheath-wire cards and a pre-assembly fix block.
 * AllShortCutLordevex.Draw sorts short descriptions into three groups (ordinary, merge and
 * ultrasonic), draws one ShortCutLordevex per entry in a row, and Pack then places each group's
 * drawings onto numbered outer frames and writes their wire rows into frame attributes.
 * LordevexSpinSheathMain asks for a start point, then drives LordevexSpinCards and
 * LordevexSheathCards, which group wires by prefix and insert one attribute block per group,
 * stacked downward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Wire
{
    /// <summary>
    /// Short-circuit card set whose three group lists (_shortCuts, _mshortCuts, _csbshortCuts) are
    /// filled by Draw and emptied into frames by Pack, so Pack must run after Draw.
    /// </summary>
    public class AllShortCutLordevex : AllShortCut
    {
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Merge-pressing cards; assigned only in Draw, so it is null until Draw has run.
        /// </summary>
        protected List<ShortCut> _mshortCuts { get; set; }
        /// <summary>
        /// Ultrasonic-weld cards, deferred out of the ordinary list in Draw; also assigned only in
        /// Draw.
        /// </summary>
        protected List<ShortCut> _csbshortCuts { get; set; }

        /// <summary>
        /// Shared cursor for frame placement: Draw sets it to the picked point and each
        /// PackOperating call moves it 470 units right, so each group's frames get their own
        /// column.
        /// </summary>
        public Point3d curinsertpoint { get; set; }
        /// <summary>
        /// The wireEnds argument goes unused; the card takes this._wireEnds, which Draw fills
        /// through _extract_wire_ends before any card is built.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut shortCut = new ShortCutLordevex();
            shortCut.wireContent = wireContent;
            shortCut.sourceContent = sourceContent;
            shortCut.wireEnds = this._wireEnds;
            shortCut.shortDescrib = shortDescrib;
            shortCut.center = insertPoint;

            return shortCut;
        }

        /// <summary>
        /// Draws ordinary, merge and ultrasonic cards in that order along one row, each card 150
        /// units right of the previous one. Example: two ordinary, one merge and one ultrasonic
        /// entry land at X offsets 0, 150, 300 and 450 from the picked point.
        /// </summary>
        public override void Draw()
        {
            // 提取线段结构信息;
            _extract_wire_ends();
            StringTable shortsContent = _extract_short_describ();//提取所有一般短路信息
            StringTable mergeContent = _extract_merge_describ();//提取所有合压信息
            StringTable csbContent = new StringTable();

            Point3d insertPoint = _get_point();
            curinsertpoint = insertPoint;
            Point2d curInsert = new Point2d(insertPoint.X, insertPoint.Y);
            if(shortsContent.Count()>0)
            {
                // Only the ordinary and merge groups are sorted; ultrasonic entries keep the order
                // in which they appear in the short list.
                this.shortsSort(ref shortsContent);
                ShortCut shortCut;
                foreach (var p in shortsContent)
                {
                    // An entry whose 对应簧片 is 超声波 is only collected here and drawn after the merge
                    // group; entries without that key stay ordinary.
                    if (p.Keys.Contains("对应簧片"))
                    {
                        if (p["对应簧片"] == "超声波")
                        {
                            csbContent.Add(p);
                            continue;
                        }
                    }
                    shortCut = _init_one_short(this.wireContent, this.sourceContent, this._wireEnds, p, curInsert);
                    ((ShortCutLordevex)shortCut).colorDict = colorDict;
                    shortCut.Draw();
                    this._shortCuts.Add(shortCut);
                    curInsert += new Vector2d(150, 0);
                }
            }
            _mshortCuts = new List<ShortCut>();
            if (mergeContent.Count() > 0)
            {
                this.shortsSort(ref mergeContent);
                ShortCut shortCut;
                foreach (var p in mergeContent)
                {
                    shortCut = _init_one_short(this.wireContent, this.sourceContent, this._wireEnds, p, curInsert);
                    ((ShortCutLordevex)shortCut).colorDict = colorDict;
                    shortCut.Draw();
                    this._mshortCuts.Add(shortCut);
                    curInsert += new Vector2d(150, 0);
                }
            }
            _csbshortCuts = new List<ShortCut>();
            if (csbContent.Count() > 0)
            {
                ShortCut shortCut;
                foreach (var p in csbContent)
                {
                    shortCut = _init_one_short(this.wireContent, this.sourceContent, this._wireEnds, p, curInsert);
                    ((ShortCutLordevex)shortCut).colorDict = colorDict;
                    shortCut.Draw();
                    this._csbshortCuts.Add(shortCut);
                    curInsert += new Vector2d(150, 0);
                }
            }
        }
        /// <summary>
        /// Each non-empty group gets its own set of frames with its own card title; an empty group
        /// consumes no column, since curinsertpoint advances only inside PackOperating.
        /// </summary>
        public override void Pack()
        {
            if (_shortCuts.Count() > 0)
            {
                this.PackOperating(_shortCuts, "接线操作卡片");
            }
            if(_mshortCuts.Count()>0)
            {
                this.PackOperating(_mshortCuts, "合压操作卡片");
            }
            if (_csbshortCuts.Count() > 0)
            {
                this.PackOperating(_csbshortCuts, "超声波焊接操作卡片");
            }
        }
        /// <summary>
        /// Writes the wire rows of the first packNum cards still queued in _toBePack into one
        /// frame's attributes. The indices are taken from the front of the list, so they must match
        /// the cards Pack just placed, in the same order. Rows are numbered from 1 on each frame
        /// and used as attribute suffixes. Example: the third row's wire number goes to attribute
        /// 线号3, and a missing value is written as an empty string.
        /// </summary>
        protected void RenewWireInfo(List<ShortCut> _shortCuts, ref List<int> _toBePack, int packNum, ObjectId frame)
        {
            StringTable sTable = new StringTable();
            int k;
            for (k = 0; k < packNum; k++)
            {
                int id = _toBePack[0];
                _toBePack.RemoveAt(0);
                var cur = _shortCuts[id] as ShortCutLordevex;
                sTable += cur.get_all_short_wire();
            }
            int j = 0;
            List<string> Attribs = new string[] { "序号","线号", "线种", "颜色", "线径", "裁线长度" }.ToList();
            StringPair wireRow = new StringPair();
            StringPair updateInfo = new StringPair();
            List<string> newKeys;
            foreach(var p in sTable)
            {
                j++;
                // A row with no 序号 gets its position on this frame; an existing 序号 is kept, but
                // the attribute suffix still uses the position.
                if(!p.Keys.Contains("序号"))
                {
                    p.Add("序号", j.ToString());
                }
                // Takes the row's values for the six attribute names in list order, then pairs
                // them back with those names to build wireRow.
                newKeys = p ^ Attribs;
                wireRow = new StringPair(Attribs, newKeys);
                foreach (var key in wireRow.Keys)
                {
                    if(p.Keys.Contains(key))
                    {
                        updateInfo.Add(key + j.ToString(), p[key]);
                    }
                    else
                    {
                        updateInfo.Add(key + j.ToString(), "");
                    }
                }
            }
            AttribBlock.UpdateBlockAttrib(frame, updateInfo);
        }
        /// <summary>
        /// Places the given cards onto as many outer frames as needed, starting at the current
        /// cursor and moving each new page 300 units down, then numbers the pages. The anonymous
        /// delegate is built and invoked at once, so everything runs synchronously inside this
        /// call.
        /// </summary>
        public void PackOperating(List<ShortCut> _shortCuts, string name)
        {
            List<List<ObjectId>> entsToPack = new List<List<ObjectId>>();
            foreach (var p in _shortCuts)
            {
                entsToPack.Add(p.entitys);
            }

            // The frame column starts at the cursor value before the 470-unit shift, so this group
            // uses the old position and the next group the new one.
            Point3d completetag_point = curinsertpoint;
            curinsertpoint += new Vector3d(470, 0, 0);
            new Action(delegate
            {
                StringPair frameInfo = new StringPair();
                var _toBePack = new List<int>();
                for (int i = 0; i < _shortCuts.Count; i++)
                {
                    _toBePack.Add(i);
                }
                // Frame attributes start from the title-block content when present; the block name
                // and insert coordinates are then replaced so the frame block 接线操作卡外框 is inserted
                // at the packing point.
                if (tilesContent != null)
                {
                    frameInfo = tilesContent;
                }
                if (frameInfo != null)
                {
                    frameInfo = new StringPair(frameInfo.Keys, frameInfo ^ frameInfo.Keys);
                    frameInfo.Remove("块名");
                    frameInfo.Remove("插入点X");
                    frameInfo.Remove("插入点Y");
                    frameInfo.Add("块名", "接线操作卡外框");
                }
                else
                {
                    frameInfo = new StringPair(new string[] { "块名" }, new string[] { "接线操作卡外框" });
                }
                // A non-empty name replaces any 工艺卡名称 from the title content; an empty name leaves
                // it unchanged.
                if (name != "")
                {
                    frameInfo.Remove("工艺卡名称");
                    frameInfo.Add("工艺卡名称", name);
                }

                List<EntityPack> frames = new List<EntityPack>();
                //生成外框更新页码
                int sum = 0;
                // Pages are counted by how far entsToPack shrinks: the drop in its count across
                // frame.Pack is the number of cards placed on this page and so the number of
                // indices RenewWireInfo takes from _toBePack.
                int tempSum = new int();
                while (0 < entsToPack.Count())
                {
                    EntityPack frame = new EntityPack();
                    frame.outFrame = frameInfo;
                    // The packing area is given as offsets from the frame insert point, from
                    // (220.53, -285.14) to (409.2, -80.26).
                    frame.minShift = new Point2d(220.53, -285.14);
                    frame.maxShift = new Point2d(409.2, -80.26);
                    frame.insertPoint = new Point2d(completetag_point.X, completetag_point.Y);
                    frame.vertical = true;
                    sum = entsToPack.Count();//记录外框前页数
                    // If even the first card does not fit, that card is dropped after the alert so
                    // the loop cannot spin forever on it. Its index is removed from _toBePack too,
                    // so later pages take wire rows from their own cards.
                    if (!frame.Pack(entsToPack))
                    {
                        Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                        if (entsToPack.Count() > 0)
                        {
                            entsToPack.RemoveAt(0);
                            _toBePack.RemoveAt(0);
                        }
                        continue;
                    }
                    frames.Add(frame);
                    // The next page goes 300 units below this one, in the same column.
                    completetag_point -= new Vector3d(0, 300, 0);
                    tempSum = sum - entsToPack.Count();//记录外框后页数
                                                       //更新线序号信息
                    RenewWireInfo(_shortCuts, ref _toBePack, tempSum, frame.framObj);
                }
                //设置外框页数计数
                for (int i = 0; i < frames.Count; i++)
                {
                    frames[i].SetPage(1 + i);
                    frames[i].TotalPage(frames.Count);
                }
            })();
        }
    }
    /// <summary>
    /// One short-circuit card for this layout. It supplies its geometry, all text placements and
    /// its own inner packing on top of the ShortCut drawing steps.
    /// </summary>
    public class ShortCutLordevex : ShortCut
    {
        public WireColor colorDict { get; set; }
        public ShortCutLordevex()
        {
            // Loads the configuration only when the object is exactly this type, so subclasses are
            // left to load their own.
            if (this.GetType() == typeof(ShortCutLordevex))
            {
                this.loadConfig();
            }
        }
        /// <summary>
        /// Fixed card geometry: the card is built around the origin with a 10 by 2.5 rectangle;
        /// slope and horizontal extension lengths are in drawing units.
        /// </summary>
        protected override void _prepare_geo_param()
        {
            this._center = new Point2d(0, 0);

            this._recSize = new Point2d(10, 2.5);
            this._slopWide = 20;
            this._slopInter = 10;
            this._horExt = 25;
        }
        /// <summary>
        /// Collects the left and right wires plus the left bypass row when the card is bypassed,
        /// ordered by wire number. Numbers are split at the first dot and compared as strings, part
        /// by part. Example: 12 sorts before 12.1 because the empty second part is smaller, 12.10
        /// sorts before 12.3, and 10 before 9.
        /// </summary>
        public StringTable get_all_short_wire()
        {
            var tempTable = new StringTable();
            tempTable += this._leftWire;
            tempTable += this._rightWire;
            if (this._byPassed)
                tempTable.Add(new StringPair(_leftByPass));
            if (tempTable.Count() > 0)
            {
                tempTable.Sort((p, q) =>
                {
                    string pId = p["线号"];
                    string qId = q["线号"];
                    var p1 = pId;
                    var p2 = "";
                    var q1 = qId;
                    var q2 = "";
                    if (pId.IndexOf('.') > -1)
                    {
                        p1 = pId.Split('.')[0];
                        p2 = pId.Split('.')[1];
                    }
                    if (qId.IndexOf('.') > -1)
                    {
                        q1 = qId.Split('.')[0];
                        q2 = qId.Split('.')[1];
                    }
                    if (p1.CompareTo(q1) == 0)
                    {
                        return p2.CompareTo(q2);
                    }
                    else
                    {
                        return p1.CompareTo(q1);
                    }
                });
            }
            return tempTable;
        }
        /// <summary>
        /// Draws 对应簧片*E1 centered 1 unit above the rectangle's top edge, placed relative to _center
        /// rather than the insert argument; with a rectangle height of 2.5 that is 3.5 units above
        /// the center.
        /// </summary>
        protected override void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch css = this.create_css();
            string line = this.shortDescrib["对应簧片"] + "*" + this.shortDescrib["E1"];
            Point2d tmp_point = this._center + new Vector2d(0, this._recSize.Y + 1);
            this._short_ents.Add(css.DrawText(line, tmp_point, tmp_point, 'c'));
            css.Commit();
        }

        /// <summary>
        /// The text below the rectangle is the 辅助 value, or an empty text when the key is absent.
        /// </summary>
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string line = "";
            if (this.shortDescrib.Keys.Contains("辅助"))
            {
                line = shortDescrib["辅助"];
            }
            char align = 'C';
            CadSimpleSkitch css = this.create_css();
            this._short_ents.Add(css.DrawText(line, insert, insert, align));
            css.Commit();
        }

        /// <summary>
        /// Draws gauge, color and cut length as one centered line above the wire. Color is
        /// translated when a dictionary is set, and length is rounded to a whole number by
        /// Convert.ToInt32 (12.5 becomes 12, 13.5 becomes 14). Reversing and then folding with n +
        /// " " + p restores the original order. Example: 0.5, R, 120.6 gives the text 0.5 R 121.
        /// </summary>
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            StringPair sPair = this._get_side_wire(side, num);
            List<string> lines = sPair ^ new string[] { "线径", "颜色", "裁线长度" };
            if (colorDict != null)
            {
                if (colorDict != null)
                {
                    // 颜色转换
                    lines[1] = colorDict.ecColorTrans(lines[1]);
                }
            }
            int defaLen = 0;
            if (lines[2] != "")
            {
                double dLen = Convert.ToDouble(lines[2]);
                defaLen = (Convert.ToInt32(dLen));
                lines[2] = defaLen.ToString();
            }
            lines.Reverse();
            char align = 'C';
            CadSimpleSkitch css = this.create_css();
            this._short_ents.Add(css.DrawText(lines.Aggregate((p, n) => n = n + " " + p), insert, insert, align));
            css.Commit();
        }

        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
        }
        /// <summary>
        /// Draws two lines of text at the wire end: the wire number and the terminal at this end.
        /// The terminal column is chosen by matching the wire's 位置 and 孔位 against the two ends'
        /// position and hole values, and the drawing is alerted when no end matches.
        /// </summary>
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair sPair = this._get_side_wire(side, num);
            string loc = "";
            string flatten = "";
            // 「孔位」「孔位1」「孔位2」
            if (sPair.Keys.Contains("孔位"))
            {
                // With a hole given, the end is the one whose position and hole both match; this
                // separates two terminals that share a position.
                if (sPair["位置"] == sPair["位置1"] && sPair["孔位"] == sPair["孔位1"])
                {
                    loc = "端子1";
                }
                else if (sPair["位置"] == sPair["位置2"] && sPair["孔位"] == sPair["孔位2"])
                {
                    loc = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            // 「孔位1」「孔位2」
            else if (sPair["位置1"] == sPair["位置2"])
            {
                if (sPair["位置"] == sPair["位置1"] && !sPair.Keys.Contains("孔位1"))
                {
                    loc = "端子1";
                }
                else if (sPair["位置"] == sPair["位置2"] && !sPair.Keys.Contains("孔位2"))
                {
                    loc = "端子2";
                }
                else
                {
                    Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (sPair["位置"] == sPair["位置1"])
            {
                loc = "端子1";
            }
            else if (sPair["位置"] == sPair["位置2"])
            {
                loc = "端子2";
            }
            // 「旁路类」
            else if (_leftByPass != null && sPair["线号"] != _leftByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            else if (_rightByPass != null && sPair["线号"] != _rightByPass["线号"])
            {
                Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }

            List<string> lines = sPair ^ new string[] { "线号", loc }; //括号里是展示的部分
            List<Point2d> rotateP = new List<Point2d>();
            char align;
            // Left ends are right-aligned 4 units left of the end and right ends left-aligned 4
            // units right; the wire number sits 1.5 above and the terminal 3 below.
            if (side == "left")//左侧信息
            {
                align = 'R';
                rotateP.Add(insert + new Vector2d(-4, 1.5));
                rotateP.Add(insert - new Vector2d(4, 3));
            }
            else
            {
                align = 'L';
                rotateP.Add(insert + new Vector2d(4, 1.5));
                rotateP.Add(insert - new Vector2d(-4, 3));
            }
            CadSimpleSkitch css = this.create_css();
            for (int i = 0; i < 2; i++)
            {
                if (i == 1)//如果是另一端头，检查去向为空的情况
                {
                    flatten = lines[i];
                    // An empty terminal value is drawn as ? so a wire end with no destination
                    // stays visible on the card.
                    if (flatten == "")
                        lines[1] = "?";
                }
                this._short_ents.Add(css.DrawText(lines[i], rotateP[i], rotateP[i], align));
            }  
            css.Commit();
        }
        /// <summary>
        /// Checks that the card fits a 200-wide box, 10 units high per table row, below its center.
        /// It then adds two hidden marker lines. Example: three wires plus a bypass give 4 rows, a
        /// 40-unit box, and a long line at 35 below the center from 30 left to 130 right. The short
        /// line is 0.1 long, 5 above the center.
        /// </summary>
        public override void Pack()
        {
            StringTable allsWire = this._leftWire + this._rightWire;
            int llen = allsWire.Count;
            if (this._byPassed)
            {
                llen++;
            }
            double baseOfTable = 5;
            int heiOfTable = llen * 10;
            EntityPack pack = new EntityPack();
            pack.minShift = new Point2d(0, -heiOfTable);
            pack.maxShift = new Point2d(200, 0);
            pack.insertPoint = this._center;
            List<List<ObjectId>> lsPack = new List<List<ObjectId>>();
            lsPack.Add(this._short_ents);
            if (!pack.Pack(lsPack))
            {
                Application.ShowAlertDialog("当前短路点超出短路工艺卡內框，请核查！");
            }
            CadSimpleSkitch css = this.create_css();
            Point3d cutLine_sPoint = new Point3d(0, baseOfTable, 0);
            Point3d cutLine_ePoint = new Point3d(0, -heiOfTable + baseOfTable, 0);
            Vector3d v = new Vector3d(this._center.X, this._center.Y, 0);
            cutLine_ePoint += v;
            cutLine_sPoint += v;
            this._short_ents.Add(css.DrawLine(cutLine_ePoint + new Vector3d(-30, 0, 0), cutLine_ePoint + new Vector3d(130, 0, 0)));  //绘制两条定位线
            this._short_ents.Add(css.DrawLine(cutLine_sPoint, cutLine_sPoint + new Vector3d(0.1, 0, 0)));

            css.Commit();
            css = new CadSimpleSkitch();
            // The long line is the second-to-last entity and the short one the last, so these
            // indices depend on the two DrawLine calls just above being the last additions.
            css.SetLineType(this._short_ents[this._short_ents.Count - 2], "ACAD_ISO02W100");
            css.Hide(this._short_ents[this._short_ents.Count - 1]);
            css.Hide(this._short_ents[this._short_ents.Count - 2]);
            css.Commit();
        }
    }


    /// <summary>
    /// Twisted-pair card that inserts one attribute block holding the group's wire values, title
    /// content and twisted length.
    /// </summary>
    public class LordevexSpinCard : Wire.SpinCard
    {
        public LordevexSpinCard()
        {
            this.wireInfo = new string[] { "线号", "端子1", "剥皮1", "剥皮2", "端子2" }.ToList();
        }
        public override void Draw()
        {
            // An empty or missing wire group is an error, raised as an exception that the caller
            // catches.
            if (this.spinWire == null || this.spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }
            StringPair wireInfo = this._get_wire_info();
            if (this.tilesContent != null)
            {
                wireInfo += this.tilesContent;
            }
            wireInfo.Add("绞后长度", _get_spin_length2());
            //使用自定义的工艺卡块
            if (this.spinWire.Count <= 2)
            {
                wireInfo.Add("块名", "绞线工艺卡2");
            }
            else if (this.spinWire.Count == 3)
            {
                wireInfo.Add("块名", "绞线工艺卡3");
            }
            else
            {
                wireInfo.Add("块名", "绞线工艺卡4");
            }
            wireInfo.Add("插入点X", "0.0");
            wireInfo.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(wireInfo, this.insertPoint));
        }
    }

    public class LordevexSpinCards : Wire.SpinCards
    {
        protected override string _precheck()
        {
            var status = base._precheck();
            if (status != "")
            {
                return status;
            }

            return "";
        }
        /// <summary>
        /// Groups the wires whose prefix is jx or JX and draws one card per group, each 100 units
        /// below the previous, numbering pages as it goes. A failed precheck is only reported on
        /// the command line and nothing is drawn.
        /// </summary>
        public override void Draw()
        {
            string invalid = this._precheck();
            if (invalid != "")
            {
                this.ed.WriteMessage("\n" + invalid);
                return;
            }

            SpinSheathWire spinSheathWires = new SpinSheathWire();
            spinSheathWires.wireContent = this.wireContent;
            spinSheathWires.prefix = new string[] { "jx","JX" }.ToList();
            spinSheathWires.SpinSheathGroup();

            Point3d tempStart = this.startPoint + new Vector3d(0, 0, 0);//为了之后好维护，这样子写的
            // The page keys are reset here only when the title content already has them.
            if (this.tilesContent.Keys.Contains("页码"))
            {
                this.tilesContent.Remove("页码");
                this.tilesContent.Add("页码", "");
            }
            if (this.tilesContent.Keys.Contains("总页"))
            {
                this.tilesContent.Remove("总页");
                this.tilesContent.Add("总页", spinSheathWires.wireGroups.Count.ToString());
            }
            int page = 0;
            try
            {
                foreach (StringTable eachtwist in spinSheathWires.wireGroups)
                {
                    page++;
                    // Every card gets the same tilesContent object, so each card is drawn inside
                    // the loop, before the next iteration changes 页码.
                    this.tilesContent["页码"] = page.ToString();
                    SpinCard wc = new LordevexSpinCard();
                    wc.spinWire = eachtwist;
                    wc.tilesContent = this.tilesContent;
                    wc.insertPoint = tempStart + new Vector3d(0, 0, 0);//为了之后好维护，这样子写的
                    tempStart += new Vector3d(0, -100, 0);
                    wc.Draw();
                    this.cards.Add(wc);
                }
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }

    /// <summary>
    /// Sheath-wire card: inserts the 护套线工艺卡 block holding the group's wire values plus the
    /// outer-sheath strip lengths, sheath color and sheath cut length.
    /// </summary>
    public class LordevexSheathCard : Wire.SheathCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public LordevexSheathCard():base()
        {
            //线号、颜色、裁线长度、端子1、剥皮1、内刀高度1、内刀高度2、剥皮2、端子2、防水栓1、防水栓2、预装1、预装2、辅助1、辅助2
            this.wireInfo = new string[] { "线号", "颜色", "裁线长度", "端子1", "剥皮1", "内刀高度1", "内刀高度2", "剥皮2", "端子2", "防水栓1", "防水栓2", "预装1", "预装2", "辅助1", "辅助2" }.ToList();
        }
        public override void Draw()
        {
            if (this.SheathWire == null || this.SheathWire.Count == 0)
            {
                throw new System.Exception("护套线组内没有一根电线");
            }
            StringPair wireInfo = this._get_wire_info();
            // Title content is merged only when it is present and not empty.
            if (this.tilesContent != null && this.tilesContent.Count != 0)
            {
                wireInfo += this.tilesContent;
            }
            //调用父类的方法
            string fork1 = this._get_fork_length_1();
            wireInfo.Add("外被剥皮1", fork1);
            string fork2 = this._get_fork_length_2();
            wireInfo.Add("外被剥皮2", fork2);

            string color_num = this._get_fork_infor("外被颜色");
            wireInfo.Add("外被颜色", color_num);


            string leng = this._get_sheath_wire_length();
            wireInfo.Add("裁线长度", leng);
            wireInfo.Add("块名", "护套线工艺卡");
            wireInfo.Add("插入点X", "0.0");
            wireInfo.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(wireInfo, this.insertPoint));
        }
    }

    public class LordevexSheathCards : Wire.SheathCards
    {
        protected override string _precheck()
        {
            var status = base._precheck();
            if (status != "")
            {
                return status;
            }

            return "";
        }
        /// <summary>
        /// Same flow as the twisted cards, but for wires with prefix ht or HT, and 页码 and 总页 are
        /// added when the title content lacks them.
        /// </summary>
        public override void Draw()
        {
            string invalid = this._precheck();
            if (invalid != "")
            {
                this.ed.WriteMessage("\n" + invalid);
                return;
            }
            SpinSheathWire spinSheathWires = new SpinSheathWire();
            spinSheathWires.wireContent = this.wireContent;
            spinSheathWires.prefix = new string[] { "ht","HT" }.ToList();
            spinSheathWires.SpinSheathGroup();

            Point3d tempStart = this.startPoint + new Vector3d(0, 0, 0);//为了之后好维护，这样子写的
            if (this.tilesContent.Keys.Contains("页码"))
            {
                this.tilesContent.Remove("页码");
                this.tilesContent.Add("页码", "");
            }
            else
            {
                this.tilesContent.Add("页码", "");
            }
            if (this.tilesContent.Keys.Contains("总页"))
            {
                this.tilesContent.Remove("总页");
                this.tilesContent.Add("总页", spinSheathWires.wireGroups.Count.ToString());
            }
            else
            {
                this.tilesContent.Add("总页", spinSheathWires.wireGroups.Count.ToString());
            }
            int page = 0;
            try
            {
                foreach (StringTable eachtwist in spinSheathWires.wireGroups)
                {
                    page++;
                    this.tilesContent["页码"] = page.ToString();
                    SheathCard wc = new LordevexSheathCard();
                    wc.SheathWire = eachtwist;
                    wc.tilesContent = this.tilesContent;
                    wc.insertPoint = tempStart + new Vector3d(0, 0, 0);//为了之后好维护，这样子写的
                    tempStart += new Vector3d(0, -100, 0);
                    wc.Draw();
                    this.cards.Add(wc);
                }
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }
    }

    /// <summary>
    /// Draws twisted-pair cards at the start point and sheath cards offset by (150, 50) from it,
    /// using one shared wire table and one shared title object.
    /// </summary>
    public class LordevexSpinSheathMain
    {
        private Autodesk.AutoCAD.ApplicationServices.Document doc;
        private Autodesk.AutoCAD.EditorInput.Editor ed;
        public StringTable wireContent { get; set; }
        public StringPair tilesContent { get; set; }
        public WireColor colorDict { get; set; }
        public Point3d startPoint { get; set; }

        /// <summary>
        /// A new object always has startPoint at the origin here, so the user is always prompted; a
        /// cancelled prompt leaves the origin as the start point.
        /// </summary>
        public LordevexSpinSheathMain()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new StringPair();
            //插入点确定
            if (this.startPoint == new Point3d(0, 0, 0))
            {
                var promptres = ed.GetPoint("\n请点选绘图起点:");
                if (promptres.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    startPoint = new Point3d(0, 0, 0);//默认坐标
                    return;
                }
                startPoint = promptres.Value;
            }
        }
        /// <summary>
        /// Both card sets receive the same tilesContent object, so the sheath run overwrites the 页码
        /// and 总页 values left by the twisted-pair run.
        /// </summary>
        public void Draw()
        {
            //开始绘图
            SpinCards spins = new LordevexSpinCards();
            spins.wireContent = this.wireContent;
            spins.tilesContent = this.tilesContent;
            spins.startPoint = this.startPoint;
            spins.Draw();
            SheathCards sheaths = new LordevexSheathCards();
            sheaths.wireContent = this.wireContent;
            sheaths.tilesContent = this.tilesContent;
            sheaths.colorDict = this.colorDict;
            sheaths.startPoint = this.startPoint + new Vector3d(150, 50, 0);
            sheaths.Draw();
        }
    }
    /// <summary>
    /// Wire fix that differs from its base only in the block name it inserts.
    /// </summary>
    public class SelveraWireFix : WireFix
    {
        public SelveraWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            this.blockName = "芜湖瑞昌预装";
        }
    }
}
