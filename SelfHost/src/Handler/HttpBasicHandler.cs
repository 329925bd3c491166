/*
 * Applies HTTP Basic authentication ahead of the inner handlers. Requests without a Basic
 * Authorization header pass through, and any 401 reply gets a Basic challenge added on the way
 * back. Basic credentials are base64-decoded, split into user and password, and compared with one
 * fixed pair. Credentials with no colon get 401 and a mismatched pair gets 403, both without
 * calling the inner handler. A match puts a role-less principal on the current thread before
 * forwarding.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SelfHost.Handler
{
    class HttpBasicHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage resp;

            // The ToUpper call makes the scheme comparison case-insensitive, so "basic" and
            // "Basic" both match.
            if (request.Headers.Authorization == null ||
                request.Headers.Authorization.Scheme.ToUpper() != "BASIC")
            {
                resp = base.SendAsync(request, cancellationToken).Result;
                AddWwwAuthenticationIfUnauthorized(resp);
                return Task.FromResult(resp);
            }
            string credentials = DecodeBase64(request.Headers.Authorization.Parameter);
            // Only the first colon splits the pair, so "testuser:a:b" yields password "a:b".
            var idx = credentials.IndexOf(':');
            if (idx == -1)
            {
                resp = new HttpResponseMessage();
                resp.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue("BASIC"));
                resp.StatusCode = HttpStatusCode.Unauthorized;
                return Task.FromResult(resp);
            }
            var username = credentials.Substring(0, idx);
            var passwd = credentials.Substring(idx + 1);
            if (username != "testuser" || passwd != "<password>")
            {
                resp = new HttpResponseMessage();
                resp.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue("BASIC"));
                resp.StatusCode = HttpStatusCode.Forbidden;
                return Task.FromResult(resp);
            }
            // setup credentials
            var roles = new string[] {};
            var identity = new GenericIdentity(username);
            var userPrincipal = new GenericPrincipal(identity, roles);
            Thread.CurrentPrincipal = userPrincipal;
            return base.SendAsync(request, cancellationToken);
        }

        private static string DecodeBase64(string parameter)
        {
            // Convert.FromBase64String throws FormatException on malformed input, and nothing in
            // this handler catches it.
            return Encoding.UTF8.GetString(Convert.FromBase64String(parameter));
        }

        private static void AddWwwAuthenticationIfUnauthorized(HttpResponseMessage resp)
        {
            if (resp.StatusCode == HttpStatusCode.Unauthorized)
            {
                resp.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue("BASIC"));
            }
        }

    }
}
