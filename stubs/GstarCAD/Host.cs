// Stand-in for the GstarCAD host: a main window, plug-in loading, and a command line on stdin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Gssoft.Gscad.Runtime;
using Jaltazo.GstarCAD.Managed;

namespace Gssoft.Gscad.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

namespace GstarCAD
{
    public static class Host
    {
        public static Form Window = null!;
        static Type commands = null!;

        static void Main(string[] args)
        {
            Start(args[0]);
            NativeAPI.Project = args.ElementAtOrDefault(1);
            string? line;
            while ((line = Console.ReadLine()) != null)
            {
                Run(line);
            }
        }

        public static void Start(string plugin)
        {
            using var shown = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                Window = new Form { Text = "GstarCAD", Width = 1024, Height = 700 };
                Window.Shown += (s, e) => shown.Set();
                Application.Run(Window);
                Environment.Exit(0);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            shown.Wait();
            var assembly = Assembly.LoadFrom(plugin);
            commands = assembly.GetTypes().First(t => t.Name == "Commands");
            foreach (var type in assembly.GetTypes().Where(typeof(IExtensionApplication).IsAssignableFrom))
            {
                Window.Invoke(new Action(((IExtensionApplication)Activator.CreateInstance(type)).Initialize));
                Console.WriteLine($"{type.FullName} initialized");
            }
        }

        public static void Run(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            switch (words[0].ToUpperInvariant())
            {
                case "OPEN":
                    NativeAPI.Project = words[1];
                    return;
                case "PICK":
                    NativeAPI.ScanId = long.Parse(words[1]);
                    return;
            }
            // Commands are found here by method name on a type named Commands, with their
            // arguments taken from the typed line. GstarCAD instead registers commands through
            // CommandMethod attributes.
            var method = commands.GetMethods().FirstOrDefault(m => m.DeclaringType == commands && m.Name.Equals(words[0], StringComparison.OrdinalIgnoreCase));
            var parameters = method?.GetParameters();
            if (method == null || parameters!.Length != words.Length - 1)
            {
                Console.WriteLine(method == null ? $"Unknown command: {words[0]}" : $"{method.Name} takes {parameters!.Length} arguments");
                return;
            }
            Window.Invoke(new Action(() =>
            {
                try
                {
                    var arguments = parameters.Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray();
                    var result = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(commands), arguments);
                    if (method.ReturnType != typeof(void))
                    {
                        Console.WriteLine(result);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e is TargetInvocationException ? e.InnerException : e);
                }
            }));
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(List<int>))
            {
                return text.Split(',').Select(int.Parse).ToList();
            }
            if (type == typeof(List<(double, double, double)>))
            {
                return text.Split(';').Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).Select(v => (v[0], v[1], v[2])).ToList();
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
