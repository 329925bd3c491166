/*
 * Accepts an X.509 client certificate only when its thumbprint equals one fixed value and its
 * chain verifies. If either check fails, Validate throws SecurityException. An accepted
 * certificate becomes a role-less principal, named from its subject and thumbprint, on the current
 * thread, and also on the ASP.NET request when one exists.
 */
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Web;

namespace SelfHost
{
    class CustomCertValidator : X509CertificateValidator
    {
        public override void Validate(X509Certificate2 certificate)
        {
            // The thumbprint test runs first, so any other certificate is refused before its chain
            // is built.
            if(certificate.Thumbprint != "060F28445427F91DE6427B5370FFB19C2B5EAF96")
            {
                throw new System.Security.SecurityException("Benutzer ist nicht registriert!");
            }
            
            // A certificate whose chain fails to verify (expired, revoked, untrusted) is refused.
            if (!certificate.Verify())
            {
                throw new System.Security.SecurityException("Zertifikat ist nicht gültig!");
            }
            SetUpPrincipal(certificate);
        }

        private string LookUpUserName(X509Certificate2 certificate)
        {
            // The subject distinguished name is joined to the thumbprint with a comma, e.g.
            // "CN=Client" gives "CN=Client,<thumbprint>".
            return certificate.SubjectName.Name + "," + certificate.Thumbprint;
        }

        private void SetUpPrincipal(X509Certificate2 certificate)
        {
            var userName = LookUpUserName(certificate);
            var roles = new string[] {  };
            GenericIdentity identity = new GenericIdentity(userName);
            GenericPrincipal principal = new GenericPrincipal(identity, roles);
            Thread.CurrentPrincipal = principal;

            // HttpContext.Current is null outside ASP.NET request processing, e.g. under
            // self-hosting, so the request user is set only when a context exists.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.User = principal;
            }
        }
    }
}
