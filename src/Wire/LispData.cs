/*
 * Turns data sent from AutoLISP into .NET collections and back. The three ParseParam overloads
 * differ only in where the XML text comes from: a list of string chunks, a file path, or the Text
 * items of a ResultBuffer. Each one reads the records under the root element into a table of
 * key/value records. UnparseParam serializes such a table back to an XML string. ParseResultBuffer
 * reads a nested LISP list directly, using the nesting depth to group text pairs into
 * dictionaries. The methods share no fields, so each call builds a fresh result.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Wire
{
    class LispData
    {
        /// <summary>
        /// 数据输出到文件
        /// </summary>
        /// <param name="rows">每行数据</param>
        /// <param name="file_name">输出文件名</param>
        static void outfile(List<string> rows, string file_name)
        {
            // FileMode.Create truncates an existing file. Rows are written exactly as given with
            // no separator added, so callers must include their own line breaks.
            FileStream fs = File.Open(file_name, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            foreach (string row_str in rows)
            {
                sw.Write(row_str);
            }
            sw.Flush();
            sw.Close();
            fs.Close();
        }

        public static Fenbevia.StringTable ParseParam(List<string> content)
        {
            System.Xml.XmlDocument received_data = new System.Xml.XmlDocument();
            // With XmlResolver set to null, the document does not fetch external resources, such
            // as DTDs or entities, that the text refers to.
            received_data.XmlResolver = null;
            // The chunks are joined in order with no separator, so one XML document may be split
            // across any number of strings. An empty list makes Aggregate throw
            // InvalidOperationException.
            string content_str = content.Aggregate((n, p) => n + p); //合并成一个字符串
            received_data.LoadXml(content_str);
            Fenbevia.StringTable ret = new Fenbevia.StringTable();
            // The document element must be named root. Each direct child is one record, and each
            // of that record's child elements becomes a key with its inner text as the value. For
            // example, <root><r><名称>A</名称><颜色>红</颜色></r></root> gives one record {名称: A, 颜色: 红}.
            System.Xml.XmlNode root = received_data["root"];
            foreach (System.Xml.XmlNode item in root)
            {
                Fenbevia.StringPair recordPart = new Fenbevia.StringPair();
                foreach (System.Xml.XmlNode child in item)
                {
                    // If a record has the same child element name more than once, the first value
                    // is kept and later ones are skipped.
                    if(!recordPart.Keys.Contains(child.Name))
                        recordPart.Add(child.Name, child.InnerText); //将11字段加入字典
                }
                ret.Add(recordPart);
            }
            return ret;
        }


        public static Fenbevia.StringTable ParseParam(string path)
        {
            System.Xml.XmlDocument received_data = new System.Xml.XmlDocument();
            received_data.XmlResolver = null;
            // Same record layout as the string overload, but the XML is read from the file at
            // path.
            received_data.Load(path);
            Fenbevia.StringTable ret = new Fenbevia.StringTable();
            System.Xml.XmlNode root = received_data["root"];
            foreach (System.Xml.XmlNode item in root)
            {
                Fenbevia.StringPair recordPart = new Fenbevia.StringPair();
                foreach (System.Xml.XmlNode child in item)
                {
                    if(!recordPart.Keys.Contains(child.Name))
                        recordPart.Add(child.Name, child.InnerText); //将11字段加入字典
                }
                ret.Add(recordPart);
            }
            return ret;
        }

        public static Fenbevia.StringTable ParseParam(ResultBuffer rbArgs)
        {
            Fenbevia.StringTable ret = new Fenbevia.StringTable();

            List<string> received_item = new List<string>();

            if (rbArgs != null)
            {
                ResultBufferEnumerator retenum = rbArgs.GetEnumerator();
                while (retenum.MoveNext())
                {
                    TypedValue retval = retenum.Current;
                    // Only Text items are collected. Numbers, points and list delimiters are
                    // ignored, so the LISP side must pass the XML as one or more strings.
                    if (retval.TypeCode == (Int16)LispDataType.Text)
                    {
                        received_item.Add(retval.Value.ToString());
                    }
                }
            }
            // With no text at all, an empty table is returned and parsing is skipped, which avoids
            // Aggregate on an empty list.
            if (received_item.Count == 0)
                return ret;

            System.Xml.XmlDocument received_data = new System.Xml.XmlDocument();
            received_data.XmlResolver = null;
            string content_str = received_item.Aggregate((n, p) => n + p); //合并成一个字符串
            received_data.LoadXml(content_str);
            System.Xml.XmlNode root = received_data["root"];
            foreach (System.Xml.XmlNode item in root)
            {
                Fenbevia.StringPair recordPart = new Fenbevia.StringPair();
                foreach (System.Xml.XmlNode child in item)
                {
                    if(!recordPart.Keys.Contains(child.Name))
                        recordPart.Add(child.Name, child.InnerText); //将11字段加入字典
                }
                ret.Add(recordPart);
            }
            return ret;
        }

        public static string UnparseParam(Fenbevia.StringTable data)
        {
            // StringWriter reports UTF-16 as its encoding, so the XML declaration that
            // XmlSerializer writes names utf-16, whatever encoding the receiver later uses.
            StringWriter myWriter = new System.IO.StringWriter();
            XmlSerializer mySerializer = new XmlSerializer(typeof(Fenbevia.StringTable));
            mySerializer.Serialize(myWriter, data);
            return myWriter.ToString();
        }

        public static List<List<Dictionary<string,string>>> ParseResultBuffer(ResultBuffer rb)
        {
            List<List<Dictionary<string, string>>> data = new List<List<Dictionary<string, string>>>(); //数据缓冲保存
            // Key 0 holds the result list, key 1 the group opened by the current top-level list,
            // and key 2 the dictionary that Text pairs are written into.
            Dictionary<int, object> parentStack = new Dictionary<int, object>();//父节点的栈，table允许trunk，item,record,key嵌套，根据TypeCode，嵌套的层次不同。
            parentStack.Add(1, null); //trunk
            parentStack.Add(0, data); //table
            parentStack.Add(2, null); //item

            int nested_level = 0;//嵌套水平
            // Text items alternate between key and value: 0 means the next text is a key, 1 means
            // a key is waiting for its value.
            int is_key_val = 0;//判断是不是键值对,也就是在key里面
            // Becomes true once a dotted pair closes at depth 2. Further depth-2 lists in the same
            // group then reuse the current dictionary instead of opening a new one.
            bool isRecordExisted = false;
            string keyname = string.Empty;

            foreach (TypedValue item in rb.AsArray())
            {
                switch (item.TypeCode)
                {
                    case (int)LispDataType.Nil://不输出的只是存储空间
                        // A nil at the top level stands for an empty list, so it adds an empty
                        // group and keeps the groups aligned with the top-level items.
                        if (nested_level == 0)
                        {
                            List<Dictionary<string, string>> trunk = new List<Dictionary<string, string>>();
                            data.Add(trunk);
                        }
                        break;
                    case (int)LispDataType.ListBegin:
                        nested_level += 1;
                        // Each top-level list starts a new group and resets the reuse flag. For
                        // example, (("a" . "1") ("b" . "2")) produces [[{a: 1, b: 2}]]: both
                        // dotted pairs go into one dictionary, because the first pair's DottedPair
                        // end sets isRecordExisted.
                        if (nested_level == 1)
                        {
                            List<Dictionary<string, string>> item2 = new List<Dictionary<string, string>>();
                            ((List<List<Dictionary<string, string>>>) parentStack[(nested_level-1)]).Add(item2);
                            parentStack[nested_level] = item2;
                            isRecordExisted = false;
                            
                        }
                        else if (nested_level == 2)
                        {
                            // A plain sublist closes with ListEnd and leaves the flag false, so
                            // the next depth-2 list gets its own dictionary. Deeper lists create
                            // nothing, and their texts still go into the depth-2 dictionary.
                            if (!isRecordExisted)
                            {
                                Dictionary<string, string> item3 = new Dictionary<string, string>();
                                ((List<Dictionary<string, string>>) parentStack[(nested_level - 1)]).Add(item3);
                                parentStack[nested_level] = item3;
                            }
                        }
                        break;
                    case (int)LispDataType.Text: //字符串类型
                        if (is_key_val == 1)
                        {
                            is_key_val = 0;
                            Dictionary<string, string> p = (Dictionary<string, string>) parentStack[2];
                            // A repeated key keeps its first value, but the toggle is still reset
                            // so the following text is read as a key.
                            if (!p.ContainsKey(keyname))
                            {
                                 p.Add(keyname, item.Value.ToString());
                            }
                        }
                        else if (is_key_val == 0)
                        {
                            is_key_val = 1;
                            keyname = item.Value.ToString();
                        }
                        break;
                    case (int)LispDataType.ListEnd:
                        nested_level -= 1;
                        break;
                    case (int)LispDataType.DottedPair:
                        // AutoCAD ends a dotted pair with this code instead of ListEnd, so it must
                        // lower the depth just as ListEnd does.
                        if (nested_level == 2)
                        {
                            isRecordExisted=true;
                        }
                        nested_level -= 1;
                        break;
                    // Non-text atoms do not change the key/value toggle. A pair whose value is a
                    // number leaves its key waiting, and the next Text item becomes that key's
                    // value.
                    case (int)LispDataType.Double:
                        break;
                    case (int)LispDataType.Point2d:
                        break;
                    case (int)LispDataType.Int16:
                        break;
                    case (int)LispDataType.Angle:
                        break;
                    case (int)LispDataType.ObjectId:
                        break;
                    case (int)LispDataType.SelectionSet:
                        break;
                    case (int)LispDataType.Orientation:
                        break;
                    case (int)LispDataType.Point3d:
                        break;
                    case (int)LispDataType.Int32:
                        break;
                    case (int)LispDataType.Void:
                        break;
                    default:
                        break;
                }
            }
            return data;
        }
    }
}
