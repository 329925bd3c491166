/*
 * Turns a POST that carries an X-HTTP-Method-Override header into a DELETE, HEAD or PUT request,
 * then passes it on down the handler chain.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace HotelService.Handler
{
    public class MethodOverrideHandler : DelegatingHandler
    {
        readonly string[] _methods = { "DELETE", "HEAD", "PUT" };
        const string _header = "X-HTTP-Method-Override";

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
        {
            if (request.Method == HttpMethod.Post
            && request.Headers.Contains(_header))
            {
                var method
                = request.Headers.GetValues(_header).FirstOrDefault();
                // Only the first header value counts, and it is matched case-insensitively, so
                // "put" is accepted too; any other value leaves the request as POST.
                if (_methods.Contains(method, StringComparer.InvariantCultureIgnoreCase))
                {
                    request.Method = new HttpMethod(method);
                }
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
