/*
 * Asks the user to select a wiring table and a start point, then draws one ObvobexWorkFix page per
 * work code from left to right, 440 units apart. Each page gets the shared tables, the wiring
 * table, and its page number out of the total.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class ObvobexPreFix:PreFix
    {
        public Fenbevia.StringTable wireContent;
        public override void Draw()
        {
            wireContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选接线表");
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 440;
            int index = 0;
            WorkFix singleWorkFix;
            foreach (string code in workCodes)
            {
                index++;
                singleWorkFix=new ObvobexWorkFix(code, sourceContent, tilesContent, _current_insert_point, allDwg);
                // colorDict is passed on only when it is set; otherwise the page's own colorDict
                // is left untouched.
                if (colorDict != null)
                {
                    singleWorkFix.colorDict = colorDict;
                }
                singleWorkFix.totalPage = workCodes.Count;
                singleWorkFix.currentPage = index;
                singleWorkFix.workwireContent = wireContent;
                singleWorkFix.curys = curys;
                singleWorkFix.ljqtable = ljqtable;
                singleWorkFix.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }         
        }
    }
}
