/*
 * Drives the hotel web application over HTTP on fixed port 1307. The tests cover JSON and CSV
 * formatting, OData-style query options, custom verbs, method override, bookings, a server-sent
 * event stream, multipart upload and a console client that downloads a file. All tests share one
 * HotelSite through IClassFixture, so hotels and bookings created by one test stay in the
 * application for the others. The upload test and the client read and write files in the folder
 * the fixture prepares under WorkingFolder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Web
{
    /// <summary>
    /// WebAPI_RC1's web application with HotelService on the port that HotelService's client calls.
    /// </summary>
    public class HotelSite : AspNetSite
    {
        public HotelSite() : base(Path.Combine("WebAPI_RC1", "src", "WebAPI_RC1"), 1307)
        {
            // Path.Combine returns the second argument alone when it is rooted, as on Windows.
            // Elsewhere the whole name becomes one folder inside WorkingFolder.
            Directory.CreateDirectory(Path.Combine(WorkingFolder, @"c:\temp\bilder"));
            // A zero-filled file of 500000 bytes; the download test expects the client to read and
            // save exactly this content.
            File.WriteAllBytes(Path.Combine(WorkingFolder, @"c:\temp\bilder\info.dat"), new byte[500000]);
        }
    }

    public class HotelServiceTests : IClassFixture<HotelSite>
    {
        private readonly HotelSite site;

        public HotelServiceTests(HotelSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// The method is built from any string, so custom verbs such as X-PING and X-ECHO can be
        /// sent.
        /// </summary>
        private HttpResponseMessage Send(string method, string uri, HttpContent content = null, string accept = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), uri) { Content = content };
            if (accept != null)
                request.Headers.Accept.ParseAdd(accept);
            return site.Client.SendAsync(request).Result;
        }

        private string Text(string method, string uri, HttpContent content = null, string accept = null)
        {
            var response = Send(method, uri, content, accept);
            // The response's ToString is the failure message, so a failing status shows its code
            // and headers.
            Assert.True(response.IsSuccessStatusCode, response.ToString());
            return response.Content.ReadAsStringAsync().Result;
        }

        private static HttpContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        [Fact]
        public void HotelsAreReadWrittenAsCsvQueriedAndCalledByCustomVerbs()
        {
            Assert.Contains("\"Bezeichnung\":\"Hotel Adler\"", Text("GET", "api/Hotels/1"));
            Assert.Equal(HttpStatusCode.NotFound, Send("GET", "api/Hotels/99").StatusCode);
            // The two hotels with the most stars come out in descending order. The text/csv Accept
            // header selects the CSV output, one row per hotel.
            Assert.Equal("3,Grandhotel Kaiserhof,5\n1,Hotel Adler,4\n",
                Text("GET", "api/Hotels?$orderby=Sterne desc&$top=2", accept: "text/csv").Replace("\r", ""));
            // Filtering on Preis is refused with BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Send("GET", "api/Hotels?$filter=Preis eq 1").StatusCode);
            Assert.Equal("\"Got: Hallo\"", Text("X-PING", "api/Hotels?message=Hallo"));
            // The body is sent as CSV and CSV is asked for back, so the echoed text starts with
            // the same row.
            Assert.StartsWith("100,Hotel zur Bruchbude,1", Text("X-ECHO", "api/Hotels",
                new StringContent("100,Hotel zur Bruchbude,1\n", Encoding.UTF8, "text/csv"), "text/csv"));

            var created = Text("POST", "api/Hotels", Json("{\"Bezeichnung\":\"Hotel Neu\",\"Sterne\":3}"));
            // The id is cut from the JSON between `"HotelId":` and the next comma. For example,
            // `{"HotelId":7,"Bezeichnung":...}` gives "7". This needs another property after
            // HotelId.
            var id = created.Split(new[] { "\"HotelId\":" }, StringSplitOptions.None)[1].Split(',')[0];
            Text("PUT", "api/Hotels/" + id, Json("{\"Bezeichnung\":\"Hotel Neu\",\"Sterne\":5}"));
            // After the PUT raises the hotel to 5 stars, the filter for 5 or more includes it.
            Assert.Contains("Hotel Neu", Text("GET", "api/Hotels?$filter=Sterne ge 5"));
            var delete = new StringContent("");
            // A POST carrying the X-HTTP-Method-Override header with the value DELETE is handled
            // as a delete, answers NoContent, and the hotel then reads as NotFound.
            var request = new HttpRequestMessage(HttpMethod.Post, "api/Hotels/" + id) { Content = delete };
            request.Headers.Add("X-HTTP-Method-Override", "DELETE");
            Assert.Equal(HttpStatusCode.NoContent, site.Client.SendAsync(request).Result.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Send("GET", "api/Hotels/" + id).StatusCode);
        }

        [Fact]
        public void ABookingHasItsLocationAndTheHotelsListIsLimited()
        {
            // The text/json media type is accepted as well. The Location header is absolute, with
            // host, port 1307 and the new numeric id.
            var response = Send("POST", "api/Buchungen", new StringContent("{\"HotelId\":2,\"Vorname\":\"Max\",\"Nachname\":\"Muster\"}", Encoding.UTF8, "text/json"));
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            Assert.Matches(@"^http://localhost:1307/api/Buchungen/\d+$", response.Headers.Location.ToString());
            Assert.Contains("\"Vorname\":\"Max\"", Text("GET", "api/Hotels/2/Buchungen"));

            // Twelve bookings for hotel 3 are made, but the list holds ten. Splitting on the
            // property name yields one more part than there are occurrences, hence the minus one.
            for (var i = 0; i < 12; i++)
                Text("POST", "api/Buchungen", Json("{\"HotelId\":3,\"Vorname\":\"Gast\",\"Nachname\":\"" + i + "\"}"));
            var list = Text("GET", "api/Hotels/3/Buchungen");
            Assert.Equal(10, list.Split(new[] { "HotelBuchungId" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void BookingARoomIsPushedToTheListenersAndAFullOrUnknownHotelRefuses()
        {
            // The headers go out with the first event pushed to the new listener.
            var stream = site.Client.GetAsync("api/HotelState", HttpCompletionOption.ResponseHeadersRead);
            // Each 500 ms without headers, another booking for hotel 1 is posted, so an event
            // reaches the new listener and its headers are sent.
            while (!stream.Wait(500))
                Text("POST", "api/HotelState?hotelId=1", new StringContent(""));
            Assert.Equal("text/event-stream", stream.Result.Content.Headers.ContentType.MediaType);
            var events = new StreamReader(stream.Result.Content.ReadAsStreamAsync().Result);
            // The body of this booking is the number that the matching event must carry after
            // "Anzahl: ".
            var zimmer = Text("POST", "api/HotelState?hotelId=1", new StringContent(""));
            // Reading runs on a task so the wait can give up after ten seconds. The loop ends at
            // the matching line or at end of stream. The NotNull check tells these cases apart.
            var line = Task.Run(() =>
            {
                string text;
                while ((text = events.ReadLine()) != null && text != "data: Hotel:1, Anzahl: " + zimmer) { }
                return text;
            });
            Assert.True(line.Wait(10000));
            Assert.NotNull(line.Result);
            stream.Result.Dispose();

            // A listener that has gone away is dropped; the bookings after it still succeed.
            using (var gone = new TcpClient("localhost", 1307))
            {
                // A raw TCP request lets the listener vanish without a proper close. Bookings are
                // posted until the server starts sending, then the using block drops the socket.
                var get = Encoding.ASCII.GetBytes("GET /api/HotelState HTTP/1.1\r\nHost: localhost:1307\r\n\r\n");
                gone.GetStream().Write(get, 0, get.Length);
                while (!gone.GetStream().DataAvailable)
                    Text("POST", "api/HotelState?hotelId=2", new StringContent(""));
            }
            // Each of these bookings must still succeed after the abandoned listener.
            for (var i = 0; i < 3; i++)
            {
                Thread.Sleep(200);
                Text("POST", "api/HotelState?hotelId=2", new StringContent(""));
            }

            // Hotel 9 is unknown and is refused.
            Assert.Equal(HttpStatusCode.BadRequest, Send("POST", "api/HotelState?hotelId=9", new StringContent("")).StatusCode);
            // No other test books hotel 4. A hundred bookings succeed and the next one is refused.
            for (var i = 0; i < 100; i++)
                Text("POST", "api/HotelState?hotelId=4", new StringContent(""));
            Assert.Equal(HttpStatusCode.BadRequest, Send("POST", "api/HotelState?hotelId=4", new StringContent("")).StatusCode);
        }

        [Fact]
        public void InfoEchoEmpMiniBarAndHomeAnswer()
        {
            // `$id` and `$ref` come from reference-preserving JSON serialization.
            Assert.Equal("{\"$id\":\"1\",\"Answer\":0.9}", Text("GET", "api/Info"));
            Assert.Contains("\"Email\":\"vorname.nachname@domain.siehe.oben\"",
                Text("POST", "api/Info", Json("{\"All\":true,\"Settings\":{\"IncludeEMail\":true}}")));
            Assert.Equal("\"Hallo Welt\"", Text("POST", "api/Echo", new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("message", "Hallo Welt") })));
            // The manager refers back to the employee, and the cycle is written as `{"$ref":"1"}`
            // instead of being repeated.
            Assert.Equal("{\"$id\":\"1\",\"Name\":\"Susi Sorglos\",\"Abteilung\":{\"$id\":\"2\",\"AbteilungsName\":\"Management\",\"Manager\":{\"$ref\":\"1\"}}}",
                Text("GET", "api/Emp"));
            // The answer is XML even though the Accept header names JSON.
            Assert.Equal("<double>42</double>", Text("GET", "api/MiniBar?hotelId=1&roomNumber=12", accept: "application/json"));
            Assert.Contains("<h1>Hotelservice</h1>", Text("GET", ""));
        }

        [Fact]
        public void PicturesAreUploadedAndTheClientDownloadsThem()
        {
            // A multipart form with a hotelId field and a three-byte file named bild.jpg.
            var upload = new MultipartFormDataContent { { new StringContent("3"), "hotelId" }, { new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "bild.jpg" } };
            Assert.Equal("\"1 Dateien für Hotel #3 hochgeladen!\"", Text("POST", "api/Bilder", upload));
            // The folder also holds info.dat, so the check looks for any file with the uploaded
            // bytes.
            Assert.Contains(Directory.GetFiles(Path.Combine(site.WorkingFolder, @"c:\temp\bilder")),
                file => File.ReadAllBytes(file).SequenceEqual(new byte[] { 1, 2, 3 }));

            // The client runs in WorkingFolder, so its relative paths point into the same folder
            // the fixture prepared.
            var client = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.exe")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = site.WorkingFolder
            });
            // An empty line lets the client proceed. The output is collected until "Fertig
            // gelesen" or end of output, and a second empty line lets the client exit.
            client.StandardInput.WriteLine();
            var output = new StringBuilder();
            string line;
            while ((line = client.StandardOutput.ReadLine()) != null && line != "Fertig gelesen")
                output.AppendLine(line);
            client.StandardInput.WriteLine();
            Assert.True(client.WaitForExit(10000));
            // Distinguishes reaching the final line from the output ending early.
            Assert.Equal("Fertig gelesen", line);
            Assert.Contains("100% heruntergeladen", output.ToString());
            Assert.Contains("500000 Bytes gelesen", output.ToString());
            // The saved download must equal the zero-filled file that the fixture wrote.
            Assert.Equal(new byte[500000], File.ReadAllBytes(Path.Combine(site.WorkingFolder, @"c:\temp\download.dat")));
        }
    }
}
