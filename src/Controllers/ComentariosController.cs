/*
 * Saves a posted comment by passing the request's first parameter to the service object and
 * returning its result as JSON.
 */
using Sammmvc.App_Code.Interfaz.Sammweb;
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class ComentariosController : BaseWeb
    {
        [HttpPost]
        public JsonResult GuardarComentario()
        {
            VIServicio obj = FabricaSammweb.f_obj_obtenerNegocioServicio();

            var jsonReturn = obj.f_str_guardarComentario(Request.Params[0].ToString());
            return Json(jsonReturn);
        }
    }
}
