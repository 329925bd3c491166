/*
 * Self-hosts Web API over HTTPS on localhost port 4443 with an api/{controller}/{id} route and
 * certificate client credentials. The host runs until a console line is read.
 */
using System.ServiceModel;
using System.Web.Http;
using System.Web.Http.SelfHost;
using SecureService.Controllers;

namespace SelfHost
{
    class Program
    {
        static void Main(string[] args)
        {
            var config = new HttpSelfHostConfiguration("https://localhost:4443");
            var controllerType = typeof (SecureController);
            config.Routes.MapHttpRoute(
                name: "API Default",
                routeTemplate: "api/{controller}/{id}",
                defaults: new {id = RouteParameter.Optional});
            config.ClientCredentialType = HttpClientCredentialType.Certificate;


            using (var server = new HttpSelfHostServer(config))
            {
                // Wait blocks until the listener is open, so the start message follows a
                // successful open.
                server.OpenAsync().Wait();
                System.Console.WriteLine("Host wurde gestartet ...");
                System.Console.ReadLine();
            }
        }
    }
}
