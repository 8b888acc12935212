/*
 * Builds the drawing content for wire process cards in AutoCAD, in three families: a short-circuit
 * diagram (ShortCutDrabeza), twisted-wire cards (DrabezaSpinCard/DrabezaSpinCards) and
 * sheathed-wire cards (DrabezaSheathCard/DrabezaSheathCards). The short-circuit class overrides
 * drawing hooks that each create entities with a Fenbevia.CadSimpleSkitch, commit them and append
 * them to _short_ents. Each *Cards.Draw validates its inputs, merges construction numbers into
 * wireContent, groups the wires with SpinSheathWire, then creates one card per group. It stacks
 * the cards 100 units apart and numbers their pages through the shared tilesContent. Each card
 * flattens its wires' fields into one indexed StringPair and inserts it as an attribute block.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices; //Application类

using Autodesk.AutoCAD.DatabaseServices; //Database类及TransactionManager类
using Autodesk.AutoCAD.Geometry; //Point3d
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices.Core;

using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Wire
{
    //short
    public class ShortCutDrabeza : ShortCut
    {

        /// <summary>
        /// Optional color translator; when it is null, the color field is drawn exactly as it
        /// appears in the wire data.
        /// </summary>
        public WireColor colorDict { get; set; }

        /// <summary>
        /// Fixes the layout constants that the base-class drawing steps read, so it has to run
        /// before any of the _draw_* methods use _center or _recSize.
        /// </summary>
        protected override void _prepare_geo_param()
        {
            _center = new Point2d(0, 0);
            // Width 15 and height 2.5 of the central rectangle, which is drawn around _center.
            _recSize = new Point2d(15, 2.5);
            _slopWide = 10;// 斜线起始端斜线间距
            _slopInter = 10;// 斜线结尾端斜线间距
            _horExt = 35;// 近端水平线长度
        }
        protected override void _draw_center_squre()
        {
            // Each drawing step uses a fresh CadSimpleSkitch and ends with Commit, so the entities
            // it adds to _short_ents are committed as soon as that step finishes.
            Fenbevia.CadSimpleSkitch skit = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(skit.DrawSqure(_center, _recSize));
            // The two corners (-85,-28) and (85,28) mark a fixed 170 by 56 frame around the
            // center.
            Point2d leftBt = _center + new Vector2d(-85, -28);
            Point2d rightTp = _center + new Vector2d(85, 28);
            Point2d leftBtForShow = _center + new Vector2d(-85.01, -28);
            Point2d rightTpForShow = _center + new Vector2d(85.01, 28);
            // Each of these lines is only 0.01 long, starting at one frame corner. Together they
            // make the entities in _short_ents reach out to the corners while drawing next to
            // nothing.
            _short_ents.Add(skit.DrawLine(new Point3d(leftBt.X, leftBt.Y, 0), new Point3d(leftBtForShow.X, leftBtForShow.Y, 0)));
            _short_ents.Add(skit.DrawLine(new Point3d(rightTp.X, rightTp.Y, 0), new Point3d(rightTpForShow.X, rightTpForShow.Y, 0)));
            skit.Commit();
            // The lines are hidden in a second sketch after the first commit. The last two entries
            // of _short_ents are the two corner lines just added, so they are in the drawing but
            // not visible.
            skit = new Fenbevia.CadSimpleSkitch();
            skit.Hide(_short_ents[_short_ents.Count - 1]);
            skit.Hide(_short_ents[_short_ents.Count - 2]);
            skit.Commit();

        }
        /// <summary>
        /// Writes one wire's 线种, 线径, 颜色 and 裁线长度 as a single space-separated label at the insert
        /// point above the horizontal wire line.
        /// </summary>
        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair pair = _get_side_wire(side, num);
            // The result is read by position, so index 2 holds the 颜色 value because 颜色 is the
            // third requested key.
            List<string> infor = pair ^ new string[] { "线种", "线径", "颜色", "裁线长度" };
            if (colorDict != null)
            {
                infor[2] = colorDict.ecColorTrans(infor[2]);
            }
            // Reversing and then folding with n + " " + p puts the fields back in their first
            // order. For [a,b,c,d] the reversed list is [d,c,b,a], and the fold gives "c d", then
            // "b c d", then "a b c d".
            infor.Reverse();
            // Both sides get centre justification.
            char justi = (side == "left" ? 'C' : 'C');
            Fenbevia.CadSimpleSkitch skit = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(skit.DrawText(infor.Aggregate((p, n) => n += " " + p), insert, insert, (double)2.5, (double)0.8, justi));
            skit.Commit();

        }
        /// <summary>
        /// Works out which of the wire's two terminal fields (端子1 or 端子2) belongs to the end being
        /// drawn and writes that value below the horizontal line. It writes "?" when none is found.
        /// </summary>
        protected override void _draw_text_below_hori(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair pair = _get_side_wire(side, num);
            String terminalName = "";
            String terminal = "";

            // When the wire has a 孔位, the end is found by matching both 位置 and 孔位 against the
            // numbered pairs. If neither pair matches, the user gets an alert.
            if (pair.Keys.Contains("孔位"))
            {
                if (pair["位置"] == pair["位置1"] && pair["孔位"] == pair["孔位1"])
                {
                    terminalName = "端子1";
                }
                else if (pair["位置"] == pair["位置2"] && pair["孔位"] == pair["孔位2"])
                {
                    terminalName = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }            
            else if (pair["位置1"] == pair["位置2"])
            {
                // When both ends share one 位置, the end that has no hole-position key of its own is
                // the one chosen.
                if (pair["位置"] == pair["位置1"] && !pair.Keys.Contains("孔位1"))
                {
                    terminalName = "端子1";
                }
                else if (pair["位置"] == pair["位置2"] && !pair.Keys.Contains("孔位2"))
                {
                    terminalName = "端子2";
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            else if (pair["位置"] == pair["位置1"])
            {
                terminalName = "端子1";
            }
            else if (pair["位置"] == pair["位置2"])
            {
                terminalName = "端子2";
            }
            else if (_leftByPass != null && pair["线号"] != _leftByPass["线号"])
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            else if (_rightByPass != null && pair["线号"] != _rightByPass["线号"])
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
            }
            // terminalName stays "" if no branch picked a terminal. The value looked up for it is
            // then replaced by "?" below when it comes back empty.
            List<String> infor = pair ^ new string[] { terminalName };
            terminal = infor[0];
            if (terminal == "")
            {
                terminal = "?";
            }
            char justi = (side == "left" ? 'C' : 'C');
            Fenbevia.CadSimpleSkitch skit = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(skit.DrawText(terminal, insert, insert, (double)2.5, (double)0.8, justi));
            skit.Commit();

        }
        /// <summary>
        /// Draws the 对应簧片 and E1 values of shortDescrib, joined by "*", centred 1 unit above the
        /// top edge of the rectangle. It ignores the insert argument.
        /// </summary>
        protected override void _draw_text_above_squre(Point2d insert)
        {
            Fenbevia.CadSimpleSkitch skit = new Fenbevia.CadSimpleSkitch();
            String spr = shortDescrib["对应簧片"] + "*" + shortDescrib["E1"];
            // With _recSize.Y of 2.5 the text sits at (0, 3.5) relative to _center.
            Point2d pt = _center + new Vector2d(0, _recSize.Y + 1);
            _short_ents.Add(skit.DrawText(spr, pt, pt, (double)2.5, (double)0.8, 'c'));
            skit.Commit();
        }
        protected override void _draw_text_below_squre(Point2d insert)
        {
            String aux = "";
            // 辅助 is optional; when shortDescrib lacks it, an empty text is still drawn at the
            // insert point.
            if (shortDescrib.Keys.Contains("辅助"))
            {
                aux = shortDescrib["辅助"];
            }
            char justi = (true ? 'C' : 'C');
            Fenbevia.CadSimpleSkitch skit = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(skit.DrawText(aux, insert, insert, (double)2.5, (double)0.8, justi));
            skit.Commit();
        }
        /// <summary>
        /// Labels the wire end with its 线号, or with "?" when the number is empty.
        /// </summary>
        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            Fenbevia.StringPair pair = _get_side_wire(side, num);
            string code = "";
            List<string> infor = pair ^ new string[] { "线号" };
            char justi;
            // Left-end labels are right-justified and right-end labels left-justified, so each
            // label runs outward from the end of its wire.
            if (side == "left")
            {
                justi = 'R';
            }
            else
            {
                justi = 'L';
            }
            code = infor[0];
            if (code == "")
            {
                code = "?";
            }
            Fenbevia.CadSimpleSkitch skit = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(skit.DrawText(code, insert, insert, (double)2.5, (double)0.8, justi));
            skit.Commit();
        }
        /// <summary>
        /// Does nothing here, so calling it adds no further step after the drawing methods.
        /// </summary>
        public override void Pack()
        {


        }
    } //end of short

    //spin
    public class DrabezaSpinCard : SpinCard
    {
        /// <summary>
        /// Assigned by DrabezaSpinCards.Draw; no method in this class reads it.
        /// </summary>
        public Fenbevia.StringTable wireConstruct { get; set; }
        /// <summary>
        /// Table of rows of key/value pairs. Each row lists its wires' 电线构成号 entries plus one
        /// 绞线、护套线构成号 entry for the combined construction number.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public DrabezaSpinCard() : base()
        {
        }
        /// <summary>
        /// Finds the combined construction number for this card's wires by comparing the set of 构成号
        /// values with each row of spinConstruct. The comparison ignores order but counts
        /// duplicates.
        /// </summary>
        private string _get_total_construct()
        {
            // A wire without 构成号 adds "", so the count still equals the number of wires.
            List<string> wire_constructs = (from p in spinWire
                                            select p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            wire_constructs.Sort();
            if (spinConstruct == null)
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            // Both lists are sorted, so comparing them position by position tests equality
            // regardless of order. For example, wires A2 and A1 give [A1,A2], which matches a row
            // whose 电线构成号 entries are A2 and A1.
            foreach (List<KeyValuePair<string, string>> x in spinConstruct)
            {
                List<string> construct = (from p in x.FindAll(p => p.Key == "电线构成号")
                                          select p.Value).ToList();
                construct.Sort();
                // A row with a different number of wire entries can never match.
                if (wire_constructs.Count == construct.Count)
                {
                    List<KeyValuePair<string, string>> compare = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < wire_constructs.Count; i++)
                    {
                        compare.Add(new KeyValuePair<string, string>(wire_constructs[i], construct[i]));
                    }
                    if (compare.FindAll(p => p.Key == p.Value).Count == construct.Count)
                    {
                       return x.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }
            // An empty string means no row of spinConstruct matched these wires.
            return "";
        }
        /// <summary>
        /// Merges the fields of every wire in the group into one StringPair. Each key is renamed
        /// with the wire's 1-based position, so fields from different wires do not collide on the
        /// card.
        /// </summary>
        protected override Fenbevia.StringPair _get_wire_info()
        {
            Fenbevia.StringPair pair_all = new Fenbevia.StringPair();

            // An empty wireInfo only writes a message to the command line; processing continues.
            if ( wireInfo == null || wireInfo.Count == 0)
            {
                ed.WriteMessage("\n绞线组" + _get_all_wire_code() + "从电线中提取的预定义信息为空！");
            }
            Fenbevia.StringPair pair_constr = new Fenbevia.StringPair();
            int i = 0;
            String code = "";
            Fenbevia.StringTable pairX = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair pair in spinWire)
            {
                i++;
                wireInfo.Clear();
                // The base field list is rebuilt for every wire, because the optional blade fields
                // below are appended to it per wire.
                wireInfo = (new String[]{ "构成号", "线号", "颜色",  "裁线长度", "端子1", "剥皮1", "剥皮2", "端子2", "防水栓1", "防水栓2","预装1","预装2","辅助1","辅助2" }).ToList();
                List<String> infor = pair ^ wireInfo;
                if (pair.Keys.Contains("线号") && pair["线号"] != "")
                {
                    code = pair["线号"];
                    // Looks up this wire's rows in the 下线分析 table (xxfxContent) by 线号; only the
                    // first match is used.
                    pairX = xxfxContent ^ new Fenbevia.StringPair(new string[] { "线号" }, new string[] { code });
                    if (pairX.Count() > 0)
                    {
                        Fenbevia.StringPair infX = pairX[0];
                        // Each copper height or width that is present and non-empty is appended to
                        // both lists together. This keeps field names and values aligned by index.
                        if (infX.Keys.Contains("左端子铜线高度") && infX["左端子铜线高度"] != "")
                        {
                            wireInfo.Add("内刀高度1");
                            infor.Add(infX["左端子铜线高度"]);
                        }
                        if (infX.Keys.Contains("左端子铜线宽度") && infX["左端子铜线宽度"] != "")
                        {
                            wireInfo.Add("内刀宽度1");
                            infor.Add(infX["左端子铜线宽度"]);
                        }
                        if (infX.Keys.Contains("右端子铜线高度") && infX["右端子铜线高度"] != "")
                        {
                            wireInfo.Add("内刀高度2");
                            infor.Add(infX["右端子铜线高度"]);
                        }
                        if (infX.Keys.Contains("右端子铜线宽度") && infX["右端子铜线宽度"] != "")
                        {
                            wireInfo.Add("内刀宽度2");
                            infor.Add(infX["右端子铜线宽度"]);
                        }
                    }
                }
                // A name ending in "1" becomes base + i + "A", one ending in "2" becomes base + i
                // + "B", and any other name gets i appended. For the second wire, 端子1 becomes
                // 端子2A, 剥皮2 becomes 剥皮2B and 线号 becomes 线号2.
                List<string> index = wireInfo.Select(p => p.Substring(p.Length - 1, 1) == "1" ?
                    p.Substring(0, p.Length - 1) + i.ToString() + "A" : p.Substring(p.Length - 1, 1) == "2" ?
                    p.Substring(0, p.Length - 1) + i.ToString() + "B" : p + i.ToString()).ToList();
                pair_all += new Fenbevia.StringPair(index, infor);
            }
            return pair_all;
        }
        /// <summary>
        /// Builds one attribute block for the twisted group. It combines the per-wire fields, the
        /// title-block fields, the construction number and the twist data from the 下线分析 table.
        /// </summary>
        public override void Draw()
        {
            // An empty group is an error for a single card; the caller catches it and shows it as
            // a message box.
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new Exception("绞线组内没有一根电线");
            }
            Fenbevia.StringPair card_infor = _get_wire_info();
            if (tilesContent != null)
            {
                card_infor += tilesContent;
            }
            card_infor.Add("构成号", _get_total_construct());
            card_infor.Add("绞距", _get_xxfx_spin_infor("绞距"));
            card_infor.Add("绞后长度", _get_xxfx_spin_infor("绞后长度"));
            card_infor.Add("绞线方向", _get_xxfx_spin_infor_str("绞线方向"));
            card_infor.Add("开叉长度", _get_xxfx_spin_infor("开叉长度"));
            // The block template is chosen by wire count: 2 or fewer use 绞线工艺卡2, exactly 3 use
            // 绞线工艺卡3, and 4 or more use 绞线工艺卡4.
            if (spinWire.Count <= 2)
            {
                card_infor.Add("块名", "绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                card_infor.Add("块名", "绞线工艺卡3");
            }
            else
            {
                card_infor.Add("块名", "绞线工艺卡4");
            }

            // The block is placed by insertPoint, while these attributes carry a fixed origin.
            card_infor.Add("插入点X", "0.0");
            card_infor.Add("插入点Y", "0.0");
            entitys.Add(Fenbevia.AttribBlock.InsertBlock(card_infor, insertPoint));

        }
    } //end of spincard
    /// <summary>
    /// Turns the selected wires into a stack of twisted-wire cards, one per group formed from wires
    /// whose prefix is jx or JX.
    /// </summary>
    public class DrabezaSpinCards:SpinCards
    {
        public Fenbevia.StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        /// <summary>
        /// Adds one requirement on top of the base checks: a 下线分析 table has to be selected. An
        /// empty return means all checks passed.
        /// </summary>
        protected override string _precheck()
        {
            string baseCheckResult = base._precheck();
            if (baseCheckResult != "")
            {
                return baseCheckResult;
            }
            if (xxfxContent == null || xxfxContent.Count == 0)
            {
                return "\n没有选中下线分析表";
            }
            return "";
        }
        /// <summary>
        /// Copies 构成号 from wireConstruct into each wire of wireContent that lacks it, matching the
        /// first row with the same 线号. A 构成号 already on a wire is never overwritten.
        /// </summary>
        private void _merge_wire_construct()
        {
            IEnumerator<Fenbevia.StringPair> iter = wireContent.GetEnumerator();
            Fenbevia.StringPair pairFrom;
            while (iter.MoveNext())
            {
                String Code = iter.Current["线号"]; 
                pairFrom = wireConstruct.Find(p => (p.Keys.Contains("线号") && p["线号"] == Code));
                if (pairFrom != null && !iter.Current.Keys.Contains("构成号"))
                {
                    iter.Current.Add("构成号", pairFrom["构成号"]);
                }
            }
        }
        /// <summary>
        /// Steps run in a fixed order: check inputs, fill in construction numbers, group, number
        /// the pages, then draw each card below the one before.
        /// </summary>
        public override void Draw()
        {
            string result = _precheck();
            if (result != "")
            {
                ed.WriteMessage("\n" + result);
                return;
            }

            // This has to run before grouping, because each card builds its combined construction
            // number from the 构成号 on its wires.
            _merge_wire_construct(); 

            SpinSheathWire wires = new SpinSheathWire();
            wires.wireContent = wireContent;
            wires.prefix = (new String[] { "jx", "JX" }).ToList();
            wires.SpinSheathGroup();// group it more than 4

            Autodesk.AutoCAD.Geometry.Point3d pt = startPoint + new Vector3d(0, 0, 0);

            // Removing and re-adding gives 页码 and 总页 fresh values. This only happens when the
            // title block already defines these fields.
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
                tilesContent.Add("页码", "");
            }
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
                // The total page count is the number of groups, since each group becomes one card.
                tilesContent.Add("总页", wires.wireGroups.Count.ToString());
            }

            int page = 0;
            try
            {
                foreach (Fenbevia.StringTable x in wires.wireGroups)
                {
                    page += 1;
                    // The same tilesContent is handed to each card, and 页码 is overwritten just
                    // before that card's Draw. Each card therefore has to read its page number
                    // while it draws.
                    tilesContent["页码"] = page.ToString();
                    SpinCard card = new DrabezaSpinCard();
                    card.spinWire = x;
                    ((DrabezaSpinCard)card).wireConstruct = this.wireConstruct;
                    ((DrabezaSpinCard)card).spinConstruct = this.spinConstruct;
                    ((DrabezaSpinCard)card).xxfxContent = this.xxfxContent;
                    card.tilesContent = this.tilesContent;
                    card.insertPoint = pt + new Vector3d(0, 0, 0);
                    // Each card is placed 100 units below the one before, starting at startPoint.
                    pt = pt + new Vector3d(0, -100, 0);
                    card.Draw();
                    cards.Add(card);
                }
            }
            catch (Exception ex)
            {
                // An exception from any card stops the loop and is shown in a message box. Cards
                // already drawn stay in cards.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

    }

    //sheath
    public class DrabezaSheathCard : SheathCard
    {
        /// <summary>
        /// Rows that map sets of wire 构成号 values to a combined construction number, used in the
        /// same way as by the twisted-wire card.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public DrabezaSheathCard():base()
        {
        }
        /// <summary>
        /// Uses the same order-independent matching as the twisted card, but over SheathWire. It
        /// returns the 绞线、护套线构成号 of the first row whose 电线构成号 values equal the wires' 构成号 values.
        /// </summary>
        private string _get_total_construct()
        {
            List<string> wire_constructs = (from p in SheathWire
                                            select p.Keys.Contains("构成号")? p["构成号"] : "").ToList();
            wire_constructs.Sort();
            if (spinConstruct == null)
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach (List<KeyValuePair<string, string>> x in spinConstruct)
            {
                List<string> construct = (from p in x.FindAll(p => p.Key == "电线构成号")
                                          select p.Value).ToList();
                construct.Sort();
                if (wire_constructs.Count == construct.Count)
                {
                    List<KeyValuePair<string, string>> compare = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < wire_constructs.Count; i++)
                    {
                        compare.Add(new KeyValuePair<string, string>(wire_constructs[i], construct[i]));
                    }
                    if (compare.FindAll(p => p.Key == p.Value).Count == construct.Count)
                    {
                        return x.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Same per-wire flattening as the twisted card: i starts at 1 and suffixes 1 and 2 become
        /// iA and iB. Here the field list carries 闭口管 and 热缩管 in place of 预装 and 辅助.
        /// </summary>
        protected override Fenbevia.StringPair _get_wire_info()
        {
            Fenbevia.StringPair pair_all = new Fenbevia.StringPair();

            Fenbevia.StringPair pair_constr = new Fenbevia.StringPair();
            int i = 0;
            String code = "";
            Fenbevia.StringTable pairX = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair pair in SheathWire)
            {
                i++;
                wireInfo.Clear();
                wireInfo = (new String[] { "构成号", "线号", "颜色",  "裁线长度", "端子1", "剥皮1", "剥皮2", "端子2", "防水栓1", "防水栓2", "闭口管1", "闭口管2", "热缩管1", "热缩管2" }).ToList();
                // Values come back by position and must line up with wireInfo, because the two
                // lists are zipped into a StringPair below.
                List<String> infor = pair ^ wireInfo;
                if (pair.Keys.Contains("线号") && pair["线号"] != "")
                {
                    code = pair["线号"];
                    pairX = xxfxContent ^ new Fenbevia.StringPair(new string[] { "线号" }, new string[] { code });
                    if (pairX.Count() > 0)
                    {
                        Fenbevia.StringPair infX = pairX[0];
                        if (infX.Keys.Contains("左端子铜线高度") && infX["左端子铜线高度"] != "")
                        {
                            wireInfo.Add("内刀高度1");
                            infor.Add(infX["左端子铜线高度"]);
                        }
                        if (infX.Keys.Contains("左端子铜线宽度") && infX["左端子铜线宽度"] != "")
                        {
                            wireInfo.Add("内刀宽度1");
                            infor.Add(infX["左端子铜线宽度"]);
                        }
                        if (infX.Keys.Contains("右端子铜线高度") && infX["右端子铜线高度"] != "")
                        {
                            wireInfo.Add("内刀高度2");
                            infor.Add(infX["右端子铜线高度"]);
                        }
                        if (infX.Keys.Contains("右端子铜线宽度") && infX["右端子铜线宽度"] != "")
                        {
                            wireInfo.Add("内刀宽度2");
                            infor.Add(infX["右端子铜线宽度"]);
                        }
                    }
                }
                List<string> index = wireInfo.Select(p => p.Substring(p.Length - 1, 1) == "1" ?
                    p.Substring(0, p.Length - 1) + i.ToString() + "A" : p.Substring(p.Length - 1, 1) == "2" ?
                    p.Substring(0, p.Length - 1) + i.ToString() + "B" : p + i.ToString()).ToList();
                pair_all += new Fenbevia.StringPair(index, infor);
            }
            return pair_all;
        }
        /// <summary>
        /// Inserts a single 护套线工艺卡 block for the sheathed group. Besides the per-wire fields it
        /// carries the outer-sheath strip lengths, the sheath color and the overall cut length.
        /// </summary>
        public override void Draw()
        {
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new Exception("护套线组内没有一根电线");
            }
            Fenbevia.StringPair card_infor = _get_wire_info();
            // Here 构成号 is added before the title-block fields are merged, while the twisted card
            // merges them first.
            card_infor.Add("构成号", _get_total_construct());
            if (tilesContent != null && tilesContent.Count != 0)
            {
                card_infor += tilesContent;
            }
            // The 1 and 2 suffixes follow the same end-A and end-B scheme that the per-wire keys
            // use.
            string leftFork = _get_xxfx_fork_length_1();
            card_infor.Add("外被剥皮1", leftFork);
            string rightFork = _get_xxfx_fork_length_2();
            card_infor.Add("外被剥皮2", rightFork);
            string sheathColor = _get_xxfx_sheath_infor("外被颜色");
            card_infor.Add("外被颜色", sheathColor);
            string wireLength = _get_sheath_wire_length();
            card_infor.Add("裁线长度", wireLength);
            card_infor.Add("块名", "护套线工艺卡");
            card_infor.Add("插入点X", "0.0");
            card_infor.Add("插入点Y", "0.0");
            entitys.Add(Fenbevia.AttribBlock.InsertBlock(card_infor, insertPoint));

        }
    } //end of sheathcard
    /// <summary>
    /// Turns the selected wires into a stack of sheathed-wire cards, one per group formed from
    /// wires whose prefix is ht or HT.
    /// </summary>
    public class DrabezaSheathCards : SheathCards
    {
        public Fenbevia.StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        protected override string _precheck()
        {
            string baseCheckResult = base._precheck();
            if (baseCheckResult != "")
            {
                return baseCheckResult;
            }
            if (xxfxContent == null || xxfxContent.Count == 0)
            {
                return "\n没有选中下线分析表";
            }
            return "";
        }
        /// <summary>
        /// Fills in missing 构成号 values from wireConstruct by 线号, keeping any value a wire already
        /// has.
        /// </summary>
        private void _merge_wire_construct()
        {
            IEnumerator<Fenbevia.StringPair> iter = wireContent.GetEnumerator();
            Fenbevia.StringPair pairFrom;
            while (iter.MoveNext())
            {
                String Code = iter.Current["线号"];
                pairFrom = wireConstruct.Find(p => (p.Keys.Contains("线号") && p["线号"] == Code));
                if (pairFrom != null && !iter.Current.Keys.Contains("构成号"))
                {
                    iter.Current.Add("构成号", pairFrom["构成号"]);
                }
            }
        }
        /// <summary>
        /// Uses the same check, merge, group and page-numbering sequence as the twisted cards, but
        /// makes DrabezaSheathCard instances.
        /// </summary>
        public override void Draw()
        {
            string result = _precheck();
            if (result != "")
            {
                ed.WriteMessage("\n" + result);
                return;
            }

            _merge_wire_construct();

            SpinSheathWire wires = new SpinSheathWire();
            wires.wireContent = wireContent;
            // The prefixes decide which wires SpinSheathWire places into sheathed groups.
            wires.prefix = (new String[] { "ht", "HT" }).ToList();
            wires.SpinSheathGroup();// group it more than 4

            Autodesk.AutoCAD.Geometry.Point3d pt = startPoint + new Vector3d(0, 0, 0);

            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
                tilesContent.Add("页码", "");
            }
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
                tilesContent.Add("总页", wires.wireGroups.Count.ToString());
            }

            int page = 0;
            try
            {
                foreach (Fenbevia.StringTable x in wires.wireGroups)
                {
                    page += 1;
                    // 页码 is written into the shared title fields just before each card draws, so
                    // every card gets its own page number.
                    tilesContent["页码"] = page.ToString();
                    SheathCard card = new DrabezaSheathCard();
                    card.SheathWire = x;
                    card.tilesContent = this.tilesContent;
                    ((DrabezaSheathCard)card).spinConstruct = this.spinConstruct;
                    ((DrabezaSheathCard)card).xxfxContent = this.xxfxContent;
                    card.insertPoint = pt + new Vector3d(0, 0, 0);
                    // Cards run downward from startPoint, 100 units apart.
                    pt = pt + new Vector3d(0, -100, 0);
                    card.Draw();
                    cards.Add(card);
                }
            }
            catch (Exception ex)
            {
                // Any card failure ends the loop and shows its message; earlier cards stay in
                // cards.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

    }
}
