/*
 * Draws one pre-assembly sheet per entry in workCodes, placing them in a row from a point read by
 * _get_point, and gives each sheet its page number and the total page count.
 */
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 预装配绘制
    /// </summary>
    public class CyderelPreFix : PreFix
    {
        /// <inheritdoc />
        public override void Draw()
        {
            // 确定预装配图的起始位置
            startPoint = _get_point();
            _current_insert_point = startPoint;

            //图框之间的间隔距离
            stride = 350;
            int num = 0;
            foreach (var p in workCodes)
            {
                num++;
                WorkFix wf = new CyderelWorkFix(p, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    wf.colorDict = colorDict;
                }
                wf.curys = curys;
                wf.totalPage = workCodes.Count;
                // With three work codes the sheets are numbered 1, 2 and 3 of 3, at x, x + 350 and
                // x + 700.
                wf.currentPage = num;
                wf.Draw();
                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }
    }
}
