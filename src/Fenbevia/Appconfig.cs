/*
 * Reads one appSettings value from the configuration file next to the running assembly, and
 * returns an empty string when the key is absent.
 */
using System.Windows.Forms;
using System.Configuration;

namespace Fenbevia
{
    public  static class Appconfig
    {
        public static string readtemplate(string conkey)
        {
            string fpath = "";
            
            // The file opened is the assembly's full path plus ".config", so an assembly at X.dll
            // reads X.dll.config rather than the host program's configuration.
            string codeBase = System.Reflection.Assembly.GetExecutingAssembly().Location;//获取当前应用程序集完整位置
            codeBase = codeBase + ".config";
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = codeBase;
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            // A null key is looked up as the empty string.
            KeyValueConfigurationElement setting = config.AppSettings.Settings[conkey??""];
            fpath = setting != null ? setting.Value : "";
            if (fpath != "") { return fpath; }
            
            return "";
        }
    }
}
