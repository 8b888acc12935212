// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System;
using System.Globalization;
using System.Text;

namespace Autodesk.AutoCAD.Geometry
{
    /// A 4x4 affine transform, row-major, applied to column vectors (p' = M p).
    /// default(Matrix3d) is the identity.
    public struct Matrix3d
    {
        private readonly double[] _m;

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16)
                throw new ArgumentException("Matrix3d needs 16 values.", "data");
            _m = (double[])data.Clone();
        }

        public double this[int row, int column]
        {
            get { return _m == null ? (row == column ? 1.0 : 0.0) : _m[row * 4 + column]; }
        }

        public static Matrix3d Identity
        {
            get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
        }

        public static Matrix3d Displacement(Vector3d v)
        {
            return new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        }

        /// Uniform scaling by factor about center.
        public static Matrix3d Scaling(double factor, Point3d center)
        {
            double k = 1 - factor;
            return new Matrix3d(new double[]
            {
                factor, 0, 0, k * center.X,
                0, factor, 0, k * center.Y,
                0, 0, factor, k * center.Z,
                0, 0, 0, 1
            });
        }

        /// Rotation by angle (radians, right-handed about axis) around the axis through center.
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            return Linear(
                t * x * x + c, t * x * y - s * z, t * x * z + s * y,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,
                center);
        }

        /// Reflection through a line: each point goes to its mirror image across the line
        /// (in space this is a half turn about the line, so for a line in the XY plane Z changes sign).
        public static Matrix3d Mirroring(Line3d line)
        {
            Vector3d d = line.Direction;
            double x = d.X, y = d.Y, z = d.Z;
            return Linear(
                2 * x * x - 1, 2 * x * y, 2 * x * z,
                2 * x * y, 2 * y * y - 1, 2 * y * z,
                2 * x * z, 2 * y * z, 2 * z * z - 1,
                line.PointOnLine);
        }

        /// Linear part L applied about the fixed point f: p' = L (p - f) + f.
        private static Matrix3d Linear(double a00, double a01, double a02, double a10, double a11, double a12,
            double a20, double a21, double a22, Point3d f)
        {
            return new Matrix3d(new double[]
            {
                a00, a01, a02, f.X - (a00 * f.X + a01 * f.Y + a02 * f.Z),
                a10, a11, a12, f.Y - (a10 * f.X + a11 * f.Y + a12 * f.Z),
                a20, a21, a22, f.Z - (a20 * f.X + a21 * f.Y + a22 * f.Z),
                0, 0, 0, 1
            });
        }

        /// a * b applies b first, then a.
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += a[i, k] * b[k, j];
                    r[i * 4 + j] = sum;
                }
            return new Matrix3d(r);
        }

        internal Point3d Apply(Point3d p)
        {
            double x = this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3];
            double y = this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3];
            double z = this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3];
            double w = this[3, 0] * p.X + this[3, 1] * p.Y + this[3, 2] * p.Z + this[3, 3];
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        internal Vector3d Apply(Vector3d v)
        {
            return new Vector3d(
                this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
                this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
                this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
        }

        public override string ToString()
        {
            var sb = new StringBuilder("(");
            for (int i = 0; i < 4; i++)
            {
                sb.Append(i == 0 ? "(" : ",(");
                for (int j = 0; j < 4; j++)
                    sb.Append(j == 0 ? "" : ",").Append(this[i, j].ToString(CultureInfo.InvariantCulture));
                sb.Append(")");
            }
            return sb.Append(")").ToString();
        }
    }
}
