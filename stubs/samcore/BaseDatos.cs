// Stand-in for the maker's data access (samcore/capadatos over SQL Server): one SQLite file
// created on first use from samm.sql. Not the maker's code.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace samcore
{
    /// <summary>
    /// Acceso a la base de datos de reemplazo. La ruta es el parametro bdSamm o la variable de
    /// entorno SAMM_BD.
    /// </summary>
    public static class BaseDatos
    {
        private static readonly object t_obj_bloqueo = new object();

        /// <summary>
        /// Ruta del archivo de la base de datos.
        /// </summary>
        public static string f_str_ruta()
        {
            string l_str_ruta = Environment.GetEnvironmentVariable("SAMM_BD");
            if (string.IsNullOrEmpty(l_str_ruta))
            {
                l_str_ruta = ConfigurationManager.AppSettings["bdSamm"];
            }
            if (string.IsNullOrEmpty(l_str_ruta))
            {
                l_str_ruta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samm.db");
            }
            return l_str_ruta;
        }

        /// <summary>
        /// Abre la conexion y crea la base desde samm.sql si no existe.
        /// </summary>
        public static SqliteConnection f_con_abrir()
        {
            string l_str_ruta = f_str_ruta();
            lock (t_obj_bloqueo)
            {
                if (!File.Exists(l_str_ruta))
                {
                    string l_str_temporal = l_str_ruta + ".tmp";
                    using (SqliteConnection l_con = new SqliteConnection("Data Source=" + l_str_temporal))
                    {
                        l_con.Open();
                        using (Stream l_stm = typeof(BaseDatos).Assembly.GetManifestResourceStream("samcore.samm.sql"))
                        using (StreamReader l_lec = new StreamReader(l_stm, Encoding.UTF8))
                        using (SqliteCommand l_cmd = new SqliteCommand(l_lec.ReadToEnd(), l_con))
                        {
                            l_cmd.ExecuteNonQuery();
                        }
                    }
                    File.Move(l_str_temporal, l_str_ruta);
                }
            }
            SqliteConnection l_con_bd = new SqliteConnection("Data Source=" + l_str_ruta + ";DefaultTimeout=30");
            l_con_bd.Open();
            return l_con_bd;
        }

        private static SqliteCommand fp_cmd_crear(SqliteConnection p_con, string p_str_sql, object[] p_arr_valores)
        {
            SqliteCommand l_cmd = new SqliteCommand(p_str_sql, p_con);
            for (int i = 0; i < p_arr_valores.Length; i++)
            {
                l_cmd.Parameters.AddWithValue("@p" + i, p_arr_valores[i] ?? DBNull.Value);
            }
            return l_cmd;
        }

        /// <summary>
        /// Consulta con valores como parametros @p0, @p1...
        /// </summary>
        public static DataTable f_dtt_consultar(string p_str_sql, params object[] p_arr_valores)
        {
            using (SqliteConnection l_con = f_con_abrir())
            using (SqliteCommand l_cmd = fp_cmd_crear(l_con, p_str_sql, p_arr_valores))
            using (SqliteDataReader l_lec = l_cmd.ExecuteReader())
            {
                DataTable l_dtt = new DataTable();
                System.Collections.Generic.List<object[]> l_lst_filas = new System.Collections.Generic.List<object[]>();
                while (l_lec.Read())
                {
                    object[] l_arr_fila = new object[l_lec.FieldCount];
                    l_lec.GetValues(l_arr_fila);
                    l_lst_filas.Add(l_arr_fila);
                }
                for (int i = 0; i < l_lec.FieldCount; i++)
                {
                    string l_str_nombre = l_lec.GetName(i);
                    while (l_dtt.Columns.Contains(l_str_nombre))
                    {
                        l_str_nombre += "_";
                    }
                    l_dtt.Columns.Add(l_str_nombre, fp_typ_tipoColumna(l_lec.GetDataTypeName(i), l_lst_filas, i));
                }
                foreach (object[] l_arr_fila in l_lst_filas)
                {
                    DataRow l_dtr = l_dtt.NewRow();
                    for (int i = 0; i < l_arr_fila.Length; i++)
                    {
                        l_dtr[i] = l_arr_fila[i] == null || l_arr_fila[i] == DBNull.Value ? DBNull.Value : Convert.ChangeType(l_arr_fila[i], l_dtt.Columns[i].DataType);
                    }
                    l_dtt.Rows.Add(l_dtr);
                }
                return l_dtt;
            }
        }

        /// <summary>
        /// Tipo de una columna: booleana si se declaro asi; si no, el comun de sus valores.
        /// </summary>
        private static Type fp_typ_tipoColumna(string p_str_declarado, System.Collections.Generic.List<object[]> p_lst_filas, int p_int_columna)
        {
            string l_str_declarado = (p_str_declarado ?? "").ToLowerInvariant();
            if (l_str_declarado == "boolean" || l_str_declarado == "bit")
            {
                return typeof(bool);
            }
            Type l_typ = null;
            foreach (object[] l_arr_fila in p_lst_filas)
            {
                object l_obj = l_arr_fila[p_int_columna];
                if (l_obj == null || l_obj == DBNull.Value) continue;
                Type l_typ_valor = l_obj is long || l_obj is int ? typeof(long) : l_obj is double || l_obj is float || l_obj is decimal ? typeof(double) : l_obj is bool ? typeof(bool) : l_obj is byte[] ? typeof(byte[]) : typeof(string);
                if (l_typ == null) l_typ = l_typ_valor;
                else if (l_typ != l_typ_valor) l_typ = (l_typ == typeof(long) || l_typ == typeof(double)) && (l_typ_valor == typeof(long) || l_typ_valor == typeof(double)) ? typeof(double) : typeof(string);
            }
            return l_typ ?? (l_str_declarado.Contains("int") ? typeof(long) : typeof(string));
        }

        /// <summary>
        /// Ejecuta una instruccion y devuelve las filas afectadas.
        /// </summary>
        public static int f_int_ejecutar(string p_str_sql, params object[] p_arr_valores)
        {
            using (SqliteConnection l_con = f_con_abrir())
            using (SqliteCommand l_cmd = fp_cmd_crear(l_con, p_str_sql, p_arr_valores))
            {
                return l_cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserta y devuelve el id creado.
        /// </summary>
        public static int f_int_insertar(string p_str_sql, params object[] p_arr_valores)
        {
            using (SqliteConnection l_con = f_con_abrir())
            using (SqliteCommand l_cmd = fp_cmd_crear(l_con, p_str_sql + "; select last_insert_rowid();", p_arr_valores))
            {
                return Convert.ToInt32(l_cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Primer valor de una consulta, o null.
        /// </summary>
        public static object f_obj_escalar(string p_str_sql, params object[] p_arr_valores)
        {
            DataTable l_dtt = f_dtt_consultar(p_str_sql, p_arr_valores);
            return l_dtt.Rows.Count > 0 ? l_dtt.Rows[0][0] : null;
        }

        /// <summary>
        /// Consulta una tabla o vista con un filtro y unas columnas escritas para SQL Server.
        /// </summary>
        public static DataTable f_dtt_consultarTabla(string p_str_tabla, string p_str_filtro, string p_str_campos, string p_str_orden)
        {
            string l_str_sql = "select " + (string.IsNullOrEmpty(p_str_campos) ? "*" : f_str_adaptarColumnas(p_str_campos))
                + " from " + f_str_nombreTabla(p_str_tabla)
                + (string.IsNullOrEmpty(p_str_filtro) ? "" : " where " + f_str_adaptar(p_str_filtro))
                + (string.IsNullOrEmpty(p_str_orden) ? "" : " order by " + p_str_orden);
            return f_dtt_consultar(l_str_sql);
        }

        /// <summary>
        /// Nombre SQLite de una tabla: doc_documento.solicitud es la vista doc_documento_solicitud.
        /// </summary>
        public static string f_str_nombreTabla(string p_str_tabla)
        {
            return p_str_tabla.Replace(".", "_");
        }

        /// <summary>
        /// Adapta un fragmento de SQL Server: el + junto a un literal de texto pasa a ser ||.
        /// </summary>
        public static string f_str_adaptar(string p_str_sql)
        {
            StringBuilder l_stb = new StringBuilder();
            bool l_bol_texto = false;
            for (int i = 0; i < p_str_sql.Length; i++)
            {
                char l_chr = p_str_sql[i];
                if (l_chr == '\'')
                {
                    l_bol_texto = !l_bol_texto;
                }
                else if (l_chr == '+' && !l_bol_texto && (l_stb.ToString().TrimEnd().EndsWith("'") || p_str_sql.Substring(i + 1).TrimStart().StartsWith("'")))
                {
                    l_stb.Append("||");
                    continue;
                }
                l_stb.Append(l_chr);
            }
            return l_stb.ToString();
        }

        /// <summary>
        /// Adapta una lista de columnas: las expresiones sin nombre se llaman ColumnN, como en SQL
        /// Server.
        /// </summary>
        public static string f_str_adaptarColumnas(string p_str_campos)
        {
            StringBuilder l_stb = new StringBuilder();
            int l_int_sinNombre = 0;
            foreach (string l_str_columna in fp_arr_separarColumnas(f_str_adaptar(p_str_campos)))
            {
                string l_str_col = l_str_columna.Trim();
                bool l_bol_simple = Regex.IsMatch(l_str_col, @"^[A-Za-z_][\w\.]*$|^\*$");
                bool l_bol_conNombre = Regex.IsMatch(l_str_col, @"\bas\s+('[^']*'|\[[^\]]*\]|\w+)$|^(\w[\w\.]*|'[^']*')\s+\w+$", RegexOptions.IgnoreCase);
                if (l_stb.Length > 0)
                {
                    l_stb.Append(",");
                }
                l_stb.Append(l_str_col);
                if (!l_bol_simple && !l_bol_conNombre)
                {
                    l_int_sinNombre++;
                    l_stb.Append(" as Column" + l_int_sinNombre);
                }
            }
            return l_stb.ToString();
        }

        private static string[] fp_arr_separarColumnas(string p_str_campos)
        {
            System.Collections.Generic.List<string> l_lst = new System.Collections.Generic.List<string>();
            int l_int_nivel = 0;
            bool l_bol_texto = false;
            StringBuilder l_stb = new StringBuilder();
            foreach (char l_chr in p_str_campos)
            {
                if (l_chr == '\'') l_bol_texto = !l_bol_texto;
                if (!l_bol_texto && l_chr == '(') l_int_nivel++;
                if (!l_bol_texto && l_chr == ')') l_int_nivel--;
                if (!l_bol_texto && l_int_nivel == 0 && l_chr == ',')
                {
                    l_lst.Add(l_stb.ToString());
                    l_stb.Clear();
                    continue;
                }
                l_stb.Append(l_chr);
            }
            l_lst.Add(l_stb.ToString());
            return l_lst.ToArray();
        }

        /// <summary>
        /// Crea el registro, o actualiza el que nombra "id", con las claves del JSON que son
        /// columnas de la tabla. Devuelve el id; -1 si el id no existe.
        /// </summary>
        public static int f_int_guardarRegistro(string p_str_tabla, Newtonsoft.Json.Linq.JObject p_job)
        {
            System.Collections.Generic.List<string> l_lst_columnas = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<object> l_lst_valores = new System.Collections.Generic.List<object>();
            foreach (DataRow l_dtr in f_dtt_consultar("select name from pragma_table_info(@p0)", p_str_tabla).Rows)
            {
                string l_str_columna = l_dtr["name"].ToString();
                if (l_str_columna != "id" && p_job[l_str_columna] != null)
                {
                    l_lst_columnas.Add(l_str_columna);
                    object l_obj_valor = f_obj_valorJson(p_job[l_str_columna]);
                    l_lst_valores.Add(l_str_columna.StartsWith("id_") && "".Equals(l_obj_valor) ? null : l_obj_valor);
                }
            }
            string l_str_id = p_job["id"] == null ? "" : p_job["id"].ToString();
            if (l_str_id != "" && l_str_id != "0")
            {
                l_lst_valores.Add(Convert.ToInt32(l_str_id));
                if (f_obj_escalar("select id from " + p_str_tabla + " where id=@p0", l_lst_valores[l_lst_valores.Count - 1]) == null)
                {
                    return -1;
                }
                if (l_lst_columnas.Count > 0)
                {
                    f_int_ejecutar("update " + p_str_tabla + " set " + string.Join(", ", l_lst_columnas.Select((c, i) => c + "=@p" + i)) + " where id=@p" + l_lst_columnas.Count, l_lst_valores.ToArray());
                }
                return Convert.ToInt32(l_str_id);
            }
            return f_int_insertar("insert into " + p_str_tabla + " (" + string.Join(", ", l_lst_columnas) + ") values (" + string.Join(", ", l_lst_columnas.Select((c, i) => "@p" + i)) + ")", l_lst_valores.ToArray());
        }

        /// <summary>
        /// Valor de un JSON para un parametro: numeros y fechas sin depender de la cultura.
        /// </summary>
        public static object f_obj_valorJson(Newtonsoft.Json.Linq.JToken p_tok)
        {
            switch (p_tok.Type)
            {
                case Newtonsoft.Json.Linq.JTokenType.Integer:
                    return (long)p_tok;
                case Newtonsoft.Json.Linq.JTokenType.Float:
                    return (double)p_tok;
                case Newtonsoft.Json.Linq.JTokenType.Date:
                    return ((DateTime)p_tok).ToString("yyyy-MM-dd");
                default:
                    return p_tok.ToString();
            }
        }

        /// <summary>
        /// Huella de una clave (SHA-256 en hexadecimal).
        /// </summary>
        public static string f_str_huella(string p_str_clave)
        {
            using (System.Security.Cryptography.SHA256 l_sha = System.Security.Cryptography.SHA256.Create())
            {
                byte[] l_arr = l_sha.ComputeHash(Encoding.UTF8.GetBytes(p_str_clave ?? ""));
                return BitConverter.ToString(l_arr).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
