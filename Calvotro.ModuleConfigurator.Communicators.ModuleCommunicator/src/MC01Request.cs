/*
 * Wraps one MC01 frame together with the response sizes the port controller should expect. An
 * answer counts as an error when bit 7 of its first byte is set, which matches the fake provider's
 * error answers.
 */
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator
{
    public class MC01Request : PortControllerRequestBase, ICommunicatorRequest
    {
        public MC01Request(byte[] data, int successResponseSize, int errorResponseSize, bool isTestRequest = false)
            : base(data, successResponseSize, errorResponseSize)
        {
            IsTestRequest = isTestRequest;
        }

        public bool IsTestRequest { get; }

        public override bool IsResponseError(byte[] response)
        {
            // An empty answer, such as the fake provider returns when IsEnabled is false, counts
            // as success.
            if (response.Length == 0)
            {
                return false;
            }
            // Ошибка протокола квитирования MC01.
            return ((response[0] >> 7) & 1) == 1;
        }

        /// <summary>
        /// Explicit implementation, so that data providers reading ICommunicatorRequest.Data get
        /// the base frame bytes.
        /// </summary>
        byte[] ICommunicatorRequest.Data
        {
            get { return base.Data; }
        }
    }
}
