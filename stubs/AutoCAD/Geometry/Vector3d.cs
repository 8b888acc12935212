// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d : IEquatable<Vector3d>
    {
        private readonly double _x, _y, _z;

        public Vector3d(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Z { get { return _z; } }
        public double Length { get { return Math.Sqrt(_x * _x + _y * _y + _z * _z); } }

        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }

        public Vector3d Add(Vector3d v) { return this + v; }
        public Vector3d Subtract(Vector3d v) { return this - v; }
        public double DotProduct(Vector3d v) { return _x * v._x + _y * v._y + _z * v._z; }
        public Vector3d CrossProduct(Vector3d v)
        {
            return new Vector3d(_y * v._z - _z * v._y, _z * v._x - _x * v._z, _x * v._y - _y * v._x);
        }

        public Vector3d GetNormal()
        {
            double len = Length;
            return len == 0 ? this : this / len;
        }

        /// Applies the linear part of the matrix (no translation).
        public Vector3d TransformBy(Matrix3d m) { return m.Apply(this); }

        public bool IsEqualTo(Vector3d v) { return IsEqualTo(v, Tolerance.Global); }
        public bool IsEqualTo(Vector3d v, Tolerance tol)
        {
            return Math.Abs(_x - v._x) <= tol.EqualVector && Math.Abs(_y - v._y) <= tol.EqualVector
                && Math.Abs(_z - v._z) <= tol.EqualVector;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a._x + b._x, a._y + b._y, a._z + b._z); }
        public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a._x - b._x, a._y - b._y, a._z - b._z); }
        public static Vector3d operator -(Vector3d a) { return new Vector3d(-a._x, -a._y, -a._z); }
        public static Vector3d operator *(Vector3d a, double s) { return new Vector3d(a._x * s, a._y * s, a._z * s); }
        public static Vector3d operator *(double s, Vector3d a) { return new Vector3d(a._x * s, a._y * s, a._z * s); }
        public static Vector3d operator *(Matrix3d m, Vector3d v) { return m.Apply(v); }
        public static Vector3d operator /(Vector3d a, double s) { return new Vector3d(a._x / s, a._y / s, a._z / s); }
        public static bool operator ==(Vector3d a, Vector3d b) { return a.IsEqualTo(b); }
        public static bool operator !=(Vector3d a, Vector3d b) { return !a.IsEqualTo(b); }

        public bool Equals(Vector3d other) { return _x == other._x && _y == other._y && _z == other._z; }
        public override bool Equals(object obj) { return obj is Vector3d && Equals((Vector3d)obj); }
        public override int GetHashCode() { return (_x.GetHashCode() * 397 ^ _y.GetHashCode()) * 397 ^ _z.GetHashCode(); }

        public override string ToString()
        {
            return "(" + _x.ToString(CultureInfo.InvariantCulture) + "," + _y.ToString(CultureInfo.InvariantCulture)
                + "," + _z.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
