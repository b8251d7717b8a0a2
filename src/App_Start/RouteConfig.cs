using System.Web.Mvc;
using System.Web.Routing;

namespace Sammmvc
{
    /// <summary>
    /// Rutas de la aplicacion; la pagina inicial es Login/Ingresar.
    /// </summary>
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Login", action = "Ingresar", id = UrlParameter.Optional }
            );
        }
    }
}
