// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FindFileHint { Default, FontFile, CompiledShapeFile, TrueTypeFontFile, EmbeddedImageFile, XRefDrawing, PatternFile, ArxApplication, FontMapFile, UnderlayFile }

    public class HostApplicationServices
    {
        private static readonly HostApplicationServices _current = new HostApplicationServices();

        /// <summary>The host's settings, read by GetEnvironmentVariable; the host fills them.</summary>
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The folders FindFile searches, in order; the host sets them.</summary>
        public static readonly List<string> SupportPath = new List<string>();

        public static HostApplicationServices Current { get { return _current; } }

        /// <summary>Finds a file by its name as given, then in each folder of the support path; throws when none has it.</summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            if (System.IO.File.Exists(fileName))
                return System.IO.Path.GetFullPath(fileName);
            foreach (string folder in SupportPath)
            {
                string path = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(fileName));
                if (System.IO.File.Exists(path))
                    return path;
            }
            throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "file not found: " + fileName);
        }

        /// <summary>A setting of the host, else the process environment, else null.</summary>
        public string GetEnvironmentVariable(string name)
        {
            string value;
            return Settings.TryGetValue(name, out value) ? value : Environment.GetEnvironmentVariable(name);
        }
    }

}
