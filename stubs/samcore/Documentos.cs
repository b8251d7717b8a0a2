// Stand-in for the maker's samcore failure-analysis, master-table, state, integration and purchase
// types, written from the callers in src/. Not the maker's code.
using System;
using System.Data;
using Newtonsoft.Json.Linq;
using capadatos.samm_datos;

namespace samcore
{
    public interface IAnalisisFalla
    {
        DataTable f_dtt_obtenerAnalisisFalla(int p_int_catalogoEquipo);
        string f_str_crearAnalisisFalla(JObject p_job_analisis, out equ_analisisFalla p_obj_analisis);
        string f_str_actualizarAnalisisFalla(JObject p_job_analisis, out equ_analisisFalla p_obj_analisis);
        bool f_bol_eliminarAnalisisFalla(int p_int_id, out string p_str_mensaje);
    }

    public interface IFalla
    {
        string f_str_crearFalla(JObject p_job_falla, out equ_falla p_obj_falla);
    }

    public class FabricaFalla
    {
        public static IAnalisisFalla obtenerAnalisisFalla(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Falla();
        }

        public static IFalla obtenerFalla(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Falla();
        }
    }

    /// <summary>
    /// Fallas por catalogo de equipo (equ_falla) y sus analisis (equ_analisisFalla).
    /// </summary>
    public class Falla : IAnalisisFalla, IFalla
    {
        /// <summary>
        /// Analisis de las fallas del catalogo; una falla sin analisis sale con id vacio.
        /// </summary>
        public DataTable f_dtt_obtenerAnalisisFalla(int p_int_catalogoEquipo)
        {
            return BaseDatos.f_dtt_consultar("select a.id, f.falla, f.id as id_falla, a.causa, a.efecto, a.solucion from equ_falla f"
                + " left join equ_analisisFalla a on a.id_falla = f.id where f.id_catalogoEquipo=@p0 and f.active=1 order by f.id, a.id", p_int_catalogoEquipo);
        }

        public string f_str_crearAnalisisFalla(JObject p_job_analisis, out equ_analisisFalla p_obj_analisis)
        {
            p_obj_analisis = new equ_analisisFalla();
            if (BaseDatos.f_obj_escalar("select id from equ_falla where id=@p0", (int?)p_job_analisis["id_falla"]) == null)
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "fallaNoExiste");
            }
            p_job_analisis.Remove("id");
            return Maestro.f_str_guardar("equ_analisisFalla", p_job_analisis, out p_obj_analisis.a_int_id);
        }

        public string f_str_actualizarAnalisisFalla(JObject p_job_analisis, out equ_analisisFalla p_obj_analisis)
        {
            p_obj_analisis = new equ_analisisFalla();
            return Maestro.f_str_guardar("equ_analisisFalla", p_job_analisis, out p_obj_analisis.a_int_id);
        }

        public bool f_bol_eliminarAnalisisFalla(int p_int_id, out string p_str_mensaje)
        {
            p_str_mensaje = Maestro.f_str_eliminar("equ_analisisFalla", p_int_id);
            return p_str_mensaje.StartsWith("ok|");
        }

        public string f_str_crearFalla(JObject p_job_falla, out equ_falla p_obj_falla)
        {
            p_obj_falla = new equ_falla();
            if (string.IsNullOrEmpty((string)p_job_falla["falla"]))
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "fallaSinNombre");
            }
            p_job_falla.Remove("id");
            return Maestro.f_str_guardar("equ_falla", p_job_falla, out p_obj_falla.a_int_id);
        }
    }

    /// <summary>
    /// Consulta, guardado y borrado de registros: los maestros responden con Miscelanea, los demas
    /// con ok|id o error|mensaje.
    /// </summary>
    internal static class Maestro
    {
        public static DataTable f_dtt_consultar(string p_str_tabla, string p_str_filtro, string p_str_campos)
        {
            return BaseDatos.f_dtt_consultarTabla(p_str_tabla, p_str_filtro, p_str_campos, "id");
        }

        public static JObject f_job_guardar(string p_str_tabla, string p_str_json)
        {
            int l_int_id = BaseDatos.f_int_guardarRegistro(p_str_tabla, JObject.Parse(p_str_json));
            return l_int_id > 0 ? Miscelanea.f_job_generarRespuesta(1, l_int_id.ToString(), Aplicacion.f_str_textoRecurso("res_mensajes", "registroGuardado"), "")
                : Miscelanea.f_job_generarRespuesta(0, "", Aplicacion.f_str_textoRecurso("res_mensajes", "registroNoExiste"), "");
        }

        public static JObject f_job_eliminar(string p_str_tabla, int p_int_id)
        {
            return fp_bol_eliminar(p_str_tabla, p_int_id)
                ? Miscelanea.f_job_generarRespuesta(1, p_int_id.ToString(), Aplicacion.f_str_textoRecurso("res_mensajes", "registroEliminado"), "")
                : Miscelanea.f_job_generarRespuesta(0, p_int_id.ToString(), Aplicacion.f_str_textoRecurso("res_mensajes", "registroNoExiste"), "");
        }

        public static string f_str_guardar(string p_str_tabla, JObject p_job, out int p_int_id)
        {
            p_int_id = BaseDatos.f_int_guardarRegistro(p_str_tabla, p_job);
            return p_int_id > 0 ? "ok|" + p_int_id : "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "registroNoExiste");
        }

        public static string f_str_eliminar(string p_str_tabla, int p_int_id)
        {
            return fp_bol_eliminar(p_str_tabla, p_int_id) ? "ok|" + p_int_id : "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "registroNoExiste");
        }

        private static bool fp_bol_eliminar(string p_str_tabla, int p_int_id)
        {
            return BaseDatos.f_int_ejecutar("delete from " + p_str_tabla + " where id=@p0", p_int_id) > 0;
        }
    }
}

