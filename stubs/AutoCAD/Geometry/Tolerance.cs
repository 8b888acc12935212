// Stand-in for the CAD program's API (Autodesk.AutoCAD.Geometry): only what Wire calls.
namespace Autodesk.AutoCAD.Geometry
{
    /// Tolerances for comparing points (distance) and vectors (component difference).
    public struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint)
        {
            EqualVector = equalVector;
            EqualPoint = equalPoint;
        }

        public double EqualVector { get; }
        public double EqualPoint { get; }

        public static Tolerance Global { get; set; } = new Tolerance(1e-12, 1e-10);
    }
}
