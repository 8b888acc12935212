/*
 * Draws a wire's color ring block on a fixture board and, when mirror is set, flips it across a
 * vertical line through the ring's insertion X. Block references are only moved to their mirrored
 * position. MText and DBText are mirrored and then corrected so they still read left to right, and
 * other entities are mirrored plainly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Fenbevia;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace Wire {
    //
    //归类于电线预装
    //
    public class BoardWireFix : WireFix {
        StringPair TilesContent = null;
        /// <summary>
        /// Setting this replaces the block name when the pair has a 块名 key; otherwise the
        /// constructor's "工装预装" stays.
        /// </summary>
        public StringPair tilesContent {
            set { this.TilesContent = value;
                if (this.TilesContent != null && this.TilesContent.Keys.Contains("块名")) {
                    this.blockName = this.TilesContent["块名"];
                }
            }
            
            get { return this.TilesContent; }
        }

        public BoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint) {
            this.blockName = "工装预装";
        }

        /// <summary>
        /// 取得镜像矩阵
        /// </summary>
        /// <param name="mirror_X">被镜像的点线向纵向轴上的投影数</param>
        /// <returns></returns>
        protected Matrix3d _mirror_matrix(double mirror_X) {
            // The axis is the vertical line x = mirror_X; the two points only fix its direction.
            Matrix3d mirror = Matrix3d.Mirroring(new Line3d(new Point3d(mirror_X, 0, 0), new Point3d(mirror_X, 10, 0)));
            return mirror;
        }

        protected void _mirror_shift(Entity ent, Matrix3d mirrorMatrix) {
            // A block reference is translated to where its insertion point mirrors to, keeping its
            // orientation; with axis x=100, insertion (110,5) moves by (-20,0).
            if (ent is BlockReference) {
                BlockReference br = ent as BlockReference;
                Point3d insert_point = br.Position;
                Point3d mirror_insert_point = insert_point.TransformBy(mirrorMatrix);
                Matrix3d shift = Matrix3d.Displacement(mirror_insert_point - insert_point);
                ent.TransformBy(shift);
            }
            else if (ent is MText) {
                MText mt = ent as MText;
                //镜像该图元
                ent.TransformBy(mirrorMatrix);

                // After the first mirror the text reads back to front; mirroring again about its
                // own vertical center restores the reading direction and keeps the mirrored
                // position. Example: axis x=100, text spanning 110..130 lands on 70..90, and the
                // second mirror about x=80 keeps it on 70..90.
                Point3dCollection pts = mt.GetBoundingPoints();
                List<Point3d> pts_1 = new List<Point3d>();
                List<Point3d> pts_2 = new List<Point3d>();
                foreach (Point3d pt in pts) {
                    pts_1.Add(pt);
                    pts_2.Add(pt);
                }
                pts_1.Sort((p,q)=> {
                    return p.X.CompareTo(q.X);
                });
                pts_2.Sort((p, q) => {
                    return q.X.CompareTo(p.X);
                });
                //取得中轴线位置
                var X_Value_Target = (pts_1[0].X + pts_2[0].X) / 2;


                //取得新镜像矩阵
                var mirrorMatrixBasedOnCenter = _mirror_matrix(X_Value_Target);
                ent.TransformBy(mirrorMatrixBasedOnCenter);
            }
            else if (ent is DBText) {
                DBText db = ent as DBText;
                //记录镜像变换前范围上点坐标
                Extents3d extOld = ent.GeometricExtents;
                Point3d oldMin = extOld.MinPoint;
                Point3d oldMax = extOld.MaxPoint;

                //将原点坐标进行镜像变换
                Point3d newMin = oldMin.TransformBy(mirrorMatrix);
                Point3d newMax = oldMax.TransformBy(mirrorMatrix);

                //求出新矩形的点坐标 
                Vector3d target = new Vector3d(newMax.X /*横坐标取右上角坐标*/, newMin.Y /*纵坐标取左下角坐标*/, newMax.Z);
                Vector3d otherpoint = new Vector3d(newMin.X, newMax.Y, newMax.Z);

                //进行镜像变换
                db.IsMirroredInX = !db.IsMirroredInX;
                ent.TransformBy(mirrorMatrix);

                //求出平移向量
                Extents3d ext = ent.GeometricExtents;
                Point3d newOld = ext.MinPoint;
                Vector3d vt1 = target.Subtract(newOld.GetAsVector());

                //形成平移矩阵
                Matrix3d shift = Matrix3d.Displacement(vt1);

                //进行平移变换
                ent.TransformBy(shift);
            }
            else {
                //镜像该图元
                ent.TransformBy(mirrorMatrix);
            }
        }

        //重载DrawSeHuan 添加镜像语句
        public override void DrawSeHuan() {
            //在绘制之前先处理一下取值
            StringPair new_describ = new StringPair();
            // The copy alone gets block name SEHUAN; describ is left unchanged.
            new_describ += this.describ;
            new_describ.Remove("块名");
            new_describ.Add("块名", "SEHUAN");

            //绘制色环
            this.entitys = AttribBlock.ApplyBlock(new_describ, new Point3d(this.insertPoint.X, this.insertPoint.Y, 0));

            //取出镜像需要的值    
            var data_x_after_shift = Convert.ToDouble(new_describ["插入点X"]) + this.insertPoint.X;
            Matrix3d mirror = _mirror_matrix(data_x_after_shift);


            //进行镜像处理
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction trans = db.TransactionManager.StartTransaction();
            try {
                // Entities are opened for write and the transaction committed even when mirror is
                // false.
                foreach(var id in this.entitys) {
                    //打开对象
                    Entity ent = trans.GetObject(id, OpenMode.ForWrite) as Entity;
                    if (this.mirror) {
                        _mirror_shift(ent, mirror);
                    }
                }
                trans.Commit();
            }
            finally {
                trans.Dispose();
            }
        }
    }
}
