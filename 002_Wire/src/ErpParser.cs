/*
 * Rebuilds XML text from byte values passed in as LISP strings, and returns it to LISP as one
 * string holding a nested list of quoted names and values. SharpErpXmlParser collects the text
 * arguments, turns them into bytes and parses the XML. digSubNode then walks the tree recursively
 * and uses dc to quote every name and value. utf8_gb2312 passes the finished text through GB2312,
 * so characters GB2312 cannot hold are replaced, before it is wrapped in a ResultBuffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Xml;

namespace Wire
{
    public class ErpParser
    {
        [LispFunction("wire:erp-parse-xml")]
        public static ResultBuffer SharpErpXmlParser(ResultBuffer rbArgs)
        {
            List<string> Xmls = new List<string>();
            if (rbArgs != null)
            {
                foreach (TypedValue value in rbArgs)
                {
                    if (value.TypeCode == (int)LispDataType.Text)
                    {
                        Xmls.Add(value.Value.ToString());
                    }
                }
            }
            if (Xmls.Count == 0)
            {
                // With no text arguments the input buffer is handed back as is, which is null when
                // LISP passed nothing.
                return rbArgs;
            }
            byte[] bytes = Xmls.Select<string, byte>(p =>
                {
                    // Each string must be a decimal integer or Int32.Parse throws; only its low
                    // eight bits are kept, so "300" becomes 44 and "-1" becomes 255.
                    int i = Int32.Parse(p);
                    Byte bb = (Byte)(i & 0xFF);

                    return bb;
                }).ToArray();

            // The bytes are decoded with Encoding.Default, so they must be in whatever encoding
            // that resolves to on the running platform.
            string erpXml = Encoding.Default.GetString(bytes);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(erpXml);

            string str = digSubNode(doc);

            str = utf8_gb2312(str);

            ResultBuffer res = new ResultBuffer(new TypedValue[] {
                    new TypedValue((int)(LispDataType.Text), str)
            });

            return res;
        }


        /// <summary>
        /// Quotes a string for LISP, escaping embedded backslashes and double quotes.
        /// </summary>
        protected static string dc(string org)
        {
            string a = org.Replace("\\", "\\\\").Replace("\"", "\\\"");
            return "\"" + a + "\"";
        }
        protected static string digSubNode(XmlNode node)
        {
            XmlAttributeCollection XmlAttrCol = node.Attributes;
            string res = "";
            if (XmlAttrCol != null)
                foreach (XmlAttribute XMLAttr in XmlAttrCol)
                {
                    // Each attribute becomes a dotted pair of quoted name and value; x="1" gives
                    // ("x" . "1").
                    res += " (" + dc(XMLAttr.Name) + " . " + dc(XMLAttr.Value) + ") ";
                }

            string sub = "";
            XmlNodeList ChildNodes = node.ChildNodes;
            if (ChildNodes != null)
                foreach (XmlNode nchild in ChildNodes)
                {
                    sub += digSubNode(nchild);
                }
            if (res.Length != 0)
            {
                res = "( \"attribExpress\" " + res + " )";
            }

            // A node with no attributes and no children, such as a text node or an empty element,
            // becomes one dotted pair of name and value, with a null value written as an empty
            // string. Otherwise the list holds the name, the attribExpress group and then the
            // children in document order.
            if (res.Length == 0 && sub.Length == 0)
            {
                return "\n( " + dc(node.Name) + " . " + dc(node.Value ?? "") + " )";
            }
            return "\n( " + dc(node.Name) + res + sub + " )";
        }

        public static string utf8_gb2312(string text)
        {
            //UTF-8 ==> GB2312
            Encoding u8 = Encoding.GetEncoding("utf-8");//UTF-8
            Encoding gb = Encoding.GetEncoding("gb2312");//GB2312

            byte[] bytes;
            bytes = u8.GetBytes(text);        //得到字节数组
            bytes = Encoding.Convert(u8, gb, bytes);//进行编码转换
            string rstr = gb.GetString(bytes);  //按转换后的编码得到字符串

            return rstr;
        }

    }
}
