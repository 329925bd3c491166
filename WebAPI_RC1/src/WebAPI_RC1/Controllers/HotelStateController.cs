/*
 * Pushes room availability as server-sent events. Get keeps each response open through
 * PushStreamContent and queues a writer for it, and Post books one room and writes the new count
 * to every queued writer. Both paths lock the same queue object, so registration and broadcast do
 * not interleave; the counts live in a static dictionary seeded with 100 rooms for hotels 1 to 4.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;

namespace WebAPI_RC1.Controllers {
  public class HotelStateController : ApiController {

    static ConcurrentQueue<StreamWriter> clients = new ConcurrentQueue<StreamWriter>();
    static Dictionary<int, int> hotelState = new Dictionary<int, int>();

    static HotelStateController() {
      hotelState[1] = 100;
      hotelState[2] = 100;
      hotelState[3] = 100;
      hotelState[4] = 100;
    }

    public HttpResponseMessage Get(HttpRequestMessage request) {
      HttpResponseMessage response = request.CreateResponse();
      response.Content = new PushStreamContent(OnStreamAvailable, "text/event-stream");
      return response;
    }

    public int Post(int hotelId) {
      int zimmer;
      lock (clients) {
        if (!hotelState.ContainsKey(hotelId)) throw new HttpResponseException(HttpStatusCode.BadRequest);
        zimmer = hotelState[hotelId];
        // A sold-out hotel answers 400, like an unknown one, and no client is notified.
        if (zimmer == 0) {
          throw new HttpResponseException(HttpStatusCode.BadRequest);
        }
        zimmer--;
        hotelState[hotelId] = zimmer;

        // Ein Client, dessen Verbindung geschlossen ist, wird entfernt
        for (int i = clients.Count; i > 0; i--) {
          StreamWriter writer;
          clients.TryDequeue(out writer);
          try {
            // The extra \n after WriteLine's own line ending yields the blank line that ends an
            // event-stream message.
            writer.WriteLine("data: Hotel:" + hotelId + ", Anzahl: " + zimmer + "\n");
            writer.Flush();
            clients.Enqueue(writer);
          }
          catch (Exception) {
            writer.Dispose();
          }
        }
      }

      return zimmer;
    }

    public static void OnStreamAvailable(Stream stream, HttpContent headers, TransportContext context) {
      var writer = new StreamWriter(stream);
      lock (clients) {
        clients.Enqueue(writer);
      }
    }


  }

}
