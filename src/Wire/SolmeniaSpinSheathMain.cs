/*
 * Drives the twisted-wire and sheath-wire card drawing for the active drawing. The constructor
 * asks the user to box-select the wiring table, which is required, and the single-wire and
 * twisted/sheath construct tables, which are optional and fall back to empty. It then asks for a
 * start point. Draw gives the same wireContent, title pair and construct tables to
 * SolmeniaSpinCards, drawn and packed at startPoint, and then to SolmeniaSheathCards 300 units to
 * the right. Because both share wireContent, the 构成号 values merged by the spin cards are already
 * present when the sheath cards merge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class SolmeniaSpinSheathMain
    {
        Document doc;
        Editor ed;
        public StringTable wireContent { get; set; }
        public StringTable wireConstruct { get; set; }
        public StringTable xxfxContent { get; set; }
        public StringPair tilesContent { get; set; }
        public Point3d startPoint { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public WireColor colorDict { get; set; }

        StringTable mergedWire { get; set; }
        public SolmeniaSpinSheathMain()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            tilesContent = new StringPair();

            //获取电缆明细表 接线表
            try
            {
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch (System.Exception)
            {
                // Without a wiring table there is nothing to draw, so the failure is raised rather
                // than replaced by an empty table.
                throw new System.Exception("没有框选接线表");
            }

            //获取电缆明细表 构成号表
            try
            {
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch (System.Exception)
            {
                wireConstruct = new StringTable();
            }

            //获取电缆明细表 绞线构成号表
            try
            {
                spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch
            {
                // With an empty list no construct group ever matches, so the sheath cards get an
                // empty 构成号.
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }

            //获取起点
            if (startPoint == new Point3d())
            {
                PromptPointResult result = ed.GetPoint("\n请点选绘图起点:");
                if (result.Status != PromptStatus.OK)
                {
                    // If the prompt is cancelled, the start point stays at the origin and the
                    // constructor ends, so Draw would start at the origin.
                    startPoint = new Point3d();
                    return;
                }
                startPoint = result.Value;
            }
        }

        public void Draw()
        {
            mergedWire = new StringTable();

            SpinCards spins = new SolmeniaSpinCards();
            spins.wireContent = wireContent;
            spins.tilesContent = tilesContent;
            spins.startPoint = startPoint;
            (spins as SolmeniaSpinCards).spinConstruct = spinConstruct;
            (spins as SolmeniaSpinCards).wireConstruct = wireConstruct;
            spins.Draw();
            // Packing applies to the spin cards only and runs before any sheath card is drawn.
            spins.Pack();

            SheathCards sheaths = new SolmeniaSheathCards();
            sheaths.wireContent = wireContent;
            sheaths.tilesContent = tilesContent;
            // Example: a start point of (0,0) puts the first sheath card at (300,0).
            sheaths.startPoint = startPoint + new Vector3d(300, 0, 0);
            (sheaths as SolmeniaSheathCards).spinConstruct = spinConstruct;
            (sheaths as SolmeniaSheathCards).wireConstruct = wireConstruct;
            sheaths.Draw();
        }
    }
}
