/*
 * Drawing helper over the active AutoCAD document. The constructor opens one transaction and opens
 * model space for writing, and each Draw method appends a new entity there and returns its
 * ObjectId. Changes stay pending until Commit commits and disposes that transaction, so Commit has
 * to follow every Draw, Hide and SetLineType call on an instance. Lines, polylines and text take
 * their color from the public properties through _apply_config, and text also takes its height and
 * width factor there; circles and points do not. Rotated text is built at the origin, turned by
 * _gen_rotate_matrix and only then moved to its insertion point.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
namespace Fenbevia
{
    public class CadSimpleSkitch : Wire.Archtec
    {
        private Document _doc;
        private Database _database;
        private Autodesk.AutoCAD.EditorInput.Editor _ed;
        /// <summary>
        /// Held open from construction until Commit; every entity created or edited by this
        /// instance belongs to this transaction.
        /// </summary>
        private Transaction _transaction;
        private BlockTable _blockTable;
        /// <summary>
        /// Model space is opened for write once here, so each Draw method can append to it without
        /// reopening it.
        /// </summary>
        private BlockTableRecord _blockTableRecord;

        // 文字属性
        public int textcolor { get; set; }
        /// <summary>
        /// _apply_config applies this to every DBText. The text overloads that take a height set
        /// their own height afterwards and so override it.
        /// </summary>
        public Double textheight { get; set; }
        public Double textwidth { get; set; }
        // 线条属性
        public int linecolor { get; set; }

        public CadSimpleSkitch()
        {
            _doc = Application.DocumentManager.MdiActiveDocument;
            _ed = _doc.Editor;
            _database = _doc.Database;
            _transaction = _doc.TransactionManager.StartTransaction();
            _blockTable = _transaction.GetObject(_database.BlockTableId, OpenMode.ForRead) as BlockTable;
            _blockTableRecord = _transaction.GetObject(_blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            // 初始化属性
            textcolor = 0;
            textheight = 2.5;
            textwidth = 0.8;
            // In AutoCAD, color index 0 means ByBlock. These values stay in force until loadConfig
            // or a caller changes them.
            linecolor = 0;
            // loadConfig runs only when the exact type is CadSimpleSkitch. A derived class keeps
            // the defaults above unless it loads settings itself.
            if (this.GetType() == typeof(CadSimpleSkitch))
            {
                loadConfig();
            }
        }
        
        /// <summary>
        /// Builds a rotation about the origin that turns the X axis onto the direction from pt1 to
        /// pt2. With c = dx/len and s = dy/len, the upper block is [c -s; s c], so cosRad holds the
        /// sine and cosRad2 the cosine. Example: pt1 (1,1) and pt2 (1,3) give c 0 and s 1, a 90°
        /// turn. Coincident points return the identity.
        /// </summary>
        private static Matrix3d _gen_rotate_matrix(Point2d pt1, Point2d pt2)
        {
            var v = pt2 - pt1.GetAsVector();
            var vlen = Math.Sqrt(v.X * v.X + v.Y * v.Y);
            if (vlen == 0)
            {
                return Matrix3d.Identity;
            }
            var cosRad = v.Y / vlen;
            var cosRad2 = v.X / vlen;
            var mat = new double[]{
                cosRad2, -cosRad, 0, 0,
                cosRad, cosRad2, 0, 0,
                0, 0, 1, 0,
                0, 0, 0, 1
            };
            return new Matrix3d(mat);
        }
        /// <summary>
        /// Returns the direction angle from pt1 to pt2 in radians, within [0, 2π). It takes
        /// asin(|dy|/len) and places the result by quadrant. Example: (-1,1) gives π/4, then π -
        /// π/4 = 3π/4; (0,-1) reaches the third branch and gives 3π/2. Axis vectors take the first
        /// matching branch, so (1,0) gives 0 and (-1,0) gives π. Zero length returns 0.
        /// </summary>
        private static double _get_rotate_angle(Point2d pt1, Point2d pt2)
        {
            var v = pt2 - pt1.GetAsVector();
            var vlen = Math.Sqrt(v.X * v.X + v.Y * v.Y);
            if (vlen == 0)
            {
                return 0;
            }
            var cosRad = Math.Abs(v.Y / vlen);
            var cosRad2 = Math.Asin(cosRad);
            var pi = Math.PI;
            if (v.X >= 0 && v.Y >= 0)
            {
                return cosRad2;
            }
            if (v.X <= 0 && v.Y >= 0)
            {
                return pi - cosRad2;
            }
            if (v.X <= 0 && v.Y <= 0)
            {
                return pi + cosRad2;
            }
            if (v.X >= 0 && v.Y <= 0)
            {
                return pi * 2 - cosRad2;
            }
            return 0;
        }

        /// <summary>
        /// Replaces database defaults with the instance settings. A DBText gets textcolor,
        /// textheight and textwidth as its width factor. Any other Curve, such as a Line or
        /// Polyline, gets linecolor. Other entity kinds are left as they are. Callers run this
        /// after SetDatabaseDefaults so the configured values are the ones that remain.
        /// </summary>
        private void _apply_config(Entity entity)
        {
            if (entity is DBText)
            {
                entity.ColorIndex = textcolor;
                ((DBText)entity).Height = textheight;
                ((DBText)entity).WidthFactor = textwidth;
            }
            else if (entity is Curve)
            {
                entity.ColorIndex = linecolor;
            }

        }

        #region 单件绘制函数
        # region 基本图形绘制
        /// <summary>
        /// 方型灯点
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public ObjectId DrawSqure(Point2d center, Point2d size)
        {
            // size holds half extents, so the corners are center ± size. Example: center (10,5)
            // and size (2,1) give (12,6), (12,4), (8,4), (8,6). DrawPolyLine prepends each one, so
            // the closed polyline stores them in reverse order.
            var p1 = new Point2d(size.X, size.Y);
            var p2 = new Point2d(size.X, -size.Y);
            var p3 = new Point2d(-size.X, -size.Y);
            var p4 = new Point2d(-size.X, size.Y);
            List<Point2d> v = new List<Point2d>();
            v.Add(p1 + center.GetAsVector());
            v.Add(p2 + center.GetAsVector());
            v.Add(p3 + center.GetAsVector());
            v.Add(p4 + center.GetAsVector());
            return DrawPolyLine(v, true);
        }
        /// <summary>
        /// 绘制线段
        /// </summary>
        /// <param name="startPt"></param>
        /// <param name="endPt"></param>
        /// <returns></returns>
        public ObjectId DrawLine(Point3d startPt, Point3d endPt)
        {
            // After AppendEntity the line has an Id. AddNewlyCreatedDBObject ties it to the open
            // transaction so that Commit saves it.
            Line line = new Line(startPt, endPt);
            line.SetDatabaseDefaults();
            _apply_config(line);
            _blockTableRecord.AppendEntity(line);
            _transaction.AddNewlyCreatedDBObject(line, true);
            return line.Id;
        }

        /// <summary>
        /// 绘制多段线
        /// </summary>
        /// <param name="coords">多段线坐标点列表</param>
        /// <param name="closed">是否闭合</param>
        /// <returns></returns>
        public ObjectId DrawPolyLine(List<Point2d> coords, bool closed)
        {
            Polyline line = new Polyline();
            line.SetDatabaseDefaults();
            foreach (Point2d item in coords)
            {
                // Inserting at index 0 prepends, so the vertices end up in the reverse order of
                // coords. Bulge and both widths are 0, which gives straight segments of zero
                // width.
                line.AddVertexAt(0, item, 0, 0, 0);
            }
            if (closed)
            {
                line.Closed = true;
            }
            _apply_config(line);
            _blockTableRecord.AppendEntity(line);
            _transaction.AddNewlyCreatedDBObject(line, true);
            return line.Id;
        }


        /// <summary>
        /// 绘制圆
        /// </summary>
        /// <param name="center"></param>
        /// <returns></returns>
        public ObjectId DrawCircle(Point3d center)
        {
            Point3d centerPt = center;
            // The radius is fixed at 2.0. This overload and the next one skip SetDatabaseDefaults
            // and _apply_config and set color index 7, so linecolor has no effect on circles.
            Circle circle = new Circle(centerPt, Vector3d.ZAxis, 2.0);
            circle.ColorIndex = 7;
            _blockTableRecord.AppendEntity(circle);
            _transaction.AddNewlyCreatedDBObject(circle, true);
            return circle.Id;
        }

        public ObjectId DrawCircle(Point3d center, double r)
        {
            Point3d centerPt = center;
            Circle circle = new Circle(centerPt, Vector3d.ZAxis, r);
            circle.ColorIndex = 7;
            _blockTableRecord.AppendEntity(circle);
            _transaction.AddNewlyCreatedDBObject(circle, true);
            return circle.Id;
        }


        /// <summary>
        /// 绘制点
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public ObjectId DrawPoint(Point2d location)
        {
            // Z is set to 0, and the point gets no configured color.
            var pt = new Point3d(location.X, location.Y, 0);
            DBPoint dbpt = new DBPoint(pt);
            _blockTableRecord.AppendEntity(dbpt);
            _transaction.AddNewlyCreatedDBObject(dbpt, true);
            return dbpt.Id;
        }

        /// <summary>
        /// 绘制文字
        /// </summary>
        /// <param name="textString">文字内容</param>
        /// <param name="pt">插入点</param>
        /// <param name="dir">方向</param>
        /// <returns></returns>
        public ObjectId DrawText(string textString, Point2d pt, Point2d dir, char align)
        {
            var dbText = new DBText();
            dbText.SetDatabaseDefaults();
            // The text starts at the origin because _gen_rotate_matrix rotates about the origin.
            // That lets the text turn to the pt-to-dir direction without moving, and Position is
            // set to pt only afterwards.
            dbText.Position = new Point3d(0, 0, 0);
            _apply_config(dbText);
            dbText.TextString = textString;
            // 生成一个方向矩阵
            var rotateMatrix = _gen_rotate_matrix(pt, dir);
            dbText.TransformBy(rotateMatrix);
            // Upper- or lower-case L, C and R choose the mode; any other character falls back to
            // left.
            switch (align)
            {
                case 'L':
                case 'l':
                    dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                    break;
                case 'C':
                case 'c':
                    dbText.HorizontalMode = TextHorizontalMode.TextCenter;
                    break;
                case 'R':
                case 'r':
                    dbText.HorizontalMode = TextHorizontalMode.TextRight;
                    break;
                default:
                    dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                    break;
            }
            dbText.Position = new Point3d(pt.X, pt.Y, 0);
            switch (align)//直接添加未对齐情况,否则添加txt不可见
            {
                case 'L':
                case 'l':
                    break;
                default:
                    // For center and right modes AutoCAD places the text by AlignmentPoint, so it
                    // is set to pt as well. Left-aligned text is placed by Position alone.
                    dbText.AlignmentPoint = new Point3d(pt.X, pt.Y, 0);
                    break;
            }
            _blockTableRecord.AppendEntity(dbText);
            _transaction.AddNewlyCreatedDBObject(dbText, true);
            return dbText.Id;
        }

        /// <summary>
        /// Gives unrotated, left-aligned text at pt. The explicit height replaces textheight, while
        /// color and width factor still come from the settings.
        /// </summary>
        public ObjectId DrawText(string textString, Point3d pt, double textHeight)
        {
            var dbText = new DBText();
            dbText.SetDatabaseDefaults();
            dbText.Position = pt;
            _apply_config(dbText);
            dbText.Height = textHeight;
            dbText.TextString = textString;
            _blockTableRecord.AppendEntity(dbText);
            _transaction.AddNewlyCreatedDBObject(dbText, true);
            return dbText.Id;
        }
        /// <summary>
        /// 绘制文字
        /// </summary>
        /// <param name="textString">文字内容</param>
        /// <param name="pt">插入点</param>
        /// <param name="dir">方向</param>
        /// <returns></returns>
        public ObjectId DrawText(string textString, Point2d pt, Point2d dir, double textHeight)
        {
            // Uses the same rotate-then-place order as the aligned overload but has no alignment
            // step, so the text is always left-aligned at pt with the given height.
            var dbText = new DBText();
            dbText.SetDatabaseDefaults();
            dbText.Position = new Point3d(0, 0, 0);
            _apply_config(dbText);
            dbText.Height = textHeight;
            dbText.TextString = textString;
            // 生成一个方向矩阵
            var rotateMatrix = _gen_rotate_matrix(pt, dir);
            dbText.TransformBy(rotateMatrix);
            dbText.Position = new Point3d(pt.X, pt.Y, 0);
            _blockTableRecord.AppendEntity(dbText);
            _transaction.AddNewlyCreatedDBObject(dbText, true);
            return dbText.Id;
        }
        /// <summary>
        /// 绘制文字
        /// </summary>
        /// <param name="textString">文字内容</param>
        /// <param name="pt">插入点</param>
        /// <param name="dir">方向</param>
        /// <returns></returns>
        public ObjectId DrawText(string textString, Point2d pt, Point2d dir, double textHeight, char align)
        {
            // Combines an explicit height with the alignment handling of the first rotated
            // overload.
            var dbText = new DBText();
            dbText.SetDatabaseDefaults();
            dbText.Position = new Point3d(0, 0, 0);
            _apply_config(dbText);
            dbText.Height = textHeight;
            dbText.TextString = textString;
            // 生成一个方向矩阵
            var rotateMatrix = _gen_rotate_matrix(pt, dir);
            dbText.TransformBy(rotateMatrix);
            switch (align)
            {
                case 'L':
                case 'l':
                    dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                    break;
                case 'C':
                case 'c':
                    dbText.HorizontalMode = TextHorizontalMode.TextCenter;
                    break;
                case 'R':
                case 'r':
                    dbText.HorizontalMode = TextHorizontalMode.TextRight;
                    break;
                default:
                    dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                    break;
            }
            dbText.Position = new Point3d(pt.X, pt.Y, 0);
            switch (align)//因对齐设置不为Left时二次设置插入点会调整位置,故此时不进行重复设置避免对齐错误
            {
                case 'L':
                case 'l':
                    break;
                default:
                    dbText.AlignmentPoint = new Point3d(pt.X, pt.Y, 0);
                    break;
            }
            _blockTableRecord.AppendEntity(dbText);
            _transaction.AddNewlyCreatedDBObject(dbText, true);
            return dbText.Id;
        }
        /// <summary>
        /// 绘制文字
        /// </summary>
        /// <param name="textString">文字内容</param>
        /// <param name="pt">插入点</param>
        /// <param name="dir">方向</param>
        /// <returns></returns>
        public ObjectId DrawText(string textString, Point2d pt, Point2d dir, double textHeight, double textWidthFactor, char align)
        {
            // The explicit height and width factor both override the configured values, so
            // textcolor is the only setting from _apply_config that stays.
            var dbText = new DBText();
            dbText.SetDatabaseDefaults();
            dbText.Position = new Point3d(0, 0, 0);
            _apply_config(dbText);
            dbText.Height = textHeight;
            dbText.WidthFactor = textWidthFactor;
            dbText.TextString = textString;
            // 生成一个方向矩阵
            var rotateMatrix = _gen_rotate_matrix(pt, dir);
            dbText.TransformBy(rotateMatrix);
            switch (align)
            {
                case 'L':
                case 'l':
                    dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                    break;
                case 'C':
                case 'c':
                    dbText.HorizontalMode = TextHorizontalMode.TextCenter;
                    break;
                case 'R':
                case 'r':
                    dbText.HorizontalMode = TextHorizontalMode.TextRight;
                    break;
                default:
                    dbText.HorizontalMode = TextHorizontalMode.TextLeft;
                    break;
            }
            dbText.Position = new Point3d(pt.X, pt.Y, 0);//先修改对齐坐标后修改对齐设置会导致位置修正错误
            switch (align)//因对齐设置不为Left时二次设置插入点会调整位置,故此时不进行重复设置避免对齐错误
            {
                case 'L':
                case 'l':
                    break;
                default:
                    dbText.AlignmentPoint = new Point3d(pt.X, pt.Y, 0);
                    break;
            }
            _blockTableRecord.AppendEntity(dbText);
            _transaction.AddNewlyCreatedDBObject(dbText, true);
            return dbText.Id;
        }

        #endregion
        #endregion
        /// <summary>
		/// 将绘图实体设置为不可见
		/// </summary>
		/// <param name="id"></param>
        public void Hide(ObjectId id)
        {
            // Opens the entity for write inside the shared transaction; the hidden state is saved
            // only if Commit succeeds.
            Entity entity = _transaction.GetObject(id, OpenMode.ForWrite) as Entity;
            entity.Visible = false;
        }

        /// <summary>
        /// 更改线型
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lineType"></param>
        public void SetLineType(ObjectId id, string lineType)
        {
            Entity entity = (Entity)_transaction.GetObject(id, OpenMode.ForWrite);
            // Any exception thrown by the assignment is discarded, and the entity keeps its
            // previous linetype.
            try
            {
                entity.Linetype = lineType;
            }
            catch { };
        }
        /// <summary>
        /// 提交数据库更新
        /// </summary>
        public void Commit()
        {
            // Dispose runs in finally even when Commit throws, which drops the uncommitted changes
            // while the exception propagates. After this the instance's transaction is disposed,
            // so any later Draw call would run against a closed transaction.
            try
            {
                _transaction.Commit();
            }
            finally
            {
                _transaction.Dispose();
            }
        }
    }
}
