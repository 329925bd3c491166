/*
 * One Modbus RTU frame, together with the reply sizes expected for success and for error, handed
 * to the serial port controller. Two flags mark test requests and multi-register writes, and the
 * communicator uses IsMultiWriteRequest to pad odd-length writes. IsResponseError does not treat
 * replies shorter than two bytes as errors.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator
{
    using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
    using Calvotro.ModuleConfigurator.PortControllers;

    public class ModbusRtuCalvotroRequest : PortControllerRequestBase, ICommunicatorRequest
    {
        public ModbusRtuCalvotroRequest(byte[] data, int successResponseSize, int errorResponseSize, bool isTestRequest = false, bool isMultiWriteRequest = false)
            : base(data, successResponseSize, errorResponseSize)
        {
            this.IsTestRequest = isTestRequest;
            this.IsMultiWriteRequest = isMultiWriteRequest;
        }

        public bool IsTestRequest { get; }

        public bool IsMultiWriteRequest { get; }

        byte[] ICommunicatorRequest.Data
        {
            get { return base.Data; }
        }

        public override bool IsResponseError(byte[] response)
        {
            if (response.Length < 2)
            {
                return false;
            }

            // Tests the high bit of the function code, the flag that marks an exception reply.
            return ((response[1] >> 7) & 1) == 1;
        }
    }
}
