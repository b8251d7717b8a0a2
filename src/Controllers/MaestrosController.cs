/*
 * Runs the admin screens for maestro tables. Each action takes a table name from the request and
 * passes it to the VIMaestros object created from FabricaSammweb for this controller. That object
 * returns rows for listing, field values for the edit form, and a JObject result for the save and
 * delete posts.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sammmvc.App_Code.Interfaz.Sammweb;
using Sammmvc.App_Code.Maestros;
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;
using Controles = Sammmvc.App_Start.Controles;

namespace Sammmvc.Controllers
{
    public class MaestrosController : BaseWeb
    {
        private VIMaestros t_i_maestro = FabricaSammweb.f_obj_obtenerNegocioMaestros();
        // GET: Maestros
        public ActionResult Index()
        {
            DataTable dtt_maestros = t_i_maestro.f_dtt_consultarMaestros();
            return View(dtt_maestros);
        }

        public ActionResult CargarEdicionMaestros(string tabla, string id)
        {
            JArray jar_campos = new JArray();
            if (!string.IsNullOrEmpty(tabla))
            {
                ViewBag.tabla = tabla;
                ViewBag.id = id;
                jar_campos = f_jar_obtenerCamposEdicion(tabla);
                int int_id;
                // Values are loaded only for a nonzero integer id. An empty, non-numeric or "0" id
                // leaves the form without values. The parsed number, not the raw text, builds the
                // filter: id "12" gives "id=12".
                if(!string.IsNullOrEmpty(id) && int.TryParse(id, out int_id) && int_id != 0)
                {
                    DataTable dttInfo = t_i_maestro.f_dtt_consultarRegistrosMaestros(tabla, "id=" + int_id);
                    foreach(JObject jat__campo in jar_campos)
                    {
                        // Each field gets a "Valor" taken from the column named by its "id" in the
                        // first row. When no row matches, every field gets an empty string. A
                        // field id that is not a column of the result throws.
                        jat__campo.Add("Valor", dttInfo.Rows.Count > 0 ? dttInfo.Rows[0][jat__campo["id"].ToString()].ToString() : "");
                    }
                }
            }
            return PartialView(jar_campos);
        }

        public ActionResult ConsultarMaestros(string tabla)
        {
            DataTable dtt_maestros = t_i_maestro.f_dtt_consultarRegistrosMaestros(tabla);
            ViewBag.tabla = tabla;
            return PartialView(dtt_maestros);
        }

        [HttpPost]
        public JsonResult CrearMaestro(string p_str_json)
        {
            // JObject.Parse throws on malformed JSON, so bad input ends in an exception rather
            // than a result message.
            JObject jar_json = JObject.Parse(p_str_json);
            JObject cr_str_mensaje = t_i_maestro.f_job_GuardarRegistro(jar_json);
            // The JSON text of the result is wrapped again as a JSON string, so the client has to
            // parse the reply twice.
            return Json(cr_str_mensaje.ToString());
        }

        [HttpPost]
        public JsonResult EliminarMaestro(string p_str_tabla, string p_str_id)
        {
            JObject cr_str_mensaje = t_i_maestro.f_job_EliminarRegistro(p_str_tabla, p_str_id);
            return Json(cr_str_mensaje.ToString());
        }

        [HttpGet]
        public string ConsultarRegistroMaestros(string p_str_tabla, string p_str_grupo)
        {
            DataTable dtt_Resultado = t_i_maestro.f_dtt_consultarRegistrosMaestros(p_str_tabla);
            // Returns raw HTML: the grid followed by a hidden input that carries the
            // attribute-encoded table name for client script.
            string tx_retorno = Controles.GrillaAvanzada.s_enlazar("grd_maestros", dtt_Resultado, "", "", p_str_grupo).ToHtmlString() +
                " <input id='hddTablaMaestro' type='hidden' value='" + HttpUtility.HtmlAttributeEncode(p_str_tabla) + "' />";
            return tx_retorno;
        }
    }
}
