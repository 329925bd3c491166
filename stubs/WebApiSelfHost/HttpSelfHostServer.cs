// Stand-in for ASP.NET Web API Self Host 5.x (not served here; Mono's own System.Web.Http.SelfHost
// is a pre-release build without ClientCredentialType). It serves the configuration's base address
// on 127.0.0.1 and its port, one request per connection: HTTP/1.1 is read into an HttpRequestMessage,
// handed to the Web API pipeline and the answer written back. For an https base address the
// connection is TLS (SslStream) with the server certificate from the PKCS#12 file named by the
// environment variable SELFHOST_CERTIFICATE (password: SELFHOST_CERTIFICATE_PASSWORD); with
// ClientCredentialType Certificate a caller without a client certificate is refused, and the
// caller's certificate is handed on as the request's client certificate.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Hosting;

namespace System.Web.Http.SelfHost
{
    public class HttpSelfHostServer : HttpServer
    {
        private readonly HttpSelfHostConfiguration configuration;
        private TcpListener listener;
        private X509Certificate2 serverCertificate;

        public HttpSelfHostServer(HttpSelfHostConfiguration configuration) : base(configuration)
        {
            this.configuration = configuration;
        }

        public Task OpenAsync()
        {
            if (configuration.BaseAddress.Scheme == Uri.UriSchemeHttps)
            {
                var file = Environment.GetEnvironmentVariable("SELFHOST_CERTIFICATE")
                    ?? throw new InvalidOperationException("SELFHOST_CERTIFICATE names no server certificate (PKCS#12 file)");
                serverCertificate = new X509Certificate2(file, Environment.GetEnvironmentVariable("SELFHOST_CERTIFICATE_PASSWORD") ?? "");
            }

            listener = new TcpListener(IPAddress.Loopback, configuration.BaseAddress.Port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return Task.FromResult(0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                listener?.Stop();
            base.Dispose(disposing);
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception exception) when (exception is SocketException || exception is ObjectDisposedException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    X509Certificate2 clientCertificate = null;
                    if (serverCertificate != null)
                    {
                        var certificateRequired = configuration.ClientCredentialType == HttpClientCredentialType.Certificate;
                        var ssl = new SslStream(stream, false, (sender, certificate, chain, errors) => !certificateRequired || certificate != null);
                        ssl.AuthenticateAsServer(serverCertificate, certificateRequired, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                        if (ssl.RemoteCertificate != null)
                            clientCertificate = new X509Certificate2(ssl.RemoteCertificate);
                        stream = ssl;
                    }

                    var request = ReadRequest(stream);
                    if (clientCertificate != null)
                        request.Properties[HttpPropertyKeys.ClientCertificateKey] = clientCertificate;
                    using (var response = SendAsync(request, CancellationToken.None).Result)
                        WriteResponse(stream, response);
                }
                catch (Exception exception) when (exception is IOException || exception is AuthenticationException)
                {
                    // The caller went away or was refused during the handshake.
                }
            }
        }

        private HttpRequestMessage ReadRequest(Stream stream)
        {
            var requestLine = ReadLine(stream).Split(' ');
            var headers = new List<KeyValuePair<string, string>>();
            string line;
            while ((line = ReadLine(stream)).Length > 0)
            {
                var colon = line.IndexOf(':');
                headers.Add(new KeyValuePair<string, string>(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
            }

            var request = new HttpRequestMessage(new HttpMethod(requestLine[0]), new Uri(configuration.BaseAddress, requestLine[1]));
            // Only Content-Length sizes the body here, so a chunked request body is not read and
            // the request gets an empty body. The real self host's HTTP listener accepts chunked
            // bodies.
            var length = headers.Where(h => h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)).Select(h => int.Parse(h.Value)).FirstOrDefault();
            var body = new byte[length];
            for (var read = 0; read < length;)
            {
                var count = stream.Read(body, read, length - read);
                if (count == 0)
                    throw new IOException("The request body ended early");
                read += count;
            }

            request.Content = new ByteArrayContent(body);
            request.Content.Headers.Clear();
            foreach (var header in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return request;
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int next;
            while ((next = stream.ReadByte()) != '\n')
            {
                if (next < 0)
                    throw new IOException("The connection ended inside a request");
                if (next != '\r')
                    line.Append((char)next);
            }
            return line.ToString();
        }

        private static void WriteResponse(Stream stream, HttpResponseMessage response)
        {
            var body = response.Content == null ? new byte[0] : response.Content.ReadAsByteArrayAsync().Result;
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append((int)response.StatusCode).Append(' ').Append(response.ReasonPhrase).Append("\r\n");
            var headers = response.Headers.Concat(response.Content?.Headers ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>());
            foreach (var header in headers.Where(h => h.Key != "Content-Length" && h.Key != "Transfer-Encoding" && h.Key != "Connection"))
                head.Append(header.Key).Append(": ").Append(string.Join(", ", header.Value)).Append("\r\n");
            head.Append("Content-Length: ").Append(body.Length).Append("\r\nConnection: close\r\n\r\n");

            var bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }
    }
}
