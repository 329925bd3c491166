/*
 * Tests the Modbus RTU communicators: plain RTU on a pseudo-terminal, RTU over TCP, and the
 * Calvotro dialect. Each runs against the ModbusDevice emulator, which command-line switches
 * configure. The emulator's switches set the module address and can make it misbehave: a trailing
 * byte, split TCP writes, corrupted CRCs. Connecting always goes through the local Connect helper,
 * which turns the communicator's ErrorEvent into a returned message. The CRC-16 test pins the
 * checksum that every frame relies on.
 */
using System;
using System.Linq;
using System.Threading;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModbusCommon;
using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.PortControllers;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Communicators
{
    public class ModbusCommunicatorTests
    {
        [Fact]
        public void Crc16OfAKnownFrame()
        {
            var crc = Crc16.Calculate(new byte[] { 0x01, 0x11 }, 2);

            // The CRC of 01 11 is 0x2CC0. It is compared low byte first, the order in which it
            // follows the frame.
            Assert.Equal(new byte[] { 0xC0, 0x2C }, new[] { crc.Low, crc.High });
            Assert.True(Crc16.Crc16IsValid(new byte[] { 0x01, 0x11, 0xC0, 0x2C }));
            // Changing only the last CRC byte must make the frame invalid.
            Assert.False(Crc16.Crc16IsValid(new byte[] { 0x01, 0x11, 0xC0, 0x2D }));
        }

        [Theory]
        [InlineData("--pty --address 5")]
        [InlineData("--pty --address 5 --trailing-byte")]
        public void ModbusRtuOnASerialLineReadsAndWrites(string line)
        {
            using (var device = new ModbusDevice(line))
            using (var communicator = new ModbusRtuCommunicator { ComPortName = device.PtyPath, ModuleAddress = 5 })
            {
                Assert.Null(Connect(communicator));

                communicator.Write(new[] { Layouts.Register(0x20, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66) });
                // Three bytes: the fourth byte of the last word is read from the module and kept.
                communicator.Write(new[] { Layouts.Register(0x20, 0xA1, 0xA2, 0xA3) });
                // High priority makes this write run ahead of the low-priority read queued next.
                var command = communicator.BeginWrite(new[] { Layouts.Register(0x40, 0x07) }, ECommunicatorRequestPriority.High, true);
                var queued = Layouts.Register(0x40, 0, 0);
                var read = communicator.BeginRead(new[] { queued }, ECommunicatorRequestPriority.Low);
                var blocking = Layouts.Register(0x20, new byte[6]);
                // The blocking read returns only after its own exchange. The queued tasks are then
                // checked separately.
                communicator.Read(new[] { blocking });

                // The first write stored 11 to 66. The second replaced the first three bytes, and
                // 0x44, 0x55 and 0x66 remain.
                Assert.Equal(new byte[] { 0xA1, 0xA2, 0xA3, 0x44, 0x55, 0x66 }, blocking.Content);
                Assert.True(SpinWait.SpinUntil(() => read.State == ECommunicatorRequestState.CompletedWithSuccess, 5000));
                Assert.Equal(ECommunicatorRequestState.CompletedWithSuccess, command.State);
                // Only 0x07 was written at 0x40. The second byte of that word reads back as 0x00.
                Assert.Equal(new byte[] { 0x07, 0x00 }, queued.Content);
                communicator.Disconnect();
                Assert.False(communicator.IsConnected);
            }
        }

        [Fact]
        public void ModbusRtuConnectFailsWhenTheModuleDoesNotAnswer()
        {
            using (var device = new ModbusDevice("--pty --address 5"))
            using (var communicator = new ModbusRtuCommunicator { ComPortName = device.PtyPath, ModuleAddress = 6 })
            {
                // The device answers at address 5, so a communicator asking for address 6 gets no
                // reply.
                Assert.Equal("Ошибка подключения. Module doesn't response", Connect(communicator));
                Assert.False(communicator.IsConnected);
            }
        }

        [Theory]
        [InlineData("--tcp 0 --address 9")]
        [InlineData("--tcp 0 --address 9 --split")]
        public void ModbusRtuOverTcpReadsWritesAndDropsALostLink(string link)
        {
            // The device is not in a using block because the test disposes it midway to cut the
            // link.
            var device = new ModbusDevice(link);
            using (var communicator = new ModbusRtuOverTcpCommunicator { ModuleAddress = 9 })
            {
                // Connects to the port the emulator reports as TcpPort.
                communicator.PortController = new TcpPortController("127.0.0.1", device.TcpPort, 500, 500);
                Assert.Null(Connect(communicator));

                // Longer than one packet: split, written and read back in parts.
                var data = Enumerable.Range(0, 301).Select(i => (byte)(i * 7)).ToArray();
                communicator.Write(new[] { Layouts.Register(0x100, data) });
                var back = Layouts.Register(0x100, new byte[data.Length]);
                communicator.Read(new[] { back });
                Assert.Equal(data, back.Content);

                // Disconnecting ends the running task and the queued one as canceled.
                var running = communicator.BeginRead(new[] { Layouts.Register(0, new byte[6000]) }, ECommunicatorRequestPriority.Normal);
                var queued = communicator.BeginRead(new[] { Layouts.Register(0, new byte[2]) }, ECommunicatorRequestPriority.Low);
                Assert.True(SpinWait.SpinUntil(() => running.PercentageProgress > 0, 5000));
                communicator.Disconnect();
                Assert.True(SpinWait.SpinUntil(() => running.State != ECommunicatorRequestState.InProcess, 5000));
                Assert.Equal(ECommunicatorRequestState.Canceled, running.State);
                Assert.Equal(ECommunicatorRequestState.Canceled, queued.State);
                // The communicator must connect again after a Disconnect that cancelled tasks.
                Assert.Null(Connect(communicator));

                // The idle link test finds the module gone and disconnects.
                device.Dispose();
                // No request is pending here, so only the idle link test can notice the closed
                // device, within 15 seconds.
                Assert.True(SpinWait.SpinUntil(() => !communicator.IsConnected, 15000));
            }
        }

        [Fact]
        public void ModbusRtuOverTcpConnectFailsWhenTheModuleDoesNotAnswer()
        {
            using (var device = new ModbusDevice("--tcp 0 --address 9"))
            using (var communicator = new ModbusRtuOverTcpCommunicator { ModuleAddress = 8 })
            {
                // The device answers at address 9, so address 8 gets no reply.
                communicator.PortController = new TcpPortController("127.0.0.1", device.TcpPort, 200, 200);

                Assert.Equal("Ошибка подключения. Ошибка тестового подключения к модулю.", Connect(communicator));
            }
        }

        [Fact]
        public void CalvotroModbusRtuReadsWritesAndAnswersTheIdentityRequest()
        {
            // These switches select the Calvotro dialect at address 3, with identifier 61 and
            // firmware 258 for the identity request below.
            using (var device = new ModbusDevice("--pty --dialect calvotro --address 3 --identifier 61 --firmware 258"))
            {
                using (var communicator = new ModbusRtuCalvotroCommunicator { ComPortName = device.PtyPath, ModuleAddress = 3 })
                {
                    Assert.Null(Connect(communicator));

                    communicator.Write(new[] { Layouts.Register(0x11, 1, 2, 3, 4) });
                    // Overlaps the previous write. 0x10 to 0x12 become 9, 8, 7, and 0x13 and 0x14
                    // keep 3 and 4 from the first write.
                    communicator.Write(new[] { Layouts.Register(0x10, 9, 8, 7) });
                    communicator.Write(new[] { Layouts.Register(0x30, 0x34, 0x12) }, true);
                    var back = Layouts.Register(0x10, new byte[5]);
                    var command = Layouts.Register(0x30, 0, 0);
                    // One Read with two registers far apart, each filled from the device.
                    communicator.Read(new[] { back, command });

                    Assert.Equal(new byte[] { 9, 8, 7, 3, 4 }, back.Content);
                    Assert.Equal(new byte[] { 0x34, 0x12 }, command.Content);
                    // Disconnecting frees the serial line before it is opened directly below.
                    communicator.Disconnect();
                }

                // The scanner's identity request: identifier, then the firmware version high byte first.
                using (var port = new SerialPortController(device.PtyPath, 19200, 500, 500))
                {
                    port.InitOrReconnect();
                    var response = port.ExecuteCommand(ModbusRtuCalvotroRequests.GetIdentityInfoRequest(3));
                    Assert.True(Crc16.Crc16IsValid(response));
                    // Address 3, function 0x11, byte count 8, identifier 61, 0xFF, then 258 =
                    // 0x0102 as 0x01, 0x02.
                    Assert.Equal(new byte[] { 3, 0x11, 8, 61, 0xFF, 0x01, 0x02 }, response.Take(7));
                }
            }
        }

        [Fact]
        public void CalvotroModbusRtuRefusesRepliesWithAWrongCrc()
        {
            using (var device = new ModbusDevice("--pty --dialect calvotro --address 3 --corrupt-crc"))
            using (var communicator = new ModbusRtuCalvotroCommunicator { ComPortName = device.PtyPath, ModuleAddress = 3 })
            {
                // A reply with a bad CRC is refused, so the connect fails as if the module gave no
                // answer.
                Assert.Equal("Ошибка подключения. Module doesn't response", Connect(communicator));
            }
        }

        /// <summary>
        /// Connects as the host does and returns the error the communicator reported, if any.
        /// </summary>
        private static string Connect(BaseCommunicator communicator)
        {
            string error = null;
            var finished = new ManualResetEventSlim();
            communicator.ErrorEvent += (s, e) => error = e.ErrorMessage;
            communicator.BeginConnect(finished.Set);
            // Allows up to a minute for the whole connect sequence before the test fails.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(error == null, communicator.IsConnected);
            return error;
        }
    }
}
