/*
 * Holds the ordered rows of one sheet; ToFile writes them top to bottom from row 0.
 */
using System.Collections.Generic;

namespace Fenbevia
{
   public class XlsSheet
    {
       //工作簿名称
       public string Name { get; set; }

       public List<XlsRow> Rows = new List<XlsRow>();
       public void AddRow(XlsRow row)
       {
           if (Rows == null)
           {
               Rows = new List<XlsRow>();
           }
           Rows.Add(row);
       }
    }
}
