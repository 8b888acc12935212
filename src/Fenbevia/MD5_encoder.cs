/*
 * Computes an MD5 hash of a string and exposes it to AutoLISP as wire:encode-MD5-sharp. The string
 * becomes bytes through Encoding.Default, is hashed, and is formatted by BitConverter as
 * hyphen-separated uppercase hex. The Lisp entry point then strips the hyphens, leaving 32 hex
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

namespace Fenbevia
{
    public class MD5_encoder
    {
        // Convert the input string to a byte array and compute the hash.
        public static string EncodeMD5(string source)
        {
            byte[] md5 = Encoding.Default.GetBytes(source); 

            System.Security.Cryptography.MD5 md5Hasher =
                        new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] data = md5Hasher.ComputeHash(md5);
            // Encoding.Default depends on the runtime and the system code page, so the same
            // non-ASCII text can hash differently on another machine.
            return BitConverter.ToString(data);
        }

        /// <summary>
        /// Lisp函数:计算第一个字符串参数的MD5值（不含分隔符）
        /// </summary>
        [LispFunction("wire:encode-MD5-sharp")]
        public static object LispEncodeBase64(ResultBuffer resbuff)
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
            // Only the first Text argument is hashed. With none, strList[0] throws
            // ArgumentOutOfRangeException.
            string str_re = EncodeMD5(strList[0]).Replace("-","");
            return str_re;

        }
    }
}
