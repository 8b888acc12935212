// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// An axis-aligned box. default(Extents3d) is empty: the first AddPoint/AddExtents sets it.
    /// AddPoint, AddExtents and TransformBy change the box in place.
    public struct Extents3d
    {
        private Point3d _min, _max;
        private bool _set;

        public Extents3d(Point3d min, Point3d max)
        {
            _min = min;
            _max = max;
            _set = true;
        }

        public Point3d MinPoint { get { return _min; } }
        public Point3d MaxPoint { get { return _max; } }

        public void AddPoint(Point3d p)
        {
            if (!_set)
            {
                _min = p;
                _max = p;
                _set = true;
                return;
            }
            _min = new Point3d(Math.Min(_min.X, p.X), Math.Min(_min.Y, p.Y), Math.Min(_min.Z, p.Z));
            _max = new Point3d(Math.Max(_max.X, p.X), Math.Max(_max.Y, p.Y), Math.Max(_max.Z, p.Z));
        }

        public void AddExtents(Extents3d other)
        {
            if (!other._set)
                return;
            AddPoint(other._min);
            AddPoint(other._max);
        }

        /// Becomes the box around the eight transformed corners.
        public void TransformBy(Matrix3d m)
        {
            if (!_set)
                return;
            Point3d min = _min, max = _max;
            _set = false;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Point3d((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y,
                    (i & 4) == 0 ? min.Z : max.Z);
                AddPoint(corner.TransformBy(m));
            }
        }

        public override string ToString() { return "(" + _min + "," + _max + ")"; }
    }
}
