// Stand-in for the CAD program's API (Autodesk.AutoCAD.ApplicationServices): only what Wire calls.
// The profile's properties are the host's settings named "section/property".
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public interface IConfigurationSection
    {
        IConfigurationSection OpenSubsection(string name);
        object ReadProperty(string name, object defaultValue);
    }

    public class UserConfigurationManager
    {
        public IConfigurationSection OpenCurrentProfile() { return new ProfileSection(""); }

        private class ProfileSection : IConfigurationSection
        {
            private readonly string _path;
            public ProfileSection(string path) { _path = path; }
            public IConfigurationSection OpenSubsection(string name) { return new ProfileSection(_path + name + "/"); }

            public object ReadProperty(string name, object defaultValue)
            {
                string value;
                // Reads the host's in-memory settings by "section/property" name, where AutoCAD
                // reads the user's stored profile.
                return HostApplicationServices.Settings.TryGetValue(_path + name, out value) ? value : defaultValue;
            }
        }
    }
}
