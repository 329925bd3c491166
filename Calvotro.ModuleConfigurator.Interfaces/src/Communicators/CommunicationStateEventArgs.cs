/*
 * Carries one request/response exchange to handlers of ICommunicator.CommunicationStateEvent. It
 * holds the raw request and response bytes, a success flag and a test-request flag, and all of
 * them are read-only after construction.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    using System;
    
    public class CommunicationStateEventArgs : EventArgs
    {
        public CommunicationStateEventArgs(byte[] request, byte[] response, bool isSuccess, bool isTestRequest)
        {
            // The arrays are stored by reference, not copied.
            this.Request = request;
            this.Response = response;
            this.IsSuccess = isSuccess;
            this.IsTestRequest = isTestRequest;
        }
        
        public byte[] Request
        {
            get;
        }

        public byte[] Response
        {
            get;
        }

        public bool IsSuccess
        {
            get;
        }

        public bool IsTestRequest
        {
            get;
        }

        public string InfoAboutError
        {
            get;
        }
    }
}
