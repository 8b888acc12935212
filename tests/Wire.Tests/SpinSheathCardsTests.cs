using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Xunit;

namespace Wire.Tests
{
    /// <summary>wire:sharp-gykjh: twisted (JX) and sheathed (HT) wire groups drawn as process cards.</summary>
    public class SpinSheathCardsTests
    {
        private const string Title = "<root><item><图号>WH-001</图号></item>";
        private const string Colours = "<item><ACI色码值>1</ACI色码值><英文代号>R</英文代号><中文>红</中文></item>"
            + "<item><ACI色码值>5</ACI色码值><英文代号>B</英文代号><中文>蓝</中文></item>"
            + "<item><ACI色码值>7</ACI色码值><英文代号>W</英文代号><中文>白</中文></item></root>";

        // The wiring table: JX1.2 and HT2.2 run the other way; 101 is a plain wire. "-" is an empty cell.
        private static readonly string[] WireColumns = "线号 颜色 长度 裁线长度 加余量1 加余量2 比例余量 途径 端子1 端子2 位置1 孔位1 位置2 孔位2 开叉长度1 开叉长度2 绞距 外被剥皮1 外被剥皮2 外被颜色1 外被颜色2".Split(' ');
        private static readonly string[] Wires =
        {
            "JX1.1 R 800 840 20 20 0 P1-N1-P2 T-100 T-200 P1 1 P2 1 50 60 25", "JX1.2 B 810 850 15 25 0 P2-N1-P1 T-200 T-100 P2 2 P1 2 60 50 25",
            "JX2.1 W 600 630 15 15 0 P1-N1-P3 T-100 T-300 P1 3 P3 3 40 40 20", "JX2.2 G 600 630 15 15 0 P1-N1-P3 T-100 T-300 P1 4 P3 4 40 40 20",
            "JX2.3 R 620 650 15 15 0 P1-N1-P3 T-100 T-300 P1 5 P3 5 40 40 20",
            "HT1.1 R 800 830 10 20 0 P1-N1-P2 T-100 T-200 P1 6 P2 6 - - - 30 40 B B", "HT1.2 W 800 850 25 15 0 P1-N1-P2 T-100 T-200 P1 7 P2 7 - - - 30 40 B B",
            "HT2.1 B 600 640 20 20 0 P1-N1-P3 T-100 T-300 P1 8 P3 8 - - - 25 35 W W", "HT2.2 R 610 660 30 20 0 P3-N1-P1 T-300 T-100 P3 9 P1 9 - - - 35 25 W W",
            "101 R 300 320 10 10 0 P1-P2 T-100 T-200 P1 10 P2 10",
        };
        // The cut analysis table (下线分析表) that codes 10 and 13 read.
        private static readonly string[] CutColumns = "线号 绞后长度 绞线方向 开叉长度 绞距 外被剥皮1 外被剥皮2 外被颜色 端子1 拉力1 端子2 拉力2".Split(' ');
        private static readonly string[] Cuts =
        {
            "JX1.1 850 S 50 25", "JX1.2 850 S 50 25", "JX2.1 650 Z 40 20", "JX2.2 650 Z 40 20", "JX2.3 650 Z 40 20",
            "HT1.1 - - - - 30 40 B T-100 80 T-200 90", "HT1.2 - - - - 30 40 B T-100 80 T-200 90",
            "HT2.1 - - - - 25 35 W T-100 80 T-300 70", "HT2.2 - - - - 25 35 W T-100 80 T-300 70",
        };
        private static readonly string[] CardTags = ("图号 页码 总页 线号 颜色 线号1 线号2 线号3 端子1 端子1A 端子2A 开叉长度1 绞后长度 绞距 绞线方向 开叉长度 "
            + "外被剥皮1 外被剥皮2 外被颜色 长度 裁线长度 拉力1 分叉长度1 组长度 单支构成号1A 单支构成号2A").Split(' ');

