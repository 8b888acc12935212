// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
// The values are the DXF group codes that selection filters use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode
    {
        End = -1,
        Operator = -4,
        Start = 0,
        Text = 1,
        BlockName = 2,
        LayerName = 8,
        Color = 62,
        HasSubentities = 66,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001
    }
}
