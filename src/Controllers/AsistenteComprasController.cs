/*
 * Purchase assistant page. Index shows the suggested purchases. CrearOrdenesCompra forwards the
 * request's first parameter and ObtenerLinkPdf forwards a parsed id, both to
 * FabricaSammweb.f_obj_obtenerAsistenteCompras(), returning its string results as JSON.
 */
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class AsistenteComprasController : BaseWeb
    {
        public ActionResult Index()
        {
            return View(FabricaSammweb.f_obj_obtenerAsistenteCompras().f_lst_obtenerComprasSugeridas());
        }

        [HttpPost]
        public JsonResult CrearOrdenesCompra()
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerAsistenteCompras().f_str_crearOrdenesCompra(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult ObtenerLinkPdf(string p_str_id)
        {
            // int.Parse throws when p_str_id is missing or non-numeric.
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerAsistenteCompras().f_str_obtenerLinkPdf(int.Parse(p_str_id));
            return Json(cr_str_resultado);
        }
    }
}
