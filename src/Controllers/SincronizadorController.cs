/*
 * Manages integration configuration: systems, their integration points, and each point's fields
 * and document-type states. GET actions build edit forms from BaseWeb's field list for the
 * matching table and narrow the parent lookup with an "id=N" filter. POST actions forward
 * submitted data or a parsed id to the sincronizador business object from FabricaSammweb and
 * return its string result as JSON. ObtenerDetallesistema returns one system's columns as a JSON
 * object.
 */
using Newtonsoft.Json.Linq;
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class SincronizadorController : BaseWeb
    {
        // GET: Sincronizador
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult PuntoIntegracion(string p_str_idSistema)
        {
            // int.Parse throws on an empty or non-numeric id, while the form actions use TryParse
            // and fall back to 0.
            DataSet dts_puntosIntegracion = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_dts_obtenerPuntosIntegracion(int.Parse(p_str_idSistema));
            return PartialView(dts_puntosIntegracion);
        }

        public ActionResult GestionPunto(string p_str_idSistema)
        {
            JArray jar_campos = f_jar_obtenerCamposEdicion("syn_puntoIntegracion");
            // Without a system id, the id_sistemaIntegrar field keeps whatever filter the field
            // list already had.
            if (!string.IsNullOrEmpty(p_str_idSistema))
            {
                foreach (JObject jat_campo in jar_campos)
                {
                    if (jat_campo["id"].ToString().Equals("id_sistemaIntegrar"))
                    {
                        int int_idSistema;
                        int.TryParse(p_str_idSistema, out int_idSistema);
                        // System id "3" gives "id=3". The break stops at the first matching field,
                        // so a second field with the same id is left untouched.
                        jat_campo["filtro"] = "id=" + int_idSistema;
                        break;
                    }
                }
            }
            return PartialView(jar_campos);
        }

        public ActionResult GestionCampo(string p_str_idPunto)
        {
            JArray jar_campos = f_jar_obtenerCamposEdicion("syn_campoIntegracion");
            foreach (JObject jat_campo in jar_campos)
            {
                // Unlike GestionPunto, the filter is always set, so an empty or invalid
                // p_str_idPunto gives "id=0".
                if (jat_campo["id"].ToString().Equals("id_puntoIntegracion"))
                {
                    int int_idPunto;
                    int.TryParse(p_str_idPunto, out int_idPunto);
                    jat_campo["filtro"] = "id=" + int_idPunto;
                    break;
                }
            }
            return PartialView(jar_campos);
        }

        public ActionResult GestionEstado(string p_str_idPunto)
        {
            // Same pattern as GestionCampo, applied to the
            // syn_puntoIntegracion_estadoTipoDocumento field list.
            JArray jar_campos = f_jar_obtenerCamposEdicion("syn_puntoIntegracion_estadoTipoDocumento");
            foreach (JObject jat_campo in jar_campos)
            {
                if (jat_campo["id"].ToString().Equals("id_puntoIntegracion"))
                {
                    int int_idPunto;
                    int.TryParse(p_str_idPunto, out int_idPunto);
                    jat_campo["filtro"] = "id=" + int_idPunto;
                    break;
                }
            }
            return PartialView(jar_campos);
        }

        public ActionResult GestionSistema()
        {
            JArray jar_campos = f_jar_obtenerCamposEdicion("syn_sistemaIntegrar");
            return PartialView(jar_campos);
        }

        [HttpPost]
        public JsonResult GuardarPunto()
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_str_crearPuntoIntegracion(HttpUtility.UrlDecode(HttpContext.Request.Params.ToString().Split('&')[0]));
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult GuardarCampo()
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().f_str_crearCampoIntegracion
                (HttpContext.Request.Params[0].ToString());
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult GuardarEstado()
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_str_crearEstadoIntegracion(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult GuardarSistema()
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_str_crearSistemaIntegracion(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult EliminarPunto(string p_str_idPunto)
        {
            // int.Parse throws FormatException on a missing or non-numeric id, so the delete
            // actions fail with an exception rather than returning a result string.
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_str_eliminarPuntoIntegracion(int.Parse(p_str_idPunto));
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult EliminarCampo(string p_str_idCampo)
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_str_eliminarCampoIntegracion(int.Parse(p_str_idCampo));
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult EliminarEstado(string p_str_idEstado)
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_str_eliminarEstadoIntegracion(int.Parse(p_str_idEstado));
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult EliminarSistema(string p_str_idSistema)
        {
            string cr_str_resultado = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_str_eliminarSistemaIntegracion(int.Parse(p_str_idSistema));
            return Json(cr_str_resultado);
        }

        [HttpPost]
        public JsonResult ObtenerDetallesistema(string p_str_idSistema)
        {
            int int_idSistema;
            // A bad id parses to 0, so the query filters on "id=0".
            int.TryParse(p_str_idSistema, out int_idSistema);
            DataTable dtt_sistema = FabricaSammweb.f_obj_obtenerNegocioSincronizador().
                f_dtt_obtenerSistemas("id=" + int_idSistema, "" ,"");
            JObject jat_sistema = new JObject();
            foreach(DataColumn dtc_columna in dtt_sistema.Columns)
            {
                // Rows[0] needs at least one matching system; with none it throws. Each column
                // becomes a string property, and DBNull becomes an empty string.
                jat_sistema.Add(dtc_columna.ColumnName, dtt_sistema.Rows[0][dtc_columna.ColumnName].ToString());
            }

            // As in the other actions, the JSON text is returned wrapped as a JSON string, so the
            // client parses twice.
            return Json(jat_sistema.ToString());
        }
        

    }
}
