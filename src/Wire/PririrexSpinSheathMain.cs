/*
 * Collects the drawing tables and a start point from the active AutoCAD document, then draws spin
 * cards and sheath cards side by side. The constructor throws unless a wiring table is selected;
 * both construction tables are optional and fall back to empty. Draw gives both card sets the same
 * tables and the same tilesContent object, so changes one set makes to tilesContent are visible to
 * the other.
 */
using Fenbevia;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class PririrexSpinSheathMain
    {
        Document doc;
        Editor ed;

        public StringTable wireContent { get; set; }

        public StringTable wireConstruct { get; set; }

        public StringTable xxfxContent { get; set; }

        public StringPair tilesContent { get; set; }

        //绘图起点
        public Point3d startPoint { get; set; }

        /// <summary>
        /// Each row is a list of key/value pairs, not a dictionary, so a row can hold the same key
        /// more than once.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>> spinConstruct { get; set; }

        public WireColor colorDict { get; set; }

        //表格-电线-线号匹配
        StringTable mergedWire { get; set; }

        public PririrexSpinSheathMain()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            tilesContent = new StringPair();

            //选择接线表
            try
            {
                // The wiring table is required. Any failure while selecting it is replaced by a
                // generic exception, and the original cause is lost.
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw new System.Exception("没有框选接线表");
            }

            {
                try
                {
                    // The single-wire construction table is optional. A failed selection leaves an
                    // empty table, so Draw can still pass it on.
                    wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
                }
                catch
                {
                    wireConstruct = new StringTable();
                }
            }

            try
            {
                spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch
            {
                spinConstruct = new System.Collections.Generic.List<System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>>();
            }

            //获取绘图起点
            if (startPoint == new Point3d(0, 0, 0))
            {
                // Nothing assigns startPoint earlier in the constructor, so it is still the origin
                // here and the user is always prompted.
                PromptPointResult ppr = ed.GetPoint("\n请点选绘图起点:");
                if (ppr.Status != PromptStatus.OK)
                {
                    // If the user cancels, the start point stays at the origin and drawing later
                    // starts there.
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                startPoint = ppr.Value;
            }
        }

        public void Draw()
        {
            mergedWire = new StringTable();

            // The variable is declared as the base type, so the casts below are needed to reach
            // the subclass's construction-table properties.
            SpinCards spinCardent = new PririrexSpinCards();
            spinCardent.wireContent = wireContent;
            spinCardent.tilesContent = tilesContent;
            spinCardent.startPoint = this.startPoint;
            ((PririrexSpinCards)spinCardent).spinConstruct = spinConstruct;
            ((PririrexSpinCards)spinCardent).wireConstruct = wireConstruct;
            spinCardent.Draw();
            // Only the spin cards are packed after drawing.
            spinCardent.Pack();

            SheathCards sheathCard_ent = new PririrexSheathCards();
            sheathCard_ent.wireContent = wireContent;
            sheathCard_ent.tilesContent = tilesContent;
            // Sheath cards start 300 drawing units to the right of the spin cards.
            sheathCard_ent.startPoint = this.startPoint + new Vector3d(300, 0, 0);
            ((PririrexSheathCards)sheathCard_ent).spinConstruct = spinConstruct;
            ((PririrexSheathCards)sheathCard_ent).wireConstruct = wireConstruct;
            sheathCard_ent.Draw();
        }
    }
}
