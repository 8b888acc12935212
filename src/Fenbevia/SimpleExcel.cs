/*
 * Writes a table of strings to an Excel file beside the active drawing using Aspose.Cells.
 * WriteExcel turns the rows into an XlsModel with one XlsSheet: a first row holding the head text
 * merged across the table's width, then one row per inner list. It derives the output path from
 * the drawing's file name and passes the model to ToFile. ToFile lays each model row into cells,
 * merges cells whose CrossColumeCount is above one, and saves the workbook. WriteExcel returns the
 * saved path on success and a fixed message on the failures it catches, so callers tell the two
 * apart by the returned text.
 */
using Aspose.Cells;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Fenbevia
{
    public class SimpleExcel
    {
        private string oneFile = string.Empty;
        public string WriteExcel(string head, List<List<string>> content) 
        {
            try {
                XlsModel xlsMode = new XlsModel();
                XlsSheet newShell = new XlsSheet();
                
                XlsRow hd = new XlsRow();
                // content needs at least one row, and the cell count of its first row sets how
                // many columns the head cell spans; for example, rows of 4 strings give a head
                // merged over 4 columns.
                int count = content[0].Count;
                hd.AddCL(new XlsColume(head, count));
                newShell.AddRow(hd);
                foreach (List<string> sb in content)
                {
                    // Each inner list should hold at least one string, since a row with no cells
                    // leaves Columes null when ToFile reads it.
                    XlsRow row = new XlsRow();
                    foreach (string ln in sb)
                    {
                        row.AddCL(new XlsColume(ln));
                    }
                    newShell.AddRow(row);
                }
                xlsMode.AddSheet(newShell);

                var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                // An unsaved drawing has no file name to build the path from, so the method stops
                // with the failure message.
                if (!Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.IsNamedDrawing)
                    return "未能将BOM输出到EXCEL文件";
                string dwgName = db.Filename;
                // Drops the last four characters, the ".dwg" extension, and appends ".xls", so a
                // drawing saved as plan.dwg yields plan.xls in the same folder.
                dwgName = dwgName.Substring(0, dwgName.Length - 4);
                dwgName += ".xls";
                    //输出文件路径
                string fileCount = ToFile(dwgName, xlsMode);
                return fileCount;
            }
            catch(Autodesk.AutoCAD.Runtime.Exception)
            {
                return "未能将BOM输出到EXCEL文件";
            }
            catch(IOException)
            {
                return "未能将BOM输出到EXCEL文件";
            }
            catch(UnauthorizedAccessException)
            {
                return "未能将BOM输出到EXCEL文件";
            }
        }

        /// <summary>
        /// Excel导出
        /// </summary>
        /// <param name="path">生成路径</param>
        /// <param name="xlsObj">xls 对象</param>
        public static string ToFile(string path, XlsModel xlsObj)
        {

            // Every sheet of the model is written into this first worksheet, starting at row 0;
            // WriteExcel supplies a single sheet.
            Workbook excelfile = new Workbook();
            Worksheet oWS = excelfile.Worksheets[0];
            Cells oCells = oWS.Cells;
            
            oWS.Protection.AllowFormattingColumn = true;
            oWS.Protection.AllowFormattingColumn = true;
            // AsStrHead is applied to rows whose IsHead is true, and AsStr to all other rows.
            Style AsStrHead = excelfile.Styles[excelfile.Styles.Add()];
            
            //设置文字居中
            AsStrHead.HorizontalAlignment = TextAlignmentType.Center;
            AsStrHead.Font.Name = "宋体";//文字字体
            AsStrHead.Font.Size = 12;//文字大小
            AsStrHead.Font.IsBold = true;//粗体
            AsStrHead.ForegroundColor = Color.FromArgb(153, 204, 255);
            AsStrHead.Pattern = BackgroundType.Solid;
            AsStrHead.IsTextWrapped = true;
            Style AsStr = new Style();
            AsStr.HorizontalAlignment = TextAlignmentType.Center;
            
            //设置居中
            Style AsStrShop = new Style();
            AsStrShop.ForegroundColor = Color.FromArgb(153, 204, 255);
            AsStrShop.Font.IsBold = true;
            AsStrShop.HorizontalAlignment = TextAlignmentType.Center;
            AsStrShop.Font.Name = "宋体";//文字字体
            AsStrShop.Font.Size = 12;//文字大小

            if (xlsObj != null && xlsObj.Sheet != null && xlsObj.Sheet.Count > 0)
            {
                foreach (var itemSheet in xlsObj.Sheet)
                {
                    for (int i = 0; i < itemSheet.Rows.Count; i++)
                    {
                        // colIndex counts the extra columns taken by earlier merged cells in this
                        // row, so cell j lands at column j + colIndex. Example: spans of 3 then 1
                        // put the first cell at column 0, merged over columns 0 to 2, and the
                        // second cell at column 3.
                        int colIndex = 0;
                        // Each written row is given a height of 20 points.
                        oCells.SetRowHeight(i,20.0);
                        for (int j = 0; j < itemSheet.Rows[i].Columes.Count; j++)
                        {
                            if (itemSheet.Rows[i].Columes[j].CrossColumeCount > 1)
                            {
                                oCells.Merge(i, j + colIndex, 1, itemSheet.Rows[i].Columes[j].CrossColumeCount);
                                oCells[i, j + colIndex].PutValue(itemSheet.Rows[i].Columes[j].Content);
                                oCells[i, j + colIndex].SetStyle(!itemSheet.Rows[i].IsHead ? AsStr : AsStrHead);
                                colIndex += itemSheet.Rows[i].Columes[j].CrossColumeCount - 1;//减一是因为停留在此单元格，下次进来再增加
                            }
                            else
                            {
                                //合并1个单元格
                                oCells.Merge(i, j + colIndex, 1, 1);
                                oCells[i, j + colIndex].PutValue(itemSheet.Rows[i].Columes[j].Content);
                                oCells[i, j + colIndex].SetStyle(!itemSheet.Rows[i].IsHead ? AsStr : AsStrHead);
                            }
                        }
                    }
                }
            }
            MemoryStream ms = excelfile.SaveToStream();
            //保存excel文件
            ms.ToArray();
            excelfile.Save(path);
            return path;
        }
    }
}
