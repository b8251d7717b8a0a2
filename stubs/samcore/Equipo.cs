// Stand-in for the maker's samcore equipment and file types, written from the callers in src/.
// Not the maker's code.
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace samcore
{
    public interface IEquipo
    {
        DataTable f_dta_ConsultarEquipo(string p_str_filtro, string p_str_orden, string p_str_campos, string p_str_eid);
        DataTable f_dtt_ConsultarInfoBasicaEquipo(int p_int_equipo);
        DataTable f_dtt_datosComponentesEquipo(int p_int_equipo);
        DataTable f_dtt_planesMttoEquipo(int p_int_equipo);
    }

    public class FabricaEquipo
    {
        public static IEquipo f_str_CrearEquipo(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Equipo();
        }
    }

    /// <summary>
    /// Equipos (vista equ_equipo_consulta), sus componentes y planes de mantenimiento.
    /// </summary>
    public class Equipo : IEquipo
    {
        public DataTable f_dta_ConsultarEquipo(string p_str_filtro, string p_str_orden, string p_str_campos, string p_str_eid)
        {
            string l_str_filtro = "active=1" + (string.IsNullOrEmpty(p_str_filtro) ? "" : " and (" + p_str_filtro + ")");
            return BaseDatos.f_dtt_consultarTabla("equ_equipo_consulta", l_str_filtro, p_str_campos, p_str_orden);
        }

        /// <summary>
        /// Datos basicos del equipo como filas campo / valor.
        /// </summary>
        public DataTable f_dtt_ConsultarInfoBasicaEquipo(int p_int_equipo)
        {
            return BaseDatos.f_dtt_consultar("select campo, valor from ("
                + " select 1 as o, 'codigo' as campo, e.codigo as valor from equ_equipo e where e.id=@p0"
                + " union all select 2, 'serial', e.serial from equ_equipo e where e.id=@p0"
                + " union all select 3, 'catalogo', c.catalogoEquipo from equ_equipo e join equ_catalogoEquipo c on c.id = e.id_catalogoEquipo where e.id=@p0"
                + " union all select 4, 'marca', e.marca from equ_equipo e where e.id=@p0"
                + " union all select 5, 'modelo', e.modelo from equ_equipo e where e.id=@p0"
                + " union all select 6, 'fechaInstalacion', e.fechaInstalacion from equ_equipo e where e.id=@p0"
                + " union all select 7, 'cliente', t.tercero from equ_equipo e join ter_tercero t on t.id = e.id_tercero where e.id=@p0"
                + ") order by o", p_int_equipo);
        }

        /// <summary>
        /// Datos de cada componente del equipo: una seccion por componente.
        /// </summary>
        public DataTable f_dtt_datosComponentesEquipo(int p_int_equipo)
        {
            return BaseDatos.f_dtt_consultar("select seccion, campo, valor, ordenSeccion from ("
                + " select e.equipo as seccion, 'codigo' as campo, e.codigo as valor, e.id as ordenSeccion, 1 as o from equ_equipo e where e.id_equipo=@p0 and e.id_equipo > 0 and e.active=1"
                + " union all select e.equipo, 'serial', e.serial, e.id, 2 from equ_equipo e where e.id_equipo=@p0 and e.id_equipo > 0 and e.active=1"
                + " union all select e.equipo, 'marca', e.marca, e.id, 3 from equ_equipo e where e.id_equipo=@p0 and e.id_equipo > 0 and e.active=1"
                + " union all select e.equipo, 'modelo', e.modelo, e.id, 4 from equ_equipo e where e.id_equipo=@p0 and e.id_equipo > 0 and e.active=1"
                + ") order by ordenSeccion, o", p_int_equipo);
        }

        public DataTable f_dtt_planesMttoEquipo(int p_int_equipo)
        {
            return BaseDatos.f_dtt_consultar("select id, planMantenimiento, frecuenciaDias, ultimaEjecucion, date(ultimaEjecucion, '+' || frecuenciaDias || ' days') as proximaEjecucion"
                + " from equ_planMantenimiento where id_equipo=@p0 and active=1 order by id", p_int_equipo);
        }
    }

    public interface IArchivo
    {
        DataTable f_dtt_obtenerArchivoBase64(string p_str_ruta, string p_str_tabla, int p_int_registro, bool p_bol_principal);
    }

    public class FabricaArchivo : IArchivo
    {
        public static IArchivo f_obj_obtenerArchivo()
        {
            return new FabricaArchivo();
        }

        public static Utilitario.Archivo.ITipoArchivo f_obj_obtenerTipoArchivo(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Utilitario.Archivo.TipoArchivo();
        }

        /// <summary>
        /// El primer archivo de la carpeta (separadores \) en base64, columna archivo; sin archivo,
        /// ninguna fila.
        /// </summary>
        public DataTable f_dtt_obtenerArchivoBase64(string p_str_ruta, string p_str_tabla, int p_int_registro, bool p_bol_principal)
        {
            DataTable l_dtt = new DataTable();
            l_dtt.Columns.Add("archivo", typeof(string));
            string l_str_ruta = p_str_ruta.Replace('\\', '/');
            if (Directory.Exists(l_str_ruta))
            {
                string l_str_archivo = Directory.GetFiles(l_str_ruta).OrderBy(f => f).FirstOrDefault();
                if (l_str_archivo != null)
                {
                    l_dtt.Rows.Add(Convert.ToBase64String(File.ReadAllBytes(l_str_archivo)));
                }
            }
            return l_dtt;
        }
    }
}
