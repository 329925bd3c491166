/*
 * Starts one site of the repository in AspNetHost.exe under mono, in a fresh temporary working
 * folder, and gives an HttpClient aimed at it. The constructor returns only after the host prints
 * its Listening line. Dispose closes the client and asks the host to stop through its standard
 * input, killing it after 10 seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Calvotro.ModuleConfigurator.Tests.Helpers
{
    /// <summary>
    /// One web application of the repository in the stand-in ASP.NET host (stubs/AspNetHost), started
    /// as the README starts it, with a working folder of its own.
    /// </summary>
    public class AspNetSite : IDisposable
    {
        private readonly Process process;

        public AspNetSite(string siteFolder, int port)
        {
            WorkingFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkingFolder);
            var host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AspNetHost.exe");
            var site = Path.Combine(ModbusDevice.RepositoryRoot, siteFolder);
            process = Process.Start(new ProcessStartInfo("mono", $"\"{host}\" --port {port} --site \"{site}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = WorkingFolder
            });
            // Blocks until the host's first output line. Any other line, or end of output, means
            // the start failed.
            var line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("Listening"))
                throw new InvalidOperationException("The ASP.NET host did not start: " + line);
            Client = new HttpClient { BaseAddress = new Uri($"http://localhost:{port}/"), Timeout = TimeSpan.FromMinutes(1) };
        }

        /// <summary>
        /// Port 0 lets the system choose a free port. The listener is stopped so the site can take
        /// the port, though another process may claim it first.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string WorkingFolder { get; }

        public HttpClient Client { get; }

        public void Dispose()
        {
            Client.Dispose();
            // An empty line on the host's input is the stop request. The host gets 10 seconds
            // before it is killed.
            process.StandardInput.WriteLine();
            if (!process.WaitForExit(10000))
                process.Kill();
            process.Dispose();
        }
    }
}
