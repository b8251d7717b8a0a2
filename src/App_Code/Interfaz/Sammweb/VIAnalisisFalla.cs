using System.Data;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    /// <summary>
    /// Contract for equipment failure analysis: query by equipment catalogue and create, update or
    /// delete analyses and failure modes.
    /// </summary>
    public interface VIAnalisisFalla
    {
        /// <summary>
        /// Metodo que obtiene la tabla de analisis de falla del equipo
        /// </summary>
        /// <param name="p_int_idCatalogoEquipo"></param>
        DataSet f_dts_obtenerAnalisisFalla(int p_int_idCatalogoEquipo);
        /// <summary>
        /// Metodo que crea un analisis de falla de un equipo
        /// </summary>
        /// <param name="p_str_json"></param>
        string f_str_crearAnalisisFalla(string p_str_json);
        /// <summary>
        /// Metodo que actualiza un analisis de falla de un equipo
        /// </summary>
        /// <param name="p_str_json"></param>
        string f_str_actualizarAnalisisFalla(string p_str_json);
        /// <summary>
        /// Metodo que elimina un analisis de falla
        /// </summary>
        /// <param name="p_int_idAnalisisFalla"></param>
        string f_str_eliminarAnalisisFalla(int p_int_idAnalisisFalla);
        /// <summary>
        /// Metodo que crea un modo de falla
        /// </summary>
        /// <param name="p_str_json"></param>
        string f_str_crearFalla(string p_str_json);
    }
}
