/*
 * Lays out one NpWorkFix per work code in a row, each 350 units right of the last, with pages
 * numbered from 1 up to the count of work codes.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class MitaTo : PreFix
    {
        public override void Draw()
        {
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 350;
            Int32 ss = 0;
            foreach (String work in workCodes)
            {
                ss++;
                WorkFix workfix = new NpWorkFix(work, sourceContent, tilesContent, _current_insert_point, allDwg);
                // colorDict is passed on only when it is set; otherwise the work fix keeps its own
                // value.
                if (colorDict != null)
                {
                    workfix.colorDict = colorDict;
                }
                workfix.curys = curys;
                workfix.totalPage = workCodes.Count;
                workfix.currentPage = ss;
                workfix.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }
        }
    }
}