namespace samcore.Utilitario.Archivo
{
    public interface ITipoArchivo
    {
        DataTable f_dtt_consularTipoArchivo(string p_str_filtro, string p_str_campos);
        JObject f_obj_crearTipoArchivo(string p_str_json);
        JObject f_obj_eliminarTipoArchivo(int p_int_id);
    }

    /// <summary>
    /// Maestro de tipos de archivo (tabla gen_tipoarchivo).
    /// </summary>
    public class TipoArchivo : ITipoArchivo
    {
        public DataTable f_dtt_consularTipoArchivo(string p_str_filtro, string p_str_campos)
        {
            return Maestro.f_dtt_consultar("gen_tipoarchivo", p_str_filtro, p_str_campos);
        }

        public JObject f_obj_crearTipoArchivo(string p_str_json)
        {
            return Maestro.f_job_guardar("gen_tipoarchivo", p_str_json);
        }

        public JObject f_obj_eliminarTipoArchivo(int p_int_id)
        {
            return Maestro.f_job_eliminar("gen_tipoarchivo", p_int_id);
        }
    }
}

namespace samcore.Utilitario
{
    /// <summary>
    /// Tipos de documentos; los llamadores los nombran Documento.X bajo using samcore.Utilitario.
    /// </summary>
    public static class Documento
    {
        public interface ITipoPendiente
        {
            DataTable f_dtt_consularTipoPendiente(string p_str_filtro, string p_str_campos);
            JObject f_obj_crearTipoPendiente(string p_str_json);
            JObject f_obj_eliminarTipoPendiente(int p_int_id);
        }

        public class FabricaTipoPendiente
        {
            public static ITipoPendiente f_obj_obtenerTipoPendiente(int p_int_usuario, string p_str_eid, string p_str_licencia)
            {
                return new TipoPendiente();
            }
        }

        /// <summary>
        /// Maestro de tipos de pendiente (tabla doc_tipopendiente).
        /// </summary>
        public class TipoPendiente : ITipoPendiente
        {
            public DataTable f_dtt_consularTipoPendiente(string p_str_filtro, string p_str_campos)
            {
                return Maestro.f_dtt_consultar("doc_tipopendiente", p_str_filtro, p_str_campos);
            }

