/*
 * Builds a drawing table from rows of strings in one of two ways. CreateCadTable configures a
 * native AutoCAD Table entity and appends it to model space inside a transaction. CreatSimpleTable
 * packs the rows, a head text and a point into a LISP argument list, and the LISP function
 * wire:printsheet-with-head draws the table through CallLisp. In the native path, the column count
 * comes from the longest row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk_AutoCAD = Autodesk.AutoCAD;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Runtime;
namespace Fenbevia
{
    public class CreateTable
    {
        /// <summary>
        /// 用cad自带的功能创建表格
        /// </summary>
        /// <param name="tableContent"></param>
        /// <param name="insertPoint"></param>
        public static void CreateCadTable(List<List<string>>tableContent,Point3d insertPoint)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Autodesk_AutoCAD.DatabaseServices.Table table = new Autodesk_AutoCAD.DatabaseServices.Table();
            // The table takes the database's current table style, so fonts and borders not set
            // below come from that style.
            table.TableStyle = db.Tablestyle;
            table.NumRows = tableContent.Count;
            // Column count is the longest row, so shorter rows leave their trailing cells empty.
            // Enumerable.Max throws InvalidOperationException on an empty sequence, so at least
            // one row is required.
            table.NumColumns = tableContent.Select(p => p.Count).Max<int>();
            // Every row is 3 drawing units high and every column 15 wide. Each cell gets text
            // height 1 in the loop below.
            table.SetRowHeight(3);
            table.SetColumnWidth(15);
            table.Position = insertPoint;
            

            // Row i of the input fills table row i cell by cell. For example, input row 2
            // ["A","B"] sets cells (2,0) and (2,1).
            for(int i=0;i<tableContent.Count;i++)
            {
                List<string> s = tableContent[i];
                for (int j = 0; j < s.Count; j++)
                {
                    table.SetTextHeight(i, j, 1);
                    table.SetTextString(i, j, s[j]);
                    table.SetAlignment(i, j, CellAlignment.MiddleCenter);
                }
            }
            // The layout is computed before the entity is added, so it is drawn with its final
            // cell sizes.
            table.GenerateLayout();
            // Model space is opened for write and the new table is registered with the
            // transaction. Without Commit, the append would be rolled back on dispose.
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                btr.AppendEntity(table);
                trans.AddNewlyCreatedDBObject(table, true);
                
                trans.Commit();
            }
        }


        /// <summary>
        /// 绘制短路工艺文件表格
        /// </summary>
        /// <param name="tableContent"></param>
        /// <param name="head"></param>
        /// <param name="insertPoint"></param>
        public static void CreatSimpleTable(List<List<string>> tableContent, string head, Point3d insertPoint)
        {
            // The buffer order is the function name, then a list of rows with each row a list of
            // texts, then the head, then the point. For example, [["1","2"]] becomes Text,
            // ListBegin, ListBegin, Text "1", Text "2", ListEnd, ListEnd, Text head, Point3d.
            ResultBuffer args = new ResultBuffer();
            args.Add(new TypedValue((int)LispDataType.Text, "wire:printsheet-with-head"));
            args.Add(new TypedValue((int)LispDataType.ListBegin));
            foreach (var item in tableContent)
            {
                args.Add(new TypedValue((int)LispDataType.ListBegin));
                foreach (var x in item)
                {
                    args.Add(new TypedValue((int)LispDataType.Text,x));
                }
                args.Add(new TypedValue((int)LispDataType.ListEnd));
            }
            args.Add(new TypedValue((int)LispDataType.ListEnd));
            args.Add(new TypedValue((int)LispDataType.Text, head));
            args.Add(new TypedValue((int)LispDataType.Point3d, insertPoint));
            ResultBuffer rb = CallLisp.CallLispFunction(args);
            // Only a null result counts as failure. A non-null result is not inspected.
            if (rb == null)
            {
                throw new SystemException("调用表格绘制函数错误！");
            }
        }
    }
}
