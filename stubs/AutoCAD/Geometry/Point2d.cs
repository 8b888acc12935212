// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        private readonly double _x, _y;

        public Point2d(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double X { get { return _x; } }
        public double Y { get { return _y; } }

        public Vector2d GetAsVector() { return new Vector2d(_x, _y); }
        public double GetDistanceTo(Point2d p) { return (p - this).Length; }
        public Point2d Add(Vector2d v) { return this + v; }
        public Point2d Subtract(Vector2d v) { return this - v; }

        public bool IsEqualTo(Point2d p) { return IsEqualTo(p, Tolerance.Global); }
        public bool IsEqualTo(Point2d p, Tolerance tol) { return GetDistanceTo(p) <= tol.EqualPoint; }

        public static Point2d operator +(Point2d p, Vector2d v) { return new Point2d(p._x + v.X, p._y + v.Y); }
        public static Point2d operator -(Point2d p, Vector2d v) { return new Point2d(p._x - v.X, p._y - v.Y); }
        public static Vector2d operator -(Point2d a, Point2d b) { return new Vector2d(a._x - b._x, a._y - b._y); }
        public static Point2d operator *(Point2d p, double s) { return new Point2d(p._x * s, p._y * s); }
        public static Point2d operator *(double s, Point2d p) { return new Point2d(p._x * s, p._y * s); }
        public static Point2d operator /(Point2d p, double s) { return new Point2d(p._x / s, p._y / s); }
        public static bool operator ==(Point2d a, Point2d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Point2d a, Point2d b) { return !a.IsEqualTo(b); }

        public bool Equals(Point2d other) { return _x == other._x && _y == other._y; }
        public override bool Equals(object obj) { return obj is Point2d && Equals((Point2d)obj); }
        public override int GetHashCode() { return _x.GetHashCode() * 397 ^ _y.GetHashCode(); }

        public override string ToString()
        {
            return "(" + _x.ToString(CultureInfo.InvariantCulture) + "," + _y.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
