/*
 * Contract for integration setup: reads a system's integration points as a DataSet, creates
 * systems, points, fields and states from JSON text, deletes each of them by id, and lists systems
 * by filter, field list and order.
 */
using System.Data;

namespace Sammmvc.App_Code.Sincronizador
{
    public interface VISincronizador
    {
        DataSet f_dts_obtenerPuntosIntegracion(int p_int_idsistema);
        string f_str_crearSistemaIntegracion(string p_str_json);
        string f_str_crearPuntoIntegracion(string p_str_json);
        string f_str_crearCampoIntegracion(string p_str_json);
        string f_str_crearEstadoIntegracion(string p_str_json);
        string f_str_eliminarSistemaIntegracion(int p_int_idSistema);
        string f_str_eliminarPuntoIntegracion(int p_int_idPunto);
        string f_str_eliminarCampoIntegracion(int p_int_idCampo);
        string f_str_eliminarEstadoIntegracion(int p_int_idEstado);
        DataTable f_dtt_obtenerSistemas(string p_str_filtro, string p_str_campo, string p_str_orden);

    }
}
