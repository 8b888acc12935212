/*
 * Lays out a whole-drawing card as a single work header: one AllWorkFix, drawn as page 1 of 1,
 * gets this card's content and the optional color dictionary.
 */
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class AllPreFix:PreFix
    {
        public override void Draw() // 全图预装工艺卡，底图预装工艺卡只有一个基础头， 且如果需要绘制连接器，都摆放在和接断一样的位置
        {
            this.startPoint = _get_point();
            this._current_insert_point = startPoint;               
            AllWorkFix allWorkFix = new AllWorkFix("", this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
            if (this.colorDict != null)
            {
                allWorkFix.colorDict = this.colorDict;
            }
            allWorkFix.totalPage = 1;
            allWorkFix.currentPage = 1;
            allWorkFix.Draw();
            // After drawing, the insert point moves right by stride, so the next position sits
            // beside this card.
            this._current_insert_point = this._current_insert_point + new Autodesk.AutoCAD.Geometry.Vector3d(this.stride, 0, 0);

        }
    }
}
