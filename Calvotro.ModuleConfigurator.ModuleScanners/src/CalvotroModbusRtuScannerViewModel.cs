/*
 * Supplies the device-specific parts of a Modbus RTU bus scan for the
 * "ModbusRtuCalvotroCommunicator": the identity request for each bus address, and how to read an
 * identifier and a firmware number from the reply. ModbusScannerBase sends the request, and it
 * turns any exception from these readers into "--".
 */
using System;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.ModuleScanners
{
    public class CalvotroModbusRtuScannerViewModel : ModbusScannerBase
    {
        public CalvotroModbusRtuScannerViewModel(IModuleLayoutsProvider configurationsProvider) : base(configurationsProvider)
        {
        }

        protected override string CommunicatorName => "ModbusRtuCalvotroCommunicator";

        public override string Name => "Calvotro modbus RTU";

        protected override PortControllerRequestBase GetIdentityInfoRequest(byte busAddress)
        {
            return Communicators.ModbusRTUCalvotroCommunicator.ModbusRtuCalvotroRequests.GetIdentityInfoRequest(busAddress);
        }

        protected override string ExtractIdentifier(byte[] response)
        {
            if (response.Length < 4)
            {
                throw new IndexOutOfRangeException();
            }
            return response[3].ToString();
        }

        protected override string ExtractFirmwareVersion(byte[] response)
        {
            if (response.Length < 7)
            {
                throw new IndexOutOfRangeException();
            }
            // On a little-endian machine BitConverter takes the first array byte as the low byte,
            // so byte 5 becomes the high byte: bytes 5=0x01 and 6=0x02 give 0x0102, shown as
            // "258".
            return BitConverter.ToUInt16(new[] { response[6], response[5] }, 0).ToString();
        }
    }
}
