/*
 * Exposes a LISP function to AutoCAD that rebuilds XML text from a list of text-encoded byte codes
 * and returns it as one nested Lisp-style string of name/value pairs. SharpErpXmlParser decodes
 * the bytes, parses the XML, renders it with the recursive digSubNode, which escapes names and
 * values through Quote, and passes the result through a UTF-8 to GB2312 round trip before
 * returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Xml;



namespace Wire
{
    public class ErpParser
    {
        /// <summary>
        /// Non-text arguments are ignored; with no text arguments the input buffer is returned
        /// unchanged. Each text must be an integer, or int.Parse throws.
        /// </summary>
        [LispFunction("wire:erp-parse-xml")]
        public static ResultBuffer SharpErpXmlParser(ResultBuffer rbArgs)
        {
            List<string> lstValues = new List<string>();

            if (rbArgs != (ResultBuffer)null)
            {
                ResultBufferEnumerator rbEunm = rbArgs.GetEnumerator();

                while (rbEunm.MoveNext())
                {
                    TypedValue tvPoints = rbEunm.Current;
                    if (tvPoints.TypeCode == (int)LispDataType.Text)
                    {
                        lstValues.Add(tvPoints.Value + "");
                    }
                }
            }
            if (lstValues.Count == 0)
                return rbArgs;

            var temp = lstValues.Select(p => {
                // Example: "321" gives 321 & 255 = 65, so values above 255 wrap.
                int code = int.Parse(p);
                //只取低8位作为字节
                byte src = (byte)(code & 255);
                return src;
            }).ToArray();

            // Decoding uses Encoding.Default, so the result depends on the platform's default
            // encoding.
            var strXml = System.Text.Encoding.Default.GetString(temp);

            var xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(strXml);
            //assuming XML data is encoded in UTF-8 format...

            var line = digSubNode(xmlDoc);
            line = utf8_gb2312(line);


            var returnResult = new ResultBuffer(new TypedValue[] { 
                    new TypedValue((int)LispDataType.Text, line)
                });
            return returnResult;
        }

        /// <summary>
        /// Backslashes and double quotes are escaped.
        /// </summary>
        protected static string Quote(string org)
        {
            // Example: a"b\c becomes "a\"b\\c".
            var replaced = org.Replace("\\", "\\\\").Replace("\"", "\\\"");

            return "\"" + replaced + "\"";
        }

        /// <summary>
        /// Renders a node as ( "name" attributes children ); the top call gets the #document node.
        /// Example: &lt;a x="1"&gt;t&lt;/a&gt; becomes ( "a"( "attribExpress"  ("x" . "1")  )
        /// followed by ( "#text" . "t" ) ).
        /// </summary>
        protected static string digSubNode(XmlNode node)
        {
            XmlAttributeCollection nodeAttrCol = node.Attributes;
            var attribStr = "";

            if (nodeAttrCol != null)
            {
                foreach (XmlAttribute attr in nodeAttrCol)
                {
                    attribStr = attribStr + " (" + Quote(attr.Name) + " . " + Quote(attr.Value) + ") ";
                }
            }
            var subNodeStr = "";
            XmlNodeList childNodes = node.ChildNodes;
            if (childNodes != null)
            {
                foreach (XmlNode subNode in childNodes)
                {
                    subNodeStr = subNodeStr + digSubNode(subNode);
                }

            }

            if (attribStr.Length != 0)
            {
                attribStr = "( \"attribExpress\" " + attribStr + " )";
            }

            if (attribStr.Length == 0 && subNodeStr.Length == 0)
            {
                // A leaf element without text gives a null Value, which is emitted as an empty string.
                return "\n( " + Quote(node.Name) + " . " + Quote(node.Value ?? "") + " )";
            }
            else
            {
                return "\n( " + Quote(node.Name) + attribStr + subNodeStr + " )";
            }

        }


        /// <summary>
        /// Encoding.Convert maps the UTF-8 bytes to GB2312, and characters GB2312 cannot represent
        /// are replaced by that encoding's fallback, so the returned string holds only
        /// GB2312-representable text.
        /// </summary>
        public static string utf8_gb2312(string text)
        {
            Encoding utf8, gb;
            utf8 = Encoding.GetEncoding("utf-8");
            gb = Encoding.GetEncoding("gb2312");
            byte[] utf;
            utf = utf8.GetBytes(text);
            utf = Encoding.Convert(utf8, gb, utf);
            return gb.GetString(utf);
        }
    }
}
