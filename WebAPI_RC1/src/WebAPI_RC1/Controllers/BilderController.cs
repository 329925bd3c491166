/*
 * Demonstrates raw file transfer. Get streams a fixed file from disk as the response body, Put
 * reads the request body in fixed-size chunks and only counts them, and Post accepts multipart
 * form-data, saves each uploaded file under a fixed folder and reports how many arrived for the
 * posted hotelId.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;

namespace WebAPI_RC1.Controllers {
  public class BilderController : ApiController {
    public HttpResponseMessage Get() {
      var response = new HttpResponseMessage();
      FileStream file = new FileStream(@"c:\temp\bilder\info.dat", FileMode.Open, FileAccess.Read, FileShare.Read);
      // StreamContent disposes the FileStream when the response content is disposed, so no using
      // block wraps it.
      response.Content = new StreamContent(file);
      return response;
    }

    public async Task Put() {
      var stream = await Request.Content.ReadAsStreamAsync();
      var chunks = 0L;
      // 0x19000 is 102,400 bytes per read; a full 1 MB body needs about 11 reads, though Read may
      // return fewer bytes.
      var buffer = new byte[0x19000];
      while (stream.Read(buffer, 0, buffer.Length) > 0) {
        chunks++;
        Debug.WriteLine(chunks);
      }
    }

    public async Task<String> Post() {
      // Manuell validieren, ob das Format stimmt
      if (!Request.Content.IsMimeMultipartContent("form-data")) {
        throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);
      }

      // The provider writes each file part to its own local file in this folder and collects plain
      // fields in FormData.
      var provider = new MultipartFormDataStreamProvider(@"c:\temp\bilder");
      await Request.Content.ReadAsMultipartAsync(provider);

      // FormData is filled only after ReadAsMultipartAsync completes; a missing hotelId is null
      // and concatenates as empty text.
      var hotelId = provider.FormData["hotelId"];
      Debug.WriteLine("HotelId: " + hotelId);

      foreach (var file in provider.FileData) {
        Debug.WriteLine("File: " + file.LocalFileName);
        foreach (var hdr in file.Headers) {
          if (hdr.Value != null) {
            Debug.WriteLine("   Header: " + hdr.Key + ": " + String.Join("|", hdr.Value));
          }
          else {
            Debug.WriteLine("   Header: " + hdr.Key + ": " + hdr.Value);
          }
        }
      }

      return provider.FileData.Count + " Dateien für Hotel #" + hotelId + " hochgeladen!";
    }
  }
}
