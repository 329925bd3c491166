/*
 * Answers only the view name __DEBUG__, returning a CustomView that dumps the model as text; all
 * other views and every partial view are reported as not found.
 */
using System.Web.Mvc;

namespace ExtendingMVC.ViewEngine {
    public class ViewEngineDemo : IViewEngine {
        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool

useCache) {
            // An empty list of searched locations signals "not found", so MVC goes on to the next
            // registered engine.
            return new ViewEngineResult(new string[] {});


        }
        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache) {
            if (viewName == "__DEBUG__") {
                CustomView view = new CustomView();
                return new ViewEngineResult(view, this);
            }
            else {
                return new ViewEngineResult(new string[] { });

            }
        }
        public void ReleaseView(ControllerContext controllerContext, IView view) { }

    }
}
