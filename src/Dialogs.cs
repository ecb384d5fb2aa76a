/*
 * Small settings windows that read and write the point-cloud state held by the NativeAPI
 * singleton. ColorSettings and DensitySettings push each change as soon as the user makes it.
 * CoordinateSystem and ViewPortResize, built on FieldsForm, fill numeric fields from NativeAPI
 * when created and write them back only when OK is pressed. About shows the assembly version, and
 * Pallete is a plain labelled control for a palette window.
 */
using System.Drawing;
using System.Windows.Forms;
using Jaltazo.Common.Generics;

namespace Jaltazo.GstarCAD.Managed
{
    public class ColorSettings : Form
    {
        public readonly ComboBox Mode = new() { DropDownStyle = ComboBoxStyle.DropDownList };

        public ColorSettings()
        {
            Text = "Jaltazo Colors";
            Mode.Items.AddRange(new object[] { "RGB", "Intensity", "Elevation" });
            // SelectionChangeCommitted fires only for user picks, so LoadData setting
            // SelectedIndex from code does not write the mode back.
            Mode.SelectionChangeCommitted += (s, e) => SingletonBase<NativeAPI>.Instance.ColorMode = Mode.SelectedIndex;
            Controls.Add(Mode);
            LoadData();
        }

        /// <summary>
        /// The index follows the item order above: 0 RGB, 1 Intensity, 2 Elevation. A mode outside
        /// 0..2 makes the SelectedIndex setter throw ArgumentOutOfRangeException.
        /// </summary>
        public void LoadData() => Mode.SelectedIndex = SingletonBase<NativeAPI>.Instance.ColorMode;
    }

    public class DensitySettings : Form
    {
        public readonly TrackBar Percent = new() { Minimum = 1, Maximum = 100 };

        public DensitySettings()
        {
            Text = "Jaltazo Density (%)";
            // Scroll is raised by the user moving the slider, not by setting Value in code, so
            // LoadVals does not echo back.
            Percent.Scroll += (s, e) => SingletonBase<NativeAPI>.Instance.Density = Percent.Value;
            Controls.Add(Percent);
            LoadVals();
        }

        /// <summary>
        /// Density must lie within 1..100, or the Value setter throws ArgumentOutOfRangeException.
        /// </summary>
        public void LoadVals() => Percent.Value = SingletonBase<NativeAPI>.Instance.Density;
    }

    public abstract class FieldsForm : Form
    {
        readonly FlowLayoutPanel fields = new() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };

        protected FieldsForm(string title)
        {
            Text = title;
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (s, e) =>
            {
                // Edits are applied only through OK. Closing the window any other way discards
                // them.
                Apply();
                Close();
            };
            Controls.Add(fields);
            Controls.Add(ok);
        }

        protected abstract void Apply();

        protected NumericUpDown Field(string label, double value)
        {
            fields.Controls.Add(new Label { Text = label, AutoSize = true });
            // The decimal cast throws OverflowException for NaN or very large doubles, and values
            // beyond ±1e9 make the Value setter throw.
            var field = new NumericUpDown { Minimum = -1e9m, Maximum = 1e9m, DecimalPlaces = 3, Value = (decimal)value };
            fields.Controls.Add(field);
            return field;
        }
    }

    public class CoordinateSystem : FieldsForm
    {
        public readonly NumericUpDown X, Y, Z;

        public CoordinateSystem() : base("Jaltazo Coordinate System")
        {
            // The array is read by index as X, Y, Z, so it needs at least three entries.
            var origin = SingletonBase<NativeAPI>.Instance.GetOrigin();
            X = Field("X", origin[0]);
            Y = Field("Y", origin[1]);
            Z = Field("Z", origin[2]);
        }

        protected override void Apply() => SingletonBase<NativeAPI>.Instance.SetOrigin((double)X.Value, (double)Y.Value, (double)Z.Value);
    }

    public class ViewPortResize : FieldsForm
    {
        public readonly NumericUpDown ViewWidth, ViewHeight;

        public ViewPortResize() : base("Jaltazo Viewport Size")
        {
            var size = SingletonBase<NativeAPI>.Instance.ViewSize;
            ViewWidth = Field("Width", size.Width);
            ViewHeight = Field("Height", size.Height);
        }

        /// <summary>
        /// The int casts truncate toward zero, so a width of 800.9 becomes 800.
        /// </summary>
        protected override void Apply() => SingletonBase<NativeAPI>.Instance.ViewSize = new Size((int)ViewWidth.Value, (int)ViewHeight.Value);
    }

    public class About : Form
    {
        public About()
        {
            Text = "About Jaltazo";
            Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = $"Jaltazo for GstarCAD {GetType().Assembly.GetName().Version}" });
        }
    }

    public class Pallete : UserControl
    {
        public Pallete() => Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "Jaltazo" });
    }
}
