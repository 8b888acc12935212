// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class HostApplicationServices
    {
        private static readonly HostApplicationServices _current = new HostApplicationServices();

        /// <summary>The host's settings, read by GetEnvironmentVariable; the host fills them.</summary>
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static HostApplicationServices Current { get { return _current; } }

        /// <summary>A setting of the host, else the process environment, else null.</summary>
        public string GetEnvironmentVariable(string name)
        {
            string value;
            return Settings.TryGetValue(name, out value) ? value : Environment.GetEnvironmentVariable(name);
        }
    }

    public struct ObjectId
    {
    }
}
