/*
 * Adds HandleErrorAttribute globally so that unhandled MVC action exceptions render the Error
 * view.
 */
using System.Web;
using System.Web.Mvc;

namespace WebAPI_RC1
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
