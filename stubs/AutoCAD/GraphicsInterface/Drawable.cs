// Stand-in for the CAD program's API (Autodesk.AutoCAD.GraphicsInterface): only what Wire calls.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Whatever can be drawn; the base of the drawing's entities.</summary>
    public abstract class Drawable : DatabaseServices.DBObject
    {
    }
}
