// Stand-in for the Jaltazo Indexer: prints what it is asked to render.
using System;

static class Indexer
{
    static void Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("Jaltazo Indexer: a new project is started");
        }
        else if (args[0] == "/install")
        {
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Jaltazo\Indexer", "InstallDir", AppDomain.CurrentDomain.BaseDirectory);
        }
        for (var i = 4; i + 3 < args.Length; i += 4)
        {
            Console.WriteLine($"Jaltazo Indexer: render {args[i]} at ({args[i + 1]}, {args[i + 2]}, {args[i + 3]}) into {args[1]}, radius {args[2]}, colour from faces {args[3]}");
        }
    }
}
