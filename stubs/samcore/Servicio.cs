// Stand-in for the maker's samcore service-document types (queries, field lists, requests, work
// orders, subtypes, comments, attributes), written from the callers in src/. Not the maker's code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using capadatos.samm_datos;

namespace samcore
{
    /// <summary>
    /// Consultas genericas sobre tablas y vistas.
    /// </summary>
    public class ConsultaBD
    {
        /// <summary>
        /// Maestros configurados con la url que los abre.
        /// </summary>
        public DataTable f_dtt_consultaMaestros()
        {
            return BaseDatos.f_dtt_consultar("select id, maestro, tabla, url from gen_maestro where active=1 order by id");
        }

        public DataTable f_dtt_datosXtabla(string p_str_tabla, string p_str_filtro, string p_str_campos, string p_str_eid)
        {
            return BaseDatos.f_dtt_consultarTabla(p_str_tabla, p_str_filtro, p_str_campos, "");
        }

        /// <summary>
        /// Id del registro de la tabla cuyo campo tiene el valor dado; -1 si no hay.
        /// </summary>
        public int f_int_buscarValor(string p_str_campo, string p_str_valor, string p_str_tabla)
        {
            object l_obj = BaseDatos.f_obj_escalar("select id from " + BaseDatos.f_str_nombreTabla(p_str_tabla) + " where " + p_str_campo + "=@p0 and active=1 order by id limit 1", p_str_valor);
            return l_obj == null ? -1 : Convert.ToInt32(l_obj);
        }

        /// <summary>
        /// Lista de las columnas de una tabla o vista separadas por coma.
        /// </summary>
        public string f_str_todasColumnas(string p_str_tabla, bool p_bol_todas)
        {
            DataTable l_dtt = BaseDatos.f_dtt_consultar("select name from pragma_table_info(@p0)", BaseDatos.f_str_nombreTabla(p_str_tabla));
            return string.Join(",", l_dtt.Rows.Cast<DataRow>().Select(r => r["name"].ToString()));
        }
    }

    public class Miscelanea
    {
        /// <summary>
        /// Respuesta estandar: codigo (1 correcto, 0 error), id del registro, mensaje y traza.
        /// </summary>
        public static JObject f_job_generarRespuesta(int p_int_codigo, string p_str_id, string p_str_mensaje, string p_str_traza)
        {
            return new JObject { { "codigo", p_int_codigo }, { "id", p_str_id }, { "mensaje", p_str_mensaje }, { "traza", p_str_traza } };
        }

        /// <summary>
        /// Campos editables de una tabla (gen_campo) como los lee ControlSamm.
        /// </summary>
        public JArray f_jar_listarCamposXTabla(string p_str_tabla)
        {
            JArray l_jar = new JArray();
            foreach (DataRow l_dtr in BaseDatos.f_dtt_consultar("select * from gen_campo where tabla=@p0 order by orden, id", p_str_tabla).Rows)
            {
                JObject l_job = new JObject { { "id", l_dtr["campo"].ToString() }, { "item", l_dtr["item"].ToString() }, { "tipo", l_dtr["tipo"].ToString() }, { "filtro", l_dtr["filtro"].ToString() } };
                if (l_dtr["tablaRef"] != DBNull.Value) l_job.Add("tabla", l_dtr["tablaRef"].ToString());
                if (l_dtr["opciones"] != DBNull.Value) l_job.Add("opciones", JArray.Parse(l_dtr["opciones"].ToString()));
                if (l_dtr["valorDefecto"] != DBNull.Value) l_job.Add("valorDefecto", JArray.Parse(l_dtr["valorDefecto"].ToString()));
                l_jar.Add(l_job);
            }
            return l_jar;
        }

        /// <summary>
        /// Tabla de una entidad: la tabla modulo_entidad.
        /// </summary>
        public string fp_nomTabla(string p_str_entidad)
        {
            object l_obj = BaseDatos.f_obj_escalar("select name from sqlite_master where type='table' and lower(substr(name, instr(name, '_') + 1))=lower(@p0) order by name limit 1", p_str_entidad);
            return l_obj == null ? p_str_entidad : l_obj.ToString();
        }
    }

