// Stand-in for the CAD program's API (Autodesk.AutoCAD.Windows): only what Wire calls.
// A palette set is shown as a plain Windows Forms window holding its palettes.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles { ShowPropertiesMenu = 2, ShowAutoHideButton = 4, ShowCloseButton = 8, Snappable = 32 }

    [Flags]
    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    public class PaletteSet
    {
        private readonly Form _form = new Form();

        public PaletteSet(string name)
        {
            Name = name;
            _form.Text = name;
            _form.StartPosition = FormStartPosition.Manual;
            _form.FormClosing += (s, e) => { e.Cancel = true; _form.Hide(); };
        }

        public string Name { get; private set; }
        /// <summary>
        /// Style, Dock and DockEnabled are only stored, and the window ignores them, unlike
        /// AutoCAD, where they set the palette set's buttons and docking.
        /// </summary>
        public PaletteSetStyles Style { get; set; }
        public DockSides Dock { get; set; }
        public DockSides DockEnabled { get; set; }
        public Size MinimumSize { get { return _form.MinimumSize; } set { _form.MinimumSize = value; } }
        public Size Size { get { return _form.Size; } set { _form.Size = value; } }
        public Point Location { get { return _form.Location; } set { _form.Location = value; } }
        public int Count { get { return _form.Controls.Count; } }

        public bool Visible
        {
            get { return _form.Visible; }
            set
            {
                _form.Visible = value;
                if (value) System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>Adds a palette: the control fills the window.</summary>
        public void Add(string name, Control control)
        {
            control.Dock = DockStyle.Fill;
            // Palettes added here are stacked in one window, not shown as tabs as in AutoCAD.
            _form.Controls.Add(control);
        }
    }
}
