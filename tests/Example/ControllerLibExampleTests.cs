using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Example
{
    public class ControllerLibExampleTests
    {
        /// <summary>
        /// In a process of its own: Web API looks for controllers in every loaded assembly, and the
        /// test run has WPF-only assemblies loaded.
        /// </summary>
        private static string Run(string a, string b)
        {
            var example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ControllerLibExample.exe");
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{example}\" {a} {b}") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return process.ExitCode + " " + output;
            }
        }

        [Fact]
        public void TheCalculatorAddsAndWrapsOnOverflow()
        {
            Assert.Equal("0 42", Run("2", "40"));
            Assert.Equal("0 " + int.MinValue, Run(int.MaxValue.ToString(), "1"));
        }
    }
}
