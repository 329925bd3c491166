using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;

namespace ExtWebApi.ModelBinder
{
    /// <summary>
    /// Principal des Aufrufers als Parameter (IPrincipal)
    /// </summary>
    public class PrincipalParameterBinding : HttpParameterBinding
    {
        public PrincipalParameterBinding(HttpParameterDescriptor desc)
            : base(desc)
        {
        }

        public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            SetValue(actionContext, actionContext.RequestContext.Principal);
            return Task.FromResult<object>(null);
        }
    }
}
