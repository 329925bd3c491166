/*
 * Supplies the plain Modbus RTU parts of a bus scan for the "ModbusRtuCommunicator": the common
 * identity request and readers that take the identifier from reply byte 3 and the firmware number
 * from bytes 5 and 6. The readers throw on replies that are too short, and ModbusScannerBase shows
 * "--" in their place.
 */
using System;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.ModuleScanners
{
    public class ModbusRtuScannerViewModel : ModbusScannerBase
    {
        public ModbusRtuScannerViewModel(IModuleLayoutsProvider configurationsProvider) : base(configurationsProvider)
        {
        }

        protected override string CommunicatorName => "ModbusRtuCommunicator";

        public override string Name => "Modbus RTU";

        protected override PortControllerRequestBase GetIdentityInfoRequest(byte busAddress)
        {
            return Communicators.ModbusCommon.ModbusRtuRequests.GetIdentityInfoRequest(busAddress);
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
            // Unlike the Calvotro variant, the bytes keep reply order, so on a little-endian
            // machine byte 5 is the low byte: 5=0x01 and 6=0x02 give 0x0201, shown as "513".
            return BitConverter.ToUInt16(new[] { response[5], response[6] }, 0).ToString();
        }
    }
}
