// Part of the stand-in for ASP.NET Web API Self Host (see HttpSelfHostServer.cs).
using System.ServiceModel;

namespace System.Web.Http.SelfHost
{
    public class HttpSelfHostConfiguration : HttpConfiguration
    {
        public HttpSelfHostConfiguration(string baseAddress)
        {
            BaseAddress = new Uri(baseAddress);
        }

        public Uri BaseAddress { get; }

        /// <summary>Certificate: an HTTPS caller must present a client certificate.</summary>
        public HttpClientCredentialType ClientCredentialType { get; set; }
    }
}
