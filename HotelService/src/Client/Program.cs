/*
 * A console client that exercises an HTTP API on localhost port 1307 with HttpClient: it downloads
 * and uploads files with progress output, reads hotel lists as JSON or CSV, and posts a hotel and
 * a booking. Main waits for Enter, starts DownloadDemo and then waits for Enter again. Every demo
 * is async void, so its caller does not wait for it to finish. Both progress handlers share the
 * static progress field, which lets each percentage be printed once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;

using HotelService.Data;
using HotelService.Formatter;

namespace Client
{
    class Program
    {
        /// <summary>
        /// Last percentage printed by either progress handler. It starts at -1 so the first event,
        /// at 0 or higher, is always printed.
        /// </summary>
        static int progress = -1;

        static void Main(string[] args)
        {
            Console.WriteLine("Drücken Sie eine Taste um zu starten ...");
            Console.ReadLine();

            // DownloadDemo returns at its first await. The ReadLine below keeps the process alive
            // while the download runs, and pressing Enter early ends the process in the middle of
            // it.
            DownloadDemo();

            Console.WriteLine("Aktion wird im Hintergrund ausgeführt. Drücken Sie eine Taste um die Anwendung zu schließen ...\n");
            Console.ReadLine();
        }

        /// <summary>
        /// Einen Stream ohne Zwischenpuffer lesen und schreiben, Progress anzeigen
        /// </summary>
        private static async void DownloadDemo()
        {
            // The progress handler sits in front of the HttpClientHandler that does the actual
            // sending. It raises HttpReceiveProgress as response bytes arrive.
            var progressMessageHandler = new ProgressMessageHandler();
            progressMessageHandler.InnerHandler = new HttpClientHandler();
            progressMessageHandler.HttpReceiveProgress += progressMessageHandler_HttpReceiveProgress;
            var client = new HttpClient(progressMessageHandler);
            var response = await client.GetAsync("http://localhost:1307/api/Bilder");
            var stream = await response.Content.ReadAsStreamAsync();
            Console.WriteLine("Habe Stream!");
            // The response and its stream are released once the file is written.
            using (response)
            using (stream)
            using (var fileStream = new FileStream("c:\\temp\\download.dat", FileMode.Create))
            {
                var count = 0;
                // The buffer holds 204800 bytes (200 * 1024); a read may return fewer, and the
                // byte count sums what each read returned.
                var buffer = new byte[204800];
                int read;
                // Read returns 0 only at end of stream, which ends the loop. If each read fills
                // the buffer, a 500000-byte body gives counts of 204800, 409600 and then 500000
                // after a final 90400-byte read.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fileStream.Write(buffer, 0, read);
                    count += read;
                    Console.WriteLine(count + " Bytes gelesen");
                }
            }
            Console.WriteLine("Fertig gelesen");
        }

        private static void progressMessageHandler_HttpReceiveProgress(object sender, HttpProgressEventArgs e)
        {
            // Several events can report the same percentage. For example, 3, 3 and 4 print "3%"
            // and then "4%".
            if (progress == e.ProgressPercentage) return;
            Console.WriteLine(e.ProgressPercentage + "% heruntergeladen");
            progress = e.ProgressPercentage;
        }


        /// <summary>
        /// Progress anzeigen, gepuffert in MemoryStream
        /// </summary>
        private static async void UploadDemo()
        {
            var fileName = @"c:\temp\4upload.dat";
            // The file stays open until the request body has been sent, because the StreamContent
            // reads from it then.
            var fileStream = new FileStream(fileName, FileMode.Open);

            var progressMessageHandler = new ProgressMessageHandler();
            progressMessageHandler.InnerHandler = new HttpClientHandler();
            progressMessageHandler.HttpSendProgress += progressMessageHandler_HttpSendProgress;
            var uploadContent = new MultipartFormDataContent();
            // The file is sent as a multipart form part named "file" with the file name
            // "something.dat", whatever the local file is called.
            uploadContent.Add(new StreamContent(fileStream), "file", "something.dat");

            var httpRequestMessage = new HttpRequestMessage();
            httpRequestMessage.Method = HttpMethod.Post;
            httpRequestMessage.RequestUri = new Uri("http://localhost:1307/api/Bilder");
            httpRequestMessage.Content = uploadContent;
            
            // Sending this client's requests through the progress handler raises HttpSendProgress
            // while the multipart body is written.
            var client = new HttpClient(progressMessageHandler);
            var response = await client.SendAsync(httpRequestMessage);
            var resp = await response.Content.ReadAsStringAsync();
            Console.WriteLine(resp);
        }

        /// <summary>
        /// Progress anzeigen ohne Zwischenpuffern
        /// </summary>
        private static async void UploadWithStreamingDemo()
        {
            var uri = "http://localhost:1307/api/Bilder";
            var fileName = @"c:\temp\4upload.dat";
            var fileStream = new FileStream(fileName, FileMode.Open);

            // This client has no progress handler, so the upload prints no progress. The file
            // stream is sent as the raw body of a PUT.
            var client = new HttpClient();
            var httpRequestMessage = new HttpRequestMessage();
            httpRequestMessage.Method = HttpMethod.Put;
            httpRequestMessage.RequestUri = new Uri(uri);
            httpRequestMessage.Content = new StreamContent(fileStream);

            var response = await client.SendAsync(httpRequestMessage);
            var resp = await response.Content.ReadAsStringAsync();
            Console.WriteLine(resp);
        }

        private static void progressMessageHandler_HttpSendProgress(object sender, HttpProgressEventArgs e)
        {
            // This uses the same progress field as the download handler. A percentage left there
            // by an earlier download suppresses the first upload event that has the same value.
            if (progress == e.ProgressPercentage) return;
            Console.WriteLine(e.ProgressPercentage + "% hochgeladen");
            progress = e.ProgressPercentage;
        }

        private static async void SimpleGet()
        {
            var client = new HttpClient();
            // Both languages are added without quality factors, so they are sent as equal
            // preferences in one Accept-Language header.
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue("de-DE"));
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue("de-AT"));
            var uri = "http://localhost:1307/api/Hotels";

            var response = await client.GetAsync(uri);
            // Without a formatter list, ReadAsAsync picks a default formatter that matches the
            // response Content-Type.
            var hotels = await response.Content.ReadAsAsync<IEnumerable<Hotel>>();

            foreach (var hotel in hotels)
            {
                Console.WriteLine(hotel.Bezeichnung);
            }
        }

        private static async void GetWithHandlerAndFormatterDemo()
        {
            var handler = new LoggingMessageHandler()
            {
                InnerHandler = new HttpClientHandler()
            };
            var client = new HttpClient(handler);

            // Only FlatFileFormatter is offered to ReadAsAsync below, so the response must be in a
            // media type that this formatter reads.
            var formatters = new List<MediaTypeFormatter> { new FlatFileFormatter() };

            // Requests CSV from the server, the format that the formatter list above reads.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/csv"));
            var uri = "http://localhost:1307/api/Hotels";

            var response = await client.GetAsync(uri);
            var hotels = await response.Content.ReadAsAsync<IEnumerable<Hotel>>(formatters);

            foreach (var hotel in hotels)
            {
                Console.WriteLine(hotel.Bezeichnung);
            }

        }

        private static async void SendHotel()
        {
            var uri = "http://localhost:1307/api/Hotels";
            var hotel = new Hotel { HotelId = 100, Bezeichnung = "Hotel zur Bruchbude", Sterne = 1 };

            var formatters = new List<MediaTypeFormatter>();
            var csvFormatter = new FlatFileFormatter();
            formatters.Add(csvFormatter);

            var client = new HttpClient();
            var httpRequestMessage = new HttpRequestMessage();

            // ObjectContent serializes the one-element list with the CSV formatter. The explicit
            // Content-Type on the next line then sets the header to text/csv.
            httpRequestMessage.Content = new ObjectContent<List<Hotel>>(new List<Hotel> { hotel }, csvFormatter);
            httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("text/csv");

            // The custom verb name is sent as-is in the request line.
            httpRequestMessage.Method = new HttpMethod("X-ECHO"); // statt HttpMethod.Post
            httpRequestMessage.RequestUri = new Uri(uri);
            httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("text/csv"));
            httpRequestMessage.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("de-DE"));
            httpRequestMessage.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("de-AT"));

            var response = await client.SendAsync(httpRequestMessage);
            Console.WriteLine("Status: " + response.StatusCode);
            Console.WriteLine("Location: " + response.Headers.Location);

            // The response body is read with the same CSV formatter that was used to write the
            // request.
            var result = await response.Content.ReadAsAsync<IEnumerable<Hotel>>(formatters);
            foreach (var res in result)
            {
                Console.WriteLine(res.Bezeichnung);
            }
        }

        private static async void SendBuchung()
        {
            var uri = "http://localhost:1307/api/Buchungen";
            var buchung = new HotelBuchung { HotelId = 1, Vorname = "Max", Nachname = "Muster" };

            var client = new HttpClient();
            var httpRequestMessage = new HttpRequestMessage();

            // The booking is serialized as JSON. The next line replaces the content type with
            // text/json.
            httpRequestMessage.Content = new ObjectContent<HotelBuchung>(buchung, new JsonMediaTypeFormatter());
            httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("text/json");

            httpRequestMessage.Method = HttpMethod.Post;
            httpRequestMessage.RequestUri = new Uri(uri);
            httpRequestMessage.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("de-DE"));
            httpRequestMessage.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue("de-AT"));


            var response = await client.SendAsync(httpRequestMessage);
            // Concatenating a null Location header prints just the label.
            Console.WriteLine("Status: " + response.StatusCode);
            Console.WriteLine("Location: " + response.Headers.Location);
        }
    }
}
