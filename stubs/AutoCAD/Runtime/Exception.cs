// Stand-in for the CAD program's API (Autodesk.AutoCAD.Runtime): only what Wire calls.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus { OK = 0, KeyNotFound, InvalidInput, FilerError, NullObjectId, WasErased, NotApplicable, InvalidExtents, DuplicateKey }

    /// <summary>The error the drawing database throws.</summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status) : this(status, status.ToString()) { }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; private set; }
    }
}
