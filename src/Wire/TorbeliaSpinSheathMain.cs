/*
 * Collects the inputs for spin and sheath cards interactively and draws both sets. The constructor
 * asks the user to select the wire table, which is required, then the single-wire and
 * twisted/sheath construct tables, which fall back to empty, and then a start point. Draw puts the
 * spin cards at that point and the sheath cards 300 units to the right, both sharing the same wire
 * rows and title data.
 */
namespace Wire
{
    using System; 
    using System.Linq.Expressions; 
    using Autodesk.AutoCAD.DatabaseServices; 
    using Autodesk.AutoCAD.EditorInput; 
    using Autodesk.AutoCAD.Geometry; 
    using Fenbevia;
    using Autodesk.AutoCAD.Windows;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using WinForm = System.Windows.Forms;

    public class TorbeliaSpinSheathMain
    {
        private Document doc;
        private Editor ed;

        public StringTable wireContent { get; set; }
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public StringPair tilesContent { get; set; }
        public WireColor colorDict { get; set; }
        public Point3d startPoint { get; set; }

        public TorbeliaSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            this.tilesContent = new StringPair();

            try
            {
                this.wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                // Any failure while selecting or parsing the wire table aborts construction with
                // this message.
                throw new Exception("没有框选接线表");
            }

            try
            {
                this.wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                this.wireConstruct = new StringTable();
            }

            try
            {
                this.spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch
            {
                this.spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }

            // startPoint is still the default origin here, so the user is always asked; a
            // cancelled or failed pick leaves the drawing at the origin.
            if (startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult curPt = this.ed.GetPoint("\n请点选绘图起点:");
                if (curPt.Status == PromptStatus.OK)
                {
                    this.startPoint = curPt.Value;
                }
                else
                {
                    this.startPoint = new Point3d(0, 0, 0);
                    return;
                }
            }
        }

        public void Draw()
        {
            // Spin cards are drawn before TorbeliaSheathCards adds "构成号" to the wire rows and
            // rewrites "页码" and "总页" in the shared title data.
            SpinCards spc = new TorbeliaSpinCards();
            spc.wireContent = this.wireContent;
            spc.tilesContent = this.tilesContent;
            spc.startPoint = this.startPoint;
            spc.Draw();

            TorbeliaSheathCards shc = new TorbeliaSheathCards();
            shc.wireContent = this.wireContent;
            shc.tilesContent = this.tilesContent;
            shc.colorDict = this.colorDict;
            shc.startPoint = this.startPoint + new Vector3d(300, 0, 0);
            shc.spinConstruct = this.spinConstruct;
            shc.wireConstruct = this.wireConstruct;
            shc.Draw();
        }
    }
}
