/*
 * Contract that VServicio implements for service documents: creating requests and work orders from
 * JSON text, requester and deadline lookups, configured subtypes, state changes with uploaded
 * files, loading request fields and saving comments.
 */
using System.Data;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    public interface VIServicio
    {
        string f_str_crearSOL(string strJson);
        string f_str_crearOT(string strJson);
        string f_str_obtenerDatosSolicitante(string p_str_subtipo);
        /// <summary>
        /// VServicio uses the current time when the date is empty and returns the deadline as
        /// yyyy-MM-dd text.
        /// </summary>
        string f_str_obtenerFechaLimite(string p_str_idPrioridad, string p_str_fecha);
        string f_str_obtenerSubtipoConfigurados(string p_str_tabla);

        DataTable f_dtt_obtenerMisSolicitudes();

        /// <summary>
        /// Metodo que me permite cambiar el estado de un documento
        /// </summary>
        /// <param name="p_str_json"></param>
        /// <param name="p_arr_archivos"></param>
        /// <returns></returns>
        string f_str_cambiarEstadoDocumento(string p_str_json,HttpFileCollectionBase p_arr_archivos);

        JArray f_jar_cargarDatosSOL(JArray p_arr_campos, string p_str_idSol);

        string f_str_guardarComentario(string p_str_json);
    }
}
