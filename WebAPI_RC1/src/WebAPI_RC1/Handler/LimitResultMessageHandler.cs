using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WebAPI_RC1.Handler {
  /// <summary>
  /// Kürzt eine Ergebnisliste der Route, auf der er steht, auf höchstens MaxResults Einträge.
  /// </summary>
  public class LimitResultMessageHandler : DelegatingHandler {
    public int MaxResults { get; set; } = 10;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) {
      var response = await base.SendAsync(request, cancellationToken);
      var content = response.Content as ObjectContent;
      var items = content?.Value as IList;
      if (items != null && items.Count > MaxResults) {
        var limited = (IList) Activator.CreateInstance(items.GetType());
        foreach (var item in items.Cast<object>().Take(MaxResults)) limited.Add(item);
        content.Value = limited;
      }
      return response;
    }
  }
}
