/*
 * These tests check the short-circuit wizard commands, their Lisp forms and the short groups. Open
 * builds each drawing from JSON text: a ruled wire table, the point and wire-end inserts, and the
 * block definitions. It also writes the card and frame blocks as files on the support path and
 * sets the company code. Each test calls Open first and counts the fixture with Fixture. It then
 * queues prompt answers, runs a command or Lisp function, and uses Drawn to inspect only the
 * entities added after that count. The last tests call SpliceSpliter directly on in-memory tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using Xunit;

namespace Wire.Tests
{
    /// <summary>The short-circuit wizard (sharp-dcdl, sharp-dcdlx and their Lisp forms) and the short groups (wire:sharp-dlz).</summary>
    public class ShortCircuitTests
    {
        // A ruled wire table: S1 joins W1, W2 (via N1) and W3 (via N2); S2 and S3 share W5; W6 and W7 meet at C5 hole 1.
        private static readonly string[] Wires =
        {
            "线号|线种|线径|颜色|位置1|孔位1|端子1|剥皮1|位置2|孔位2|端子2|剥皮2|途径|裁线长度",
            "W1|AVSS|0.5|R|C1|1|T100|5|S1|||8|C1-N1-S1|300",
            "W2|AVSS|0.5|B|C2|1|T100|5|S1|||8|C2-N1-S1|320",
            "W3|AVSS|0.85|G/Y|S1|||8|C3|1|T200|6|S1-N2-C3|280",
            "W4|AVSS|0.5|W|C1|2|T100|5|S2|||8|C1-N1-S2|310",
            "W5|AVSS|0.5|Y|S2|||8|S3|||8|S2-N3-S3|150",
            "W8|AVSS|0.5|O|S3|||8|C8|1|T200|6|S3-N4-C8|260",
            "W6|AVSS|0.35|R|C5|1|T300|4|C6|1|T100|5|C5-C6|200",
            "W7|AVSS|0.35|B|C5|1|T300|4|C7|1|T100|5|C5-C7|210",
        };

        /// <summary>
        /// Each 短路点 lists its wires separated by "/". S2 and S3 both name W5. The two 线端 inserts
        /// put W6 and W7 at the same position and hole.
        /// </summary>
        private static readonly string[] Points =
        {
            Insert("图框", "车型", "X1", "线束编号", "H-001", "线束名称", "主线束"),
            Insert("短路点", "短路线号", "W1/W2/W3", "E1", "S1", "对应簧片", "J1", "辅助", "热缩管", "搭接", ""),
            Insert("短路点", "短路线号", "W4/W5", "E1", "S2", "对应簧片", "J2", "辅助", "", "搭接", ""),
            Insert("短路点", "短路线号", "W5/W8", "E1", "S3", "对应簧片", "J3", "辅助", "", "搭接", ""),
            Insert("线端", "线号", "W6", "位置", "C5", "孔位", "1"),
            Insert("线端", "线号", "W7", "位置", "C5", "孔位", "1"),
        };

        /// <summary>
        /// The fragment closes with &lt;/root&gt; but does not open it. Params[0] opens
        /// &lt;root&gt;, so only the two strings together form one document.
        /// </summary>
        private const string Colours = "<r><中文>红</中文><英文代号>R</英文代号><ACI色码值>1</ACI色码值></r><r><中文>黑</中文><英文代号>B</英文代号><ACI色码值>250</ACI色码值></r>"
            + "<r><中文>绿</中文><英文代号>G</英文代号><ACI色码值>3</ACI色码值></r><r><中文>黄</中文><英文代号>Y</英文代号><ACI色码值>2</ACI色码值></r>"
            + "<r><中文>白</中文><英文代号>W</英文代号><ACI色码值>7</ACI色码值></r><r><中文>橙</中文><英文代号>O</英文代号><ACI色码值>30</ACI色码值></r></root>";

        // Row 0 is the title-block content, deliberately unlike the drawing's 图框.
        private static readonly string[] Params = { "<root><r><车型>X9</车型><线束编号>H-900</线束编号><线束名称>参数线束</线束名称></r>", Colours };

        /// <summary>
        /// tagValues alternates tag and value. An odd trailing item is dropped by the integer
        /// division. Every insert lands at (300, 60).
        /// </summary>
        private static string Insert(string block, params string[] tagValues)
        {
            // For example, ("线号", "W6", "位置", "C5") gives the two pairs "线号": "W6" and "位置": "C5".
            var pairs = Enumerable.Range(0, tagValues.Length / 2).Select(i => "\"" + tagValues[2 * i] + "\": \"" + tagValues[2 * i + 1] + "\"");
            return "{ \"type\": \"Insert\", \"block\": \"" + block + "\", \"position\": [300, 60], \"attributes\": { " + string.Join(", ", pairs) + " } }";
        }

        /// <summary>Lines and texts of a ruled table at (x, y), cells 20 × 5, rows given as "a|b|c"; handles count up from the first.</summary>
        private static string Table(double x, double y, string[] rows, long first)
        {
            // The header row fixes the column count, so shorter rows still get the full grid.
            int columns = rows[0].Split('|').Length;
            // The lambda increments the captured first, so each entity takes the next hex handle.
            // Vertical lines come first, then horizontal lines, then texts. For Wires at 0x1000
            // (14 columns, 9 rows), the verticals are 1000 to 100E and the horizontals 100F to
            // 1018.
            Func<string> handle = () => "\"handle\": \"" + (first++).ToString("X") + "\", ";
            var ents = new List<string>();
            // There are columns + 1 vertical rules, 20 apart, each running down the full height of
            // 5 per row.
            for (int i = 0; i <= columns; i++)
                ents.Add("{ \"type\": \"Line\", " + handle() + "\"start\": [" + (x + 20 * i) + ", " + y + "], \"end\": [" + (x + 20 * i) + ", " + (y - 5 * rows.Length) + "] }");
            // There are rows + 1 horizontal rules, 5 apart, across the full width.
            for (int j = 0; j <= rows.Length; j++)
                ents.Add("{ \"type\": \"Line\", " + handle() + "\"start\": [" + x + ", " + (y - 5 * j) + "], \"end\": [" + (x + 20 * columns) + ", " + (y - 5 * j) + "] }");
            for (int j = 0; j < rows.Length; j++)
            {
                // An empty cell makes no text and uses no handle. Each text sits 1 right of its
                // cell's left rule and 4 below its top rule, inside the cell.
                string[] cells = rows[j].Split('|');
                for (int i = 0; i < cells.Length; i++)
                    if (cells[i] != "")
                        ents.Add("{ \"type\": \"Text\", " + handle() + "\"text\": \"" + cells[i] + "\", \"position\": [" + (x + 20 * i + 1) + ", " + (y - 5 * j - 4) + "], \"height\": 2.5, \"widthFactor\": 0.8 }");
            }
            // The result has no leading or trailing comma, so callers add the separators.
            return string.Join(",", ents);
        }

        /// <summary>
        /// The block holds the first entity, then one empty AttributeDefinition per tag, spaced 30
        /// apart along y = -5.
        /// </summary>
        private static string Block(string name, string first, params string[] tags)
        {
            return "{ \"name\": \"" + name + "\", \"entities\": [" + first + string.Concat(tags.Select((t, k) =>
                ", { \"type\": \"AttributeDefinition\", \"tag\": \"" + t + "\", \"text\": \"\", \"position\": [" + (10 + 30 * k) + ", -5] }")) + "] }";
        }

        /// <summary>Opens the drawing (wire table, the blocks and what is added), writes the cards and frames the jobs insert, and sets the company code.</summary>
        private static Database Open(string company, string[] wires = null, string[] points = null, string extra = "")
        {
            // Every frame block gets these title tags in this order, which is the order the frame
            // assertions read back.
            string[] title = { "车型", "线束编号", "线束名称", "页码", "总页" };
            string rect = "{ \"type\": \"Polyline\", \"points\": [[0, 0], [190, 0], [190, -60], [0, -60]], \"closed\": true }";
            // Each block file is JSON written under a .dwg name, holding only a model space with a
            // 190 × 60 rectangle.
            string blocks = Drawing.Folder("short-blocks");
            // 短路卡片4 gets no tags. 接线操作卡外框 also gets 工艺卡名称, 线号1 and 线号2.
            foreach (string name in new[] { "短路卡片4", "短路工艺卡外", "短路工艺卡外框", "搭接点工艺卡外框", "接线操作卡外框" })
                File.WriteAllText(Path.Combine(blocks, name + ".dwg"), "{ \"blocks\": [" + Block("*Model_Space", rect, name == "短路卡片4" ? new string[0]
                    : title.Concat(name == "接线操作卡外框" ? new[] { "工艺卡名称", "线号1", "线号2" } : new string[0]).ToArray()) + "] }");
            // The wire table sits at (0, 0) with handles from 0x1000. extra is appended as is, so
            // it must start with a comma. The four block definitions each hold a line and an E1
            // tag.
            Database db = Drawing.Open(Table(0, 0, wires ?? Wires, 0x1000) + "," + string.Join(",", points ?? Points) + extra,
                string.Join(",", new[] { "图框", "短路点", "线端", "节点长度" }.Select(b => Block(b, "{ \"type\": \"Line\", \"start\": [0, 0], \"end\": [10, 0] }", "E1"))));
            // The folder goes on the support path so the jobs can load the card and frame blocks
            // by name.
            HostApplicationServices.SupportPath.Add(blocks);
            // An empty code is the default. The theories below switch behaviour by this value.
            HostApplicationServices.Settings["zx-gs"] = company;
            return db;
        }

        private static List<T> Drawn<T>(Database db, int skip) where T : Entity
        {
            // skip is the fixture count, so only entities added by the run are kept, then filtered
            // by type.
            return Drawing.ModelSpace(db).Skip(skip).OfType<T>().ToList();
        }

        private static Dictionary<string, string> Attributes(BlockReference br)
        {
            // ToDictionary would throw if a reference carried the same tag twice.
            return br.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)id.GetObject(OpenMode.ForRead)).ToDictionary(a => a.Tag, a => a.TextString);
        }

        private static ResultBuffer Call(string name, params string[] args)
        {
            // Each argument is passed as a Lisp text value.
            return Lisp.Call(name, args.Select(Lisp.Text).ToArray());
        }

        private static int Fixture(Database db) { return Drawing.ModelSpace(db).Count; }

        [Theory]
        [InlineData("sharp-dcdl")]
        [InlineData("sharp-dcdlx")]
        public void TheCommandsDrawACardPerShortPointPackedIntoTheFrame(string command)
        {
            Database db = Open("");
            int skip = Fixture(db);
            // The answers are the two selections, the first card's point and the frame's point.
            Drawing.Run(command, "all", "all", "0,-200", "500,-200");

            // Each card starts with its label, the 簧片 and point code joined by "*", then three
            // cells per wire: number, size and colour. The merged C5 point has no 簧片, so its label
            // is "*C5".
            Assert.Equal(new[] { "J1*S1", "W1", "0.5", "R", "W2", "0.5", "B", "W3", "0.85", "G/Y", "J2*S2", "W4", "0.5", "W", "W5", "0.5", "Y",
                "J3*S3", "W5", "0.5", "Y", "W8", "0.5", "O", "*C5", "W6", "0.35", "R", "W7", "0.35", "B" }, Drawn<DBText>(db, skip).Select(t => t.TextString));
            List<BlockReference> blocks = Drawn<BlockReference>(db, skip);
            // Four cards (S1, S2, S3 and C5) step 60 down from -200, which is the height of the
            // card rectangle.
            Assert.Equal(new[] { -200.0, -260, -320, -380 }, blocks.Where(b => b.Name == "短路卡片4").Select(b => b.Position.Y));
            BlockReference frame = blocks.Single(b => b.Name == "短路工艺卡外");
            Assert.Equal(new Point3d(500, -200, 0), frame.Position);
            // The values follow the definition order 车型 线束编号 线束名称 页码 总页: the drawing's title
            // block, then page 1 of 1.
            Assert.Equal("X1 H-001 主线束 1 1", string.Join(" ", Attributes(frame).Values));
        }

        [Theory]
        [InlineData("", "短路工艺卡外", "X1", "J1*S1")]                // the plain wizard takes the drawing's 图框, no colours
        [InlineData("14", "短路工艺卡外框", "X1", "W6&0.35&R&200-4")]  // the merged point's wires carry their strip length too
        [InlineData("19", "搭接点工艺卡外框", "X9", "AVSS 0.85 绿/黄 280")]
        [InlineData("41", "接线操作卡外框", "X9", "0.5 红 300")]
        public void WireSharpDcdlPicksTheCompanysClassesWithTheTitleAndColourTable(string company, string frameName, string model, string text)
        {
            Database db = Open(company);
            int skip = Fixture(db);
            // Answers are queued before the Lisp call, which reads them as prompts.
            Drawing.Answers("all", "all", "0,-200", "500,-200");
            ResultBuffer back = null;
            Drawing.Output(() => back = Call("wire:sharp-dcdl", Params));

            // The function returns its two arguments unchanged.
            Assert.Equal(Params, back.AsArray().Select(v => (string)v.Value));
            // For code 14, W6&0.35&R&200-4 joins number, size, colour and cut length, with W6's
            // strip 4 after the dash.
            Assert.Contains(text, Drawn<DBText>(db, skip).Select(t => t.TextString));
            BlockReference frame = Drawn<BlockReference>(db, skip).First(b => b.Name == frameName);
            // Codes "" and 14 take 车型 from the drawing's 图框 (X1). Codes 19 and 41 take it from
            // Params row 0 (X9).
            Assert.Equal(model, Attributes(frame)["车型"]);
        }

        [Fact]
        public void WireSharpDcdlxLabelsTheWiresFromTheSettingsAndColoursAndPacksTheTwoKindsOfCard()
        {
            Database db = Open("");
            int skip = Fixture(db);
            // The last two points place the two frames, one per kind of card.
            Drawing.Answers("all", "all", "0,-200", "0,-500", "300,-500");
            Drawing.Output(() => Call("wire:sharp-dcdlx", Params));

            List<string> texts = Drawn<DBText>(db, skip).Select(t => t.TextString).ToList();
            // Colour R is looked up in the Colours table as 红. The label is followed by W1's cut
            // length 300, its position C1 and its terminal T100.
            Assert.Equal(new[] { "W1 0.5 红", "300", "C1", "T100" }, texts.SkipWhile(t => t != "W1 0.5 红").Take(4));
            Assert.Contains("W7 0.35 黑", texts);
            List<BlockReference> frames = Drawn<BlockReference>(db, skip);
            Assert.Equal(new[] { new Point3d(0, -500, 0), new Point3d(300, -500, 0) }, frames.Select(f => f.Position));
            Assert.All(frames, f => Assert.Equal("短路工艺卡外", f.Name));

            // W9 laps over S1 (搭接) on its way from C1 to C3: the lap is drawn across the card dashed
            string[] points = (string[])Points.Clone();
            // Only S1's insert is changed, so only S1 carries the lap wire W9.
            points[1] = points[1].Replace("\"搭接\": \"\"", "\"搭接\": \"W9\"");
            // The 节点长度 inserts give each segment of W9's route a length. Each one carries its own
            // leading comma, as Open's extra requires.
            db = Open("", Wires.Concat(new[] { "W9|AVSS|0.5|R|C1|3|T100|5|C3|2|T200|6|C1-N1-S1-N2-C3|500" }).ToArray(), points,
                string.Concat(new[] { "C1 N1 100", "N1 S1 50", "S1 N2 60", "N2 C3 80" }.Select(s => s.Split(' ')).Select(e => "," + Insert("节点长度", "E1", e[0], "E2", e[1], "L", e[2]))));
            skip = Fixture(db);
            Drawing.Answers("all", "all", "0,-200", "0,-500", "300,-500");
            Drawing.Output(() => Call("wire:sharp-dcdlx", Params));
            // Exactly one line with the dashed linetype is drawn, for the single lap.
            Assert.Single(Drawn<Line>(db, skip), l => l.Linetype == "ACAD_ISO03W100");
        }

        [Fact]
        public void WithoutParametersTheLispFormsRefuseWithTheirMessage()
        {
            // Both calls run with no arguments. Output is compared only up to the "; drawing"
            // marker.
            string output = Drawing.Host("", "(wire:sharp-dcdl)\n(wire:sharp-dcdlx)\n").Replace("\r", "");
            string refusal = "[messagebox] 应用程序发生异常:\n没有向导出短路的lisp函数传入有效的参数，退出\nnil\n";
            // Each call shows the message box and returns nil, so the refusal appears twice.
            Assert.Equal(refusal + refusal, output.Substring(0, output.IndexOf("; drawing")));
        }

        [Fact]
        public void WireSharpDlzDrawsOneTreePerGroupOfPointsSharingWires()
        {
            Database db = Open("");
            int skip = Fixture(db);
            Drawing.Answers("all", "all", "0,-200");
            Drawing.Output(() => Call("wire:sharp-dlz", Params));

            // S2 and S3 share W5, so they form one group and W5 becomes the link between them; C5-1 is the merged point.
            var names = Drawn<DBText>(db, skip).GroupBy(t => Math.Round(t.Position.Y / 100)).Select(g => string.Join(" ", g.Select(t => t.TextString)));
            // W5 links S2 and S3, so it shows only as the link and not as a labelled wire. C5-1 is
            // named as position and hole.
            Assert.Equal(new[] { "S1 W1 W2 W3", "S2 W4 S3 W8", "C5-1 W6 W7" }, names);
            DBText w1 = Drawn<DBText>(db, skip).Single(t => t.TextString == "W1");
            Assert.Equal(new Point3d(-53.7, -197, 0), w1.Position);

            // without a configured point, the wires that meet at C5 hole 1 still make a group
            db = Open("", points: Points.Where(p => !p.Contains("短路点")).ToArray());
            skip = Fixture(db);
            Drawing.Answers("all", "all", "0,-200");
            Drawing.Output(() => Call("wire:sharp-dlz", Params));
            Assert.Equal(new[] { "C5-1", "W6", "W7" }, Drawn<DBText>(db, skip).Select(t => t.TextString));
        }

        [Fact]
        public void ALoopInAGroupIsBrokenAtAWireOfTheLoopAndTheTailStays()
        {
            // S0-S1 (Wa) is a tail; S1-S2 (Wb), S2-S3 (Wc) and S3-S1 (Wd) close a loop.
            string[] wires = { "线号|线径|颜色|位置1|位置2|裁线长度", "Wx|0.5|R|C0|S0|100", "Wa|0.5|R|S0|S1|100", "Wb|0.5|R|S1|S2|100", "Wc|0.5|R|S2|S3|100", "Wd|0.5|R|S3|S1|100" };
            // 左端线号 and 右端线号 give which wires leave each point on each side. S1 has Wb and Wd to
            // its right.
            string[] points =
            {
                Insert("短路点", "短路线号", "Wx/Wa", "E1", "S0", "对应簧片", "", "左端线号", "Wx", "右端线号", "Wa"),
                Insert("短路点", "短路线号", "Wa/Wb/Wd", "E1", "S1", "对应簧片", "", "左端线号", "Wa", "右端线号", "Wb/Wd"),
                Insert("短路点", "短路线号", "Wb/Wc", "E1", "S2", "对应簧片", "", "左端线号", "Wb", "右端线号", "Wc"),
                Insert("短路点", "短路线号", "Wc/Wd", "E1", "S3", "对应簧片", "", "左端线号", "Wc", "右端线号", "Wd"),
            };
            Database db = Open("", wires, points);
            int skip = Fixture(db);
            Drawing.Answers("all", "all", "0,-200");
            string output = Drawing.Output(() => Call("wire:sharp-dlz", Params));

            Assert.Contains("线号:\"Wb\",在短路组中形成封闭回路", output);
            // Wa joins S0 to S1. With the loop broken at Wb, S3 hangs off S1 by Wd and S2 off S3
            // by Wc. Only Wx remains as a wire label.
            Assert.Equal(new[] { "S0", "Wx", "S1", "S3", "S2" }, Drawn<DBText>(db, skip).Select(t => t.TextString));
        }

        [Fact]
        public void ASpliceWireIsCutIntoSegmentsAtThePointsOnItsRoute()
        {
            Drawing.Open("");
            // row takes alternating keys and values, so { "线号", "W9" } gives one key 线号 with value
            // W9.
            Func<string[], StringPair> row = kv => new StringPair(Enumerable.Range(0, kv.Length / 2).Select(i => kv[2 * i]).ToList(), Enumerable.Range(0, kv.Length / 2).Select(i => kv[2 * i + 1]).ToList());
            var wires = new StringTable
            {
                row(new[] { "线号", "W9", "位置1", "C1", "位置2", "C2", "途径", "C1-N1-S4-N2-S5-N3-C2", "裁线长度", "300" }),
                row(new[] { "线号", "W10", "位置1", "C3", "位置2", "S4", "途径", "C3-N1-S4", "裁线长度", "100" }),
                row(new[] { "线号", "W11", "位置1", "S5", "位置2", "C4", "途径", "S5-N3-C4", "裁线长度", "90" }),
            };
            var source = new StringTable(new[] { "C1 N1 100", "N1 S4 50", "S4 N2 30", "N2 S5 20", "S5 N3 40", "N3 C2 60" }
                .Select(s => s.Split(' ')).Select(e => row(new[] { "块名", "节点长度", "E1", e[0], "E2", e[1], "L", e[2] })).ToList());
            var group = new StringTable
            {
                row(new[] { "块名", "短路点", "短路线号", "W10", "E1", "S4", "搭接", "W9" }),
                row(new[] { "块名", "短路点", "短路线号", "W11", "E1", "S5", "搭接", "W9" }),
            };
            // sourceContent holds both the node lengths and the points, so the splitter can find
            // segment lengths and lap points in one table.
            var spliter = new SpliceSpliter(wires, group) { sourceContent = new StringTable(source.Concat(group).ToList()) };

            // code, left wires, right wires, the splice's own segments
            Assert.Equal(new[] { "S4", "W10/W9-0", "W9-1", "W9-1/W9-0" }, spliter.SplitCode(new List<string> { "S4" }));
            Assert.Equal(new[] { "S5", "W9-1", "W11/W9-2", "W9-2/W9-1" }, spliter.SplitCode(new List<string> { "S5" }));
            // the last segment takes what is left of the wire's 300
            Assert.Equal(new[] { "W9-0 C1 S4 150", "W9-1 S4 S5 50", "W9-2 S5 C2 100" }, spliter.pseudoWireContent.Where(p => p.ContainsKey("原线号"))
                .Select(p => p["线号"] + " " + p["位置1"] + " " + p["位置2"] + " " + p["裁线长度"]));
            // recallCode maps a segment name back to its wire.
            Assert.Equal("W9", spliter.recallCode("W9-1"));
        }

        [Fact]
        public void AThirdBranchAtAPointAndACancelledSelectionStopTheWizard()
        {
            string[] wires = (string[])Wires.Clone();
            // W2 now reaches S1 through N5, while W1 comes through N1 and W3 through N2, so S1 has
            // three branches.
            wires[2] = "W2|AVSS|0.5|B|C2|1|T100|5|S1|||8|C2-N5-S1|320";
            Open("", wires);
            // The message starts with a newline, and the whole run stops.
            var error = Assert.Throws<SystemException>(() => Drawing.Run("sharp-dcdl", "all", "all", "0,-200", "500,-200"));
            Assert.Equal("\n到达短路点S1有三个不同的分支。", error.Message);

            Open("");
            // No answers are queued, so the first selection gets nothing and the run throws.
            Assert.Equal("没有框选图纸", Assert.Throws<System.Exception>(() => Drawing.Run("sharp-dcdl")).Message);
        }

        [Fact]
        public void CodeThirtySevenTakesEachWiresCutLengthFromTheCuttingTable()
        {
            // the cutting table (下线表) lists W1 and W3 only
            string cutting = Table(0, -100, new[] { "回路号|切断长", "W1|333", "W3|444" }, 0x2000);
            Database db = Open("37", extra: "," + cutting);
            int skip = Fixture(db);
            // The regex pulls every handle out of the JSON, in the order the entities were
            // written.
            Func<string, string> handles = json => string.Join(" ", Regex.Matches(json, "\"handle\": \"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            // Code 37 asks for the wire table and the cutting table by their handles, then for a
            // point.
            Drawing.Answers("all", handles(Table(0, 0, Wires, 0x1000)), handles(cutting), "0,-200");
            Drawing.Output(() => Call("wire:sharp-dlz", Params));

            List<string> texts = Drawn<DBText>(db, skip).Select(t => t.TextString).ToList();
            Assert.Contains("W1 AVSS 0.5 红 333", texts);
            // W2 and W4 are missing from the cutting table, so their cut length is 0.
            Assert.Contains("W2 AVSS 0.5 黑 0", texts);
            Assert.Contains("W3 AVSS 0.85 绿/黄 444", texts);
            Assert.Contains("W4 AVSS 0.5 白 0", texts);
        }
    }
}
