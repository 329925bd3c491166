using System;
using System.Net.Http;
using System.Web.Http;
using ControllerLib;

namespace ControllerLibExample
{
    /// <summary>
    /// Hosts ControllerLib, the controller library, in Web API's in-memory server and calls
    /// GET api/calculator?a=A&amp;b=B; prints the answer.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("ControllerLibExample A B");
                return 1;
            }

            var configuration = new HttpConfiguration();
            configuration.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            // Web API finds controllers in the loaded assemblies: the library is loaded here.
            var library = typeof(CalculatorController).Assembly;

            using (var server = new HttpServer(configuration))
            using (var client = new HttpClient(server))
            {
                var response = client.GetAsync($"http://localhost/api/calculator?a={Uri.EscapeDataString(args[0])}&b={Uri.EscapeDataString(args[1])}").Result;
                Console.WriteLine(response.Content.ReadAsStringAsync().Result);
                return response.IsSuccessStatusCode ? 0 : 2;
            }
        }
    }
}
