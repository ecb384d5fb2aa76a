// Stand-in for the Jaltazo Browser: serves IJaltazoBrowserService and prints each call.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Jaltazo.Common.Services.Browser;
using Jaltazo.GstarCAD.Managed.Services;

class Browser : IJaltazoBrowserService
{
    static void Main(string[] args)
    {
        if (args[0] == "/install")
        {
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Jaltazo\Browser", "InstallDir", AppDomain.CurrentDomain.BaseDirectory);
            return;
        }
        IJaltazoBrowserService? running = null;
        Service.GetService(ref running);
        try
        {
            running!.OpenProjectV2(args[0]);
            return;
        }
        catch (EndpointNotFoundException)
        {
        }
        var browser = new Browser();
        browser.OpenProjectV2(args[0]);
        PipeServer.Serve(typeof(IJaltazoBrowserService), browser, new Uri("net.pipe://localhost/jaltazo.browser"));
        Thread.Sleep(Timeout.Infinite);
    }

    public bool OpenProjectV2(string file)
    {
        Console.WriteLine($"OpenProjectV2 {file}");
        return File.Exists(file);
    }

    public void OpenScan(double[] eye, double[] x, double[] y, double[] z, int[] ids) =>
        Console.WriteLine($"OpenScan centre ({string.Join(", ", eye)}): " + string.Join(", ", ids.Select((id, i) => $"{id} ({x[i]}, {y[i]}, {z[i]})")));

    public ServiceType CurrentServiceType() => ServiceType.GstarCAD;

    public void Ping()
    {
    }
}
