/*
 * Plug-in entry point that the host calls on load: it stores itself in the static Instance and
 * starts the Service. It also hands out one settings window of each kind, and makes a new one
 * whenever the previous one has been closed and disposed.
 */
using System.Windows.Forms;
using Gssoft.Gscad.Runtime;
using Jaltazo.GstarCAD.Managed.Services;

namespace Jaltazo.GstarCAD.Managed
{
    public class Plugin : IExtensionApplication
    {
        /// <summary>
        /// Set by Initialize, so it stays null until the host has loaded the plug-in.
        /// </summary>
        public static Plugin Instance = null!;
        ColorSettings? colorSettings;
        DensitySettings? densitySettings;
        CoordinateSystem? coordinateSystem;

        public ColorSettings ColorSettings => colorSettings = Reuse(colorSettings);

        public DensitySettings DensitySettings => densitySettings = Reuse(densitySettings);

        public CoordinateSystem CoordinateSystem => coordinateSystem = Reuse(coordinateSystem);

        public void Initialize()
        {
            Instance = this;
            new Service().Initialize();
        }

        public void Terminate()
        {
        }

        public bool IsColorSettingsOpen() => IsOpen(colorSettings);

        public bool IsDensitySettingsOpen() => IsOpen(densitySettings);

        public void CloseAll()
        {
            colorSettings?.Close();
            densitySettings?.Close();
            coordinateSystem?.Close();
        }

        /// <summary>
        /// Closing a modeless form disposes it, which is why IsDisposed, and not only null, leads
        /// to a new form.
        /// </summary>
        static T Reuse<T>(T? form) where T : Form, new() => form == null || form.IsDisposed ? new T() : form;

        /// <summary>
        /// A closed, disposed form reports Visible as false, so it counts as not open.
        /// </summary>
        static bool IsOpen(Form? form) => form?.Visible == true;
    }
}
