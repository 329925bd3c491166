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

        /// <summary>
        /// An empty response is not treated as an error response here.
        /// </summary>
        public override bool IsResponseError(byte[] response)
        {
            if (response.Length == 0)
            {
                return false;
            }

            // Tests the high bit of the first byte passed in, the flag that marks an exception
            // function code.
            return ((response[0] >> 7) & 1) == 1;
        }
    }
}
