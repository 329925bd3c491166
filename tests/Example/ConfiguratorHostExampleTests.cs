/*
 * Runs the example host's Main in-process against a Modbus RTU over TCP emulator and checks its
 * console output and exit code. The host reads, writes Threshold, reads again and writes a PDF
 * report. Console output is captured in a StringWriter and the previous writer restored
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Example
{
    public class ConfiguratorHostExampleTests
    {
        [Fact]
        public void TheHostListsLoadsConnectsReadsWritesAndReports()
        {
            // A unique file name in the temp folder, so runs do not collide.
            var report = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            var output = new StringWriter();
            var console = Console.Out;
            int exitCode;
            using (var device = new ModbusDevice("--tcp 0 --address 4"))
            {
                Console.SetOut(output);
                try
                {
                    exitCode = ConfiguratorHostExample.Program.Main(new[]
                    {
                        "--layout", "BM61", "--communicator", "ModbusRtuOverTcpCommunicator", "--ip-port", device.TcpPort.ToString(),
                        "--address", "4", "--write", "Threshold=-20.5", "--report", report
                    });
                }
                finally
                {
                    // Restored in finally, so a failing Main does not leave the test run writing
                    // into the StringWriter.
                    Console.SetOut(console);
                }
            }

            var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
            Assert.Equal(0, exitCode);
            Assert.Contains("Модули ввода: BM61 1.0.0.0 (signature not valid)", lines);
            Assert.Contains("Режим = Выключен", lines);
            // The threshold is printed before and after the write. Expected values are formatted
            // with the current culture, as the host prints them.
            Assert.Equal(new[] { "Порог температуры = " + 0.0.ToString("0.0"), "Порог температуры = " + (-20.5).ToString("0.0") },
                lines.Where(x => x.StartsWith("Порог температуры")));
            // The report message must be the last line printed.
            Assert.Equal($"Report written to {report}.", lines.Last());
            Assert.True(File.Exists(report));
        }
    }
}
