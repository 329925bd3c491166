using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.ReportGenerator;

namespace ConfiguratorHostExample
{
    /// <summary>
    /// Does the configurator shell's part for one module: lists and loads a layout, connects the
    /// communicator the layout names, reads (and optionally writes) its parameters and writes the
    /// PDF report.
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "ConfiguratorHostExample --layout MODEL --communicator NAME [--configs DIR] [--address N]\n" +
            "  [--port-name PATH] [--ip ADDRESS] [--ip-port N] [--emulator] [--write TAG=VALUE] [--report FILE.pdf]";

        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i < args.Length; i++)
                options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
            if (!options.ContainsKey("--layout") || !options.ContainsKey("--communicator"))
            {
                Console.WriteLine(Usage);
                return 1;
            }

            // 1. The layouts of the configuration folder.
            var configs = options.TryGetValue("--configs", out var dir) ? dir : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs");
            var provider = new XmlConfigurationsProvider(configs);
            var infos = provider.GetModuleLayoutInfos().ToList();
            foreach (var info in infos)
                Console.WriteLine($"{info.EquipmentName}: {info.Name} {info.Version} ({(info.SignatureIsValid ? "signature valid" : "signature not valid")})");

            // 2. The layout named on the command line.
            var layoutInfo = infos.FirstOrDefault(x => x.Name == options["--layout"]);
            var layout = layoutInfo == null ? null : provider.CreateModuleLayout(layoutInfo);
            if (layout == null)
            {
                Console.WriteLine($"Layout {options["--layout"]} does not load.");
                return 1;
            }

            // 3. The communicator among the layout's communication infos.
            var communication = layout.Communications.FirstOrDefault(x => x.CommunicatorName == options["--communicator"]);
            if (communication == null)
            {
                Console.WriteLine($"The layout offers no {options["--communicator"]}: {string.Join(", ", layout.Communications.Select(x => x.CommunicatorName))}.");
                return 1;
            }

            using (var communicator = CreateCommunicator(communication, options))
            {
                // 4. Connect and read every readable parameter.
                string error = null;
                communicator.ErrorEvent += (s, e) => error = e.ErrorMessage;
                var connected = new ManualResetEventSlim();
                communicator.BeginConnect(connected.Set);
                connected.Wait();
                if (!communicator.IsConnected)
                {
                    Console.WriteLine(error);
                    return 2;
                }

                var parameters = layout.ParametersGroup.GetAllParametersFromParameterGroup()
                    .Where(x => x.Register.AccessMode != ERegisterAccessMode.WriteOnly).ToList();
                Read(communicator, parameters);

                // 5. One parameter written and read back.
                if (options.TryGetValue("--write", out var write))
                {
                    var parameter = parameters.FirstOrDefault(x => x.Tag == write.Split('=')[0]);
                    if (parameter == null || !parameter.DataType.TryParse(write.Substring(write.IndexOf('=') + 1), parameter.Format, out var value))
                    {
                        Console.WriteLine($"Cannot write {write}.");
                        return 1;
                    }

                    parameter.CurrentValue = value;
                    communicator.Write(new[] { parameter.Register });
                    Read(communicator, new[] { parameter });
                }

                // 6. The report of the layout's report groups.
                if (options.TryGetValue("--report", out var report))
                    WriteReport(layout, report);

                // 7. Done.
                communicator.Disconnect();
            }

            return 0;
        }

        /// <summary>
        /// Creates the named communicator and sets its properties from the layout's settings and
        /// the command line, as the communicator widgets do.
        /// </summary>
        private static BaseCommunicator CreateCommunicator(ICommunicationInfo communication, IDictionary<string, string> options)
        {
            var settings = (communication.Settings ?? "").Split(';').Where(x => x.Contains('='))
                .ToDictionary(x => x.Split('=')[0], x => x.Split('=')[1]);
            var address = options.TryGetValue("--address", out var text) ? byte.Parse(text) : (byte)1;
            BaseCommunicator communicator;
            switch (communication.CommunicatorName)
            {
                case "ModbusRtuCommunicator":
                    communicator = new ModbusRtuCommunicator { ModuleAddress = address, ComPortName = options["--port-name"] };
                    break;
                case "ModbusRtuOverTcpCommunicator":
                    communicator = new ModbusRtuOverTcpCommunicator
                    {
                        ModuleAddress = address,
                        IpAddress = options.TryGetValue("--ip", out var ip) ? ip : "127.0.0.1",
                        IpPort = int.Parse(options["--ip-port"])
                    };
                    break;
                case "ModbusRtuCalvotroCommunicator":
                    communicator = new ModbusRtuCalvotroCommunicator { ModuleAddress = address, ComPortName = options["--port-name"] };
                    break;
                default:
                    MC01Communicator.InitializeModuleSettingsFromString(communication.Settings, out var protocol, out var busAddress, out var timeout);
                    var bus = options.ContainsKey("--address") ? address : busAddress ?? 0;
                    var mc01 = options.ContainsKey("--emulator")
                        ? new MC01Communicator(protocol ?? EMC01Mode.I2C1, bus, new MC01FakeDataProvider(Emulated(bus)))
                        : new MC01Communicator(protocol ?? EMC01Mode.I2C1, bus) { CurrentComPortName = options["--port-name"] };
                    mc01.RequestTimeout = timeout ?? 0;
                    return mc01;
            }

            if (settings.TryGetValue("MaxReadWriteByteLength", out var length))
                communicator.MaxReadWriteByteLength = int.Parse(length);
            return communicator;
        }

        /// <summary>
        /// The emulator's module at the bus address, its memory filled with a counting pattern.
        /// </summary>
        private static ModulePrototype Emulated(byte busAddress)
        {
            var module = new ModulePrototype[] { new BM61ModulePrototype(), new MK32ModulePrototype(), new IC400ModulePrototype() }
                .FirstOrDefault(x => x.BusAddress == busAddress);
            module?.FillInOrder();
            return module;
        }

        private static void Read(ICommunicator communicator, ICollection<IParameter> parameters)
        {
            communicator.Read(parameters.Select(x => x.Register).Distinct().ToList());
            foreach (var parameter in parameters)
            {
                parameter.CurrentValue = parameter.ModuleValue;
                Console.WriteLine($"{parameter.Name} = {parameter}");
            }
        }

        private static void WriteReport(IModuleLayout layout, string path)
        {
            var state = new ReportGenerator(path).Generate(layout, layout.ReportGroups);
            SpinWait.SpinUntil(() => state.IsSuccess || state.IsError || state.IsCanceled);
            if (state.IsError)
            {
                Console.WriteLine(state.ErrorMessage);
                return;
            }

            try
            {
                state.ShowResult();
            }
            catch (Win32Exception)
            {
                // Opening the file is the desktop's part.
                Console.WriteLine("No program here opens PDF files.");
            }

            Console.WriteLine($"Report written to {path}.");
        }
    }
}