        /// <summary>A ruled table as TableProcess reads it (header row, then a row per record), with its handles.</summary>
        private static string Table(int handle, double top, string[] columns, string[] rows, List<string> handles)
        {
            List<string> entities = new List<string>();
            System.Func<string> next = () => { string h = (handle++).ToString("X"); handles.Add(h); return "\"handle\": \"" + h + "\""; };
            double bottom = top - 8 * (rows.Length + 1), right = 24 * columns.Length;
            for (int r = 0; r <= rows.Length + 1; r++)
                entities.Add("{ \"type\": \"Line\", " + next() + ", \"start\": [0, " + (top - 8 * r) + "], \"end\": [" + right + ", " + (top - 8 * r) + "] }");
            for (int c = 0; c <= columns.Length; c++)
                entities.Add("{ \"type\": \"Line\", " + next() + ", \"start\": [" + 24 * c + ", " + top + "], \"end\": [" + 24 * c + ", " + bottom + "] }");
            string[][] cells = new[] { columns }.Concat(rows.Select(r => r.Split(' '))).ToArray();
            for (int r = 0; r < cells.Length; r++)
                for (int c = 0; c < cells[r].Length; c++)
                    if (cells[r][c] != "-")
                        entities.Add("{ \"type\": \"Text\", " + next() + ", \"text\": \"" + cells[r][c] + "\", \"position\": [" + (24 * c + 1) + ", " + (top - 8 * (r + 1) + 2) + "], \"height\": 2.5 }");
            return string.Join(",", entities);
        }

        private static string Insert(string block, double x, string attributes)
        {
            return "{ \"type\": \"Insert\", \"block\": \"" + block + "\", \"position\": [" + x + ", 300], \"attributes\": { " + attributes + " } }";
        }

        private static string Definition(string name, params string[] tags)
        {
            return "{ \"name\": \"" + name + "\", \"entities\": [" + string.Join(",", tags.Select(t =>
                "{ \"type\": \"AttributeDefinition\", \"tag\": \"" + t + "\", \"text\": \"\", \"position\": [1, -10], \"height\": 1 }"))
                + (name == "*Model_Space" ? ", { \"type\": \"Polyline\", \"points\": [[0, 0], [190, 0], [190, -12], [0, -12]], \"closed\": true }" : "") + "] }";
        }

        /// <summary>
        /// Opens the drawing (wiring table, cut analysis table, node length blocks P1-N1 300, N1-P2 500,
        /// N1-P3 280, a terminal T-100 whose supplier code is S-100) with the card blocks on the
        /// support path, sets the company code and answers the prompts; gives the handles of both tables.
        /// </summary>
        private static Database Open(string code, string[] wires, out string wireTable, out string cutTable)
        {
            List<string> wireHandles = new List<string>(), cutHandles = new List<string>();
            string entities = Table(0x100, 0, WireColumns, wires, wireHandles) + "," + Table(0x600, -200, CutColumns, Cuts, cutHandles) + ","
                + Insert("节点长度", 700, "\"E1\": \"P1\", \"E2\": \"N1\", \"L\": \"300\"") + "," + Insert("节点长度", 730, "\"E1\": \"N1\", \"E2\": \"P2\", \"L\": \"500\"") + ","
                + Insert("节点长度", 760, "\"E1\": \"N1\", \"E2\": \"P3\", \"L\": \"280\"") + "," + Insert("端子", 790, "\"名称\": \"端子\", \"编码\": \"T-100\", \"供方编码\": \"S-100\"");
            Database db = Drawing.Open(entities, Definition("节点长度", "E1", "E2", "L") + "," + Definition("端子", "名称", "编码", "供方编码"));
            string blocks = Drawing.Folder("spin-sheath-cards");
            foreach (string card in new[] { "绞线工艺卡2", "绞线工艺卡3", "绞线工艺卡4", "护套线工艺卡", "大连绞线工艺卡", "工艺卡卡头", "工艺卡数据", "工艺卡卡图", "绞线工艺卡外框", "屏蔽线工艺卡外框" })
                File.WriteAllText(Path.Combine(blocks, card + ".dwg"), "{ \"blocks\": [" + Definition("*Model_Space", CardTags) + "] }");
            HostApplicationServices.SupportPath.Add(blocks);
            if (code != "")
                HostApplicationServices.Settings["zx-gs"] = code;
            wireTable = string.Join(" ", wireHandles);
            cutTable = string.Join(" ", cutHandles);
            return db;
        }

