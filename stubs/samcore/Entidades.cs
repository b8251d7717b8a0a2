// Stand-in for the maker's capadatos entities, written from the callers in src/. Not the maker's code.
using System;
using System.Data;

namespace capadatos
{
}

namespace capadatos.samm_datos
{
    /// <summary>
    /// Carga la fila de una entidad por su id.
    /// </summary>
    internal static class Registro
    {
        public static DataRow f_dtr_cargar(string p_str_tabla, int p_int_id)
        {
            DataTable l_dtt = samcore.BaseDatos.f_dtt_consultar("select * from " + p_str_tabla + " where id=@p0", p_int_id);
            if (l_dtt.Rows.Count == 0)
            {
                throw new ArgumentException(p_str_tabla + " " + p_int_id + " no existe");
            }
            return l_dtt.Rows[0];
        }
    }

    public class doc_documento
    {
        public string a_str_prefijo;
        public int a_int_documento_numero;

        public doc_documento(int p_int_id, int p_int_usuario)
        {
            DataRow l_dtr = Registro.f_dtr_cargar("doc_documento", p_int_id);
            a_str_prefijo = l_dtr["prefijo"].ToString();
            a_int_documento_numero = Convert.ToInt32(l_dtr["documento_numero"]);
        }
    }

    public class doc_estadoTipoDocumento
    {
        public string a_str_estadoTipoDocumento;
        public string a_str_estadoTipoDocumento_codigo;
        public bool a_bol_observacionesObligatorio;
        public bool a_bol_motivoObligatorio;

        public doc_estadoTipoDocumento(int p_int_id, int p_int_usuario)
        {
            DataRow l_dtr = Registro.f_dtr_cargar("doc_estadoTipoDocumento", p_int_id);
            a_str_estadoTipoDocumento = l_dtr["estadoTipoDocumento"].ToString();
            a_str_estadoTipoDocumento_codigo = l_dtr["codigo"].ToString();
            a_bol_observacionesObligatorio = Convert.ToBoolean(l_dtr["observacionesObligatorio"]);
            a_bol_motivoObligatorio = Convert.ToBoolean(l_dtr["motivoObligatorio"]);
        }
    }

    public class doc_motivoestado
    {
        public string a_str_motivoestado_codigo;

        public doc_motivoestado(int p_int_id, int p_int_usuario)
        {
            a_str_motivoestado_codigo = Registro.f_dtr_cargar("doc_motivoestado", p_int_id)["codigo"].ToString();
        }
    }

    public class doc_documentoComentario
    {
        public int a_int_id;
        public int a_int_id_documento;
        public bool a_bol_cerrada;
        public bool a_bol_recordar;
        public DateTime a_dat_fechaOriginal;
        public DateTime a_dat_fechaOrden;
        public string a_str_comentario;
        public int a_int_id_usuario;
        public int a_int_id_usuarioOriginal;
        public string a_str_documentoComentario;

        public doc_documentoComentario(int p_int_usuario)
        {
        }

        /// <summary>
        /// Inserta el comentario y asigna a_int_id.
        /// </summary>
        public string f_strInsertar(string p_str_licencia, string p_str_eid, object p_obj_transaccion)
        {
            a_int_id = samcore.BaseDatos.f_int_insertar("insert into doc_documentoComentario (id_documento, documentoComentario, comentario, cerrada, recordar, id_usuario, id_usuarioOriginal, fechaOriginal, fechaOrden)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", a_int_id_documento, a_str_documentoComentario, a_str_comentario, a_bol_cerrada, a_bol_recordar,
                a_int_id_usuario, a_int_id_usuarioOriginal, a_dat_fechaOriginal.ToString("yyyy-MM-dd HH:mm:ss"), a_dat_fechaOrden.ToString("yyyy-MM-dd HH:mm:ss"));
            return "ok|" + a_int_id;
        }
    }

    /// <summary>
    /// Documento guardado: id, prefijo y numero.
    /// </summary>
    public class doc_documentoNumerado
    {
        public int a_int_id;
        public string a_str_prefijo;
        public int a_int_documento_numero;
    }

    public class doc_documento_ordenCompra : doc_documentoNumerado
    {
    }

    public class doc_documento_solicitud : doc_documentoNumerado
    {
    }

    public class doc_documento_ot : doc_documentoNumerado
    {
    }

    public class equ_analisisFalla
    {
        public int a_int_id;
    }

    public class equ_falla
    {
        public int a_int_id;
    }

    public class syn_sistemaIntegrar
    {
        public int a_int_id;
    }

    public class syn_puntoIntegracion
    {
        public int a_int_id;
    }

    public class syn_campoIntegracion
    {
        public int a_int_id;
    }

    public class syn_puntoIntegracion_estadoTipoDocumento
    {
        public int a_int_id;
    }
}