            public JObject f_obj_crearTipoPendiente(string p_str_json)
            {
                return Maestro.f_job_guardar("doc_tipopendiente", p_str_json);
            }

            public JObject f_obj_eliminarTipoPendiente(int p_int_id)
            {
                return Maestro.f_job_eliminar("doc_tipopendiente", p_int_id);
            }
        }

        public interface IEstadoTipoDocumento
        {
            DataTable f_dtt_obtenerEstadosDestino(int p_int_documento);
            doc_estadoTipoDocumento f_obj_obtenerEstadoDocumento(int p_int_estado, int p_int_usuario);
            DataTable f_dtt_obtenerMotivosXEstado(int p_int_estado);
            DataTable f_dtt_obtenerEstadosXDocumento(int p_int_documento);
        }

        public class FabricaEstadoTipoDocumento
        {
            public static IEstadoTipoDocumento f_obj_obtenerEstadoTipoDocumento(int p_int_usuario, string p_str_eid)
            {
                return new EstadoTipoDocumento();
            }
        }

        /// <summary>
        /// Estados de los documentos, sus transiciones permitidas, motivos e historial.
        /// </summary>
        public class EstadoTipoDocumento : IEstadoTipoDocumento
        {
            /// <summary>
            /// Estados a los que puede pasar el documento desde su estado actual.
            /// </summary>
            public DataTable f_dtt_obtenerEstadosDestino(int p_int_documento)
            {
                return BaseDatos.f_dtt_consultar("select e.estadoTipoDocumento, e.id from doc_documento d join doc_transicionEstado t on t.id_estadoOrigen = d.id_estadoTipoDocumento"
                    + " join doc_estadoTipoDocumento e on e.id = t.id_estadoDestino where d.id=@p0 and e.active=1 order by e.id", p_int_documento);
            }

            public doc_estadoTipoDocumento f_obj_obtenerEstadoDocumento(int p_int_estado, int p_int_usuario)
            {
                return new doc_estadoTipoDocumento(p_int_estado, p_int_usuario);
            }

            public DataTable f_dtt_obtenerMotivosXEstado(int p_int_estado)
            {
                return BaseDatos.f_dtt_consultar("select motivoestado, id from doc_motivoestado where id_estadoTipoDocumento=@p0 and active=1 order by id", p_int_estado);
            }

            /// <summary>
            /// Historial de estados del documento, del mas antiguo al mas reciente.
            /// </summary>
            public DataTable f_dtt_obtenerEstadosXDocumento(int p_int_documento)
            {
                return BaseDatos.f_dtt_consultar("select h.id, e.estadoTipoDocumento, h.notas, u.nombre as usuario, h.fecha from doc_documento_estadoTipoDocumento h"
                    + " join doc_estadoTipoDocumento e on e.id = h.id_estadoTipoDocumento left join seg_usuario u on u.id = h.id_usuario where h.id_documento=@p0 order by h.fecha, h.id", p_int_documento);
            }
        }
    }
}

namespace samcore.Comercial
{
    /// <summary>
    /// Ordenes de compra (doc_documento con sus items en doc_itemDocumento).
    /// </summary>
    public class DocumentoOrdenCompra : DocumentoBase, IDocumentoOrdenCompra
    {
        public DocumentoOrdenCompra(int p_int_usuario) : base(p_int_usuario)
        {
        }

