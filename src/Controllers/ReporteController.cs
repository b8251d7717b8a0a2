/*
 * Returns indicator markup and filters as plain strings for client script. The POST actions read
 * their input from the first request value instead of bound arguments.
 */
using Newtonsoft.Json.Linq;
using Sammmvc.App_Start;
using Sammmvc.App_Start.Controles;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class ReporteController : BaseWeb
    {
        [HttpGet]
        public string CargarIndicadores()
        {
            return Indicador.f_mhs_cargarIndicador().ToHtmlString();
        }

        [HttpPost]
        public string FiltrosIndicadores()
        {
            // The first request value must be JSON with a p_str_indicador property.
            JObject jat_indicador = JObject.Parse(HttpContext.Request.Params[0]);
            return Indicador.f_str_obtenerFiltros(jat_indicador["p_str_indicador"].ToString());
        }

        [HttpPost]
        public string EjecutarIndicadores()
        {
            return Indicador.f_mhs_ejecutarIndicador(HttpContext.Request.Params[0].ToString()).ToHtmlString();
        }

    }
}
