/*
 * Holds the sheets to export; Sheet stays null until the first AddSheet creates the list.
 */
using System.Collections.Generic;

namespace Fenbevia
{
   public class XlsModel
    {
       public List<XlsSheet> Sheet{ get; set; }

       public void AddSheet(XlsSheet sheet)
       {
           if (Sheet == null)
           {
               Sheet = new List<XlsSheet>();
           }

           Sheet.Add(sheet);
       }
    }
}
