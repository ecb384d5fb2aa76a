// Stand-in for the plug-in's native point-cloud module: keeps its state, prints what it draws.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using GstarCAD;

namespace Jaltazo.GstarCAD.Managed
{
    public class NativeAPI
    {
        public static string? Project;
        public static long ScanId = -1;
        static double originX, originY, originZ;
        static int colorMode, density = 100;

        public int CanExecuteProjectDependant(bool showMessage)
        {
            if (File.Exists(Project))
            {
                return 1;
            }
            if (showMessage)
            {
                Console.WriteLine("No project is attached to the drawing.");
            }
            return 0;
        }

        public long GetScanId() => ScanId;

        public IntPtr GetMainWindowHandle() => Host.Window.Handle;

        public void ToCloudCS(ref double x, ref double y, ref double z)
        {
            x -= originX;
            y -= originY;
            z -= originZ;
        }

        public double[] GetOrigin() => new[] { originX, originY, originZ };

        public void SetOrigin(double x, double y, double z) => Print(nameof(SetOrigin), originX = x, originY = y, originZ = z);

        public int ColorMode { get => colorMode; set => Print(nameof(ColorMode), colorMode = value); }

        public int Density { get => density; set => Print(nameof(Density), density = value); }

        public Size ViewSize
        {
            get => Host.Window.ClientSize;
            set => Print(nameof(ViewSize), (Host.Window.ClientSize = value).Width, value.Height);
        }

        public void SetView(double eyex, double eyey, double eyez, double fx, double fy, double fz, double ux, double uy, double uz, double fov) =>
            Print(nameof(SetView), eyex, eyey, eyez, fx, fy, fz, ux, uy, uz, fov);

        public void QueueExpr(string expression, string command) => Print(nameof(QueueExpr), expression, command);

        public void MoveViewSectionCenter(double x, double y, double z) => Print(nameof(MoveViewSectionCenter), x, y, z);

        public void SetElevation(double z) => Print(nameof(SetElevation), z);

        public void DrawPoint(double x, double y, double z, string href) => Print(nameof(DrawPoint), x, y, z, href);

        static void Print(string name, params object[] values) =>
            Console.WriteLine($"{name}({string.Join(", ", values.Select(v => v is string ? $"\"{v}\"" : System.Convert.ToString(v, CultureInfo.InvariantCulture)))})");
    }

    public class JaltazoNative
    {
        public static JaltazoNative Instance { get; } = new();

        public int GetScanPos(int id, ref double x, ref double y, ref double z)
        {
            var v = File.ReadAllLines(NativeAPI.Project).Select(l => l.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray()).FirstOrDefault(v => v[0] == id);
            if (v == null)
            {
                return 0;
            }
            (x, y, z) = (v[1], v[2], v[3]);
            return 1;
        }
    }
}
