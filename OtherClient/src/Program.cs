/*
 * Builds an HTTP client and a client-certificate handler, then exits.
 */
using System.Net.Http;

namespace OtherClient
{
    class Program
    {
        static void Main(string[] args)
        {
            HttpClient client = new HttpClient();
            var handler = new HttpClientHandler();
            // Manual means certificates come only from the handler's ClientCertificates
            // collection.
            handler.ClientCertificateOptions = ClientCertificateOption.Manual; 
        }
    }
}
