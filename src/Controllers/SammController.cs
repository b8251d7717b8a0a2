/*
 * Backs the equipment pages: search, header, basic and extra info, maintenance plans, and the
 * forms that create work orders and requests. Equipment data comes from a VIEquipo fetched from
 * FabricaSammweb in each action. The GET form actions start from a document type's editable
 * fields, set per-field "filtro" condition strings and may append an "atributo" element. The POST
 * overloads pass the first request value to VIServicio and return its string as JSON.
 */
using Newtonsoft.Json.Linq;
using Sammmvc.App_Code.Interfaz.Sammweb;
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Configuration;

namespace Sammmvc.Controllers
{
    public class SammController : BaseWeb
    {
        private VIAtributos t_i_atributo = FabricaSammweb.f_obj_obtenerNegocioAtributo();
        public ActionResult CabeceraEquipo(string id)
        {
            DataTable dtt_equipo = new DataTable();
            VIEquipo i_equipo = FabricaSammweb.f_obj_obtenerNegocioEquipo();
            if (string.IsNullOrEmpty(id))
            {
                id = "0";
            }

            dtt_equipo = i_equipo.f_dtt_obtenerCabeceraEquipo(id);
            // Rows[0] needs the lookup to return at least one row, even for id "0"; an empty table
            // throws.
            return PartialView(dtt_equipo.Rows[0]);
        }

        /// <summary>
        /// Busca equipos: un codigo exacto abre ese equipo; otro texto lista las coincidencias.
        /// </summary>
        public ActionResult BuscarEquipo(string palabraClave, string porComponente)
        {
            VIEquipo i_equipo = FabricaSammweb.f_obj_obtenerNegocioEquipo();
            int int_idEquipo = i_equipo.f_int_obtenerIdentificadorEquipo(palabraClave);
            ViewBag.idEquipo = int_idEquipo;
            // A positive id means the keyword matched one equipment, so the view gets an empty
            // table and ViewBag.idEquipo. An id of zero or less runs the list search, which also
            // receives porComponente.
            return PartialView(int_idEquipo > 0 ? new DataTable() : i_equipo.f_dtt_consultarEquipo(palabraClave, porComponente));
        }

        public ActionResult InfoBasica(string id)
        {
            DataTable dtt_equipo = new DataTable();
            VIEquipo i_equipo = FabricaSammweb.f_obj_obtenerNegocioEquipo();
            if (string.IsNullOrEmpty(id))
            {
                id = "0";
            }

            dtt_equipo = i_equipo.f_dtt_obtenerInformacionBasica(id);
            return PartialView(dtt_equipo);
        }
        
        public ActionResult Index()
        {
            // Same one-shot flag as MisSolicitudesController.Index: Session["auCruz"] is read even
            // without a user, and resetting it limits the popup to one visit.
            if (f_obj_usuario() != null & Session["auCruz"].ToString().Equals("1"))
            {
                Session["auCruz"] = "0";
                ViewBag.JavascriptFuncion =
                "var Urlsammweb= window.open('" + ConfigurationManager.AppSettings["sitioAutenticacion"] + "forms/Publica/LoginToken.aspx?aut=" + f_obj_usuario().Value.str_clvSamm + "','_blank'); ";
            }
            return View();
        }

        public ActionResult InfoAdicional(string id)
        {
            DataTable dtt_equipo = new DataTable();
            VIEquipo i_equipo = FabricaSammweb.f_obj_obtenerNegocioEquipo();
            if (string.IsNullOrEmpty(id))
            {
                id = "0";
            }

            dtt_equipo = i_equipo.f_dtt_obtenerInfoComponente(id);
            // Sorting the DefaultView and copying it with ToTable hands the view rows ordered by
            // ordenSeccion. Setting Sort throws if the column is absent.
            dtt_equipo.DefaultView.Sort = "ordenSeccion asc";
            return PartialView(dtt_equipo.DefaultView.ToTable());
        }

        public ActionResult PlanMantenimiento(string id)
        {
            DataTable dtt_equipo = new DataTable();
            if (string.IsNullOrEmpty(id))
            {
                id = "0";
            }

            dtt_equipo = f_dtt_obtenerPlanesMantenimiento(id);
            return PartialView(dtt_equipo);
        }

        public ActionResult Solicitudes(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                id = "0";
            }

            int int_idEquipo;
            // A non-numeric id parses to 0, so the filter becomes " id_equipo=0" and the raw text
            // never enters the filter string.
            int.TryParse(id, out int_idEquipo);
            ViewBag.filtrosol = " id_equipo=" + int_idEquipo;
            return PartialView();
        }
        public ActionResult OTS(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                id = "0";
            }

