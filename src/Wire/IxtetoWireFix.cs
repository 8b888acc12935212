/*
 * Behaves as WireFix, except that its constructor replaces blockName with its own fixed block name
 * after the base constructor runs.
 */
using Fenbevia;
using System.Windows.Forms;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    public class IxtetoWireFix:WireFix
    {
        //电线、电缆、线束
        public IxtetoWireFix(StringPair Describ, Point3d InsertPoint):base(Describ, InsertPoint) 
        {
            this.blockName = "青岛悠进预装";

        }
    }
}
