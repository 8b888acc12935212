// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector2d : IEquatable<Vector2d>
    {
        private readonly double _x, _y;

        public Vector2d(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Length { get { return Math.Sqrt(_x * _x + _y * _y); } }

        public bool IsEqualTo(Vector2d v) { return IsEqualTo(v, Tolerance.Global); }
        public bool IsEqualTo(Vector2d v, Tolerance tol)
        {
            return Math.Abs(_x - v._x) <= tol.EqualVector && Math.Abs(_y - v._y) <= tol.EqualVector;
        }

        public static Vector2d operator +(Vector2d a, Vector2d b) { return new Vector2d(a._x + b._x, a._y + b._y); }
        public static Vector2d operator -(Vector2d a, Vector2d b) { return new Vector2d(a._x - b._x, a._y - b._y); }
        public static Vector2d operator -(Vector2d a) { return new Vector2d(-a._x, -a._y); }
        public static Vector2d operator *(Vector2d a, double s) { return new Vector2d(a._x * s, a._y * s); }
        public static Vector2d operator *(double s, Vector2d a) { return new Vector2d(a._x * s, a._y * s); }
        public static Vector2d operator /(Vector2d a, double s) { return new Vector2d(a._x / s, a._y / s); }
        public static bool operator ==(Vector2d a, Vector2d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Vector2d a, Vector2d b) { return !a.IsEqualTo(b); }

        public bool Equals(Vector2d other) { return _x == other._x && _y == other._y; }
        public override bool Equals(object obj) { return obj is Vector2d && Equals((Vector2d)obj); }
        public override int GetHashCode() { return _x.GetHashCode() * 397 ^ _y.GetHashCode(); }

        public override string ToString()
        {
            return "(" + _x.ToString(CultureInfo.InvariantCulture) + "," + _y.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
