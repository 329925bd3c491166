using System.Security.Principal;
using System.Web.Http;

namespace ExtWebApi.Controllers
{
    public class BenutzerController : ApiController
    {
        // GET api/benutzer mit Header x-userName (HeaderParameterBinding)
        public string Get(string x_userName)
        {
            return x_userName;
        }

        // POST api/benutzer: Benutzername und Principal des Aufrufers (PrincipalParameterBindingRule)
        public string Post(string userName, IPrincipal principal)
        {
            return userName + ";" + principal.Identity.IsAuthenticated;
        }
    }
}
