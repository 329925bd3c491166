/*
 * Registers named script and style bundles with ASP.NET Web Optimization, so a view can reference
 * one virtual path per group instead of each file. Include patterns resolve against the site's
 * Scripts and Content folders.
 */
using System.Web;
using System.Web.Optimization;

namespace WebAPI_RC1
{
    public class BundleConfig
    {
        // Weitere Informationen zu Bundling finden Sie unter http://go.microsoft.com/fwlink/?LinkId=254725 
        public static void RegisterBundles(BundleCollection bundles)
        {
            // The jquery-1.* wildcard matches any jQuery 1.x file in Scripts, so replacing that
            // file needs no change here.
            bundles.Add(new ScriptBundle("~/bundles/jquery").Include(
                        "~/Scripts/jquery-1.*"));
                        
            bundles.Add(new ScriptBundle("~/bundles/jqueryui").Include(
                        "~/Scripts/jquery-ui*"));

            // Views that render this bundle also need ~/bundles/jquery rendered before it, since
            // both validation scripts build on jQuery.
            bundles.Add(new ScriptBundle("~/bundles/jqueryval").Include(
                        "~/Scripts/jquery.unobtrusive*",
                        "~/Scripts/jquery.validate*"));

            // Verwenden Sie die Entwicklungsversion von Modernizr zum Entwickeln und Erfahren. Verwenden Sie anschließend das Tool zum Erstellen unter http://modernizr.com, um nur die benötigten Tests auszuwählen.
            bundles.Add(new ScriptBundle("~/bundles/modernizr").Include(
                        "~/Scripts/modernizr-*"));

            // StyleBundle minifies CSS; the site stylesheet is kept apart from the jQuery UI theme
            // bundle.
            bundles.Add(new StyleBundle("~/Content/css").Include("~/Content/site.css"));

            // The theme files are listed explicitly and keep this order, with jquery.ui.theme.css
            // last so its rules follow the widget styles.
            bundles.Add(new StyleBundle("~/Content/themes/base/css").Include(
                        "~/Content/themes/base/jquery.ui.core.css",
                        "~/Content/themes/base/jquery.ui.resizable.css",
                        "~/Content/themes/base/jquery.ui.selectable.css",
                        "~/Content/themes/base/jquery.ui.accordion.css",
                        "~/Content/themes/base/jquery.ui.autocomplete.css",
                        "~/Content/themes/base/jquery.ui.button.css",
                        "~/Content/themes/base/jquery.ui.dialog.css",
                        "~/Content/themes/base/jquery.ui.slider.css",
                        "~/Content/themes/base/jquery.ui.tabs.css",
                        "~/Content/themes/base/jquery.ui.datepicker.css",
                        "~/Content/themes/base/jquery.ui.progressbar.css",
                        "~/Content/themes/base/jquery.ui.theme.css"));
        }
    }
}
