/*
 * Shared helpers for the plug-in: a lazily built singleton for each type, and product kinds that
 * select an install folder under the current user's registry hive. It also holds an appending
 * exception log, a number format with a dot separator, message texts looked up by id, and a
 * process check that can also kill. The Browser and Indexer helpers combine Registry.GetInstallDir
 * with Localization texts to find those programs or tell the user they are missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Jaltazo.Common.Enumerations;

namespace Jaltazo.Common.Generics
{
    public class SingletonBase<T> where T : new()
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode builds the instance on the first read of
        /// Instance, so racing first reads still share one T. Each closed type T has its own field.
        /// </summary>
        static readonly Lazy<T> instance = new(() => new T());

        public static T Instance => instance.Value;
    }
}

namespace Jaltazo.Common.Enumerations
{
    public enum JaltazoKind { Browser, Indexer }
}

namespace Jaltazo.Common.Services.Browser
{
    public enum ServiceType { GstarCAD }
}

namespace Jaltazo.Common.Services.IContracts
{
}

namespace Jaltazo.Common.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;
    }
}

namespace Jaltazo.Common.Log
{
    public class ExceptionLogger
    {
        public void Log(Exception e)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jaltazo");
            Directory.CreateDirectory(folder);
            // Writes one line per exception: a round-trip ("O") timestamp, then the exception's
            // ToString, which includes the stack trace.
            File.AppendAllText(Path.Combine(folder, "GstarCAD.log"), $"{DateTime.Now:O} {e}{Environment.NewLine}");
        }
    }
}

namespace Jaltazo.Common
{
    public static class Mathematics
    {
        public static readonly NumberFormatInfo NumberFormatInfoDecimalSeparatorPoint = new() { NumberDecimalSeparator = "." };
    }

    public class Localization
    {
        static readonly Dictionary<uint, string> strings = new()
        {
            [1110] = "The project's panorama page was not found.",
            [1111] = "The Jaltazo {0} is not installed: get it from the Jaltazo website.",
            [1353] = "The link to the Jaltazo Browser could not be started.",
        };

        /// <summary>
        /// An id that is not in the table throws KeyNotFoundException.
        /// </summary>
        public string GetString(uint id) => strings[id];
    }

    public static class Registry
    {
        public static string GetInstallDir(JaltazoKind kind) =>
            Microsoft.Win32.Registry.GetValue($@"HKEY_CURRENT_USER\Software\Jaltazo\{kind}", "InstallDir", null) as string ?? "";
    }

    public static class OS
    {
        public static bool IsProcessRunning(string name, bool kill = false)
        {
            var processes = Process.GetProcessesByName(name);
            if (kill)
            {
                Array.ForEach(processes, p => p.Kill());
            }
            // Returns true whenever a match was found, even when kill has just ended all of them.
            return processes.Length > 0;
        }
    }
}
