/*
 * Logs each request URI and each response status code to the debug output and passes both on
 * unchanged, either over a plain HttpClientHandler or in front of another processing handler.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Threading;

namespace Client
{
    class LoggingMessageHandler : MessageProcessingHandler
    {
        public LoggingMessageHandler()
        {
            // Without an inner handler the pipeline has nothing to send the request to.
            InnerHandler = new HttpClientHandler(); // Standard HTTP Handler
        }
        public LoggingMessageHandler(MessageProcessingHandler h)
            : base(h)
        {
        }

        protected override HttpRequestMessage ProcessRequest(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            Debug.WriteLine("Request: " + request.RequestUri.ToString());
            return request;
        }

        protected override HttpResponseMessage ProcessResponse(HttpResponseMessage response,
            CancellationToken cancellationToken)
        {
            Debug.WriteLine("Response: " + response.StatusCode);
            return response;
        }
    }
}
