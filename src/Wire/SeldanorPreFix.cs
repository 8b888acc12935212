/*
 * Draws the same per-work-code sheets as PreFix, but uses SeldanorWorkFix, a closer 350-unit
 * spacing and page numbering.
 */
using Autodesk.AutoCAD.DatabaseServices;

using Fenbevia;

using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class SeldanorPreFix : PreFix
    {
        public override void Draw()
        {
            //获得作图起点
            startPoint = _get_point();
            _current_insert_point = startPoint;
            //设置偏移量
            stride = 350;//偏移量设定的小一些
            // total counts the sheets started so far and becomes the current page.
            int total = 0;
            foreach (string w in workCodes)
            {
                total++;
                SeldanorWorkFix worktangle = new SeldanorWorkFix(w, this.sourceContent, this.tilesContent, this._current_insert_point, allDwg);
                //增加色标的绘制
                if (this.colorDict != null)
                {
                    worktangle.colorDict = this.colorDict;
                }
                #region 子类化接口
                worktangle.curys = curys;
                #endregion

                #region 附加工位数与工位排序
                worktangle.totalPage = this.workCodes.Count;
                // Pages are 1-based in sorted work-code order: with three codes the sheets get
                // 1/3, 2/3 and 3/3 at x offsets 0, 350 and 700.
                worktangle.currentPage = total;
                #endregion
                worktangle.Draw();

                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }
    }
}
