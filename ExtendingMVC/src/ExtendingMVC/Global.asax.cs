using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ExtendingMVC.ViewEngine;

namespace ExtendingMVC {
    public class MvcApplication : HttpApplication {
        protected void Application_Start() {
            // ViewEngineDemo answers "__DEBUG__" first; every other view goes to the Razor engine.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new ViewEngineDemo());
            ViewEngines.Engines.Add(new CustomRazorEngine());

            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }
    }
}
