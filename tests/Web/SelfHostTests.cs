/*
 * Tests the SelfHost samples. The first test runs SelfHost.exe over HTTPS with certificates made
 * by a shell script, and calls it on port 4443 with and without a client certificate. The second
 * test runs the basic-authentication handler in front of an in-memory HttpServer. The third runs
 * OtherClient.exe and requires it to exit cleanly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using SecureService.Controllers;
using SelfHost.Handler;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Web
{
    public class SelfHostTests
    {
        [Fact]
        public void TheHttpsHostAnswersACallerWithAClientCertificateAndRefusesOneWithout()
        {
            // A fresh temporary folder per run keeps each run's certificate files apart from any
            // other run's.
            var certificates = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var script = Path.Combine(ModbusDevice.RepositoryRoot, "SelfHost", "make-certificates.sh");
            using (var make = Process.Start(new ProcessStartInfo("bash", $"\"{script}\" \"{certificates}\"") { UseShellExecute = false }))
            {
                make.WaitForExit();
                // The host is started only after the script has succeeded, because it reads the
                // server certificate that the script wrote.
                Assert.Equal(0, make.ExitCode);
            }

            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelfHost.exe")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // The host gets its certificate file and its password through these environment
            // variables.
            start.EnvironmentVariables["SELFHOST_CERTIFICATE"] = Path.Combine(certificates, "server.p12");
            start.EnvironmentVariables["SELFHOST_CERTIFICATE_PASSWORD"] = "test";
            using (var host = Process.Start(start))
            {
                // Reading this first line blocks until the host reports that it has started, so
                // the connections below find it listening.
                Assert.Equal("Host wurde gestartet ...", host.StandardOutput.ReadLine());

                var clientCertificate = new X509Certificate2(Path.Combine(certificates, "client.p12"), "test");
                // ReadToEnd returns the whole HTTP response, status line and headers included, so
                // only its end is compared with the body. The name in the body comes from the
                // client certificate's subject.
                Assert.EndsWith("\"Hallo CN=testuser\"", Get(clientCertificate));
                // ThrowsAny also accepts types derived from IOException.
                Assert.ThrowsAny<IOException>(() => Get(null));

                // An empty line on standard input stops the host, which must exit within ten
                // seconds.
                host.StandardInput.WriteLine();
                Assert.True(host.WaitForExit(10000));
            }
        }

        /// <summary>
        /// GET api/secure over TLS. Mono's HttpClient offers no client certificate to a server that
        /// names no acceptable issuers, so the request is written on an SslStream that offers it.
        /// </summary>
        private static string Get(X509Certificate2 clientCertificate)
        {
            // The server's certificate is accepted whatever its chain. The selection callback
            // returns the given certificate, or null, whatever issuers the server lists.
            using (var tcp = new TcpClient("127.0.0.1", 4443))
            using (var ssl = new SslStream(tcp.GetStream(), false, (sender, certificate, chain, errors) => true,
                (sender, host, local, remote, issuers) => clientCertificate))
            {
                var certificates = new X509CertificateCollection();
                if (clientCertificate != null)
                    certificates.Add(clientCertificate);
                // Offers TLS 1.2 only and skips the revocation check.
                ssl.AuthenticateAsClient("localhost", certificates, SslProtocols.Tls12, false);
                var request = Encoding.ASCII.GetBytes("GET /api/secure HTTP/1.1\r\nHost: localhost:4443\r\n\r\n");
                ssl.Write(request, 0, request.Length);
                return new StreamReader(ssl).ReadToEnd();
            }
        }

        [Fact]
        public void BasicAuthenticationChallengesRefusesAndLetsTheUserIn()
        {
            var controller = typeof(SecureController);
            var configuration = new HttpConfiguration();
            // The id segment is optional, so "api/secure" routes to the controller without one.
            configuration.Routes.MapHttpRoute("API Default", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            // Only the service's controller: the test run has WPF-only assemblies loaded.
            configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(type => type == controller));
            // HttpServer answers in memory, so no port is opened. The host in the request URI is
            // used only for routing.
            using (var client = new HttpClient(new HttpBasicHandler { InnerHandler = new HttpServer(configuration) }))
            {
                // The credentials are encoded as in the Basic scheme: "user:password" in UTF-8,
                // then Base64.
                HttpResponseMessage Get(string credentials)
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/secure");
                    if (credentials != null)
                        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
                    return client.SendAsync(request).Result;
                }

                var anonymous = Get(null);
                // No header gives Unauthorized with a BASIC challenge; a wrong password gives
                // Forbidden instead.
                Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
                Assert.Equal("BASIC", anonymous.Headers.WwwAuthenticate.ToString());
                Assert.Equal(HttpStatusCode.Forbidden, Get("testuser:falsch").StatusCode);
                Assert.Equal("\"Hallo testuser\"", Get("testuser:<password>").Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void OtherClientRunsAndExits()
        {
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OtherClient.exe")}\"") { UseShellExecute = false }))
            {
                // OtherClient must end on its own within 30 seconds with exit code 0.
                Assert.True(process.WaitForExit(30000));
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
