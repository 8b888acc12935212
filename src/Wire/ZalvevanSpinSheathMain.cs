/*
 * Collects its inputs from the active drawing: selected entities parsed into dwgSourceContent, a
 * wiring table, an xxfx table and a start point. Draw then places spin cards at the start point
 * and sheath cards 300 units to the right, and both sets share one tilesContent. None of the
 * selections is wrapped, so a failed selection propagates out of the constructor. colorDict is
 * never assigned here and stays null unless a caller sets it before Draw.
 */
using System.Collections.Generic;

using Fenbevia;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    public class ZalvevanSpinSheathMain
    {
        Document doc;
        Editor ed;

        public StringTable wireContent { get; set; }

        public StringTable wireConstruct { get; set; }

        public StringTable xxfxContent { get; set; }

        //当前绘图的dwg图纸
        public List<ObjectId> dwgContent { get; set; }

        //对dwg图纸中对应的表格进行解析
        public StringTable dwgSourceContent { get; set; }

        public StringPair tilesContent { get; set; }

        public WireColor colorDict { get; set; }

        //绘图起点
        public Point3d startPoint { get; set; }

        public ZalvevanSpinSheathMain()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            tilesContent = new StringPair();


            // [2018/04/04]对当前绘图的dwg图纸进行选择，并对当前图纸的对应表格进行解析
                dwgContent = AttribBlock.SelectDwg();
            // The selected entities are parsed once into a table, which is kept alongside their
            // ids.
            dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));

            {
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }

                xxfxContent = TableProcess.ParseDrawingTable("\n请框选下线分析表");

            //获取绘图起点
            if (startPoint == new Point3d(0, 0, 0))
            {
                // Nothing assigns startPoint earlier in the constructor, so the user is always
                // prompted.
                PromptPointResult ppr = ed.GetPoint("\n请点选绘图起点:");
                if (ppr.Status != PromptStatus.OK)
                {
                    // If the user cancels, the start point stays at the origin.
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                startPoint = ppr.Value;
            }
        }

        public void Draw()
        {
            // The spin cards need the xxfx table, because their precheck rejects an empty one.
            SpinCards spinCardent = new ZalvevanSpinCards();
            spinCardent.wireContent = wireContent;
            spinCardent.xxfxContent = xxfxContent;
            spinCardent.tilesContent = tilesContent;
            spinCardent.startPoint = this.startPoint;
            spinCardent.Draw();

            // The sheath cards blank and renumber the page fields in the shared tilesContent,
            // replacing those left by the spin cards.
            SheathCards sheathCard_ent = new ZalvevanSheathCards();
            sheathCard_ent.wireContent = wireContent;
            sheathCard_ent.xxfxContent = xxfxContent;
            sheathCard_ent.tilesContent = tilesContent;
            // Only the sheath cards receive colorDict.
            sheathCard_ent.colorDict = colorDict;
            sheathCard_ent.startPoint = this.startPoint + new Vector3d(300, 0, 0);
            sheathCard_ent.Draw();
        }
    }
}