    public interface IDocumentoServicio
    {
        bool f_bol_subtipoconfigurdoXUsuario(int p_int_perfil, string p_str_tabla);
        int f_int_obtenerSubtipoXUsuario(int p_int_perfil, string p_str_tabla);
        string f_str_obtenerSubtipoXPerfil(int p_int_perfil, string p_str_tabla);
        DateTime f_dat_obtenerFechaLimite(int p_int_prioridad, DateTime p_dat_fecha);
    }

    /// <summary>
    /// Subtipos configurados por perfil y fecha limite por prioridad.
    /// </summary>
    public class DocumentoServicio : IDocumentoServicio
    {
        private static DataTable fp_dtt_subtipos(int p_int_perfil, string p_str_tabla)
        {
            return BaseDatos.f_dtt_consultar("select s.id from doc_subtipoDocumento s join doc_subtipoDocumento_perfil p on p.id_subtipoDocumento = s.id"
                + " where p.id_perfil=@p0 and s.tabla=@p1 and s.active=1 order by s.id", p_int_perfil, p_str_tabla);
        }

        public bool f_bol_subtipoconfigurdoXUsuario(int p_int_perfil, string p_str_tabla)
        {
            return fp_dtt_subtipos(p_int_perfil, p_str_tabla).Rows.Count > 0;
        }

        public int f_int_obtenerSubtipoXUsuario(int p_int_perfil, string p_str_tabla)
        {
            DataTable l_dtt = fp_dtt_subtipos(p_int_perfil, p_str_tabla);
            return l_dtt.Rows.Count > 0 ? Convert.ToInt32(l_dtt.Rows[0]["id"]) : 0;
        }

        public string f_str_obtenerSubtipoXPerfil(int p_int_perfil, string p_str_tabla)
        {
            return string.Join(",", fp_dtt_subtipos(p_int_perfil, p_str_tabla).Rows.Cast<DataRow>().Select(r => r["id"].ToString()));
        }

        public DateTime f_dat_obtenerFechaLimite(int p_int_prioridad, DateTime p_dat_fecha)
        {
            return p_dat_fecha.AddDays(Convert.ToInt32(BaseDatos.f_obj_escalar("select dias from doc_prioridad where id=@p0", p_int_prioridad)));
        }
    }

    /// <summary>
    /// Creacion y actualizacion de documentos de servicio (tabla doc_documento).
    /// </summary>
    public abstract class DocumentoBase
    {
        protected readonly int t_int_usuario;
        private static readonly string[] t_arr_campos = { "id_tercero_cliente", "id_sucursal", "id_equipo", "id_prioridad", "id_usuario_asignado", "descripcion",
            "fechaLimite", "nombreSolicitante", "telefonoSolicitante", "correoSolicitante", "id_tercero_proveedor", "esUrgente", "horasEstimadas", "fechaSugerida_fh", "id_formaPago", "costo" };

        protected DocumentoBase(int p_int_usuario)
        {
            t_int_usuario = p_int_usuario;
        }

        private static object fp_obj_valor(JObject p_job, string p_str_campo)
        {
            JToken l_tok = p_job[p_str_campo];
            if (l_tok == null || l_tok.Type == JTokenType.Null || l_tok.ToString() == "") return DBNull.Value;
            return p_str_campo.StartsWith("id_") ? Convert.ToInt32(l_tok.ToString()) : BaseDatos.f_obj_valorJson(l_tok);
        }

