/*
 * Converts strings to and from Base64 through a chosen text encoding, with GB2312 and Big5
 * shortcuts, and exposes four of these conversions to AutoLISP. Encoding turns the string into
 * bytes with the given encoding and then Base64-encodes the bytes; decoding reverses both steps.
 * The same encoding must therefore be used on both sides, or non-ASCII text comes back as
 * different characters. Each Lisp entry point collects the Text values from its argument buffer,
 * skips other types, converts only the first string and returns the result to Lisp as a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

namespace Fenbevia
{
    /// <summary>
    /// Base64加密解密
    /// </summary>
    public class Base64
    {
        /// <summary>
        /// 指定加密算法，将字符串加密为Base64码
        /// </summary>
        /// <param name="encode">加密采用的编码方式</param>
        /// <param name="source">待加密的明文</param>
        /// <returns></returns>
        public static string EncodeBase64(Encoding encode, string source)
        {
            // GetBytes runs outside the try, so a null source throws to the caller instead of
            // reaching the fallback.
            byte[] bytes = encode.GetBytes(source);
            string str;
            try
            {
                // Example with GB2312: "AB" becomes the bytes 41 42, which encode as QUI=.
                str = Convert.ToBase64String(bytes);
            }
            catch
            {
                // On failure the input is returned unchanged, so the result alone does not show
                // whether conversion happened.
                str = source;
            }
            return str;
        }

        /// <summary>
        /// 指定GB2312编码，加密某字符,加密为Base64 
        /// </summary>
        /// <param name="source">待加密的明文</param>
        /// <returns></returns>
        public static string EncodeBase64(string source)
        {
            // GB2312 is the encoding used by the unsuffixed overloads and by the two Lisp
            // functions without the big5 suffix.
            return EncodeBase64(Encoding.GetEncoding("GB2312"), source);
        }


        /// <summary>
        /// 指定Big5编码，加密某字符，加密为Base64 
        /// </summary>
        /// <param name="source">待加密的明文</param>
        /// <returns></returns>
        public static string EncodeBase64Big5(string source)
        {
            return EncodeBase64(Encoding.GetEncoding("BIG5"), source);
        }



        /// <summary>
        /// 将Base64加密后的数据按照指定的编码解密
        /// </summary>
        /// <param name="encode">解密采用的编码方式，注意和加密时采用的方式一致</param>
        /// <param name="result">待解密的密文</param>
        /// <returns></returns>
        public static string DecodeBase64(Encoding encode, string result)
        {
            string decode = "";
            // FromBase64String sits outside the try. Text that is not valid Base64, such as a
            // length that is not a multiple of four, throws FormatException to the caller rather
            // than being returned unchanged.
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encode.GetString(bytes);
            }
            catch
            {
                // This fallback returns the Base64 text itself, not decoded text.
                decode = result;
            }
            return decode;
        }

        /// <summary>
        /// 指定GB2312编码方式，将Base64加密后的数据解密
        /// </summary>
        /// <param name="result">待解密的密文</param>
        /// <returns></returns>
        public static string DecodeBase64(string result)
        {
            return DecodeBase64(Encoding.GetEncoding("GB2312"), result);
        }


        /// <summary>
        /// 指定Big5编码方式，将Base64加密后的数据解密
        /// </summary>
        /// <param name="result">待解密的密文</param>
        /// <returns></returns>
        public static string DecodeBase64Big5(string result)
        {
            return DecodeBase64(Encoding.GetEncoding("BIG5"), result);
        }

        /// <summary>
        /// Lisp函数:按GB2312编码将第一个字符串参数加密为Base64
        /// </summary>
        [LispFunction("wire:encode-base64-sharp")]
        public static object LispEncodeBase64(ResultBuffer resbuff)
        {
            // Only Text items are kept. Numbers, points and other Lisp values in the call are
            // skipped without error.
            List<string> strList = new List<string>();
            if (resbuff != null)
            {
                foreach (TypedValue tmpbuf in resbuff)
                {
                    switch ((LispDataType)tmpbuf.TypeCode)
                    {
                        case LispDataType.Text:
                            strList.Add(tmpbuf.Value.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }
          
            ResultBuffer buffer = new ResultBuffer();
            // Only the first string is used. A null buffer or a call with no string arguments
            // leaves strList empty, and strList[0] then throws ArgumentOutOfRangeException.
            string str_re = EncodeBase64(strList[0]);
            return str_re;

        }

        /// <summary>
        /// Lisp函数:按GB2312编码将第一个字符串参数从Base64解密
        /// </summary>
        [LispFunction("wire:decode-base64-sharp")]
        public static object LispDecodeBase64(ResultBuffer resbuff)
        {
            // Same argument scan as the encoder: the first Text value is decoded and any later
            // ones are ignored.
            List<string> strList = new List<string>();
            if (resbuff != null)
            {
                foreach (TypedValue tmpbuf in resbuff)
                {
                    switch ((LispDataType)tmpbuf.TypeCode)
                    {
                        case LispDataType.Text:
                            strList.Add(tmpbuf.Value.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }

            ResultBuffer buffer = new ResultBuffer();
            // Decodes with GB2312, matching wire:encode-base64-sharp, so strings round-trip
            // between the two Lisp functions.
            string str_re = DecodeBase64(strList[0]);
            return str_re;

        }
        /// <summary>
        /// Lisp函数:按Big5编码将第一个字符串参数加密为Base64
        /// </summary>
        [LispFunction("wire:encode-base64-sharp-big5")]
        public static object LispEncodeBase64Big5(ResultBuffer resbuff)
        {
            // Big5 variant with the same argument scan and the same empty-argument behaviour; only
            // the encoding differs.
            List<string> strList = new List<string>();
            if (resbuff != null)
            {
                foreach (TypedValue tmpbuf in resbuff)
                {
                    switch ((LispDataType)tmpbuf.TypeCode)
                    {
                        case LispDataType.Text:
                            strList.Add(tmpbuf.Value.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }

            ResultBuffer buffer = new ResultBuffer();
            string str_re = EncodeBase64Big5(strList[0]);
            return str_re;

        }

        /// <summary>
        /// Lisp函数:按Big5编码将第一个字符串参数从Base64解密
        /// </summary>
        [LispFunction("wire:decode-base64-sharp-big5")]
        public static object LispDecodeBase64Big5(ResultBuffer resbuff)
        {
            List<string> strList = new List<string>();
            if (resbuff != null)
            {
                foreach (TypedValue tmpbuf in resbuff)
                {
                    switch ((LispDataType)tmpbuf.TypeCode)
                    {
                        case LispDataType.Text:
                            strList.Add(tmpbuf.Value.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }

            ResultBuffer buffer = new ResultBuffer();
            // Must be paired with wire:encode-base64-sharp-big5. Decoding output of the GB2312
            // encoder with Big5 gives different characters for non-ASCII input.
            string str_re = DecodeBase64Big5(strList[0]);
            return str_re;

        }
    }
}
