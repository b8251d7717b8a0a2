// Stand-in for the maker's capadatos entities, written from the callers in src/. Not the maker's code.
using System;

namespace capadatos
{
}

namespace capadatos.samm_datos
{
    public class doc_documento
    {
        public string a_str_prefijo;
        public int a_int_documento_numero;

        public doc_documento(int p_int_id, int p_int_usuario)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }
    }

    public class doc_motivoestado
    {
        public string a_str_motivoestado_codigo;

        public doc_motivoestado(int p_int_id, int p_int_usuario)
        {
            throw new NotImplementedException();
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

        public string f_strInsertar(string p_str_licencia, string p_str_eid, object p_obj_transaccion)
        {
            throw new NotImplementedException();
        }
    }

    public class doc_documento_ordenCompra
    {
        public int a_int_id;
        public string a_str_prefijo;
        public int a_int_documento_numero;
    }

    public class doc_documento_solicitud
    {
    }

    public class doc_documento_ot
    {
    }

    public class equ_analisisFalla
    {
    }

    public class equ_falla
    {
    }

    public class syn_sistemaIntegrar
    {
    }

    public class syn_puntoIntegracion
    {
    }

    public class syn_campoIntegracion
    {
    }

    public class syn_puntoIntegracion_estadoTipoDocumento
    {
    }
}
