using Newtonsoft.Json.Linq;
using System.Data;

namespace Sammmvc.App_Code.Maestros
{
    /// <summary>
    /// Contract for reading and maintaining master tables.
    /// </summary>
    public interface VIMaestros
    {
        /// <summary>
        /// Metodo que me retorna un datttable de los maestros
        /// </summary>
        /// <returns></returns>
        DataTable f_dtt_consultarMaestros();

        /// <summary>
        /// Metodo que me retorna los datos de la tabla maestro
        /// </summary>
        /// <param name="p_str_tabla"></param>
        /// <returns></returns>
        DataTable f_dtt_consultarRegistrosMaestros(string p_str_tabla);

        /// <summary>
        /// Metodo que me retornajobject de un maestro
        /// </summary>
        /// <param name="p_job_Registro"></param>
        /// <returns></returns>
        JObject f_job_GuardarRegistro(JObject p_job_Registro);

        /// <summary>
        /// Metodo que me retorna un jobject si se elimino el registro
        /// </summary>
        /// <param name="p_str_tabla"></param>
        /// <param name="p_str_id"></param>
        /// <returns></returns>
        JObject f_job_EliminarRegistro(string p_str_tabla, string p_str_id);

        /// <summary>
        /// Metodo que me retorna los datos de una tabla maestro de filtrado
        /// </summary>
        /// <param name="p_str_tabla"></param>
        /// <param name="p_str_filtro"></param>
        /// <returns></returns>
        DataTable f_dtt_consultarRegistrosMaestros(string p_str_tabla,string p_str_filtro);
    }
}
