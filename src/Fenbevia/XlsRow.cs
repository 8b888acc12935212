/*
 * Holds one table row: its cells in order and whether ToFile gives it the header style.
 */
using System.Collections.Generic;

namespace Fenbevia
{
   public class XlsRow
    {
       /// <summary>
       /// 行号
       /// </summary>
       public string RowNum { get; set; }

       /// <summary>
       /// 是否表头
       /// </summary>
       public bool IsHead { get; set; }

       /// <summary>
       /// 添加列
       /// </summary>
       /// <param name="cl">列</param>
       public void AddCL(XlsColume cl)
       {
           // Columes stays null until the first AddCL, and ToFile reads Columes.Count for every
           // row, so each row needs at least one cell before export.
           if (Columes == null)
           {
               Columes = new List<XlsColume>();
           }
           Columes.Add(cl);
       }
       /// <summary>
       /// 添加列
       /// </summary>
       /// <param name="cls">列链表</param>
       public void AddCL(List<XlsColume> cls)
       {
           if (Columes == null)
           {
               Columes = new List<XlsColume>();
           }
           Columes.AddRange(cls);
       }


       public List<XlsColume> Columes { get; set; }
       /// <summary>
       /// Leaves IsHead false, so ToFile gives the row the plain style.
       /// </summary>
       public XlsRow()
       {
           ;
       }
       public XlsRow(bool ishead)
       {
           IsHead = ishead;
       }
    }
}
