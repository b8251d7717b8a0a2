using System.Data;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    /// <summary>
    /// Contract for equipment search and detail queries; the string ids are parsed to integers by
    /// the implementation.
    /// </summary>
    public interface VIEquipo
    {
        /// <summary>
        /// Permite obtener la id del equipo atraves del codigo del equipo
        /// </summary>
        /// <param name="p_str_equipoCodigo"></param>
        /// <returns></returns>
        int f_int_obtenerIdentificadorEquipo(string p_str_equipoCodigo);

        /// <summary>
        /// porComponente accepts "1"/"true" or "0"/"false"; any other value applies no component
        /// filter.
        /// </summary>
        DataTable f_dtt_consultarEquipo(string palabraClave, string porComponente);

        DataTable f_dtt_obtenerCabeceraEquipo(string id);

        DataTable f_dtt_obtenerInformacionBasica(string id);

        DataTable f_dtt_obtenerInfoComponente(string id);

        /// <summary>
        /// Metodo que me retorna los planes de mantenimiento asociado a un equipo
        /// </summary>
        /// <param name="idEquipo"></param>
        /// <returns></returns>
        DataTable f_dtt_planesMttoEquipo(int idEquipo);

    }
}
