/*
 * Hosts this process's CoreWCF service and finds or launches the browser process as a client.
 * Initialize builds a web host on a loopback HTTP port and a named pipe, configured by Startup,
 * and runs it on a background task. CallBrowser relies on IsBrowserProcessRunning and
 * GetBrowserService, which use GetService to open a pipe channel to the browser and probe it with
 * Ping before any project is opened.
 */
using CoreWCF.Configuration;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jaltazo.Common;
using Jaltazo.Common.Browser;
using Jaltazo.Common.Generics;
using Jaltazo.Common.Log;
using Jaltazo.Common.Services.Browser;
using Jaltazo.Common.Services.IContracts;

namespace Jaltazo.GstarCAD.Managed.Services
{
    public class Service
    {
        public void Initialize()
        {
            try
            {
                IWebHost? webHost = WebHost
                    .CreateDefaultBuilder()
                    .UseUrls("http://127.0.0.1:5007")
                    .UseNetNamedPipe(o =>
                    {
                        o.Listen("net.pipe://localhost/jaltazo.gstarcad/");
                    })
                    .UseStartup<Startup>()
                    .Build();

                // StartNew keeps Initialize from blocking, since Run does not return while the
                // host runs; errors thrown while starting or running are caught inside the task,
                // not by the outer catch.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        webHost.Run();
                    }
                    catch (Exception ex)
                    {
                        // Message 1353 appears only when a browser install directory is recorded;
                        // the exception is logged either way.
                        if (Registry.GetInstallDir(Jaltazo.Common.Enumerations.JaltazoKind.Browser).Length > 0)
                        {
                            MessageBox.Show(SingletonBase<Localization>.Instance.GetString(1353), "Jaltazo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        SingletonBase<ExceptionLogger>.Instance.Log(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                SingletonBase<ExceptionLogger>.Instance.Log(ex);
            }
        }

        /// <summary>
        /// True only when a process named Jaltazo.Browser exists and its pipe endpoint also answers
        /// Ping.
        /// </summary>
        public static bool IsBrowserProcessRunning()
        {
            if (OS.IsProcessRunning("Jaltazo.Browser"))
            {
                return GetBrowserService() != null;
            }

            return false;
        }

        /// <summary>
        /// Returns a connected proxy only after OpenProjectV2 reports success; every other path
        /// returns null.
        /// </summary>
        public static IJaltazoBrowserService? CallBrowser(string project, string panoDir, bool promptForDownload)
        {
            if (IsBrowserProcessRunning() == false)
            {
                if (Helpers.BrowserExist())
                {
                    int i = 0;

                    // Because of the pre-increment the body runs for i = 1 and 2, so there are at
                    // most two attempts, each waiting one second, plus one more second when the
                    // pipe does not answer.
                    while ((++i) < 3)
                    {
                        if (OS.IsProcessRunning("Jaltazo.Browser") == false)
                        {
                            // The process is started only when none exists yet, so the second pass
                            // does not start another copy while the first is still loading; the
                            // quotes keep a project path with spaces as one argument.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                            {
                                FileName = Helpers.BrowserExe,
                                Arguments = $"\"{project}\""
                            });
                        }

                        Thread.Sleep(1000);

                        IJaltazoBrowserService? browserService = GetBrowserService();
                        if (browserService is not null)
                        {
                            // A false result moves on to the next pass without the extra wait; an
                            // exception from this call is not caught here and leaves the method.
                            if (browserService.OpenProjectV2(project))
                            {
                                return browserService;
                            }
                        }
                        else
                        {
                            _ = OS.IsProcessRunning("Jaltazo.Browser", true);
                            Thread.Sleep(1000);
                        }
                    }
                }
                else if (promptForDownload)
                {
                    Helpers.ShowInformationAboutDownload(string.Empty);
                }
            }
            else
            {
                IJaltazoBrowserService? browserService = GetBrowserService();
                if (browserService is not null)
                {
                    try
                    {
                        if (browserService.OpenProjectV2(project))
                        {
                            return browserService;
                        }
                    }
                    catch (Exception ex)
                    {
                        // When the browser was already running, a failing OpenProjectV2 is shown
                        // with the full exception text and yields null.
                        MessageBox.Show(ex.ToString());

                        return null;
                    }
                }
            }

            return null;
        }

        static IJaltazoBrowserService? GetBrowserService()
        {
            IJaltazoBrowserService? service = null;
            GetService(ref service);

            try
            {
                // Ping is the connectivity check: any exception, including
                // EndpointNotFoundException when nothing listens on the pipe, yields null.
                service!.Ping();
            }
            catch (EndpointNotFoundException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }

            return service;
        }

        public static void GetService<TChannel>(ref TChannel service)
        {
            // With SendTimeout set to TimeSpan.MaxValue, calls on this channel, including
            // OpenProjectV2, never give up on a send timeout.
            NetNamedPipeBinding b = new()
            {
                SendTimeout = TimeSpan.MaxValue
            };
            // A new ChannelFactory is built on each call and targets the browser's pipe, which
            // differs from this process's own jaltazo.gstarcad pipe.
            ChannelFactory<TChannel> factory = new(b, new EndpointAddress("net.pipe://localhost/jaltazo.browser"));
            service = factory.CreateChannel();
        }
    }
}