        /// <summary>
        /// Crea el documento (o actualiza el que nombra "id"): numero siguiente de su prefijo,
        /// estado inicial del subtipo y sus atributos. Responde ok|id|prefijo-numero o error|mensaje.
        /// </summary>
        protected string f_str_guardar(string p_str_tabla, JObject p_job, doc_documentoNumerado p_obj_documento)
        {
            int l_int_id = p_job["id"] == null || p_job["id"].ToString() == "" ? 0 : Convert.ToInt32(p_job["id"].ToString());
            if (l_int_id > 0)
            {
                DataTable l_dtt_doc = BaseDatos.f_dtt_consultar("select prefijo, documento_numero from doc_documento where id=@p0 and tabla=@p1 and active=1", l_int_id, p_str_tabla);
                if (l_dtt_doc.Rows.Count == 0)
                {
                    return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "documentoNoExiste");
                }
                string[] l_arr_campos = t_arr_campos.Where(c => p_job[c] != null).ToArray();
                if (l_arr_campos.Length > 0)
                {
                    BaseDatos.f_int_ejecutar("update doc_documento set " + string.Join(", ", l_arr_campos.Select((c, i) => c + "=@p" + i)) + " where id=@p" + l_arr_campos.Length,
                        l_arr_campos.Select(c => fp_obj_valor(p_job, c)).Concat(new object[] { l_int_id }).ToArray());
                }
                p_obj_documento.a_str_prefijo = l_dtt_doc.Rows[0]["prefijo"].ToString();
                p_obj_documento.a_int_documento_numero = Convert.ToInt32(l_dtt_doc.Rows[0]["documento_numero"]);
            }
            else
            {
                foreach (DataRow l_dtr in BaseDatos.f_dtt_consultar("select campo, item from gen_campo where tabla=@p0 and obligatorio=1 order by orden", p_str_tabla).Rows)
                {
                    if (fp_obj_valor(p_job, l_dtr["campo"].ToString()) == DBNull.Value)
                    {
                        return "error|" + string.Format(Aplicacion.f_str_textoRecurso("res_mensajes", "campoObligatorio"), l_dtr["item"]);
                    }
                }
                object l_obj_subtipo = fp_obj_valor(p_job, "id_subtipoDocumento");
                DataTable l_dtt_subtipo = BaseDatos.f_dtt_consultar("select s.prefijo, (select e.id from doc_estadoTipoDocumento e where e.id_subtipoDocumento = s.id and e.inicial=1 order by e.id limit 1) as estado"
                    + " from doc_subtipoDocumento s where s.id=@p0 and s.tabla=@p1 and s.active=1", l_obj_subtipo, p_str_tabla);
                if (l_dtt_subtipo.Rows.Count == 0)
                {
                    return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "subtipoInvalido");
                }
                p_obj_documento.a_str_prefijo = l_dtt_subtipo.Rows[0]["prefijo"].ToString();
                p_obj_documento.a_int_documento_numero = Convert.ToInt32(BaseDatos.f_obj_escalar("select coalesce(max(documento_numero), 0) + 1 from doc_documento where prefijo=@p0", p_obj_documento.a_str_prefijo));
                List<object> l_lst_valores = new List<object> { p_str_tabla, p_obj_documento.a_str_prefijo, p_obj_documento.a_int_documento_numero, l_obj_subtipo, l_dtt_subtipo.Rows[0]["estado"], t_int_usuario };
                l_lst_valores.AddRange(t_arr_campos.Select(c => fp_obj_valor(p_job, c)));
                l_int_id = BaseDatos.f_int_insertar("insert into doc_documento (tabla, prefijo, documento_numero, id_subtipoDocumento, id_estadoTipoDocumento, id_usuario_creo, "
                    + string.Join(", ", t_arr_campos) + ") values (" + string.Join(", ", l_lst_valores.Select((v, i) => "@p" + i)) + ")", l_lst_valores.ToArray());
                BaseDatos.f_int_ejecutar("insert into doc_documento_estadoTipoDocumento (id_documento, id_estadoTipoDocumento, notas, id_usuario) values (@p0, @p1, @p2, @p3)",
                    l_int_id, l_dtt_subtipo.Rows[0]["estado"], Aplicacion.f_str_textoRecurso("res_mensajes", "documentoCreado"), t_int_usuario);
            }
            if (p_job["atributos"] is JArray)
            {
                Atributo.s_guardarValores(l_int_id, (JArray)p_job["atributos"]);
            }
            p_obj_documento.a_int_id = l_int_id;
            return "ok|" + l_int_id + "|" + p_obj_documento.a_str_prefijo + "-" + p_obj_documento.a_int_documento_numero;
        }
    }

    public interface IDocumentoSolicitud
    {
        DataTable f_dtt_obtenerMisSolicitudes();
        string f_str_crearSolicitud(JObject p_job_documento, out doc_documento_solicitud p_obj_solicitud);
        DataTable f_dtt_consultarSolicitud(string p_str_filtro, string p_str_campos, string p_str_orden, string p_str_eid);
    }

    /// <summary>
    /// Solicitudes de servicio (vista doc_documento_solicitud).
    /// </summary>
    public class DocumentoSolicitud : DocumentoBase, IDocumentoSolicitud
    {
        public DocumentoSolicitud(int p_int_usuario) : base(p_int_usuario)
        {
        }

        /// <summary>
        /// Solicitudes activas creadas por el usuario, de la mas reciente a la mas antigua.
        /// </summary>
        public DataTable f_dtt_obtenerMisSolicitudes()
        {
            return BaseDatos.f_dtt_consultar("select id, '' as adjuntos, documento, doc_subtipoDocumento_subtipoDocumento, descripcion, doc_prioridad_prioridad, fechaLimite,"
                + " doc_estadoTipoDocumento_estadoTipoDocumento, doc_documento_solicitud_id_estadoTipoDocumento from doc_documento_solicitud where active=1 and id_usuario_creo=@p0 order by id desc", t_int_usuario);
        }

        public string f_str_crearSolicitud(JObject p_job_documento, out doc_documento_solicitud p_obj_solicitud)
        {
            p_obj_solicitud = new doc_documento_solicitud();
            return f_str_guardar("doc_documento.solicitud", p_job_documento, p_obj_solicitud);
        }

        public DataTable f_dtt_consultarSolicitud(string p_str_filtro, string p_str_campos, string p_str_orden, string p_str_eid)
        {
            return BaseDatos.f_dtt_consultarTabla("doc_documento_solicitud", p_str_filtro, p_str_campos, p_str_orden);
        }
    }

    public interface IDocumentoOrdenTrabajo
    {
        string f_str_crearOT(JObject p_job_documento, out doc_documento_ot p_obj_ot);
    }

    /// <summary>
    /// Ordenes de trabajo (vista doc_documento_ot).
    /// </summary>
    public class DocumentoOrdenTrabajo : DocumentoBase, IDocumentoOrdenTrabajo
    {
        public DocumentoOrdenTrabajo(int p_int_usuario) : base(p_int_usuario)
        {
        }

        public string f_str_crearOT(JObject p_job_documento, out doc_documento_ot p_obj_ot)
        {
            p_obj_ot = new doc_documento_ot();
            return f_str_guardar("doc_documento.ot", p_job_documento, p_obj_ot);
        }
    }

    public interface IDocumentoOrdenCompra
    {
        string f_str_crearOrdenCompra(JObject p_job_documento, out doc_documento_ordenCompra p_obj_ordenCompra);
    }

    public class FabricaDocumentos
    {
        public static IDocumentoServicio obtenerDocumentoServicio(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new DocumentoServicio();
        }

        public static IDocumentoSolicitud obtenerSolicitud(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new DocumentoSolicitud(p_int_usuario);
        }

        public static IDocumentoOrdenTrabajo obtenerOrdenTrabajo(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new DocumentoOrdenTrabajo(p_int_usuario);
        }

        public static IDocumentoOrdenCompra obtenerDocumentoOrdenCompra(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Comercial.DocumentoOrdenCompra(p_int_usuario);
        }
    }

    public interface ISubtipoDocumento
    {
        bool f_bol_cargarSolicitante(int p_int_subtipo);
    }

    public class FabricaSubtipoDocumento : ISubtipoDocumento
    {
        public static ISubtipoDocumento f_obj_obtenerSubtipoDocumento(int p_int_usuario, string p_str_eid)
        {
            return new FabricaSubtipoDocumento();
        }

        /// <summary>
        /// Indica si el subtipo llena los datos del solicitante con los del usuario.
        /// </summary>
        public bool f_bol_cargarSolicitante(int p_int_subtipo)
        {
            return Convert.ToBoolean(BaseDatos.f_obj_escalar("select cargarSolicitante from doc_subtipoDocumento where id=@p0", p_int_subtipo) ?? false);
        }
    }

    public interface IComentario
    {
        string f_str_crearComentario(string p_str_json);
        DataTable f_dtt_ObtenerUltimoComentarioAbierto(int p_int_documento);
        DataTable f_dtt_obtenerComentariosXDocumento(int p_int_documento);
    }

    public class FabricaComentario
    {
        public static IComentario f_str_crearComentario(int p_int_usuario, string p_str_eid)
        {
            return new ComentarioDocumento(p_int_usuario);
        }
    }

    /// <summary>
    /// Comentarios de los documentos (tabla doc_documentoComentario).
    /// </summary>
    public class ComentarioDocumento : IComentario
    {
        private readonly int t_int_usuario;

        public ComentarioDocumento(int p_int_usuario)
        {
            t_int_usuario = p_int_usuario;
        }

        /// <summary>
        /// Crea un comentario {id_documento, comentario, id_comentarioPadre, finalizado, relevante};
        /// responde ok|id o error|mensaje.
        /// </summary>
        public string f_str_crearComentario(string p_str_json)
        {
            JObject l_job = JObject.Parse(p_str_json);
            string l_str_comentario = ((string)l_job["comentario"] ?? "").Trim();
            if (l_str_comentario == "")
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "comentarioVacio");
            }
            int l_int_documento = Convert.ToInt32((string)l_job["id_documento"]);
            if (BaseDatos.f_obj_escalar("select id from doc_documento where id=@p0", l_int_documento) == null)
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "documentoNoExiste");
            }
            int l_int_padre = string.IsNullOrEmpty((string)l_job["id_comentarioPadre"]) ? 0 : Convert.ToInt32((string)l_job["id_comentarioPadre"]);
            int l_int_id = BaseDatos.f_int_insertar("insert into doc_documentoComentario (id_documento, documentoComentario, comentario, cerrada, relevante, id_comentarioPadre, id_usuario, id_usuarioOriginal)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p6)", l_int_documento, Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", l_int_padre > 0 ? "respuesta" : "comentario"),
                l_str_comentario, (string)l_job["finalizado"] == "1", (string)l_job["relevante"] == "1", l_int_padre, t_int_usuario);
            return "ok|" + l_int_id;
        }

        public DataTable f_dtt_ObtenerUltimoComentarioAbierto(int p_int_documento)
        {
            return BaseDatos.f_dtt_consultar("select id, comentario from doc_documentoComentario where id_documento=@p0 and cerrada=0 order by fechaOrden desc, id desc limit 1", p_int_documento);
        }

        /// <summary>
        /// Comentarios del documento, del mas reciente al mas antiguo.
        /// </summary>
        public DataTable f_dtt_obtenerComentariosXDocumento(int p_int_documento)
        {
            return BaseDatos.f_dtt_consultar("select c.id, c.documentoComentario, c.comentario, u.nombre as usuario, c.fechaOrden as fecha, c.cerrada from doc_documentoComentario c"
                + " left join seg_usuario u on u.id = c.id_usuario where c.id_documento=@p0 order by c.fechaOrden desc, c.id desc", p_int_documento);
        }
    }
}

