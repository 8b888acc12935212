/*
 * Tests the bill-of-materials job in two ways. One drives the window that wire:sharp-bom or the
 * bom command opens: its buttons are clicked with queued prompt answers, then the table drawn
 * under the drawing and the workbook saved beside it are read back. The other fills a BomCacu
 * directly with attribute rows built from "TAG=value" strings. Insert, Grid and Block write the
 * drawing as JSON. DrawnTable and Calculate turn the results into plain strings for comparison.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
using OfficeOpenXml;
using Xunit;

namespace Wire.Tests
{
    public class BomTests
    {
        /// <summary>
        /// Each block used by the window tests is defined with one 名称 attribute definition at its
        /// origin.
        /// </summary>
        private static string Block(string name)
        {
            return "{ \"name\": \"" + name + "\", \"entities\": [ { \"type\": \"AttributeDefinition\", \"tag\": \"名称\", \"position\": [0, 0] } ] }";
        }

        /// <summary>A block reference whose attributes are given as "TAG=value TAG=value".</summary>
        private static string Insert(string block, int y, string attributes)
        {
            // Attributes are split first on spaces and then on '=', so values can hold neither. An
            // empty value still works: "编码=" gives the pair "编码" and "".
            return "{ \"type\": \"Insert\", \"block\": \"" + block + "\", \"position\": [0, " + y + "], \"attributes\": {"
                + string.Join(",", attributes.Split(' ').Select(a => a.Split('=')).Select(a => "\"" + a[0] + "\": \"" + a[1] + "\"")) + "} }";
        }

        /// <summary>A ruled table of lines and texts at (200, 100): a row a line, cells split by spaces.</summary>
        private static string Grid(params string[] rows)
        {
            // The column count comes from the first row, so every later row needs at least that
            // many cells, or cells[i][j] throws.
            string[][] cells = rows.Select(r => r.Split(' ')).ToArray();
            int n = cells.Length, m = cells[0].Length;
            List<string> entities = new List<string>();
            // Draws n+1 horizontal rules, 8 units apart going down from y=100, each 20 units wide
            // per column. For three rows of six cells, the rules are at y 100, 92, 84 and 76,
            // running from x=200 to x=320.
            for (int i = 0; i <= n; i++)
                entities.Add("{ \"type\": \"Line\", \"start\": [200, " + (100 - 8 * i) + "], \"end\": [" + (200 + 20 * m) + ", " + (100 - 8 * i) + "] }");
            for (int j = 0; j <= m; j++)
                entities.Add("{ \"type\": \"Line\", \"start\": [" + (200 + 20 * j) + ", 100], \"end\": [" + (200 + 20 * j) + ", " + (100 - 8 * n) + "] }");
            for (int i = 0; i < n; i++)
                for (int j = 0; j < m; j++)
                    entities.Add("{ \"type\": \"Text\", \"text\": \"" + cells[i][j] + "\", \"position\": [" + (202 + 20 * j) + ", " + (94 - 8 * i) + "] }");
            return string.Join(",", entities);
        }

        private static T Find<T>(Control window, string name) where T : Control
        {
            // The search includes nested controls. Indexing [0] throws if no control has that
            // name.
            return (T)window.Controls.Find(name, true)[0];
        }

        /// <summary>The table drawn below y = 0, a list of cells a row, placed under the header's columns.</summary>
        private static List<List<string>> DrawnTable(Database db)
        {
            // Only texts below y=-20 count. These are the drawn bill, which the window places at
            // the answered point 0,-20; the grid texts all lie above y=0. The header is the
            // highest of these rows, and its X positions define the columns.
            List<DBText> texts = Drawing.ModelSpace(db).OfType<DBText>().Where(t => t.Position.Y < -20).ToList();
            List<double> columns = texts.Where(t => t.Position.Y == texts.Max(h => h.Position.Y)).Select(t => t.Position.X).OrderBy(x => x).ToList();
            // Rows are read top to bottom. A cell is matched only when its X equals a header X
            // exactly; a column with no such text reads as "".
            return texts.GroupBy(t => t.Position.Y).OrderByDescending(g => g.Key)
                .Select(g => columns.Select(x => g.Where(t => t.Position.X == x).Select(t => t.TextString).FirstOrDefault() ?? "").ToList()).ToList();
        }

        [Fact]
        public void SharpBomWindowTotalsTheDrawingInTheDrawnTableAndTheWorkbook()
        {
            // The drawing holds a title frame, three connectors (two sharing code C-001), four
            // wire ends, a tube with an empty code, and a two-wire table.
            Database db = Drawing.Open(string.Join(",",
                Insert("图框A3", 300, "适用车型=X1 线束编号=WH-01"),
                Insert("连接器", 200, "位置=P1 名称=护套 编码=C-001 供应商=S1"),
                Insert("连接器", 150, "位置=P2 名称=护套 编码=C-001 供应商=S1"),
                Insert("连接器", 100, "位置=P3 名称=护套 编码=C-002 供应商=S2"),
                Insert("线端", 205, "线号=W1 位置=P1 孔位=1 对应簧片=T-100"),
                Insert("线端", 155, "线号=W1 位置=P2 孔位=1 对应簧片=T-100"),
                Insert("线端", 200, "线号=W2 位置=P1 孔位=2 对应簧片=T-100"),
                Insert("线端", 105, "线号=W2 位置=P3 孔位=1 对应簧片=T-200"),
                Insert("管", 180, "名称=波纹管 内径=10 L=500 编码= 单位="),
                Grid("线号 线种 线径 颜色 裁线长度 编码", "W1 AVSS 0.5 R 1200 WA05R", "W2 AVSS 0.5 R 800 WA05R")),
                string.Join(",", Block("图框A3"), Block("连接器"), Block("线端"), Block("管")));

            Lisp.Call("wire:sharp-bom");
            Bom bom = BomMain.bomcontrol;
            Assert.True(bom.Visible);
            Assert.Equal("X1", Find<TextBox>(bom, "CarType").Text);
            // These answers feed the prompts the buttons raise in turn: the drawing selection, the
            // wire table selection, and the point where the bill is drawn.
            Drawing.Answers("all", "all", "0,-20");
            string output = Drawing.Output(() =>
            {
                Find<Button>(bom, "buttonDwg").PerformClick();
                Find<Button>(bom, "buttonWireTable").PerformClick();
                Find<Button>(bom, "buttonAddType").PerformClick();
                Find<CheckBox>(bom, "checkExlOut").Checked = true;
                Find<Button>(bom, "buttonOk").PerformClick();
            });
            // the tube without a code is reported, then coded by its name, inner diameter and length
            Assert.Contains("您的图纸中有部分物料没有编码", output);
            // Clicking OK both draws the bill and disposes the window.
            Assert.True(bom.IsDisposed);

            List<List<string>> drawn = DrawnTable(db);
            List<string> head = drawn[0];
            Assert.Equal(new[] { "序号", "名称", "编码", "供应商" }, head.Take(4));
            Assert.Equal(new[] { "用量", "汇总" }, head.Skip(head.Count - 2));
            // Rows are keyed by their 编码 cell, at column index 2. Worked totals: WA05R is 1200+800
            // mm, giving 2 M. The tube's L=500 gives 0.5 M. T-100 appears on three wire ends,
            // giving 3 EA.
            Dictionary<string, string> totals = drawn.Skip(1).ToDictionary(r => r[2], r => r[head.IndexOf("汇总")] + " " + r[head.IndexOf("单位")]);
            Assert.Equal(new Dictionary<string, string>
            {
                { "C-001", "2 EA" }, { "C-002", "1 EA" }, { "波纹管&10&500", "0.5 M" },
                { "WA05R", "2 M" }, { "T-100", "3 EA" }, { "T-200", "1 EA" },
            }, totals);

            // The workbook path replaces the drawing's four-character extension with ".xls".
            string workbook = db.Filename.Substring(0, db.Filename.Length - 4) + ".xls";
            Assert.Contains("输出的BOM表位于" + workbook, output);
            using (ExcelPackage package = new ExcelPackage(new FileInfo(workbook)))
            {
                ExcelRange cells = package.Workbook.Worksheets[1].Cells;
                Assert.Equal("BOM表", cells[1, 1].Text);
                // Cell row 1 holds the title, so drawn row k is expected on sheet row k+2, in the
                // same column order as the header.
                Assert.Equal(drawn, Enumerable.Range(2, drawn.Count).Select(r => Enumerable.Range(1, head.Count).Select(c => cells[r, c].Text).ToList()));
            }
        }

        [Fact]
        public void BomOnAnEmptyDrawingRefusesTheSelectionsAndDrawsOnlyTheHead()
        {
            Drawing.Open("");
            // a new drawing, never saved: the workbook has no place beside it
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(null).Database;
            Drawing.Run("bom");
            Bom bom = BomMain.bomcontrol;
            Assert.Equal("", Find<TextBox>(bom, "CarType").Text);
            Drawing.Answers("all", "all", "0,-20");
            Assert.Equal("没有框选图纸", Assert.Throws<System.Exception>(() => Find<Button>(bom, "buttonDwg").PerformClick()).Message);
            Assert.Equal("没有框选列表", Assert.Throws<System.Exception>(() => Find<Button>(bom, "buttonWireTable").PerformClick()).Message);
            Find<CheckBox>(bom, "checkExlOut").Checked = true;
            Assert.Contains("未能将BOM输出到EXCEL文件", Drawing.Output(() => Find<Button>(bom, "buttonOk").PerformClick()));
            // With both selections refused, only the wire-column header is drawn.
            Assert.Equal(new[] { "序号", "线种", "线径", "颜色", "用量", "汇总" }, Assert.Single(DrawnTable(db)));
        }

        private static StringPair Row(string attributes)
        {
            // A tag repeated within one string makes ToDictionary throw.
            return new StringPair(attributes.Split(' ').Select(a => a.Split('=')).ToDictionary(a => a[0], a => a[1]));
        }

        /// <summary>The bill as the window computes it: the rows of the drawing and of the wire table, the categories to list.</summary>
        private static List<string> Calculate(string[] drawing, string[] wires, string names, string details = "", string settings = "绞线自产=1 级联端子自产=1")
        {
            Drawing.Open("");
            BomCacu cacu = new BomCacu(new List<string> { "编码", "名称", "线种", "线径", "颜色", "供应商", "自带线" });
            cacu.SourceContent = new StringTable(drawing.Select(Row).ToList());
            cacu.WireContent = new StringTable(wires.Select(Row).ToList());
            cacu.matNames = names.Split(' ').ToList();
            cacu.detailNames = details.Split(' ').ToList();
            cacu.MiscSetting = Row(settings);
            // Each result row keeps only the listed keys that are present, in the listed order,
            // and drops empty values. The rows are then sorted ordinally so the expected arrays
            // have a fixed order.
            return cacu.Caculate().Select(p => string.Join(" ", new[] { "名称", "编码", "线径", "颜色", "备注", "用量", "汇总", "单位" }
                .Where(p.ContainsKey).Select(k => p[k]).Where(v => v != ""))).OrderBy(s => s, System.StringComparer.Ordinal).ToList();
        }

        [Fact]
        public void WiresAndTubesAreSummedInMetresByKindAndDetailsCountedInPieces()
        {
            string[] wires = { "线号=W1 线种=AVSS 线径=0.5 颜色=R 裁线长度=1200 编码=WA05R", "线号=W2 线种=AVSS 线径=0.5 颜色=R 裁线长度=800 编码=WA05R",
                "线号=W3 线种=AVSS 线径=0.85 颜色=B 裁线长度=500 编码=WA085B", "线号=W4 线种=AVSS 线径=0.5 颜色=R 裁线长度=0 编码=WA05R" };
            string[] tubes = { "块名=管 名称=波纹管 内径=7 L=250 编码=", "块名=管 名称=波纹管 内径=7 L=250 编码=", "块名=管 名称=热缩管 L=40 编码=H-1" };
            // The two identical corrugated tubes merge into one row: 用量 250 and 汇总 2×250 mm = 0.5
            // M, coded by name, inner diameter and length. W4 has length 0 and adds nothing to
            // WA05R, which stays at 1200+800.
            Assert.Equal(new[] { "波纹管 波纹管&7&250 250 0.5 M", "热缩管 H-1 40 0.04 M", "电线 WA05R 0.5 R 1200+800 2 M", "电线 WA085B 0.85 B 500 0.5 M" },
                Calculate(tubes, wires, "波纹管 热缩管 电线"));
            // a checked category is counted piece by piece
            Assert.Equal(new[] { "电线 WA05R 0.5 R 1200+800 2 EA", "电线 WA085B 0.85 B 500 1 EA" }, Calculate(new string[0], wires, "电线", "电线"));
        }

        [Fact]
        public void SheathedWiresMakeOneLineAndTwistedOnesOnlyWhenBought()
        {
            string[] wires = { "线号=HT1.1 线种=AVSS 线径=0.85 颜色=W 裁线长度=600", "线号=HT1.2 线种=AVSS 线径=0.5 颜色=G 裁线长度=650",
                "线号=JX1.1 线种=AVSS 线径=0.5 颜色=W 裁线长度=300", "线号=JX1.2 线种=AVSS 线径=0.5 颜色=G 裁线长度=300" };
            // the sheathed pair is as long as its longer wire
            Assert.Equal(new[] { "电线 0.5 G 300 0.3 M", "电线 0.5 W 300 0.3 M", "电线 0.85+0.5 W&G 650 0.65 M" }, Calculate(new string[0], wires, "电线"));
            Assert.Contains("电线 0.5+0.5 W&G 300 0.3 M", Calculate(new string[0], wires, "电线", "", "绞线外购=1 级联端子自产=1"));
        }

        [Fact]
        public void TerminalsAndSealsCountOccupiedCavitiesButNotThoseTheConnectorBrings()
        {
            string[] drawing =
            {
                "块名=连接器 位置=P1 名称=护套 编码=T-1", "块名=附件 名称=端子 编码=T-9 供应商=S3",
                "块名=线端 线号=W1 位置=P1 孔位=1 对应簧片=T-1 防水栓=S-1", "块名=线端 线号=W1 位置=P2 孔位=1 对应簧片=T-9 防水栓=S-1",
                "块名=线端 线号=W2 位置=P2 孔位=1 对应簧片=T-9 防水栓=S-1", "块名=短路 短路线号=D1 对应簧片=T-9",
            };
            // W1's P1 end uses T-1, the connector's own code, so its terminal and seal are not
            // counted. The two P2 ends give T-9 ×2 and S-1 ×2. The short-circuit row adds no T-9.
            Assert.Equal(new[] { "护套 T-1 1 1 EA", "端子 T-9 1 2 EA", "防水栓 S-1 1 2 EA" }, Calculate(drawing, new string[0], "护套"));
        }

        [Fact]
        public void CascadedWiresGiveOneCascadeTerminalAndNoOrdinaryOnes()
        {
            string[] drawing = { "块名=线端 线号=W1 位置=P1 孔位=1 对应簧片=K-1 级联=A-2-1", "块名=线端 线号=W2 位置=P1 孔位=2 对应簧片=K-1 级联=A-2-2" };
            // Two wire ends cascaded on K-1 at P1 give a single 级联端子. With 级联端子外购 set, they give
            // nothing at all.
            Assert.Equal(new[] { "级联端子 K-1 1 1 EA" }, Calculate(drawing, new string[0], "护套"));
            Assert.Empty(Calculate(drawing, new string[0], "护套", "", "绞线自产=1 级联端子外购=1"));
        }

        [Fact]
        public void QuantitiesAreWorkedOutAndOnlyListedCategoriesOfPartsAreKept()
        {
            string[] drawing =
            {
                "块名=物料 名称=扎带 编码=Z-1 数量=(1+2)*2", "块名=物料 名称=扎带 编码=Z-2 数量=若干", "块名=物料 名称=胶带 编码=J-1 数量=3",
                "块名=图框A3 名称=扎带 编码=Z-1", "块名=分支点 名称=扎带 编码=Z-1", "块名=电器盒 名称=扎带 编码=Z-1",
                "块名=梅花球 名称=防水堵 编码=F-1", "块名=附件 名称=端子 编码=T-1",
            };
            // Z-1's quantity (1+2)*2 works out to 6, and "若干" counts as 1. 胶带 is dropped because
            // it is not listed. The frame, branch point, box, ring-ball and attachment rows add
            // nothing, even though their names are listed.
            Assert.Equal(new[] { "扎带 Z-1 6 6 EA", "扎带 Z-2 1 1 EA" }, Calculate(drawing, new string[0], "扎带 防水堵 端子"));
        }

        [Fact]
        public void AConnectorThatBringsItsWiresDropsThemAndSaysSo()
        {
            string[] drawing = { "块名=连接器 位置=P1 名称=护套 编码=C-1 自带线=是 备注=X", "块名=连接器 位置=P2 名称=护套 编码=C-2 自带线=否 备注=" };
            string[] wires = { "线号=W1 线种=AVSS 线径=0.5 颜色=R 裁线长度=400 位置1=P1 位置2=P2", "线号=W2 线种=AVSS 线径=0.5 颜色=R 裁线长度=300 位置1=P2 位置2=P3" };
            // With 自带线=是, C-1's remark becomes "X&自带线" and W1, which runs to P1, is dropped. W2
            // remains, giving 300 mm = 0.3 M.
            Assert.Equal(new[] { "护套 C-1 X&自带线 1 1 EA", "护套 C-2 1 1 EA", "电线 0.5 R 300 0.3 M" }, Calculate(drawing, wires, "护套"));
        }
    }
}
