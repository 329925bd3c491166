/*
 * GET and POST both return a fixed score. A POST whose JSON has All set to true in any casing also
 * gets name and URL, plus the e-mail only when Settings.IncludeEMail is true as well.
 */
using System;
using System.Web.Http;
using Newtonsoft.Json.Linq;

namespace WebAPI_RC1.Controllers {
  public class InfoController : ApiController {

    public class QuestionRequest {
      public String Question { get; set; }
      public String SenderName { get; set; }
    }

    public object Get() {
      return new { Answer = 0.9 };
    }

    public object Post(JObject value) {
      // Lowercasing the token text accepts both a JSON boolean and strings such as "True".
      if (value != null && value["All"] != null && value["All"].ToString().ToLower() == "true") {
        String email = "";
        var settings = value["Settings"];
        JToken includeEMail = null;
        if (settings != null) includeEMail = settings["IncludeEMail"];
        if (includeEMail != null && includeEMail.ToString().ToLower() == "true") {
          email = "vorname.nachname@domain.siehe.oben";
        }
        else {
          email = "";
        }
        return new { Answer = 0.9, Name = "Max Mustermann", Url = "www.hotelinfo.example", Email = email };
      }
      else return new { Answer = 0.9 };
    }
  }
}
