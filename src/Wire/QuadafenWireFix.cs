/*
 * Wire fix that differs from WireFix only in the block name its constructor assigns.
 */
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    public class QuadafenWireFix : WireFix
    {
        public QuadafenWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            this.blockName = "重庆钰淳预装";
        }

    }
}
