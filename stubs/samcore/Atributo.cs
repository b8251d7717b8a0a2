// Stand-in for the maker's samcore document attributes, written from the callers in src/.
// Not the maker's code.
using System;
using System.Data;
using Newtonsoft.Json.Linq;

namespace samcore
{
    public interface IAtributo
    {
        JArray f_jar_listarAtributosDependientes(int p_int_opcionPadre, int p_int_documento);
        JArray f_jar_listarAtributosXSubtipoDocumento(int p_int_subtipo);
        JArray f_jar_obtenerAtributosxIdDocumento(int p_int_documento, ref string p_str_documento);
        JArray f_jar_obtenerConfiguracionInfoAdicional(int p_int_documento, ref string p_str_documento);
        string f_str_crearAtributosDocumento(int p_int_documento, JArray p_jar_atributos);
    }

    public class FabricaAtributo
    {
        public static IAtributo f_obj_obtenerAtributo(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Atributo();
        }
    }

    /// <summary>
    /// Atributos por subtipo de documento (cat_atributo, cat_atributoOpcion) y sus valores por
    /// documento (doc_documentoAtributo). Cada atributo se entrega como lo lee ControlSamm, con id
    /// "atr_N" y la marca "dependiente".
    /// </summary>
    public class Atributo : IAtributo
    {
        private const string t_str_consulta = "select a.*, (select v.valor from doc_documentoAtributo v where v.id_atributo = a.id and v.id_documento = @p1) as valor from cat_atributo a where a.active=1 and ";

        private static JArray fp_jar_convertir(DataTable p_dtt)
        {
            JArray l_jar = new JArray();
            foreach (DataRow l_dtr in p_dtt.Rows)
            {
                JObject l_job = new JObject { { "id", "atr_" + l_dtr["id"] }, { "item", l_dtr["atributo"].ToString() }, { "tipo", l_dtr["tipo"].ToString() }, { "filtro", "" },
                    { "dependiente", (l_dtr["id_opcionPadre"] != DBNull.Value).ToString().ToLower() } };
                DataTable l_dtt_opciones = BaseDatos.f_dtt_consultar("select id, opcion from cat_atributoOpcion where id_atributo=@p0 order by id", l_dtr["id"]);
                if (l_dtt_opciones.Rows.Count > 0)
                {
                    l_job.Add("opciones", JArray.FromObject(l_dtt_opciones));
                }
                if (l_dtr["valor"] != DBNull.Value)
                {
                    l_job.Add("Valor", l_dtr["valor"].ToString());
                    long l_lng_opcion;
                    DataRow[] l_arr_opcion = long.TryParse(l_dtr["valor"].ToString(), out l_lng_opcion) ? l_dtt_opciones.Select("id=" + l_lng_opcion) : new DataRow[0];
                    l_job.Add("ValorTexto", l_arr_opcion.Length > 0 ? l_arr_opcion[0]["opcion"].ToString() : l_dtr["valor"].ToString());
                }
                l_jar.Add(l_job);
            }
            return l_jar;
        }

        private static string fp_str_documento(int p_int_documento, out object p_obj_subtipo)
        {
            DataTable l_dtt = BaseDatos.f_dtt_consultar("select prefijo || '-' || documento_numero as documento, id_subtipoDocumento from doc_documento where id=@p0", p_int_documento);
            p_obj_subtipo = l_dtt.Rows.Count > 0 ? l_dtt.Rows[0]["id_subtipoDocumento"] : (object)0;
            return l_dtt.Rows.Count > 0 ? l_dtt.Rows[0]["documento"].ToString() : "";
        }

        public JArray f_jar_listarAtributosDependientes(int p_int_opcionPadre, int p_int_documento)
        {
            return fp_jar_convertir(BaseDatos.f_dtt_consultar(t_str_consulta + "a.id_opcionPadre=@p0 order by a.orden, a.id", p_int_opcionPadre, p_int_documento));
        }

        public JArray f_jar_listarAtributosXSubtipoDocumento(int p_int_subtipo)
        {
            return fp_jar_convertir(BaseDatos.f_dtt_consultar(t_str_consulta + "a.id_subtipoDocumento=@p0 order by a.orden, a.id", p_int_subtipo, 0));
        }

        /// <summary>
        /// Atributos del subtipo del documento con sus valores guardados.
        /// </summary>
        public JArray f_jar_obtenerAtributosxIdDocumento(int p_int_documento, ref string p_str_documento)
        {
            object l_obj_subtipo;
            p_str_documento = fp_str_documento(p_int_documento, out l_obj_subtipo);
            return fp_jar_convertir(BaseDatos.f_dtt_consultar(t_str_consulta + "a.id_subtipoDocumento=@p0 order by a.orden, a.id", l_obj_subtipo, p_int_documento));
        }

        /// <summary>
        /// Atributos de informacion adicional del subtipo del documento con sus valores.
        /// </summary>
        public JArray f_jar_obtenerConfiguracionInfoAdicional(int p_int_documento, ref string p_str_documento)
        {
            object l_obj_subtipo;
            p_str_documento = fp_str_documento(p_int_documento, out l_obj_subtipo);
            return fp_jar_convertir(BaseDatos.f_dtt_consultar(t_str_consulta + "a.id_subtipoDocumento=@p0 and a.infoAdicional=1 order by a.orden, a.id", l_obj_subtipo, p_int_documento));
        }

        public string f_str_crearAtributosDocumento(int p_int_documento, JArray p_jar_atributos)
        {
            if (BaseDatos.f_obj_escalar("select id from doc_documento where id=@p0", p_int_documento) == null)
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "documentoNoExiste");
            }
            s_guardarValores(p_int_documento, p_jar_atributos);
            return "ok|" + Aplicacion.f_str_textoRecurso("res_mensajes", "atributosGuardados");
        }

        /// <summary>
        /// Guarda los valores {id: "atr_N" o N, valor} del documento.
        /// </summary>
        public static void s_guardarValores(int p_int_documento, JArray p_jar_atributos)
        {
            foreach (JObject l_job in p_jar_atributos)
            {
                int l_int_atributo = Convert.ToInt32(l_job["id"].ToString().Replace("atr_", ""));
                BaseDatos.f_int_ejecutar("delete from doc_documentoAtributo where id_documento=@p0 and id_atributo=@p1", p_int_documento, l_int_atributo);
                BaseDatos.f_int_ejecutar("insert into doc_documentoAtributo (id_documento, id_atributo, valor) values (@p0, @p1, @p2)", p_int_documento, l_int_atributo, (string)l_job["valor"] ?? "");
            }
        }
    }
}
