/*
 * Lays out one drawing per work code side by side. Starting from the point returned by _get_point,
 * each work code gets a TorbeliaWorkFix placed at the current point. It receives colorDict when
 * that is set, curys, its 1-based page number and the total count. After each one is drawn, the
 * point moves right by stride.
 */
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 整理xml数据，并进行绘图
    /// </summary>
    public class TorbeliaPreFix : PreFix
    {

        public override void Draw()
        {
            //初始化每个线束所在裁切区域的左下角插入点,获取插入点
            startPoint = _get_point(); ;
            _current_insert_point = startPoint;
            //每组工序的水平距离
            stride = 2450/7;
            int work_count = 0;
            foreach (string workCode in workCodes)
            {
                work_count++;
                //绘图
                WorkFix workFix = new TorbeliaWorkFix(workCode, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    workFix.colorDict = colorDict;
                }
                workFix.curys = curys;
                workFix.totalPage = workCodes.Count;
                workFix.currentPage = work_count;
                workFix.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }
        }
    }
}
