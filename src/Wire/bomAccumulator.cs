using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// One line of the bill of materials: the rows whose prime keys (编码, 名称, 线种, …) agree.
    /// A row without a number in 数量 counts as one; a row whose 数量 is 0, or whose prime keys
    /// are all empty, is not taken.
    /// </summary>
    public class bomAccumulator
    {
        private readonly List<string> _keys;
        private readonly StringTable _items = new StringTable();

        public bomAccumulator(List<string> primeKeys)
        {
            _keys = primeKeys ?? new List<string>();
        }

        /// <summary>Counted piece by piece (EA) instead of summed.</summary>
        public bool isDetail { get; set; }

        private static string Value(StringPair row, string key)
        {
            return row.ContainsKey(key) && row[key] != null ? row[key] : "";
        }

        private static double Quantity(StringPair row)
        {
            double value;
            return double.TryParse(Value(row, "数量"), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 1;
        }

        public bool AddItem(StringPair row)
        {
            double quantity;
            if (double.TryParse(Value(row, "数量"), NumberStyles.Float, CultureInfo.InvariantCulture, out quantity) && quantity == 0)
                return false;
            if (_items.Count == 0)
            {
                if (_keys.All(k => Value(row, k) == ""))
                    return false;
            }
            else if (!_keys.All(k => Value(row, k) == Value(_items[0], k)))
                return false;
            _items.Add(row);
            return true;
        }

        /// <summary>
        /// The first row with 数量 the number of rows, 用量 each row's quantity (joined by + when
        /// they differ) and 汇总 their sum, or the number of pieces for a detail line.
        /// </summary>
        public StringPair Accumulate()
        {
            StringPair line = new StringPair(_items[0]);
            List<string> each = _items.Select(p => Quantity(p).ToString(CultureInfo.InvariantCulture)).ToList();
            line["数量"] = _items.Count.ToString();
            line["用量"] = each.Distinct().Count() == 1 ? each[0] : string.Join("+", each);
            line["汇总"] = isDetail ? _items.Count.ToString() : _items.Sum(p => Quantity(p)).ToString(CultureInfo.InvariantCulture);
            return line;
        }
    }

    /// <summary>Works out a quantity written as arithmetic, such as "2*3"; other text gives "".</summary>
    public class CalculateExpression
    {
        public string Caculate(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression) || expression.Any(c => "0123456789.+-*/() ".IndexOf(c) < 0))
                return "";
            object value = new DataTable().Compute(expression, "");
            return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
