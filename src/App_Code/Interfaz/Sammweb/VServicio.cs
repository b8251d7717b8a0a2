/*
 * Serves the web layer for service documents: requests, work orders, state changes, attachments
 * and comments. The constructor builds seven core components through factories, each bound to the
 * authenticated user and current company and most also to the license, so one instance serves one
 * user context. Most methods hand JSON text or ids to these components. A state change instead
 * goes to the HTTP API with the user's bearer token. After a 200 answer, a closed comment is
 * stored and each uploaded file is posted against that comment.
 */
using samcore;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Data.Common;
using capadatos;
using capadatos.samm_datos;
using Sammmvc.App_Code.Utilitario;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    public class VServicio : Seguridad.VAutenticacion,VIServicio
    {
        private IDocumentoSolicitud t_i_solicitud;
        private IEquipo t_i_equipo;
        private IDocumentoOrdenTrabajo t_i_ot;
        private IUsuario t_i_usuario;
        private ISubtipoDocumento t_i_subtipo;
        private IDocumentoServicio t_i_documentoServicio;
        private IComentario t_i_comentario;

        /// <summary>
        /// All seven fields are set only here, so every later call uses the user, company and
        /// license that were current when the instance was built.
        /// </summary>
        public VServicio()
        {
            t_i_solicitud = FabricaDocumentos.obtenerSolicitud(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_equipo = FabricaEquipo.f_str_CrearEquipo(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_ot = FabricaDocumentos.obtenerOrdenTrabajo(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_usuario = FabricaUsuario.f_obtenerUsuario(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_subtipo = FabricaSubtipoDocumento.f_obj_obtenerSubtipoDocumento(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual());
            t_i_documentoServicio = FabricaDocumentos.obtenerDocumentoServicio(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_comentario = FabricaComentario.f_str_crearComentario(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual());
        }

	    /// <summary>
        /// Metodo para mostrar las solicitudes creadas por el usuario
        /// </summary>
        /// <returns></returns>
        public DataTable f_dtt_obtenerMisSolicitudes()
        {
            // Nothing in this method catches exceptions, so a failure reaches the caller, unlike
            // the create methods below.
            DataTable p_dta_misSolicitudes = t_i_solicitud.f_dtt_obtenerMisSolicitudes();

            foreach (DataRow fila in p_dta_misSolicitudes.Rows)
            {
                // The adjuntos column of each row is overwritten with a link that opens the
                // attachment form for that request, so the table must have adjuntos and id
                // columns; for id 42 the URL ends in "tab=doc_documento_solicitud&id=42".
                fila["adjuntos"] = string.Format("<a class='waves-effect waves-light' onclick='s_abrirVentanaEmergente(\"" + ConfigurationManager.AppSettings["sitioAutenticacion"].ToString() + "forms/general/formNuevo.aspx?nc=-&t=arc&tab=doc_documento_solicitud&id={0}\")'  ><i class=material-icons>folder</i></a>", fila["id"].ToString());
            }
            return p_dta_misSolicitudes;
        }

        /// <summary>
        /// Metodo que crear la OT a partir de una solicitud
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public string f_str_crearOT(string strJson)
        {
            string p_str_retorno = string.Empty;
            try 
            {
                JObject p_job_documento = JObject.Parse(strJson);
                doc_documento_ot p_obj_ot;
                // The created work order comes back through the out parameter, but only the
                // component's text reply is returned.
                p_str_retorno = t_i_ot.f_str_crearOT(p_job_documento, out p_obj_ot);
 
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                // A parse or creation failure is logged and becomes "error|" plus the localized
                // errorGuardar message, so callers detect failure by the "error|" prefix.
                p_str_retorno = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }

            return p_str_retorno;
        }

        /// <summary>
        /// Same flow as f_str_crearOT, for a request, with the same "error|" reply on failure.
        /// </summary>
        public string f_str_crearSOL(string strJson)
        {
            string p_str_retorno = string.Empty;
            try
            {
                JObject p_job_documento = JObject.Parse(strJson);
                doc_documento_solicitud p_obj_sol;
                p_str_retorno = t_i_solicitud.f_str_crearSolicitud(p_job_documento, out p_obj_sol);
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                p_str_retorno = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }

            return p_str_retorno;
        }

        
        /// <summary>
        /// Metodo que permite retornar los datos del solicitante 
        /// </summary>
        /// <param name="p_str_subtipo"></param>
        /// <returns></returns>
        public string f_str_obtenerDatosSolicitante(string p_str_subtipo)
        {
            // Requester data is returned only when the subtype is set to load the requester;
            // otherwise the result is an empty string. A non-numeric subtype makes int.Parse
            // throw, and nothing here catches it.
            if(t_i_subtipo.f_bol_cargarSolicitante(int.Parse(p_str_subtipo)))
            {
                // The JObject is returned as JSON text.
                return t_i_usuario.f_job_ObtenerDatosSolicitanteAutenticado().ToString();
            }
            return "";
        }

        /// <summary>
        /// Metodo que me permite retonar la fecha
        /// </summary>
        /// <param name="p_str_idPrioridad"></param>
        /// <param name="p_str_fecha"></param>
        /// <returns></returns>
        public string f_str_obtenerFechaLimite(string p_str_idPrioridad,string p_str_fecha)
        {
            DateTime p_dat_fecha = DateTime.Now;
            if(!string.IsNullOrEmpty(p_str_fecha))
            {
                // DateTime.Parse reads the text with the current culture's formats.
                p_dat_fecha = DateTime.Parse(p_str_fecha);
            }
            // Only the date part survives the yyyy-MM-dd format, so the time of day computed by
            // the component is dropped.
            return t_i_documentoServicio.f_dat_obtenerFechaLimite(int.Parse(p_str_idPrioridad), p_dat_fecha).ToString("yyyy-MM-dd");

        }

        public string f_str_obtenerSubtipoConfigurados(string p_str_tabla)
        {
            string p_str_retorno = "";
            // The profile's subtypes are fetched only when the profile has some configured for
            // this table; otherwise the reply is an empty string.
            if (t_i_documentoServicio.f_bol_subtipoconfigurdoXUsuario(f_int_obtenerPerfilUsuarioAutenticado(), p_str_tabla))
            {
                p_str_retorno = t_i_documentoServicio.f_str_obtenerSubtipoXPerfil(f_int_obtenerPerfilUsuarioAutenticado(), p_str_tabla);
            }

            return p_str_retorno;
        }
        /// <summary>
        /// Permite cambiar el estado de un documento
        /// </summary>
        /// <param name="p_str_json"></param>
        /// <param name="p_arr_archivos"></param>
        /// <returns></returns>
        public string f_str_cambiarEstadoDocumento(string p_str_json,HttpFileCollectionBase p_arr_archivos)
        {
            string p_str_val = "";
            string p_str_adjuntos = "";
            try
            {
                // The JSON carries id_documento, id_estado and optional correo, plus per-document
                // keys built from the id: for id_documento 17 they are "bus_motivo_17" and
                // "notas_17".
                JObject p_job_parametros = JObject.Parse(p_str_json);
                doc_documento p_obj_documento = new doc_documento(Convert.ToInt32(p_job_parametros["id_documento"]), -1);
                doc_estadoTipoDocumento p_obj_estado = new doc_estadoTipoDocumento(Convert.ToInt32(p_job_parametros["id_estado"]), -1);
                doc_motivoestado p_obj_motivo;

                JObject p_job_api = new JObject();
                JArray p_jar_documentos = new JArray();
                JObject p_job_documento = new JObject();
                // The API identifies the document as prefix-number, so prefix "OT" and number 25
                // give "OT-25".
                p_job_documento.Add("documento_samm", p_obj_documento.a_str_prefijo + "-" + p_obj_documento.a_int_documento_numero);
                p_job_documento.Add("documento_codigo", "");
                p_job_documento.Add("codigo_estado", p_obj_estado.a_str_estadoTipoDocumento_codigo);
                // The reason code is sent only when the bus_motivo key exists and is not empty.
                if (p_job_parametros["bus_motivo_" + p_job_parametros["id_documento"]] != null)
                {
                    if (!string.IsNullOrEmpty(p_job_parametros["bus_motivo_" + p_job_parametros["id_documento"]].ToString()))
                    {
                        p_obj_motivo = new doc_motivoestado(Convert.ToInt32(p_job_parametros["bus_motivo_" + p_job_parametros["id_documento"]]), -1);
                        p_job_documento.Add("motivoestado_codigo", p_obj_motivo.a_str_motivoestado_codigo);
                    }
                }
                
                // The notes key is read with no null check, so a missing notas_<id> throws and
                // ends up in the catch below.
                p_job_documento.Add("mensaje", p_job_parametros["notas_" + p_job_parametros["id_documento"]].ToString());
                if (p_job_parametros["correo"] != null && !string.IsNullOrEmpty(p_job_parametros["correo"].ToString()))
                {
                    p_job_documento.Add("email", p_job_parametros["correo"].ToString());
                }
                p_jar_documentos.Add(p_job_documento);
                p_job_api.Add("documentos", p_jar_documentos);
                // Posts {"documentos":[{...}]} to api/docs/confirma with the user's bearer token
                // and blocks until the reply text arrives.
                p_str_val = VUtilitarioWeb.f_str_EjecutarPeticionHTTP("api/docs/confirma", HttpMethod.Post, p_job_api, new AuthenticationHeaderValue("Bearer", f_str_obtenerTokenUsuario())).Result;

                JObject p_job_respuesta = JObject.Parse(p_str_val);
                // The reply must be JSON with a "respuesta" field; any value other than "200" is
                // returned as is, and no comment or attachment is stored.
                if (p_job_respuesta["respuesta"].ToString() == "200")
                {
                    p_str_adjuntos = fp_str_enviarAdjuntos(p_job_parametros["id_documento"].ToString(), p_job_parametros["notas_" + p_job_parametros["id_documento"]].ToString(), p_arr_archivos, p_obj_estado);
                    // The attachment responses replace the state-change response unless each file
                    // got a 200 answer, so an attachment failure is reported in place of the
                    // successful state change.
                    if (!string.IsNullOrEmpty(p_str_adjuntos)  & p_str_adjuntos.Split(new[] { "\"respuesta\":200" }, StringSplitOptions.None).Length - 1 < p_arr_archivos.Count)
                    {
                        // With three files and a combined reply that has "respuesta":200 only
                        // twice, 2 < 3, so the attachment replies are returned. With zero files,
                        // the attachment text is empty and the state-change reply is kept.
                        p_str_val = p_str_adjuntos;
                    }
                }
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                // The error text carries the whole exception as text after the "error|" prefix.
                p_str_val = "error|" + ex;
            }

            return p_str_val;
            
        }
        /// <summary>
        /// Metodo para guardar los adjuntos y los comentarios
        /// </summary>
        /// <param name="p_str_id"></param>
        /// <param name="p_str_descripcion"></param>
        /// <param name="p_arr_archivos"></param>
        /// <param name="p_obj_estado"></param>
        /// <returns></returns>
        private string fp_str_enviarAdjuntos(string p_str_id,string p_str_descripcion,HttpFileCollectionBase p_arr_archivos,doc_estadoTipoDocumento p_obj_estado)
        {
            // A closed, non-reminder comment is always stored here, even when there are no files,
            // and the notes serve as its text.
            doc_documentoComentario p_obj_comentario = new doc_documentoComentario(f_int_obtenerUsuarioAutenticado());
            p_obj_comentario.a_int_id_documento = Convert.ToInt32(p_str_id);
            p_obj_comentario.a_bol_cerrada = true;
            p_obj_comentario.a_bol_recordar = false;
            p_obj_comentario.a_dat_fechaOriginal = DateTime.Now;
            p_obj_comentario.a_dat_fechaOrden = DateTime.Now;
            p_obj_comentario.a_str_comentario = p_str_descripcion;
            p_obj_comentario.a_int_id_usuario = f_int_obtenerUsuarioAutenticado();
            p_obj_comentario.a_int_id_usuarioOriginal = f_int_obtenerUsuarioAutenticado();
            // The comment title is the localized state label, then "->", then the state name:
            // label L and state S give "L->S".
            p_obj_comentario.a_str_documentoComentario = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "estadoTipoDocumento") + "->" + p_obj_estado.a_str_estadoTipoDocumento;
            // When the notes are empty the title is used as the body, so the comment is never
            // blank.
            p_obj_comentario.a_str_comentario = string.IsNullOrEmpty(p_str_descripcion) ? p_obj_comentario.a_str_documentoComentario : p_str_descripcion;
            // This insert runs before the loop, which sends a_int_id as the id that every
            // attachment is filed under.
            p_obj_comentario.f_strInsertar(f_str_obtenerLicencia(), f_str_obtenerEmpresaActual(), null);

            string p_str_adjuntos = "";
            // Each file gets its own request with a one-element array, and the reply texts are
            // joined with no separator; that is why the caller counts occurrences of
            // "respuesta":200.
            for (int i = 0; i < p_arr_archivos.Count; ++i) 
            {
                JObject p_job_api = new JObject();
                JArray p_jar_documentos = new JArray();
                JObject p_job_documento = new JObject();
                p_job_documento.Add("id", p_obj_comentario.a_int_id.ToString());
                p_job_documento.Add("codigo", "");
                p_job_documento.Add("nombre", p_arr_archivos[i].FileName);
                p_job_documento.Add("descripcion", p_str_descripcion);
                // The whole upload stream is turned into base64 text in memory before sending.
                p_job_documento.Add("base64", VUtilitario.f_str_convertirStreamToBase64(p_arr_archivos[i].InputStream));
                p_jar_documentos.Add(p_job_documento);
                p_job_api.Add("doc_documentoComentario", p_jar_documentos);
                p_str_adjuntos += VUtilitarioWeb.f_str_EjecutarPeticionHTTP("api/util/adjunto", HttpMethod.Post, p_job_api, new AuthenticationHeaderValue("Bearer", f_str_obtenerTokenUsuario())).Result;
            }

            return p_str_adjuntos;
        }

        public JArray f_jar_cargarDatosSOL(JArray p_arr_campos, string p_str_idSol)
        {
            int p_int_idSol;
            // The array comes back untouched when the id is empty, "0" or non-numeric, or when no
            // active request matches.
            if (!string.IsNullOrEmpty(p_str_idSol) && p_str_idSol != "0" && int.TryParse(p_str_idSol, out p_int_idSol))
            {
                // Only a parsed integer reaches the filter text, so the id adds nothing but digits
                // to it.
                DataTable p_dtt_consulta = t_i_solicitud.f_dtt_consultarSolicitud("active=1 and id=" + p_int_idSol, "", "", f_str_obtenerEmpresaActual());
                if (p_dtt_consulta.Rows.Count > 0)
                {
                    string p_str_txt = string.Empty;
                    // Each element must be a JObject with an "id". JObject.Add throws if "Valor"
                    // or "ValorTexto" is already present, and nothing here catches that.
                    foreach (JObject p_job_datos in p_arr_campos)
                    {
                        p_job_datos.Add("Valor", p_dtt_consulta.Rows[0][f_str_obtenerCampoValido(p_job_datos["id"].ToString(), "doc_documento_solicitud", p_dtt_consulta.Columns)].ToString());
                        
                        
                        // A field id containing "id_" points to a related record, so its display
                        // text is also added as ValorTexto.
                        if (p_job_datos["id"].ToString().Contains("id_"))
                        {
                            p_str_txt = f_str_obtenerNombreColumnaForanea(p_job_datos["id"].ToString(), p_dtt_consulta.Columns);
                            p_job_datos.Add("ValorTexto", p_dtt_consulta.Rows[0][p_str_txt].ToString());
                        }
                    }

                }

            }

            return p_arr_campos;
        }

        /// <summary>
        /// Metodo que me retorna la columna valida
        /// </summary>
        /// <param name="p_str_campo"></param>
        /// <param name="p_str_tabla"></param>
        /// <param name="p_dco_Columnas"></param>
        /// <returns></returns>
        private string f_str_obtenerCampoValido(string p_str_campo, string p_str_tabla, DataColumnCollection p_dco_Columnas) 
        {
            // The table-prefixed name is preferred: field x becomes "doc_documento_solicitud_x"
            // when that column exists; otherwise the name is kept as given.
            if (p_dco_Columnas.IndexOf(p_str_tabla + "_" + p_str_campo) != -1)
            {
                p_str_campo = p_str_tabla + "_" + p_str_campo;
            }

            return p_str_campo;
        }

        private string f_str_obtenerNombreColumnaForanea(string p_str_campos, DataColumnCollection p_dco_Columnas)
        {
            string p_str_retorno = "";
            foreach (DataColumn p_dc_Columna in p_dco_Columnas)
            {
                // Every "id_" is removed from the field name, and the first column in table order
                // that contains the rest and has no "id_" of its own wins. For "id_abc", a column
                // "x_abc" matches; if nothing matches, the result is an empty string.
                if (p_dc_Columna.ColumnName.Contains(p_str_campos.Replace("id_", "")) && !p_dc_Columna.ColumnName.Contains("id_"))
                {
                    p_str_retorno = p_dc_Columna.ColumnName;
                    break;
                }
            }
            return p_str_retorno;

        }

        /// <summary>
        /// Metodo que me permite guardar un comentario
        /// </summary>
        /// <param name="p_str_json"></param>
        /// <returns></returns>
        public string f_str_guardarComentario(string p_str_json)
        {
            // The JSON text goes to the comment component unchanged, and its reply is returned as
            // is.
            return t_i_comentario.f_str_crearComentario(p_str_json);
        }
    }
}
