/*
 * Treats a string-to-string dictionary as one record and a list of such records as a table, and
 * adds operators for reading, filtering, projecting and joining them. StringPair's ^ operator is
 * the base the table operators build on: it reads a record's values in the order of a key list and
 * puts "" wherever a key is absent. StringTable uses it to keep rows that have every key, to
 * project rows onto keys without repeats, and to select rows matching given values. StringList
 * separately removes repeats from lists and gathers lists that share any string into groups.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenbevia
{
    /// <summary>
    /// <para>数据字典</para>
    /// <para>以命名值的字典络记录一个数据对象</para>
    /// </summary>
    public class StringPair : Dictionary<string, string>
    {
        /// <summary>
        /// <para>初始化</para>
        /// <para>通过两个字符串序列的对应关系向数据字典中添加命名值对</para>
        /// </summary>
        /// <param name="keys">命名值名称的字符串序列</param>
        /// <param name="values">命名值值的字符串序列</param>
        public StringPair(
            IEnumerable<string> keys,
            IEnumerable<string> values
            )
        {
            // Pairs the two sequences by position and stops at the end of the shorter one, so
            // extra keys or values are ignored; a repeated key makes Dictionary.Add throw.
            IEnumerator<string> eKey = keys.GetEnumerator();
            IEnumerator<string> eValue = values.GetEnumerator();

            while (eKey.MoveNext() && eValue.MoveNext())
            {
                this.Add(eKey.Current, eValue.Current);
            }
        }

        /// <summary>
        /// <para>初始化</para>
        /// <para>创建一个空数据字典</para>
        /// </summary>
        public StringPair() { }

        /// <summary>
        /// <para>初始化</para>
        /// <para>通过命名值序列初始化一个数据字典</para>
        /// </summary>
        /// <param name="dict">命名值序列</param>
        public StringPair(IEnumerable<KeyValuePair<string, string>> dict)
        {
            foreach (KeyValuePair<string, string> pair in dict)
            {
                this.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// 拉取数据
        /// </summary>
        /// <param name="pair">数据字典</param>
        /// <param name="keys">键名序列</param>
        /// <returns>以键名顺序，拉取出的值序列</returns>
        public static List<string> operator ^(
            StringPair pair,
            IEnumerable<string> keys)
        {
            List<string> values = new List<string>();

            foreach (string key in keys)
            {
                // An absent key yields "" rather than being skipped, so the result always has one
                // entry per key, aligned with the key order.
                if (pair.ContainsKey(key))
                {
                    values.Add(pair[key]);
                }
                else
                {
                    values.Add("");
                }
            }
            return values;
        }

        /// <summary>
        /// 拉取数据
        /// </summary>
        /// <param name="pair">数据字典</param>
        /// <param name="subKeys">键名序列</param>
        /// <returns>包含目数键值对的新数据字典</returns>
        public static StringPair operator *(
            StringPair pair,
            IEnumerable<string> subKeys)
        {
            IEnumerator<string> eKey = subKeys.GetEnumerator();
            StringPair subPair = new StringPair();

            while (eKey.MoveNext())
            {
                // Keys the record lacks are left out, so the sub-record can hold fewer entries
                // than subKeys names.
                if (pair.Keys.Contains(eKey.Current))
                {
                    subPair.Add(eKey.Current, pair[eKey.Current]);
                }
            }

            return subPair;
        }

        /// <summary>
        /// 数据合并
        /// </summary>
        /// <param name="pair">数据字典</param>
        /// <param name="target">目数据字典</param>
        /// <returns>合并后的数据字典</returns>
        public static StringPair operator +(
            StringPair pair,
            StringPair target)
        {
            // Union compares whole key-value pairs, so the same key with two different values
            // survives both and the value from pair is kept; identical pairs collapse to one.
            Dictionary<string, string> dict = pair.Union(target)
                .GroupBy(p => p.Key)
                .ToDictionary(g => g.Key, g => g.First().Value);

            // Builds a fresh record, so neither operand is changed by the merge.
            StringPair newPair = new StringPair(dict);

            return newPair;
        }
    }

    /// <summary>
    /// <para>字符串列表方法</para>
    /// </summary>
    public class StringList
    {
        /// <summary>
        /// <para>字符串列表去重</para>
        /// </summary>
        /// <param name="strlist">字符串列表</param>
        /// <returns>去重后的字符串列表</returns>
        public static List<string> Uniq(List<string> strlist)
        {
            // Keeps the first occurrence of each string in its original order, for example [b, a,
            // b] gives [b, a].
            List<string> uniqlist = new List<string>();

            foreach (string str in strlist)
            {
                if (!uniqlist.Contains(str))
                {
                    uniqlist.Add(str);
                }
            }
            return uniqlist;
        }

        /// <summary>
        /// <para>滚动拼接字符串列表</para>
        /// </summary>
        /// <param name="source">字符串列表的列表</param>
        /// <returns>滚动拼接后的字符串列表的列表</returns>
        public static List<List<string>> RollMerge(List<List<string>> source)
        {
            // Consumes source: every inner list is removed from it, so the caller's list is empty
            // afterwards.
            List<List<string>> dest = new List<List<string>>();

            while (source.Count > 0)
            {
                // The first list is the seed of a new group, and AddRange below writes into this
                // same list object before it is replaced by a deduplicated copy.
                List<string> strlist = source.First();
                source.Remove(strlist);

                int i = 0;

                while (source.Count > i)
                {
                    List<string> mergelist = new List<string>();
                    mergelist.AddRange(strlist);
                    mergelist.AddRange(source[i]);

                    // The merged unique count falls below the sum of the two unique counts only
                    // when the lists share at least one string, e.g. [a, b] and [b, c] give 3 < 2
                    // + 2.
                    if (Uniq(mergelist).Count < Uniq(strlist).Count + Uniq(source[i]).Count)
                    {
                        strlist.AddRange(source[i]);
                        strlist = Uniq(strlist);
                        source.Remove(source[i]);
                        // The scan restarts from the beginning because strings just absorbed may
                        // now link the group to lists already passed over. For [a, b], [c], [b,
                        // c]: [c] is skipped, [b, c] joins to give [a, b, c], and the restart then
                        // absorbs [c], leaving one group.
                        i = 0;
                    }
                    else
                    {
                        i++;
                    }

                    mergelist.Clear();
                }

                // A seed that never merged is added as it was, so its own repeats are kept; only
                // merged groups are deduplicated.
                dest.Add(strlist);
            }

            return dest;
        }
    }

    /// <summary>
    /// <para>字符串表类</para>
    /// <para>是一个StringPair的列表</para>
    /// <para>用于存储数据字典数据到的二维数据表</para>
    /// </summary>
    public class StringTable : List<StringPair>
    {
        /// <summary>
        /// 以字典形式的二维数据初始化数据表
        /// </summary>
        /// <param name="table">以字典形式描述的二维数据表</param>
        public StringTable(List<Dictionary<string, string>> table)
        {
            // Each dictionary is copied into a new StringPair, whereas the next constructor adds
            // the given records themselves.
            foreach (Dictionary<string, string> pair in table)
            {
                this.Add(new StringPair(pair));
            }
        }

        /// <summary>
        /// 以字符串字典列表形式的二维数据初始化数据表
        /// </summary>
        /// <param name="table">以字符串字典列表形式的二维数据表</param>
        public StringTable(List<StringPair> table)
        {
            foreach (StringPair pair in table)
            {
                this.Add(pair);
            }
        }

        /// <summary>
        /// <para>初始化</para>
        /// <para>创建一个空的数据表</para>
        /// </summary>
        public StringTable() { }

        /// <summary>
        /// 拉链
        /// </summary>
        /// <param name="table">原表</param>
        /// <param name="keys">数据名</param>
        /// <returns>拉链成功的数据表</returns>
        public static StringTable operator ^(
            StringTable table,
            List<string> keys)
        {
            StringTable newTable = new StringTable();
            List<string> values;
            foreach (StringPair pair in table)
            {
                // Removing "" drops only one entry, but any single "" already makes the count fall
                // short, so a row is kept only when every key is present with a non-empty value.
                values = pair ^ keys;
                values.Remove("");
                if (values.Count == keys.Count)
                {
                    newTable.Add(pair);
                }
            }
            return newTable;
        }

        /// <summary>
        /// 组合
        /// </summary>
        /// <param name="table">原表</param>
        /// <param name="keys">数据名</param>
        /// <returns>组合后的数据表</returns>
        public static StringTable operator /(
            StringTable table,
            List<string> keys)
        {
            StringTable newTable = new StringTable();
            List<string> values;
            foreach (StringPair pair in table)
            {
                values = pair ^ keys;
                values.Remove("");
                // The second test uses the selection operator to check that no row already in the
                // result has these same values, so each combination appears once, in the order it
                // first occurs. Rows holding only part of the keys, or an empty value, are
                // dropped.
                if (values.Count == keys.Count
                    && (newTable ^ new StringPair(keys, values)).Count == 0)
                {
                    newTable.Add(
                        new StringPair(keys, values)
                        );
                }
            }
            return newTable;
        }

        /// <summary>
        /// 选择
        /// </summary>
        /// <param name="table">原表</param>
        /// <param name="subPair">数据字典</param>
        /// <returns>选择后的数据表</returns>
        public static StringTable operator ^(
            StringTable table,
            StringPair subPair)
        {
            StringTable newTable = new StringTable();

            // A Dictionary enumerates Keys and Values in the same order, so values[i] is the
            // wanted value for keys[i].
            List<string> keys = subPair.Keys.ToList();
            List<string> values = subPair.Values.ToList();
            List<string> vals;
            bool matched;

            foreach (StringPair pair in table)
            {
                // A key the row lacks reads as "", so it matches only when the wanted value is
                // itself ""; an empty subPair matches every row.
                vals = pair ^ keys;
                matched = true;

                for (int i = 0; i < vals.Count; i++)
                {
                    matched &= (vals[i] == values[i]);
                }

                if (matched)
                {
                    newTable.Add(pair);
                }
            }

            return newTable;
        }

        /// <summary>
        /// 选择: the rows that match subPair, as operator ^ gives them.
        /// </summary>
        public StringTable findByStringPair(StringPair subPair)
        {
            return this ^ subPair;
        }

        /// <summary>
        /// 表的拼接
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="other">目数据表</param>
        /// <returns>拼接后的数据表</returns>
        public static StringTable operator +(
            StringTable table,
            StringTable other)
        {
            StringTable newtable = new StringTable();

            StringPair pair;

            // Rows are added by reference, not copied, so the result shares its records with both
            // operands, and the first table's rows come first.
            foreach (StringPair apair in table)
            {
                pair = apair;
                newtable.Add(pair);
            }

            foreach (StringPair apair in other)
            {
                pair = apair;
                newtable.Add(pair);
            }

            return newtable;
        }
    }
}
