/*
 * Picks a parameter binding by the parameter's name and type; returning null leaves the parameter
 * to other rules or default binding.
 */
using System.Web.Http.Controllers;
using System.Security;
using System.Security.Principal;

namespace ExtWebApi.ModelBinder
{
    public class PrincipalParameterBindingRule
    {
        public static HttpParameterBinding GetRule(HttpParameterDescriptor descriptor)
        {
            // Name and type must both match exactly, so a string named username falls through.
            if (descriptor.ParameterName == "userName" && descriptor.ParameterType == typeof(string))
                return new UserNameParameterBinding(descriptor);

            if (descriptor.ParameterType == typeof(IPrincipal))
                return new PrincipalParameterBinding(descriptor);

            return null;
        }
    }
}
