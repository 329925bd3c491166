namespace Calvotro.ModuleConfigurator.Communicators.ModbusCommon
{
    using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
    using Calvotro.ModuleConfigurator.PortControllers;

    public class ModbusRtuRequest : PortControllerRequestBase, ICommunicatorRequest
    {
        public ModbusRtuRequest(byte[] data, int successResponseSize, int errorResponseSize, bool isTestRequest = false, bool isMultiWriteRequest = false)
            : base(data, successResponseSize, errorResponseSize)
        {
            IsTestRequest = isTestRequest;
            IsMultiWriteRequest = isMultiWriteRequest;
        }

        public bool IsTestRequest { get; }

        /// <summary>
        /// A write of several registers (FC10), whose data may need padding to whole words.
        /// </summary>
        public bool IsMultiWriteRequest { get; }

        byte[] ICommunicatorRequest.Data => Data;

        /// <summary>
        /// An exception reply carries the function code with its high bit set.
        /// </summary>
        public override bool IsResponseError(byte[] response)
        {
            return response.Length > 1 && (response[1] & 0x80) != 0;
        }
    }
}
