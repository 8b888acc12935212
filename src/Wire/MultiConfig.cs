/*
 * Lists the configurations named in the active drawing's attribute blocks and shows them in a
 * floating palette when the LISP function wire:sharp-dpz is called. The palette set and its
 * SwitchConfig control are held in static fields, so they are built once and reused by later
 * calls. _init_palette must run before the control is fed. CurrentConfig reads a configuration
 * value back through another LISP function.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Windows;

using System.Drawing;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class MultiConfig
    {
        [LispFunction("wire:sharp-dpz")]
        public ResultBuffer ConfigSwitch(ResultBuffer resbuf)
        {
            _init_palette();
            var configlist = _get_all_config();
            mycontrol.FeedConfig(configlist);
            mycontrol.SelectConfig(0);

            return resbuf;
        }

        public static string CurrentConfig()
        {
            // The value is taken from the first element of the returned buffer. A null buffer or
            // null value gives an empty string, and the text "-1" is treated as the function being
            // unavailable and raises an exception.
            ResultBuffer retb = Fenbevia.CallLisp.CallLispFunction("wire:dpz-get-config");
            string retstr = "";
            if (retb != null && retb.AsArray()[0].Value != null)
            {
                retstr = retb.AsArray()[0].Value.ToString();
                if (retstr == "-1")
                {
                    retb = null;
                    throw new SystemException("中线该wire:dpz-get-config 没有导出到C#或者没有在Option中列出，无法调用...");
                }
            }
            return retstr;
        }

        //变量
        public static PaletteSet ps = null;
        public static SwitchConfig mycontrol = null;

        //助手函数
        protected void _init_palette()
        {
            if (mycontrol == null)
            {
                mycontrol = new SwitchConfig();
            }
            if (ps == null)
            {
                // This is built only on first use: it cannot dock, is 150 by 100, sits at (200,
                // 100) and holds the single control. Later calls only make it visible again.
                ps = new PaletteSet("多配置");
                ps.Style = PaletteSetStyles.ShowPropertiesMenu;
                ps.Dock = DockSides.None;
                ps.DockEnabled = DockSides.None;
                ps.MinimumSize = new Size(150, 100);
                ps.Size = new Size(150, 100);
                ps.Location = new Point(200, 100);

                ps.Add("PaletteSet", mycontrol);
                ps.Visible = true;
            }
            else
            {
                ps.Visible = true;
            }

        }

        protected List<string> _get_all_config()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = doc.Editor;

            // This selects every block reference whose group 66 flag is 1, that is, inserts that
            // carry attributes.
            TypedValue[] tvs = new TypedValue[]{
                new TypedValue(0, "INSERT"),
                new TypedValue((int)DxfCode.HasSubentities, 1)
            };
            SelectionFilter sl = new SelectionFilter(tvs);
            PromptSelectionResult rst = ed.SelectAll(sl);
            List<ObjectId> entitys = new List<ObjectId>();
            // When nothing is selected, Value is null and the result is an empty list.
            if (rst.Value == null)
            {
                return new List<string>();
            }
            for (int i = 0; i < rst.Value.Count; i++)
            {
                entitys.Add(rst.Value[i].ObjectId);
            }
            List<Dictionary<string, string>> datasource = Fenbevia.AttribBlock.DataSourceFromEntitys(entitys);
            Fenbevia.StringTable sstb = new Fenbevia.StringTable(datasource);

            var tmpsstb = sstb / (new List<string> { "选项" });
            List<string> optionAll = (from p in tmpsstb select p["选项"]).ToList();

            List<string> configall = new List<string>();
            foreach (var item in optionAll)
            {
                // One option value may list several configurations separated by '/', e.g. "A/ALL"
                // yields A and ALL.
                configall.AddRange(item.Split(new char[] { '/' }));
            }

            configall = configall.Distinct().ToList();

            // With zero or one distinct entry the list is returned untouched, so a lone "ALL" is
            // kept. Otherwise "ALL" is dropped and the rest is sorted, e.g. {"B", "A/ALL"} becomes
            // [A, B].
            if (configall.Count() == 0 || configall.Count() == 1)
            {
                return configall;
            }

            configall.RemoveAll(p => p == "ALL");
            configall.Sort();
            return configall;
        }
    }
}
