/*
 * Computes an MD5 digest of text and exposes it to AutoLISP as a hex string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

namespace Fenbevia
{
   public class MD5_encoder
    {
       public static string EncodeMD5(string source)
       {
           // The bytes come from Encoding.Default, so the digest of non-ASCII text depends on
           // which encoding that is.
           byte[] sor = Encoding.Default.GetBytes(source);
           MD5 md5 = new MD5CryptoServiceProvider();
           byte[] result = md5.ComputeHash(sor);
           // BitConverter.ToString writes each byte as two uppercase hex digits joined by hyphens,
           // so 0x0A, 0xFF gives "0A-FF". The 16-byte digest therefore gives 47 characters.
           return BitConverter.ToString(result);
       }

       /// <summary>
       /// Uses only the first text argument and strips the hyphens, so Lisp receives 32 hex digits.
       /// </summary>
       [LispFunction("wire:encode-MD5-sharp")]
       public static object LispEncodeBase64(ResultBuffer resbuff)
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
           string retn = EncodeMD5(strArr[0]).Replace("-", "");
           return retn;
       }
    }
}
