/*
 * Converts between XML text, LISP result buffers and the Fenbevia table types. The three
 * ParseParam overloads take the XML from a list of strings, a file path or the text items of a
 * ResultBuffer. Each overload turns every child of the root element into one StringPair keyed by
 * that child's element names. UnparseParam goes the other way with XmlSerializer.
 * ParseResultBuffer reads a LISP list of rows of dotted pairs straight into nested lists and
 * dictionaries, without XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Xml;
using System.Xml.Serialization;

namespace Wire
{
    class LispData
    {

        /// <summary>
        /// Concatenates two strings for use with Aggregate; an empty sequence makes Aggregate throw
        /// InvalidOperationException.
        /// </summary>
        static Func<string, string, string> bin = (m, n) => { return m += n; };

        /// <summary>
        /// Writes the rows in order with no separator between them, replacing any existing file.
        /// </summary>
        static void outfile(List<string> rows, string file_name)
        {

            FileStream fs = File.Open(file_name, FileMode.Create);
            StreamWriter fw = new StreamWriter(fs);


            foreach (string x in rows)
            {
                fw.Write(x);
            }

            fw.Flush();
            fw.Close();
            fs.Close();
        }

        public static Fenbevia.StringTable ParseParam(List<string> content)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Pieces are joined with nothing between them, so a tag may be split across two
            // strings.
            string res = content.Aggregate(bin);
            doc.LoadXml(res);
            Fenbevia.StringTable st = new Fenbevia.StringTable();

            // Only the element named root is read, and each of its children becomes one row. For
            // example, <root><r><a>1</a><a>2</a></r></root> gives one row holding a = 1, because a
            // repeated child name keeps its first value.
            XmlNode root = doc["root"];
            foreach (XmlNode node in root)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair();
                foreach (XmlNode item in node)
                {
                    if (!sp.Keys.Contains(item.Name))
                    {
                        sp.Add(item.Name, item.InnerText);
                    }
                }
                st.Add(sp);
            }


            return st;
        }

        public static Fenbevia.StringTable ParseParam(string path)
        {
            XmlDocument doc = new XmlDocument();
            // Builds rows the same way as the list overload, but reads the XML from the given
            // path.
            doc.Load(path);
            Fenbevia.StringTable st = new Fenbevia.StringTable();
            XmlNode root = doc["root"];

            foreach (XmlNode node in root)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair();
                foreach (XmlNode item in node)
                {
                    if (!sp.Keys.Contains(item.Name))
                    {
                        sp.Add(item.Name, item.InnerText);
                    }

                }
                st.Add(sp);
            }

            return st;
        }

        public static Fenbevia.StringTable ParseParam(ResultBuffer rbArgs)
        {
            Fenbevia.StringTable st = new Fenbevia.StringTable();
            List<string> XmlStringList = new List<string>();

            if (rbArgs != null)
            {
                foreach (TypedValue value in rbArgs)
                {
                    if (value.TypeCode == (int)LispDataType.Text)
                    {
                        XmlStringList.Add(value.Value.ToString());
                    }
                }
            }
            // Returning the empty table here also keeps Aggregate from running on an empty list.
            if (XmlStringList.Count == 0)
            {
                return st;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string res = XmlStringList.Aggregate(bin);
            doc.LoadXml(res);

            XmlNode root = doc["root"];
            foreach (XmlNode node in root)
            {
                Fenbevia.StringPair sp = new Fenbevia.StringPair();
                foreach (XmlNode item in node)
                {
                    if (!sp.Keys.Contains(item.Name))
                    {
                        sp.Add(item.Name, item.InnerText);
                    }
                }
                st.Add(sp);
            }


            return st;
        }

        public static string UnparseParam(Fenbevia.StringTable data)
        {
            System.IO.StringWriter textWriter = new System.IO.StringWriter();

            // The output is the serializer's XML form of the table; writing through a StringWriter
            // makes the declaration name UTF-16 as its encoding.
            XmlSerializer s = new XmlSerializer(typeof(Fenbevia.StringTable));

            s.Serialize(textWriter, data);

            return textWriter.ToString();
        }

        /// <summary>
        /// Reads a buffer shaped like ((("k" . "v") ...) ...) into rows. deep holds the container
        /// being filled at each nesting level: 0 for the result, 1 for the current row and 2 for
        /// the current dictionary. level tracks the current depth.
        /// </summary>
        public static List<List<Dictionary<string, string>>> ParseResultBuffer(ResultBuffer rb)
        {
            List<List<Dictionary<string,string>>> res = new List<List<Dictionary<string,string>>>();
            Dictionary<int, object> deep = new Dictionary<int, object>();
            deep.Add(1, null);
            deep.Add(0, res);
            deep.Add(2, null);
            int level = 0;
            // dotted alternates between 0 and 1 so that text items pair up as key, then value.
            int dotted = 0;
            // Once a dotted pair closes inside a row, later pairs in that row go into the same
            // dictionary instead of a new one.
            bool has_a_map_append = false;
            string key_string = string.Empty;

            foreach (TypedValue value in rb.AsArray())
            {
                switch (value.TypeCode)
                {
                    // Numeric items are skipped; only text keys and values are stored.
                    case (int)LispDataType.Double:
                        break;
                    case (int)LispDataType.Point2d:
                        break;
                    case (int)LispDataType.Int16:
                        break;
                    case (int)LispDataType.Angle:
                        break;
                    case (int)LispDataType.Nil:
                        // A nil at top level stands for an empty row and adds an empty list.
                        if (level == 0)
                        {
                            List<Dictionary<string, string>> line = new List<Dictionary<string, string>>();
                            res.Add(line);
                        }
                        break;
                    case (int)LispDataType.ListBegin:
                        level++;

                        if (level == 1)
                        {
                            List<Dictionary<string, string>> line = new List<Dictionary<string, string>>();
                            ((List<List<Dictionary<string, string>>>)(deep[level - 1])).Add(line);
                            deep[level] = line;
                            has_a_map_append = false;
                        }
                        else if (level == 2)
                        {
                            // 这里的语句将出来node之后的append再次放在同一行上。
                            // 实际操作此时应该是只要有数据就不会再进行添加新的
                            if (has_a_map_append) continue;

                            Dictionary<string, string> hash = new Dictionary<string, string>();
                            ((List<Dictionary<string, string>>)(deep[level - 1])).Add(hash);
                            deep[level] = hash;
                        }
                        break;
                    case (int)LispDataType.Text:
                        if (dotted == 1)
                        {
                            dotted = 0;
                            Dictionary<string, string> map = (Dictionary<string, string>)(deep[2]);
                            // A key already present keeps its first value.
                            if (!map.ContainsKey(key_string))
                               map.Add(key_string,(value.Value.ToString()));
                        }
                        else if (dotted == 0)
                        {
                            dotted = 1;
                            key_string = value.Value.ToString();
                        }
                        break;
                    case (int)LispDataType.ListEnd:
                        level--;
                        break;
                    // A dotted pair ends with this item rather than ListEnd, so it closes one
                    // level. For example, ( ("a" . "1") ("b" . "2") ) yields one row with one
                    // dictionary {a:1, b:2}, because the second pair's ListBegin takes the
                    // continue above.
                    case (int)LispDataType.DottedPair:
                        if (level == 2)
                        {
                            // 表明当前map已经被赋予了值
                            has_a_map_append = true;
                        }
                        level--;
                        break;
                }
                
            }
            return res;
        }


    }


}
