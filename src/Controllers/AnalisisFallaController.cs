/*
 * Serves the failure-analysis screen. Index loads a DataSet for an equipment catalog id and
 * renders it as a partial view. The POST actions each pass either the request's first parameter or
 * a parsed id to the object from FabricaSammweb.f_obj_obtenerAnalisisFalla(), then return that
 * call's string result as JSON.
 */
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System.Data;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class AnalisisFallaController : BaseWeb
    {
        public ActionResult Index(string p_str_idCatalogoEquipo)
        {
            int int_idCatalogo;
            // A missing or non-numeric id leaves int_idCatalogo at 0, for example "abc" gives 0.
            // The data set is still requested for 0, and the view receives 0.
            int.TryParse(p_str_idCatalogoEquipo, out int_idCatalogo);
            ViewBag.idCatalogoEquipo = int_idCatalogo;
            DataSet dts_analisisFalla = FabricaSammweb.f_obj_obtenerAnalisisFalla().f_dts_obtenerAnalisisFalla(int_idCatalogo);
            return PartialView(dts_analisisFalla);
        }

        [HttpPost]
        public JsonResult CrearAnalisisFalla()
        {
            // The payload is whatever sits first in Request.Params, so it must be the first
            // query-string or form value sent.
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerAnalisisFalla().f_str_crearAnalisisFalla(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult ActualizarAnalisisFalla()
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerAnalisisFalla().f_str_actualizarAnalisisFalla(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult EliminarAnalisisFalla(string p_str_idAnalisisFalla)
        {
            // int.Parse throws on a missing or non-numeric id, unlike the TryParse in Index.
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerAnalisisFalla().f_str_eliminarAnalisisFalla(int.Parse(p_str_idAnalisisFalla));
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult CrearFalla()
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerAnalisisFalla().f_str_crearFalla(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_resultado);
        }
    }
}
