using System;
using System.Collections.Generic;
using System.Text;

namespace Fenbevia
{
    /// <summary>
    /// Code 128 条码：Encoded_Value 为条码的模块串，'1' 为条、'0' 为空，依次为起始符、数据、校验符（模 103）和终止符。
    /// Code 128 barcode of a text: Encoded_Value is its modules, '1' a bar and '0' a space, for the
    /// start character, the data, the modulo-103 check character and the stop character.
    /// </summary>
    public class Code128
    {
        // Bar and space widths of the symbols 0..102, Start A/B/C (103..105) and Stop (106).
        private static readonly string[] Widths = {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112" };

        private const int CodeC = 99, CodeB = 100, CodeA = 101, StartA = 103, Stop = 106;

        public Code128(string input)
        {
            List<int> values = Values(input);
            int check = values[0];
            for (int i = 1; i < values.Count; i++)
            {
                check += i * values[i];
            }
            values.Add(check % 103);
            values.Add(Stop);
            StringBuilder modules = new StringBuilder();
            foreach (int value in values)
            {
                string widths = Widths[value];
                for (int k = 0; k < widths.Length; k++)
                {
                    modules.Append(k % 2 == 0 ? '1' : '0', widths[k] - '0');
                }
            }
            Encoded_Value = modules.ToString();
        }

        /// <summary>条码模块串 The modules of the barcode, '1' a bar and '0' a space.</summary>
        public string Encoded_Value { get; private set; }

        // The symbol values from the start character on: digit runs of four or more (or a text of
        // two digits) in code set C, control characters in A, the rest in B.
        private static List<int> Values(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("Code 128 needs a text.");
            }
            List<int> values = new List<int>();
            char set = ' ';
            int i = 0;
            while (i < input.Length)
            {
                int run = 0;
                while (i + run < input.Length && input[i + run] >= '0' && input[i + run] <= '9')
                {
                    run++;
                }
                if (run >= 4 || (run == 2 && input.Length == 2))
                {
                    Switch(values, ref set, 'C');
                    for (int end = i + run - run % 2; i < end; i += 2)
                    {
                        values.Add((input[i] - '0') * 10 + input[i + 1] - '0');
                    }
                    continue;
                }
                char c = input[i];
                if (c > 127)
                {
                    throw new ArgumentException("Code 128 cannot encode '" + c + "'.");
                }
                char need = c < 32 ? 'A' : c >= 96 ? 'B' : set == 'A' ? 'A' : 'B';
                Switch(values, ref set, need);
                values.Add(need == 'A' && c < 32 ? c + 64 : c - 32);
                i++;
            }
            return values;
        }

        private static void Switch(List<int> values, ref char set, char to)
        {
            if (set == to)
            {
                return;
            }
            values.Add(set == ' ' ? StartA + to - 'A' : to == 'A' ? CodeA : to == 'B' ? CodeB : CodeC);
            set = to;
        }
    }
}