namespace samcore
{
    /// <summary>
    /// Reglas de correo por estado y destinatarios de un documento.
    /// </summary>
    public class Correo
    {
        public static bool f_bol_tienaReglaXEstado(int p_int_estado, string p_str_eid)
        {
            return Convert.ToBoolean(BaseDatos.f_obj_escalar("select reglaCorreo from doc_estadoTipoDocumento where id=@p0", p_int_estado) ?? false);
        }

        /// <summary>
        /// Destinatarios posibles: solicitante, creador, responsable y cliente del documento.
        /// </summary>
        public static DataTable f_dtt_obtenerCorreos(int p_int_documento, int p_int_usuario, string p_str_eid)
        {
            return BaseDatos.f_dtt_consultar("select destinatario, correo, tipodestinatario from ("
                + " select d.nombreSolicitante as destinatario, d.correoSolicitante as correo, 'Solicitante' as tipodestinatario from doc_documento d where d.id=@p0"
                + " union all select u.nombre, u.correo, 'Creador' from doc_documento d join seg_usuario u on u.id = d.id_usuario_creo where d.id=@p0"
                + " union all select u.nombre, u.correo, 'Responsable' from doc_documento d join seg_usuario u on u.id = d.id_usuario_asignado where d.id=@p0"
                + " union all select t.tercero, t.correo, 'Cliente' from doc_documento d join ter_tercero t on t.id = d.id_tercero_cliente where d.id=@p0"
                + ") where coalesce(correo, '') <> ''", p_int_documento);
        }
    }
}
