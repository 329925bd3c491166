/*
 * MVC controller whose Index action renders its default view.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace WebAPI_RC1.Controllers {
  public class HomeController : Controller {
    public ActionResult Index() {
      return View();
    }
  }
}
