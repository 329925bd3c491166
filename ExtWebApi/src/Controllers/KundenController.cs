using System.Web.Http;

namespace ExtWebApi.Controllers
{
    public class KundenController : ApiController
    {
        public string Get()
        {
            return "Kunden";
        }
    }

    /// <summary>
    /// Wird mit dem Header X-Debug: Mock statt KundenController gewählt (CustomHttpControllerSelector)
    /// </summary>
    public class KundenMockController : ApiController
    {
        public string Get()
        {
            return "KundenMock";
        }
    }
}
