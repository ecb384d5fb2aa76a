// Stand-in for GstarCAD's palette types: a tool window beside the CAD window.
using System;
using System.Drawing;
using System.Windows.Forms;
using GstarCAD;

namespace Gssoft.Gscad.Windows
{
    [Flags]
    public enum DockSides { Left = 1, Right = 2 }

    public class ContextMenuExtension { }

    public class PaletteSet
    {
        readonly Form window = new() { FormBorderStyle = FormBorderStyle.SizableToolWindow, StartPosition = FormStartPosition.Manual };

        public PaletteSet(string name) => window.Text = name;

        public Size MinimumSize { set => window.MinimumSize = value; }

        public bool KeepFocus { get; set; }

        public DockSides DockEnabled { get; set; }

        public DockSides Dock { get; set; }

        /// <summary>
        /// The name is ignored here, whereas the real PaletteSet shows each visual under its own
        /// named tab.
        /// </summary>
        public void AddVisual(string name, Control control)
        {
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
        }

        public bool Visible
        {
            set
            {
                var owner = Host.Window.Bounds;
                window.Location = new Point(Dock == DockSides.Right ? owner.Right - window.Width : owner.Left, owner.Top);
                window.Owner = Host.Window;
                window.Visible = value;
            }
        }
    }
}
