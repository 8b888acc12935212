/*
 * Draws one process card per work code, each a PririrexWorkFix placed 400 units to the right of
 * the previous one from a picked start point, with page numbers running from 1 to the number of
 * work codes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class PririrexPreFix : PreFix
    {
        //只是针对连线束有进行进一步继承
        //可能出现表头绘制不同才另起一个绘制表头函数

        /// <summary>
        /// 工艺卡头部绘制每个工位一个工艺卡
        /// </summary>
        public override void Draw()
        {
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 400;
            int count = 0;
            WorkFix workfix;
            foreach (var workCode in this.workCodes)
            {
                count++;
                workfix = new PririrexWorkFix(workCode, sourceContent, tilesContent, _current_insert_point, allDwg);

                // colorDict is copied only when set; otherwise the work fix keeps its own value.
                if (this.colorDict != null)
                {
                    workfix.colorDict = this.colorDict;
                }
                workfix.curys = this.curys;
                workfix.totalPage = workCodes.Count;
                workfix.currentPage = count;
                workfix.Draw();
                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }
    }
}
