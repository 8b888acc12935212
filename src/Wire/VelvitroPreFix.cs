/*
 * Prompts the user to box-select the wiring table, then draws one work sheet per work code. Each
 * sheet is placed 440 units to the right of the previous one and receives the shared source,
 * title, color and wiring-table data, plus its page number and the page total.
 */
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    public class VelvitroPreFix : PreFix
    {
        // 线表文件
        public Fenbevia.StringTable wireContent;

        public override void Draw()
        {
            wireContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选接线表");

            startPoint = _get_point();
            _current_insert_point = startPoint;
            stride = 440.0;

            int index = 0;
            foreach (var item in workCodes)
            {
                // Incremented before use, so pages run from 1 to workCodes.Count.
                index++;
                WorkFix Work = new VelvitroWorkFix(item, sourceContent, tilesContent, _current_insert_point, allDwg);

                if (colorDict != null)
                {
                    Work.colorDict = colorDict;
                }

                Work.totalPage = workCodes.Count;
                Work.currentPage = index;

                Work.workwireContent = wireContent;

                Work.curys = curys;
                Work.Draw();
                _current_insert_point += new Autodesk.AutoCAD.Geometry.Vector3d(stride, 0, 0);
            }
        }
    }
}
