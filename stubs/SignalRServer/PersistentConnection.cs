// Stand-in for the ASP.NET SignalR server (Microsoft.AspNet.SignalR.Core and .SystemWeb, not served
// here), with the 1.x server API that SignalRDemo is written against and enough of the wire protocol for
// the SignalR .NET client 2.4.2: negotiate, connect and reconnect over server-sent events, start,
// send and abort. A connection's messages go out in order on its event stream; there is no
// long polling, WebSockets, keep-alive, scale-out or message replay after a reconnect.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>The request that carried a message.</summary>
    public interface IRequest
    {
    }

    /// <summary>All connections of one endpoint.</summary>
    public interface IConnection
    {
        Task Broadcast(object value);
    }

    public abstract class PersistentConnection : IConnection
    {
        private readonly ConcurrentDictionary<string, ClientConnection> connections = new ConcurrentDictionary<string, ClientConnection>();

        protected IConnection Connection => this;

        protected virtual Task OnReceived(IRequest request, string connectionId, string data)
        {
            return Task.FromResult(0);
        }

        Task IConnection.Broadcast(object value)
        {
            foreach (var connection in connections.Values)
                connection.SendMessages(value);
            return Task.FromResult(0);
        }

        internal IEnumerable<ClientConnection> Connections => connections.Values;

        internal virtual void OnConnected(ClientConnection connection, bool reconnected)
        {
        }

        internal virtual void OnDisconnected(ClientConnection connection)
        {
        }

        internal void ProcessRequest(HttpContext context, string operation)
        {
            var query = context.Request.QueryString;
            var token = query["connectionToken"];
            ClientConnection connection = null;
            if (token != null)
                connections.TryGetValue(token, out connection);

            switch (operation)
            {
                case "negotiate":
                    var id = System.Guid.NewGuid().ToString("d");
                    var url = context.Request.Path.Substring(0, context.Request.Path.Length - "/negotiate".Length);
                    WriteJson(context, new
                    {
                        Url = url, ConnectionToken = id, ConnectionId = id, KeepAliveTimeout = (double?)null, DisconnectTimeout = 30.0,
                        ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = "2.1", TransportConnectTimeout = 5.0, LongPollDelay = 0.0
                    });
                    break;
                case "connect":
                case "reconnect":
                    if (query["transport"] != "serverSentEvents" || token == null)
                    {
                        context.Response.StatusCode = 400;
                        break;
                    }
                    Stream(context, new ClientConnection(token, query["connectionData"]), operation == "reconnect");
                    break;
                case "start":
                    WriteJson(context, new { Response = "started" });
                    break;
                case "send":
                    if (connection == null)
                    {
                        context.Response.StatusCode = 400;
                        break;
                    }
                    // The form comes without a content type from the .NET client: read the body itself.
                    string form;
                    using (var reader = new System.IO.StreamReader(context.Request.InputStream))
                        form = reader.ReadToEnd();
                    OnReceived(new Request(), connection.Id, HttpUtility.ParseQueryString(form)["data"]).Wait();
                    break;
                case "abort":
                    connection?.Close();
                    break;
                default:
                    context.Response.StatusCode = 404;
                    break;
            }
        }

        /// <summary>
        /// Holds the request open and writes the connection's messages as events until it is
        /// aborted, replaced by a reconnect or the client goes away.
        /// </summary>
        private void Stream(HttpContext context, ClientConnection connection, bool reconnected)
        {
            var response = context.Response;
            response.BufferOutput = false;
            response.ContentType = "text/event-stream";
            response.CacheControl = "no-cache";
            ClientConnection previous = null;
            connections.AddOrUpdate(connection.Id, connection, (key, old) => { previous = old; return connection; });
            previous?.Close();

            response.Write("data: initialized\n\n");
            response.Flush();
            if (!reconnected)
                connection.Send(new { C = connection.NextCursor(), S = 1, M = new object[0] });
            OnConnected(connection, reconnected);
            try
            {
                foreach (var message in connection.Take())
                {
                    response.Write("data: " + message + "\n\n");
                    response.Flush();
                    if (!response.IsClientConnected)
                        break;
                }
            }
            catch (HttpException)
            {
                // The client went away.
            }
            catch (System.IO.IOException)
            {
                // The client went away.
            }

            if (((ICollection<KeyValuePair<string, ClientConnection>>)connections).Remove(new KeyValuePair<string, ClientConnection>(connection.Id, connection)))
                OnDisconnected(connection);
        }

        private static void WriteJson(HttpContext context, object value)
        {
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(value));
        }

        private sealed class Request : IRequest
        {
        }
    }

    /// <summary>One client's connection: its hubs, groups and the queue of its outgoing messages.</summary>
    internal sealed class ClientConnection
    {
        private readonly BlockingCollection<string> messages = new BlockingCollection<string>();
        private long cursor;

        public ClientConnection(string id, string connectionData)
        {
            Id = id;
            Hubs = connectionData == null ? new string[0] : JArray.Parse(connectionData).Select(hub => (string)hub["Name"]).ToArray();
        }

        public string Id { get; }

        public string[] Hubs { get; }

        public ConcurrentDictionary<string, bool> Groups { get; } = new ConcurrentDictionary<string, bool>();

        public string NextCursor()
        {
            return System.Threading.Interlocked.Increment(ref cursor).ToString();
        }

        /// <summary>A message as it stands (a hub's invocation result).</summary>
        public void Send(object value)
        {
            try
            {
                messages.Add(JsonConvert.SerializeObject(value));
            }
            catch (System.InvalidOperationException)
            {
                // The connection is closed.
            }
        }

        /// <summary>Messages for the client's Received handlers, framed with a cursor.</summary>
        public void SendMessages(params object[] values)
        {
            Send(new { C = NextCursor(), M = values });
        }

        public void Close()
        {
            messages.CompleteAdding();
        }

        public IEnumerable<string> Take()
        {
            return messages.GetConsumingEnumerable();
        }
    }
}
