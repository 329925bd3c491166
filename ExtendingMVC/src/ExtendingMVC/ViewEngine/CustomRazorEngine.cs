/*
 * Extends the Razor lookup: partial views are also searched under Views/Navigation, and a request
 * for the Index view by an unauthenticated user is served from Views/Anonymous/Index.cshtml when
 * that file exists. In every other case the lookup falls back to the standard Razor search.
 */
using System;
using System.Linq;
using System.Web.Mvc;
namespace ExtendingMVC.ViewEngine {
    public class CustomRazorEngine :
RazorViewEngine {
        public CustomRazorEngine()
        {
            var partialViews = this.PartialViewLocationFormats.ToList();
            partialViews.Add("~/Views/Navigation/{0}.cshtml");
            partialViews.Add("~/Views/Navigation/{0}.vbhtml");
            // The two Navigation formats are appended after the default formats, so they are tried
            // only when no default location matches.
            this.PartialViewLocationFormats = partialViews.ToArray();
        }

        public override ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            return base.FindPartialView(controllerContext, partialViewName, useCache);
        }

        public override ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            var user = controllerContext.HttpContext.User;
            if (viewName == "Index" && !user.Identity.IsAuthenticated)
            {
                string newViewPath = "~/Views/Anonymous/Index.cshtml";
                // This path skips the view cache. If the file is missing, control drops to the
                // normal Index lookup.
                if (this.VirtualPathProvider.FileExists(newViewPath))
                {
                    IView view = CreateView(controllerContext, newViewPath, masterName);

                    return new ViewEngineResult(view, this);
                }

            }
            return base.FindView(controllerContext, viewName, masterName, useCache);
        }
    }
}
