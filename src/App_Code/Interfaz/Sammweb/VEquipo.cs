using System;
using System.Data;
using samcore;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    /// <summary>
    /// Serves equipment lookups for the authenticated user, company and licence; every query goes
    /// through the equipment object built in the constructor.
    /// </summary>
    public class VEquipo:Seguridad.VAutenticacion,VIEquipo
    {
        private IEquipo t_obj_consulta;
        private Anexos.VIArchivos t_obj_archivos;

        public VEquipo() 
        {
            
            t_obj_archivos = new Anexos.VArchivos();
            // The equipment object is bound to the user, company and licence read at construction,
            // so one instance should not be reused across sessions.
            t_obj_consulta= FabricaEquipo.f_str_CrearEquipo(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
        }


        /// <summary>
        /// Metodo que devuelve la id de un equipo en particular
        /// </summary>
        /// <param name="p_str_equipoCodigo"></param>
        /// <returns></returns>
        public int f_int_obtenerIdentificadorEquipo(string p_str_equipoCodigo)
        {
            // Returns -1 when no row matches or when the query throws, so callers must treat -1 as
            // "not found".
            int p_int_retorno = -1;
            try
            {
                DataTable p_dtt_equipo = new DataTable();
                // Single quotes are doubled so a code such as O'Neil stays inside the SQL literal;
                // a null code becomes an empty string and searches for equipo_codigo=''.
                p_dtt_equipo = t_obj_consulta.f_dta_ConsultarEquipo("equipo_codigo='" + (p_str_equipoCodigo ?? "").Replace("'", "''") + "'", "", "id", "");

                //Valida si se encontro la el equipo
                if (p_dtt_equipo.Rows.Count > 0)
                {
                    // Only the first matching row is used if several equipment share a code.
                    p_int_retorno = int.Parse(p_dtt_equipo.Rows[0]["id"].ToString());
                }
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
            }
            return p_int_retorno;
        }

        /// <summary>
        /// Permite consultar los datos del equipo
        /// </summary>
        /// <param name="filtro"></param>
        /// <param name="campo"></param>
        /// <returns></returns>
        private DataTable f_dtt_consultarEquipo(string filtro, string campo,string p_str_Base64)
        {
            // On failure the empty table built here is returned, so callers get zero rows instead
            // of an exception.
            DataTable dtt_consultar = new DataTable();
            try
            {
                dtt_consultar = t_obj_consulta.f_dta_ConsultarEquipo(filtro, "", campo, "");
                // A null image string also enters this branch, since only the empty string is
                // excluded.
                if (p_str_Base64 != "")
                {
                    // Writes into the first row, so a query returning no rows throws here; the
                    // error is logged and the empty table is kept.
                    dtt_consultar.Rows[0]["imagen"] = p_str_Base64;
                }
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
            }
            return dtt_consultar;
        }
        /// <summary>
        /// Metodo que permite cosultar los equipos por palabras claves
        /// </summary>
        /// <param name="palabraClave"></param>
        /// <param name="porComponente"></param>
        /// <returns></returns>
        public DataTable f_dtt_consultarEquipo(string palabraClave, string porComponente)
        {
            DataTable dtt_consultar = new DataTable();
            try
            {
                string filtroComponente = "";
                // Any value other than "1", "true", "0" or "false" adds no component filter and
                // searches all equipment.
                if (porComponente == "1" || porComponente == "true")
                {
                    // The LIKE conditions below are grouped in parentheses so this condition
                    // applies to every kind of match.
                    filtroComponente = " id_equipo > 0 and ";
                }
                else if(porComponente == "0" || porComponente == "false")
                {
                    filtroComponente = " id_equipo = 0 and ";
                }

                // Quotes are doubled before being embedded in the LIKE patterns; % and _ in the
                // keyword still act as wildcards.
                string palabraSegura = (palabraClave ?? "").Replace("'", "''");
                string filtro = filtroComponente + " (equipo like '%" + palabraSegura + "%' or equipo_codigo like '%" + palabraSegura + "%' or equipo_serial like '%" + palabraSegura + "%')";
                string campo = "id, equipo";
                dtt_consultar = f_dtt_consultarEquipo(filtro, campo, "");

            }
            catch (Exception ex)
            {
                s_registrarError(ex);
            }
            return dtt_consultar;
        }

        /// <summary>
        /// Permite obtener los datos basicos del equipo
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable f_dtt_obtenerCabeceraEquipo(string id)
        {
            DataTable dtt_consultar = new DataTable();
            try
            {
                // Parsing to int keeps the id out of the SQL as raw text; a non-numeric id throws
                // and returns an empty table.
                string filtro = "id =" + int.Parse(id);
                // The constant '' imagen column reserves a slot that the base64 image fills in
                // afterwards.
                string campo = "id, equipo as nombre, equipo_codigo as codigo,ter_tercero_telefono telefono, ubicacion as direccion, nombreContacto as contacto, equ_estadoEquipo_estadoEquipo estado, equ_estadoEquipo_activo estadoActivo,ter_sucursal_sucursal sucursal,id_tercero,'' imagen";
                // The image is read before the header query; an empty result leaves the imagen
                // column as ''.
                string base64 = t_obj_archivos.f_str_ObtenerArchivo(int.Parse(id), "equ_equipo");
                dtt_consultar = f_dtt_consultarEquipo(filtro, campo, base64);
            
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
            }
            return dtt_consultar;
        }

        /// <summary>
        /// Permite obtener la informacion adicional basica del equipo
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable f_dtt_obtenerInformacionBasica(string id)
        {
            DataTable dtt_consultar = new DataTable();
            try
            {
                dtt_consultar = t_obj_consulta.f_dtt_ConsultarInfoBasicaEquipo(int.Parse(id));
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
            }
            return dtt_consultar;
        }
        /// <summary>
        /// Permite obtener los datos de los componentes del equipo
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable f_dtt_obtenerInfoComponente(string id)
        {
            DataTable dtt_consultar = new DataTable();
            try
            {
                dtt_consultar = t_obj_consulta.f_dtt_datosComponentesEquipo(Convert.ToInt32(id));
                
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
            }
            return dtt_consultar;
        }


        /// <summary>
        /// Metodo que me retorna los planes de mantenimiento asociado a un equipo
        /// </summary>
        /// <param name="p_int_idEquipo"></param>
        /// <returns></returns>
        public DataTable f_dtt_planesMttoEquipo(int p_int_idEquipo)
        {
            DataTable p_dta_consulta = new DataTable();
            try
            {
                p_dta_consulta = t_obj_consulta.f_dtt_planesMttoEquipo(p_int_idEquipo);
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
            }
            return p_dta_consulta;
        }
    }
}
