/*
 * Starts a Python device script for one test and reads the endpoints it announces on standard
 * output. The constructor reads one line for each of `--tcp` and `--pty` found in the arguments,
 * so the script must print exactly that many lines before anything else. Dispose kills the process
 * if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Calvotro.ModuleConfigurator.Tests.Helpers
{
    /// <summary>
    /// Runs the Modbus device stand-in (stubs/modbus-device) for one test.
    /// </summary>
    public sealed class ModbusDevice : IDisposable
    {
        private readonly Process process;

        public ModbusDevice(string arguments)
        {
            // The script is found from the solution root, so the test works from any build output
            // folder.
            var script = Path.Combine(RepositoryRoot, "stubs", "modbus-device", "modbus_device.py");
            process = Process.Start(new ProcessStartInfo("python3", $"-u \"{script}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            foreach (var expected in new[] { "TCP", "PTY" })
            {
                if (!arguments.Contains(expected == "TCP" ? "--tcp" : "--pty"))
                    continue;
                var line = process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The device stand-in did not start");
                if (line.StartsWith("TCP "))
                    TcpPort = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
                else
                    PtyPath = line.Substring(4);
            }
        }

        public static string RepositoryRoot
        {
            get
            {
                // Climbs from the build output folder until a folder holds the solution file. If
                // no ancestor holds it, Parent becomes null and the next check throws.
                var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(directory.FullName, "CalvotroModuleConfigurator.sln")))
                    directory = directory.Parent;
                return directory.FullName;
            }
        }

        public int TcpPort { get; }

        public string PtyPath { get; }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.Dispose();
        }
    }
}
