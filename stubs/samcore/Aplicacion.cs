// Stand-in for the maker's samcore application helpers (resource texts, general parameters,
// versions, table queries), written from the callers in src/. Not the maker's code.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace samcore
{
    /// <summary>
    /// Textos de recursos (archivo recursos.txt: archivo|clave|texto), parametros y version.
    /// </summary>
    public class Aplicacion
    {
        private static Dictionary<string, string> t_dic_recursos;

        private static Dictionary<string, string> fp_dic_recursos()
        {
            if (t_dic_recursos == null)
            {
                Dictionary<string, string> l_dic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                using (Stream l_stm = typeof(Aplicacion).Assembly.GetManifestResourceStream("samcore.recursos.txt"))
                using (StreamReader l_lec = new StreamReader(l_stm, Encoding.UTF8))
                {
                    string l_str_linea;
                    while ((l_str_linea = l_lec.ReadLine()) != null)
                    {
                        string[] l_arr = l_str_linea.Split(new[] { '|' }, 3);
                        if (l_arr.Length == 3)
                        {
                            l_dic[l_arr[0] + "." + l_arr[1]] = l_arr[2];
                        }
                    }
                }
                t_dic_recursos = l_dic;
            }
            return t_dic_recursos;
        }

        /// <summary>
        /// Texto de un recurso; si no existe devuelve archivo.clave.
        /// </summary>
        public static string f_str_textoRecurso(string p_str_archivo, string p_str_clave)
        {
            string l_str_texto;
            return fp_dic_recursos().TryGetValue(p_str_archivo + "." + p_str_clave, out l_str_texto) ? l_str_texto : p_str_archivo + "." + p_str_clave;
        }

        /// <summary>
        /// Imagen de un recurso; sin imagen, un marcador en blanco.
        /// </summary>
        public static string f_str_textoRecursoImagen(string p_str_archivo, string p_str_clave)
        {
            string l_str_texto;
            return fp_dic_recursos().TryGetValue(p_str_archivo + "." + p_str_clave, out l_str_texto) ? l_str_texto
                : "data:image/gif;base64,R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==";
        }

        /// <summary>
        /// Etiqueta de la columna de una grilla: res_campoGrilla.tabla.campo, luego res_campoGrilla.campo.
        /// </summary>
        public static string f_str_textoRecursoGrilla(string p_str_campo, string p_str_tabla)
        {
            string l_str_texto;
            if (fp_dic_recursos().TryGetValue("res_campoGrilla." + p_str_tabla + "." + p_str_campo, out l_str_texto))
            {
                return l_str_texto;
            }
            return f_str_textoRecurso("res_campoGrilla", p_str_campo);
        }

        /// <summary>
        /// Valor de la tabla gen_parametro.
        /// </summary>
        public static string f_str_parametroGeneral(string p_str_nombre, string p_str_grupo, string p_str_eid)
        {
            object l_obj = BaseDatos.f_obj_escalar("select valor from gen_parametro where nombre=@p0 and grupo=@p1", p_str_nombre, p_str_grupo);
            return l_obj == null ? "" : l_obj.ToString();
        }

        public static string f_str_obtenerVersionSamcore()
        {
            return typeof(Aplicacion).Assembly.GetName().Version.ToString();
        }
    }
}

namespace capadatos.samm_datos
{
    public class Aplication
    {
        public static string f_str_version()
        {
            return typeof(Aplication).Assembly.GetName().Version.ToString() + " (sqlite)";
        }
    }
}
