// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// Scale factors along X, Y and Z (for a block reference's ScaleFactors).
    public struct Scale3d
    {
        private readonly double _x, _y, _z;
        private readonly bool _set;

        public Scale3d(double factor) : this(factor, factor, factor)
        {
        }

        public Scale3d(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
            _set = true;
        }

        // default(Scale3d) is (1,1,1), as a new block reference has.
        public double X { get { return _set ? _x : 1.0; } }
        public double Y { get { return _set ? _y : 1.0; } }
        public double Z { get { return _set ? _z : 1.0; } }

        public override string ToString()
        {
            return "(" + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture)
                + "," + Z.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
