// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        private readonly double _x, _y, _z;

        public Point3d(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        /// From {x, y, z}; {x, y} gives Z = 0.
        public Point3d(double[] xyz)
        {
            if (xyz == null || xyz.Length < 2 || xyz.Length > 3)
                throw new ArgumentException("Point3d needs 2 or 3 values.", "xyz");
            _x = xyz[0];
            _y = xyz[1];
            _z = xyz.Length == 3 ? xyz[2] : 0.0;
        }

        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Z { get { return _z; } }

        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }

        public Vector3d GetAsVector() { return new Vector3d(_x, _y, _z); }
        public Vector3d GetVectorTo(Point3d p) { return p - this; }
        public double DistanceTo(Point3d p) { return (p - this).Length; }
        public Point3d Add(Vector3d v) { return this + v; }
        public Point3d Subtract(Vector3d v) { return this - v; }
        public Point3d TransformBy(Matrix3d m) { return m.Apply(this); }

        public bool IsEqualTo(Point3d p) { return IsEqualTo(p, Tolerance.Global); }
        public bool IsEqualTo(Point3d p, Tolerance tol) { return DistanceTo(p) <= tol.EqualPoint; }

        public static Point3d operator +(Point3d p, Vector3d v) { return new Point3d(p._x + v.X, p._y + v.Y, p._z + v.Z); }
        public static Point3d operator -(Point3d p, Vector3d v) { return new Point3d(p._x - v.X, p._y - v.Y, p._z - v.Z); }
        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a._x - b._x, a._y - b._y, a._z - b._z); }
        public static Point3d operator *(Point3d p, double s) { return new Point3d(p._x * s, p._y * s, p._z * s); }
        public static Point3d operator *(double s, Point3d p) { return new Point3d(p._x * s, p._y * s, p._z * s); }
        public static Point3d operator *(Matrix3d m, Point3d p) { return m.Apply(p); }
        public static Point3d operator /(Point3d p, double s) { return new Point3d(p._x / s, p._y / s, p._z / s); }
        public static bool operator ==(Point3d a, Point3d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Point3d a, Point3d b) { return !a.IsEqualTo(b); }

        public bool Equals(Point3d other) { return _x == other._x && _y == other._y && _z == other._z; }
        public override bool Equals(object obj) { return obj is Point3d && Equals((Point3d)obj); }
        public override int GetHashCode() { return (_x.GetHashCode() * 397 ^ _y.GetHashCode()) * 397 ^ _z.GetHashCode(); }

        public override string ToString()
        {
            return "(" + _x.ToString(CultureInfo.InvariantCulture) + "," + _y.ToString(CultureInfo.InvariantCulture)
                + "," + _z.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
