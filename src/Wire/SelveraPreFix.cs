/*
 * Lays out one station drawing per work code in a horizontal row, starting at a point the user
 * picks, and draws each one as a SelveraWorkFix.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using Fenbevia;
using System.Windows;



namespace Wire
{
    public class SelveraPreFix : PreFix
    {
        public List<SelveraWorkFix> allSelveraWorkFix { get; set; }

        private Point3d firstpoint = default(Point3d);

        public SelveraPreFix()
            : base()
        {
            this.allSelveraWorkFix = new List<SelveraWorkFix>();
        }

        public override void Draw()
        {
            /*获得用户目标起始*/
            this.startPoint = this._get_point();
            firstpoint = this.startPoint;
            this._current_insert_point = this.startPoint;

            // Stations are 350 units apart: with a start at (0,0) the third lands at (700,0).
            stride = 350;

            int index = 0;

            foreach (string i in workCodes)
            {
                index++;

                WorkFix workx = new SelveraWorkFix(i, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);

                if (this.colorDict != null)
                {
                    workx.colorDict = this.colorDict;
                }

                workx.curys = this.curys;

                this.allSelveraWorkFix.Add((SelveraWorkFix)workx);

                // Page numbers are 1-based in work-code order, and the total equals the work-code
                // count.
                workx.totalPage = workCodes.Count;
                workx.currentPage = index;
                workx.Draw();

                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }
        }
    }
}
