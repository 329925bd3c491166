using System.Web.Mvc;
using System.Web.Security;

namespace ExtendingMVC.Controllers {
    /// <summary>
    /// Forms login against the credentials in Web.config, so that Index is shown to a signed-in user.
    /// </summary>
    public class AccountController : Controller {
        [HttpPost]
        public ActionResult Login(string name, string password) {
            if (!FormsAuthentication.Authenticate(name, password))
                return new HttpUnauthorizedResult();
            FormsAuthentication.SetAuthCookie(name, false);
            return RedirectToAction("Index", "Home");
        }
    }
}
