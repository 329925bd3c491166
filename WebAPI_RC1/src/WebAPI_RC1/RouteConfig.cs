/*
 * Registers routes in order: .axd requests are ignored, Web API routes come next, then everything
 * else goes to MVC with Home/Index as default.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Http;
using WebAPI_RC1.Handler;
using System.Web.Http.Dispatcher;

namespace WebAPI_RC1
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // HttpControllerDispatcher as InnerHandler passes each request to the Buchungen
            // controller after LimitResultMessageHandler has seen it.
            var buchungenByHotelRoutingHandler = new LimitResultMessageHandler() {
              InnerHandler = new HttpControllerDispatcher(GlobalConfiguration.Configuration)
            };

            routes.MapHttpRoute(
              name: "DefaultApi",
              routeTemplate: "api/{controller}/{id}",
              defaults: new { id = RouteParameter.Optional }
            );

            // A path like api/Hotels/7/Buchungen has four segments and cannot match
            // api/{controller}/{id}, so it reaches this route with hotelId 7.
            routes.MapHttpRoute(
              name: "BuchungenByHotelRoute",
              routeTemplate: "api/Hotels/{hotelId}/Buchungen",
              defaults: new { controller = "Buchungen" },
              constraints: null,
              handler: buchungenByHotelRoutingHandler
            );

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
