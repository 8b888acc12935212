/*
 * Collects the inputs for twisted-wire cards from the drawing, then draws and packs the cards. The
 * constructor asks the user to select the wiring table, the single-wire construct table and the
 * twisted and sheath construct table, then a start point. Draw hands everything to
 * BrarenixSpinCards and calls Draw then Pack. colorDict and stpp are not filled here, so stpp, and
 * colorDict where colours are present, must be set before Draw.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Fenbevia;
using System.Windows.Forms;
using Aspose.Cells;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    public class BrarenixSpinSheathMain
    {
        public StringTable wireContent { get; set; }
        public StringTable wireConstruct { get; set; }
        public StringPair tilesContent { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public WireColor colorDict { get; set; }
        public StringTable stpp { get; set; }
        public Point3d startPoint { get; set; }
        Document doc;
        Editor ed;

        public BrarenixSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new StringPair();
            try
            {
                // The wiring table is required, so a failed selection becomes an exception; the
                // two construct tables fall back to empty.
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw (new System.Exception("没有框选接线表"));
            }
            try
            {
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                wireConstruct = new StringTable();
            }

            try
            {
                spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch 
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }



            // startPoint still holds its default origin here, so the user is always asked. A
            // cancelled prompt leaves the origin and ends the constructor.
            if (startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult ppr = ed.GetPoint("\n请点选绘图起点:");

                if (ppr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {

                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                else
                {
                    startPoint = ppr.Value;
                }
            }

        }


        public void Draw() 
        {
            SpinCards fspc = new BrarenixSpinCards();
            fspc.wireContent = wireContent;
            fspc.tilesContent = tilesContent;
            fspc.startPoint = startPoint;
            ((BrarenixSpinCards)fspc).spinConstruct = spinConstruct;
            ((BrarenixSpinCards)fspc).wireConstruct = wireConstruct;
            ((BrarenixSpinCards)fspc).colorDict = colorDict;
            ((BrarenixSpinCards)fspc).stpp = stpp;
            // Pack works on the cards that Draw created, so it must run after Draw.
            fspc.Draw();
            fspc.Pack();
        }


    }
}
