/*
 * Finds the Jaltazo Browser and Indexer executables in the install folders stored in the registry,
 * and tells the user where to get them when they are missing. LaunchIndexer runs that check, with
 * a prompt, before starting the Indexer with a project path and an argument string.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Jaltazo.Common.Enumerations;
using Jaltazo.Common.Generics;

namespace Jaltazo.Common.Browser
{
    public static class Helpers
    {
        public static string BrowserExe => Path.Combine(Registry.GetInstallDir(JaltazoKind.Browser), "Jaltazo.Browser.exe");

        /// <summary>
        /// An empty install folder is rejected first. Path.Combine with "" would give the bare exe
        /// name, which File.Exists would resolve against the current directory.
        /// </summary>
        public static bool BrowserExist() => Registry.GetInstallDir(JaltazoKind.Browser).Length > 0 && File.Exists(BrowserExe);

        public static void ShowInformationAboutDownload(string text) =>
            MessageBox.Show(string.Format(SingletonBase<Localization>.Instance.GetString(1111), "Browser") + (text.Length > 0 ? "\n" + text : ""), "Jaltazo Browser", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
}

namespace Jaltazo.Common.Indexer
{
    public static class Helpers
    {
        static string IndexerExe => Path.Combine(Registry.GetInstallDir(JaltazoKind.Indexer), "Jaltazo.Indexer.exe");

        public static bool IndexerExist(bool promptForDownload)
        {
            var exists = Registry.GetInstallDir(JaltazoKind.Indexer).Length > 0 && File.Exists(IndexerExe);
            if (!exists && promptForDownload)
            {
                MessageBox.Show(string.Format(SingletonBase<Localization>.Instance.GetString(1111), "Indexer"), "Jaltazo Indexer", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return exists;
        }

        public static void LaunchIndexer(string project, string arguments)
        {
            if (IndexerExist(true))
            {
                // The project is quoted so spaces survive. For example, ("a b.txt", "/x") passes
                // "\"a b.txt\" /x", while ("", "/x") passes only "/x".
                Process.Start(IndexerExe, (project.Length > 0 ? $"\"{project}\" " : "") + arguments);
            }
        }
    }
}
