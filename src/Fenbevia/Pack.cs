/*
 * Places rectangles one after another inside a fixed region, in rows that fill rightward from the
 * top-left corner and then continue downward. Two cursors carry the state between calls. _up_pack
 * is where the next rectangle goes on the current row. _down_pack is the left end of the next row,
 * kept at the lowest bottom edge placed so far. PackOne tries the current row first and then a new
 * row. Its min/max overloads turn the placement into an offset for moving an object whose extents
 * are known. Call order matters, since every successful placement moves the cursors.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
# region 批量打包相关非插件函数
namespace Fenbevia
{
    public class Pack
    {
        /// <summary>
        /// Top-left corner for the next rectangle on the current row.
        /// </summary>
        Point2d _up_pack;//封包上边
        /// <summary>
        /// Left end of the next row; its Y is the lowest bottom edge placed so far.
        /// </summary>
        Point2d _down_pack;//封包下边
        /// <summary>
        /// Lower-right limit: a placed rectangle's lower-right corner must lie strictly left of and
        /// above it.
        /// </summary>
        Point2d _right_down;//封包右下角

        /// <summary>
        /// 封包边界
        /// </summary>
        private Point2d minCorner { get; set; }
        private Point2d maxCorner { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="minCornerPt"></param>
        /// <param name="maxCornerPt"></param>
        public Pack(Point2d minCornerPt, Point2d maxCornerPt)
        {
            minCorner = minCornerPt;
            maxCorner = maxCornerPt;

            // Both cursors start at the region's top-left corner, so the first rectangle goes
            // there.
            _up_pack = new Point2d(minCorner.X, maxCorner.Y);
            _down_pack = new Point2d(minCorner.X, maxCorner.Y);
            _right_down = new Point2d(maxCorner.X, minCorner.Y);
        }
        public Pack(Point2d minCornerPt, Point2d maxCornerPt, Point2d entShift)
        {
            minCorner = minCornerPt;
            maxCorner = maxCornerPt;

            // entShift insets the start and the limit. The first row begins entShift.X right of
            // the left edge, a new row starts entShift.Y below the top, and the limit moves in by
            // entShift.X from the right and entShift.Y from the bottom.
            _up_pack = new Point2d(minCorner.X, maxCorner.Y) + new Vector2d(entShift.X, 0);
            _down_pack = new Point2d(minCorner.X, maxCorner.Y) + new Vector2d(0, -entShift.Y); 
            _right_down = new Point2d(maxCorner.X, minCorner.Y) + new Vector2d(-entShift.X, entShift.Y);
        }
        /// <summary>
        /// 判断是否在内部
        /// </summary>
        /// <param name="rightDownCorner"></param>
        /// <returns></returns>
        bool _is_inside(Point2d rightDownCorner)
        {
            // The comparisons are strict, so a rectangle exactly touching the right or bottom
            // limit is rejected.
            if (rightDownCorner.X < _right_down.X && rightDownCorner.Y > _right_down.Y)
                return true;
            return false;
        }
        /// <summary>
        /// 封装上
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        bool _try_up(Point2d size, out Point2d minPack)
        {
            // Puts the rectangle's top-left at _up_pack. Example: with region (0,0)-(100,100) and
            // size (30,20), the lower-right (30,80) fits, so minPack becomes (0,80), _up_pack
            // moves to (30,100) and _down_pack drops to (0,80).
            Point2d new_right_down = new Point2d(_up_pack.X + size.X, _up_pack.Y - size.Y);
            minPack = new Point2d();
            if (_is_inside(new_right_down))
            {
                minPack = new Point2d(_up_pack.X, new_right_down.Y);//封装前的左下角点
                _up_pack = new Point2d(new_right_down.X, _up_pack.Y);//新的上封装的边界更新

                // Only a rectangle reaching below every earlier one lowers the start of the next
                // row.
                if (new_right_down.Y < _down_pack.Y)
                    _down_pack = new Point2d(minCorner.X, new_right_down.Y);
                return true;
            }
            return false;
        }
        bool _try_down(Point2d size, out Point2d minPack)
        {
            // Starts a new row at _down_pack. Continuing the example, size (80,10) fails on the
            // current row because 30+80 exceeds 100, so it is placed here: lower-right (80,70),
            // minPack (0,70), _up_pack (80,80) and _down_pack (0,70).
            Point2d new_right_down = new Point2d(_down_pack.X + size.X, _down_pack.Y - size.Y);
            minPack = new Point2d();
            if (_is_inside(new_right_down))
            {
                minPack = new Point2d(_down_pack.X, new_right_down.Y);//封装前的左下角点
                _up_pack = new Point2d(new_right_down.X, _down_pack.Y);//新的上封装的边界更新
                _down_pack = minPack;
                return true;
            }
            return false;
        }


        /// <summary>
        /// 封装一个区域外接矩形小于左下角点size点
        /// </summary>
        /// <param name="size">外接矩形大小</param>
        /// <param name="minPack">区域外接矩形的左下角点</param>
        /// <returns></returns>
        public bool PackOne(Point2d size, out Point2d minPack)
        {
            // A failed attempt leaves the cursors unchanged. When both attempts fail, minPack is
            // (0,0) and nothing moves.
            if (_try_up(size, out minPack))
                return true;

            if (_try_down(size, out minPack))
                return true;

            return false;
        }
        /// <summary>
        /// 封装一个区域外接矩形小于左下角点size点
        /// </summary>
        /// <param name="min">区域外接矩形的左下角点</param>
        /// <param name="max">区域外接矩形的右上角点</param>
        public bool PackOne(Point2d min, Point2d max, out Point2d shift)
        {
            Point2d minPack = new Point2d();
            // size is the extent held as a point, and shift is the offset from min to the packed
            // lower-left corner. Example: min (5,5) and max (35,25) give size (30,20); if packed
            // at (0,80), shift is (-5,75).
            Point2d size = max - min.GetAsVector();
            shift = new Point2d(0, 0);
            if (PackOne(size, out minPack))
            {
                shift = minPack - min.GetAsVector();
                return true;
            }
            return false;
        }
        public bool PackOne(Point2d size, out Point2d minPack, bool vertical)
        {
            // With vertical true the current row is skipped, so every rectangle starts a new row
            // and they stack down the left side.
            if (!vertical && _try_up(size, out minPack)) return true;

            if (_try_down(size, out minPack)) return true;

            return false;
        }
        public bool PackOne(Point2d min, Point2d max, out Point2d shift, bool vertical)
        {
            Point2d minPack = new Point2d();
            Point2d size = max - min.GetAsVector();
            shift = new Point2d(0, 0);
            if (PackOne(size, out minPack, vertical))
            {
                shift = minPack - min.GetAsVector();
                return true;
            }
            return false;
        }
    }
};
#endregion
