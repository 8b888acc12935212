/*
 * Converts wire color strings between English codes and Chinese names and resolves them to ACI
 * color values, using one StringTable whose rows carry the 英文代号, 中文 and ACI色码值 columns. ColorSplit
 * is the shared step: it cuts a color string into exactly two parts, by separator, by capital
 * letters or by Chinese shade markers. The translation methods and RecordColorParse all work on
 * those two parts. Each of the three lookup dictionaries is built from the table on first use and
 * then kept, so rows changed after that first call are not seen by that lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 颜色类
    /// 能从table中查出aci，颜色拆分，中英文相互转换,颜色解析
    /// </summary>
    /// <remarks></remarks>
    public class WireColor
    {
        /// <summary>
        /// Source rows for every lookup; each row is read through the 英文代号, 中文 and ACI色码值 keys.
        /// </summary>
        public StringTable colorDict;
        /// <summary>
        /// Maps both Chinese names and English codes to an ACI value; stays null until
        /// _color_to_aci first runs.
        /// </summary>
        private Dictionary<string, string> aciDict;
        private Dictionary<string, string> ecDict;
        private Dictionary<string, string> ceDict;

        public WireColor(StringTable refDict)
        {
            this.colorDict = refDict;
        }

        /// <summary>
        /// Builds ecDict once, keeping the first row when an English code repeats. Returns the
        /// Chinese name, or the input unchanged when the code is not in the table.
        /// </summary>
        private string _english_to_chinese(string color)
        {
            if (ecDict == null)
            {
                ecDict = new Dictionary<string, string>();

                foreach (StringPair pair in colorDict)
                {
                    if (!ecDict.Keys.Contains(pair["英文代号"]))
                    {
                        ecDict.Add(pair["英文代号"], pair["中文"]);
                    }
                }
            }

            if (ecDict.Keys.Contains(color))
            {
                return ecDict[color];
            }
            else
            {
                return color;
            }
        }

        /// <summary>
        /// Translates a two-part English color string to Chinese. Because ColorSplit always yields
        /// two parts, the result is either both translated parts joined by the detected separator
        /// or, when they are equal, just one, e.g. "R/R" returns only the translation of "R".
        /// </summary>
        public string ecColorTrans(string colorString)
        {
            // Stays empty for capital-split input such as "RW", so its two names come back joined
            // directly.
            string sp = "";

            if (System.Text.RegularExpressions.Regex.IsMatch(colorString, "[a-zA-Z]/[a-zA-Z]"))
            {
                sp = "/";
            }

            // Checked after the slash test, so a string matching both patterns gets '-'.
            if (System.Text.RegularExpressions.Regex.IsMatch(colorString, "[a-zA-Z]-[a-zA-Z]"))
            {
                sp = "-";
            }

            List<string> temp = ColorSplit(colorString);

            temp = temp.Select(p => _english_to_chinese(p)).ToList();

            if (temp.Count() >= 2)
            {
                if (temp[0] != temp[1])
                {
                    return temp[0] + sp + temp[1];
                }
                else
                {
                    return temp[0];
                }
            }
            else
            {
                return temp[0];
            }
        }

        /// <summary>
        /// Reverse of _english_to_chinese: the first row wins for a repeated Chinese name, and
        /// unknown names pass through unchanged.
        /// </summary>
        private string _chinese_to_english(string color)
        {
            if (ceDict == null)
            {
                ceDict = new Dictionary<string, string>();

                foreach (StringPair pair in colorDict)
                {
                    if (!ceDict.Keys.Contains(pair["中文"]))
                    {
                        ceDict.Add(pair["中文"], pair["英文代号"]);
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
        {
            string sp = "";

            // Any character on each side counts here because Chinese names are not letters; as in
            // ecColorTrans, '-' wins over '/' when both appear.
            if (System.Text.RegularExpressions.Regex.IsMatch(colorString, "./."))
            {
                sp = "/";
            }

            if (System.Text.RegularExpressions.Regex.IsMatch(colorString, ".-."))
            {
                sp = "-";
            }

            List<String> temp = ColorSplit(colorString);

            temp = temp.Select(p => _chinese_to_english(p)).ToList();

            if (temp.Count() >= 2)
            {
                if (temp[0] != temp[1])
                {
                    return temp[0] + sp + temp[1];
                }
                else
                {
                    return temp[0];
                }
            }
            else
            {
                return temp[0];
            }
        }

        /// <summary>
        /// Looks up the ACI value for a color given either as a Chinese name or as an English code.
        /// </summary>
        private string _color_to_aci(string color)
        {
            string outs = "";

            if (aciDict == null)
            {
                aciDict = new Dictionary<string, string>();

                foreach (StringPair pair in colorDict)
                {
                    // Within each row the Chinese name is registered before the English code, and
                    // the first row to claim a key keeps it, so a code equal to an earlier row's
                    // name maps to that earlier row's value.
                    if (!aciDict.Keys.Contains(pair["中文"]))
                    {
                        aciDict.Add(pair["中文"], pair["ACI色码值"]);
                    }

                    if (!aciDict.Keys.Contains(pair["英文代号"]))
                    {
                        aciDict.Add(pair["英文代号"], pair["ACI色码值"]);
                    }
                }
            }

            if (aciDict.Keys.Contains(color))
            {
                outs = aciDict[color];
            }
            else
            {
                // For an unknown color the user chooses: OK returns an empty ACI value and drawing
                // goes on, Cancel throws, and the exception leaves RecordColorParse uncaught.
                DialogResult dr = System.Windows.Forms.MessageBox.Show("颜色\"" + color + "\"在索引表中不存在,是否继续？", "提醒", MessageBoxButtons.OKCancel);

                if (dr != DialogResult.OK)
                {
                    throw new Exception("颜色不存在,请完善颜色对照表！");
                }
            }

            return outs;
        }

        /// <summary>
        /// Splits at each capital letter: "RedWhite" gives "Red" and "White", and "RW" gives "R"
        /// and "W". Lowercase letters extend the current part, so a leading lowercase run as in
        /// "rW" becomes its own part. Any character that is not an ASCII letter throws.
        /// </summary>
        private static List<string> _cap_color_split(string colorString)
        {
            List<string> colorliststring = new List<string>();
            List<char> cl = new List<char>();
            List<char> xl = new List<char>();

            string cap = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string min = "abcdefghijklmnopqrstuvwxyz";

            foreach (char ccc in cap)
            {
                cl.Add(ccc);
            }

            foreach (char ccc in min)
            {
                xl.Add(ccc);
            }

            string forcolor = "";

            foreach (var j in colorString)
            {
                if (cl.Contains(j))
                {
                    // A capital closes the part collected so far; at the first character that part
                    // is empty and is removed after the loop.
                    colorliststring.Add(forcolor);
                    forcolor = "";
                    forcolor = forcolor + j;
                }
                else if (xl.Contains(j))
                {
                    forcolor = forcolor + j;
                }
                else
                {
                    throw new Exception("输入的颜色: " + colorString + "并非全由字符组成，请检查。");
                }
            }

            colorliststring.Add(forcolor);
            colorliststring.RemoveAll(p => new[] { "" }.Contains(p));
            return colorliststring;
        }

        /// <summary>
        /// Same letter-only check as _cap_color_split but with no cutting: the whole string becomes
        /// one part, which ColorSplit then duplicates. An empty input returns an empty list.
        /// </summary>
        private static List<String> _cap_color_split_melnedex(String colorString)
        {
            List<string> colorliststring = new List<string>();
            List<char> cl = new List<char>();
            List<char> xl = new List<char>();

            string cap = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string min = "abcdefghijklmnopqrstuvwxyz";

            foreach (char ccc in cap)
            {
                cl.Add(ccc);
            }

            foreach (char ccc in min)
            {
                xl.Add(ccc);
            }

            string forcolor = "";

            foreach (var j in colorString)
            {
                if (cl.Contains(j) || xl.Contains(j))
                {
                    forcolor = forcolor + j;
                }
                else
                {
                    throw new Exception("输入的颜色: " + colorString + "并非全由字符组成，请检查。");
                }
            }

            colorliststring.Add(forcolor);
            colorliststring.RemoveAll(p => new[] { "" }.Contains(p));
            return colorliststring;
        }

        /// <summary>
        /// Always returns exactly two strings. A '/' anywhere splits on '/'; otherwise a '-' splits
        /// on '-'. Otherwise any ASCII letter sends the whole string to a letter splitter, which
        /// throws if any other character is present. Everything else is handled as Chinese
        /// characters.
        /// </summary>
        public static List<string> ColorSplit(string colorString)
        {
            List<string> colorliststring = new List<string>();

            String company = CallLisp.GetCompanyCode();

            if (Regex.IsMatch(colorString, ".*/.*"))
            {
                colorliststring = Regex.Split(colorString, "/").ToList();
            }
            else if (Regex.IsMatch(colorString, ".*-.*"))
            {
                colorliststring = Regex.Split(colorString, "-").ToList();
            }
            else if (Regex.IsMatch(colorString, "[a-zA-Z]+"))
            {
                // The company code picks the letter handling: code "15" keeps the whole letter
                // string as one color, and every other code splits at capitals.
                if (company == "15")
                {
                    colorliststring = _cap_color_split_melnedex(colorString); 
                }
                else
                {
                    colorliststring = _cap_color_split(colorString);
                }
            }
            else
            {
                if (colorString.Length >= 2)
                {
                    if (colorString.Length == 2)
                    {
                        // A two-character name holding a shade marker is one color, e.g. 浅蓝, which
                        // is later duplicated to fill both slots; without a marker each character
                        // is a color.
                        if (colorString.IndexOf("浅") != -1 || colorString.IndexOf("深") != -1)
                        {
                            colorliststring.Add(colorString);
                        }
                        else
                        {
                            // Splitting on an empty pattern yields one entry per character plus
                            // empty entries at the ends, which the RemoveAll below drops.
                            colorliststring = Regex.Split(colorString, "").ToList();
                        }
                    }
                    else if (colorString.Length == 3)
                    {
                        // Three characters with a shade marker split as two plus one when the
                        // shade pair comes first, otherwise as one plus two.
                        if (colorString.IndexOf("浅") != -1 || colorString.IndexOf("深") != -1)
                        {
                            // E.g. 浅蓝白 gives 浅蓝 and 白, while 红浅蓝 gives 红 and 浅蓝.
                            int cut = (colorString[0] == '浅' || colorString[0] == '深') ? 2 : 1;
                            colorliststring.Add(colorString.Substring(0, cut));
                            colorliststring.Add(colorString.Substring(cut));
                        }
                        else
                        {
                            colorliststring = Regex.Split(colorString, "").ToList();
                        }
                    }
                    else
                    {
                        // Four characters form two shaded colors only when positions 0 and 2 both
                        // hold a marker, e.g. 浅蓝深绿 gives 浅蓝 and 深绿. Any other longer string is
                        // split per character and keeps only its first two characters after the
                        // trimming below.
                        if (colorString.Length == 4 && (colorString[0] == '浅' || colorString[0] == '深') && (colorString[2] == '浅' || colorString[2] == '深'))
                        {
                            colorliststring.Add(colorString.Substring(0, 2));
                            colorliststring.Add(colorString.Substring(2, 2));
                        }
                        else
                        {
                            colorliststring = Regex.Split(colorString, "").ToList();
                        }
                    }
                }
                else
                {
                    // A one-character string fills both slots itself. For an empty string the two
                    // empties are removed and then restored as two empties below.
                    colorliststring.Add(colorString);
                    colorliststring.Add(colorString);
                }
            }

            // Normalizes to two parts. Empties are dropped, so "R/" first gives only R. A lone
            // part is then duplicated, so "R/" ends as R, R. Parts past the second are cut, so
            // "R/W/B" ends as R, W.
            colorliststring.RemoveAll(p => p == "");

            if (colorliststring.Count() == 0)
            {
                colorliststring.Add("");
                colorliststring.Add("");
            }

            if (colorliststring.Count() == 1)
            {
                colorliststring.Add(colorliststring[0]);
            }

            while (colorliststring.Count() > 2)
            {
                colorliststring.RemoveAt(colorliststring.Count() - 1);
            }

            return colorliststring;
        }

        /// <summary>
        /// Adds 颜色1 and 颜色2 (the two split parts) and 主色1 and 辅色1 (their ACI values) to a copy of
        /// the record, leaving any of those keys that already exist untouched. A record without 颜色
        /// is returned as the same object, not the copy.
        /// </summary>
        public StringPair RecordColorParse(StringPair record)
        {
            StringPair p = new StringPair();
            p += record;

            if (!record.Keys.Contains("颜色"))
            {
                return record;
            }

            String cl = record["颜色"];

            List<String> vcl = ColorSplit(cl);

            if (!p.Keys.Contains("颜色1"))
            {
                p.Add("颜色1", vcl[0]);
            }

            if (!p.Keys.Contains("颜色2"))
            {
                p.Add("颜色2", vcl[1]);
            }

            // ACI lookups run only for missing keys, so a slot that is already filled never
            // triggers the unknown-color prompt.
            if (!p.Keys.Contains("主色1"))
            {
                p.Add("主色1", _color_to_aci(vcl[0]));
            }

            if (!p.Keys.Contains("辅色1"))
            {
                p.Add("辅色1", _color_to_aci(vcl[1]));
            }

            return p;
        }
    }
}
