/*
 * Turns a selected wiring table into twisted-wire and sheathed-wire process cards in the AutoCAD
 * drawing. The ZentadorSpinSheathMain constructor prompts for the tables, sheath blocks and start
 * point, and adds each end's block data to the wiring rows. Its Draw runs the twisted-wire cards
 * first, draws them, packs them into numbered frames, and then draws the sheathed-wire cards 300
 * units to the right. Both card collections copy 构成号 from the single-wire table into their rows
 * before SpinSheathWire groups them by a prefix list. Each sheathed card then looks up its
 * combined composition number in the multi-key table.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Fenbevia;

namespace Wire
{
    public class ZentadorSpinCards : SpinCards
    {
        public StringTable wireConstruct { get; set; } //电线构成号内容
        public List<List<KeyValuePair<string,string>>> spinConstruct { get; set; } //绞线构成号
        
        /// <summary>
        /// Passes on the base class's precheck message, or an empty string when it reports nothing;
        /// Draw treats any non-empty result as a reason to stop.
        /// </summary>
        protected override string _precheck()
        {
            string pr = base._precheck();
            if (pr != "")
            {
                return pr;
            }
            return "";
        }

        /// <summary>
        /// For each wire row, finds the first wireConstruct row whose 线号 equals the wire's 线号 and
        /// copies its 构成号, so the cards can show it and the sheathed cards can match on it. Rows
        /// whose 线号 is not listed are left unchanged.
        /// </summary>
        private void _merge_wire_construct()
        {
            var enumerator = (wireContent as IEnumerable<StringPair>).GetEnumerator();
            while (enumerator.MoveNext())
            {
                var wire = enumerator.Current;
                string code = wire["线号"];
                var construct = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == code);
                // As in the sheath version, a row that already has 构成号 keeps it. A wire with no
                // entry in the composition table gets no 构成号.
                if (construct != null && !wire.Keys.Contains("构成号"))
                {
                    wire.Add("构成号", construct["构成号"]);
                }
            }
        }

        /// <summary>
        /// Runs the precheck, merges composition numbers, groups the wires, then draws one card per
        /// group and keeps each drawn card in cards for Pack.
        /// </summary>
        public override void Draw()
        {
            string pr = _precheck();
            // A precheck message is reported and drawing stops.
            if (pr != "")
            {
                ed.WriteMessage("\n" + pr);
                return;
            }
            // Must run before grouping so that every row in a group already carries its 构成号 when
            // the card reads the 构成号 column.
            _merge_wire_construct();
            
            var swg = new SpinSheathWire();
            swg.wireContent = wireContent;
            // Selects which wires SpinSheathWire groups for twisted cards; the sheathed collection
            // passes "ht"/"HT" instead.
            swg.prefix = new List<string> { "jx", "JX" };
            swg.SpinSheathGroup();
            var wires = swg.wireGroups;
            Point3d shift = this.startPoint + new Vector3d(0, 0, 0);
            // An exception from any card ends the loop after a message box; cards drawn before it
            // stay in cards and are still packed.
            try
            {
                foreach (StringTable wg in wires)
                {
                    SpinCard spinCard = new ZentadorSpinCard();
                    spinCard.spinWire = wg;
                    spinCard.tilesContent = this.tilesContent;
                    (spinCard as ZentadorSpinCard).spinConstruct = this.spinConstruct;
                    // Columns the card shows for each wire in its group.
                    spinCard.wireInfo = new List<string>{
                        "线号", "端子1", "端子2", "颜色1", "颜色2", "构成号"};
                    spinCard.insertPoint = shift + new Vector3d(0, 0, 0);
                    // Cards are stacked 100 units apart downward: with the start at Y=0 the cards
                    // land at Y=0, -100, -200 and so on.
                    shift += new Vector3d(0, -100, 0);
                    spinCard.Draw();
                    cards.Add(spinCard);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Gathers each drawn card's entity list and fills outer frames one after another until
        /// every list is placed, then numbers the frames as pages.
        /// </summary>
        public override void Pack()
        {
            List<List<ObjectId>> entitysList = new List<List<ObjectId>>();
            {
                foreach (SpinCard spinCard in cards)
                {
                    entitysList.Add(spinCard.entitys);
                }
            }
            StringPair outFrame;
            if (tilesContent != null)
            {
                //必须复制一份，
                outFrame = new StringPair(tilesContent.Keys, (tilesContent ^ tilesContent.Keys));
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "诸城海韵绞线工艺卡外");
            }
            else
            {
                // With no title-block data, the frame carries only its block name.
                outFrame = new StringPair(
                    new string[] { "块名" }, new string[] { "诸城海韵绞线工艺卡外" });
            }
            int i = 0;
            {
                List<EntityPack> packs = new List<EntityPack>();
                {
                    Point3d shift = new Point3d(this.startPoint.X, 
                    this.startPoint.Y, this.startPoint.Z);
                    // The loop ends only when entitysList is empty or Pack returns false; after a
                    // failure the frames already filled are still numbered below.
                    while (entitysList.Count > 0)
                    {
                        EntityPack pack = new EntityPack();
                        pack.outFrame = outFrame;
                        pack.minShift = new Point2d(0, -260);
                        pack.maxShift = new Point2d(210, 0);
                        pack.insertPoint = new Point2d(shift.X, shift.Y);
                        if (!pack.Pack(entitysList))
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(
                                "当前绞线超出短路工艺卡外框，请核查！");
                            break;
                        }
                        packs.Add(pack);
                        // Each new frame is placed 300 units below the previous one, so frame 2 of
                        // a start at Y=0 sits at Y=-300.
                        shift -= new Vector3d(0, 300, 0);
                    }
                    // Page numbers are set only after all frames exist so that TotalPage gets the
                    // final count; three frames get pages 1, 2, 3, each with a total of 3.
                    for (i = 0; i < packs.Count; i++)
                    {
                        packs[i].SetPage(1 + i);
                        packs[i].TotalPage(packs.Count);
                    }
                }
            }
        }

    }
    public class ZentadorSheathCard : SheathCard
    {
        public List<List<KeyValuePair<string,string>>> spinConstruct { get; set; } //绞线构成号

        /// <summary>
        /// Sets a default column list; ZentadorSheathCards replaces it with its own list for every
        /// card it creates.
        /// </summary>
        public ZentadorSheathCard() : base()
        {
            wireInfo = new List<string>{
                "构成号", "线号", "颜色", "裁线长度", 
                "端子1", "剥皮1", "内力高度1", "外刀高度1",
                "内刀宽度1",  "外刀宽度1", "内刀高度2", "外刀高度2", 
                "内刀宽度2",  "外刀宽度2", "端子2", "剥皮2"};
        }

        /// <summary>
        /// Finds the combined composition number for this group by comparing its wires' 构成号 values
        /// with each table's 电线构成号 entries as sorted lists. Example: wires with B and A sort to [A,
        /// B]; a table listing 电线构成号 A and B matches, and its 绞线、护套线构成号 value is returned. The
        /// first matching table wins and "" means none matched. A wire without 构成号 counts as "",
        /// and a matching table that lacks the result key yields a null Value.
        /// </summary>
        private string _get_construct()
        {
            List<string> wcodes = SheathWire.Select(
                p => (p.Keys.Contains("构成号") ? p["构成号"] : "")).ToList();
            wcodes.Sort();
            // A missing table list is treated as empty, so the method then returns "".
            if (spinConstruct == null)
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach (var table in spinConstruct)
            {
                List<string> spins = table.FindAll(p => p.Key == "电线构成号").
                    Select(p => p.Value).ToList();
                spins.Sort();
                // Only tables with the same number of entries can match, which also keeps the
                // index loop below within both lists.
                if (wcodes.Count == spins.Count)
                {
                    //如果数量相等
                    List<KeyValuePair<string,string>> same = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < wcodes.Count; i++)
                    {
                        same.Add(new KeyValuePair<string, string>(wcodes[i], spins[i]));
                    }
                    // Because both lists are sorted, every position being equal means the two
                    // collections hold the same values with the same repeats.
                    if (same.FindAll(p => p.Key == p.Value).Count == spins.Count)
                    {
                        //构成号一样
                        string code = table.Find(p => p.Key == "绞线、护套线构成号").Value;
                        return code;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Builds one attribute set from the wire info, composition number, title-block data, fork
        /// lengths, sheath colour, length and prefixes, and inserts a single 护套线工艺卡 block at
        /// insertPoint.
        /// </summary>
        public override void Draw() 
        {
            // This throw is caught by the Draw loop in ZentadorSheathCards, so the groups after it
            // are not drawn.
            if (SheathWire == null || SheathWire.Count == 0) 
                { throw new Exception("护套线组内没有一根电线"); }
            //解析护套线
            StringPair adtnAds = _get_wire_info(); //附加信息
            // Added before the title-block data is merged in.
            adtnAds.Add("构成号", _get_construct());
            if (tilesContent != null && tilesContent.Count != 0)
                { adtnAds += tilesContent; }
            // 外被剥皮自动加了P，这里补回
            string left = _get_fork_length_1();
            adtnAds.Add("外被剥皮1", left);
            adtnAds.Add("外被剥皮1P", left);
            string right = _get_fork_length_2();
            adtnAds.Add("外被剥皮2", right);
            adtnAds.Add("外被剥皮2P", right);
            // 修正裁线长度
            adtnAds.Add("外被颜色", this._get_sheath_color());
            adtnAds.Add("裁线长度", this._get_sheath_wire_length());
            adtnAds += _get_all_prefix();
            adtnAds += _get_all_prefix2();
            adtnAds.Add("块名", "护套线工艺卡");
            adtnAds.Add("插入点X", "0.0");
            adtnAds.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(
                adtnAds, this.insertPoint));
        }
    }

    /// <summary>
    /// Same composition merge as the twisted-wire collection, but it groups "ht"/"HT" wires and
    /// gives every sheathed card its own page number.
    /// </summary>
    public class ZentadorSheathCards : SheathCards
    {
        public StringTable wireConstruct { get; set; } //电线构成号内容
        public List<List<KeyValuePair<string,string>>> spinConstruct { get; set; } //绞线构成号
        
        protected override string _precheck()
        {
            string pr = base._precheck();
            if (pr != "")
            {
                return pr;
            }
            return "";
        }

        private void _merge_wire_construct()
        {
            var enumerator = (wireContent as IEnumerable<StringPair>).GetEnumerator();
            while (enumerator.MoveNext())
            {
                var wire = enumerator.Current;
                string code = wire["线号"];
                var construct = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == code);
                if (construct != null && !wire.Keys.Contains("构成号"))
                {
                    wire.Add("构成号", construct["构成号"]);
                }
            }
        }

        /// <summary>
        /// Unlike the twisted cards, these are not packed into frames; each card's page number is
        /// written into the title-block data.
        /// </summary>
        public override void Draw()
        {
            string pr = _precheck();
            if (pr != "")
            {
                ed.WriteMessage("\n" + pr);
                return;
            }
            _merge_wire_construct();
            
            var swg = new SpinSheathWire();
            swg.wireContent = wireContent;
            swg.prefix = new List<string> { "ht", "HT" };
            swg.SpinSheathGroup();
            var wires = swg.wireGroups;
            
            Point3d shift = this.startPoint + new Vector3d(0, 0, 0);

            // 总页 is set to the number of groups only when it is absent, so a value already in the
            // title block is kept.
            if (!tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Add("页码", "");
            }
            if (!tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Add("总页", wires.Count.ToString());
            }
            int i = 0;
            try
            {
                foreach (StringTable wire in wires)
                {
                    i += 1;
                    // Written just before each card draws because the card merges tilesContent
                    // into its attributes during Draw; the first card gets 1, the second 2, and so
                    // on.
                    tilesContent["页码"] = i.ToString();
                    SheathCard spinCard = new ZentadorSheathCard();
                    spinCard.SheathWire = wire;
                    spinCard.tilesContent = this.tilesContent;
                    (spinCard as ZentadorSheathCard).spinConstruct = this.spinConstruct;
                    // Replaces the card's default columns and adds 线径.
                    spinCard.wireInfo = new List<string>{
                        "构成号", "线号", "颜色", "线径", "裁线长度", 
                        "剥皮1", "端子1", "内刀高度1", "内刀宽度1", "外刀高度1", "外刀宽度1",
                        "剥皮2", "端子2", "内刀高度2", "内刀宽度2", "外刀高度2", "外刀宽度2"
                    };
                    spinCard.insertPoint = shift + new Vector3d(0, 0, 0);
                    shift += new Vector3d(0, -100, 0);
                    spinCard.Draw();
                    cards.Add(spinCard);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

    }

    /// <summary>
    /// Collects every input through user prompts in its constructor; Draw can be called only after
    /// construction has filled these fields.
    /// </summary>
    public class ZentadorSpinSheathMain
    {
        Document doc;
        Editor ed;
        public StringTable wireContent { get; set; } //接线表内容
        public StringTable wireConstruct { get; set; } //电线构成号内容
        public List<ObjectId> dwgContent { get; set;} //选择的护套块
        public StringTable dwgSourceContent { get; set; } //选择的护套块处理过的属性内容
        public StringTable dwgWireData { get; set; } // 护套线按行对应的数据
        public StringPair tilesContent { get; set; } //选择的表头信息块
        public Point3d startPoint { get; set; } //绘图起点
        public List<List<KeyValuePair<string,string>>> spinConstruct { get; set; } //绞线构成号
        private StringTable mergedWire { get; set; }
        
        /// <summary>
        /// The wiring table is required and its absence throws; the single-wire and multi-key
        /// composition tables are optional and fall back to empty collections.
        /// </summary>
        public ZentadorSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            //获取接线表
            tilesContent = new StringPair();
            try
            {
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw new Exception("没有框选接线表");
            }
            try
            {
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                wireConstruct = new StringTable();
            }
            try
            {
                spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch
            {
                spinConstruct = new List<List<KeyValuePair<string,string>>>();
            }

            //框选护套块
            dwgContent = AttribBlock.SelectDwg();
            dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));
            this.dwgWireData = new StringTable();
            // Builds one dwgWireData row per wiring row by adding the sheath data found for each
            // end, so sheathed cards get per-end stripping and colour values.
            foreach (var item in wireContent)
            {
                StringPair temp = item;
                List<string> lws = new List<string>{"线号", "位置1", "孔位1"};
                List<string> rws = new List<string> { "线号", "位置2", "孔位2" };
                List<string> modf = new List<string> { "外被剥皮", "外被颜色" };
                // Each end is described by 线号 plus its own 位置 and 孔位 columns; below, the suffixes
                // are dropped so both ends use the same keys to look up block data.
                StringPair lwire = new StringPair(lws, item ^ lws);
                StringPair rwire = new StringPair(rws, item ^ rws);
                StringPair wireL = new StringPair();
                StringPair wireR = new StringPair();
                foreach (var p1 in lwire)
                {
                    // Empty cells are skipped so that blank position or hole values are not used
                    // in the lookup.
                    if (p1.Value == "")
                    {
                        continue;
                    }
                    if (p1.Key == "线号") { wireL.Add(p1.Key, p1.Value); }
                    else if (p1.Key == "位置1") { wireL.Add("位置", p1.Value); }
                    else if (p1.Key == "孔位1") { wireL.Add("孔位", p1.Value); }
                }
                foreach (var p2 in rwire)
                {
                    if (p2.Value == "")
                    {
                        continue;
                    }
                    if (p2.Key == "线号") { wireR.Add(p2.Key, p2.Value); }
                    else if (p2.Key == "位置2") { wireR.Add("位置", p2.Value); }
                    else if (p2.Key == "孔位2") { wireR.Add("孔位", p2.Value); }
                }
                // If the lookup returns any block rows, only the first is used. Its 外被剥皮 and 外被颜色
                // are renamed with the end's suffix, so the left end adds 外被剥皮1 and 外被颜色1 to the
                // row.
                StringTable left = dwgSourceContent ^ wireL;
                if (left.Count > 0)
                {
                    StringPair tl = left[0];
                    tl = new StringPair(
                        modf.Select(p => (p + "1")),
                        tl ^ modf
                    );
                    temp += tl;
                }
                StringTable right = dwgSourceContent ^ wireR;
                if (right.Count > 0)
                {
                    StringPair tr = right[0];
                    tr = new StringPair(
                        modf.Select(p => (p + "2")),
                        tr ^ modf
                    );
                    temp += tr;
                }
                // A row with no block data on either end is still added unchanged.
                this.dwgWireData.Add(temp);
            }
            // startPoint still holds its default origin here, so the user is asked for the start
            // point; a cancelled prompt leaves it at the origin.
            if (this.startPoint == new Point3d(0, 0, 0))
            {
                //默认值
                //获取起点
                PromptPointResult res = ed.GetPoint("\n请点选绘图起点:");
                if (res.Status != PromptStatus.OK)
                { 
                    this.startPoint = new Point3d(0, 0, 0);
                    return; 
                }
                this.startPoint = res.Value;
            }

        }
        /// <summary>
        /// Draws the twisted cards and packs them into frames, then draws the sheathed cards from
        /// dwgWireData, whose rows carry the per-end sheath values.
        /// </summary>
        public void Draw()
        {
            this.mergedWire = new StringTable();
            SpinCards spinCards = new ZentadorSpinCards();
            spinCards.wireContent = this.wireContent;
            spinCards.tilesContent = this.tilesContent;
            spinCards.startPoint = this.startPoint;
            (spinCards as ZentadorSpinCards).spinConstruct = this.spinConstruct;
            (spinCards as ZentadorSpinCards).wireConstruct = this.wireConstruct;
            spinCards.Draw();
            spinCards.Pack();
            SheathCards sheathCards = new ZentadorSheathCards();
            // The sheathed cards read dwgWireData, which holds the wiring rows with the sheath
            // fields taken from the selected blocks.
            sheathCards.wireContent = this.dwgWireData;
            sheathCards.tilesContent = this.tilesContent;
            // 一定往右边插入
            sheathCards.startPoint = this.startPoint + new Vector3d(300, 0, 0);
            (sheathCards as ZentadorSheathCards).spinConstruct = this.spinConstruct;
            (sheathCards as ZentadorSheathCards).wireConstruct = this.wireConstruct;
            sheathCards.Draw();
        }
    }
}
