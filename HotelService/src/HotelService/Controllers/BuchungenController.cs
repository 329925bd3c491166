/*
 * Web API controller for hotel bookings. Post stores a booking through a fresh repository and
 * answers 201 with a Location header built from the booking's id. GetByHotel returns one hotel's
 * bookings and marks the response no-cache. Put only writes the raw request body to the debug
 * output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using HotelService.Data;

namespace HotelService.Controllers {
  public class BuchungenController : ApiController {
    public HttpResponseMessage Post(HotelBuchung buchung) {
      var repo = new HotelBuchungRepository();
      repo.Create(buchung);
      var response = new HttpResponseMessage(HttpStatusCode.Created);
      // The id is read after repo.Create, so any id that Create sets on the booking appears in the
      // generated URL.
      var url = Url.Route(null, new { id = buchung.HotelBuchungId });
      // Combining the route path with Request.RequestUri turns the relative path into an absolute
      // URI.
      response.Headers.Location = new Uri(Request.RequestUri, url);
      return response;
    }

    public HttpResponseMessage GetByHotel(int hotelId) {
      var repo = new HotelBuchungRepository();
      var buchungen = repo.FindByHotel(hotelId);
      var response = Request.CreateResponse<List<HotelBuchung>>(HttpStatusCode.OK, buchungen);
      // NoCache tells clients and proxies to revalidate rather than reuse a stored booking list.
      response.Headers.CacheControl = new CacheControlHeaderValue();
      response.Headers.CacheControl.NoCache = true;

      response.StatusCode = HttpStatusCode.OK;

      return response;
    }

    private string Quote(string str) {
      return "\"" + str + "\"";
    }

    public void Put([FromUri] int id, HttpRequestMessage request) {
      var stream = request.Content.ReadAsStreamAsync().Result;
      using (var sr = new StreamReader(stream)) {
        Debug.WriteLine(sr.ReadToEnd());
      }

    } 

  }
}
