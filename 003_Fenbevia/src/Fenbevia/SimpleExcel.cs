/*
 * Builds an in-memory table model of sheets, rows and cells with column spans, and writes it to an
 * Excel file next to the active AutoCAD drawing using Aspose.Cells. WriteExcel turns a title
 * string and a list of string rows into one XlsSheet. Its first row holds a single cell spanning
 * the width of the first body row, followed by one row per inner list. It then derives the output
 * path from the active document's file name and passes the model to ToFile, which walks every row
 * and cell, merges spanned cells, applies styles and saves. Any exception while building or saving
 * is caught in WriteExcel and returned as a message instead of a path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Cells;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Fenbevia
{
    /// <summary>
    /// Root of the table model. ToFile treats a null or empty Sheet list as nothing to write and
    /// still saves a blank workbook.
    /// </summary>
    public class XlsModel
    {
        List<XlsSheet> sheet;

        public List<XlsSheet> Sheet
        {
            get { return sheet; }
            set { sheet = value; }
        }

        /// <summary>
        /// 添加表
        /// </summary>
        /// <param name="sheet"></param>
        public void AddSheet(XlsSheet sheet)
        {
            // The list is created lazily, so a model that never had AddSheet called keeps Sheet
            // null.
            if (Sheet == null)
            {
                Sheet = new List<XlsSheet>();
            }
            Sheet.Add(sheet);

        }
        
    }


    /// <summary>
    /// One sheet of rows. ToFile writes Rows in list order, so the row at index i of the list goes
    /// to worksheet row i.
    /// </summary>
    public class XlsSheet
    {
        string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 添加行
        /// </summary>
        /// <param name="row"></param>
        public void AddRow(XlsRow row)
        {
            // Rows is already initialised at its declaration, so this branch only matters if a
            // caller has set Rows to null.
            if (Rows == null)
            {
                Rows = new List<XlsRow>();
            }
            Rows.Add(row); ;
        }
        public List<XlsRow> Rows = new List<XlsRow>();
    }
    /// <summary>
    /// One row of cells. Columes stays null until AddCL or the setter assigns it, and ToFile reads
    /// Columes.Count, so a row with no cells added throws there.
    /// </summary>
    public class XlsRow
    {
        string rowname;
        bool ishead;
        List<XlsColume> colums;

        public XlsRow()
        {

        }
        /// <summary>
        /// IsHead decides which style ToFile gives every cell of the row: the bold, filled header
        /// style when true, or the plain centred style when false.
        /// </summary>
        public XlsRow(bool ishead)
        {
            this.IsHead = ishead;
        }
        public string RowNum
        {
            get { return rowname; }
            set { rowname = value; }
        }

        public bool IsHead
        {
            get { return ishead; }
            set { ishead = value; }
        }

        /// <summary>
        /// 添加列
        /// </summary>
        /// <param name="cl"></param>
        public void AddCL(XlsColume cl)
        {
            if (Columes == null)
            {
                Columes = new List<XlsColume>();
            }
            Columes.Add(cl);
        }
        /// <summary>
        /// 添加列
        /// </summary>
        /// <param name="cls"></param>
        public void AddCL(List<XlsColume> cls)
        {
            if (Columes == null)
            {
                Columes = new List<XlsColume>();
            }
            // AddRange appends the cells in list order, after any cells already added.
            Columes.AddRange(cls);
        }
        public List<XlsColume> Columes
        {
            get { return colums; }
            set { colums = value; }
        }
    }

    /// <summary>
    /// One cell. ToFile reads only Content and CrossColumeCount, and places the cell after the
    /// columns taken by earlier spans in the same row.
    /// </summary>
    public class XlsColume
    {
        int order;
        /// <summary>
        /// This constructor leaves CrossColumeCount at 0, which ToFile treats like 1 because only
        /// values above 1 take the merge branch.
        /// </summary>
        public XlsColume()
        {
        }

        public XlsColume(String content)

        {
            this.Content = content;
            this.CrossColumeCount = 1;
            this.Order = 0;
        }
        public XlsColume(string content, int crossCL)
        {
            this.Content = content;
            this.CrossColumeCount = crossCL;
            this.Order = 0;
        }
        public XlsColume(string content, int crossCL, int order)
        {
            this.Content = content;
            this.CrossColumeCount = crossCL;
            this.Order = order;
        }
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        string colnum;
        public string ColumeNum
        {
            get { return colnum; }
            set { colnum = value; }
        }
        /// <summary>
        /// 横跨列数
        /// </summary>
        int crosscolcount;
        public int CrossColumeCount
        {
            get { return crosscolcount; }
            set { crosscolcount = value; }
        }

        /// <summary>
        /// 横跨行数
        /// </summary>
        int crossrowcount;
        public int CrossRowCount
        {
            get { return crossrowcount; }
            set { crossrowcount = value; }
        }

        /// <summary>
        /// 针对字段的表达式
        /// </summary>
        string expression;
        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        string datatype;
        public string DataType
        {
            get { return datatype; }
            set { datatype = value; }
        }



        /// <summary>
        /// 单元格内容
        /// </summary>
        string content;
        public string Content
        {
            get { return content; }
            set { content = value; }
        }


    }


    /// <summary> 
    /// Aspose导出Excel类
    /// </summary> 
    public class SimpleExcel
    {
        private string oneFile = string.Empty;
        public SimpleExcel()
        {
        }

        /// <summary>
        /// 将输入的List<List<string>>输出到新建的EXCEL文件中。
        /// </summary>
        /// <param name="head">表头文字</param>
        /// <param name="content">表体文字</param>
        public string WriteExcel(string head, List<List<string>> content)
        {
            try
            {
                XlsModel xlsmodel = new XlsModel();
                XlsSheet sheet1 = new XlsSheet();
                //表头数据
                XlsRow head_r = new XlsRow();
                // The title spans as many columns as the first body row; an empty content list
                // throws here, and the catch below returns the failure message.
                int tmpi = content[0].Count;
                // Example: if the first body row has 5 strings, the title cell is merged across
                // columns 0 to 4 of row 0. head_r comes from the parameterless constructor, so
                // IsHead is false and ToFile gives it the same style as body cells.
                head_r.AddCL(new XlsColume(head, tmpi));
                sheet1.AddRow(head_r);
                //表体数据

                foreach (List<string> tmp_list in content)
                {
                    // Each inner list becomes one row of single-width cells, and rows may differ
                    // in length. An empty inner list gives a row whose Columes is null, which
                    // makes ToFile throw into the catch below.
                    XlsRow body_r = new XlsRow();
                    foreach (string tmps in tmp_list)
                    {
                        body_r.AddCL(new XlsColume(tmps));
                    }
                    sheet1.AddRow(body_r);
                }

                xlsmodel.AddSheet(sheet1);

                // Needs an open drawing. With none, MdiActiveDocument is null, and the resulting
                // exception lands in the catch below.
                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;
                string excellocation = acCurDb.Filename;
                // Drops the last four characters of the drawing's file name. For example,
                // C:\jobs\a.dwg becomes C:\jobs\a and then C:\jobs\a.xls, so the workbook is saved
                // beside the drawing. A name shorter than four characters makes Substring throw.
                excellocation = excellocation.Substring(0, excellocation.Length - 4);
                excellocation = excellocation + ".xls"; 
                // ToFile returns the path it saved to, and that path becomes WriteExcel's success
                // result.
                return ToFile(excellocation, xlsmodel);
            }
            catch (System.Exception ex)
            {
                // Every failure, from an empty content list to a save error, collapses into this
                // one message, and the exception detail is discarded.
                return "未能将BOM输出到EXCEL文件";
            }
        }


        /// <summary>
        /// Writes xlsObj into the first worksheet of a new workbook and saves it to path, returning
        /// path unchanged. A null or empty model still produces a saved, empty workbook. Exceptions
        /// are not caught here.
        /// </summary>
        public static string ToFile(string path, XlsModel xlsObj)
        {

            //新建Excel工作簿
            Workbook hssfworkbook = new Workbook();
            Worksheet worksheet = hssfworkbook.Worksheets[0];
            Cells cells = worksheet.Cells;
            // Set Worksheet Protection Options
            worksheet.Protection.AllowFormattingColumn = true;

            worksheet.Protection.AllowFormattingColumn = true;
          
            //表头headStyle

            Style headstyle = hssfworkbook.Styles[hssfworkbook.Styles.Add()];  //新增样式  
            // headstyle is registered in the workbook's style collection and fetched by the index
            // that Add returns. It is applied only to cells of rows whose IsHead is true.
            headstyle.HorizontalAlignment = TextAlignmentType.Center;//文字居中  
            headstyle.Font.Name = "宋体"; //文字字体  
            headstyle.Font.Size = 12;//文字大小  
            headstyle.Font.IsBold = true;//粗体   
            headstyle.ForegroundColor = System.Drawing.Color.FromArgb(153, 204, 255);  //颜色
            headstyle.Pattern = BackgroundType.Solid;  //单元格填充式样    
            headstyle.IsTextWrapped = true;  //单元格内容自动换行  

            //表格正常列style
            Style cellstyle = new Style();
            // cellstyle only centres text and is applied to every cell of rows whose IsHead is
            // false.
            cellstyle.HorizontalAlignment = TextAlignmentType.Center;//文字居中 
            //表格序号列style
            Style symbolstyle = new Style();
            symbolstyle.ForegroundColor = System.Drawing.Color.FromArgb(153, 204, 255);
            symbolstyle.Font.IsBold = true;
            symbolstyle.HorizontalAlignment = TextAlignmentType.Center;
            symbolstyle.Font.Name = "宋体";//文字字体  
            symbolstyle.Font.Size = 12;//文字大小       


            if (xlsObj != null && xlsObj.Sheet != null && xlsObj.Sheet.Count > 0)
            {
                foreach (XlsSheet tmpsheet in xlsObj.Sheet)
                {

                    // Row i of the sheet's list is written to worksheet row i, and every written
                    // row gets a height of 20.
                    for (int i = 0; i < tmpsheet.Rows.Count; i++)
                    {
                        // Counts the extra columns already taken by spans in this row and shifts
                        // later cells right by that amount. It restarts at 0 for each row.
                        int addtionmergecount = 0;
                        cells.SetRowHeight(i, 20);
                        for (int j = 0; j < tmpsheet.Rows[i].Columes.Count; j++)
                        {
                            // Example: a row with spans 3, 1, 1 puts cell 0 across columns 0 to 2
                            // and raises the offset to 2, then cell 1 lands in column 3 and cell 2
                            // in column 4.
                            if (tmpsheet.Rows[i].Columes[j].CrossColumeCount > 1)
                            {

                                cells.Merge(i, j + addtionmergecount, 1, tmpsheet.Rows[i].Columes[j].CrossColumeCount);
                                // The value and style go on the top-left cell of the merged range.
                                cells[i, j + addtionmergecount].PutValue(tmpsheet.Rows[i].Columes[j].Content);
                                cells[i, j + addtionmergecount].SetStyle(tmpsheet.Rows[i].IsHead ? headstyle : cellstyle); //set the cell values
                                addtionmergecount += tmpsheet.Rows[i].Columes[j].CrossColumeCount - 1;
                            }
                            else
                            {
                                // Spans of 0 or 1 take this branch, and the cell occupies a single
                                // column.
                                cells.Merge(i, j + addtionmergecount, 1, 1);
                                cells[i, j + addtionmergecount].PutValue(tmpsheet.Rows[i].Columes[j].Content);
                                cells[i, j + addtionmergecount].SetStyle(tmpsheet.Rows[i].IsHead ? headstyle : cellstyle);
                            }
                        }
                    }
                }
            }

            MemoryStream ms = hssfworkbook.SaveToStream();
            Byte[] bytes = ms.ToArray();
            // Saves to the computed path. Any IO error propagates to the caller, and WriteExcel
            // turns it into its failure message.
            hssfworkbook.Save(path);


            return path;
        }


    }

}
