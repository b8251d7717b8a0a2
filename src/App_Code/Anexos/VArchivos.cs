/*
 * Looks up the main file stored for one record of a table and returns it as base64 text. The path
 * archivos\<tabla>\<registro>\principal\ is appended to the physical site root read from
 * configuration and handed to the archive component from FabricaArchivo, together with the table
 * and record. The first row's "archivo" value is the result. Any exception is logged through the
 * inherited s_registrarError and yields an empty string.
 */
using System;
using System.Data;
using System.Configuration;
using samcore;

namespace Sammmvc.App_Code.Anexos
{
    public class VArchivos : Seguridad.VAutenticacion,VIArchivos
    {
        /// <summary>
        /// Read once per instance from the "sitioFisico" app setting and joined to the relative
        /// path with no separator, so the setting has to end with one.
        /// </summary>
        private string t_str_rutaFisica = ConfigurationManager.AppSettings["sitioFisico"];

        /// <summary>
        /// Mwtodo para obtener el archivo en base64 de un activo del sistema
        /// </summary>
        /// <param name="p_int_registro"></param>
        /// <param name="p_str_tabla"></param>
        /// <returns></returns>
        public string f_str_ObtenerArchivo(int p_int_registro, string p_str_tabla)
        {
            string pat_str_origenArchivo = "";
            try
            {
                // For table "equ_equipo" and record 15 this builds
                // "archivos\equ_equipo\15\principal\".
                pat_str_origenArchivo = pat_str_origenArchivo + "archivos\\" + p_str_tabla + "\\" + p_int_registro + "\\principal\\";
                IArchivo obj_interfazArchivo = FabricaArchivo.f_obj_obtenerArchivo();
                DataTable dtt_datosAdjuntos = obj_interfazArchivo.f_dtt_obtenerArchivoBase64(t_str_rutaFisica + pat_str_origenArchivo, p_str_tabla, p_int_registro, true);

                if (dtt_datosAdjuntos.Rows.Count > 0)
                {
                    if (dtt_datosAdjuntos.Rows[0]["archivo"].GetType().ToString() == "System.DBNull")
                    {
                        // A database null gives a null result; no rows gives an empty string.
                        pat_str_origenArchivo = null;
                    }
                    else
                    {
                        // The cell value as text is the base64 content handed back to callers such
                        // as VEquipo.
                        pat_str_origenArchivo = dtt_datosAdjuntos.Rows[0]["archivo"].ToString();
                    }
                }
                else
                {
                    pat_str_origenArchivo = "";
                }
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                // A failure gives the same empty string as a missing row, so callers can't tell
                // the two apart.
                pat_str_origenArchivo = "";
            }
            return pat_str_origenArchivo;
        }


    }
}
