/*
 * Binds an action parameter from a request header named after the parameter, with underscores
 * turned into hyphens, and finishes synchronously.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;

namespace ExtWebApi.ModelBinder
{
    /// <summary>
    /// Parameter werden über den Header übergeben (x-userName)
    /// </summary>
    public class HeaderParameterBinding : HttpParameterBinding
    {
        public HeaderParameterBinding(HttpParameterDescriptor desc)
            : base(desc)
        {
        }

        public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            // A parameter x_userName reads the header x-userName, since C# identifiers cannot
            // contain hyphens.
            string headerName = this.Descriptor.ParameterName.Replace("_", "-");

            // Without that header SetValue is skipped; with several values only the first is used.
            if (actionContext.Request.Headers.Contains(headerName))
                SetValue(actionContext, actionContext.Request.Headers.GetValues(headerName).FirstOrDefault());

            // The work is already done, so an already completed task is returned.
            var taskCompletionSource = new TaskCompletionSource<object>();
            taskCompletionSource.SetResult(null);

            return taskCompletionSource.Task;
        }
    }
}
