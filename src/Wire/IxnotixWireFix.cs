/*
 * Draws a wire's color-ring block and, when mirror is set, reflects its parts across a vertical
 * axis at the block's insert X without leaving text reading backwards. DrawSeHuan creates the ring
 * block under the name SEHUAN and computes the axis. It then opens each created entity in a
 * transaction and passes it to _mirror_shift. _mirror_shift treats block references, MText, DBText
 * and all other entities differently, using _mirror_matrix to build each reflection.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using System.Xml.Linq;
using System.Runtime.Remoting.Messaging;
using System.Linq.Expressions;

namespace Wire
{
    public  class IxnotixWireFix : WireFix
    {
        public IxnotixWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "昆山葓桥预装";
        }

        /// <summary>
        /// Reflects across the vertical line x = mirror_X; with mirror_X = 100, point (120,5) maps
        /// to (80,5).
        /// </summary>
        protected  Matrix3d _mirror_matrix(double mirror_X)
        {
            Matrix3d mir = Matrix3d.Mirroring(new Line3d(new Point3d(mirror_X, 0, 0), new Point3d(mirror_X, 10, 0)));
            return mir;
        }
        protected  void _mirror_shift(Entity ent, Matrix3d mirrorMatrix)
        {
            // A block reference is only moved to the mirrored spot of its position and is not
            // flipped. For a position (120,5) and an axis at 100, that is a shift of (-40,0).
            if (ent is BlockReference)
            {
                //属性块可以按照位置进行transformy，不用像文本那样位置鹤反向处理
                BlockReference BR = ent as BlockReference;
                Point3d point = BR.Position;
                Point3d point2 = point.TransformBy(mirrorMatrix);

                Matrix3d dispMat = Matrix3d.Displacement(point2 - point);
                ent.TransformBy(dispMat);
                return;
            }
            else if (ent is MText)
            {
                MText mtext = ent as MText;
                // The MText is mirrored as a whole, then mirrored again about the center X of its
                // own bounding points. The net result is the mirrored position with text that
                // still reads normally.
                ent.TransformBy(mirrorMatrix);
                Point3dCollection boundingBoxPoints = mtext.GetBoundingPoints();
                List<Point3d> xList = new List<Point3d>();
                List<Point3d> xListd = new List<Point3d>();
                foreach (Point3d point in boundingBoxPoints)
                {
                    xList.Add(point);
                    xListd.Add(point);
                }
                // One copy is sorted by ascending X and one by descending X, so the first item of
                // each holds the minimum and the maximum X.
                xList.Sort((p, q) => p.X.CompareTo(q.X));
                xListd.Sort((p, q) => q.X.CompareTo(p.X));
                /* 对于矩形的四个点，取其中最大和最小的x计算出中值就能找到对称轴。*/
                double mirroredX = (xList[0].X + xListd[0].X) / 2;
                Matrix3d mirrorMatrix2 = _mirror_matrix(mirroredX);
                ent.TransformBy(mirrorMatrix2);
          
                return;

            }
            else if (ent is DBText)
            {
                DBText dBText = ent as DBText;
                // The original extents are kept, because the mirrored text must end up where its
                // mirrored box would lie.
                Extents3d path0 = ent.GeometricExtents;//原先的文本包围盒
                Point3d arg0 = path0.MinPoint;
                Point3d argb0 = path0.MaxPoint;
                Point3d arg= arg0.TransformBy(mirrorMatrix);//矫正前的镜像包围盒，最小角点和最大角点对调了
                Point3d argb = argb0.TransformBy(mirrorMatrix);
                // Mirroring swaps the left and right corners, so the mirrored max corner's X
                // together with the mirrored min corner's Y gives the new lower-left target.
                Vector3d newd = new Vector3d(argb.X, arg.Y, argb.Z);
                // Toggling IsMirroredInX before the mirror transform cancels the flip of the
                // glyphs, so only the placement is reflected.
                dBText.IsMirroredInX = !dBText.IsMirroredInX;
                ent.TransformBy(mirrorMatrix);//将包围盒的最小角点和最大角点对调了的文本镜像一次，从而还原原文本的包围盒
                Extents3d path = ent.GeometricExtents;//文本镜像矫正后，获取文本的包围盒，
                //此时文本本身是对的，但镜像选择统一情况下（都以最小角点为准）前后矫正产生的多一次矫正，需要对文本进行再次的调整，使得文本的最小角点坐标还原为矫正前的数值
                Point3d pv = path.MinPoint;
                // The text is then shifted so that its new extents' minimum corner lands on the
                // target corner.
                Vector3d vc = newd.Subtract(pv.GetAsVector());
                Matrix3d x= Matrix3d.Displacement(vc);
                ent.TransformBy(x);
            }
            else
            {
                // Lines, rectangles and other geometry are simply reflected.
                ent.TransformBy(mirrorMatrix);
            }
        }
        public override void DrawSeHuan()
        {
            // The wire description is taken into a new pair, so the block name can be swapped to
            // SEHUAN without changing describ.
            StringPair newdesc = new StringPair();
            newdesc = newdesc + describ;
            newdesc.Remove("块名");
            newdesc.Add("块名", "SEHUAN");
            // entitys is replaced by the ObjectIds of the newly applied ring block, with Z forced
            // to 0.
            this.entitys = AttribBlock.ApplyBlock(newdesc, new Point3d(insertPoint.X, insertPoint.Y, 0));//通过属性块新建色环块addNewlyCreatedDBObject，色环块图形绘制成功
            double arg = Convert.ToDouble(newdesc["插入点X"]) + insertPoint.X;//通过计算出对称轴坐标，对新建色环块的文字和矩形同时进行镜像
            Matrix3d mat = _mirror_matrix(arg);
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            // Every entity is opened for write even when mirror is false. Disposing in finally
            // without Commit aborts the changes if mirroring throws.
            Transaction tr = database.TransactionManager.StartTransaction();
            try
            {
                foreach (ObjectId id in this.entitys)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                    if (mirror)
                    {
                        _mirror_shift(ent, mat);
                    }
                }
                tr.Commit();
            }
            finally
            {
                tr.Dispose();
            }
        }
    }
}
