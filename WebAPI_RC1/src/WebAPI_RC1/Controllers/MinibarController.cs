/*
 * A controller-scoped configuration attribute: when Web API builds MiniBarController's descriptor,
 * CustomConfig removes the first formatter and installs itself as that controller's trace writer.
 */
using System;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Tracing;

namespace WebAPI_RC1.Controllers {
  public class CustomConfig : Attribute, IControllerConfiguration, ITraceWriter {
    public void Initialize(HttpControllerSettings controllerSettings, System.Web.Http.Controllers.HttpControllerDescriptor controllerDescriptor) {
      // RemoveAt(0) drops whichever formatter is first; with default settings that is the JSON
      // formatter.
      controllerSettings.Formatters.RemoveAt(0);
      controllerSettings.Services.Replace(typeof(ITraceWriter), this);
    }

    public void Trace(System.Net.Http.HttpRequestMessage request, string category, TraceLevel level, Action<TraceRecord> traceAction) {
      var record = new TraceRecord(request, category, level);
      // Calling traceAction fills in the record, so Message is set only after this call.
      traceAction(record);
      System.Diagnostics.Debug.WriteLine(category + ": " + level + " " + record.Message);
    }
  }

  [CustomConfig]
  public class MiniBarController : ApiController {

    public double GetPrice(int hotelId, int roomNumber) {
      return 42;
    }

  }
}
