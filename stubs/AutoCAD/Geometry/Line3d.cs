// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// An unbounded line through two points.
    public class Line3d
    {
        public Line3d(Point3d point1, Point3d point2)
        {
            Vector3d d = point2 - point1;
            if (d.Length == 0)
                throw new ArgumentException("Line3d needs two distinct points.");
            PointOnLine = point1;
            Direction = d.GetNormal();
        }

        public Point3d PointOnLine { get; }
        /// Unit direction from the first point to the second.
        public Vector3d Direction { get; }
    }
}
