/*
 * Reads one property from a named subsection of the current AutoCAD user profile, opening the
 * profile and the subsection on each call.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;

namespace Fenbevia
{
    public class EnvQuery
    {
        /// <summary>
        /// 获取cad当前配置中的属性值
        /// </summary>
        public static object GetProfileEntry( string sSubSection , string sProperty )
        {
            Autodesk.AutoCAD.ApplicationServices.UserConfigurationManager ucm = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager;
            Autodesk.AutoCAD.ApplicationServices.IConfigurationSection p = ucm.OpenCurrentProfile();
            Autodesk.AutoCAD.ApplicationServices.IConfigurationSection app = p.OpenSubsection( sSubSection );
            // The empty string is the default that ReadProperty returns when the property is not
            // present.
            return app.ReadProperty( sProperty, "" );
        }
    }
}
