/*
 * Loads an optional XML file and copies its values into public properties of the calling object.
 * The static constructor reads the company code and, only when it is "33", looks up zx-config.xml
 * through CallLisp.FindFile. Without that code or that file, xdoc stays null. loadConfig then
 * finds the child of root named after the object's runtime class and assigns each matching int,
 * string or double property from the element text.
 */
using System;
using System.Xml;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using System.Reflection;
using Autodesk.AutoCAD.GraphicsInterface;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 此类不使用现在的命名规范，
    /// 是因为需要和数据库中的数据结构保持一直，
    /// 如果数据库发生变化，此类需要同步变化
    /// </summary>
    public class Archtec
    {
        /// <summary>
        /// 配置文件读取方式：
        /// 1、可配置文件名
        /// 2、配置文件在当前项目文件夹中、在搜索路径中可找到
        /// 3、XML格式的配置文件
        /// 4、配置文件结构：根节点为root，其下节点为具体类名称，叶子节点为属性名称
        ///    配置参数都是单个值
        /// 5、将所有配置信息从代码中分离放到配置文件中
        /// 6、修改别人代码中的配置会造成意外的灾难性后果
        /// </summary>

        static Archtec()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string path = "";

            // 读取公司
            string tempCompanyCode = CallLisp.GetCompanyCode();
            if(tempCompanyCode == "33")
            {
                path = "zx-config.xml";
                path = CallLisp.FindFile(path, "");
            }

            // An empty path, left when the company code differs, fails this check, so no file is
            // loaded.
            if (!File.Exists(path))
                return;

            xdoc = new XmlDocument();
            xdoc.Load(path);
        }

        public void loadConfig()
        {
            if (xdoc == null)
            {
                return;
            }

            // 类名
            Type type = this.GetType();
            // The runtime type is used, so a derived class reads its own element rather than
            // Archtec's.
            string cName = type.Name;

            PropertyInfo[] pinfos = type.GetProperties();

            foreach (XmlNode rootNode in xdoc["root"])
            {
                if (rootNode.Name != cName)
                    continue;

                foreach (XmlNode pNode in rootNode)
                {
                    string pName = pNode.Name;

                    foreach (PropertyInfo pinfo in pinfos)
                    {
                        if (pinfo.Name == pName)
                        {
                            // Properties of other types are skipped; int.Parse and double.Parse
                            // throw on text that is not a number.
                            if (pinfo.PropertyType == typeof(int))
                            {
                                pinfo.SetValue(this, int.Parse(pNode.InnerText), null);
                            }
                            else if (pinfo.PropertyType == typeof(string))
                            {
                                pinfo.SetValue(this, pNode.InnerText, null);
                            }
                            else if (pinfo.PropertyType == typeof(double))
                            {
                                pinfo.SetValue(this, double.Parse(pNode.InnerText), null);
                            }
                        }
                    }
                }

            }

        }

        private static XmlDocument xdoc = null;

    }
}
