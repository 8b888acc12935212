using System.Linq;
using System.Text;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Wire.Tests
{
    public class ErpParserTests
    {
        private static TypedValue[] Bytes(string xml)
        {
            // Each byte of the XML in the system's default encoding becomes a separate Lisp text
            // holding its decimal value, which is the form the job reads.
            return Encoding.Default.GetBytes(xml).Select(b => Lisp.Text(b.ToString())).ToArray();
        }

        [Fact]
        public void XmlBecomesLispData()
        {
            ResultBuffer result = Lisp.Call("wire:erp-parse-xml", Bytes("<order no=\"A1\"><part>W-1</part><qty>2</qty></order>"));
            string text = (string)result.AsArray().Single().Value;
            Assert.Equal(
                "\n( \"#document\"\n( \"order\"( \"attribExpress\"  (\"no\" . \"A1\")  )" +
                "\n( \"part\"\n( \"#text\" . \"W-1\" ) )\n( \"qty\"\n( \"#text\" . \"2\" ) ) ) )", text);
            // an empty element gives an empty text
            Assert.Equal("\n( \"#document\"\n( \"a\" . \"\" ) )", (string)Lisp.Call("wire:erp-parse-xml", Bytes("<a/>")).AsArray().Single().Value);
        }

        [Fact]
        public void ByteCodesAreMaskedToEightBitsAndQuotesEscaped()
        {
            // Byte 120 ("x") is replaced by 376. Since 376 & 255 = 120, the text still reads "x"
            // once the job masks each code to eight bits.
            TypedValue[] args = Bytes("<a>x\"y</a>").Select(v => v.Value.ToString() == "120" ? Lisp.Text("376") : v).ToArray();
            string text = (string)Lisp.Call("wire:erp-parse-xml", args).AsArray().Single().Value;
            Assert.Contains("( \"#text\" . \"x\\\"y\" )", text);
            // A backslash in the text comes out doubled in the Lisp string.
            Assert.Contains("( \"#text\" . \"D:\\\\\" )", (string)Lisp.Call("wire:erp-parse-xml", Bytes("<a>D:\\</a>")).AsArray().Single().Value);
        }

        [Fact]
        public void NoTextGivesTheArgumentsBackAndBadXmlThrows()
        {
            // With no bytes, the job hands back the empty argument list, so the result is null.
            Assert.Null(Lisp.Call("wire:erp-parse-xml"));
            Assert.Throws<XmlException>(() => Lisp.Call("wire:erp-parse-xml", Bytes("<a>")));
        }
    }
}
