using System.Collections.Generic;
using System.Web.Mvc;
using ExtendingMVC.Models;

namespace ExtendingMVC.Controllers {
    public class HomeController : Controller {
        private static HomeModel CreateModel() {
            return new HomeModel { Title = "View engines", Collection = new List<string> { "ViewEngineDemo", "CustomRazorEngine", "<ListHelper>" } };
        }

        public ActionResult Index() {
            return View(CreateModel());
        }

        public ActionResult Debug() {
            return View("__DEBUG__", CreateModel());
        }
    }
}
