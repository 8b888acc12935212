/*
 * Builds short-cut process cards. AllShortCutTorbelia prompts for a construct-number table, then
 * splits the short descriptions into three groups: ordinary entries, merge entries, and entries
 * whose "对应簧片" is "超声波". It draws one ShortCutTorbelia per description, each 150 units right of
 * the previous one. Each ShortCutTorbelia labels its wires from its own data plus the shared
 * construct table and color dictionary. AllShortCutTorbelia.Pack must run after Draw, because Draw
 * creates the merge and ultrasonic lists and sets curinsertpoint. Pack then lays each non-empty
 * group onto frame pages and writes the page's wire rows into the frame's block attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class AllShortCutTorbelia : AllShortCut
    {
        /// <summary>
        /// Filled by Draw from the user's table selection and handed to every child card, where
        /// _draw_text_below_hori looks up "构成号" by "线号".
        /// </summary>
        public StringTable wireConstruct;

        public WireColor colorDict { get; set; }

        /// <summary>
        /// Merge-process cards; created in Draw, so Pack reads null if Draw has not run.
        /// </summary>
        protected List<ShortCut> _mshortCuts { get; set; }

        /// <summary>
        /// Cards whose "对应簧片" is "超声波"; created in Draw and packed last.
        /// </summary>
        protected List<ShortCut> _csbshortCuts { get; set; }

        /// <summary>
        /// Set by Draw to the picked point; PackOperating reads it as the top-left of each group's
        /// pages and moves it 470 units right after each group.
        /// </summary>
        public Point3d curinsertpoint { get; set; }

        /// <summary>
        /// Wraps one description in a ShortCutTorbelia at the given point; Draw fills in colorDict
        /// and wireConstruct afterwards, before calling Draw on the child.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut newShortCut = new ShortCutTorbelia();
            newShortCut.wireContent = wireContent;
            newShortCut.sourceContent = sourceContent;
            newShortCut.wireEnds = _wireEnds;
            newShortCut.shortDescrib = shortDescrib;
            newShortCut.center = insertPoint;
            return newShortCut;
        }

        public override void Draw()
        {
            try
            {
                // Any failure while selecting or parsing the table falls back to an empty table,
                // so the below-line labels come out blank instead of stopping the drawing.
                wireConstruct = Fenbevia.TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                wireConstruct = new StringTable();
            }
            _extract_wire_ends();
            StringTable all_desc = _extract_short_describ();
            StringTable all_desc_m = _extract_merge_describ();
            StringTable all_desc_csb = new StringTable();
            // 获取插入点
            Point3d p = _get_point();
            // Kept for Pack, which starts its frames from this same point.
            curinsertpoint = p;
            Point2d insertPoint = new Point2d(p.X, p.Y);
            //绘制非压接工艺------------------------
            if (all_desc.Count() > 0)
            {
                shortsSort(ref all_desc);
                foreach (StringPair desc in all_desc)
                {
                    // Ultrasonic entries are only collected here; they are drawn after the merge
                    // cards, continuing the same row of insert points.
                    if (desc.Keys.Contains("对应簧片") && desc["对应簧片"] == "超声波")
                    {
                        all_desc_csb.Add(desc);
                    }
                    else
                    {
                        ShortCut newShortCut = _init_one_short(wireContent, sourceContent, _wireEnds, desc, insertPoint);
                        ((ShortCutTorbelia)newShortCut).colorDict = colorDict;
                        ((ShortCutTorbelia)newShortCut).wireConstruct = wireConstruct;
                        newShortCut.Draw();

                        _shortCuts.Add(newShortCut);
                        // One shared insertPoint runs through all three loops, so all cards form a
                        // single horizontal row: with 2 ordinary and 1 merge entry, the merge card
                        // sits at x + 300.
                        insertPoint += new Vector2d(150, 0);
                    }

                }
            }
            //------绘制合压工艺----------------
            _mshortCuts = new List<ShortCut>();
            if (all_desc_m.Count() > 0)
            {
                shortsSort(ref all_desc_m);
                foreach (StringPair desc in all_desc_m)
                {
                    ShortCut newShortCut = _init_one_short(wireContent, sourceContent, _wireEnds, desc, insertPoint);
                    ((ShortCutTorbelia)newShortCut).colorDict = colorDict;
                    ((ShortCutTorbelia)newShortCut).wireConstruct = wireConstruct;
                    newShortCut.Draw();

                    _mshortCuts.Add(newShortCut);
                    insertPoint += new Vector2d(150, 0);
                }
            }

            // ---------绘制超声波焊接工艺---------------

            _csbshortCuts = new List<ShortCut>();
            // Ultrasonic entries are not passed through shortsSort; they keep the order they had
            // in the already sorted ordinary list.
            if (all_desc_csb.Count() > 0)
            {
                foreach (StringPair desc in all_desc_csb)
                {
                    ShortCut newShortCut = _init_one_short(wireContent, sourceContent, _wireEnds, desc, insertPoint);
                    ((ShortCutTorbelia)newShortCut).colorDict = colorDict;
                    ((ShortCutTorbelia)newShortCut).wireConstruct = wireConstruct;
                    newShortCut.Draw();

                    _csbshortCuts.Add(newShortCut);
                    insertPoint += new Vector2d(150, 0);
                }
            }
        }

        /// <summary>
        /// Packs each non-empty group into its own set of pages; the order here fixes the column
        /// order, since every PackOperating call moves curinsertpoint 470 to the right.
        /// </summary>
        public override void Pack()
        {
            if (_shortCuts.Count() > 0)
            {
                PackOperating(_shortCuts, "接线操作卡片");
            }
            if (_mshortCuts.Count() > 0)
            {
                PackOperating(_mshortCuts, "合压操作卡片");
            }
            if (_csbshortCuts.Count() > 0)
            {
                PackOperating(_csbshortCuts, "超声波焊接操作卡片");
            }
        }

        /// <summary>
        /// Takes the first packNum indexes from _toBePack, which is shared by ref with
        /// PackOperating, and gathers those cards' wires in order. It numbers each wire by its
        /// running position on the page and writes attributes named key+count into the frame block.
        /// For example, the third wire's number goes to "线号3".
        /// </summary>
        protected void RenewWireInfo(List<ShortCut> _shortCuts, ref List<int> _toBePack, int packNum,ObjectId frame)
        {
            StringTable allRenew = new StringTable();
            for (int i = 0; i < packNum; i++)
            {
                // Removing from the front keeps _toBePack aligned with the card groups
                // PackOperating has not yet placed.
                int nextPack = _toBePack[0];
                _toBePack.RemoveAt(0);
                ShortCutTorbelia inShort = _shortCuts[nextPack] as ShortCutTorbelia;
                allRenew += inShort.get_all_short_wire();
            }


            int count = 0;
            List<string> norm = new List<string>() { "序号", "线号", "线种", "颜色", "线径", "裁线长度" };
            StringPair did = new StringPair();
            StringPair res = new StringPair();
            foreach (StringPair wire in allRenew)
            {
                count += 1;
                // A wire without its own "序号" gets its position on this page, starting at 1.
                if (!wire.Keys.Contains("序号"))
                {
                    wire.Add("序号",count.ToString());
                }
                // Reduces each wire to the six columns in norm, so every row writes the same
                // attribute names.
                List<string> extract = wire ^ norm;
                did = new StringPair(norm, extract);

                foreach (string key in did.Keys)
                {
                    if (wire.Keys.Contains(key))
                    {
                        res.Add(key + count, wire[key]);
                    }
                    else
                    {
                        // Missing columns are written as empty strings, so a reused frame block
                        // does not keep stale values for that row.
                        res.Add(key + count, "");
                    }
                }
            }
            Fenbevia.AttribBlock.UpdateBlockAttrib(frame, res);
        }

        /// <summary>
        /// Lays the entity groups of one card list onto as many frame pages as needed, each page
        /// 300 below the previous one. It fills each page's wire table through RenewWireInfo, then
        /// numbers the pages.
        /// </summary>
        public void PackOperating(List<ShortCut> _shortCuts, string name)
        {
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach (ShortCut one in _shortCuts)
            {
                entitys.Add(one.entitys);
            }
            // 获取当前插入点
            Point3d p = curinsertpoint;
            // Reserves a new column for the next group while this group keeps using p.
            curinsertpoint = p + new Vector3d(470, 0, 0);
            StringPair frameS = new StringPair();

            // Indexes of the cards not yet placed; consumed in step with entitys so RenewWireInfo
            // reads the right cards.
            List<int> _toBePack = new List<int>();
            for (int i = 0; i < _shortCuts.Count;i++)
            {
                _toBePack.Add(i);
            }

            // 如果指定了图纸模板
            if (tilesContent != null)
            {
                // Only the "图号", "日期", "名称" and "版本" title fields with non-empty values are copied
                // into the frame attributes.
                if(tilesContent.Keys.Contains("图号") && tilesContent["图号"] != "")
                {
                    string frameNum = tilesContent["图号"];
                    frameS.Add("图号",frameNum);
                }
                if (tilesContent.Keys.Contains("日期") && tilesContent["日期"] != "")
                {
                    string frameNum = tilesContent["日期"];
                    frameS.Add("日期",frameNum);
                }
                if (tilesContent.Keys.Contains("名称") && tilesContent["名称"] != "")
                {
                    string frameNum = tilesContent["名称"];
                    frameS.Add("名称",frameNum);
                }
                if (tilesContent.Keys.Contains("版本") && tilesContent["版本"] != "")
                {
                    string frameNum = tilesContent["版本"];
                    frameS.Add("版本",frameNum);
                }

            }
            if (frameS != null)
            {
                // Rebuilds the pair and drops placement keys, so the frame block name is always
                // "短路工艺卡外框" and the insert point comes from pack.insertPoint.
                frameS = new StringPair(frameS.Keys, frameS ^ frameS.Keys);
                frameS.Remove("块名");
                frameS.Remove("插入点X");
                frameS.Remove("插入点Y");
                frameS.Add("块名","短路工艺卡外框");
            }
            else
            {
                frameS = new StringPair(new string[]{ "块名"}, new string[] { "短路工艺卡外框" });
            }
            // The card title replaces any earlier "工艺卡名称", so each group's pages carry their own
            // title.
            if (name != "")
            {
                frameS.Remove("工艺卡名称");
                frameS.Add("工艺卡名称", name);
            }


            List<EntityPack> frames = new List<EntityPack>();
            int pageTotal = 0;
            while (entitys.Count > 0)
            {
                EntityPack pack = new EntityPack();
                pack.outFrame = frameS;
                // Fixed window inside the frame, relative to its insert point, where the card
                // groups may be placed.
                pack.minShift = new Point2d(220.53,-285.14);
                pack.maxShift = new Point2d(409.2, -80.26);
                pack.insertPoint = new Point2d(p.X,p.Y);
                pack.vertical = true;
                pageTotal = entitys.Count();
                // The drop in entitys.Count across this call is taken as the number of groups
                // placed on this page.
                if (pack.Pack(entitys) == false)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");


                    // A group that cannot fit is dropped together with its index, so the loop
                    // still ends and later indexes stay aligned.
                    if (entitys.Count > 0)
                    {
                        // wire 打包失败
                        entitys.RemoveAt(0);
                        _toBePack.RemoveAt(0);
                    }
                }
                else
                {
                    frames.Add(pack);
                    p -= new Vector3d(0, 300, 0);

                    // 更新
                    int diffnum = pageTotal - entitys.Count();
                    // Writes the wires of exactly the cards just placed into this page's frame.
                    RenewWireInfo(_shortCuts, ref _toBePack, diffnum, pack.framObj);
                }
            }
            // Page numbers start at 1 and each page is told the final page count once all are
            // known.
            for (int i = 0; i < frames.Count; i++)
            {
                frames[i].SetPage(1 + i);
                frames[i].TotalPage(frames.Count);
            }

        }

    }

    /// <summary>
    /// One short-cut card: draws labels above and below the shorting mark and at each wire end, and
    /// reports its wires for the frame table.
    /// </summary>
    public class ShortCutTorbelia : ShortCut
    {
        public StringTable wireConstruct;

        public WireColor colorDict { get; set; }

        public ShortCutTorbelia()
        {
            // loadConfig runs only when the object is exactly this type, not a subclass.
            if (this.GetType() == typeof(ShortCutTorbelia))
            {
                //这里，初始化的就是特殊的部分
                loadConfig();
            }
        }

        protected override void _prepare_geo_param()
        {
            _center = new Point2d();
            // _recSize.Y also sets the gap of the label above the mark: _center.Y + 2.5 + 1.
            _recSize = new Point2d(10, 2.5);
            _slopWide = 20;
            _slopInter = 10;
            _horExt = 25;
        }

        /// <summary>
        /// Returns the left and right wires plus a copy of the left bypass when _byPassed, sorted
        /// by "线号" for the frame table rows.
        /// </summary>
        public StringTable get_all_short_wire()
        {
            StringTable tableRes = new StringTable();
            tableRes += _leftWire;
            tableRes += _rightWire;
            if (_byPassed)
            {
                tableRes.Add(new StringPair(_leftByPass));
            }
            if (tableRes.Count() > 0)
            {
                // Splits each number at the first '.' and compares the part before it, then the
                // part after it; "12.1" sorts before "12.2", and "12" before "12.1" because its
                // empty suffix compares lowest. Parts are compared as strings, so "10" sorts
                // before "9".
                tableRes.Sort(delegate (StringPair p,StringPair q) 
                { 
                    string leftNumber = p["线号"];
                    string rightNumber = q["线号"];
                    string leftConstruct = leftNumber;
                    string leftSuffix = "";
                    string rightConstruct = rightNumber;
                    string rightSuffix = "";
                    if (leftNumber.IndexOf('.') > -1)
                    {
                        string[] leftParts = leftNumber.Split('.');
                        leftConstruct = leftParts[0];
                        leftSuffix = leftParts[1];
                    }
                    if (rightNumber.IndexOf('.') > -1)
                    {
                        string[] rightParts = rightNumber.Split('.');
                        rightConstruct = rightParts[0];
                        rightSuffix = rightParts[1];
                    }

                    if (leftConstruct.CompareTo(rightConstruct) == 0)
                    {
                        return leftSuffix.CompareTo(rightSuffix);
                    }
                    else
                    {
                        return leftConstruct.CompareTo(rightConstruct);
                    }
                }    
                );
            }

            return tableRes;
        }

        protected override void _draw_text_above_squre(Point2d insert)
        {
            Fenbevia.CadSimpleSkitch css = create_css();
            string drawText = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"];
            // Placed relative to _center, not to insert; the text is "<对应簧片>*<E1>".
            Point2d center = _center + new Vector2d(0, _recSize.Y + 1);
            _short_ents.Add(css.DrawText(drawText, center, center, 'c'));
            css.Commit();
        }

        /// <summary>
        /// Draws the "辅助" text centered at insert, or an empty text when the key is absent.
        /// </summary>
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string drawText = "";
            if (shortDescrib.Keys.Contains("辅助"))
            {
                drawText = shortDescrib["辅助"];
            } 
            char lrc = 'C';
            Fenbevia.CadSimpleSkitch css = create_css();
            _short_ents.Add(css.DrawText(drawText, insert, insert, lrc));
            css.Commit();
        }

        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            StringPair wireByDir = _get_side_wire(side, num);
            // The code treats the three values as gauge, color and cut length, in that order.
            List<string> outPair = wireByDir ^ new string[] { "线径", "颜色", "裁线长度" };
            if (colorDict != null && colorDict != null)
            {
                outPair[1] = colorDict.ecColorTrans(outPair[1]);
            }
            int trans = 0;
            if (outPair[2] != "")
            {
                var digit = Convert.ToDouble(outPair[2]);
                trans = Convert.ToInt32(digit);
                outPair[2] = trans.ToString();
            }
            outPair.Reverse();
            // Reverse plus this fold restores the original order, joined by spaces: [len, color,
            // gauge] gives "gauge color len".
            string drawText = outPair.Aggregate((p, n) => n = n + " " + p);
            char lrc = 'C';
            Fenbevia.CadSimpleSkitch css = create_css();
            _short_ents.Add(css.DrawText(drawText, insert, insert, lrc));
            css.Commit();
        }

        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            // Places the construct number 1 unit below the wire line.
            Point2d insertFix = insert - new Vector2d(0, 1); //修正后的插入点
            StringPair wireByDir = _get_side_wire(side, num);
            string drawText = "";
            string wireNumber = wireByDir["线号"];
            // Only the first matching row of the construct table is used; no match leaves the
            // label empty.
            StringTable res = wireConstruct ^ new StringPair(new string[] { "线号" }, new string[] { wireNumber });
            if (res.Count() > 0)
            {
                StringPair wireInfor = res[0];
                if (wireInfor["构成号"] != "")
                {
                    drawText = wireInfor["构成号"];
                }
            }
            char lrc = 'C';
            Fenbevia.CadSimpleSkitch css = create_css();
            _short_ents.Add(css.DrawText(drawText, insertFix, insertFix, lrc));
            css.Commit();
        }

        /// <summary>
        /// Decides whether the wire at this end lands on "端子1" or "端子2" by comparing its "位置" (and
        /// "孔位" when present) with the card's first and second positions. It then draws the wire
        /// number and that terminal value beside the end.
        /// </summary>
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair wireByDir = _get_side_wire(side, num);
            string drawText_1 = "";
            string drawText_2 = "";
            if (wireByDir.Keys.Contains("孔位"))
            {
                if (wireByDir["位置"] == wireByDir["位置1"] && wireByDir["孔位"] == wireByDir["孔位1"])
                {
                    drawText_1 = "端子1";
                }
                else if (wireByDir["位置"] == wireByDir["位置2"] && wireByDir["孔位"] == wireByDir["孔位2"])
                {
                    drawText_1 = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (wireByDir["位置1"] == wireByDir["位置2"]) // 在某一，侧连续两个端子接线
            {
                // When both terminals share a position, the terminal without a "孔位" entry is
                // chosen.
                if (wireByDir["位置"] == wireByDir["位置1"] && !wireByDir.Keys.Contains("孔位1"))
                {
                    drawText_1 = "端子1";
                }
                else if (wireByDir["位置"] == wireByDir["位置2"] && !wireByDir.Keys.Contains("孔位2"))
                {
                    drawText_1 = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (wireByDir["位置"] == wireByDir["位置1"])
            {
                drawText_1 = "端子1";
            }
            else if (wireByDir["位置"] == wireByDir["位置2"])
            {
                drawText_1 = "端子2";
            }
            else if (_leftByPass != null && wireByDir["线号"] != _leftByPass["线号"])
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            else if (_rightByPass != null && wireByDir["线号"] != _rightByPass["线号"])
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }

            // First entry is the wire number; second is the value stored under the chosen terminal
            // key.
            List<string> outPair = wireByDir ^ new string[] { "线号", drawText_1 };

            List<Point2d> pos = new List<Point2d>();
            char lrc;
            // Left ends are right-aligned 4 units to the left, right ends left-aligned 4 units to
            // the right; the first line is 1.5 above the end, the second 3 below.
            if (side == "left")
            {
                lrc = 'R';
                pos.Add(insert + new Vector2d(-4, 1.5));
                pos.Add(insert - new Vector2d(4, 3));
            }
            else
            {
                lrc = 'L';
                pos.Add(insert + new Vector2d(4, 1.5));
                pos.Add(insert - new Vector2d(-4, 3));
            }
            Fenbevia.CadSimpleSkitch css = create_css();
            for (int i = 0; i < 2; i++)
            {
                
                // An empty terminal value is drawn as "?".
                if (i == 1)
                {
                    drawText_2 = outPair[i];
                    if (drawText_2 == "")
                    {
                        outPair[1] = "?";
                    }
                }
                _short_ents.Add(css.DrawText(outPair[i], pos[i], pos[i], lrc));
            }
            css.Commit();
        }

        /// <summary>
        /// Fits this card's entities inside a 200-wide box reaching down 10 units per wire row. It
        /// then adds two tiny marker lines at the top and bottom of the card and hides them.
        /// </summary>
        public override void Pack()
        {
            StringTable Wires = _leftWire + _rightWire;
            int pageVert = Wires.Count();
            if (_byPassed)
            {
                pageVert += 1;
            }
            double vertDiff = 5;
            // For example, 3 wires plus a bypass give 4 rows and a depth of 40.
            int subHeight = pageVert * 10;

            EntityPack pack = new EntityPack();
            pack.minShift = new Point2d(0,  - subHeight);
            pack.maxShift = new Point2d(200, 0);

            pack.insertPoint = _center;

            List<List<ObjectId>> shortGroup = new List<List<ObjectId>>();
            shortGroup.Add(_short_ents);

            if (pack.Pack(shortGroup) == false)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡內框，请核查！");
            }

            Fenbevia.CadSimpleSkitch css = create_css();
            Point3d startMarkPoint = new Point3d(0, vertDiff, 0);
            Point3d endMarkPoint = new Point3d(0, - subHeight, 0);
            Vector3d cenv = new Vector3d(_center.X, _center.Y, 0);
            endMarkPoint += cenv;
            startMarkPoint += cenv;
            // Marks the bottom at _center - 40 and the top 5 above _center.
            _short_ents.Add(css.DrawLine(endMarkPoint, endMarkPoint + new Vector3d(0.1, 0, 0)));

            _short_ents.Add(css.DrawLine(startMarkPoint, startMarkPoint + new Vector3d(0.1, 0, 0)));
            css.Commit();

            //隐藏掉调整线
            css = new Fenbevia.CadSimpleSkitch();
            // Hides the two markers by index, so they must be the last two entries added to
            // _short_ents.
            css.Hide(_short_ents[_short_ents.Count - 1]);
            css.Hide(_short_ents[_short_ents.Count - 2]);
            css.Commit();


        }

    }

}
