/*
 * Renders two partial views for the document named by the id_documento query string and accepts a
 * post that registers document attributes. Both GET actions build the same model: a JArray holding
 * one JObject whose "atributo" property is the attribute business object's result, with the
 * message returned through ref placed in ViewBag.documento. Without id_documento, the view
 * receives an empty array.
 */
using Newtonsoft.Json.Linq;
using Sammmvc.App_Code.Interfaz.Sammweb;
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class AtributosController : BaseWeb
    {
        public ActionResult Asignacion()
        {
            JArray array = new JArray();
            String strMsg = "";
            if (!String.IsNullOrEmpty(HttpContext.Request.QueryString["id_documento"]))
            {
                ViewBag.id_documento = HttpContext.Request.QueryString["id_documento"];

                JObject objeto = new JObject();
                // Convert.ToInt32 turns "12" into 12 but throws on a non-numeric id such as "12a".
                objeto.Add("atributo", FabricaSammweb.f_obj_obtenerNegocioAtributo().f_jar_obtenerAtributosxIdDocumento(Convert.ToInt32(ViewBag.id_documento), ref strMsg));
                array.Add(objeto);
                ViewBag.documento = strMsg;
            }

            return PartialView(array);
        }


        public ActionResult InfoAdicional()
        {
            JArray array = new JArray();
            String strMsg = "";
            if (!String.IsNullOrEmpty(HttpContext.Request.QueryString["id_documento"]))
            {
                ViewBag.id_documento = HttpContext.Request.QueryString["id_documento"];

                JObject objeto = new JObject();
                objeto.Add("atributo", FabricaSammweb.f_obj_obtenerNegocioAtributo().f_jar_obtenerConfiguracionInfoAdicional(Convert.ToInt32(ViewBag.id_documento), ref strMsg));
                array.Add(objeto);
                ViewBag.documento = strMsg;
            }

            return PartialView(array);
        }


        [HttpPost]
        public JsonResult RegistrarAtributosDocumento()
        {
            VIAtributos obj = FabricaSammweb.f_obj_obtenerNegocioAtributo();

            // Request.Params merges query string, form, cookies and server variables in that
            // order, so index 0 is the first query-string key if one exists, otherwise the first
            // form field.
            var jsonReturn = obj.f_str_RegistrarAtributosXDocumento(Request.Params[0].ToString());
            return Json(jsonReturn);
        }
    }
}
