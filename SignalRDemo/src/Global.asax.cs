using System;
using System.Web;
using System.Web.Routing;
using Microsoft.AspNet.SignalR;
using SignalRDemo.PersistentConnections;

namespace SignalRDemo
{
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            RouteTable.Routes.MapConnection<SimplePersistentConnection>("simple", "/simple");
            // Die Meldung einer FlugException geht an den Aufrufer
            RouteTable.Routes.MapHubs(new HubConfiguration { EnableDetailedErrors = true });
        }
    }
}
