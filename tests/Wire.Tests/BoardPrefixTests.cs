using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace Wire.Tests
{
    /// <summary>Board pre-assembly drawings: sharp-gzyz, wire:sharp-board-prefix, wire:sharp-board-prefix-download.</summary>
    public class BoardPrefixTests
    {
        private static string Block(string name, string entities)
        {
            return "{ \"name\": \"" + name + "\", \"entities\": [" + entities + "] }";
        }

        private static string Rect(double x, double y, double w, double h)
        {
            return "\"points\": [[" + x + "," + y + "],[" + (x + w) + "," + y + "],[" + (x + w) + "," + (y + h) + "],[" + x + "," + (y + h) + "]], \"closed\": true";
        }

        private static string Tags(params string[] tags)
        {
            return string.Concat(tags.Select(t => ", { \"type\": \"AttributeDefinition\", \"tag\": \"" + t + "\", \"position\": [0,0], \"height\": 1, \"invisible\": true }"));
        }

        private static string Insert(string handle, string block, double x, double y, string attributes)
        {
            return "{ \"type\": \"Insert\", \"handle\": \"" + handle + "\", \"block\": \"" + block + "\", \"position\": [" + x + "," + y + "], \"attributes\": {" + attributes + "} }";
        }

        private static string Outline(string handle, double x, string posit)
        {
            return "{ \"type\": \"Polyline\", \"handle\": \"" + handle + "\", " + Rect(x, 0, 10, 6) + ", \"xdata\": [[1001, \"wire-position\"], [1000, \"" + posit + "\"]] }";
        }

        /// <summary>The board line from P1 to P2, as the board drawing marks it.</summary>
        private static string Board(double x1, double y1, double x2, double y2)
        {
            return "{ \"type\": \"Polyline\", \"handle\": \"300\", \"points\": [[" + x1 + "," + y1 + "],[" + x2 + "," + y2 + "]], \"xdata\": [[1001, \"zx-start-end\"], [1000, \"P1\"], [1000, \"P2\"]] }";
        }

        private const string Blocks = "{ \"name\": \"连接器\", \"entities\": [{ \"type\": \"Polyline\", \"points\": [[0,0],[10,0],[10,6],[0,6]], \"closed\": true }"
            + ", { \"type\": \"AttributeDefinition\", \"tag\": \"位置\", \"position\": [0,0], \"height\": 2, \"invisible\": true }"
            + ", { \"type\": \"AttributeDefinition\", \"tag\": \"名称\", \"position\": [0,0], \"height\": 2, \"invisible\": true }"
            + ", { \"type\": \"AttributeDefinition\", \"tag\": \"编码\", \"position\": [0,0], \"height\": 2, \"invisible\": true }] },"
            + "{ \"name\": \"线\", \"entities\": [{ \"type\": \"Circle\", \"center\": [0,0], \"radius\": 0.5 }, { \"type\": \"AttributeDefinition\", \"tag\": \"线号\", \"position\": [0,0], \"height\": 1, \"invisible\": true }"
            + ", { \"type\": \"AttributeDefinition\", \"tag\": \"位置\", \"position\": [0,0], \"height\": 1, \"invisible\": true }"
            + ", { \"type\": \"AttributeDefinition\", \"tag\": \"颜色\", \"position\": [0,0], \"height\": 1, \"invisible\": true }] },"
            + "{ \"name\": \"附件\", \"entities\": [{ \"type\": \"Polyline\", \"points\": [[0,0],[4,0],[4,2],[0,2]], \"closed\": true }"
            + ", { \"type\": \"AttributeDefinition\", \"tag\": \"位置\", \"position\": [0,0], \"height\": 1, \"invisible\": true }"
            + ", { \"type\": \"AttributeDefinition\", \"tag\": \"名称\", \"position\": [0,0], \"height\": 1, \"invisible\": true }] },"
            + "{ \"name\": \"SEHUAN\", \"entities\": [{ \"type\": \"Circle\", \"center\": [0,0], \"radius\": 1 }] }";

        /// <summary>
        /// Connectors C1 at P1 (wires W1 red, W2 red/blue) and C2 at P2 (W1 red), their outlines, and
        /// the board line; P1 and P2 swap places when the board line is given the other way round.
        /// </summary>
        private static Database Open(string board, string extra = "")
        {
            Database db = Drawing.Open(string.Join(",", Outline("100", 0, "P1"), Insert("110", "连接器", 0, 0, "\"位置\": \"P1\", \"名称\": \"C1\", \"编码\": \"K1\""),
                Insert("120", "线", 2, 3, "\"线号\": \"W1\", \"位置\": \"P1\", \"颜色\": \"红\""),
                Insert("130", "线", 6, 3, "\"线号\": \"W2\", \"位置\": \"P1\", \"颜色\": \"红/蓝\""),
                Outline("200", 30, "P2"), Insert("210", "连接器", 30, 0, "\"位置\": \"P2\", \"名称\": \"C2\""),
                Insert("220", "线", 32, 3, "\"线号\": \"W1\", \"位置\": \"P2\", \"颜色\": \"红\""), board) + extra, Blocks);
            HostApplicationServices.SupportPath.Add(Support());
            return db;
        }

        /// <summary>The block files and the settings file of sharp-gzyz, on the support path.</summary>
        private static string Support()
        {
            string folder = Drawing.Folder("board-blocks");
            string label = "{ \"blocks\": [" + Block("*Model_Space", "{ \"type\": \"AttributeDefinition\", \"tag\": \"线号\", \"position\": [0,0], \"height\": 1 }"
                + ", { \"type\": \"AttributeDefinition\", \"tag\": \"颜色1\", \"position\": [0,-1.5], \"height\": 1 }"
                + ", { \"type\": \"AttributeDefinition\", \"tag\": \"斜杠\", \"position\": [1,-1.5], \"height\": 1 }"
                + ", { \"type\": \"AttributeDefinition\", \"tag\": \"颜色2\", \"position\": [2,-1.5], \"height\": 1 }") + "] }";
            File.WriteAllText(Path.Combine(folder, "工装预装.dwg"), label);
            File.WriteAllText(Path.Combine(folder, "万润预装.dwg"), label);
            File.WriteAllText(Path.Combine(folder, "连接器.dwg"), "{ \"blocks\": [" + Block("*Model_Space", "{ \"type\": \"Polyline\", " + Rect(0, 0, 10, 6) + " }" + Tags("位置", "名称")) + "] }");
            File.WriteAllText(Path.Combine(folder, "附件.dwg"), "{ \"blocks\": [" + Block("*Model_Space", "{ \"type\": \"Polyline\", " + Rect(0, 0, 4, 2) + " }" + Tags("位置", "名称")) + "] }");
            File.WriteAllText(Path.Combine(folder, "dcyz-xml.txt"), "<root><row><镜像>否</镜像><公司名称>示例</公司名称></row>" + Colours + "</root>");
            return folder;
        }

        private const string Colours = "<row><中文>红</中文><英文代号>R</英文代号><ACI色码值>1</ACI色码值></row><row><中文>蓝</中文><英文代号>B</英文代号><ACI色码值>5</ACI色码值></row>";

        private static string Param(string title = "<镜像>否</镜像>")
        {
            return "<root><row>" + title + "</row>" + Colours + "</root>";
        }

        private static string Prefix(string code, string param)
        {
            HostApplicationServices.Settings["zx-gs"] = code;
            Drawing.Answers("all", "all");
            return Drawing.Output(() => Assert.Equal(param, (string)Lisp.Call("wire:sharp-board-prefix", Lisp.Text(param)).AsArray()[0].Value));
        }

        /// <summary>Model space a line each: block name or type, position rounded to 0.001, texts and attributes.</summary>
        private static List<string> Drawn(Database db)
        {
            Func<Autodesk.AutoCAD.Geometry.Point3d, string> at = p => "(" + Math.Round(p.X, 3) + "," + Math.Round(p.Y, 3) + ")";
            return Drawing.ModelSpace(db).Select(e =>
            {
                BlockReference br = e as BlockReference;
                if (br != null)
                    return br.Name + " " + at(br.Position) + string.Concat(br.AttributeCollection.Cast<ObjectId>()
                        .Select(id => (AttributeReference)id.GetObject(OpenMode.ForRead)).Select(a => " " + a.Tag + "=" + a.TextString));
                if (e is Circle) return "Circle " + at(((Circle)e).Center) + " r=" + ((Circle)e).Radius;
                if (e is DBText) return "Text " + at(((DBText)e).Position) + " " + ((DBText)e).TextString;
                return e.GetType().Name + " " + at(((Curve)e).StartPoint);
            }).ToList();
        }

        // The board line runs from P1 at (100,0) to P2 at (200,0): P1 faces left, so its outline's
        // right edge lands on the board point; P2 faces right. The connector block is packed to the
        // right of each outline copy.
        private static readonly string[] Base =
        {
            "Polyline (90,-3)", "连接器 (130,-15) 位置=P1 名称=C1", "Circle (92,0) r=1", "Circle (96,0) r=1",
            "工装预装 (92,0) 线号=W1 颜色1=红 斜杠= 颜色2=", "工装预装 (96,0) 线号=W2 颜色1=红 斜杠=/ 颜色2=蓝",
            "Polyline (200,-3)", "连接器 (240,-15) 位置=P2 名称=C2", "Circle (202,0) r=1", "工装预装 (202,0) 线号=W1 颜色1=红 斜杠= 颜色2=",
        };

        [Fact]
        public void SharpGzyzDrawsEachBoardEndWithTheSupportFileSettings()
        {
            // a frame drawn around a connector on the board (zx-board alone) is erased when the board
            // is selected; the drawing's own selection leaves it out
            Database db = Open(Board(100, 0, 200, 0), ",{ \"type\": \"Polyline\", \"handle\": \"400\", " + Rect(95, -5, 10, 10) + ", \"xdata\": [[1001, \"zx-board\"], [1000, \"P1\"]] }");
            Assert.Contains("请框选工装板", Drawing.Run("sharp-gzyz", "100 110 120 130 200 210 220", "all"));
            List<string> drawn = Drawn(db);
            Assert.Equal(Base, drawn.Skip(8));
            Assert.DoesNotContain("Polyline (95,-5)", drawn);
        }

        [Fact]
        public void SharpBoardPrefixDrawsTheBaseLayoutForCompanyFive()
        {
            Database db = Open(Board(100, 0, 200, 0));
            Prefix("5", Param());
            Assert.Equal(Base, Drawn(db).Skip(8));

            // a scale factor of 2 scales each end about its board point: the outlines stay on it
            db = Open(Board(100, 0, 200, 0));
            Prefix("5", Param("<镜像>否</镜像><比例因子>2</比例因子>"));
            Assert.Equal(new[] { "Polyline (80,-6)", "Circle (84,0) r=2", "Polyline (200,-6)" }, Drawn(db).Skip(8).Where(d => d.StartsWith("Polyline") || d.StartsWith("Circle (84")));
        }

        /// <summary>A group of records as the download job takes it: ((("key" . "value") ...) ...).</summary>
        private static IEnumerable<TypedValue> Group(params string[][] records)
        {
            TypedValue begin = new TypedValue((int)LispDataType.ListBegin), end = new TypedValue((int)LispDataType.ListEnd);
            yield return begin;
            foreach (string[] record in records)
            {
                yield return begin;
                for (int i = 0; i < record.Length; i += 2)
                    foreach (TypedValue v in new[] { begin, Lisp.Text(record[i]), Lisp.Text(record[i + 1]), new TypedValue((int)LispDataType.DottedPair) })
                        yield return v;
                yield return end;
            }
            yield return end;
        }

        [Fact]
        public void SharpBoardPrefixDownloadPutsPelnozasOutlineOnTheBoardPoint()
        {
            Database db = Open(Board(100, 0, 200, 0));
            HostApplicationServices.Settings["zx-gs"] = "40";
            Drawing.Answers("all", "all");
            TypedValue[] args = Group(new[] { "镜像", "否" }).Concat(Group(new[] { "中文", "红", "英文代号", "R", "ACI色码值", "1" }, new[] { "中文", "蓝", "英文代号", "B", "ACI色码值", "5" }))
                .Concat(Group(new[] { "类型", "连接器", "编码", "K1" })).ToArray();
            Assert.Equal(args.Length, Lisp.Call("wire:sharp-board-prefix-download", args).AsArray().Length);
            // one end per board row: P1's outline hangs from its top left corner at (100,0), the
            // labels are the company's block and the texts name the position and connector:code
            Assert.Equal(new[] { "Polyline (100,-6)", "Circle (102,-3) r=1", "万润预装 (102,-3) 线号=W1 颜色1=红 斜杠= 颜色2=",
                "Circle (106,-3) r=1", "万润预装 (106,-3) 线号=W2 颜色1=红 斜杠=/ 颜色2=蓝", "Text (115,-5) P1", "Text (115,-8.5) C1:K1" }, Drawn(db).Skip(8));

            // a code without a download layout draws nothing
            db = Open(Board(100, 0, 200, 0));
            HostApplicationServices.Settings["zx-gs"] = "5";
            Lisp.Call("wire:sharp-board-prefix-download", args);
            Assert.Equal(8, Drawn(db).Count);
        }

        [Fact]
        public void TheCompanyCodePicksTheBoardClasses()
        {
            // Th: rings 0.4 below the labels, the second colour kept, attachments packed under the
            // connector except terminals
            Database db = Open(Board(100, 0, 200, 0), "," + Insert("140", "附件", 12, 0, "\"位置\": \"P1\", \"名称\": \"护套锁\"")
                + "," + Insert("150", "附件", 12, 3, "\"位置\": \"P1\", \"名称\": \"端子\""));
            Prefix("2", Param());
            List<string> drawn = Drawn(db);
            Assert.Contains("附件 (130,-19) 位置=P1 名称=护套锁", drawn);
            Assert.Single(drawn, d => d.Contains("名称=端子"));
            Assert.Contains("Circle (92,-0.4) r=1", drawn);
            Assert.Contains("工装预装 (92,0) 线号=W1 颜色1=红 斜杠= 颜色2=红", drawn);

            // Raldazo: rings 5.5 above the labels
            db = Open(Board(100, 0, 200, 0));
            Prefix("14", Param());
            Assert.Equal(new[] { "Circle (92,5.5) r=1", "Circle (96,5.5) r=1", "Circle (202,5.5) r=1" }, Drawn(db).Where(d => d.StartsWith("Circle")));

            // Quadafen: no connector block, the position and the connector's name as texts
            db = Open(Board(100, 0, 200, 0));
            Prefix("36", Param());
            drawn = Drawn(db);
            Assert.Equal(new[] { "Text (105,-2) P1", "Text (105,-5.5) C1", "Text (215,-2) P2", "Text (215,-5.5) C2" }, drawn.Where(d => d.StartsWith("Text")));
            Assert.Equal(2, drawn.Count(d => d.StartsWith("连接器")));

            // no company code: nothing is drawn and nothing is asked
            db = Open(Board(100, 0, 200, 0));
            Prefix("", Param());
            Assert.Equal(8, Drawn(db).Count);
            Assert.Equal("all", Autodesk.AutoCAD.EditorInput.Editor.NextAnswer());
        }

        [Fact]
        public void TheBoardEndFacesAwayFromTheOtherEnd()
        {
            // a vertical board line: P1 at the top faces up (outline hangs from its bottom middle),
            // P2 at the bottom faces down (outline stands on its top middle)
            Database db = Open(Board(100, 0, 100, -100));
            Drawing.Run("sharp-gzyz", "all", "all");
            List<string> drawn = Drawn(db);
            Assert.Contains("Polyline (95,0)", drawn);
            Assert.Contains("Circle (97,3) r=1", drawn);
            Assert.Contains("Polyline (95,-106)", drawn);
            Assert.Contains("Circle (97,-103) r=1", drawn);

            // a second board line that starts at no position and names no end is passed over
            db = Open(Board(100, 0, 200, 0), ",{ \"type\": \"Polyline\", \"handle\": \"310\", \"points\": [[200,0],[300,0]], \"xdata\": [[1001, \"zx-start-end\"], [1000, \"N9\"]] }");
            Drawing.Run("sharp-gzyz", "all", "all");
            Assert.Contains("Polyline (90,-3)", Drawn(db));
        }

        [Fact]
        public void LabelsFollowTheColourTableAndTheTitleRow()
        {
            // English colour codes (zx-ys=1), the title's block name, mirroring, and a wire without
            // a colour, which is still drawn after an alert
            Database db = Open(Board(100, 0, 200, 0), "," + Insert("230", "线", 36, 3, "\"线号\": \"W3\", \"位置\": \"P2\", \"颜色\": \"\""));
            HostApplicationServices.Settings["zx-ys"] = "1";
            string output = Prefix("5", Param("<镜像>是</镜像><块名>万润预装</块名>"));
            Assert.Contains("[alert] 图纸上\"W3 \"线号属性块中颜色为空", output);
            List<string> drawn = Drawn(db);
            Assert.Contains("万润预装 (98,0) 线号=W1 颜色1=R 斜杠= 颜色2=", drawn);
            Assert.Contains("万润预装 (94,0) 线号=W2 颜色1=R 斜杠=/ 颜色2=B", drawn);
            Assert.Contains("Circle (98,0) r=1", drawn);
            Assert.Contains(drawn, d => d.StartsWith("万润预装") && d.Contains("线号=W3 颜色1= 斜杠=/"));
        }

        [Fact]
        public void TheRingsHatchesTakeTheWiresColours()
        {
            Database db = Open(Board(100, 0, 200, 0));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ring = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))["SEHUAN"], OpenMode.ForWrite);
                foreach (short colour in new short[] { 1, 5 })
                {
                    Hatch hatch = new Hatch();
                    hatch.ColorIndex = colour;
                    hatch.AppendLoop(HatchLoopTypes.Outermost, new ObjectIdCollection(ring.Cast<ObjectId>().Take(1).ToArray()));
                    ring.AppendEntity(hatch);
                    tr.AddNewlyCreatedDBObject(hatch, true);
                }
                tr.Commit();
            }
            Prefix("5", "<root><row><镜像>否</镜像></row><row><中文>红</中文><英文代号>R</英文代号><ACI色码值>10</ACI色码值></row><row><中文>蓝</中文><英文代号>B</英文代号><ACI色码值>150</ACI色码值></row></root>");
            // main colour on 1, second colour on 5: W1 red/red, W2 red/blue, P2's W1 red/red
            Assert.Equal(new[] { 10, 10, 10, 150, 10, 10 }, Drawing.ModelSpace(db).OfType<Hatch>().Select(h => h.ColorIndex));
        }

        [Fact]
        public void TheJobsStopWhereTheCodeChecks()
        {
            // without parameters both Lisp functions give nil and ask nothing
            Database db = Open(Board(100, 0, 200, 0));
            HostApplicationServices.Settings["zx-gs"] = "40";
            Drawing.Answers("all");
            Assert.Null(Lisp.Call("wire:sharp-board-prefix"));
            Assert.Null(Lisp.Call("wire:sharp-board-prefix-download"));
            Assert.Equal("all", Autodesk.AutoCAD.EditorInput.Editor.NextAnswer());
            Assert.Equal(8, Drawn(db).Count);

            // no board in the second selection, a board from another drawing, no settings file
            Assert.Contains("没有选中一个分支段", Assert.ThrowsAny<System.Exception>(() => Drawing.Run("sharp-gzyz", "all", "")).Message);
            Open("{ \"type\": \"Polyline\", \"handle\": \"300\", \"points\": [[100,0],[200,0]], \"xdata\": [[1001, \"zx-start-end\"], [1000, \"P8\"], [1000, \"P9\"]] }");
            Assert.Contains("没有找到任何一个共同位置", Assert.ThrowsAny<System.Exception>(() => Drawing.Run("sharp-gzyz", "all", "all")).Message);
            Drawing.Open("");
            Assert.ThrowsAny<System.Exception>(() => Drawing.Run("sharp-gzyz"));
        }

        [Fact]
        public void TheHostShowsWhatStopsTheLispJobInAMessageBox()
        {
            // wire blocks without the colour tag: the job stops inside its try block, the host answers
            // the message box, and the parameters come back
            string folder = Drawing.Folder("board-host");
            File.WriteAllText(Path.Combine(folder, "board.dwg"), "{ \"blocks\": [" + Block("连接器", "{ \"type\": \"Polyline\", " + Rect(0, 0, 10, 6) + " }" + Tags("位置")) + ","
                + Block("线", "{ \"type\": \"Circle\", \"center\": [0,0], \"radius\": 0.5 }" + Tags("线号", "位置")) + ","
                + Block("*Model_Space", string.Join(",", Outline("100", 0, "P1"), Insert("110", "连接器", 0, 0, "\"位置\": \"P1\""),
                    Insert("120", "线", 2, 3, "\"线号\": \"W1\", \"位置\": \"P1\""), Board(100, 0, 200, 0))) + "] }");
            string output = Drawing.Host("board.dwg --support \"" + Support() + "\" --set zx-gs=5",
                "(wire:sharp-board-prefix \"" + Param() + "\")\nall\nall\n", folder);
            Assert.Contains("[messagebox] 应用程序发生异常:The given key '颜色' was not present in the dictionary.", output);
            Assert.Contains("\"" + Param() + "\"", output);
        }
    }
}
