/*
 * Serves as a base controller that keeps the signed-in user in Session under the key
 * p_obj_usuario. s_asignarUsuario writes that entry, f_obj_usuario reads it, ValidarSesion tests
 * it, and OnActionExecuting uses that test to block requests to the Samm controller when no user
 * is present. Many GET actions return ready-made HTML as plain strings, built by the Controles
 * helpers from rows fetched through the factories. Several actions read f_obj_usuario().Value, so
 * they need a user already stored in session. Static helpers give the version, the user name and
 * permission checks without a controller instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sammmvc.App_Start.Controles;
using Sammmvc.App_Start.Interfaz;
using samcore;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Data;
using Sammmvc.App_Code.Seguridad;
using Sammmvc.App_Code.Interfaz.Sammweb;
using Sammmvc.App_Code.Utilitario;

namespace Sammmvc.App_Start
{
    public class BaseWeb : Controller
    {

        /// <summary>
        /// Returns true only when a user object is stored in session. OnActionExecuting calls this
        /// too, so changing it changes which Samm requests get through.
        /// </summary>
        [HttpGet]
        public bool ValidarSesion()
        {
            bool p_bol_usuario = true;
            if (Session["p_obj_usuario"] == null)
            {
                p_bol_usuario = false;
            }
            return p_bol_usuario;
        }

        /// <summary>
        /// Removes the user entry and then every other session value. Afterwards ValidarSesion
        /// returns false and f_obj_usuario returns null.
        /// </summary>
        protected void s_limpiarSesion()
        {
            Session["p_obj_usuario"] = null;
            Session.Clear();
        }

        [HttpGet]
        public ActionResult salir()
        {
            s_limpiarSesion();
            // This flag has to be written after s_limpiarSesion, because the Clear inside it would
            // otherwise erase it. It stays in session for the redirected Login request.
            Session["salir"] = "1";
            return RedirectToAction("Ingresar", "Login");
        }

        [HttpGet]
        public string ConsultarBusquedaAvanzada(string p_str_tabla, string p_str_filtro, string p_str_campo)
        {
            return Sammmvc.App_Start.Controles.BusquedaAvanzada.f_str_Consultar(p_str_tabla, p_str_filtro, p_str_campo);
        }

        [HttpGet]
        public string ObtenerControlesDependientes(string p_str_idOpcionPadre, string p_str_documento)
        {
            string p_str_salida = "";
            // A missing document id becomes "0" so that the Convert.ToInt32 below gets a number.
            // Convert.ToInt32 of an empty string throws FormatException.
            if (string.IsNullOrEmpty(p_str_documento))
            {
                p_str_documento = "0";
            }
            VAutenticacion l_var_Autenticacion = new VAutenticacion();
            // This needs a user in session, because Value on an empty nullable throws
            // InvalidOperationException. The attribute service is built from the session user id
            // plus the values of f_str_obtenerEmpresaActual and f_str_obtenerLicencia.
            IAtributo l_obj_atributo = FabricaAtributo.f_obj_obtenerAtributo(f_obj_usuario().Value.int_id_usuario, l_var_Autenticacion.f_str_obtenerEmpresaActual(), l_var_Autenticacion.f_str_obtenerLicencia());
            // int.Parse throws on a missing or non-numeric parent id.
            JArray l_jar_controlesDependientes = l_obj_atributo.f_jar_listarAtributosDependientes(int.Parse(p_str_idOpcionPadre), Convert.ToInt32(p_str_documento));
            foreach (JObject l_obj_fila in l_jar_controlesDependientes)
            {
                // Keeps every row whose dependiente text is anything other than "false" in any
                // letter case, which is the opposite of the filter in ObtenerAtributosXSubtipo.
                // Each kept row is rendered and appended in the array's order.
                if (!l_obj_fila["dependiente"].ToString().ToLower().Equals("false"))
                {
                    p_str_salida += Controles.ControlSamm.s_enlazar(l_obj_fila).ToHtmlString();
                }
            }
            return p_str_salida;
        }

        [HttpGet]
        public string ObtenerAtributosXSubtipo(string p_str_idSubtipo)
        {
            string p_str_salida = "";
            VAutenticacion l_var_Autenticacion = new VAutenticacion();
            IAtributo l_obj_atributo = FabricaAtributo.f_obj_obtenerAtributo(f_obj_usuario().Value.int_id_usuario, l_var_Autenticacion.f_str_obtenerEmpresaActual(), l_var_Autenticacion.f_str_obtenerLicencia());
            JArray l_jar_atributos = l_obj_atributo.f_jar_listarAtributosXSubtipoDocumento(int.Parse(p_str_idSubtipo));
            foreach (JObject l_obj_fila in l_jar_atributos)
            {
                // Keeps only rows whose dependiente text is "false" in any case, so the rows with
                // a dependiente value are left to ObtenerControlesDependientes.
                if (l_obj_fila["dependiente"].ToString().ToLower().Equals("false"))
                {
                    p_str_salida += Controles.ControlSamm.s_enlazar(l_obj_fila).ToHtmlString();
                }
            }
            // When no row qualifies, an empty string is returned without the title and the wrapper
            // div.
            if (p_str_salida != "")
            {
                p_str_salida = " <h6 id='tituloSOL' class='tituloPop'>" + Aplicacion.f_str_textoRecurso("res_metadata", "cat_atributo_atributo") + "</h6> <div class='divAtributo'>" + p_str_salida + "</div>";
            }

            return p_str_salida;
        }

        [HttpGet]
        public string ObtenerDatosSolicitanteAutenticado(string p_str_subitpo)
        {
            VIServicio l_obj_servicio = FabricaSammweb.f_obj_obtenerNegocioServicio();
            return l_obj_servicio.f_str_obtenerDatosSolicitante(p_str_subitpo);
        }

        [HttpGet]
        public string ObtenerFechaLimite(string p_str_idPrioridad, string p_str_fecha)
        {
            VIServicio l_obj_servicio = FabricaSammweb.f_obj_obtenerNegocioServicio();
            return l_obj_servicio.f_str_obtenerFechaLimite(p_str_idPrioridad, p_str_fecha);
        }

        [HttpGet]
        public string CargarCambioEstado(string p_str_idEstado, string p_str_idDocumento)
        {
            string p_str_salida = "";
            // The non-short-circuit & evaluates both checks. Both ids must be non-empty, or an
            // empty string is returned and no state-change fields are built.
            if (!string.IsNullOrEmpty(p_str_idDocumento) & !string.IsNullOrEmpty(p_str_idEstado))
            {
                p_str_salida = Controles.CambioEstado.s_enlazarCamposCambioEstado(Convert.ToInt32(p_str_idEstado), Convert.ToInt32(p_str_idDocumento)).ToHtmlString();
            }
            return p_str_salida;
        }

        /// <summary>
        /// Reads the user and profile from VAutenticacion instead of this controller's session
        /// helpers. It then asks the document service whether a subtype of the given table is set
        /// up for that profile.
        /// </summary>
        public static bool f_bol_puedeCrearDocumento(string p_str_tabla)
        {
            VAutenticacion l_var_Autenticacion = new VAutenticacion();
            IDocumentoServicio l_var_DocumentoServicio = FabricaDocumentos.obtenerDocumentoServicio(l_var_Autenticacion.f_int_obtenerUsuarioAutenticado(), l_var_Autenticacion.f_str_obtenerEmpresaActual(), l_var_Autenticacion.f_str_obtenerLicencia());
            return l_var_DocumentoServicio.f_bol_subtipoconfigurdoXUsuario(l_var_Autenticacion.f_int_obtenerPerfilUsuarioAutenticado(), p_str_tabla);
        }

        public static bool f_bol_esSuperadministrador()
        {
            VAutenticacion l_var_Autenticacion = new VAutenticacion();
            return l_var_Autenticacion.f_bol_esSuperadministrador();
        }

        public static string f_str_obtenerVersionAplicacion()
        {
            string l_str_ruta = Assembly.GetExecutingAssembly().Location;
            // Joins the four file-version parts of the executing assembly as
            // major.minor.build.private, for example 2.1.0.15. The version info is read again for
            // each part.
            string l_str_version = FileVersionInfo.GetVersionInfo(l_str_ruta).FileMajorPart.ToString() + "." + FileVersionInfo.GetVersionInfo(l_str_ruta).FileMinorPart.ToString() + "." + FileVersionInfo.GetVersionInfo(l_str_ruta).FileBuildPart.ToString() + "." + FileVersionInfo.GetVersionInfo(l_str_ruta).FilePrivatePart.ToString();
            return l_str_version;
        }

        public static string f_str_ObtenerNombreUsuario()
        {
            VAutenticacion l_var_Autenticacion = new VAutenticacion();
            return l_var_Autenticacion.f_str_obtenerNombreUsuario();
        }

        [HttpGet]
        public string ConsultarGrilla(string p_str_id, string p_str_tabla, string p_str_filtro, string p_str_campo, string p_str_grupo)
        {
            // Hands the table name, filter and fields straight to GrillaAvanzada. The two grid
            // actions below instead build the DataTable here first.
            return Controles.GrillaAvanzada.s_enlazar(p_str_id, p_str_tabla, p_str_filtro, p_str_campo, "", p_str_grupo).ToHtmlString();
        }

        [HttpGet]
        public string ConsultarGrillaPlanMantenimiento(string p_str_id, string p_str_idEquipo, string p_str_grupo)
        {
            DataTable dt = f_dtt_obtenerPlanesMantenimiento(p_str_idEquipo);
            return Controles.GrillaAvanzada.s_enlazar(p_str_id, dt, "res_etiquetas_cnt", "", p_str_grupo).ToHtmlString();
        }

        [HttpGet]
        public string ConsultarGrillaMisSOLs(string p_str_id, string p_str_grupo)
        {
            DataTable dt = f_dtt_obtenerConfiguracionMisSolicitudes();
            return Controles.GrillaAvanzada.s_enlazar(p_str_id, dt, "", "", p_str_grupo).ToHtmlString();
        }

        [HttpGet]
        public string ConsultarComentariosDocumento(string p_str_id, string p_str_grupo)
        {
            // Convert.ToInt32 turns a null id into 0 and throws on a non-numeric one. The same
            // holds for the history action below.
            return Controles.Comentarios.f_mhs_obtenerComentarios(Convert.ToInt32(p_str_id), p_str_grupo).ToHtmlString();
        }

        [HttpGet]
        public string ConsultarEstadosDocumento(string p_str_id, string p_str_grupo)
        {
            return Controles.CambioEstado.f_mhs_obtenerHistoricoEstados(Convert.ToInt32(p_str_id), p_str_grupo).ToHtmlString();
        }

        [HttpGet]
        public string obtenerUrl(string p_str_controlador, string p_str_accion)
        {
            // Passing the request scheme as the protocol makes Url.Action return an absolute URL
            // with scheme and host, not a relative path.
            return Url.Action(p_str_accion, p_str_controlador, null, Url.RequestContext.HttpContext.Request.Url.Scheme);
        }

        public ActionResult Acerca()
        {

            // Gathers one version string per layer under the keys capadatos, samcore, api and mvc,
            // and passes them as the partial view's model.
            Dictionary<string, string> l_dic_versiones = new Dictionary<string, string>();
            l_dic_versiones.Add("capadatos", capadatos.samm_datos.Aplication.f_str_version());
            l_dic_versiones.Add("samcore", samcore.Aplicacion.f_str_obtenerVersionSamcore());
            // Rewrites the version text as a definition list. Quotes are stripped, braces open and
            // close the list, commas end an entry, and each known key becomes a term. Traced on
            // {"capadatos":"1.0","bd":"2.0"}: it becomes {capadatos:1.0,bd:2.0}, then
            // <dl><dt><b>capadatos</b></dt><dd>1.0</dd><dt><b>bd</b></dt><dd>2.0</dd></dl>.
            l_dic_versiones.Add("api", VUtilitarioWeb.f_str_obtenerVersionApi().Replace("\"", "")
                                                 .Replace("{", "<dl>").Replace("}", "</dd></dl>").Replace(",", "</dd>")
                                                 .Replace("capadatos:", "<dt><b>capadatos</b></dt><dd>")
                                                 .Replace("samm_logica:", "<dt><b>samm_logica</b></dt><dd>")
                                                 .Replace("recursos:", "<dt><b>recursos</b></dt><dd>")
                                                 .Replace("sammapi:", "<dt><b>sammapi</b></dt><dd>")
                                                 .Replace("bd:", "<dt><b>bd</b></dt><dd>")
                                                 .Replace("samcore:", "<dt><b>samcore</b></dt><dd>"));
            l_dic_versiones.Add("mvc", f_str_obtenerVersionAplicacion());
            return PartialView(l_dic_versiones);
        }

        [HttpGet]
        public string Encriptar(string p_str_texto)
        {
            return FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_str_encriptar(p_str_texto);
        }

        [HttpPost]
        public JsonResult ClaveActualizada()
        {
            // Returns the session user's bln_cambiarClave flag as JSON true or false, and throws
            // when no user is in session.
            return Json(this.f_obj_usuario().Value.bln_cambiarClave);
        }

        [HttpGet]
        public string CargarComentario(string p_str_idDocumento)
        {
            string p_str_salida = "";
            if (!string.IsNullOrEmpty(p_str_idDocumento))
            {
                // Convert.ToInt32 throws on a non-numeric id. Empty or null ids never get here and
                // yield an empty string.
                p_str_salida = Controles.Comentarios.f_mhs_cargarCamposComentario(Convert.ToInt32(p_str_idDocumento)).ToHtmlString();
            }
            return p_str_salida;
        }

        protected void s_asignarUsuario(est_VariablesAutenticacion p_obj_usuario)
        {
            Session["p_obj_usuario"] = p_obj_usuario;
        }

        /// <summary>
        /// Returns null when nothing is stored. Otherwise it unboxes the session object, which must
        /// be an est_VariablesAutenticacion or the cast throws InvalidCastException.
        /// </summary>
        protected est_VariablesAutenticacion? f_obj_usuario()
        {
            if (Session["p_obj_usuario"] == null)
            {
                return null;
            }
            else
            {
                return (est_VariablesAutenticacion)Session["p_obj_usuario"];
            }

        }

        public JArray f_jar_obtenerCamposEdicion(string p_str_tabla)
        {
            Miscelanea p_var_misc = new Miscelanea();
            return p_var_misc.f_jar_listarCamposXTabla(p_str_tabla);
        }

        #region servicioRest
        /// <summary>
        /// Resolves the subtype configured for the session user's profile and the given table, then
        /// returns that subtype's attribute array. It reads the session user three times, so a user
        /// must be present.
        /// </summary>
        protected JArray f_jar_obtenerAtributosxDocumento(string p_str_tabla)
        {
            VAutenticacion l_var_Autenticacion = new VAutenticacion();
            IDocumentoServicio l_var_DocumentoServicio = FabricaDocumentos.obtenerDocumentoServicio(f_obj_usuario().Value.int_id_usuario, l_var_Autenticacion.f_str_obtenerEmpresaActual(), l_var_Autenticacion.f_str_obtenerLicencia());
            IAtributo l_var_atributo = FabricaAtributo.f_obj_obtenerAtributo(f_obj_usuario().Value.int_id_usuario, l_var_Autenticacion.f_str_obtenerEmpresaActual(), l_var_Autenticacion.f_str_obtenerLicencia());
            int l_int_idSubtipo = l_var_DocumentoServicio.f_int_obtenerSubtipoXUsuario(f_obj_usuario().Value.int_id_perfil, p_str_tabla);
            return l_var_atributo.f_jar_listarAtributosXSubtipoDocumento(l_int_idSubtipo);
        }
        #endregion

        /// <summary>
        /// Only requests to the Samm controller are checked, and its Salir action is exempt.
        /// Without a session user the result is set to HTTP 400, and a result set here keeps the
        /// action from running.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.ActionDescriptor.ControllerDescriptor.ControllerName.Equals("Samm") && !filterContext.ActionDescriptor.ActionName.Equals("Salir")
                 && !ValidarSesion())
            {
                filterContext.Result = new HttpStatusCodeResult(400);
                base.OnActionExecuting(filterContext);
            }
        }

        protected string f_str_obtenerSubtipoConfigurados(string p_str_tabla)
        {

            VIServicio l_obj_servicio = FabricaSammweb.f_obj_obtenerNegocioServicio();
            return l_obj_servicio.f_str_obtenerSubtipoConfigurados(p_str_tabla);
        }

        protected DataTable f_dtt_obtenerPlanesMantenimiento(string p_str_idEquipo)
        {
            DataTable l_dtt_configuracion = new DataTable();
            VIEquipo l_obj_equipo = FabricaSammweb.f_obj_obtenerNegocioEquipo();
            // Convert.ToInt32 of p_str_idEquipo gives 0 for null and throws on non-numeric text.
            l_dtt_configuracion = l_obj_equipo.f_dtt_planesMttoEquipo(Convert.ToInt32(p_str_idEquipo));
            return l_dtt_configuracion;
        }

        protected DataTable f_dtt_obtenerConfiguracionMisSolicitudes()
        {
            // Adds five untyped columns to the service's rows, then fills them row by row with
            // HTML for the state control, comments, extra info, edit link and the two history
            // buttons.
            DataTable l_dtt_configuracion = FabricaSammweb.f_obj_obtenerNegocioServicio().f_dtt_obtenerMisSolicitudes();
            l_dtt_configuracion.Columns.Add("comentario");
            l_dtt_configuracion.Columns.Add("infoAdicional");
            l_dtt_configuracion.Columns.Add("Column");
            l_dtt_configuracion.Columns.Add("Column1");
            l_dtt_configuracion.Columns.Add("Column2");

            foreach (DataRow l_dtr_fila in l_dtt_configuracion.Rows)
            {
                // Swaps the state text for the state-change control, built from the row's state
                // id, its id and the current text. The column is read under its old name, so the
                // rename below must stay after this loop.
                l_dtr_fila["doc_estadoTipoDocumento_estadoTipoDocumento"] = CambioEstado.s_enlazar(Convert.ToInt32(l_dtr_fila["doc_documento_solicitud_id_estadoTipoDocumento"]), Convert.ToInt32(l_dtr_fila["id"]), l_dtr_fila["doc_estadoTipoDocumento_estadoTipoDocumento"].ToString());
                l_dtr_fila["comentario"] = Controles.Comentarios.s_enlazar(Convert.ToInt32(l_dtr_fila["id"]), string.Empty);
                l_dtr_fila["infoAdicional"] = Controles.Atributo.f_mhs_botonOpcionInfoAdicional(Convert.ToInt32(l_dtr_fila["id"]));
                // For a row with id 42, this puts the edit link with onclick s_edicionSOL('42');
                // into Column.
                l_dtr_fila["Column"] = string.Format(t_str_estructuraEdicion, "s_edicionSOL('" + l_dtr_fila["id"].ToString() + "');");
                l_dtr_fila["Column1"] = CambioEstado.f_mhs_generarBotonHistoricoEstados(Convert.ToInt32(l_dtr_fila["id"]));
                l_dtr_fila["Column2"] = Controles.Comentarios.f_mhs_generarBotonHistoricoComentarios(Convert.ToInt32(l_dtr_fila["id"]));
            }
            // Renamed only after every row has been written through the old name.
            l_dtt_configuracion.Columns["doc_estadoTipoDocumento_estadoTipoDocumento"].ColumnName = "EstadoDoc";
            // Moves the edit and two history buttons to ordinals 0 to 2 and info to 3, then sets
            // comentario to 5. The first column returned by the service ends up at ordinal 4,
            // between the buttons and the comment control.
            l_dtt_configuracion.Columns["Column"].SetOrdinal(0);
            l_dtt_configuracion.Columns["Column1"].SetOrdinal(1);
            l_dtt_configuracion.Columns["Column2"].SetOrdinal(2);
            l_dtt_configuracion.Columns["infoAdicional"].SetOrdinal(3);
            l_dtt_configuracion.Columns["comentario"].SetOrdinal(5);
            return l_dtt_configuracion;
        }

        #region atributos estaticos
        /// <summary>
        /// This format string has a single {0} for the onclick script. Any other brace added here
        /// must be doubled, or string.Format throws FormatException.
        /// </summary>
        private static string t_str_estructuraEdicion = "<a class='waves-effect waves-light'  onclick=\"{0}\" ><i class='material-icons' >edit</i></a>";
        #endregion

    }
}
