/*
 * Gathers the inputs for the twisted-wire cards and the sheathed-wire cards, then draws both sets.
 * The constructor selects the drawing entities and reads their data source. It then asks the user
 * for the wiring table and the drop-analysis table, which are required, two construct tables,
 * which are optional, and a start point. Draw gives the same tables to a DrabezaSpinCards and a
 * DrabezaSheathCards, placing the sheath cards 300 units to the right. Only the sheath cards
 * receive colorDict, and the caller has to assign it after construction because the constructor
 * leaves it unset.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
namespace Wire
{
    public class DrabezaSpinSheathMain
    {
        Document doc;
        Editor ed;
        public StringTable wireContent { get; set; } //---------03183新增项
        public StringTable wireConstruct { get; set; } //---------03183新增项
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; } //---------03183新增项
        public StringTable xxfxContent { get; set; }
        public List<ObjectId> dwgContent { get; set; }
        public StringTable dwgSourceContent { get; set; }//---------03183新增项
        public StringPair tilesContent { get; set; }
        public WireColor colorDict { get; set; }
        public Point3d startPoint{get;set;}

        public DrabezaSpinSheathMain()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new StringPair();
            // The selected entities are the source of every attribute row in dwgSourceContent.
            dwgContent = AttribBlock.SelectDwg();
            dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));//---------03183新增项
            // If either required table cannot be selected, an exception with a message stops
            // construction, while the construct tables fall back to empty ones.
            try { wireContent = TableProcess.ParseDrawingTable("\n请框选接线表"); } catch { throw new Exception("没有框选接线表"); }
            try { xxfxContent = TableProcess.ParseDrawingTable("\n请框选下线分析表"); } catch {throw new Exception("请框选下线分析表"); }
            try { wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表"); } catch { wireConstruct = new StringTable(); }//---------03183新增项
            try { spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表"); } catch { spinConstruct = new List<List<KeyValuePair<string, string>>>(); }//---------03183新增项
            // startPoint still holds its default origin at this point, so the user is always
            // asked. A cancelled pick keeps the origin.
            if (this.startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult pr = ed.GetPoint("\n请点选绘图起点:");
                if (pr.Status != PromptStatus.OK) { this.startPoint = new Point3d(0, 0, 0); return; }
                this.startPoint = pr.Value;
            }
        }
        public void Draw()
        {
            #region 绞线绘制
            
            // The Drabeza subclass is needed because spinConstruct and wireConstruct exist only
            // on it, hence the casts.
            SpinCards SpinCardsDraw = new DrabezaSpinCards();
            SpinCardsDraw.wireContent = wireContent;
            SpinCardsDraw.xxfxContent = xxfxContent;
            SpinCardsDraw.tilesContent = tilesContent;
            SpinCardsDraw.startPoint = this.startPoint;
            ((DrabezaSpinCards)SpinCardsDraw).spinConstruct = spinConstruct;           //---------03183新增项
            ((DrabezaSpinCards)SpinCardsDraw).wireConstruct = wireConstruct;             //---------03183新增项

            SpinCardsDraw.Draw();
            #endregion
            #region 护套线绘制
            SheathCards SheathCardsDraw = new DrabezaSheathCards();
            SheathCardsDraw.wireContent = wireContent;
            SheathCardsDraw.xxfxContent = xxfxContent;
            SheathCardsDraw.tilesContent = tilesContent;
            SheathCardsDraw.colorDict = this.colorDict;
            SheathCardsDraw.startPoint = this.startPoint + new Vector3d(300, 0, 0);
            ((DrabezaSheathCards)SheathCardsDraw).spinConstruct = spinConstruct;           //---------03183新增项
            ((DrabezaSheathCards)SheathCardsDraw).wireConstruct = wireConstruct;           //---------03183新增项
            SheathCardsDraw.Draw();
            #endregion
        }
    }
}
