using Newtonsoft.Json.Linq;
using samcore;
using System;
using System.Data;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    /// <summary>
    /// Clase que permite administrar el analisis de falla de un equipo dependiendo de su ubicación
    /// </summary>
    public class VAnalisisFalla : Seguridad.VAutenticacion,VIAnalisisFalla
    {
        private samcore.IAnalisisFalla m_i_analisisFalla;
        private samcore.IFalla m_i_falla;
        public VAnalisisFalla()
        {
            m_i_analisisFalla = FabricaFalla.obtenerAnalisisFalla(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            m_i_falla = FabricaFalla.obtenerFalla(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
        }
        
        /// <summary>
        /// Groups the equipment's failure analyses by failure: table "Fallas" lists each failure
        /// once, and each failure also gets its own table, named after it, holding its analyses.
        /// </summary>
        public DataSet f_dts_obtenerAnalisisFalla(int p_int_idCatalogoEquipo)
        {
            DataSet t_dts_return = new DataSet();
            DataTable t_dtt_falla = new DataTable("Fallas");
            t_dtt_falla.Columns.Add("id");
            t_dtt_falla.Columns.Add("falla");
            // A copy is added so the "Fallas" table inside the DataSet is looked up by name from
            // here on, not through the local variable.
            t_dts_return.Tables.Add(t_dtt_falla.Copy());
            DataTable t_dtt_analisisFalla = new DataTable();
            t_dtt_analisisFalla.Columns.Add("id");
            t_dtt_analisisFalla.Columns.Add("causa");
            t_dtt_analisisFalla.Columns.Add("efecto");
            t_dtt_analisisFalla.Columns.Add("solucion");
            t_dtt_analisisFalla.Columns.Add("id_falla");
            DataRow t_dtr, t_dtrFalla;
            foreach (DataRow dtr in m_i_analisisFalla.f_dtt_obtenerAnalisisFalla(p_int_idCatalogoEquipo).Rows)
            {
                // A failure's table is created the first time its name appears. Two failures with
                // the same name share one table and one "Fallas" row.
                if (t_dts_return.Tables[dtr["falla"].ToString()] == null)
                {
                    t_dtrFalla = t_dts_return.Tables["Fallas"].NewRow();
                    t_dtrFalla["id"] = dtr["id_falla"];
                    t_dtrFalla["falla"] = dtr["falla"];
                    t_dts_return.Tables["Fallas"].Rows.Add(t_dtrFalla);
                    // The template is renamed, then copied, so each failure gets its own empty
                    // table with the five analysis columns.
                    t_dtt_analisisFalla.TableName = dtr["falla"].ToString();
                    t_dts_return.Tables.Add(t_dtt_analisisFalla.Copy());
                }
                t_dtr = t_dts_return.Tables[dtr["falla"].ToString()].NewRow();
                t_dtr["id"] = dtr["id"];
                t_dtr["causa"] = dtr["causa"];
                t_dtr["efecto"] = dtr["efecto"];
                t_dtr["solucion"] = dtr["solucion"];
                t_dtr["id_falla"] = dtr["id_falla"];
                t_dts_return.Tables[dtr["falla"].ToString()].Rows.Add(t_dtr);

            }
            return t_dts_return;
        }

        /// <summary>
        /// Método para crear un analisis de falla
        /// </summary>
        /// <param name="p_str_json">json con la información para crear un análisis de falla</param>
        /// <returns>string con la respuesta para saber si creó y la id del analisis de falla</returns>
        public string f_str_crearAnalisisFalla(string p_str_json)
        {
            string t_str_return;
            try
            {

                JObject t_job_analisisFalla = JObject.Parse(p_str_json);
                capadatos.samm_datos.equ_analisisFalla t_entidad_analisisFalla;
                // Any error, including JSON that does not parse, is logged and turned into an
                // "error|" string for the caller.
                t_str_return = m_i_analisisFalla.f_str_crearAnalisisFalla(t_job_analisisFalla,out t_entidad_analisisFalla);

            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                t_str_return = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }
            return t_str_return;
        }


        /// <summary>
        /// Método para actualizar el analisis de falla
        /// </summary>
        /// <param name="p_str_json">json con la información que se actualizará en el analisis de falla</param>
        /// <returns>string con la respuesta para saber si actualizo y la id del analisis de falla</returns>
        public string f_str_actualizarAnalisisFalla(string p_str_json)
        {
            string t_str_return;
            try
            {

                JObject t_job_analisisFalla = JObject.Parse(p_str_json);
                capadatos.samm_datos.equ_analisisFalla t_entidad_analisisFalla;
                t_str_return = m_i_analisisFalla.f_str_actualizarAnalisisFalla(t_job_analisisFalla, out t_entidad_analisisFalla);

            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                t_str_return = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }
            return t_str_return;
        }
        
        /// <summary>
        /// Método para eliminar el analisis de falla
        /// </summary>
        /// <param name="p_int_idAnalisisFalla">id del analisis de falla a eliminar</param>
        /// <returns>string con la respuesta para saber si eliminó</returns>
        public string f_str_eliminarAnalisisFalla(int p_int_idAnalisisFalla)
        {
            string t_str_return;
            try
            {
                // The returned flag is not used; the out message is the reply.
                m_i_analisisFalla.f_bol_eliminarAnalisisFalla(p_int_idAnalisisFalla,out t_str_return);
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                t_str_return = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }
            return t_str_return;
        }
        
        /// <summary>
        /// Método para crear una falla
        /// </summary>
        /// <param name="p_str_json">json con la información para crear una falla</param>
        /// <returns>string con la respuesta para saber si creó y la id del analisis de falla</returns>
        public string f_str_crearFalla(string p_str_json)
        {
            string t_str_return;
            try
            {

                JObject t_job_falla = JObject.Parse(p_str_json);
                capadatos.samm_datos.equ_falla t_entidad_falla;
                t_str_return = m_i_falla.f_str_crearFalla(t_job_falla, out t_entidad_falla);

            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                t_str_return = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }
            return t_str_return;
        }
    }
}
