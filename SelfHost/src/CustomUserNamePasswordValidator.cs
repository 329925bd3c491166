/*
 * Accepts exactly one fixed user name and password pair; any other pair, including null values,
 * ends in a SecurityException.
 */
using System.IdentityModel.Selectors;
using System.Security;

namespace SelfHost
{
    class CustomUserNamePasswordValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {

            if (userName == "testuser" && password == "<password>")
            {
                return;
            }

            throw new SecurityException("invalid user");
        }
    }
}
