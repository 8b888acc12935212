/*
 * Asks the user to box-select the wiring table and pick a start point, then draws one
 * QuadafenWorkFix for each work code, left to right. Every work receives the same colour settings,
 * selected table and terminal list, plus its page number out of the total, counted from 1. The
 * insert point moves 350 units to the right after each work.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Fenbevia;
using System.Windows.Forms;

namespace Wire
{
    /// <summary>
    /// 接线图绘制
    /// </summary>
    public class QuadafenPreFix : PreFix
    {
        #region 宽高
        public StringTable wireContent;

        #endregion //宽高

        #region 绘图
        /// <summary>
        /// 绘制接线图
        /// </summary>
        public override void Draw()
        {
            wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 350.0;
            #region 遍历绘制
            int currentPage = 0;
            foreach (string wcode in workCodes)
            {
                currentPage++;
                WorkFix w = new QuadafenWorkFix(wcode, sourceContent, tilesContent, _current_insert_point, allDwg);

                // colorDict is passed on only when set, so a null leaves the work's own value
                // unchanged.
                if (colorDict != null)
                {
                    w.colorDict = colorDict;
                }
                w.curys = curys;
                w.totalPage = workCodes.Count;
                w.currentPage = currentPage;
                w.workwireContent = wireContent;
                (w as QuadafenWorkFix).dwgterminalData = dwgterminalData;//附值图纸端子清单
                w.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
                
            }
            #endregion //遍历绘制
        }
        #endregion //绘图
    }
}
