/*
 * Posts a document status change by passing the request's first parameter and all uploaded files
 * to the service object, returning its result as JSON.
 */
using Sammmvc.App_Code.Interfaz.Sammweb;
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System.Web.Mvc;
namespace Sammmvc.Controllers
{
    public class CambioEstadoController : BaseWeb
    {
        [HttpPost]
        public JsonResult GuardarCambioEstado()
        {
            VIServicio obj = FabricaSammweb.f_obj_obtenerNegocioServicio();

            var jsonReturn = obj.f_str_cambiarEstadoDocumento(Request.Params[0].ToString(), Request.Files);
            return Json(jsonReturn);
        }
         
    }
}
