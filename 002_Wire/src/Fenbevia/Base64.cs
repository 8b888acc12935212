/*
 * Converts text to and from Base64 using a chosen code page, GB2312 by default or BIG5, and
 * exposes the four conversions to AutoLISP. Encoding first turns the string into bytes with the
 * code page and then into Base64, and decoding reverses those two steps. Each Lisp wrapper gathers
 * the text arguments it receives, uses only the first, hands it to the matching overload and
 * returns the resulting string to Lisp.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace Fenbevia
{
    public class Base64
    {
        /// <summary>
        /// Bytes come from the given code page, so the same text yields different Base64 under
        /// GB2312 and BIG5, and decoding must use the same code page to get the text back. If the
        /// conversion throws, the source text is returned unchanged.
        /// </summary>
        public static string EncodeBase64(System.Text.Encoding encode, string source)
        {
            byte[] bytes = encode.GetBytes(source);
            try
            {
                return Convert.ToBase64String(bytes);
            }
            catch
            {
                return source;
            }
        }
        /// <summary>
        /// 将文本进行Base64编码
        /// </summary>
        /// <param name="source">原始文本</param>
        /// <return>Base64编码之后的文本</return>
        public static string EncodeBase64(string source)
        {
            // Example: "A" is the single byte 0x41 in GB2312, which encodes to "QQ==".
            return EncodeBase64(System.Text.Encoding.GetEncoding("GB2312"), source);
        }
        public static string EncodeBase64Big5(string source)
        {
            return EncodeBase64(System.Text.Encoding.GetEncoding("BIG5"), source);
        }
        /// <summary>
        /// Convert.FromBase64String runs before the try, so input that is not valid Base64 throws
        /// FormatException to the caller. Only a failure of the code-page decoding falls back to
        /// returning the input unchanged.
        /// </summary>
        public static string DecodeBase64(System.Text.Encoding encode, string result)
        {
            string decode = "";
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }
        /// <summary>
        /// 将Base64编码之后的文本将其解码
        /// </summary>
        /// <param name="result">原始文本</param>
        /// <return>Base64解码之后的文本</return>
        public static string DecodeBase64(string result)
        {
            return DecodeBase64(System.Text.Encoding.GetEncoding("GB2312"), result);
        }
        public static string DecodeBase64Big5(string result)
        {
            return DecodeBase64(System.Text.Encoding.GetEncoding("BIG5"), result);
        }


        /// <summary>
        /// Registered as an AutoLISP function. Non-text arguments are skipped and only the first
        /// text argument is encoded. A call with no text argument makes strArr[0] throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        [LispFunction("wire:encode-base64-sharp")]
        public static object LispEncodeBase64(ResultBuffer resbuff)
        {
            List<string> strArr = new List<string>();
            if (resbuff != null)
            {
                ResultBufferEnumerator rbe = resbuff.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tv = rbe.Current;
                    if (tv.TypeCode == (int)LispDataType.Text)
                    {
                        strArr.Add(tv.Value.ToString());
                    }
                }
            }
            ResultBuffer outBuffer = new ResultBuffer();
            string retn = EncodeBase64(strArr[0]);
            return retn;
        }
        /// <summary>
        /// Same argument handling as LispEncodeBase64, but decodes the first text argument as
        /// GB2312 Base64, so invalid Base64 throws from DecodeBase64.
        /// </summary>
        [LispFunction("wire:decode-base64-sharp")]
        public static object LispDecodeBase64(ResultBuffer resbuff)
        {
            List<string> strArr = new List<string>();
            if (resbuff != null)
            {
                ResultBufferEnumerator rbe = resbuff.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tv = rbe.Current;
                    if (tv.TypeCode == (int)LispDataType.Text)
                    {
                        strArr.Add(tv.Value.ToString());
                    }
                }
            }
            ResultBuffer outBuffer = new ResultBuffer();
            string retn = DecodeBase64(strArr[0]);

            return retn;
        }

        /// <summary>
        /// BIG5 counterpart of LispEncodeBase64: the first text argument is encoded from its BIG5
        /// bytes.
        /// </summary>
        [LispFunction("wire:encode-base64-sharp-big5")]
        public static object LispEncodeBase64Big5(ResultBuffer resbuff)
        {
            List<string> strArr = new List<string>();//存储传进来的字符串链表
            if (resbuff != null)
            {
                ResultBufferEnumerator rbe = resbuff.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tv = rbe.Current;
                    if (tv.TypeCode == (int)LispDataType.Text)
                    {
                        strArr.Add(tv.Value.ToString());
                    }
                }
            }
            ResultBuffer outBuffer = new ResultBuffer();
            string retn = EncodeBase64Big5(strArr[0]);

            return retn;
        }
        /// <summary>
        /// BIG5 counterpart of LispDecodeBase64: the decoded bytes are read as BIG5 text.
        /// </summary>
        [LispFunction("wire:decode-base64-sharp-big5")]
        public static object LispDecodeBase64Big5(ResultBuffer resbuff)
        {
            List<string> strArr = new List<string>();//存储传进来的字符串链表
            if (resbuff != null)
            {
                ResultBufferEnumerator rbe = resbuff.GetEnumerator();
                while (rbe.MoveNext())
                {
                    TypedValue tv = rbe.Current;
                    if (tv.TypeCode == (int)LispDataType.Text)
                    {
                        strArr.Add(tv.Value.ToString());
                    }
                }
            }
            ResultBuffer outBuffer = new ResultBuffer();
            string retn = DecodeBase64Big5(strArr[0]);

            return retn;
        }
    }

}
