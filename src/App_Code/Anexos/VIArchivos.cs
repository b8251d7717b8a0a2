using samcore;

namespace Sammmvc.App_Code.Anexos
{
    /// <summary>
    /// Contract for fetching an entity's main file as base64.
    /// </summary>
    public interface VIArchivos
    {
        /// <summary>
        /// Metodo para obtener el archivo en base64 de un activo del sistema
        /// </summary>
        /// <param name="p_int_registro"></param>
        /// <param name="p_str_tabla"></param>
        /// <returns></returns>
        string f_str_ObtenerArchivo(int p_int_registro, string p_str_tabla);
    }
}
