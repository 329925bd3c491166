// Part of the stand-in ASP.NET host (see Program.cs): one HttpListener request as ASP.NET sees it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace AspNetHost
{
    internal class ListenerWorkerRequest : HttpWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private bool headersSent;

        public ListenerWorkerRequest(HttpListenerContext context)
        {
            this.context = context;
        }

        private HttpListenerRequest Request => context.Request;

        private HttpListenerResponse Response => context.Response;

        public override string GetUriPath() => Request.Url.AbsolutePath;

        public override string GetQueryString() => Request.Url.Query.TrimStart('?');

        public override string GetRawUrl() => Request.RawUrl;

        public override string GetHttpVerbName() => Request.HttpMethod;

        public override string GetHttpVersion() => "HTTP/" + Request.ProtocolVersion;

        public override string GetRemoteAddress() => Request.RemoteEndPoint.Address.ToString();

        public override int GetRemotePort() => Request.RemoteEndPoint.Port;

        public override string GetLocalAddress() => Request.LocalEndPoint.Address.ToString();

        public override int GetLocalPort() => Request.LocalEndPoint.Port;

        public override string GetServerName() => Request.Url.Host;

        public override string GetAppPath() => HttpRuntime.AppDomainAppVirtualPath;

        public override string GetAppPathTranslated() => HttpRuntime.AppDomainAppPath;

        public override string GetFilePath() => GetUriPath();

        public override string GetFilePathTranslated() => MapPath(GetFilePath());

        public override string GetPathInfo() => string.Empty;

        public override string MapPath(string virtualPath)
        {
            var relative = virtualPath.StartsWith(GetAppPath()) ? virtualPath.Substring(GetAppPath().Length) : virtualPath;
            return Path.Combine(GetAppPathTranslated(), relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetKnownRequestHeader(int index)
        {
            return Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return Request.Headers.AllKeys.Where(name => GetKnownRequestHeaderIndex(name) < 0)
                .Select(name => new[] { name, Request.Headers[name] }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() => null;

        public override bool IsEntireEntityBodyIsPreloaded() => false;

        public override int GetTotalEntityBodyLength() => (int)Math.Max(0, Request.ContentLength64);

        public override int ReadEntityBody(byte[] buffer, int size) => Request.InputStream.Read(buffer, 0, size);

        public override int ReadEntityBody(byte[] buffer, int offset, int size) => Request.InputStream.Read(buffer, offset, size);

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Response.StatusCode = statusCode;
            Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            headers.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value));
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            SendHeaders();
            Response.OutputStream.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                SendResponseFromFile(file.SafeFileHandle.DangerousGetHandle(), offset, length < 0 ? file.Length - offset : length);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
            {
                SendHeaders();
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[64 * 1024];
                int read;
                while (length > 0 && (read = file.Read(buffer, 0, (int)Math.Min(buffer.Length, length))) > 0)
                {
                    Response.OutputStream.Write(buffer, 0, read);
                    length -= read;
                }
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
            SendHeaders();
            Response.OutputStream.Flush();
        }

        public override void EndOfRequest()
        {
            SendHeaders();
            Response.Close();
        }

        /// <summary>
        /// The headers go out with the first bytes of the body; without a length the body is
        /// chunked, so each flush reaches the client at once.
        /// </summary>
        private void SendHeaders()
        {
            if (headersSent)
            {
                return;
            }

            headersSent = true;
            var length = headers.FirstOrDefault(h => h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)).Value;
            foreach (var header in headers)
            {
                switch (header.Key.ToLowerInvariant())
                {
                    case "content-length":
                    case "transfer-encoding":
                    case "connection":
                        break;
                    case "content-type":
                        Response.ContentType = header.Value;
                        break;
                    default:
                        Response.Headers.Add(header.Key, header.Value);
                        break;
                }
            }

            if (length != null)
            {
                Response.ContentLength64 = long.Parse(length);
            }
            else
            {
                Response.SendChunked = true;
            }
        }
    }
}
