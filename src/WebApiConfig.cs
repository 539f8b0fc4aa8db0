/*
 * Sets up Web API routing, output format and cross-origin access. Attribute routes are mapped
 * first, then a convention route of the form api/{controller}/{action}/{id}.
 */
using System.Web.Http;
using System.Net.Http.Headers;
using System.Web.Http.Cors;

namespace Edificar10
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Rutas de API web
            config.MapHttpAttributeRoutes();

            // Because {action} is in the template, the action is picked by name: api/Foo/Bar calls
            // action Bar on FooController with no id, and api/Foo/Bar/5 passes id 5.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Browsers list text/html in their Accept header; letting the JSON formatter claim
            // that type makes them receive JSON instead of XML.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));

            // Applies one CORS policy to all controllers, allowing every origin, header and
            // method.
            config.EnableCors(new EnableCorsAttribute("*", "*", "*"));    
        }
    }
}
