/*
 * Serves the home page: Index puts a title in ViewBag for the view to read, then renders the
 * action's default view.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace Edificar10.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
