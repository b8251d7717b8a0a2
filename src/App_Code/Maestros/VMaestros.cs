using Newtonsoft.Json.Linq;
using System;
using System.Data;

namespace Sammmvc.App_Code.Maestros
{
    /// <summary>
    /// Lists and edits the reference tables "gen_tipoarchivo" and "doc_tipopendiente"; any other
    /// table name does nothing here.
    /// </summary>
    public class VMaestros : Seguridad.VAutenticacion, VIMaestros
    {
        private samcore.ConsultaBD t_conBD;
        private samcore.Utilitario.Documento.ITipoPendiente t_i_pendiente;
        private samcore.Utilitario.Archivo.ITipoArchivo t_i_archivo;
        
        /// <summary>
        /// Edit and delete link templates placed in each row; {0} takes the row id and, for delete,
        /// {1} takes the table name.
        /// </summary>
        private string t_str_editar = "<a class=\" waves-effect waves-light\" id=\"btnEditarMaestro\" onclick=\"s_editarMaestro({0});\" title=\"" + VUtilitario.f_str_obtenerRecurso("res_etiquetas_mvc", "editar") +"\"> <i class=\"material-icons\">edit</i></a> ";
        private string t_str_eliminar = "<a class=\" waves-effect waves-light\" id=\"btneliminarMaestro\" onclick=\"s_eliminarMaestro('{0}','{1}');\" title=\"" + VUtilitario.f_str_obtenerRecurso("res_etiquetas_mvc", "eliminar") +"\"><i class=\"material-icons\">delete</i></a>";
        public VMaestros()
        {
            t_conBD = new samcore.ConsultaBD();
        }

        /// <summary>
        /// Metodo que consulta todos los maestros con su url configurada en samm_parametro segun el tipo
        /// </summary>
        /// <returns>DataTable con los datos de mestros  consultados</returns>
        public DataTable f_dtt_consultarMaestros()
        {
            return t_conBD.f_dtt_consultaMaestros();
        }

