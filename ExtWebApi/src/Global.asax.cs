using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.Validation;
using ExtWebApi.ModelBinder;
using ExtWebApi.Selection;
using ExtWebApi.Validation;

namespace ExtWebApi
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            var configuration = GlobalConfiguration.Configuration;
            configuration.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional });

            // X-Debug: Mock wählt den *Mock Controller
            configuration.Services.Replace(typeof(IHttpControllerSelector), new CustomHttpControllerSelector(configuration));
            // AnschriftValidator für Adresse.Strasse (AdresseBinder fragt die Provider der Konfiguration)
            configuration.Services.Add(typeof(ModelValidatorProvider), new CustomModelValidatorProvider());
            // Parameter x_... aus dem Header, userName und IPrincipal vom Aufrufer
            configuration.ParameterBindingRules.Insert(0, descriptor => descriptor.ParameterName.StartsWith("x_") ? new HeaderParameterBinding(descriptor) : null);
            configuration.ParameterBindingRules.Insert(0, PrincipalParameterBindingRule.GetRule);
            configuration.EnsureInitialized();
        }
    }
}
