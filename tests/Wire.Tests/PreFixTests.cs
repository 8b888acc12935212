using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Wire.Tests
{
    /// <summary>The pre-assembly drawings: wire:sharp-prefix, wire:sharp-all-prefix, wire:sharp-prefix-download, wire:sharp-regexp-group.</summary>
    public class PreFixTests
    {
        private static string Attrs(params string[] kv) { return string.Join(",", Enumerable.Range(0, kv.Length / 2).Select(i => "\"" + kv[2 * i] + "\":\"" + kv[2 * i + 1] + "\"")); }
        private static string Defs(params string[] tags) { return string.Join(",", tags.Select(t => "{\"type\":\"AttributeDefinition\",\"tag\":\"" + t + "\",\"text\":\"\",\"position\":[0,0],\"height\":2}")); }
        private static string Block(string name, string entities) { return "{\"name\":\"" + name + "\",\"entities\":[" + entities + "]}"; }
        private static string Insert(string block, double x, double y, string attrs) { return "{\"type\":\"Insert\",\"block\":\"" + block + "\",\"position\":[" + x + "," + y + "],\"attributes\":{" + attrs + "}}"; }

        /// <summary>A connector outline at x: a 20 x 10 box split in two cells labelled 1 and 2, marked as position pos.</summary>
        private static string Outline(string pos, double x)
        {
            string xdata = ",\"xdata\":[[1001,\"wire-position\"],[1000,\"" + pos + "\"]]}";
            return "{\"type\":\"Polyline\",\"points\":[[" + x + ",0],[" + (x + 20) + ",0],[" + (x + 20) + ",10],[" + x + ",10]],\"closed\":true" + xdata
                + ",{\"type\":\"Line\",\"start\":[" + (x + 10) + ",0],\"end\":[" + (x + 10) + ",10]" + xdata
                + ",{\"type\":\"Text\",\"text\":\"1\",\"position\":[" + (x + 4) + ",4],\"height\":2" + xdata
                + ",{\"type\":\"Text\",\"text\":\"2\",\"position\":[" + (x + 14) + ",4],\"height\":2" + xdata;
        }

        private static string Wire(string no, string pos, string work, string colour, string hole, double x)
        {
            return Insert("电线", x, 0, Attrs("线号", no, "位置", pos, "工位", work, "颜色", colour, "孔位", hole));
        }

        /// <summary>
        /// Connectors P1 (work position W2), P2 and P3 (W1), their wires and a clip at P1; wire 302
        /// is at P3 but in W2, which has no P3. With work = false no block has a work position.
        /// </summary>
        private static string Entities(bool work = true, string colour301 = "白")
        {
            Func<string, string> w = s => work ? s : "";
            return string.Join(",", Outline("P1", 0), Outline("P2", 50), Outline("P3", 100),
                Insert("连接器", 0, 12, Attrs("位置", "P1", "工位", w("W2"), "名称", "护套", "编码", "C-001")),
                Insert("连接器", 50, 12, Attrs("位置", "P2", "工位", w("W1"), "名称", "护套", "编码", "C-002")),
                Insert("连接器", 100, 12, Attrs("位置", "P3", "工位", w("W1"), "名称", "护套", "编码", "C-003")),
                Wire("101", "P1", w("W2"), "红", "1", 5), Wire("102", "P1", w("W2"), "绿/黄", "2", 15),
                Wire("201", "P2", w("W1"), "蓝", "1", 55), Wire("301", "P3", w("W1"), colour301, "1", 105), Wire("302", "P3", w("W2"), "红", "2", 115),
                Insert("附件", 25, 5, Attrs("名称", "卡扣", "位置", "P1", "编码", "K-01", "供应商", "S1")));
        }

        private static readonly string Definitions = string.Join(",", Block("连接器", "{\"type\":\"Line\",\"start\":[0,0],\"end\":[20,0]}," + Defs("位置", "工位", "名称", "编码")),
            Block("电线", "{\"type\":\"Line\",\"start\":[0,0],\"end\":[0,-15]}," + Defs("线号", "位置", "工位", "颜色", "孔位")),
            Block("附件", "{\"type\":\"Circle\",\"center\":[0,0],\"radius\":1}," + Defs("名称", "位置", "编码", "供应商")),
            Block("零件", Defs("名称", "位置", "编码")),
            Block("SEHUAN", "{\"type\":\"Circle\",\"center\":[0,-3],\"radius\":1.5}"));

        private static string Colour(string code, string name, int aci) { return "<item><英文代号>" + code + "</英文代号><中文>" + name + "</中文><ACI色码值>" + aci + "</ACI色码值></item>"; }

        private static readonly string Xml = "<root><item><图框内容>1</图框内容><图号>WH-001</图号></item>" + Colour("R", "红", 1) + Colour("G", "绿", 3)
            + Colour("Y", "黄", 2) + Colour("B", "蓝", 5) + Colour("W", "白", 7) + "</root>";

        private const string Lists = "((\"图框内容\" . \"1\") (\"图号\" . \"WH-001\")) (((\"英文代号\" . \"R\") (\"中文\" . \"红\") (\"ACI色码值\" . \"1\"))"
            + " ((\"英文代号\" . \"G\") (\"中文\" . \"绿\") (\"ACI色码值\" . \"3\")) ((\"英文代号\" . \"Y\") (\"中文\" . \"黄\") (\"ACI色码值\" . \"2\"))"
            + " ((\"英文代号\" . \"B\") (\"中文\" . \"蓝\") (\"ACI色码值\" . \"5\")) ((\"英文代号\" . \"W\") (\"中文\" . \"白\") (\"ACI色码值\" . \"7\")))";

        /// <summary>The block files the jobs insert, on the support path: the default ones and those of codes 9, 13, 47 and 40.</summary>
        private static readonly string Blocks = WriteBlocks();

        private static string WriteBlocks()
        {
            string folder = Drawing.Folder("prefix-blocks");
            Action<string, string> file = (name, blocks) => File.WriteAllText(Path.Combine(folder, name + ".dwg"), "{\"blocks\":[" + blocks + "]}");
            // an exploded wire: two leads coloured by the wire's main and second colour, and its label
            string exploded = Block("线标", Defs("线号", "颜色")) + "," + Block("*Model_Space",
                "{\"type\":\"Line\",\"start\":[0,0],\"end\":[0,-15],\"xdata\":[[1001,\"wire-color\"],[1000,\"0-0\"]]}," +
                "{\"type\":\"Line\",\"start\":[1,0],\"end\":[1,-15],\"xdata\":[[1001,\"wire-color\"],[1000,\"0-1\"]]}," + Insert("线标", 0, 0, ""));
            string inserted = Block("*Model_Space", "{\"type\":\"Line\",\"start\":[0,0],\"end\":[0,-15]}," + Defs("线号", "颜色", "斜杠", "颜色1", "颜色2"));
            Func<string, string> frame = tags => Block("*Model_Space", "{\"type\":\"Polyline\",\"points\":[[0,0],[250,0],[250,-200],[0,-200]],\"closed\":true}," + tags);
            foreach (string name in new[] { "预装", "全图预装", "大连预装" })
                file(name, exploded);
            foreach (string name in new[] { "合肥得润预装", "耐普预装", "万润预装" })
                file(name, inserted);
            file("连接器", Block("*Model_Space", "{\"type\":\"Line\",\"start\":[0,0],\"end\":[20,0]}," + Defs("位置", "工位", "名称", "编码")));
            file("附件", Block("*Model_Space", "{\"type\":\"Circle\",\"center\":[0,0],\"radius\":1}," + Defs("名称", "编码")));
            file("大连分装图", frame(Defs("图号", "工位", "页码", "总页", "线号1", "颜色1")));
            file("耐普分装外框", frame(Defs("图号", "工位", "页码", "总页")));
            file("万润预装外框", frame(Defs("图号", "工位", "名称1", "编码1", "名称2", "编码2")));
            file("长春正扬预装外框", frame(Defs("名称1", "编码1", "汇总1")));
            file("C001后视图", Block("*Model_Space", "{\"type\":\"Polyline\",\"points\":[[0,0],[24,0],[24,12],[0,12]],\"closed\":true}," +
                "{\"type\":\"Line\",\"start\":[12,0],\"end\":[12,12]},{\"type\":\"Text\",\"text\":\"1\",\"position\":[5,5],\"height\":2}," +
                "{\"type\":\"Text\",\"text\":\"2\",\"position\":[17,5],\"height\":2}"));
            return folder;
        }

        private static Database Open(string entities)
        {
            Database db = Drawing.Open(entities, Definitions);
            HostApplicationServices.SupportPath.Add(Blocks);
            return db;
        }

        private static string Prefix(string job, params string[] answers)
        {
            Drawing.Answers(answers);
            return Drawing.Output(() => Lisp.Call(job, Lisp.Text(Xml)));
        }

        private static BlockReference[] Refs(Database db, string block)
        {
            return Drawing.ModelSpace(db).OfType<BlockReference>().Where(b => b.Name == block).ToArray();
        }

        private static string Attr(BlockReference b, string tag)
        {
            return b.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)id.GetObject(OpenMode.ForRead)).Single(a => a.Tag == tag).TextString;
        }

        /// <summary>Runs the host on the drawing with the script, for a company code, and gives what it printed.</summary>
        private static string Host(string code, string script, string entities = null, params string[] settings)
        {
            string folder = Drawing.Folder("prefix-host"), dwg = Path.Combine(folder, Guid.NewGuid() + ".dwg");
            File.WriteAllText(dwg, "{\"layers\":[{\"name\":\"0\"}],\"blocks\":[" + Definitions + "," + Block("*Model_Space", entities ?? Entities()) + "]}");
            return Drawing.Host("\"" + dwg + "\" --support \"" + Blocks + "\" --set zx-gs=" + code + string.Concat(settings.Select(s => " --set " + s)), script, folder);
        }

        [Fact]
        public void RegexpGroupGivesTheGroupsOfTheFirstMatch()
        {
            Func<ResultBuffer, string[]> texts = rb => rb.AsArray().Select(v => (string)v.Value).ToArray();
            Assert.Equal(new[] { "线号45A", "45", "A" }, texts(Lisp.Call("wire:sharp-regexp-group", Lisp.Text("线号45A"), Lisp.Text(@"线号(\d+)([A-Z])"))));
            // a value that is not text is skipped and not counted
            Assert.Equal(new[] { "123", "123" }, texts(Lisp.Call("wire:sharp-regexp-group", Lisp.Text("AB-123"), new TypedValue((int)Autodesk.AutoCAD.Runtime.LispDataType.Int16, (short)5), Lisp.Text(@"(\d+)"))));
            // no match: nothing
            Assert.Empty(texts(Lisp.Call("wire:sharp-regexp-group", Lisp.Text("xyz"), Lisp.Text(@"(\d+)"))));
            Assert.Empty(texts(Lisp.Call("wire:sharp-regexp-group", Lisp.Text("AB-123"))));
        }

        [Fact]
        public void SharpPrefixDrawsAPagePerWorkPositionWithTheWiresOfEachConnector()
        {
            Database db = Open(Entities());
            string output = Prefix("wire:sharp-prefix", "all", "0,-100");
            Assert.DoesNotContain("[alert]", output);

            // pages in the order of their work positions, 500 apart: W1 holds P2 and P3, W2 holds P1
            Assert.Equal(new[] { "P2 W1 (20,-98,0)", "P3 W1 (20,-143,0)", "P1 W2 (520,-98,0)" },
                Refs(db, "连接器").Skip(3).Select(b => Attr(b, "位置") + " " + Attr(b, "工位") + " " + b.Position).ToArray());
            // each connector's wires of its own work position, mirrored in the outline; the next
            // connector starts 20 below the lowest point of the one before (wire ends at -125)
            Assert.Equal(new[] { "201 (15,-110,0)", "301 (15,-155,0)", "101 (515,-110,0)", "102 (505,-110,0)" },
                Refs(db, "线标").Select(b => Attr(b, "线号") + " " + b.Position).ToArray());
            Assert.Equal(new[] { "1 (15.6,-106,0)", "2 (5.6,-106,0)" },
                Drawing.ModelSpace(db).OfType<DBText>().Skip(6).Take(2).Select(t => t.TextString + " " + t.Position).ToArray());
        }

        [Fact]
        public void WireColoursComeFromTheColourTable()
        {
            Database db = Open(Entities(colour301: ""));
            string output = Prefix("wire:sharp-prefix", "all", "0,-100");
            // a wire without a colour is named in one alert and still drawn
            Assert.Contains("[alert] 图纸上\"301 \"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！", output);
            Assert.Contains(Refs(db, "线标"), b => Attr(b, "线号") == "301");
            // the two leads of each wire take the ACI values of its main and second colour
            // (a wire without one keeps the layer's colour, 256)
            Assert.Equal(new[] { 5, 5, 256, 256, 1, 1, 3, 2 }, Drawing.ModelSpace(db).OfType<Line>().Where(l => l.StartPoint.Y - l.EndPoint.Y == 15).Select(l => l.ColorIndex).ToArray());

            Fenbevia.StringTable table = new Fenbevia.StringTable(new[] { ("R", "红", "1"), ("G", "绿", "3"), ("Y", "黄", "2") }
                .Select(c => new System.Collections.Generic.Dictionary<string, string> { { "英文代号", c.Item1 }, { "中文", c.Item2 }, { "ACI色码值", c.Item3 } }).ToList());
            WireColor colours = new WireColor(table);
            Assert.Equal(new[] { "绿", "黄" }, WireColor.ColorSplit("绿/黄"));
            Assert.Equal(new[] { "红", "红" }, WireColor.ColorSplit("红"));
            Assert.Equal(new[] { "G", "Y" }, WireColor.ColorSplit("GY"));
            // a shade marker belongs to the colour after it
            Assert.Equal(new[] { "白", "浅蓝" }, WireColor.ColorSplit("白浅蓝"));
            Assert.Equal(new[] { "浅蓝", "深绿" }, WireColor.ColorSplit("浅蓝深绿"));
            // names become codes and back, keeping the separator
            Assert.Equal("G/Y", colours.ecColorTrans2("绿/黄"));
            Assert.Equal("绿/黄", colours.ecColorTrans("G/Y"));
            Fenbevia.StringPair parsed = colours.RecordColorParse(new Fenbevia.StringPair(new[] { "线号", "颜色" }, new[] { "102", "G/Y" }));
            Assert.Equal(new[] { "G", "Y", "3", "2" }, new[] { "颜色1", "颜色2", "主色1", "辅色1" }.Select(k => parsed[k]).ToArray());
        }

        /// <summary>The printed entities after the drawing's own 21, one a line.</summary>
        private static string[] Drawn(string output)
        {
            return output.Replace("\r", "").Split('\n').SkipWhile(l => l != "; drawing").Skip(22).Where(l => l != "").ToArray();
        }

        private static string Script(string call) { return call + "\nall\n0,-100\n"; }

        [Fact]
        public void WithoutWorkPositionsPrefixAndDownloadOnlyAlert()
        {
            string alert = "[alert] 全图“连接器”或者“电线”属性块没有工位信息,导出预装图之前请先用pgw命令指派工位！";
            string output = Host("", "(wire:sharp-prefix \"" + Xml + "\")\nall\n(wire:sharp-prefix-download " + Lists + " nil)\nall\n", Entities(work: false));
            Assert.Equal(2, output.Split('\n').Count(l => l.Trim() == alert));
            Assert.DoesNotContain("请选择预装图绘制起点", output);
            Assert.Empty(Drawn(output));
        }

        [Fact]
        public void SharpAllPrefixCopiesEveryConnectorAtThePickedPointWithItsWiresFittedInTheirCells()
        {
            // no work position is needed: the whole drawing is copied with its lower left corner
            // (0,-15, the wire ends) at the picked point
            Database db = Open(Entities(work: false));
            Prefix("wire:sharp-all-prefix", "all", "0,-100");
            Assert.Equal(new[] { "(0,-73,0)", "(50,-73,0)", "(100,-73,0)" }, Refs(db, "连接器").Skip(3).Select(b => b.Position.ToString()).ToArray());
            // each wire, drawn from 全图预装, is shrunk into the cell of its hole (x 0-10, 10-20, y -85 to -75)
            Line[] leads = Drawing.ModelSpace(db).OfType<Line>().Where(l => l.Length < 10 && l.StartPoint.X < 20).ToArray();
            Assert.Equal(4, leads.Length);
            Assert.All(leads.Select((l, i) => new { l, cell = i < 2 ? 0 : 10 }), c =>
            {
                Assert.InRange(c.l.StartPoint.X, c.cell, c.cell + 10);
                Assert.InRange(c.l.StartPoint.Y, -85, -75);
                Assert.InRange(c.l.EndPoint.Y, -85, -75);
            });
            Assert.Equal(new[] { "101", "102", "201", "301", "302" }, Refs(db, "线标").Select(b => Attr(b, "线号")).ToArray());
        }

        [Theory]
        // 9: wire blocks inserted with their colour parts and a ring, a box with the connector's
        // texts, pages 200 apart; no 连接器 block
        [InlineData("9", "at (215,-113,0) r=1.5", "block=合肥得润预装 at (205,-110,0) 线号=102 颜色=绿/黄 斜杠=/ 颜色1=绿 颜色2=黄",
            "at (199,-83.5,0) text=护套:C-001", "at (199,-87,0) text=卡扣:K-01")]
        // 13: a frame per page with the title and the page's wires, connectors not mirrored, the clip drawn
        [InlineData("13", "block=大连分装图 at (25,-130,0) 图号=WH-001 工位=W1 页码=1 总页=2 线号1=201 颜色1=蓝",
            "block=大连分装图 at (525,-130,0) 图号=WH-001 工位=W2 页码=2 总页=2 线号1=101 颜色1=红", "block=附件 at (550,-347,0) 名称=卡扣 编码=K-01",
            "block=线标 at (540,-352,0) 线号=102 颜色=绿黄")]
        // 47: frames 350 apart, wire blocks inserted, texts beside each connector
        [InlineData("47", "block=耐普分装外框 at (375,-130,0) 图号=WH-001 工位=W2 页码=2 总页=2", "block=耐普预装 at (380,-350,0) 线号=102 颜色=绿/黄 斜杠=/ 颜色1=绿 颜色2=黄",
            "at (400,-348.5,0) text=护套：C-001", "at (400,-352,0) text=卡扣:K-01(S1)")]
        public void CompanyCodePicksThePrefixClasses(string code, params string[] lines)
        {
            string output = Host(code, Script("(wire:sharp-prefix \"" + Xml + "\")"), Entities(colour301: ""));
            // every company names the wire without a colour in its alert and goes on
            Assert.Contains("[alert] 图纸上\"301 \"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！", output);
            Assert.DoesNotContain("[messagebox]", output);
            Assert.All(lines, l => Assert.Contains(Drawn(output), d => d.Contains(l)));
            Assert.DoesNotContain(Drawn(output), d => d.Contains("block=预装") || d.Contains("线号=302"));
        }

        [Fact]
        public void MaterialPagesBeyondTheWirePagesGetTheirOwnFrames()
        {
            // code 33 lists 17 materials a frame: W1's connectors P2 and P3 and 16 parts at P2 need two
            // frames for its one page of wires, W2 one
            string parts = string.Join(",", Enumerable.Range(1, 16).Select(i => Insert("零件", 60, 20, Attrs("名称", "卡扣", "位置", "P2", "编码", "K-" + i))));
            string[] frames = Drawn(Host("33", Script("(wire:sharp-prefix \"" + Xml + "\")"), Entities() + "," + parts)).Where(l => l.Contains("block=长春正扬预装外框")).ToArray();
            Assert.Equal(3, frames.Length);
            Assert.Contains(frames, l => l.EndsWith("名称1=卡扣 编码1=K-16 汇总1=1"));
        }

        [Fact]
        public void SharpPrefixDownloadDrawsTheDefaultPagesForCodesWithoutTheirOwnDownloadClasses()
        {
            string script = Script("(wire:sharp-prefix-download " + Lists + " nil)");
            string[] drawn = Drawn(Host("", script));
            Assert.Equal(new[] { "(15,-110,0) 线号=201 颜色=蓝", "(15,-155,0) 线号=301 颜色=白", "(515,-110,0) 线号=101 颜色=红", "(505,-110,0) 线号=102 颜色=绿/黄" },
                drawn.Where(l => l.Contains("block=线标")).Select(l => l.Substring(l.IndexOf('(') )).ToArray());
            // code 13 has its own sharp-prefix classes but none for the download
            Assert.Equal(drawn, Drawn(Host("13", script)));
        }

        [Fact]
        public void PelnozaDownloadDrawsTheRearViewsOfTheLibraryWithWiresOnTheHoleCentres()
        {
            string plain = Host("40", Script("(wire:sharp-prefix-download " + Lists + " nil)"));
            Assert.Contains(Drawn(plain), l => l.EndsWith("block=万润预装外框 at (320,-100,0) 图号=WH-001 工位=W2 名称1=卡扣 编码1=K-01 名称2=护套 编码2=C-001"));
            Assert.Contains(Drawn(plain), l => l.EndsWith("block=万润预装 at (355,-340,0) 线号=102 颜色=绿/黄 斜杠=/ 颜色1=绿 颜色2=黄"));

            // with zx-ys = 1 each connector is the rear view its library row names, drawn from
            // its top left corner; colours are written as codes
            string library = " (((\"类型\" . \"常规\") (\"编码\" . \"C-001\") (\"CAD后视图\" . \"files/C001后视图.dwg\"))"
                + " ((\"类型\" . \"常规\") (\"编码\" . \"C-002\") (\"CAD后视图\" . \"files/C001后视图.dwg\")) ((\"类型\" . \"常规\") (\"编码\" . \"C-003\") (\"CAD后视图\" . \"files/无.dwg\")))";
            string rear = Host("40", Script("(wire:sharp-prefix-download " + Lists + library + ")"), null, "zx-ys=1");
            string[] drawn = Drawn(rear);
            Assert.Contains(drawn, l => l.StartsWith("Polyline") && l.EndsWith("from (350,-342,0) to (350,-342,0)"));
            Assert.Contains(drawn, l => l.EndsWith("block=万润预装 at (356,-336,0) 线号=101 颜色=R 斜杠= 颜色1=R 颜色2="));
            Assert.Contains(drawn, l => l.EndsWith("block=万润预装 at (368,-336,0) 线号=102 颜色=G/Y 斜杠=/ 颜色1=G 颜色2=Y"));
            Assert.Contains(drawn, l => l.EndsWith("block=万润预装 at (36,-336,0) 线号=201 颜色=B 斜杠= 颜色1=B 颜色2="));
            // a rear view file that is missing gives nothing back, which the code alerts
            Assert.Contains("[alert] 解析本地CAD后视图各孔位坐标失败！", rear);
            Assert.Contains("[alert] 绘制连接器异常，中线数据库在连接器表单此编码：C-003 的连接器上传后视图孔位标记不规范导致孔位坐标解析异常，请检查!", rear);
        }

        [Fact]
        public void HoleCentresAreTheCentresOfTheCellsAroundTheLabels()
        {
            Database db = Open(Entities());
            string[] handles = Drawing.ModelSpace(db).Take(4).Select(e => e.Handle.ToString()).ToArray();
            Func<string[], ResultBuffer> holes = h => Lisp.Call("wire:connector-hole-center-for-sharp",
                new[] { new TypedValue((int)Autodesk.AutoCAD.Runtime.LispDataType.ListBegin) }.Concat(h.Select(Lisp.Text))
                .Concat(new[] { new TypedValue((int)Autodesk.AutoCAD.Runtime.LispDataType.ListEnd) }).ToArray());
            Assert.Equal(new[] { "1 5 5", "2 15 5" }, holes(handles.Concat(new[] { "FFFFF" }).ToArray()).AsArray().Select(v => (string)v.Value).ToArray());
            // no label, no hole: nil
            Assert.Null(holes(handles.Take(2).ToArray()));
        }
    }
}
