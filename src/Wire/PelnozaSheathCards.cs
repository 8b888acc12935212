/*
 * Builds sheathed-wire process cards. PelnozaSheathCards merges 构成号 values from the construct
 * table into the wire rows, groups the rows with SpinSheathWire, and draws one PelnozaSheathCard
 * per group, each 300 units below the last. Each card builds an attribute set from its wires,
 * replaces terminal codes with supplier codes from dwgterminalData, adds title and sheath fields,
 * and inserts the 护套线工艺卡 block. Pack then gathers every card's entities into framed 护套线工艺卡外 pages
 * and numbers them. All cards share one tilesContent object, so the page field is rewritten before
 * each card draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Fenbevia;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    public class PelnozaSheathCard: SheathCard
    {
        /// <summary>
        /// Groups of key/value rows. In each group, repeated 电线构成号 entries list the member wires'
        /// construct numbers, and one 绞线、护套线构成号 entry gives the group's own number.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        public PelnozaSheathCard()
        {
            // Default field list; PelnozaSheathCards.Draw replaces it with its own list before
            // drawing.
            wireInfo = new string[] {"构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "内力高度1", "外刀高度1", "内刀宽度1", "外刀宽度1",
            "内刀高度2", "外刀高度2", "内刀宽度2", "外刀宽度2", "端子2", "剥皮2"}.ToList<string>();
            dwgterminalData = new StringTable();
        }
        /// <summary>
        /// Finds the spin group whose 电线构成号 values, sorted, equal the sorted 构成号 values of this
        /// card's wires, and returns that group's 绞线、护套线构成号. Example: wires with 构成号 B and A sort
        /// to [A, B], so a group listing A and B matches. A wire without 构成号 adds "" to the
        /// comparison. Returns "" when no group matches.
        /// </summary>
        private string _get_construct()
        {
            var construct = SheathWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList<string>();
            construct.Sort();
            // A null spinConstruct is treated as an empty list, so the result is "".
            if (spinConstruct == null)
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach(var spin in spinConstruct)
            {
                var spin_construct = spin.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList<string>();
                spin_construct.Sort();
                // The counts must agree first, because the pairwise loop below indexes both lists
                // by the same position.
                if (construct.Count == spin_construct.Count)
                {
                    List<KeyValuePair<string, string>> match = new List<KeyValuePair<string, string>>();
                    for(int i=0;i<construct.Count;i++)
                    {
                        match.Add(new KeyValuePair<string, string>(construct[i], spin_construct[i]));
                    }
                    // Every sorted position must hold equal strings; the first group that passes
                    // this test wins.
                    if (match.FindAll(p => p.Key == p.Value).Count == spin_construct.Count)
                    {
                        return spin.Find(p => p.Key == "绞线、护套线构成号").Value; 
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Fills the attribute set and inserts one block at insertPoint; the block's entities go
        /// into entitys for Pack to use.
        /// </summary>
        public override void Draw()
        {
            if (this.SheathWire == null || this.SheathWire.Count == 0)
            {
                throw new Exception("护套线组内没有一根电线");
            }

            var wire_info = this._get_wire_info();
            var terminal_info = new StringPair();
            var __terminal = wire_info.ToList<KeyValuePair<string, string>>();
            // Keeps only the fields whose name starts with 端子, which are the terminal columns.
            __terminal.RemoveAll(p => p.Key.Substring(0, 2) != "端子");
            terminal_info = new StringPair(__terminal.Select(p => p.Key), __terminal.Select(p => p.Value));

            var __test_terminal = terminal_info.ToList<KeyValuePair<string, string>>();
            // For each non-empty terminal code: if dwgterminalData has a row with that 编码 and a
            // non-empty 供方编码, the supplier code replaces the value. If no row is found, the field
            // is blanked. A found row with an empty supplier code leaves the value unchanged.
            foreach (var p in __test_terminal)
            {
                string tt = p.Value;
                if (!string.IsNullOrEmpty(tt))
                {
                    StringTable __terminal_data = this.dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { tt });
                    if (__terminal_data.Count() > 0)
                    {
                        StringPair terminal_data = __terminal_data[0];
                        if (terminal_data["供方编码"] != "")
                        {
                            // Removing before adding replaces the value under the same key.
                            wire_info.Remove(p.Key);
                            wire_info.Add(p.Key, terminal_data["供方编码"]);
                        }
                    }
                    else
                    {
                        wire_info.Remove(p.Key);
                        wire_info.Add(p.Key, "");
                    }
                }
            }

            // Added after the terminal pass; this 构成号 comes from the matching spin group, not from
            // the wire rows.
            wire_info.Add("构成号", this._get_construct());
            if (this.tilesContent != null && this.tilesContent.Count != 0)
            {
                // Adds the shared title fields, including the 页码 the caller set for this card,
                // through the += operator.
                wire_info += this.tilesContent;
            }

            // The left and right sheath strip lengths are each stored under two field names.
            String left_process = this._get_fork_length_1();
            wire_info.Add("外被剥皮1", left_process);
            wire_info.Add("外被剥皮1P", left_process);

            String right_process = this._get_fork_length_2();
            wire_info.Add("外被剥皮2", right_process);
            wire_info.Add("外被剥皮2P", right_process);

            wire_info.Add("外被颜色", this._get_sheath_color());
            wire_info.Add("裁线长度", this._get_sheath_wire_length());

            wire_info += this._get_all_prefix();
            wire_info += this._get_all_prefix2();

            // The block name and a zero insertion point are passed as attributes; the block is
            // actually placed at insertPoint.
            wire_info.Add("块名", "护套线工艺卡");
            wire_info.Add("插入点X", "0.0");
            wire_info.Add("插入点Y", "0.0");

            entitys.Add(AttribBlock.InsertBlock(wire_info, this.insertPoint));
        }
    }

    public class PelnozaSheathCards: SheathCards
    {
        /// <summary>
        /// Rows keyed by 线号 that supply a 构成号 for wires lacking one.
        /// </summary>
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        protected override string _precheck()
        {
            string message = base._precheck();
            if (message != "")
                return message;
            return "";
        }

        /// <summary>
        /// Walks every wire row. Where wireConstruct has a row with the same 线号, it adds that row's
        /// 构成号; a 构成号 already on the wire is kept, and rows without a match are left as they are.
        /// </summary>
        private void _merge_wire_construct()
        {
            var p_enum = this.wireContent.GetEnumerator();
            while (p_enum.MoveNext())
            {
                string Code = p_enum.Current["线号"];
                StringPair construct = this.wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (construct != null)
                {
                    if (!p_enum.Current.Keys.Contains("构成号"))
                        p_enum.Current.Add("构成号", construct["构成号"]);
                }
            }
        } 
        public override void Draw()
        {
            string message = this._precheck();
            // Precheck problems are written to the command line and drawing stops.
            if (message != "")
            {
                this.ed.WriteMessage("\n" + message);
                return;
            }
            // Must run before grouping and card drawing, because _get_construct reads 构成号 from the
            // wire rows.
            _merge_wire_construct();
            var spins = new SpinSheathWire() { wireContent = this.wireContent, prefix = new List<string>(){"ht", "HT"} };
            spins.SpinSheathGroup();
            Point3d insert_point = this.startPoint + new Vector3d(0, 0, 0);
            // Existing page fields are kept; otherwise 总页 defaults to the number of groups.
            if (!tilesContent.Keys.Contains("页码"))
                tilesContent.Add("页码", "");
            if (!tilesContent.Keys.Contains("总页"))
                tilesContent.Add("总页", spins.wireGroups.Count.ToString());
            int j = 0;
            try
            {
                foreach (var sheath in spins.wireGroups)
                {
                    j++;
                    // tilesContent is shared by every card, so 页码 is set just before card.Draw
                    // reads it.
                    tilesContent["页码"] = j.ToString();
                    var card = new PelnozaSheathCard();
                    card.SheathWire = sheath;
                    card.tilesContent = tilesContent;
                    card.spinConstruct = this.spinConstruct;
                    card.dwgterminalData = this.dwgterminalData;
                    card.wireInfo = new string[] {"构成号", "线号", "颜色", "线径", "裁线长度", "剥皮1", "端子1", 
                        "内刀高度1", "内刀宽度1", "外刀高度1", "外刀宽度1", "剥皮2", "端子2", "内刀高度2",
                    "内刀宽度2", "外刀高度2", "外刀宽度2"}.ToList<string>();
                    card.insertPoint = insert_point + new Vector3d(0, 0, 0);
                    // Each card goes 300 units lower; from Y 0, cards 1, 2 and 3 sit at 0, -300
                    // and -600.
                    insert_point = insert_point + new Vector3d(0, -300, 0);
                    card.Draw();
                    this.cards.Add(card);
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the loop with a message box; cards drawn before it stay in
                // cards and are still packed.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Packs the cards' entity lists into outer frames and numbers the frames.
        /// </summary>
        public override void Pack()
        {
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach (var card in this.cards)
            {
                entitys.Add(card.entitys);
            }
            StringPair insert_table;
            if (tilesContent != null)
            {
                // The outer-frame attributes are the title fields, with the inner block's name and
                // insertion keys replaced by the name 护套线工艺卡外.
                insert_table = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                insert_table.Remove("块名");
                insert_table.Remove("插入点X");
                insert_table.Remove("插入点Y");
                insert_table.Add("块名", "护套线工艺卡外");
            }
            else
            {
                insert_table = new StringPair(new string[]{"块名"}, new string[]{"护套线工艺卡外"});
            }
            List<EntityPack> packed = new List<EntityPack>();
            // Fills one frame at a time, each 300 units below the last, until every card's
            // entities have been placed.
            for (Point3d minCorner = new Point3d(startPoint.X, startPoint.Y, startPoint.Z); entitys.Count > 0; minCorner -= new Vector3d(0, 300, 0))
            {
                EntityPack pack = new EntityPack();
                pack.outFrame = insert_table;
                pack.minShift = new Point2d(0, -289.7);
                pack.maxShift = new Point2d(210, -49.7);
                pack.insertPoint = new Point2d(minCorner.X, minCorner.Y);
                // The loop ends only when entitys is empty, so each successful Pack call must take
                // lists out of it. A false return shows an alert and stops, keeping the frames
                // filled so far.
                if (!pack.Pack(entitys))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前绞线超出短路工艺卡外框，请核查！");
                    break;
                }
                packed.Add(pack);
            }
            // Frames are numbered after packing, once the total is known; three frames get pages
            // 1, 2 and 3 of 3.
            for (int i = 0; i < packed.Count; i++)
            {
                packed[i].SetPage((1 + i));
                packed[i].TotalPage(packed.Count);
            }
        }
    }
}