            int int_idEquipo;
            int.TryParse(id, out int_idEquipo);
            ViewBag.filtroot = " id_equipo=" + int_idEquipo;
            return PartialView();
        }


        public ActionResult CrearOT(string tercero)
        {
            JArray jar_campos = f_jar_obtenerCamposEdicion("doc_documento.ot");
            bool bl_atributo = false;
            foreach (JObject jat_campo in jar_campos)
            {
                if (jat_campo["id"].ToString().Equals("id_sucursal"))
                {
                    int int_tercero;
                    int.TryParse(tercero, out int_tercero);
                    // Tercero "45" gives "id_tercero=45"; an empty or non-numeric tercero still
                    // sets a filter, "id_tercero=0".
                    jat_campo["filtro"] = "id_tercero=" + int_tercero;
                }
                if(jat_campo["id"].ToString().Equals("id_subtipoDocumento"))
                {
                    bl_atributo = true;
                    // The returned text is placed inside "id in (...)", so it must be a
                    // comma-separated id list. An empty result leaves the field's filter as it
                    // was.
                    string tx_subTiposConfigurados = f_str_obtenerSubtipoConfigurados("doc_documento.ot");
                    if(!string.IsNullOrEmpty(tx_subTiposConfigurados))
                    {
                        jat_campo["filtro"] = " id in (" + tx_subTiposConfigurados + ")";
                    }
                }
            }

            // The type-level attributes are appended as an extra element only when no field has id
            // "id_subtipoDocumento".
            if(!bl_atributo)
            {
                JObject jot_atributo = new JObject();
                jot_atributo.Add("atributo", f_jar_obtenerAtributosxDocumento("doc_documento.ot"));
                jar_campos.Add(jot_atributo);
            }

            return PartialView(jar_campos);
        }

        public ActionResult CrearSOL(string tercero, string id)
        {
            JArray jar_campos = f_jar_obtenerCamposEdicion("doc_documento.solicitud");
            bool bl_atributo = false;
            VIServicio i_servicio = FabricaSammweb.f_obj_obtenerNegocioServicio();
            foreach (JObject jat_campo in jar_campos.Children())
            {
                if (jat_campo["id"].ToString().Equals("id_sucursal"))
                {
                    // An explicit tercero wins. Without one, the authenticated client id is used
                    // if it is positive; otherwise no filter is set here, unlike CrearOT, which
                    // always sets one.
                    if (!string.IsNullOrEmpty(tercero))
                    {
                        int int_tercero;
                        int.TryParse(tercero, out int_tercero);
                        jat_campo["filtro"] = "id_tercero=" + int_tercero;
                    }
                    else if(FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_int_clienteAutenticado() > 0)
                    {
                        jat_campo["filtro"] = "id_tercero=" + FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_int_clienteAutenticado().ToString();
                    }
                }

                if (jat_campo["id"].ToString().Equals("id_tercero_cliente"))
                {
                    // The client field is narrowed to a single id only when a client is
                    // authenticated.
                    if(FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_int_clienteAutenticado() > 0)
                    {
                        jat_campo["filtro"] = "id=" + FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_int_clienteAutenticado().ToString();
                    }
                }
                if (jat_campo["id"].ToString().Equals("id_subtipoDocumento"))
                {
                    bl_atributo = true;
                    string tx_subTiposConfigurados = f_str_obtenerSubtipoConfigurados("doc_documento.solicitud");
                    if (!string.IsNullOrEmpty(tx_subTiposConfigurados))
                    {
                        jat_campo["filtro"] = " id in (" + tx_subTiposConfigurados + ")";
                    }
                }
            }

            // The array returned by the service replaces jar_campos, so any attribute element
            // below is appended to that returned array.
            jar_campos = i_servicio.f_jar_cargarDatosSOL(jar_campos, id);

            ViewBag.id = "0";
            string tx_valor = string.Empty;
            // For an id that is present and is neither "0" nor "undefined", attributes come from
            // that document and ViewBag.id carries it. Convert.ToInt32 throws on non-numeric text.
            // Otherwise the type-level attributes are added only when no subtype field was found.
            if (!string.IsNullOrEmpty(id) && id != "0" && id != "undefined")
            {
                ViewBag.id = id;
                JObject jot_atributo = new JObject();
                jot_atributo.Add("atributo", t_i_atributo.f_jar_obtenerAtributosxIdDocumento(Convert.ToInt32(id), ref tx_valor));
                jar_campos.Add(jot_atributo);
            }
            else if(!bl_atributo)
			{
                JObject jot_atributo = new JObject();
                jot_atributo.Add("atributo", f_jar_obtenerAtributosxDocumento("doc_documento.solicitud"));
                jar_campos.Add(jot_atributo);
            }

            return PartialView(jar_campos);
        }

        [HttpPost]
        public JsonResult CrearSOL()
        {
            VIServicio i_servicio = FabricaSammweb.f_obj_obtenerNegocioServicio();
            // HttpRequest.Params merges query string, form, cookies and server variables in that
            // order. Params[0] is therefore the first query-string value if the URL has one,
            // otherwise the first form value.
            string cr_str_idSol = i_servicio.f_str_crearSOL(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_idSol);
        }

        [HttpPost]
        public JsonResult CrearOT()
        {
            VIServicio i_servicio = FabricaSammweb.f_obj_obtenerNegocioServicio();
            string cr_str_idSol = i_servicio.f_str_crearOT(HttpContext.Request.Params[0].ToString());
            return Json(cr_str_idSol);
        }
    }
}
