using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;

namespace ExtWebApi.ModelBinder
{
    /// <summary>
    /// Benutzername des Aufrufers (Principal der Anfrage) statt eines Wertes aus URI oder Body
    /// </summary>
    public class UserNameParameterBinding : HttpParameterBinding
    {
        public UserNameParameterBinding(HttpParameterDescriptor desc)
            : base(desc)
        {
        }

        public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            var principal = actionContext.RequestContext.Principal;
            SetValue(actionContext, principal == null ? null : principal.Identity.Name);
            return Task.FromResult<object>(null);
        }
    }
}
