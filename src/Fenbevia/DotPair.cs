/*
 * A dictionary with a fallback value, filled from parallel key and value arrays. The ^ operator
 * maps a list of keys to their values in order and puts the fallback in place of any missing key.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenbevia
{
    /// <summary>
    /// 带默认值的字典，用^运算符按键列表取值，键不存在时取默认值
    /// </summary>
    public class DotPair<K, V> : Dictionary<K, V>
    {
        private V _fall_back;

        public DotPair(K[] keys, V[] values, V fall_back)
        {
            this._fall_back = fall_back;
            // Pairs entries only up to the shorter array: 3 keys and 2 values add 2 entries. A
            // repeated key makes Add throw ArgumentException.
            for (int i = keys.Count() < values.Count() ? keys.Count() : values.Count(), j = 0; j < i; j++)
            {
                this.Add(keys[j], values[j]);
            }
        }

        public static List<V> operator ^(DotPair<K,V> pair, List<K> keys)
        {
            List<V> result = new List<V>();
            foreach (K key in keys)
            {
                if (pair.ContainsKey(key))
                {
                    result.Add(pair[key]);
                }
                else
                {
                    result.Add(pair._fall_back);
                }
            }
            return result;
        }
    }

}
