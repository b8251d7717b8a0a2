using System.Web.Mvc;
using System.Web.Routing;

namespace Sammmvc
{
    /// <summary>
    /// Inicio de la aplicacion: registra las rutas.
    /// </summary>
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
