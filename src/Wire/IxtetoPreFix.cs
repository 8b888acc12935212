/*
 * Draws the pre-assembly sheets: prompts for the wiring table and an insert point, then draws one
 * IxtetoWorkFix per work code, each 500 units right of the previous, all sharing the same source,
 * title, colour, connector and wiring data. Pages run from 1 to the number of work codes, so the
 * third code gets page 3.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

using Fenbevia;

namespace Wire
{
    public class IxtetoPreFix : PreFix
    {
        public StringTable wireContent;
        public override void Draw()
        {
            wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            startPoint = _get_point();
            _current_insert_point = startPoint;
            // The stride must be set before the loop, which adds it after each drawing.
            stride = 500;
            int i = 0;
            foreach (var workCode in workCodes)
            {
                i++;
                WorkFix fix = new IxtetoWorkFix(workCode, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    fix.colorDict = colorDict;
                }
                fix.curys = curys;
                fix.totalPage = workCodes.Count;
                fix.currentPage = i;
                fix.workwireContent = wireContent;
                fix.ljqtable = ljqtable;
                fix.Draw();
                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }
    }
}