        private static string Gykjh(params string[] answers)
        {
            Drawing.Answers(answers);
            return Drawing.Output(() => Assert.Equal(new object[] { Title, Colours },
                Lisp.Call("wire:sharp-gykjh", Lisp.Text(Title), Lisp.Text(Colours)).AsArray().Select(v => v.Value)));
        }

        /// <summary>The cards drawn: block name, position and attributes, in drawing order.</summary>
        private static List<(string Name, Point3d At, Dictionary<string, string> Tags)> Cards(Database db)
        {
            return Drawing.ModelSpace(db).OfType<BlockReference>().Where(b => b.Name != "节点长度" && b.Name != "端子")
                .Select(b => (b.Name, b.Position, b.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)id.GetObject(OpenMode.ForRead))
                    .ToDictionary(a => a.Tag, a => a.TextString))).ToList();
        }

        [Fact]
        public void GykjhDrawsATwistedCardPerJxGroupAndASheathCardPerHtGroup()
        {
            Database db = Open("14", Wires, out string wireTable, out _);
            string output = Gykjh(wireTable, "0,0");
            Assert.DoesNotContain("不一致", output);

            var cards = Cards(db);
            Assert.Equal(new[] { "绞线工艺卡2", "绞线工艺卡3", "护套线工艺卡", "护套线工艺卡" }, cards.Select(c => c.Name));
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(0, -100, 0), new Point3d(300, 0, 0), new Point3d(300, -100, 0) }, cards.Select(c => c.At));
            var jx1 = cards[0].Tags;
            // JX1.2 runs P2→P1 against the shorter JX1.1, so its ends are swapped: 端子2A is its P1 end
            Assert.Equal(("JX1.1", "JX1.2", "T-100", "T-100"), (jx1["线号1"], jx1["线号2"], jx1["端子1A"], jx1["端子2A"]));
            // after twisting: the longest 长度 + 加余量1 + 加余量2 + 比例余量 (810 + 15 + 25); the greatest
            // fork length (JX1.2's 60/50 swapped to 50/60) and pitch
            Assert.Equal(("850", "50", "25"), (jx1["绞后长度"], jx1["开叉长度1"], jx1["绞距"]));
            Assert.Equal(("WH-001", "1", "2"), (jx1["图号"], jx1["页码"], jx1["总页"]));
            Assert.Equal(("JX2.3", "650", "2"), (cards[1].Tags["线号3"], cards[1].Tags["绞后长度"], cards[1].Tags["页码"]));
            // a sheath is as long as its longest cut wire; HT2.2's stripping 35/25 is swapped to agree with HT2.1
            Assert.Equal(("850", "B", "30", "40"), (cards[2].Tags["长度"], cards[2].Tags["外被颜色"], cards[2].Tags["外被剥皮1"], cards[2].Tags["外被剥皮2"]));
            Assert.Equal(("660", "W", "25", "35"), (cards[3].Tags["长度"], cards[3].Tags["外被颜色"], cards[3].Tags["外被剥皮1"], cards[3].Tags["外被剥皮2"]));
        }

        [Fact]
        public void TheBaseCardsAndCodeTwentyThreeDrawTheirGroups()
        {
            // the base cards draw a card per group
            Database db = Open("", Wires, out _, out _);
            StringTable table = new StringTable(new List<StringPair> { Wire("JX7.1", "100", "A-B", "T1", "T2"), Wire("JX7.2", "100", "A-B", "T1", "T2"),
                Wire("HT7.1", "100", "A-B", "T1", "T2"), Wire("HT7.2", "100", "A-B", "T1", "T2") });
            foreach (StringPair w in table)
                foreach (string key in new[] { "加余量1", "加余量2", "比例余量", "裁线长度" })
                    w.Add(key, key == "裁线长度" ? "100" : "0");
            new SpinCards { wireContent = table }.Draw();
            new SheathCards { wireContent = table }.Draw();
            Assert.Equal(new[] { "绞线工艺卡2", "护套线工艺卡" }, Cards(db).Select(c => c.Name));

            // 23: the sheath's length follows the node path of the selected drawing, as code 13's
            // does, and is not the longest cut wire's 850
            db = Open("23", Wires, out string wireTable, out _);
            Gykjh("all", wireTable, "0,0");
            Assert.Equal("845", Cards(db).First(c => c.Name == "护套线工艺卡").Tags["裁线长度"]);
        }

        [Fact]
        public void TheCompanyCodeChoosesTheCardsAndWhereTheirValuesComeFrom()
        {
            // the default code has no cards of its own: nothing is asked and nothing drawn
            Database db = Open("", Wires, out string wireTable, out string cutTable);
            Assert.Equal("", Gykjh());
            Assert.Empty(Cards(db));

            // 10: the twist direction, fork length and the sheath's stripping come from the cut analysis table
            db = Open("10", Wires, out wireTable, out cutTable);
            Gykjh("all", wireTable, cutTable, "0,0");
            var cards = Cards(db);
            Assert.Equal(("S", "50", "850"), (cards[0].Tags["绞线方向"], cards[0].Tags["开叉长度"], cards[0].Tags["绞后长度"]));
            Assert.Equal(("Z", "40"), (cards[1].Tags["绞线方向"], cards[1].Tags["开叉长度"]));
            Assert.Equal(("护套线工艺卡", "850", "30"), (cards[2].Name, cards[2].Tags["裁线长度"], cards[2].Tags["外被剥皮1"]));

            // 13: a header, a row per wire and a picture per sheath; the sheath length follows the node path
            // P1-N1-P2: the shortest cut wire HT1.1 (830) with the ends' largest allowances (25, 20) for its own (10, 20)
            db = Open("13", Wires, out wireTable, out cutTable);
            Gykjh(wireTable, cutTable, "all", "0,0");
            cards = Cards(db);
            Assert.Equal(new[] { "大连绞线工艺卡", "大连绞线工艺卡", "工艺卡卡头", "工艺卡数据", "工艺卡数据", "工艺卡卡图", "工艺卡卡头", "工艺卡数据", "工艺卡数据", "工艺卡卡图" },
                cards.Select(c => c.Name));
            Assert.Equal(("JX1.1&JX1.2", "50", new Point3d(95, -42, 0)), (cards[0].Tags["线号"], cards[0].Tags["分叉长度1"], cards[0].At));
            Assert.Equal(("845", "蓝", new Point3d(300, 0, 0)), (cards[2].Tags["裁线长度"], cards[2].Tags["外被颜色"], cards[2].At));
            // the terminal's supplier code from the drawing, the pull force from the cut analysis table
            Assert.Equal(("HT1.1", "红", "S-100", "80", "845"), (cards[3].Tags["线号"], cards[3].Tags["颜色"], cards[3].Tags["端子1"], cards[3].Tags["拉力1"], cards[3].Tags["组长度"]));
            // HT2 (P1-N1-P3): 640 + 20 + 30 - 20 - 20
            Assert.Equal("650", cards[6].Tags["裁线长度"]);
        }

        [Fact]
        public void HarmlessMistakesArePrintedAndTheOtherCardsDrawn()
        {
            string[] wires = (string[])Wires.Clone();
            wires[3] = wires[3].Replace(" 40 40 20", " 40 40 30");     // JX2.2 twisted at 30, its group at 20
            wires[8] = wires[8].Replace("P3-N1-P1", "P3-X9");          // HT2.2 shares no segment with HT2.1
            wires[0] = wires[0].Replace(" 20 20 0 ", " 20 20 - ");     // JX1.1 without 比例余量
            Database db = Open("14", wires, out string wireTable, out _);
            string output = Gykjh(wireTable, "0,0");

            Assert.Contains("绞线组 JX2.1 JX2.2 JX2.3 各电线上标的【绞距】长度不一致", output);
            Assert.Contains("护套线线号:HT2.2游离于护套线其它电线之外", output);
            var cards = Cards(db);
            Assert.Equal("30", cards[1].Tags["绞距"]);
            Assert.Equal("850", cards[0].Tags["绞后长度"]);
            Assert.Equal(new[] { "HT1.1" }, cards.Where(c => c.Name == "护套线工艺卡").Select(c => c.Tags["线号1"]));
        }

        private static StringPair Wire(string number, string length, string route, string end1 = "", string end2 = "")
        {
            return new StringPair(new[] { "线号", "长度", "途径", "端子1", "端子2" }, new[] { number, length, route, end1, end2 });
        }

        private static List<StringTable> Groups(string prefix, params StringPair[] wires)
        {
            SpinSheathWire grouping = new SpinSheathWire { wireContent = new StringTable(wires.ToList()), prefix = new List<string> { prefix.ToLower(), prefix } };
            grouping.SpinSheathGroup();
            return grouping.wireGroups;
        }

        [Fact]
        public void WiresFormAGroupByTheirPrefixAndTheNumberBeforeTheDot()
        {
            Drawing.Open("");
            StringPair[] wires = { Wire("JX1.1", "100", "A-B"), Wire("HT1.1", "100", "A-B"), Wire("jx3.1", "100", "A-B"), Wire("JX10.1", "100", "A-B"),
                Wire("Jx4.1", "100", "A-B"), Wire("JX1.2", "120", "A-B"), Wire("101", "100", "A-B") };
            Assert.Equal(new[] { "JX1.1 JX1.2", "jx3.1", "JX10.1" }, Groups("JX", wires).Select(g => string.Join(" ", g.Select(w => w["线号"]))));
            Assert.Equal(new[] { "HT1.1" }, Groups("HT", wires).Select(g => g.Single()["线号"]));
        }

        [Fact]
        public void TheShortestWireGivesTheDirectionAndWiresJoinThroughWiresMergedLater()
        {
            Drawing.Open("");
            // HT3.4 is the shortest; HT3.1 shares a segment (reversed) only with HT3.2, which
            // shares one only with HT3.3, so the route pool grows over three passes
            StringTable group = Groups("HT", Wire("HT3.1", "300", "P3-N3-N2", "P3端", "N2端"), Wire("HT3.2", "200", "N1-N2-N3"),
                Wire("HT3.3", "150", "P1-N1-N2", "P1端", "N2端"), Wire("HT3.4", "100", "P1-N1")).Single();
            Assert.Equal(4, group.Count);
            Assert.Equal(("N2端", "P3端"), (group.Find(w => w["线号"] == "HT3.1")["端子1"], group.Find(w => w["线号"] == "HT3.1")["端子2"]));
            Assert.Equal("P1端", group.Find(w => w["线号"] == "HT3.3")["端子1"]);
            // a route that comes back to its start keeps its last segment
            Assert.Equal(new[] { "P1 N1", "N1 N2", "N2 P1" }, new SheathPathPool(new StringTable(new List<StringPair> { Wire("HT4.1", "100", "P1-N1-N2-P1") }))
                .PathPool.Select(s => string.Join(" ", s)));
        }

        [Fact]
        public void APririrexTwistCardKeepsTheTablesOwnSingleConstructNumbers()
        {
            Database db = Open("29", Wires, out _, out _);
            StringPair own = Wire("JX5.1", "100", "A-B"), plain = Wire("JX5.2", "100", "A-B");
            foreach (StringPair w in new[] { own, plain })
                foreach (string key in new[] { "加余量1", "加余量2", "比例余量" })
                    w.Add(key, "0");
            own.Add("构成号", "C-1");
            own.Add("单支构成号1", "S-1");
            own.Add("单支构成号2", "S-2");
            plain.Add("构成号", "C-2");
            new PririrexSpinCard { spinWire = new StringTable(new List<StringPair> { own, plain }), spinConstruct = new List<List<KeyValuePair<string, string>>>() }.Draw();
            var card = Cards(db).Single().Tags;
            Assert.Equal(("S-1", "C-2"), (card["单支构成号1A"], card["单支构成号2A"]));
        }
    }
}
