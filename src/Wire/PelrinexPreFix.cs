/*
 * Draws one pre-assembly card per work code, side by side. Each PelrinexWorkFix receives the
 * shared source and title data, colorDict when it is set, curys, and its page number out of
 * workCodes.Count. The next card starts stride (180) units to the right of the previous one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;


namespace Wire
{
    public class PelrinexPreFix : PreFix
    {
        public override void Draw()
        {
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 180;
            int index = 0;
            foreach (string st in workCodes)
            {
                index++;
                WorkFix temp = new PelrinexWorkFix(st, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    temp.colorDict = colorDict;
                }
                temp.curys = curys;
                temp.totalPage = workCodes.Count;
                temp.currentPage = index;
                temp.Draw();
                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }
    }
}
