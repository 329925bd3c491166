using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http.Dispatcher;
using System.Web.Http.Controllers;
using System.Net.Http;
using System.Web.Http;
using System.Net;

namespace ExtWebApi.Selection
{
    /// <summary>
    /// Routes requests carrying "X-Debug: Mock" to the controller named "&lt;name&gt;Mock".
    /// </summary>
    public class CustomHttpControllerSelector : DefaultHttpControllerSelector
    {
        private HttpConfiguration configuration;
        private IDictionary<string, HttpControllerDescriptor> cache;

        public CustomHttpControllerSelector(HttpConfiguration configuration) : base(configuration)
        {
            this.configuration = configuration;
            // The mapping is read once at construction, so controllers added later are not seen.
            cache = GetControllerMapping();
        }

        public override HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            // Only the first value of the X-Debug header is compared; the header's name may come in
            // any case, its value is compared case-sensitively.
            if (request.Headers.Contains("X-Debug") && request.Headers.GetValues("X-Debug").First() == "Mock")
            {
                string controllerName = base.GetControllerName(request) + "Mock";
                // Lowercasing assumes the mapping's keys are lowercase. A key in other case would
                // be missed and lead to 400.
                controllerName = controllerName.ToLower();

                // Im Falle eines nicht vorhandenen*Mock Controllers nicht auf den normalen Controller zurückfallen...
                if (!cache.ContainsKey(controllerName))
                    throw new HttpResponseException(HttpStatusCode.BadRequest);

                return cache[controllerName];
            }

            else
            {
                // Requests without the mock header use normal selection.
                return base.SelectController(request);
            }
        }
    }
}
