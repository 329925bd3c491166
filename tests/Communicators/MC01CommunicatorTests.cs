/*
 * Tests the MC01 communicator mostly against MC01FakeDataProvider, which emulates a module
 * prototype in memory, and once against a pseudo-terminal where nothing answers. Each connecting
 * test goes through the Connect helper at the end. Connect subscribes to ErrorEvent, starts
 * BeginConnect and waits for its callback, then returns the reported error message, or null on
 * success. Reads and writes check their results against the prototype's memory through GetData.
 */
using System.Linq;
using System.Threading;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Communicators
{
    public class MC01CommunicatorTests
    {
        [Fact]
        public void Crc8OfAKnownFrame()
        {
            // A fixed expected value pins the checksum algorithm, so any change to the polynomial
            // or the start value fails here.
            Assert.Equal(0x3D, Crc8Calculator.ComputeChecksum(new byte[] { 0x10, 0x28 }));
        }

        [Theory]
        [InlineData(EMC01Mode.I2C1)]
        [InlineData(EMC01Mode.SPI)]
        public void ReadsAndWritesAModuleThroughTheEmulator(EMC01Mode protocol)
        {
            // Each protocol runs against a different prototype, BM61 for I2C1 and IC400 for SPI.
            // FillInOrder gives the memory known content, so reads can be compared with GetData.
            ModulePrototype module = protocol == EMC01Mode.I2C1 ? (ModulePrototype)new BM61ModulePrototype() : new IC400ModulePrototype();
            module.FillInOrder();
            using (var communicator = new MC01Communicator(protocol, module.BusAddress, new MC01FakeDataProvider(module)))
            {
                Assert.Null(Connect(communicator));

                // 100 bytes: more than one 64-byte packet.
                var read = Layouts.Register(0x10, new byte[100]);
                communicator.Read(new[] { read });
                Assert.Equal(module.GetData(0x10, 100), read.Content);

                communicator.Write(new[] { Layouts.Register(0x80, 0xDE, 0xAD, 0xBE) });
                var back = Layouts.Register(0x7F, new byte[5]);
                communicator.Read(new[] { back });
                // The outer bytes 0x7F and 0x83 equal their own addresses, which is what
                // FillInOrder left there. Only 0x80 to 0x82 were overwritten by the write.
                Assert.Equal(new byte[] { 0x7F, 0xDE, 0xAD, 0xBE, 0x83 }, back.Content);
                Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE }, module.GetData(0x80, 3));
            }
        }

        [Fact]
        public void AnExchangeThatThrowsEndsTheTaskWithAnError()
        {
            var module = new IC400ModulePrototype();
            using (var communicator = new MC01Communicator(EMC01Mode.SPI, module.BusAddress, new MC01FakeDataProvider(module)))
            {
                Assert.Null(Connect(communicator));

                // Past the end of the module memory: the emulator throws during the exchange.
                var read = communicator.BeginRead(new[] { Layouts.Register(0xFFF0, new byte[32]) }, ECommunicatorRequestPriority.Normal);
                // BeginRead returns at once, so the state is polled for up to 10 seconds until the
                // task ends with an error.
                Assert.True(SpinWait.SpinUntil(() => read.State == ECommunicatorRequestState.CompleteWithError, 10000));
            }
        }

        [Fact]
        public void TheEmulatorAnswersShortUnknownAndOverlongFramesWithErrors()
        {
            var adapter = new MC01FakeDataProvider(new BM61ModulePrototype());
            adapter.InitOrReconnect();
            // Appends the CRC-8 to the frame and sends it with both further request arguments set
            // to zero.
            byte[] Send(params byte[] frame) => adapter.ExecuteCommand(new MC01Request(Crc8Calculator.AddCRC8(frame), 0, 0));

            // The frame 0x44 is sent with no CRC added. The answer is an empty payload that
            // carries only its CRC.
            Assert.Equal(Crc8Calculator.AddCRC8(new byte[0]), adapter.ExecuteCommand(new MC01Request(new byte[] { 0x44 }, 0, 0)));
            // Error answers set the high bit of the command byte (0x55 | 0x80 = 0xD5) and follow
            // it with a code. Likewise 0x42 | 0x80 = 0xC2 below.
            Assert.Equal(Crc8Calculator.AddCRC8(new byte[] { 0xD5, 0x03 }), Send(0x55, 0x36));
            adapter.ExecuteCommand(MC01Requests.GetSetModeRequest(EMC01Mode.I2C1));
            // Nine data bytes declared, one carried: a Length error.
            Assert.Equal(Crc8Calculator.AddCRC8(new byte[] { 0xC2, 0x04 }), Send(0x42, 0x36, 0x10, 9, 1));
        }

        [Fact]
        public void ConnectFailsWhenNoModuleAnswersAtTheBusAddress()
        {
            // The MK32 prototype does not answer at bus address 0x40, so connecting must fail. The
            // message is compared verbatim.
            using (var communicator = new MC01Communicator(EMC01Mode.I2C2, 0x40, new MC01FakeDataProvider(new MK32ModulePrototype())))
            {
                Assert.Equal("Ошибка подключения. Ошибка при отправке запроса проверки соединения с модулем", Connect(communicator));
            }
        }

        [Fact]
        public void OnASerialLineWithoutAnAdapterConnectStopsAtTheFirstStep()
        {
            // A pseudo-terminal on which nothing answers MC01 frames.
            using (var line = new ModbusDevice("--pty"))
            using (var communicator = new MC01Communicator(EMC01Mode.I2C1, 0x36) { CurrentComPortName = line.PtyPath })
            {
                // The error names the first connect step, so a silent line makes the connect stop
                // before any module is addressed.
                Assert.Equal("Ошибка подключения. Ошибка при сбросе режима контроллера.", Connect(communicator));
            }
        }

        [Fact]
        public void SettingsFromALayoutMayEndWithASeparator()
        {
            // The trailing ';' leaves an empty entry, and parsing must accept it. No timeout is
            // given, so timeout stays null.
            MC01Communicator.InitializeModuleSettingsFromString("Protocol=SPI;BusAddress=54;", out var protocol, out var busAddress, out var timeout);

            Assert.Equal(EMC01Mode.SPI, protocol);
            Assert.Equal((byte)54, busAddress);
            Assert.Null(timeout);
        }

        private static string Connect(MC01Communicator communicator)
        {
            string error = null;
            var finished = new ManualResetEventSlim();
            // The handler keeps the last message reported. Null stays in place when no error
            // occurs.
            communicator.ErrorEvent += (s, e) => error = e.ErrorMessage;
            communicator.BeginConnect(finished.Set);
            Assert.True(finished.Wait(30000));
            // Being connected must match having no error, in both directions.
            Assert.Equal(error == null, communicator.IsConnected);
            return error;
        }
    }
}
