/*
 * Defines three AutoCAD test commands. ReadTable takes a window selection, opens the picked
 * entities, and prints every row of the table returned by TableProcess.ParseDrawingTable as key =>
 * value pairs. TTEE calls the LISP functions wire:getenv and wire:print-value through CallLisp and
 * shows the first returned value in alert dialogs. bounds prints the width, height and extent
 * corners of each selected entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

public class text
{
    [CommandMethod("ReadTable")]
    public static void ReadTable()
    {
        // Returns the current document editor
        Document doc = Application.DocumentManager.MdiActiveDocument;
        Editor ed = doc.Editor;
        Database db = doc.Database;


        // The selection ignores objects outside the current space but accepts objects on locked
        // layers. Any status other than OK ends the command.
        PromptSelectionOptions selOps = new PromptSelectionOptions();
        selOps.MessageForAdding = "\n请框选表格:";
        selOps.AllowDuplicates = false;
        selOps.AllowSubSelections = true;
        selOps.RejectObjectsFromNonCurrentSpace = true;
        selOps.RejectObjectsOnLockedLayers = false;
        PromptSelectionResult selRes = ed.GetSelection(selOps);
        if (selRes.Status != PromptStatus.OK)
            return;

        List<Entity> ents = new List<Entity>();
        Fenbevia.StringTable table = new Fenbevia.StringTable();

        try
        {

            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            using (Transaction myTrans = tm.StartTransaction())
            {
                for (int i = 0; i < selRes.Value.Count; i++)
                {
                    Entity ent = (Entity)myTrans.GetObject(selRes.Value[i].ObjectId, OpenMode.ForRead);
                    ents.Add(ent);
                }

                // ParseDrawingTable is called inside the same transaction, after the selected
                // entities have been opened.
                table = Fenbevia.TableProcess.ParseDrawingTable();
            }
        }
        catch (System.Exception)
        {
            // Any exception leaves table as the empty StringTable created above, so nothing is
            // listed after this message.
            ed.WriteMessage("Error!错误");

        }

        for(int i = 0; i < table.Count; i++)
        {
            ed.WriteMessage("\n");
            var row = table[i];
            // Each row starts on a new line, with all of its key => value pairs printed side by
            // side.
            foreach(string bkey in row.Keys)
            {
                ed.WriteMessage("{0:S} => {1:S} ", bkey, row[bkey]);
            }
        }


    }

    [CommandMethod("TTEE")]
    public static void TestVlAcadDefun()
    {
        var buf = new ResultBuffer();
        var arr = new TypedValue[] { };




        Application.ShowAlertDialog("测试wire:getenv");
        buf = CallLisp.CallLispFunction("wire:getenv", "zx-ys");

        // zt starts as 0, the value kept when wire:getenv returns nothing, which matches the
        // message that the drawing's own colours will be used.
        string zt = "0";

        // A null buffer and an empty buffer from the zx-ys query are both treated as failure.
        if (buf == null)
        {
            Application.ShowAlertDialog("获取颜色设置值失败,将按原图颜色输出！");
        }
        else
        {
            arr = buf.AsArray();
            if (arr.Count() == 0)
            {
                Application.ShowAlertDialog("获取颜色设置值失败,将按原图颜色输出！");

            }
            else
            {
                zt = arr[0].Value.ToString();
                Application.ShowAlertDialog("获取到的颜色值为:" + zt);

            }
        }


        Application.ShowAlertDialog("测试wire:print-value ");

        buf = CallLisp.CallLispFunction("wire:print-value", "测试wire:print-value");

        // Unlike the colour query, a failed wire:print-value call ends the command at once.
        if (buf == null)
        {
            Application.ShowAlertDialog("测试wire:print-value失败");
            return;
        }
        else
        {

            arr = buf.AsArray();
            if (arr.Count() == 0)
            {
                Application.ShowAlertDialog("测试wire:print-value失败");
                return;
            }
            else
            {
                zt = arr[0].Value.ToString();
                Application.ShowAlertDialog("得到的回应字串为:" + zt);

            }
        }




    }

    [CommandMethod("bounds")]
    public static void bounds()
    {
        // Returns the current document editor
        Document doc = Application.DocumentManager.MdiActiveDocument;
        Editor ed = doc.Editor;
        Database db = doc.Database;


        // Uses the same selection rules as ReadTable.
        PromptSelectionOptions selOps = new PromptSelectionOptions();
        selOps.MessageForAdding = "\n请框选文字:";
        selOps.AllowDuplicates = false;
        selOps.AllowSubSelections = true;
        selOps.RejectObjectsFromNonCurrentSpace = true;
        selOps.RejectObjectsOnLockedLayers = false;
        PromptSelectionResult selRes = ed.GetSelection(selOps);
        if (selRes.Status != PromptStatus.OK)
            return;

        List<Entity> ents = new List<Entity>();
        Fenbevia.StringTable table = new Fenbevia.StringTable();

        try
        {
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            using (Transaction myTrans = tm.StartTransaction())
            {
                for (int i = 0; i < selRes.Value.Count; i++)
                {
                    Entity ent = (Entity)myTrans.GetObject(selRes.Value[i].ObjectId, OpenMode.ForRead);
                    ents.Add(ent);
                    // For text the X span of the bounding box is its width, the Y span its height.
                    var w = ent.GeometricExtents.MaxPoint.X - ent.GeometricExtents.MinPoint.X; w = Math.Abs(w);
                    var h = ent.GeometricExtents.MaxPoint.Y - ent.GeometricExtents.MinPoint.Y; h = Math.Abs(h);
                    ed.WriteMessage("文字高度为:" + h);
                    ed.WriteMessage("文字宽度为:" + w);
                    ed.WriteMessage("文字插入点为:" + ent.GeometricExtents.MinPoint + "-" + ent.GeometricExtents.MaxPoint);
                }







            }
        }
        catch (System.Exception)
        {
            ed.WriteMessage("Error!错误");

        }



    }


}
