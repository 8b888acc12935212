/*
 * Differs from WireFix only by setting a fixed blockName in its constructor; SolvitiaConnectorFix
 * creates one per wire row.
 */
namespace Wire
{
    using System.Linq.Expressions;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using Fenbevia;
    using Autodesk.AutoCAD.Windows;
    using WinForm = System.Windows.Forms;
    using Autodesk.AutoCAD.ApplicationServices;

    public class SolvitiaWireFix : WireFix
    {
        public SolvitiaWireFix(StringPair Describ, Point3d InsertPoint)
           : base(Describ, InsertPoint)
        {
            this.blockName = "重庆博能预装";
        }
    }
}
