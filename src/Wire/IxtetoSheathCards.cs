/*
 * Builds sheathed-wire process cards from the active drawing. IxtetoSpinSheathMain's constructor
 * collects terminal blocks and asks the user to window-select the wire table and two
 * construct-number tables. It then adds per-end sheath strip and colour data to each wire and gets
 * a start point. Its Draw runs IxtetoSpinCards at the start point and IxtetoSheathCards 300 units
 * to the right. IxtetoSheathCards assigns construct numbers, groups the wires, and draws one
 * IxtetoSheathCard per group; Pack then frames the drawn cards into numbered pages. Draw must run
 * before Pack, because Pack reads the cards list that Draw fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Fenbevia;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace Wire
{
    /// <summary>
    /// One card for one wire group held in SheathWire. Draw assembles a field set from the group
    /// and inserts a single attribute block at insertPoint.
    /// </summary>
    public class IxtetoSheathCard : SheathCard
    {
        /// <summary>
        /// Each inner list is one row of the multi-key table. It holds repeated 电线构成号 entries for
        /// the member wires plus a 绞线、护套线构成号 entry naming the group.
        /// </summary>
        public List<List<KeyValuePair<String, String>>> spinConstruct { get; set; }
        public IxtetoSheathCard()
        {
            // Default field list; IxtetoSheathCards.Draw replaces it before drawing each card.
            wireInfo = new string[]
            {
                "构成号","线号","颜色","裁线长度",
                "端子1","剥皮1","内力高度1","外刀高度1","内刀宽度1","外刀宽度1",
                "内刀高度2","外刀高度2","内刀宽度2","外刀宽度2","端子2","剥皮2"
            }.ToList();
            dwgterminalData = new StringTable();
        }

        /// <summary>
        /// Returns the group construct number of the first row whose member set equals this card's
        /// wires. Both lists are sorted and compared position by position, so order is ignored but
        /// duplicates must match in count. Example: wires with 构成号 B and A sort to [A, B]; a row
        /// listing A then B also sorts to [A, B], every pair is equal, and the row's number is
        /// returned. A wire without 构成号 contributes an empty string. The result is empty when no
        /// row matches.
        /// </summary>
        private String _get_construct()
        {
            // 取单条电线的构成号, 并升序排列
            List<string> cs = (from p in SheathWire select p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            cs.Sort();

            // 绞线、护套线构成号列表是否为空
            if (spinConstruct == null)
            {
                // With no map, the loop has nothing to check and the result is empty.
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }

            // 根据绞线组对应的护套线构成号映射表
            foreach (List<KeyValuePair<string, string>> cons in spinConstruct)
            {
                List<string> css = (from p in cons.FindAll(p => p.Key == "电线构成号") select p.Value).ToList();
                css.Sort();
                if (cs.Count == css.Count)
                {
                    var cts = new List<KeyValuePair<string, string>>();
                    for (var i = 0; i < cs.Count; i++)
                    {
                        cts.Add(new KeyValuePair<string, string>(cs[i], css[i]));
                    }

                    if (cts.FindAll(p => p.Key == p.Value).Count == css.Count)
                    {
                        // If the matching row has no 绞线、护套线构成号 entry, Find yields the default
                        // pair, so the result is null rather than empty.
                        return cons.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }

            return "";
        }

        // 绘制单张工艺卡
        public override void Draw()
        {
            // The exception is caught by the try block in IxtetoSheathCards.Draw, which shows its
            // message.
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new Exception("护套线组内没有一根电线");
            }

            StringPair fields = _get_wire_info();
            StringPair qawxtd = new StringPair();
            var AA = fields.ToList();
            // Keeps only fields whose key starts with 端子. Substring(0, 2) requires every field key
            // to have at least two characters.
            AA.RemoveAll(p => p.Key.Substring(0, 2) != "端子");
            qawxtd = new StringPair(AA.Select(p => p.Key), AA.Select(p => p.Value));
            var kkkk = qawxtd.ToList();
            // Each non-empty terminal code is looked up by 编码 among the drawing's terminals. On a
            // match with a non-empty 供方编码, the field takes that code. On a match whose 供方编码 is
            // empty, the field is left as is. With no match, the field is blanked. Looping over
            // the copy kkkk lets fields be removed and re-added inside the loop.
            foreach (KeyValuePair<String, String> pair in kkkk)
            {
                String bm = pair.Value;
                if (!String.IsNullOrEmpty(bm))
                {
                    var table = dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { bm });
                    if (table.Count() > 0)
                    {
                        StringPair newpair = table[0];
                        if (newpair["供方编码"] != "") {
                            fields.Remove(pair.Key);
                            fields.Add(pair.Key, newpair["供方编码"]);
                        }
                    }
                    else
                    {
                        fields.Remove(pair.Key);
                        fields.Add(pair.Key, "");
                    }
                }
            }

            // 构成号
            fields.Add("构成号", _get_construct());

            // 页签
            if (tilesContent != null && tilesContent.Count != 0)
            {
                fields += tilesContent;
            }

            // 叉口剥皮
            String leftStrip = _get_fork_length_1();
            // The same side-1 strip length fills both 外被剥皮1 and 外被剥皮1P; side 2 is handled the same
            // way.
            fields.Add("外被剥皮1", leftStrip);
            fields.Add("外被剥皮1P", leftStrip);
            String rightStrip = _get_fork_length_2();
            fields.Add("外被剥皮2", rightStrip);
            fields.Add("外被剥皮2P", rightStrip);

            // 外被颜色
            fields.Add("外被颜色", _get_sheath_color());

            // 裁线长度 
            fields.Add("裁线长度", _get_sheath_wire_length());

            // 2016-01-09: 增加护套工艺卡纸张上的页签字段
            fields += _get_all_prefix();

            fields += _get_all_prefix2();

            // 块名 selects the 护套线工艺卡 block for InsertBlock; the card's location comes from
            // insertPoint.
            fields.Add("块名", "护套线工艺卡");
            fields.Add("插入点X", "0.0");
            fields.Add("插入点Y", "0.0");

            // 调用AttribBlock类的InsertBlock插入带属性块参照
            entitys.Add(AttribBlock.InsertBlock(fields, insertPoint));
        }
    }
}


namespace Wire
{
    /// <summary>
    /// Creates the sheath cards in Draw and groups their entities into framed pages in Pack.
    /// </summary>
    public class IxtetoSheathCards : SheathCards
    {
        public StringTable wireConstruct { get; set; }

        public List<List<KeyValuePair<String, String>>> spinConstruct { get; set; }

        // 写入前的数据校验
        protected override String _precheck()
        {
            // Adds no checks of its own and returns the base result unchanged.
            String verif = base._precheck();
            if (verif != "")
            {
                return verif;
            }

            return "";
        }

        /// <summary>
        /// Copies 构成号 from wireConstruct into each wire that lacks one, matching on 线号. A wire that
        /// already has 构成号 keeps it, and when several rows share a 线号 the first row is used.
        /// Records are changed through the enumerator's Current, and the list itself is not
        /// altered.
        /// </summary>
        private void _merge_wire_construct()
        {
            var wires = wireContent.GetEnumerator();
            while (wires.MoveNext())
            {
                String Code = wires.Current["线号"];

                StringPair cons = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (cons != null && !wires.Current.Keys.Contains("构成号"))
                {
                    wires.Current.Add("构成号", cons["构成号"]);
                }
            }
        }

        public override void Draw()
        {
            String verif = _precheck();
            // Precheck failures are reported and drawing stops.
            if (verif != "")
            {
                ed.WriteMessage("\n" + verif);
                return;
            }

            // 合并线号构成信息
            _merge_wire_construct();

            // 分组
            SpinSheathWire aw = new SpinSheathWire();
            aw.wireContent = wireContent;
            aw.prefix = new List<String>() { "ht", "HT" };
            // Afterwards aw.wireGroups holds one StringTable per card.
            aw.SpinSheathGroup();

            Point3d sp = startPoint + new Vector3d(0, 0, 0);

            // 在页签
            if (!tilesContent.Keys.Contains("页码"))
            {
                // 页码 is added blank here and overwritten for each card. 总页 is set to the group
                // count only when absent, so a value already present is kept.
                tilesContent.Add("页码", "");
            }
            if (!tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Add("总页", aw.wireGroups.Count.ToString());
            }

            // 纸张总数
            int page = 0;
            try
            {
                foreach (StringTable table in aw.wireGroups)
                {
                    page++;
                    // Every card receives the same tilesContent object, so each card reads its 页码
                    // during its own Draw call right after it is set. When the loop ends, the
                    // shared 页码 holds the last page number.
                    tilesContent["页码"] = page.ToString();

                    IxtetoSheathCard card = new IxtetoSheathCard();
                    card.SheathWire = table;
                    card.tilesContent = tilesContent;
                    card.spinConstruct = spinConstruct;

                    card.dwgterminalData = dwgterminalData;

                    // Overrides the card's default list, adding 线径 and grouping each end's strip,
                    // terminal and knife fields together.
                    card.wireInfo = new string[]{
                        "构成号","线号","颜色","线径","裁线长度",
                        "剥皮1","端子1","内刀高度1","内刀宽度1","外刀高度1","外刀宽度1",
                        "剥皮2","端子2","内刀高度2","内刀宽度2","外刀高度2","外刀宽度2"
                    }.ToList();
                    // The first card sits at startPoint, and each later card is 300 units below
                    // the one before it.
                    card.insertPoint = sp + new Vector3d(0, 0, 0);
                    sp += new Vector3d(0, -300, 0);

                    card.Draw();

                    cards.Add(card);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining groups. Cards already drawn stay in cards and
                // are still packed by Pack.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Each card's entity list is one item. The loop ends only when ids is empty or a pack
        /// fails, so it depends on EntityPack.Pack taking the items it places out of ids.
        /// </summary>
        public override void Pack()
        {
            // 将所有的工艺卡打包为一个个大块，方便摆放
            List<List<ObjectId>> ids = new List<List<ObjectId>>();
            foreach (SheathCard card in cards)
            {
                ids.Add(card.entitys);
            }

            // 创建外框
            StringPair testcontent;
            if (tilesContent != null)
            {
                // The frame attributes are the tile fields with their insertion keys dropped and
                // 块名 set to 护套线工艺卡外.
                testcontent = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                testcontent.Remove("块名");
                testcontent.Remove("插入点X");
                testcontent.Remove("插入点Y");
                testcontent.Add("块名", "护套线工艺卡外");
            }
            else
            {
                testcontent = new StringPair(new[] { "块名" }, new[] { "护套线工艺卡外" });
            }
            List<EntityPack> Items = new List<EntityPack>();
            // 基于外框打包
            Point3d dp = new Point3d(startPoint.X, startPoint.Y, startPoint.Z);
            while (ids.Count > 0)
            {
                EntityPack pack = new EntityPack();
                pack.outFrame = testcontent;
                // Every frame gets the same shift range, X from 0 to 210 and Y from -289.7 to
                // -49.7.
                pack.minShift = new Point2d(0, -289.7);
                pack.maxShift = new Point2d(210, -49.7);
                pack.insertPoint = new Point2d(dp.X, dp.Y);
                bool result = pack.Pack(ids);
                if (!result)
                {
                    // Stops packing, so the remaining items stay unframed and only the frames
                    // already filled are numbered.
                    acadApp.ShowAlertDialog("当前绞线超出短路工艺卡外框，请核查！");
                    break;
                }
                // 如果当前图框不足以打包当前剩余实体就分多个图框
                Items.Add(pack);
                // Each extra frame is placed 300 units below the previous one.
                dp -= new Vector3d(0, 300, 0);
            }
            // 更新纸张位置信息
            for (int i = 0; i < Items.Count; i++)
            {
                // Frames are numbered from 1 in creation order, and each takes the final frame
                // count as its total; three frames get 1/3, 2/3 and 3/3.
                Items[i].SetPage(1 + i);
                Items[i].TotalPage(Items.Count);
            }
        }
    }
}

namespace Wire
{
    /// <summary>
    /// Collects all inputs in its constructor; Draw then passes them to the twisted-wire cards and
    /// the sheath cards.
    /// </summary>
    public class IxtetoSpinSheathMain
    {
    	public StringTable wireContent { get; set; }

        public StringTable wireConstruct { get; set; }

        private Autodesk.AutoCAD.ApplicationServices.Document doc;

        private Autodesk.AutoCAD.EditorInput.Editor ed;

        public StringTable dwgterminalData { get; set; }

        public List<ObjectId> dwgContent { get; set; }

        public StringTable dwgSourceContent { get; set; }

        public StringTable dwgWireData { get; set; }

        public WireColor colorDict { get; set; }

        public StringPair tilesContent { get; set; }

        public Point3d startPoint { get; set; }

        public List<List<KeyValuePair<String, String>>> spinConstruct { get; set; }

        private StringTable mergedWire { get; set; }

        public IxtetoSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            tilesContent = new StringPair();

            // 读取图件中的端子块
            dwgContent = AttribBlock.SelectDwg();
            dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));
            dwgterminalData = new StringTable();
            // Keeps only 端子 blocks with a non-empty 供方编码, reduced to 名称, 编码 and 供方编码. Lookups by
            // 编码 on the cards therefore find only terminals that have a supplier code.
            foreach (StringPair pair in dwgSourceContent)
            {
                if (pair.Keys.Contains("名称") && pair["名称"] == "端子")
                {
                    if (pair.Keys.Contains("供方编码") && pair["供方编码"] != "")
                    {
                        List<String> k = new List<string> { "名称", "编码", "供方编码" };
                        StringPair newpair = new StringPair(k, pair ^ k);
                        dwgterminalData.Add(newpair);
                    }
                }
            }

            // 框选接线表进行解析
            try
            {
                // A failed wire-table selection ends construction with an exception. The two
                // construct tables are optional and fall back to empty.
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch (System.Exception)
            {
                throw new System.Exception("没有框选接线表");
            }

            // 框选电线构成号
            try
            {
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch (System.Exception)
            {
                wireConstruct = new StringTable();
            }

            // 框选绞线、护套线构成号
            try
            {
                spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch (System.Exception)
            {
                spinConstruct = new List<List<KeyValuePair<String, String>>>();
            }

            // 将源相关信息合并到线表中
            dwgWireData = new StringTable();
            // For each end, builds a lookup key that renames 位置1 and 孔位1 (or 位置2 and 孔位2) to 位置
            // and 孔位, leaving out empty values. Example: 线号 W1, 位置1 X1, 孔位1 3 gives {线号 W1, 位置 X1,
            // 孔位 3}. The first drawing record found for an end supplies 外被剥皮 and 外被颜色, stored with
            // suffix 1 or 2.
            foreach (StringPair pair in wireContent)
            {
                StringPair wire = pair;
                List<String> key1 = new List<string> { "线号", "位置1", "孔位1" };
                List<String> key2 = new List<string> { "线号", "位置2", "孔位2" };
                List<String> key3 = new List<string> { "外被剥皮", "外被颜色" };

                StringPair pairkey1 = new StringPair(key1, pair ^ key1);
                StringPair pairkey2 = new StringPair(key2, pair ^ key2);
                StringPair pair1 = new StringPair();
                StringPair pair2 = new StringPair();
                foreach (KeyValuePair<String, String> k in pairkey1)
                {
                    if (k.Value != "")
                    {
                        if (k.Key == "线号")
                        {
                            pair1.Add(k.Key, k.Value);
                        }
                        else if (k.Key == "位置1")
                        {
                            pair1.Add("位置", k.Value);
                        }
                        else if (k.Key == "孔位1")
                        {
                            pair1.Add("孔位", k.Value);
                        }
                    }
                }

                foreach (KeyValuePair<String, String> k in pairkey2)
                {
                    if (k.Value != "")
                    {
                        if (k.Key == "线号")
                        {
                            pair2.Add(k.Key, k.Value);
                        }
                        else if (k.Key == "位置2")
                        {
                            pair2.Add("位置", k.Value);
                        }
                        else if (k.Key == "孔位2")
                        {
                            pair2.Add("孔位", k.Value);
                        }
                    }
                }

                StringTable test = dwgSourceContent ^ pair1;
                if (test.Count > 0)
                {
                    StringPair infos = test[0];
                    infos = new StringPair((from p in key3 select p + "1"), infos ^ key3);
                    wire += infos;
                }

                test = dwgSourceContent ^ pair2;
                if (test.Count > 0)
                {
                    StringPair infos = test[0];
                    infos = new StringPair((from p in key3 select p + "2"), infos ^ key3);
                    wire += infos;
                }

                dwgWireData.Add(wire);
            }

            // startPoint is still the origin here, so the user is always asked. Cancelling leaves
            // it at the origin and ends the constructor.
            if (startPoint == (new Point3d(0, 0, 0)))
            {
                PromptPointResult ppr = ed.GetPoint("\n请点选绘图起点:");
                if (ppr.Status != PromptStatus.OK)
                {
                    startPoint = (new Point3d(0, 0, 0));
                    return;
                }
                startPoint = ppr.Value;
            }
        }

        /// <summary>
        /// Sheath cards read dwgWireData, which holds the per-end sheath fields, instead of
        /// wireContent. Both parts receive the same tilesContent object. If the first part leaves a
        /// 总页 entry in it, the sheath cards keep that value instead of their own group count.
        /// </summary>
        public void Draw()
        {
            mergedWire = new StringTable();

            // 绞线部分
            IxtetoSpinCards cards = new IxtetoSpinCards();
            cards.wireContent = wireContent;
            cards.tilesContent = tilesContent;
            cards.startPoint = startPoint;
            cards.dwgterminalData = dwgterminalData;
            cards.spinConstruct = spinConstruct;
            cards.wireConstruct = wireConstruct;
            cards.colorDict = colorDict;
            cards.Draw();
            cards.Pack();

            // 护套线部分
            IxtetoSheathCards cards2 = new IxtetoSheathCards();
            cards2.wireContent = dwgWireData;
            cards2.tilesContent = tilesContent;
            cards2.dwgterminalData = dwgterminalData;
            cards2.startPoint = startPoint + new Vector3d(300, 0, 0);
            cards2.spinConstruct = spinConstruct;
            cards2.wireConstruct = wireConstruct;
            cards2.Draw();
            cards2.Pack();
        }
    }
}
