using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;

namespace SecureService.Controllers
{
    /// <summary>
    /// Begrüßt den Aufrufer: Inhaber des Client-Zertifikats oder angemeldeter Benutzer; sonst 401
    /// </summary>
    public class SecureController : ApiController
    {
        public string Get()
        {
            var certificate = Request.GetClientCertificate();
            if (certificate != null)
                return "Hallo " + certificate.Subject;

            var principal = Thread.CurrentPrincipal;
            if (principal != null && principal.Identity.IsAuthenticated)
                return "Hallo " + principal.Identity.Name;

            throw new HttpResponseException(HttpStatusCode.Unauthorized);
        }
    }
}
