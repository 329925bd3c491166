using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using ExtWebApi.ModelBinder;
using ExtWebApi.Models;

namespace ExtWebApi.Controllers
{
    public class AdresseController : ApiController
    {
        // GET api/adresse?adresse=strasse,plz
        public HttpResponseMessage Get([ModelBinder(typeof(AdresseBinder))] Adresse adresse)
        {
            // Der Binder legt Fehler im ModelState ab
            if (!ModelState.IsValid)
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, ModelState);

            return Request.CreateResponse(HttpStatusCode.OK, adresse);
        }
    }
}
