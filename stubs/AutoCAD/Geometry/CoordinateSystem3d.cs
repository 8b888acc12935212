// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
namespace Autodesk.AutoCAD.Geometry
{
    /// An origin with two axis vectors (their lengths are kept, e.g. an image's width and height).
    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
        }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }

        public override string ToString() { return "(" + Origin + "," + Xaxis + "," + Yaxis + ")"; }
    }
}
