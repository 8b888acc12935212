/*
 * Holds one table cell: its text and the number of columns it spans, which ToFile uses to merge
 * cells.
 */
namespace Fenbevia
{
   public class XlsColume
    {
       /// <summary>
       /// 序号
       /// </summary>
       public int Order { get; set; }
       
       /// <summary>
       /// 列号
       /// </summary>
       public string ColumeNum { get; set; }

       //垮列数
       public int CrossColumeCount { get; set; }

       //垮行数
       public int CrossRowCount { get; set; }

       /// <summary>
       /// 表达式
       /// </summary>
       public string Expression { get; set; }

       /// <summary>
       /// 数据类型
       /// </summary>
       public string DataType { get; set; }

       /// <summary>
       /// 内容
       /// </summary>
       public string Content { get; set; }

       /// <summary>
       /// Leaves CrossColumeCount at 0, which ToFile handles the same as 1, a single unmerged cell.
       /// </summary>
       public XlsColume()
       { }
       /// <summary>
       /// Creates a cell spanning one column, with Order 0.
       /// </summary>
       public XlsColume(string content)
       {
           Content = content;
           CrossColumeCount = 1;
           Order = 0;
       }
       public XlsColume(string content, int crossCL)
       {
           Content = content;
           CrossColumeCount = crossCL;
           Order = 0;
       }
       public XlsColume(string content, int crossCL, int order)
       {
           Content = content;
           CrossColumeCount = crossCL;
           Order = order;
       }
    }
}
