/*
 * Command handlers for the plugin: each public method opens or refreshes a window, or hands a
 * project and panorama to an external browser. Settings and transform windows first ask
 * CanExecuteProjectDependant and are then shown modeless over the main window handle. Static
 * fields hold one palette set, its panel and one progress dialog, shared by every instance and
 * call, so the palette is built once and reused. The two browser methods check that the project's
 * HTML page exists, get a browser from Service.CallBrowser, collect scan positions from the native
 * side and pass parallel coordinate and id arrays to OpenScan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Jaltazo.GstarCAD.Managed.Services;
using Jaltazo.Krpano;
using Jaltazo.Common;
using Jaltazo.Common.GUI.WinForms;
using Jaltazo.Common.Generics;
using Jaltazo.Common.Log;
using Jaltazo.Common.Win32;

namespace Jaltazo.GstarCAD.Managed
{
    public class Commands
    {
        /// <summary>
        /// Stays null until JALTAZO_PALETTE first runs; the restore and close commands test it
        /// before touching the panel.
        /// </summary>
        public static Gssoft.Gscad.Windows.PaletteSet palleteSet;
        static Pallete? pallete;
        static Gssoft.Gscad.Windows.ContextMenuExtension dataContext;
        /// <summary>
        /// Holds at most one progress dialog; showing a new one ends the previous one first.
        /// </summary>
        static Jaltazo.Common.GUI.Progress progress;
        /// <summary>
        /// Returns 1 when a browser is found, and 0 after showing download information when it is
        /// not, so the caller gets a numeric result.
        /// </summary>
        public int JALTAZO_CHECK_BROWSER()
        {
            if (!Jaltazo.Common.Browser.Helpers.BrowserExist())
            {
                Jaltazo.Common.Browser.Helpers.ShowInformationAboutDownload("");
                return 0;
            }
            return 1;
        }
        public void JALTAZO_STATION_DBLCLK(string project, string pano)
        {
            if (!File.Exists(Engine.GetHtmlPath(project)))
            {
                MessageBox.Show(SingletonBase<Localization>.Instance.GetString(1110u), "Jaltazo Browser", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            var browser = Service.CallBrowser(project, pano, true);
            if (browser == null)
            {
                return;
            }
            // A negative id skips the position lookup, leaving the scan at 0,0,0 with the id
            // passed through unchanged; a failed lookup (result other than 1) opens nothing.
            var scanId = SingletonBase<NativeAPI>.Instance.GetScanId();
            var x = 0.0;
            var y = 0.0;
            var z = 0.0;
            if (scanId >= 0)
            {
                if (JaltazoNative.Instance.GetScanPos((int)scanId, ref x, ref y, ref z) != 1)
                {
                    return;
                }
            }
            // For a single scan the eye point equals the scan position, so each array holds
            // exactly one element.
            List<double> xs = new List<double>();
            List<double> ys = new List<double>();
            List<double> zs = new List<double>();
            List<double> eye = new List<double>();
            List<int> ids = new List<int>();
            xs.Add(x);
            ys.Add(y);
            zs.Add(z);
            eye.Add(x);
            eye.Add(y);
            eye.Add(z);
            ids.Add((int)scanId);
            browser.OpenScan(eye.ToArray(), xs.ToArray(), ys.ToArray(), zs.ToArray(), ids.ToArray());
        }
        public void JALTAZO_UPDATE_COLOR_SETTINGS()
        {
            if (Plugin.Instance.IsColorSettingsOpen())
            {
                Plugin.Instance.ColorSettings.LoadData();
            }
        }
        public void JALTAZO_PALETTE()
        {
            // The palette set and its panel are created together on the first call; later calls
            // only make the set visible again.
            if (palleteSet == null)
            {
                palleteSet = new Gssoft.Gscad.Windows.PaletteSet("Jaltazo");
                palleteSet.MinimumSize = new System.Drawing.Size(300, 400);
                palleteSet.KeepFocus = true;
                pallete = new Pallete();
                palleteSet.AddVisual("Jaltazo", pallete);
                palleteSet.DockEnabled = Gssoft.Gscad.Windows.DockSides.Left | Gssoft.Gscad.Windows.DockSides.Right;
                palleteSet.Dock = Gssoft.Gscad.Windows.DockSides.Left;
            }
            palleteSet.Visible = true;
        }
        public void JALTAZO_TRANSFORM()
        {
            // A result of 0 means the command may not run now, so the window is not opened.
            if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(true) == 0)
            {
                return;
            }
            Plugin.Instance.CoordinateSystem.ShowModeless(SingletonBase<NativeAPI>.Instance.GetMainWindowHandle());
        }
        public void JALTAZO_NEW()
        {
            Jaltazo.Common.Indexer.Helpers.LaunchIndexer("", "");
        }
        public void JALTAZO_UPDATE_DENSITY_SETTINGS()
        {
            if (Plugin.Instance.IsDensitySettingsOpen())
            {
                Plugin.Instance.DensitySettings.LoadVals();
            }
        }
        public void JALTAZO_VPORT_RESIZE()
        {
            var res = new ViewPortResize();
            res.ShowDialog();
        }
        /// <summary>
        /// Any exception here is written to the exception log rather than shown to the user.
        /// </summary>
        public void JALTAZO_DENSITY_SETTINGS()
        {
            try
            {
                if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(false) == 0)
                {
                    return;
                }
                Plugin.Instance.DensitySettings.ShowModeless(SingletonBase<NativeAPI>.Instance.GetMainWindowHandle());
            }
            catch (Exception e)
            {
                SingletonBase<ExceptionLogger>.Instance.Log(e);
            }
        }
        public void JALTAZO_COLORS_SETTINGS()
        {
            if (SingletonBase<NativeAPI>.Instance.CanExecuteProjectDependant(false) == 0)
            {
                return;
            }
            Plugin.Instance.ColorSettings.ShowModeless(SingletonBase<NativeAPI>.Instance.GetMainWindowHandle());
        }
        public void JALTAZO_ABOUT()
        {
            var about = new About();
            about.ShowDialog();
        }
        public void JALTAZO_MANAGED_RESTORE_ALL()
        {
            // The panel is assigned in the same block as the palette set, so it is non-null
            // whenever the set is.
            if (palleteSet != null)
            {
                pallete.Show();
            }
        }
        public void JALTAZO_MANAGED_CLOSE_ALL()
        {
            // Closes the plugin windows and hides the panel, but keeps the palette set so it can
            // be shown again.
            Plugin.Instance.CloseAll();
            if (palleteSet != null)
            {
                pallete.Hide();
            }
        }
        public void JALTAZO_CREATE_PANO(string project, 
            string krpanoDir,
            string name, 
            List<(double, double, double)> scenes,
            double radius,
            bool shown,
            bool colorFromFaces)
        {
            // Without the indexer the command returns without creating anything.
            if (!Jaltazo.Common.Indexer.Helpers.IndexerExist(true))
                return;
            // The Krpano files are copied only when the project's HTML page does not exist yet.
            if (!File.Exists(Engine.GetHtmlPath(project)))
            {
                Engine.CopyKrpanoFiles(krpanoDir);
            }
            Engine.CubicPanoCustom(project, name, scenes, radius, shown, colorFromFaces, "");
        }
        public static void JALTAZO_SHOW_PROGRESS()
        {
            // Ending the old dialog keeps two progress windows from being open at once;
            // ShowDialogAsync does not block the command.
            if (progress != null)
            {
                progress.End();
            }
            progress = new Jaltazo.Common.GUI.Progress(true, false, "", "");
            progress.ShowDialogAsync();
        }
        public static void JALTAZO_END_PROGRESS()
        {
            // Does nothing when no dialog is open; clearing the field lets the next show start
            // fresh.
            progress?.End();
            progress = null;
        }

        /// <summary>
        /// Unlike the double click handler, the eye point comes from the caller and the scans come
        /// from a list of ids.
        /// </summary>
        public void JALTAZO_WS(double x, double y, double z, List<int> list, string project, string pano)
        {
            try
            {
                if (!File.Exists(Jaltazo.Krpano.Engine.GetHtmlPath(project)))
                {
                    MessageBox.Show(SingletonBase<Localization>.Instance.GetString(1110u), "Jaltazo Browser", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                var browser = Service.CallBrowser(project, pano, true);
                if (browser == null)
                {
                    return;
                }
                List<double> xs = new List<double>();
                List<double> ys = new List<double>();
                List<double> zs = new List<double>();
                List<int> ids = new List<int>();
                // Example: for ids 5, -1, 8, 9 where the lookup for 5 fails, 5 is skipped, -1 is
                // added at 0,0,0, then 8 and 9 are added and the count of 3 ends the loop.
                foreach (var i in list)
                {
                    var x1 = 0.0;
                    var y1 = 0.0;
                    var z1 = 0.0;
                    if (i >= 0)
                    {
                        if (JaltazoNative.Instance.GetScanPos(i, ref x1, ref y1, ref z1) != 1)
                        {
                            continue;
                        }
                    }
                    xs.Add(x1);
                    ys.Add(y1);
                    zs.Add(z1);
                    ids.Add(i);
                    // At most three scans are passed to the browser; later ids are ignored.
                    if (ids.Count == 3)
                        break;
                }
                List<double> eye = new List<double>();
                eye.Add(x);
                eye.Add(y);
                eye.Add(z);                
                browser.OpenScan(eye.ToArray(), xs.ToArray(), ys.ToArray(), zs.ToArray(), ids.ToArray());
            }
            catch(Exception e)
            {
                // Exceptions from the browser or the native lookup are logged and the command ends
                // quietly.
                SingletonBase<ExceptionLogger>.Instance.Log(e);
            }
        }
    }
}
