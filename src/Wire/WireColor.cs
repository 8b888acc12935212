/*
 * Translates wire color names between Chinese names, English codes and AutoCAD Color Index values,
 * using a table of records given to the constructor and read through the keys 中文, 英文代号 and ACI色码值.
 * Three lookup dictionaries are built from that table on first use and then cached. ColorSplit
 * reduces any color string to exactly two parts. The translation methods map those parts and join
 * them again, and RecordColorParse uses them to fill the color and ACI fields of a record. An
 * unknown color passes through translation unchanged, while the ACI lookup asks the user and
 * throws if they cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Wire
{
    public class WireColor
    {
        /// <summary>
        /// Each record is expected to provide 中文, 英文代号 and ACI色码值, since all three lookups index
        /// records by these keys.
        /// </summary>
        public Fenbevia.StringTable colorDict;
        /// <summary>
        /// Null means not built yet. Each dictionary is filled once from colorDict, so changes made
        /// to the table after the first lookup are not seen.
        /// </summary>
        private Dictionary<string, string> aciDict = null;
        private Dictionary<string, string> ecDict = null;
        private Dictionary<string, string> ceDict = null;

        public WireColor(Fenbevia.StringTable refDict)
        {
            this.colorDict = refDict;
        }

        /// <summary>
        /// 英文颜色代号转中文颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private string _english_to_chinese(string color)
        {
            if (ecDict == null)
            {
                ecDict = new Dictionary<string, string>();
                foreach (var item in colorDict)
                {
                    // When several records share an English code, the first record's Chinese name
                    // wins.
                    if (!ecDict.Keys.Contains(item["英文代号"]))
                    {
                        ecDict.Add(item["英文代号"], item["中文"]);
                    }
                }
            }
            // Unknown codes come back unchanged, so a code missing from the table appears as is in
            // the output.
            if (ecDict.Keys.Contains(color))
            {
                return ecDict[color];
            }
            else
            {
                return color;
            }
        }

        public string ecColorTrans(string colorString)  
            //英文代号转中文,如：‘G/Y’转‘绿/黄’ 这个需要调用_english_to_chinese，需要考虑拆分
        {
            // The separator defaults to empty. For example, "G/Y" keeps "/", while "GY" splits
            // into "G" and "Y" (unless the company code is "15") and is rejoined with nothing
            // between the halves.
            string separator = "";
            if (Regex.IsMatch(colorString, @"[a-zA-Z]/[a-zA-Z]"))
            {
                separator = "/";
            }
            // This check runs after the slash check, so a string that matches both uses "-".
            if (Regex.IsMatch(colorString, @"[a-zA-Z]-[a-zA-Z]"))
            {
                separator = "-";
            }
            List<string> colorlist = ColorSplit(colorString);

            colorlist = colorlist.Select(p => this._english_to_chinese(p)).ToList();

            // Equal halves collapse to one. "R" splits to ["R","R"], so only the single translated
            // name is returned, not "x/x".
            if (colorlist.Count >= 2 && colorlist[0] != colorlist[1])
            {
                return colorlist[0] + separator + colorlist[1];
            }
            else
            {
                return colorlist[0];
            }
        }

        /// <summary>
        /// 中文颜色转英文代号
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private string _chinese_to_english(string color)
        {
            if (ceDict == null)
            {
                ceDict = new Dictionary<string, string>();
                foreach (var item in colorDict)
                {
                    if (!ceDict.Keys.Contains(item["中文"]))
                    {
                        ceDict.Add(item["中文"], item["英文代号"]);
                    }
                }
            }
            if (ceDict.Keys.Contains(color))
            {
                return ceDict[color];
            }
            else
            {
                return color;
            }
        }

        public string ecColorTrans2(string colorString)
        //中文转英文代号,如：‘绿/黄’转‘G/Y’ 这个需要调用_chinese_to_english，需要考虑拆分
        {
            string separator = "";
            // "." matches any character, so Chinese text such as "绿/黄" is recognised as well as
            // Latin letters.
            if (Regex.IsMatch(colorString, @"./."))
            {
                separator = "/";
            }
            if (Regex.IsMatch(colorString, @".-."))
            {
                separator = "-";
            }
            List<string> colorlist = ColorSplit(colorString);

            colorlist = colorlist.Select(p => this._chinese_to_english(p)).ToList();

            if (colorlist.Count >= 2 && colorlist[0] != colorlist[1])
            {
                return colorlist[0] + separator + colorlist[1];
            }
            else
            {
                return colorlist[0];
            }
        }

        /// <summary>
        /// 颜色转ACI色码值
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private string _color_to_aci(string color)
        {
            // Stays empty when the user accepts continuing past an unknown color.
            string retACIColor = "";
            if (aciDict == null)
            {
                // Chinese names and English codes share one dictionary. If a code equals some
                // name, the entry added first wins.
                aciDict = new Dictionary<string, string>();
                foreach (var item in colorDict)
                {
                    if (!aciDict.Keys.Contains(item["中文"]))
                        aciDict.Add(item["中文"], item["ACI色码值"]);
                    if (!aciDict.Keys.Contains(item["英文代号"]))
                        aciDict.Add(item["英文代号"], item["ACI色码值"]);
                }

            }

            if (aciDict.Keys.Contains(color))
            {
                retACIColor = aciDict[color];
            }
            else
            {
                // The message box blocks until answered. OK returns an empty ACI value, and Cancel
                // aborts the caller with an exception.
                if (System.Windows.Forms.MessageBox.Show("颜色\"" + color + "\"在索引表中不存在,是否继续？", "提醒", System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                {
                }
                else
                {
                    throw new Exception("颜色不存在,请完善颜色对照表！");
                }
            }
            return retACIColor;
        }

        //根据大写字母分割字符串 且并不允许出现数字
        private static List<string> _cap_color_split(string colorString)
        {
            // Each uppercase letter starts a new piece and lowercase letters extend it. Any other
            // character, including digits and Chinese, throws. For example, "BuRd" builds ["",
            // "Bu", "Rd"] before empty items are removed.
            List<string> ret = new List<string>();
            List<char> capchars = new List<char>();
            List<char> chars = new List<char>();
            string capStr = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string str = "abcdefghijklmnopqrstuvwxyz";
            foreach (var item in capStr)
            {
                capchars.Add(item);
            }
            foreach (var item in str)
            {
                chars.Add(item);
            }
            string buffer = "";
            foreach (var item in colorString)
            {
                if (capchars.Contains(item))
                {
                    ret.Add(buffer);
                    buffer = "";
                    buffer += item;
                }
                else if (chars.Contains(item))
                {
                    buffer += item;
                }
                else
                {
                    throw new Exception("输入的颜色: " + colorString + "并非全由字符组成，请检查。");
                }
            }
            ret.Add(buffer);
            // Removes the empty first item that appears when the string begins with an uppercase
            // letter.
            ret.RemoveAll(p => (new string[] { "" }).Contains(p));
            return ret;
        }

        //不按大写字母分割字符串,并且允许出现数字，CQTH项目中，提供的颜色是 RN5  BU6 这类格式
        private static List<string> _cap_color_split_melnedex(string colorString)
        {
            // Letters and digits are all kept in one piece, so "RN5" stays ["RN5"], and ColorSplit
            // later pairs it with itself.
            List<string> ret = new List<string>();
            List<char> capchars = new List<char>();
            List<char> chars = new List<char>();
            string capStr = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string str = "abcdefghijklmnopqrstuvwxyz";
            foreach (var item in capStr)
            {
                capchars.Add(item);
            }
            foreach (var item in str)
            {
                chars.Add(item);
            }
            string buffer = "";
            foreach (var item in colorString)
            {
                if (capchars.Contains(item) || chars.Contains(item) || char.IsDigit(item))
                {
                    buffer += item;
                }
                else
                {
                    throw new Exception("输入的颜色: " + colorString + "并非全由字符组成，请检查。");
                }
            }
            ret.Add(buffer);
            ret.RemoveAll(p => (new string[] { "" }).Contains(p));
            return ret;
        }

        /// <summary>
        /// 根据颜色值返回列表
        /// <item>“红黄相间”-》\['红','黄'\]</item>
        /// <item>“红黄”-》\['红','黄'\]</item>
        /// <item>“红/黄”-》\['红','黄'\]</item>
        /// <item>“红”-》\['红','红'\]</item>
        /// </summary>
        /// <param name="colorString"></param>
        /// <returns></returns>
        public static List<string> ColorSplit(string colorString)
        {
            List<string> colorlist = new List<string>();
            // When GetCompanyCode returns "15", Latin color codes are taken whole instead of being
            // split at capitals.
            string companyCode=Fenbevia.CallLisp.GetCompanyCode();

            // The rules are tried in order: slash, hyphen, any Latin letter, then the Chinese
            // rules. The first match decides the split.
            if (Regex.IsMatch(colorString, @".*/.*"))
            {
                //根据斜杠切分 比如 蓝/白 切分成 [‘蓝’ ‘白’]
                
                colorlist = Regex.Split(colorString, @"/").ToList();

            }
            else if (Regex.IsMatch(colorString, @".*-.*"))
            {
                colorlist = Regex.Split(colorString, @"-").ToList();
            }
            else if (Regex.IsMatch(colorString, @"[a-zA-Z]+"))
            {
                //全英文代码 RN5 BU6 符合
                if (companyCode == "15")
                {
                    colorlist = _cap_color_split_melnedex(colorString);
                }
                else
                {
                    colorlist = _cap_color_split(colorString);
                }
            }
            else
            {
                //其它情况按产品要求
                if (colorString.Length <= 1)
                {
                    colorlist.Add(colorString);
                    colorlist.Add(colorString);
                }
                else if (colorString.Length == 2 && (colorString.IndexOf("浅") !=-1 || colorString.IndexOf("深") !=-1 ))
                {
                    //二个字符，且有浅或深修饰符
                    colorlist.Add(colorString);
                }
                else if (colorString.Length == 3 && (colorString.IndexOf("浅") != -1 || colorString.IndexOf("深") != -1))
                {
                    //三个字符，且有浅或深修饰符
                    int cut = (colorString[1] == '浅' || colorString[1] == '深') ? 1 : 2;
                    colorlist.Add(colorString.Substring(0, cut));
                    colorlist.Add(colorString.Substring(cut));
                }
                else if (colorString.Length == 4 && (colorString[0] == '浅' || colorString[0] == '深') && (colorString[2] == '浅' || colorString[2] == '深'))
                {
                    //四个字符，两种颜色都有浅或深修饰符
                    colorlist.Add(colorString.Substring(0, 2));
                    // Example: "浅蓝深红" gives ["浅蓝","深红"].
                    colorlist.Add(colorString.Substring(2, 2));
                }
                else 
                {
                    var reg = new Regex("");
                    // "红黄相间" gives ["", "红","黄","相","间",""]. After the empty items are removed and
                    // the list is trimmed to two, the result is ["红","黄"].
                    colorlist = reg.Split(colorString).ToList(); //将字符切割成单个的字符数组,切割结果中最前面和最后面会多出一个空字符，需要去掉
                }
            }
            
            //去除切分结果为'' 的项
            colorlist.RemoveAll(p => p == "");

            //如果颜色出现3位以上，取前面两位
            if (colorlist.Count() == 0)
            {
                colorlist.Add("");
                colorlist.Add("");
            }
            else if (colorlist.Count() == 1)
            {
                colorlist.Add(colorlist[0]);
            }
            else
            {
                while (colorlist.Count>2)
                {
                    colorlist.RemoveAt(colorlist.Count() - 1);
                }
            }
            
            return colorlist;
        }

        /// <summary>
        /// 记录色参数处理
        /// 根据记录参数解析出颜色1,颜色2,主色1,辅色1
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public Fenbevia.StringPair RecordColorParse(Fenbevia.StringPair record)
        {
            Fenbevia.StringPair ret = new Fenbevia.StringPair();
            // Existing values of 颜色1, 颜色2, 主色1 and 辅色1 are kept; only the missing ones are filled
            // in from 颜色.
            ret += record;

            // Without a 颜色 key, the record passed in is returned itself rather than ret.
            if (!record.Keys.Contains("颜色")) //如果没有颜色参数
                return record;

            string color = record["颜色"];
            List<string> colorlist = ColorSplit(color);
            
            if (!ret.Keys.Contains("颜色1"))
            {
                ret.Add("颜色1", colorlist[0]);
            }

            if (!ret.Keys.Contains("颜色2"))
            {
                ret.Add("颜色2", colorlist[1]);
            }

            if (!ret.Keys.Contains("主色1"))
            {
                // May show the unknown-color prompt and throw. If the user continues, 主色1 is set
                // to an empty string.
                ret.Add("主色1", _color_to_aci(colorlist[0]));
            }

            if (!ret.Keys.Contains("辅色1"))
            {
                ret.Add("辅色1", _color_to_aci(colorlist[1]));
            }
            return ret;

        }
    }
}
