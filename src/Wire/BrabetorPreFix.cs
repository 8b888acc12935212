/*
 * Draws one process card per work code along a horizontal row. Draw asks for the wiring table and
 * a start point, then creates a BrabetorWorkFix for each code with its page number and the shared
 * tables. After each card the insert point moves 500 units right, so three codes start at x, x+500
 * and x+1000.
 */
namespace Wire
{
    public class BrabetorPreFix : PreFix
    {
        public Fenbevia.StringTable wireContent;
        public override void Draw()
        {//绘制当前配置参数下的工序指导表
            this.wireContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选接线表"); //提取图纸信息
            this.startPoint = this._get_point();
            this._current_insert_point = this.startPoint;
            this.stride = 500;
            int nth = 0;
            foreach (string eachCode in this.workCodes)
            {
                nth++;
                WorkFix one = new BrabetorWorkFix(eachCode, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
                if (this.colorDict != null) one.colorDict = this.colorDict;
                one.curys = this.curys;
                one.totalPage = this.workCodes.Count;                   //工序总页数
                one.currentPage = nth;                                  //点位当前页序
                one.workwireContent = wireContent;
                one.Draw();
                //下一工艺卡插入点
                this._current_insert_point = this._current_insert_point + new Autodesk.AutoCAD.Geometry.Vector3d(this.stride, 0, 0);
            }
        }
    }
}
