/*
 * Lays out one IxnotixWorkFix sheet per work code in a row, starting from a picked point and
 * stepping 350 units to the right for each sheet. Each sheet gets the shared source rows, title
 * data, colors and curys, and is given its page number and the total page count before it draws,
 * because its title block prints both.
 */
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Fenbevia;

namespace Wire
{
    public class IxnotixPreFix : PreFix
    {
        public List<IxnotixWorkFix> allIxnotixWorkFix { get; set; }
        Point3d firstpoint = new Point3d();

        public IxnotixPreFix()
        {
            allIxnotixWorkFix = new List<IxnotixWorkFix>();
        }

        public override void Draw()
        {
            // firstpoint keeps the picked origin, since _current_insert_point is advanced per
            // sheet.
            startPoint = _get_point();
            firstpoint = startPoint;

            _current_insert_point = startPoint;
            stride = 350;
            int i = 0;
            // With a start of (0,0) and three work codes, the sheets are drawn at (0,0), (350,0)
            // and (700,0) as pages 1, 2 and 3 of 3.
            foreach (var item in workCodes)
            {
                i++;
                WorkFix wf = new IxnotixWorkFix(item, sourceContent, tilesContent, _current_insert_point, allDwg);
                // colorDict is only copied when it is set, so otherwise the sheet keeps its own
                // value.
                if (this.colorDict != null)
                {
                    wf.colorDict = this.colorDict;
                }
                wf.curys = this.curys;
                // The cast always holds because wf was just created as a IxnotixWorkFix.
                allIxnotixWorkFix.Add((IxnotixWorkFix)wf);
                // Page values must be set before Draw, because DrawTable reads them into the title
                // block.
                wf.totalPage = workCodes.Count;
                wf.currentPage = i;
                wf.Draw();
                _current_insert_point += new Vector3d(stride, 0, 0);
            }
            pack();
        }
        public void pack()
        {

        }
    }
}
