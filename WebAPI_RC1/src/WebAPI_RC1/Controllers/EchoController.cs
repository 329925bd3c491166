/*
 * GET returns a fixed marker; POST returns the message field of a URL-encoded form body, or a
 * fallback text for any other content type.
 */
using System.Net.Http;
using System.Web.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace WebAPI_RC1.Controllers {
  public class EchoController : ApiController {
    public string Get() {
      return "GET";
    }

    public async Task<string> Post() {
      if (Request.Content.IsFormData()) {
        var form = await Request.Content.ReadAsFormDataAsync();
        return form["message"];
      }
      else {
        return "No Message!";
      }
    }
  }
}
