/*
 * Lays out one work-station label per work code, left to right from the picked point. Each
 * LordevexWorkFix receives the shared source rows, colours and curys, plus its page number and the
 * work-code count as total pages. It then draws itself, and the insert point moves 350 along X.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    /// <summary>
    /// 路线标识。
    /// </summary>
    public class LordevexPreFix : PreFix
    {
        public override void Draw()
        {
            //插入点查询
            startPoint = _get_point();
            _current_insert_point = startPoint;
            //确定步进值。---按块定义
            stride = 350;

            int current_work_index = 0;

            foreach (string workcode in workCodes)
            {
                // Page numbers are 1-based.
                current_work_index++;
                //单工位标识生成器
                WorkFix Worker = new LordevexWorkFix(workcode, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    Worker.colorDict = this.colorDict;
                }
                Worker.curys = this.curys;
                Worker.totalPage = workCodes.Count;
                Worker.currentPage = current_work_index;
                Worker.Draw();
                //确定下一个插入位置
                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }
    }
}
