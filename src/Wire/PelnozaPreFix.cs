/*
 * Lays out one preinstall drawing per work code in a row, starting from the point _get_point
 * returns and stepping 320 to the right for each one. Each work view gets the shared tables,
 * colors and state, and its page number is its 1-based place among workCodes.
 */
using System.Windows;


using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 预装工作【前管】
    /// </summary>
    public class PelnozaPreFix : PreFix
    {
        public override void Draw()
        {
            //获取每个预装图起点，图库原有自定义决定每个预装工位图创建过程起点的 methed：
            startPoint = _get_point();

            //当前插入点从起点开始
            _current_insert_point = startPoint;


            // With a start X of 0, the third work code starts at X = 640.
            stride = 320;
            int i = 0;
            foreach (string item in workCodes)
            {
                //布局好每个工位的起点，以用于绘制每个工位
                i++;
                WorkFix ptr = new PelnozaWorkFix(item, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                    ptr.colorDict = colorDict;
                ptr.totalPage = workCodes.Count;
                // Page numbers count from 1 in the order of workCodes; totalPage is the number of
                // codes.
                ptr.currentPage = i;
                //增加预装图状元信息
                ptr.curys = this.curys;
                ptr.curyztx = this.curyztx;
                ptr.ljqtable = this.ljqtable;
                ptr.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);
            }
        }


    }
}
