// Stand-in for the maker's samcore document, attribute, equipment, failure, master-table,
// integration and purchase types, written from the callers in src/. Not the maker's code.
// Members whose job has not landed yet throw NotImplementedException.
using System;
using System.Data;
using Newtonsoft.Json.Linq;
using capadatos.samm_datos;

namespace samcore
{
    /// <summary>
    /// Consultas genericas sobre tablas y vistas.
    /// </summary>
    public class ConsultaBD
    {
        public DataTable f_dtt_consultaMaestros()
        {
            throw new NotImplementedException();
        }

        public DataTable f_dtt_datosXtabla(string p_str_tabla, string p_str_filtro, string p_str_campos, string p_str_eid)
        {
            return BaseDatos.f_dtt_consultarTabla(p_str_tabla, p_str_filtro, p_str_campos, "");
        }

        public int f_int_buscarValor(string p_str_campo, string p_str_valor, string p_str_tabla)
        {
            throw new NotImplementedException();
        }

        public string f_str_todasColumnas(string p_str_tabla, bool p_bol_todas)
        {
            throw new NotImplementedException();
        }
    }

    public class Miscelanea
    {
        public static JObject f_job_generarRespuesta(int p_int_codigo, string p_str_id, string p_str_mensaje, string p_str_traza)
        {
            throw new NotImplementedException();
        }

        public JArray f_jar_listarCamposXTabla(string p_str_tabla)
        {
            throw new NotImplementedException();
        }

        public string fp_nomTabla(string p_str_entidad)
        {
            throw new NotImplementedException();
        }
    }

    public class Correo
    {
        public static bool f_bol_tienaReglaXEstado(int p_int_estado, string p_str_eid)
        {
            throw new NotImplementedException();
        }

        public static DataTable f_dtt_obtenerCorreos(int p_int_documento, int p_int_usuario, string p_str_eid)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        public DataTable f_dtt_obtenerArchivoBase64(string p_str_ruta, string p_str_tabla, int p_int_registro, bool p_bol_principal)
        {
            throw new NotImplementedException();
        }
    }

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
            throw new NotImplementedException();
        }
    }

    public interface IDocumentoServicio
    {
        bool f_bol_subtipoconfigurdoXUsuario(int p_int_perfil, string p_str_tabla);
        int f_int_obtenerSubtipoXUsuario(int p_int_perfil, string p_str_tabla);
        string f_str_obtenerSubtipoXPerfil(int p_int_perfil, string p_str_tabla);
        DateTime f_dat_obtenerFechaLimite(int p_int_prioridad, DateTime p_dat_fecha);
    }

    public interface IDocumentoSolicitud
    {
        DataTable f_dtt_obtenerMisSolicitudes();
        string f_str_crearSolicitud(JObject p_job_documento, out doc_documento_solicitud p_obj_solicitud);
        DataTable f_dtt_consultarSolicitud(string p_str_filtro, string p_str_campos, string p_str_orden, string p_str_eid);
    }

    public interface IDocumentoOrdenTrabajo
    {
        string f_str_crearOT(JObject p_job_documento, out doc_documento_ot p_obj_ot);
    }

    public interface IDocumentoOrdenCompra
    {
        string f_str_crearOrdenCompra(JObject p_job_documento, out doc_documento_ordenCompra p_obj_ordenCompra);
    }

    public class FabricaDocumentos
    {
        public static IDocumentoServicio obtenerDocumentoServicio(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
        }

        public static IDocumentoSolicitud obtenerSolicitud(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
        }

        public static IDocumentoOrdenTrabajo obtenerOrdenTrabajo(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
        }

        public static IDocumentoOrdenCompra obtenerDocumentoOrdenCompra(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
        }
    }

    public interface ISubtipoDocumento
    {
        bool f_bol_cargarSolicitante(int p_int_subtipo);
    }

    public class FabricaSubtipoDocumento
    {
        public static ISubtipoDocumento f_obj_obtenerSubtipoDocumento(int p_int_usuario, string p_str_eid)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }
    }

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
            throw new NotImplementedException();
        }
    }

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
            throw new NotImplementedException();
        }

        public static IFalla obtenerFalla(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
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
                throw new NotImplementedException();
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
                throw new NotImplementedException();
            }
        }
}
}

namespace samcore.Comercial
{
    public interface IAsistenteCompras
    {
        DataTable f_dtt_obtenerComprasSugeridas();
    }

    public class FabricaAsistenteCompras
    {
        public static IAsistenteCompras obtenerAsistenteCompras(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        public static IPuntoIntegracion f_obj_obtenerPuntoIntegracion(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
        }

        public static ICampoIntegracion f_obj_obtenerCampoIntegracion(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
        }

        public static IEstadoIntegracion f_obj_obtenerEstadoIntegracion(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            throw new NotImplementedException();
        }
    }
}
