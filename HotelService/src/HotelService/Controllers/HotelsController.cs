/*
 * Hotel CRUD controller plus demo actions on custom verbs; each data action creates its own
 * HotelRepository. Web API picks actions by HTTP verb prefix or by the HttpGet and AcceptVerbs
 * attributes. GetHotel turns a missing hotel into a 404, and GetHotels returns an IQueryable so
 * that Queryable can apply OData query options from the URL before execution.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using HotelService.Data;
using System.Linq;
using System.Collections.Generic;

namespace HotelService.Controllers {
  public class HotelsController : ApiController {

    public Hotel GetHotel(int id) {
      var repository = new HotelRepository();
      var hotel = repository.FindById(id);

      if (hotel == null) {
        var response = new HttpResponseMessage(HttpStatusCode.NotFound);
        // Throwing HttpResponseException keeps the Hotel return type while still sending a bare
        // 404.
        throw new HttpResponseException(response);
      }

      return hotel;
    }

    [HttpGet]
    public List<Hotel> FindHotelsBySterne(int minSterne) {
      var repository = new HotelRepository();
      var hotels = repository.FindBySterne(minSterne);
      return hotels;
    }

    [AcceptVerbs("X-TEST")]
    public byte[] Test() {
      var bytes = new[] { (byte) 1, (byte) 2, (byte) 3, (byte) 4, (byte) 5, (byte) 6,
        (byte) 'A', (byte) 'B', (byte) 'C', (byte) 'D', (byte) 'E', (byte) 'Z'};
      return bytes;
    }

    [AcceptVerbs("X-INFO")]
    public string Info() {
      return "Hello World!";
    }

    [Queryable]
    public IQueryable<Hotel> GetHotels() {
      var repository = new HotelRepository();
      return repository.FindAll();
    }

    public Hotel PutHotel(int id, Hotel hotel) {
      var repository = new HotelRepository();
      // The id from the URL overrides any HotelId sent in the body before CreateOrUpdate runs.
      hotel.HotelId = id;
      repository.CreateOrUpdate(hotel);
      return hotel;
    }

    public Hotel PostHotel(Hotel hotel) {
      var repository = new HotelRepository();
      repository.Create(hotel);
      return hotel;
    }

    [AcceptVerbs("X-ECHO")]
    public List<Hotel> EchoHotels(List<Hotel> hotels) {
      return hotels;
    }

    public void DeleteHotel(int id) {
      var repository = new HotelRepository();
      repository.Delete(id);
    }

    [AcceptVerbs("X-PING")]
    public string Echo(string message) {
      return "Got: " + message;
    }
  }
}
