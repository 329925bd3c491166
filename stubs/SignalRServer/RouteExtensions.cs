// Part of the stand-in for the ASP.NET SignalR server (see PersistentConnection.cs): the routes
// that bring the requests of a persistent connection or of the hubs (/signalr) to it.
using System.Web.Routing;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace System.Web.Routing
{
    public static class SignalRRouteExtensions
    {
        public static RouteBase MapConnection<T>(this RouteCollection routes, string name, string url) where T : PersistentConnection, new()
        {
            return Map(routes, name, url, new T());
        }

        public static RouteBase MapHubs(this RouteCollection routes, HubConfiguration configuration)
        {
            // A request for the generated JavaScript proxy at /signalr/hubs reaches no case here
            // and gets 404, while SignalR serves that script.
            return Map(routes, "signalr.hubs", "/signalr", new HubDispatcher(configuration));
        }

        private static RouteBase Map(RouteCollection routes, string name, string url, PersistentConnection connection)
        {
            var route = new Route(url.Trim('/') + "/{*operation}", new ConnectionRouteHandler(connection));
            routes.Add(name, route);
            return route;
        }

        private sealed class ConnectionRouteHandler : IRouteHandler, IHttpHandler
        {
            private readonly PersistentConnection connection;

            public ConnectionRouteHandler(PersistentConnection connection)
            {
                this.connection = connection;
            }

            public bool IsReusable => true;

            public IHttpHandler GetHttpHandler(RequestContext requestContext) => this;

            public void ProcessRequest(HttpContext context)
            {
                connection.ProcessRequest(context, (string)context.Request.RequestContext.RouteData.Values["operation"]);
            }
        }
    }
}
