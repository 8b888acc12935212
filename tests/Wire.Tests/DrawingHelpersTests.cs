using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Wire.Tests
{
    public class DrawingHelpersTests
    {
        private const string Texts =
            "{ \"type\": \"Text\", \"handle\": \"A4\", \"text\": \"1\", \"position\": [4, 4], \"height\": 2 }," +
            "{ \"type\": \"Text\", \"handle\": \"A5\", \"text\": \"22\", \"position\": [14, 4], \"height\": 2 }," +
            "{ \"type\": \"Circle\", \"handle\": \"A6\", \"center\": [50, 50], \"radius\": 5 }";

        [Fact]
        public void BoundDrawDrawsTheDiagonalOfTheSelection()
        {
            Database db = Drawing.Open(Texts);
            Drawing.Run("BoundDraw", "A4 A6");
            Line diagonal = Drawing.ModelSpace(db).OfType<Line>().Single();
            Assert.Equal(new Point3d(4, 4, 0), diagonal.StartPoint);
            // a circle stretches by its centre, which is the corner the code takes
            Assert.Equal(new Point3d(50, 50, 0), diagonal.EndPoint);

            Drawing.Run("BoundDraw", "");
            Assert.Single(Drawing.ModelSpace(db).OfType<Line>());
        }

        [Fact]
        public void BoundsPrintsTheExtentsOfEachEntity()
        {
            Drawing.Open(Texts);
            string output = Drawing.Run("bounds", "A4,A5");
            Assert.Contains("文字插入点为:(4,4,0)-(5.2,6,0)", output);
            Assert.Contains("文字插入点为:(14,4,0)-(16.4,6,0)", output);
            Assert.Contains("文字高度为:2文字宽度为:2.4", output);
        }

        private const string Table =
            "{ \"type\": \"Line\", \"start\": [0, 40], \"end\": [40, 40] }, { \"type\": \"Line\", \"start\": [0, 32], \"end\": [40, 32] }," +
            "{ \"type\": \"Line\", \"start\": [0, 24], \"end\": [40, 24] }, { \"type\": \"Line\", \"start\": [0, 16], \"end\": [40, 16] }," +
            "{ \"type\": \"Line\", \"start\": [0, 16], \"end\": [0, 40] }, { \"type\": \"Line\", \"start\": [20, 16], \"end\": [20, 40] }," +
            "{ \"type\": \"Line\", \"start\": [40, 16], \"end\": [40, 40] }," +
            "{ \"type\": \"Text\", \"text\": \"线号\", \"position\": [2, 34] }, { \"type\": \"Text\", \"text\": \"长度\", \"position\": [22, 34] }," +
            "{ \"type\": \"Text\", \"text\": \"45A\", \"position\": [2, 26] }, { \"type\": \"Text\", \"text\": \"300\", \"position\": [22, 26] }," +
            "{ \"type\": \"Text\", \"text\": \"46B\", \"position\": [2, 18] }, { \"type\": \"Text\", \"text\": \"450\", \"position\": [22, 18] }";

        [Fact]
        public void ReadTableGivesARowPerLineKeyedByTheHeader()
        {
            Drawing.Open(Table);
            string output = Drawing.Run("ReadTable", "all", "all");
            Assert.Contains("线号 => 45A 长度 => 300 \n线号 => 46B 长度 => 450 ", output.Replace("\r", ""));

            Assert.Contains("Error!错误", Drawing.Run("ReadTable", "all", ""));
        }

        [Fact]
        public void TteeReadsTheColourSettingBackThroughLisp()
        {
            Drawing.Open("");
            Assert.Contains("获取颜色设置值失败", Drawing.Run("TTEE"));
            HostApplicationServices.Settings["zx-ys"] = "3";
            string output = Drawing.Run("TTEE");
            Assert.Contains("获取到的颜色值为:3", output);
            Assert.Contains("得到的回应字串为:测试wire:print-value", output);
        }

        [Fact]
        public void AtbInsertsTheWireBlockFromTheSupportPathWithItsAttributes()
        {
            Database db = Drawing.Open("");
            Assert.Throws<Autodesk.AutoCAD.Runtime.Exception>(() => Drawing.Run("atb"));
            Assert.Empty(Drawing.ModelSpace(db));

            string blocks = Drawing.Folder("blocks");
            File.WriteAllText(Path.Combine(blocks, "电线.dwg"), "{ \"blocks\": [ { \"name\": \"*Model_Space\", \"entities\": [" +
                "{ \"type\": \"Line\", \"start\": [0, 0], \"end\": [20, 0] }," +
                "{ \"type\": \"AttributeDefinition\", \"tag\": \"线号\", \"text\": \"\", \"position\": [2, 1] } ] } ] }");
            HostApplicationServices.SupportPath.Add(blocks);
            Drawing.Run("atb");

            BlockReference wire = Drawing.ModelSpace(db).OfType<BlockReference>().Single();
            Assert.Equal("电线", wire.Name);
            Assert.Equal(new Point3d(40, 40, 0), wire.Position);
            var attributes = wire.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)id.GetObject(OpenMode.ForRead)).ToDictionary(a => a.Tag, a => a.TextString);
            Assert.Equal("45A", attributes["线号"]);
        }
    

        private static string Cell(string type, string geometry)
        {
            return "{ \"type\": \"" + type + "\", " + geometry + ", \"xdata\": [[1001, \"wire-position\"], [1000, \"P07\"]] }";
        }

        [Fact]
        public void RegionTestFindsTheCentreAndOutlineOfTheLabelledCell()
        {
            Drawing.Open(string.Join(",", Cell("Polyline", "\"points\": [[0, 0], [30, 0], [30, 10], [0, 10]], \"closed\": true"),
                Cell("Line", "\"start\": [10, 0], \"end\": [10, 10]"), Cell("Line", "\"start\": [20, 0], \"end\": [20, 10]"),
                Cell("Text", "\"text\": \"1\", \"position\": [4, 4]"), Cell("Text", "\"text\": \"2\", \"position\": [14, 4]"),
                "{ \"type\": \"Line\", \"start\": [100, 0], \"end\": [100, 50] }"));
            Drawing.Answers("all");
            ResultBuffer result = null;
            string output = Drawing.Output(() => result = Lisp.Call("wire:region-test", Lisp.Text("P07"), Lisp.Text("2")));
            Assert.Contains("孔位2 的坐标是: 14.99990", output);
            Assert.Contains(", 5\n", output.Replace("\r", ""));
            Assert.Contains("19.99990", output);
            Assert.Equal(new[] { "P07", "2" }, result.AsArray().Select(v => v.Value));

            // without both arguments the defaults P07 and 2 are used; an unknown hole has no coordinates
            Drawing.Answers("all");
            Assert.Contains("孔位2 的坐标是", Drawing.Output(() => Lisp.Call("wire:region-test", Lisp.Text("P07"))));
            Drawing.Answers("all");
            Assert.Throws<System.ArgumentOutOfRangeException>(() => Lisp.Call("wire:region-test", Lisp.Text("P07"), Lisp.Text("9")));
        }
    }
}
