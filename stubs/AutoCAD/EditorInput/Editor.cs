// Stand-in for the CAD program's API (Autodesk.AutoCAD.EditorInput): only what Wire calls.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public void WriteMessage(string message) { Console.Write(message); }
        public void WriteMessage(string format, params object[] args) { Console.Write(args.Length == 0 ? format : string.Format(format, args)); }
    }

    /// <summary>A set of picked entities.</summary>
    public class SelectionSet
    {
    }
}