        public string f_str_crearOrdenCompra(JObject p_job_documento, out doc_documento_ordenCompra p_obj_ordenCompra)
        {
            p_obj_ordenCompra = new doc_documento_ordenCompra();
            JArray l_jar_items = p_job_documento["doc_itemDocumento"] as JArray;
            if (l_jar_items == null || l_jar_items.Count == 0)
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "ordenSinItems");
            }
            p_job_documento.Remove("id");
            string l_str_respuesta = f_str_guardar("doc_documento.ordenCompra", p_job_documento, p_obj_ordenCompra);
            for (int i = 0; p_obj_ordenCompra.a_int_id > 0 && i < l_jar_items.Count; i++)
            {
                BaseDatos.f_int_ejecutar("insert into doc_itemDocumento (id_documento, id_catalogo, costoEjecutado) values (@p0, @p1, @p2)",
                    p_obj_ordenCompra.a_int_id, (int)l_jar_items[i]["id_catalogo"], (double)l_jar_items[i]["costoEjecutado"]);
            }
            return l_str_respuesta;
        }
    }

    public interface IAsistenteCompras
    {
        DataTable f_dtt_obtenerComprasSugeridas();
    }

    public class FabricaAsistenteCompras : IAsistenteCompras
    {
        public static IAsistenteCompras obtenerAsistenteCompras(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new FabricaAsistenteCompras();
        }

        /// <summary>
        /// Productos sugeridos para compra con cada proveedor que los ofrece y su costo.
        /// </summary>
        public DataTable f_dtt_obtenerComprasSugeridas()
        {
            return BaseDatos.f_dtt_consultar("select c.id_producto, p.catalogo as producto, c.id_proveedor, t.tercero as proveedor, c.costo, c.observaciones from com_compraSugerida c"
                + " join inv_catalogo p on p.id = c.id_producto join ter_tercero t on t.id = c.id_proveedor where c.active=1 order by c.id_producto, c.costo");
        }
    }
}

