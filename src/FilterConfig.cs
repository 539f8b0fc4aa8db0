/*
 * Adds HandleErrorAttribute to every action, so unhandled exceptions render the Error view when
 * custom errors are on.
 */
using System.Web;
using System.Web.Mvc;

namespace Edificar10
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
