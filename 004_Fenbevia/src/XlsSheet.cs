using Aspose.Cells;
using System.Collections.Generic;

namespace Fenbevia
{
    /// <summary>
    /// XLS表格
    /// </summary>
    public class XlsSheet
    {
        private string name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get => name; set => name = value; }
        /// <summary>
        /// 增加一行
        /// </summary>
        /// <param name="row"></param>
        public void AddRow(XlsRow row)
        {
            // Rows is a public field that callers can set to null, so a new list is created first.
            if (this.Rows == null) this.Rows = new List<XlsRow>();
            // Null or repeated rows are appended as given.
            this.Rows.Add(row);
        }
        /// <summary>
        /// 数据行列表
        /// </summary>
        public List<XlsRow> Rows = new List<XlsRow>();
    }
}
