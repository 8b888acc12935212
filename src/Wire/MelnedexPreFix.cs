/*
 * Builds the whole pre-assembly drawing. It first asks the user to box-select the wire table, then
 * draws one MelnedexWorkFix per work code side by side, each receiving the shared tables, colors
 * and its own page number.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 预装图工序
    /// </summary>
    public class MelnedexPreFix : PreFix
    {        
        /// <summary>
        /// 从CAD图中框选得到的单支线构成号表
        /// </summary>
        public StringTable wireConstruct;
        /// <summary>
        /// 重载了绘制PreFix.Draw函数之前，应当解析单支线构成号表，
        /// WorkFix绘图时，需要从单支线构成号表查看看板号
        /// </summary>
        public override void Draw()
        {
            // 1、解析单支线构成号表
            try
            {
                wireConstruct = Fenbevia.TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            } catch
            {
                // If selecting or parsing throws, an empty table is used, so drawing continues
                // with empty 看板号 values.
                wireConstruct = new StringTable();
            }

            // 2、准备开始绘制预装图
            startPoint = _get_point();
            _current_insert_point = startPoint;
            // Each work code's sheet starts 580 units right of the previous one: x0, x0+580,
            // x0+1160.
            stride = 580.0;
            var i = 0;
            foreach (var item in workCodes)
            {
                i += 1;
                //一个工作编号对应一个工序
                WorkFix wf = new MelnedexWorkFix(item, sourceContent, tilesContent, _current_insert_point, allDwg);
                if (colorDict != null) wf.colorDict = colorDict;
                wf.curys = curys;
                wf.totalPage = workCodes.Count; 
                // Pages are numbered from 1 up to workCodes.Count.
                wf.currentPage = i;
                ((MelnedexWorkFix)wf).workwireConstruct = wireConstruct;
                wf.ljqtable = ljqtable;
                wf.tsljqtable = tsljqtable;
                wf.Draw();
                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }


    }
}
