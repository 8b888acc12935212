/*
 * Opens the BOM window from AutoCAD, either through the bom command or through the wire:sharp-bom
 * LISP function. Both go through _init_palette_2, which builds a fresh Bom form on each call and
 * shows it modeless. _init_palette instead keeps one Bom in a left-docked palette set held in the
 * static fields and reuses it.
 */
using System.Windows.Forms;
using System.Resources;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;



namespace Wire
{
    public class BomMain
    {
        /// <summary>
        /// These fields are static, so the palette set and its control are shared by all BomMain
        /// instances and persist between calls to _init_palette.
        /// </summary>
        public static PaletteSet ps = null;
        public static Bom bomcontrol = null;
        #region LISPFunction
       [LispFunction("wire:sharp-bom")]
        public ResultBuffer ConfigSwitch(ResultBuffer resbuf)
        {
            _init_palette_2();
 
            // The arguments are returned unchanged, so the LISP caller gets back what it passed
            // in.
            return resbuf;
        }
        #endregion

        [CommandMethod("bom")]
        public void startBom()
        {
            _init_palette_2();

             
            
        }

        protected void _init_palette()
        {
            if (bomcontrol == null)
            {
                bomcontrol = new Bom();
            }
            if (ps == null)
            {
                ps = new PaletteSet("BOM");
                ps.Style = PaletteSetStyles.ShowAutoHideButton;
                ps.Dock = DockSides.Left;
                ps.DockEnabled = DockSides.Left;
                ps.Add("PaletteSet", bomcontrol);
                ps.MinimumSize = bomcontrol.GetPreferredSize(new System.Drawing.Size());
                ps.Size = bomcontrol.GetPreferredSize(new System.Drawing.Size());
                ps.Visible = true;
            }
            else
            {
                ps.Visible = true;
            }
        }



        protected void _init_palette_2()
        {
            // bomcontrol is replaced on every call, so repeated calls open another window rather
            // than reusing the previous one.
            bomcontrol = new Bom();
            bomcontrol.Size = new System.Drawing.Size(480, 400);
            bomcontrol.ShowInTaskbar = false;
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(bomcontrol);
        }


    }
}
