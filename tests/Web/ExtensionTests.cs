/*
 * Runs two sample web applications through the AspNetSite base class and checks their answers over
 * HTTP. Each site gets its port from FreePort. xUnit creates one fixture per test class through
 * IClassFixture and passes it to the constructor, so all tests in a class share one running site.
 * One class checks view-engine output and a form login. The other checks Web API model binding,
 * parameter binding from a header or query, and controller selection by a request header.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Web
{
    public class ExtendingMvcSite : AspNetSite
    {
        public ExtendingMvcSite() : base(Path.Combine("ExtendingMVC", "src", "ExtendingMVC"), FreePort())
        {
        }
    }

    public class ExtWebApiSite : AspNetSite
    {
        public ExtWebApiSite() : base(Path.Combine("ExtWebApi", "src"), FreePort())
        {
        }
    }

    public class ExtendingMvcTests : IClassFixture<ExtendingMvcSite>
    {
        private readonly ExtendingMvcSite site;

        public ExtendingMvcTests(ExtendingMvcSite site)
        {
            this.site = site;
        }

        [Fact]
        public void ViewEnginesAnswerDebugTextTheAnonymousIndexAndTheListWithItsPartial()
        {
            // Calls block on Result, so each request finishes before the next assertion.
            var debug = site.Client.GetAsync("Home/Debug").Result;
            Assert.Equal("text/plain", debug.Content.Headers.ContentType.MediaType);
            // Carriage returns are stripped so the expected text holds whichever line ending the
            // view produces.
            Assert.StartsWith("Title: View engines\nCollection: ", debug.Content.ReadAsStringAsync().Result.Replace("\r", ""));

            // The shared client is never logged in, so the root page is the sign-in page.
            Assert.Contains("<title>Sign in</title>", site.Client.GetStringAsync("").Result);

            // A separate client with the same base address keeps the login's effect away from the
            // shared site.Client, which other assertions expect to stay anonymous.
            using (var user = new HttpClient { BaseAddress = site.Client.BaseAddress })
            {
                var login = new FormUrlEncodedContent(new Dictionary<string, string> { { "name", "demo" }, { "password", "demo" } });
                var index = user.PostAsync("Account/Login", login).Result.Content.ReadAsStringAsync().Result;
                Assert.Contains("<nav><a href=\"/\">Home</a>", index);
                // The third item is HTML-encoded, so the angle brackets in its name reach the page
                // as entities.
                Assert.Contains("<ul>\n   <li>ViewEngineDemo</li>\n   <li>CustomRazorEngine</li>\n   <li>&lt;ListHelper&gt;</li>\n</ul>", index.Replace("\r", ""));
            }
        }
    }

    public class ExtWebApiTests : IClassFixture<ExtWebApiSite>
    {
        private readonly ExtWebApiSite site;

        public ExtWebApiTests(ExtWebApiSite site)
        {
            this.site = site;
        }

        private HttpResponseMessage Send(HttpMethod method, string uri, string header = null, string value = null)
        {
            // A POST gets an empty body so the request carries content; other methods send none.
            var request = new HttpRequestMessage(method, uri) { Content = method == HttpMethod.Post ? new StringContent("") : null };
            if (header != null)
                request.Headers.Add(header, value);
            return site.Client.SendAsync(request).Result;
        }

        [Fact]
        public void AnAddressIsBoundFromStreetAndPostcodeAndValidated()
        {
            // The query value is split at the comma into street and postcode and echoed back as
            // JSON.
            Assert.Equal("{\"Strasse\":\"Hauptstr 5\",\"Plz\":\"12345\"}", site.Client.GetStringAsync("api/adresse?adresse=Hauptstr 5,12345").Result);

            // Without a house number, the street fails validation. Without a comma, the value
            // cannot be bound at all, and the response carries a different message.
            var noNumber = Send(HttpMethod.Get, "api/adresse?adresse=Hauptstr,12345");
            Assert.Equal(HttpStatusCode.BadRequest, noNumber.StatusCode);
            Assert.Contains("Keine gültige Adresse im Format 'strassenname hausnummer'", noNumber.Content.ReadAsStringAsync().Result);
            var noComma = Send(HttpMethod.Get, "api/adresse?adresse=Hauptstr 5");
            Assert.Equal(HttpStatusCode.BadRequest, noComma.StatusCode);
            Assert.Contains("Ungültiger Wert", noComma.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ParametersAreBoundFromTheHeaderAndTheCaller()
        {
            Assert.Equal("\"Erika\"", Send(HttpMethod.Get, "api/benutzer", "x-userName", "Erika").Content.ReadAsStringAsync().Result);
            // This value is bound from the query string of a POST rather than from a header.
            Assert.Equal("\";False\"", Send(HttpMethod.Post, "api/benutzer?userName=Mallory").Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void TheDebugHeaderSelectsTheMockController()
        {
            Assert.Equal("\"Kunden\"", Send(HttpMethod.Get, "api/kunden").Content.ReadAsStringAsync().Result);
            // HTTP header names are case-insensitive, so both spellings must select the mock.
            Assert.Equal("\"KundenMock\"", Send(HttpMethod.Get, "api/kunden", "X-Debug", "Mock").Content.ReadAsStringAsync().Result);
            Assert.Equal("\"KundenMock\"", Send(HttpMethod.Get, "api/kunden", "x-debug", "Mock").Content.ReadAsStringAsync().Result);
            // With the debug header, the same address that binds correctly without it answers
            // BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, "api/adresse?adresse=Hauptstr 5,12345", "X-Debug", "Mock").StatusCode);
        }
    }
}
