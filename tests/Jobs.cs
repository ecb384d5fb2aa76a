/*
 * Runs the plug-in end to end inside the stub GstarCAD host. The static constructor first prepares
 * a temporary folder with a scan list, a krpano page and a shell-script Indexer that writes its
 * arguments to a file. It then registers the Browser stub, serves this class as the Browser over a
 * named pipe, and starts the host with the plug-in. Tests type host commands through Host.Run or
 * call the plug-in's pipe service. They compare captured console output, recorded OpenScan calls,
 * the Indexer's arguments and the files on disk. All tests share static state, such as
 * NativeAPI.Project, NativeAPI.ScanId and the scans list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using GstarCAD;
using Jaltazo.Common.Generics;
using Jaltazo.Common.GUI;
using Jaltazo.GstarCAD.Managed;
using Jaltazo.GstarCAD.Managed.Services;
using Jaltazo.Krpano;
using Xunit;

public class Jobs : IJaltazoBrowserService
{
    static readonly string dir = Path.GetTempPath() + Guid.NewGuid(), project = dir + "/scans.txt", krpano = dir + "/krpano", indexer = dir + "/indexer";
    /// <summary>
    /// PipeServer.Name trims the slashes, so this client connects to the pipe "jaltazo.gstarcad".
    /// </summary>
    static readonly IJaltazoGstarCADService cad = new ChannelFactory<IJaltazoGstarCADService>(new(), new("net.pipe://localhost/jaltazo.gstarcad/")).CreateChannel();
    static readonly List<string> scans = new();

    static Jobs()
    {
        Directory.CreateDirectory(krpano);
        // Each line is "id x y z". JaltazoNative.GetScanPos looks up an id here, so id 2 gives (4,
        // 5, 6).
        File.WriteAllText(project, "1 10 20 30\n2 4 5 6\n3 7 8 9\n4 1 1 1\n");
        File.WriteAllText(krpano + "/tour.html", "");
        // The script writes to a temporary file and then renames it, so Indexer() never reads a
        // half-written file. Because it is run through sh and chmod, the tests need a Unix-like
        // system.
        File.WriteAllText(dir + "/Jaltazo.Indexer.exe", $"#!/bin/sh\necho \"$@\" > {indexer}.tmp; mv {indexer}.tmp {indexer}\n");
        Process.Start("chmod", $"+x {dir}/Jaltazo.Indexer.exe").WaitForExit();
        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Jaltazo\Indexer", "InstallDir", dir);
        // Running the Browser stub with /install stores its folder under the Browser key, so
        // BrowserExist finds Jaltazo.Browser.exe there.
        AppDomain.CurrentDomain.ExecuteAssembly(Path.GetFullPath("Jaltazo.Browser.exe"), new[] { "/install" });
        // This class takes the Browser's pipe name, so the plug-in's Browser calls arrive in
        // OpenScan below.
        PipeServer.Serve(typeof(IJaltazoBrowserService), new Jobs(), new Uri("net.pipe://localhost/jaltazo.browser"));
        Host.Start(typeof(Plugin).Assembly.Location);
        NativeAPI.Project = project;
        // Waits up to 10 s for the plug-in's pipe. Out turns EndpointNotFoundException into "-",
        // so the wait ends only when Ping answers without output.
        Assert.True(SpinWait.SpinUntil(() => Out(cad.Ping) == "", 10000));
    }

    static string Out(Action action)
    {
        var output = new StringWriter();
        // Output is redirected and never restored, so each call captures only what follows it. A
        // missing endpoint returns "-" instead of any partial output.
        Console.SetOut(output);
        try
        {
            action();
        }
        catch (EndpointNotFoundException)
        {
            return "-";
        }
        return output.ToString();
    }

    static string Run(string line) => Out(() => Host.Run(line));

    static string Indexer()
    {
        // If 10 s pass without the file, the read throws FileNotFoundException. Deleting the file
        // makes the next call wait for a fresh run.
        SpinWait.SpinUntil(() => File.Exists(indexer), 10000);
        var arguments = File.ReadAllText(indexer).Trim();
        File.Delete(indexer);
        return arguments;
    }

    public void OpenScan(double[] eye, double[] x, double[] y, double[] z, int[] ids) =>
        scans.Add(string.Join(" ", eye.Concat(x).Concat(y).Concat(z)) + " ids " + string.Join(",", ids));

    public bool OpenProjectV2(string file) => true;

    public Jaltazo.Common.Services.Browser.ServiceType CurrentServiceType() => default;

    public void Ping()
    {
    }

    [Fact]
    public void PipeOperationsReachTheNativeModuleOnlyWithAProject()
    {
        Action view = () => cad.SetView(1, 2, 3, 4, 5, 6, 7, 8, 9, 60);
        NativeAPI.Project = null;
        // With no project the pipe call prints nothing, so the native module is reached only when
        // the project file exists.
        Assert.Equal("", Out(view));
        NativeAPI.Project = project;
        SingletonBase<NativeAPI>.Instance.SetOrigin(0.5, 0, 0);
        // The expected text shows MoveSlice reaching MoveViewSectionCenter unshifted.
        // SendStringToExecute shifts x by the origin (1.5 - 0.5 = 1.000), formats three decimals,
        // and queues the first word as the command.
        Assert.Equal("SetView(1, 2, 3, 4, 5, 6, 7, 8, 9, 60)\nMoveViewSectionCenter(1, 2, 3)\nSetElevation(4.5)\nDrawPoint(1, 2, 3, \"a\")\nQueueExpr(\"1.000,2.000,3.000 \", \"LINE\")\nQueueExpr(\"(command 1.000) \", \"(command\")\n", Out(() =>
        {
            view();
            cad.MoveSlice(1, 2, 3);
            cad.SetElevation(4.5);
            cad.DrawPoint(1, 2, 3, "a");
            cad.SendStringToExecute("LINE {0},{1},{2}", 1.5, 2, 3);
            cad.SendStringToExecute("(command {0})", 1.5, 2, 3);
        }));
    }

    [Fact]
    public void BrowserIsFoundAndOpensThePickedStationOrTheFirstThreeKnownOnes()
    {
        // Prints 1 because the Browser stub is registered and its exe exists. Command names match
        // regardless of case.
        Assert.Equal("1\n", Run("jaltazo_check_browser"));
        // Id 2 is in the project, 9 is not, and -1 is passed as the picked id. The expected scans
        // list has entries only for 2 and -1.
        foreach (var id in new[] { 2, 9, -1 })
        {
            NativeAPI.ScanId = id;
            Run($"JALTAZO_STATION_DBLCLK {project} {krpano}");
        }
        // From ids 1,9,2,3,4 the expected entry keeps the first three the project knows (1, 2 and
        // 3) around eye (1,2,3). Id 9 is skipped and 4 falls past the third.
        Run($"JALTAZO_WS 1 2 3 1,9,2,3,4 {project} {krpano}");
        Assert.Equal(new[] { "4 5 6 4 5 6 ids 2", "0 0 0 0 0 0 ids -1", "1 2 3 10 4 7 20 5 8 30 6 9 ids 1,2,3" }, scans);
    }

    [Fact]
    public void SettingsDialogsUpdateOnlyWhileOpenAndAreMadeAgainAfterClosing()
    {
        var colors = Plugin.Instance.ColorSettings;
        SingletonBase<NativeAPI>.Instance.ColorMode = 2;
        Run("JALTAZO_UPDATE_COLOR_SETTINGS");
        // While the window is closed, the update command leaves the form at its initial mode 0.
        Assert.Equal(0, colors.Mode.SelectedIndex);
        Run("JALTAZO_COLORS_SETTINGS");
        Run("JALTAZO_UPDATE_COLOR_SETTINGS");
        Assert.Equal(2, colors.Mode.SelectedIndex);
        Run("JALTAZO_MANAGED_CLOSE_ALL");
        Assert.False(Plugin.Instance.IsColorSettingsOpen());
        // After closing all, the property hands out a new form, because the old one was disposed.
        Assert.NotSame(colors, Plugin.Instance.ColorSettings);
    }

    [Fact]
    public void OneProgressWindowIsShownAtATime()
    {
        Run("JALTAZO_SHOW_PROGRESS");
        Run("JALTAZO_SHOW_PROGRESS");
        // The sleeps give the dialog threads time to open or close before Application.OpenForms is
        // counted.
        Thread.Sleep(1000);
        Assert.Single(Application.OpenForms.OfType<Progress>());
        Run("JALTAZO_END_PROGRESS");
        Thread.Sleep(1000);
        Assert.Empty(Application.OpenForms.OfType<Progress>());
    }

    [Fact]
    public void CreatePanoCopiesTheViewerAndReplacesScenesThatTheIndexerRendersAndNewStartsIt()
    {
        var folder = dir + "/new";
        // Arguments are the project, the krpano folder, name s, two scenes separated by ";",
        // radius 10, shown true and colour from faces false.
        Run($"JALTAZO_CREATE_PANO {folder}/p.txt {folder}/krpano s 1,2,3;4,5,6 10 true false");
        // Echo drops the quotes, so the project appears bare, followed by the panos folder, the
        // radius, False, and each scene's name and position.
        Assert.Equal($"{folder}/p.txt {folder}/krpano/panos 10 False s_1 1 2 3 s_2 4 5 6", Indexer());
        Assert.True(File.Exists(folder + "/krpano/tour.html"));
        Engine.CubicPanoCustom(folder + "/p.txt", "s", new() { (7, 8, 9) }, 10, false, false, "Hall");
        Indexer();
        // The rerun replaced s_1: s_2 keeps the first place, and the new s_1 comes last, titled
        // Hall and marked visible false.
        Assert.Equal(new[] { "s_2 s_2", "s_1 Hall false" }, XElement.Load(folder + "/krpano/tour.xml").Elements("scene").Select(s => string.Join(" ", s.Attributes().Select(a => a.Value))));
        Run("JALTAZO_NEW");
        // JALTAZO_NEW starts the Indexer with no arguments, so the script records an empty line.
        Assert.Equal("", Indexer());
    }
}
