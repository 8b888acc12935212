/*
 * Exercises Lisp functions and commands through the `Lisp` and `Drawing` helpers, comparing
 * returned `TypedValue` arrays with expected values. The web, OCR and clipboard tests each start a
 * local server on a free loopback port (port 0), pass it the server's URL, host or port, and stop
 * it in `finally` so that a failed assertion cannot leave it listening. The block tests build a
 * drawing from JSON text, write block files to a folder and add that folder to the support path
 * before running the code under test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace Wire.Tests
{
    public class BlockSyncTests
    {
        /// <summary>
        /// `Int` sends a 16-bit integer, the type used for byte values, while `Port` sends a 32-bit
        /// one so that ports above 32767 still fit.
        /// </summary>
        private static TypedValue Int(int i) { return new TypedValue((int)LispDataType.Int16, (short)i); }
        private static TypedValue Port(int i) { return new TypedValue((int)LispDataType.Int32, i); }
        /// <summary>
        /// 0 opens a list; any other value closes it.
        /// </summary>
        private static TypedValue List(int begin) { return new TypedValue(begin == 0 ? (int)LispDataType.ListBegin : (int)LispDataType.ListEnd); }

        /// <summary>
        /// Flattens the result to raw values so that it can be compared with a plain object array.
        /// </summary>
        private static object[] Values(ResultBuffer rb) { return rb.AsArray().Select(v => v.Value).ToArray(); }

        [Fact]
        public void EwmGivesTheQrMatrixRowByRow()
        {
            TypedValue[] matrix = Lisp.Call("valranor:ewm", Lisp.Text("45A")).AsArray();
            // version 1: 21 rows of 21 modules, each row a list
            Assert.Equal(21 * 23, matrix.Length);
            // Skips the first row's list-begin marker and joins its 21 modules into one string.
            string first = string.Concat(matrix.Skip(1).Take(21).Select(v => v.Value));
            // The row opens with the seven dark modules of the top-left finder pattern.
            Assert.Equal("111111100", first.Substring(0, 9));
            // The last eight modules of row 0 are the light separator followed by the top-right
            // finder pattern.
            Assert.Equal("01111111", first.Substring(13));
            // Longer text needs version 3, which is 17 + 4 * 3 = 29 modules per side, so 29 rows
            // of 31 values each.
            Assert.Equal(29 * 31, Lisp.Call("valranor:ewm", Lisp.Text("https://example.org/wire?id=W-1")).AsArray().Length);

            Assert.Throws<SystemException>(() => Lisp.Call("valranor:ewm", Lisp.Text("")));
        }

        [Fact]
        public void Genbarcode128GivesTheModulesWithStartCheckAndStop()
        {
            // start B, P J J 1 2 3 C, check 94, stop
            Assert.Equal("11010010000111011101101011011100010110111000100111001101100111001011001011100100010001101110100011011000111010"
                + "11", Lisp.CallText("valranor:genbarcode128", "PJJ123C"));
            // an even run of digits goes in code set C, two digits a symbol
            string digits = Lisp.CallText("valranor:genbarcode128", "20261213");
            // The code set C start symbol.
            Assert.StartsWith("11010011100", digits);
            // Start, four digit pairs and the check symbol take 11 modules each, and the stop
            // symbol takes 13: 6 * 11 + 13 = 79.
            Assert.Equal(6 * 11 + 13, digits.Length);

            // Text that Code 128 cannot hold gives nil rather than an error.
            Assert.Empty(Lisp.Call("valranor:genbarcode128", Lisp.Text("线束")).AsArray());
            Assert.Throws<SystemException>(() => Lisp.Call("valranor:genbarcode128", Lisp.Text("")));
        }

        [Fact]
        public void GetDatetimeFromJulianDateReadsAJulianDayNumber()
        {
            // Passes the day number as a real, the type the function expects.
            Func<double, ResultBuffer> call = d => Lisp.Call("valranor:getDatetimeFromJulianDate", new TypedValue((int)LispDataType.Double, d));
            // the date is taken as universal time and given as text in local time
            Assert.Equal(new DateTime(2023, 3, 15, 12, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString(), call(2460019.0).AsArray()[0].Value);
            // no real number is day 0 of the Julian count, out of range as -1e9 is: nil
            Assert.Empty(Lisp.Call("valranor:getDatetimeFromJulianDate", Lisp.Text("45000")).AsArray());
            // A day number far outside the range of `DateTime` also gives nil.
            Assert.Empty(call(-1e9).AsArray());
        }

        [Fact]
        public void WritebytestofileWritesTheListOfBytes()
        {
            string folder = Drawing.Folder("bytes");
            string file = Path.Combine(folder, "abc.bin");
            // The bytes go in as one list of 16-bit integers; 0 reports success.
            Assert.Equal(new object[] { 0 }, Values(Lisp.Call("valranor:writebytestofile", Lisp.Text(file), List(0), Int(65), Int(66), Int(10), List(1))));
            Assert.Equal(new byte[] { 65, 66, 10 }, File.ReadAllBytes(file));

            // A target in a folder that does not exist gives -1 instead of throwing.
            Assert.Equal(new object[] { -1 }, Values(Lisp.Call("valranor:writebytestofile", Lisp.Text(Path.Combine(folder, "none", "x.bin")), List(0), Int(1), List(1))));
            // Leaving out the file name is an argument error.
            Assert.Throws<SystemException>(() => Lisp.Call("valranor:writebytestofile", List(0), Int(1), List(1)));
        }

        [Fact]
        public void SetWebdbTableFieldByBmUpdatesTheServersTable()
        {
            string file = Path.Combine(Drawing.Folder("webdb"), "note.txt");
            File.WriteAllText(file, "c:0 b");
            Stubs.WebDbServer server = new Stubs.WebDbServer();
            // Passing null as the table file keeps the table in memory only, so nothing is written
            // to disk.
            server.Start(0, null);
            try
            {
                // Arguments are table, field, type, value, code (bm) and URL; `Get` takes table,
                // code and field.
                Assert.Equal("OK", Lisp.CallText("valranor:set_webdb_table_field_by_bm", "wires", "color", "str", "红", "W-1", server.Url));
                Assert.Equal("红", server.Get("wires", "W-1", "color"));
                // For type "file" the value is a path. The server keeps only the file name under
                // the field and the Base64 of the file's bytes under "drawing:content".
                Assert.Equal("OK", Lisp.CallText("valranor:set_webdb_table_field_by_bm", "wires", "drawing", "file", file, "W-2", server.Url));
                Assert.Equal("note.txt", server.Get("wires", "W-2", "drawing"));
                Assert.Equal("c:0 b", Encoding.ASCII.GetString(Convert.FromBase64String(server.Get("wires", "W-2", "drawing:content"))));

                // the errors come back as the answer's text
                Assert.StartsWith("修改数据库数据的参数必须为", Lisp.CallText("valranor:set_webdb_table_field_by_bm", "wires", "color", "str", "红", "W-1"));
                // A missing file is reported in the answer text, which names the file.
                Assert.Contains("nope.txt", Lisp.CallText("valranor:set_webdb_table_field_by_bm", "wires", "drawing", "file", file + ".nope.txt", "W-2", server.Url));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GetOcrFromWebGivesTheWordsOfThePicture()
        {
            // Opens an empty drawing before the call.
            Drawing.Open("");
            string picture = Path.Combine(Drawing.Folder("ocr"), "wire.png");
            using (Bitmap bitmap = new Bitmap(420, 70))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // Large black text on white so the OCR server has two clear words to find.
                g.DrawString("WIRE 45A", new Font(FontFamily.GenericSansSerif, 26), Brushes.Black, 10, 12);
                bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            }
            Stubs.OcrServer server = new Stubs.OcrServer();
            server.Start(0, null);
            // The OCR function reads the server's host from this setting.
            HostApplicationServices.Settings["wire-ocr-host"] = server.Host;
            try
            {
                // ((("word" . "WIRE") ("prob" . "0.93") ("angle" . "0") ...) (("word" . "45A") ...))
                TypedValue[] words = Lisp.Call("valranor:get_ocr_from_web", Lisp.Text(picture), Lisp.Text("code")).AsArray();
                // Picks the value that follows each "word" key.
                Assert.Equal(new object[] { "WIRE", "45A" }, words.Where((v, i) => i > 0 && words[i - 1].Value as string == "word").Select(v => v.Value));
                // Index 5 closes the first pair: outer list, word list, pair begin, "word",
                // "WIRE", then the dotted-pair end.
                Assert.Equal((short)LispDataType.DottedPair, words[5].TypeCode);
                // Outer begin and end (2), plus, for each of the two words, a list begin and end
                // and seven pairs of four values each: 2 + 2 * (2 + 28) = 62.
                Assert.Equal(2 + 2 * (2 + 7 * 4), words.Length);

                // Errors return a one-element list holding the message.
                Assert.Equal(new object[] { "指定路径文件不存在！" }, Values(Lisp.Call("valranor:get_ocr_from_web", Lisp.Text(picture + ".none"), Lisp.Text("code"))));
                Assert.Equal(new object[] { "参数必须为图片文件路径，授权码！" }, Values(Lisp.Call("valranor:get_ocr_from_web", Lisp.Text(picture))));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GetClipbrdDataFromServerSavesTheDrawingInTheCacheFolder()
        {
            string folder = Drawing.Folder("clip");
            string drawing = Path.Combine(folder, "clip.dwg");
            File.WriteAllText(drawing, "{ \"blocks\": [ { \"name\": \"*Model_Space\", \"entities\": [ { \"type\": \"Line\", \"start\": [0, 0], \"end\": [5, 5] } ] } ] }");
            string cache = Drawing.Folder("clip-cache");
            Stubs.ClipboardServer server = new Stubs.ClipboardServer();
            // The server is given the drawing file that it hands out to clients.
            server.Start(0, drawing);
            try
            {
                // The port is passed as a 32-bit integer.
                object[] got = Values(Lisp.Call("valranor:get_clipbrd_data_from_server", Lisp.Text("127.0.0.1"), Port(server.Port), Lisp.Text(cache)));
                // The result is a status message followed by the path of the copy saved in the
                // cache folder.
                Assert.Equal("获取成功", got[0]);
                Assert.Equal(cache, Path.GetDirectoryName((string)got[1]));
                Assert.Equal(File.ReadAllText(drawing), File.ReadAllText((string)got[1]));

                // A missing cache folder gives the message together with an empty path.
                Assert.Equal(new object[] { "[获取剪切板数据]本地缓存目录不存在！", "" },
                    Values(Lisp.Call("valranor:get_clipbrd_data_from_server", Lisp.Text("127.0.0.1"), Port(server.Port), Lisp.Text(Path.Combine(cache, "none")))));
                Assert.StartsWith("获取剪贴板参数必须为", (string)Values(Lisp.Call("valranor:get_clipbrd_data_from_server", Lisp.Text("127.0.0.1"), Port(server.Port)))[0]);
            }
            finally { server.Stop(); }
        }

        // Two references of 端子 (a line and a tag) with their numbers; the block files on the support path draw a circle.
        private static Database TerminalDrawing()
        {
            // Both references use the drawing's own definition of 端子, which has a line and no
            // circle, and each carries its own 编号 value.
            Database db = Drawing.Open(
                "{ \"type\": \"Insert\", \"handle\": \"B1\", \"block\": \"端子\", \"position\": [0, 0], \"attributes\": { \"编号\": \"T1\" } }," +
                "{ \"type\": \"Insert\", \"handle\": \"C1\", \"block\": \"端子\", \"position\": [30, 0], \"attributes\": { \"编号\": \"T2\" } }",
                "{ \"name\": \"端子\", \"entities\": [ { \"type\": \"Line\", \"start\": [0, 0], \"end\": [10, 0] }," +
                " { \"type\": \"AttributeDefinition\", \"tag\": \"编号\", \"text\": \"\", \"position\": [0, 2] } ] }");
            string blocks = Drawing.Folder("terminal-blocks");
            foreach (string name in new[] { "端子", "端子新" })
                File.WriteAllText(Path.Combine(blocks, name + ".dwg"), "{ \"blocks\": [ { \"name\": \"*Model_Space\", \"entities\": [" +
                    "{ \"type\": \"Circle\", \"center\": [5, 0], \"radius\": " + (name == "端子" ? 4 : 6) + " }," +
                    "{ \"type\": \"AttributeDefinition\", \"tag\": \"编号\", \"text\": \"\", \"position\": [0, 5] } ] } ] }");
            // Makes the block files findable by name; in them 端子 has a circle of radius 4 and 端子新
            // one of radius 6.
            HostApplicationServices.SupportPath.Add(blocks);
            return db;
        }

        /// <summary>Each reference's block name, its definition's circle radius (0: none) and its number.</summary>
        private static string[] References(Database db)
        {
            return Drawing.ModelSpace(db).OfType<BlockReference>().Select(br =>
            {
                BlockTableRecord def = (BlockTableRecord)br.BlockTableRecord.GetObject(OpenMode.ForRead);
                // The drawing's own definition has no circle and shows as 0, so a non-zero radius
                // proves the definition came from a file.
                Circle circle = def.Cast<ObjectId>().Select(id => id.GetObject(OpenMode.ForRead)).OfType<Circle>().SingleOrDefault();
                // The first attribute is 编号, the number that must survive the renewal.
                AttributeReference number = (AttributeReference)br.AttributeCollection[0].GetObject(OpenMode.ForRead);
                return br.Name + " " + (circle == null ? 0 : circle.Radius) + " " + number.TextString;
            }).ToArray();
        }

        [Fact]
        public void SharpSxkdyRenewsTheBlockFromItsFileAndKeepsTheNumbers()
        {
            Database db = TerminalDrawing();
            // Runs the command with the answers to its prompts: the option, then the block name.
            Drawing.Run("sharp-sxkdy", "Put", "端子");
            // Radius 4 shows that the definition was replaced from 端子.dwg, while T1 and T2 are
            // kept.
            Assert.Equal(new[] { "端子 4 T1", "端子 4 T2" }, References(db));

            // A fresh drawing. Choosing only reference C1 renews the shared definition, so both
            // references change.
            db = TerminalDrawing();
            Drawing.Run("sharp-sxkdy", "Choose", "C1");
            Assert.Equal(new[] { "端子 4 T1", "端子 4 T2" }, References(db));

            // a block with no file on the support path
            Assert.Throws<Autodesk.AutoCAD.Runtime.Exception>(() => Drawing.Run("sharp-sxkdy", "Put", "缺少"));
        }

        [Fact]
        public void RefreshBlockDefinePointsTheReferencesToTheNewFilesBlock()
        {
            Database db = TerminalDrawing();
            // Returns the old and the new block names.
            Assert.Equal(new object[] { "端子", "端子新" }, Values(Lisp.Call("wire:sharp-refresh-block-define", Lisp.Text("端子"), Lisp.Text("端子新"))));
            // Both references now name 端子新 and show its radius 6, with their numbers unchanged.
            Assert.Equal(new[] { "端子新 6 T1", "端子新 6 T2" }, References(db));

            // Captures the command-line text printed while the call fails.
            string output = Drawing.Output(() => Assert.Throws<Autodesk.AutoCAD.Runtime.Exception>(() =>
                Lisp.Call("wire:sharp-refresh-block-define", Lisp.Text("端子新"), Lisp.Text("缺少"))));
            Assert.Contains("没有找到文件“缺少.dwg”", output);
            Assert.Throws<SystemException>(() => Lisp.Call("wire:sharp-refresh-block-define", Lisp.Text("端子")));
            // Neither failed call changed the references.
            Assert.Equal(new[] { "端子新 6 T1", "端子新 6 T2" }, References(db));
        }
    }
}