namespace samcore.Sincronizador
{
    public interface ISistemaIntegracion
    {
        DataTable f_dtt_consultarSistemaIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden);
        string f_str_guardarSistemaIntegracion(JObject p_job_sistema, out syn_sistemaIntegrar p_obj_sistema);
        string f_str_eliminarSistemaIntegracion(int p_int_id);
    }

    public interface IPuntoIntegracion
    {
        DataTable f_dtt_consultarPuntosIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden);
        string f_str_guardarPuntoIntegracion(JObject p_job_punto, out syn_puntoIntegracion p_obj_punto);
        string f_str_eliminarPuntoIntegracion(int p_int_id);
    }

    public interface ICampoIntegracion
    {
        DataTable f_dtt_consultarCampoIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden);
        string f_str_guardarCampoIntegracion(JObject p_job_campo, out syn_campoIntegracion p_obj_campo);
        string f_str_eliminarCampoIntegracion(int p_int_id);
    }

    public interface IEstadoIntegracion
    {
        DataTable f_dtt_consultarEstadoIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden);
        string f_str_guardarEstadoIntegracion(JObject p_job_estado, out syn_puntoIntegracion_estadoTipoDocumento p_obj_estado);
        string f_str_eliminarEstadoIntegracion(int p_int_id);
    }

    public class FabricaSincronizador
    {
        public static ISistemaIntegracion f_obj_obtenerSistema(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Integracion();
        }

        public static IPuntoIntegracion f_obj_obtenerPuntoIntegracion(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Integracion();
        }

        public static ICampoIntegracion f_obj_obtenerCampoIntegracion(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Integracion();
        }

        public static IEstadoIntegracion f_obj_obtenerEstadoIntegracion(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new Integracion();
        }
    }

    /// <summary>
    /// Sistemas de integracion, sus puntos, campos y estados (tablas syn_*). Guardar crea o
    /// actualiza por "id" y responde ok|id; eliminar responde ok|id o error|mensaje.
    /// </summary>
    public class Integracion : ISistemaIntegracion, IPuntoIntegracion, ICampoIntegracion, IEstadoIntegracion
    {
        public DataTable f_dtt_consultarSistemaIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden)
        {
            return BaseDatos.f_dtt_consultarTabla("syn_sistemaIntegrar", p_str_filtro, p_str_campos, p_str_orden);
        }

        public string f_str_guardarSistemaIntegracion(JObject p_job_sistema, out syn_sistemaIntegrar p_obj_sistema)
        {
            p_obj_sistema = new syn_sistemaIntegrar();
            return Maestro.f_str_guardar("syn_sistemaIntegrar", p_job_sistema, out p_obj_sistema.a_int_id);
        }

        /// <summary>
        /// Borra el sistema con sus puntos, y los campos y estados de esos puntos.
        /// </summary>
        public string f_str_eliminarSistemaIntegracion(int p_int_id)
        {
            BaseDatos.f_int_ejecutar("delete from syn_campoIntegracion where id_puntoIntegracion in (select id from syn_puntoIntegracion where id_sistemaIntegrar=@p0)", p_int_id);
            BaseDatos.f_int_ejecutar("delete from syn_puntoIntegracion_estadoTipoDocumento where id_puntoIntegracion in (select id from syn_puntoIntegracion where id_sistemaIntegrar=@p0)", p_int_id);
            BaseDatos.f_int_ejecutar("delete from syn_puntoIntegracion where id_sistemaIntegrar=@p0", p_int_id);
            return Maestro.f_str_eliminar("syn_sistemaIntegrar", p_int_id);
        }

        public DataTable f_dtt_consultarPuntosIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden)
        {
            return BaseDatos.f_dtt_consultarTabla("syn_puntoIntegracion", p_str_filtro, p_str_campos, p_str_orden);
        }

        public string f_str_guardarPuntoIntegracion(JObject p_job_punto, out syn_puntoIntegracion p_obj_punto)
        {
            p_obj_punto = new syn_puntoIntegracion();
            return Maestro.f_str_guardar("syn_puntoIntegracion", p_job_punto, out p_obj_punto.a_int_id);
        }

        /// <summary>
        /// Borra el punto con sus campos y estados.
        /// </summary>
        public string f_str_eliminarPuntoIntegracion(int p_int_id)
        {
            BaseDatos.f_int_ejecutar("delete from syn_campoIntegracion where id_puntoIntegracion=@p0", p_int_id);
            BaseDatos.f_int_ejecutar("delete from syn_puntoIntegracion_estadoTipoDocumento where id_puntoIntegracion=@p0", p_int_id);
            return Maestro.f_str_eliminar("syn_puntoIntegracion", p_int_id);
        }

        public DataTable f_dtt_consultarCampoIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden)
        {
            return BaseDatos.f_dtt_consultarTabla("syn_campoIntegracion_consulta", p_str_filtro, p_str_campos, p_str_orden);
        }

        public string f_str_guardarCampoIntegracion(JObject p_job_campo, out syn_campoIntegracion p_obj_campo)
        {
            p_obj_campo = new syn_campoIntegracion();
            return Maestro.f_str_guardar("syn_campoIntegracion", p_job_campo, out p_obj_campo.a_int_id);
        }

        public string f_str_eliminarCampoIntegracion(int p_int_id)
        {
            return Maestro.f_str_eliminar("syn_campoIntegracion", p_int_id);
        }

        public DataTable f_dtt_consultarEstadoIntegracion(string p_str_filtro, string p_str_campos, string p_str_orden)
        {
            return BaseDatos.f_dtt_consultarTabla("syn_puntoIntegracion_estadoTipoDocumento_consulta", p_str_filtro, p_str_campos, p_str_orden);
        }

        public string f_str_guardarEstadoIntegracion(JObject p_job_estado, out syn_puntoIntegracion_estadoTipoDocumento p_obj_estado)
        {
            p_obj_estado = new syn_puntoIntegracion_estadoTipoDocumento();
            return Maestro.f_str_guardar("syn_puntoIntegracion_estadoTipoDocumento", p_job_estado, out p_obj_estado.a_int_id);
        }

        public string f_str_eliminarEstadoIntegracion(int p_int_id)
        {
            return Maestro.f_str_eliminar("syn_puntoIntegracion_estadoTipoDocumento", p_int_id);
        }
    }
}