        /// <summary>
        /// Método que se encarga de obtener los datos que contiene la tabla del maestro
        /// </summary>
        /// <param name="p_str_tabla">nombre de la tabla del maestro</param>
        /// <param name="p_str_filtro">filtro en caso que se requieran parametrizar los datos recibidos</param>
        /// <returns>DataTable que contiene informacion de los datos del maestro</returns>
        public DataTable f_dtt_consultarRegistrosMaestros(string p_str_tabla, string p_str_filtro)
        {
            // Starts empty so that a null or empty table name, or a caught error, returns a table
            // with no columns instead of null.
            DataTable t_dtt_datosMaestros = new DataTable();
            try
            {
                if (!string.IsNullOrEmpty(p_str_tabla))
                {
                    // Table names match without regard to case, so "GEN_TipoArchivo" picks the
                    // same branch as "gen_tipoarchivo".
                    switch (p_str_tabla.ToLower())
                    {
                        case "gen_tipoarchivo":
                            // The factory gets the current client, company and license on every
                            // call, so each request works against the caller's own data.
                            t_i_archivo = samcore.FabricaArchivo.f_obj_obtenerTipoArchivo(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
                            t_dtt_datosMaestros = t_i_archivo.f_dtt_consularTipoArchivo(p_str_filtro, "");
                            break;
                        case "doc_tipopendiente":
                            t_i_pendiente = samcore.Utilitario.Documento.FabricaTipoPendiente.f_obj_obtenerTipoPendiente(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
                            t_dtt_datosMaestros = t_i_pendiente.f_dtt_consularTipoPendiente(p_str_filtro, "");
                            break;
                        default:
                            break;
                    }
                    // The two link columns are moved to positions 0 and 1 so the grid shows the
                    // actions before the data columns.
                    t_dtt_datosMaestros.Columns.Add("ColumnEdit");
                    t_dtt_datosMaestros.Columns["ColumnEdit"].SetOrdinal(0);
                    t_dtt_datosMaestros.Columns.Add("ColumnDelete");
                    t_dtt_datosMaestros.Columns["ColumnDelete"].SetOrdinal(1);
                    // Each row must have an "id" column; an unknown table name leaves the table
                    // without one, and the error is only logged by the catch below.
                    foreach (DataRow drr in t_dtt_datosMaestros.Rows)
                    {
                        // The table name goes into the delete link so the delete call can choose
                        // the same branch again.
                        drr["ColumnDelete"] = String.Format(t_str_eliminar, drr["id"].ToString(), p_str_tabla);
                        drr["ColumnEdit"] = String.Format(t_str_editar, drr["id"].ToString());
                    }

                }
            }
            catch (Exception e)
            {
                s_registrarError(e);
            }
            return t_dtt_datosMaestros;
        }
        
        /// <summary>
        /// Método que se encarga de obtener los datos que contiene la tabla del maestro
        /// </summary>
        /// <param name="p_str_tabla">nombre de la tabla del maestro</param>
        /// <returns>DataTable que contiene informacion de los datos del maestro</returns>
        public DataTable f_dtt_consultarRegistrosMaestros(string p_str_tabla)
        {
            return f_dtt_consultarRegistrosMaestros(p_str_tabla, string.Empty);
        }

        /// <summary>
        /// Elimina el registro de la tabla
        /// </summary>
        /// <param name="p_str_tabla">tabla a la cual se le va a eliminar el registro</param>
        /// <param name="p_str_id">id del registro a eliminar</param>
        /// <returns>entidad con respuesta indicando el estado de la operación</returns>
        public JObject f_job_EliminarRegistro(string p_str_tabla, string p_str_id)
        {
            JObject t_job_respuesta = null;
            try
            {
                // A null table name or a non-numeric id throws here and comes back as an error
                // response; an unknown table returns null.
                switch (p_str_tabla.ToLower())
                {
                    case "gen_tipoarchivo":
                        t_i_archivo = samcore.FabricaArchivo.f_obj_obtenerTipoArchivo(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
                        t_job_respuesta = t_i_archivo.f_obj_eliminarTipoArchivo(Convert.ToInt32(p_str_id));
                        break;
                    case "doc_tipopendiente":
                        t_i_pendiente = samcore.Utilitario.Documento.FabricaTipoPendiente.f_obj_obtenerTipoPendiente(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
                        t_job_respuesta = t_i_pendiente.f_obj_eliminarTipoPendiente(Convert.ToInt32(p_str_id));
                        break;
                    default:
                        break;
                }

            }
            catch (Exception e)
            {
                s_registrarError(e);
                // On failure the caller gets the exception message and stack trace inside the
                // response object.
                t_job_respuesta = samcore.Miscelanea.f_job_generarRespuesta(0, "", e.Message, e.StackTrace);

            }
            return t_job_respuesta;
        }

        /// <summary>
        /// Guarda registro en la tabla dependiendo del tipo de maestro
        /// </summary>
        /// <param name="p_job_Registro">objeto con información del registro a guardar</param>
        /// <returns>JObject con la respuesta de la accion si es que guardo o presentó algún error</returns>
        public JObject f_job_GuardarRegistro(Newtonsoft.Json.Linq.JObject p_job_Registro)
        {
            JObject t_job_respuesta = null;
            try
            {
                // The target table comes from the "a_str_tabla" field; the whole record is then
                // passed on as JSON text.
                switch (p_job_Registro["a_str_tabla"].ToString().ToLower())
                {
                    case "gen_tipoarchivo":
                        t_i_archivo = samcore.FabricaArchivo.f_obj_obtenerTipoArchivo(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
                        t_job_respuesta = t_i_archivo.f_obj_crearTipoArchivo(p_job_Registro.ToString());
                        break;
                    case "doc_tipopendiente":
                        t_i_pendiente = samcore.Utilitario.Documento.FabricaTipoPendiente.f_obj_obtenerTipoPendiente(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
                        t_job_respuesta = t_i_pendiente.f_obj_crearTipoPendiente(p_job_Registro.ToString());
                        break;
                    default:
                        break;

                }

            }
            catch (Exception e)
            {
                s_registrarError(e);
                t_job_respuesta = samcore.Miscelanea.f_job_generarRespuesta(0, "", e.Message, e.StackTrace);

            }
            return t_job_respuesta;
        }
    }
}
