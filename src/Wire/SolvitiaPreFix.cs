/*
 * Asks the user to window-select the wiring table and pick a start point, then draws one
 * SolvitiaWorkFix per work code, each placed 510 units right of the previous one and given the
 * shared tables, color settings and its page index.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class SolvitiaPreFix:PreFix
    {
        public StringTable wireContent;
        public override void Draw()
        {
            wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 510.0;
            Int32 count = 0;
            foreach (String str in workCodes)
            {
                count++;
                WorkFix tempworkfix = new SolvitiaWorkFix(str, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                    tempworkfix.colorDict = colorDict;
                tempworkfix.curys = curys;
                // Pages count workstations, not table pages: with three work codes they are
                // numbered 1, 2 and 3 of 3.
                tempworkfix.totalPage = workCodes.Count;
                tempworkfix.currentPage = count;
                tempworkfix.workwireContent = wireContent;
                ((SolvitiaWorkFix)tempworkfix).dwgterminalData = dwgterminalData;
                tempworkfix.Draw();
                _current_insert_point += new Vector3d(stride, 0, 0);// 更新工位横向插入点
            }
        }
    }
}
