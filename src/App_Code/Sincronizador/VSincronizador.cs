/*
 * Manages integration systems, points, fields and states for the integration screens. The base
 * VAutenticacion constructor runs first and sets up the user service. Then each of the four
 * integration services is built from its factory with the authenticated client id, the company
 * code and the licence. f_dts_obtenerPuntosIntegracion gathers one system's points, fields and
 * states into a single DataSet. The field and state queries receive select lists that build HTML
 * edit and delete links inside SQL. The create methods parse JSON and pass it on, discarding the
 * entity returned through the out parameter; the delete methods forward the id.
 */
using Newtonsoft.Json.Linq;
using Sammmvc.App_Code.Seguridad;
using samcore.Sincronizador;
using System;
using System.Data;
using System.Web;

namespace Sammmvc.App_Code.Sincronizador
{
    public class VSincronizador : VAutenticacion, VISincronizador
    {
        private ISistemaIntegracion t_i_sistema;
        private IPuntoIntegracion t_i_punto;
        private ICampoIntegracion t_i_campo;
        private IEstadoIntegracion t_i_estado;

        public VSincronizador() {
            // f_int_clienteAutenticado runs once per service, four lookups in all, and each one
            // needs a user in session.
            t_i_sistema = FabricaSincronizador.f_obj_obtenerSistema(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_punto = FabricaSincronizador.f_obj_obtenerPuntoIntegracion(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_campo = FabricaSincronizador.f_obj_obtenerCampoIntegracion(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
            t_i_estado = FabricaSincronizador.f_obj_obtenerEstadoIntegracion(f_int_clienteAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
        }
        public DataSet f_dts_obtenerPuntosIntegracion(int p_int_idsistema)
        {
            DataSet t_dts_data = new DataSet();
            // Only active points of the given system; the TableName lets consumers find each table
            // in the DataSet by name.
            DataTable t_dtt_puntoIntegracion = t_i_punto.f_dtt_consultarPuntosIntegracion("active=1 and id_sistemaIntegrar=" + p_int_idsistema.ToString(), "","");
            t_dtt_puntoIntegracion.TableName = "puntoIntegracion";
            // A table that already belongs to another DataSet makes Tables.Add throw
            // ArgumentException, so a copy is added and the variable can be reused.
            t_dts_data.Tables.Add(t_dtt_puntoIntegracion.Copy());
             // The select list starts with two SQL string literals that evaluate to HTML anchors.
             // Their quotes are doubled so they survive as SQL literals. For id 7 the delete
             // column yields onclick='s_eliminarCampo(7)'. The edit column calls
             // s_cargarGestionCampo(false,point,"...") with the fields joined by '|' as
             // id|campoIntegracion|codigo|campoLocal|tablaAuxiliar|campoEnlace|valorXDefecto|tipoDato|longitud|esLlave|orden|id_puntoIntegracion.
             // The client must split in that order.
             t_dtt_puntoIntegracion = t_i_campo.f_dtt_consultarCampoIntegracion("active=1 and syn_puntoIntegracion_id_sistemaIntegrar=" + p_int_idsistema.ToString(),
                                              "'" + String.Format(t_str_estructuraEdicion, "s_cargarGestionCampo(false,'+cast(id_puntoIntegracion as varchar(10))+',\"'+cast(id as varchar(10))+'|'+" + String.Format(t_str_textoEscapado, "campoIntegracion") + "+'|'+" + String.Format(t_str_textoEscapado, "campoIntegracion_codigo") + "+'|'+" + String.Format(t_str_textoEscapado, "campoLocal") + "+'|'+" + String.Format(t_str_textoEscapado, "tablaAuxiliar") + "+'|'+" + String.Format(t_str_textoEscapado, "campoEnlace") + "+'|'+" + String.Format(t_str_textoEscapado, "valorXDefecto") + "+'|'+cast(tipoDato as varchar(10))+'|'+cast(longitud as varchar(10))+'|'+ cast(esLlave as varchar(1))+'|'+cast(orden as varchar(10))+'|'+cast(id_puntoIntegracion as varchar(10)) +'\")") + "','"
                                              + String.Format(t_str_estructuraEliminacion, "s_eliminarCampo('+cast(id as varchar(10)) +')") + "',"
                                              + "id,"
                                              + "campoIntegracion syn_campointegracion_campointegracion,"
                                              + "campoIntegracion_codigo syn_campointegracion_campointegracion_codigo,"
                                              + "campoLocal syn_campointegracion_campolocal,"
                                              + "tablaAuxiliar syn_campointegracion_tablaauxiliar,"
                                              + "campoEnlace syn_campointegracion_campoenlace,"
                                              + "valorXDefecto syn_campointegracion_valorxdefecto,"
                                              + "tipoDato syn_campointegracion_tipodato,"
                                              + "longitud syn_campointegracion_longitud,"
                                              + "esLlave syn_campointegracion_esllave,"
                                              + "orden syn_campointegracion_orden,"
                                              + "id_puntoIntegracion", "");
            t_dtt_puntoIntegracion.TableName = "campoIntegracion";
            t_dts_data.Tables.Add(t_dtt_puntoIntegracion.Copy());

             // Same pattern for states: the edit call gets
             // id|puntoIntegracion_estadoTipoDocumento|id_puntoIntegracion|id_estadoTipoDocumento,
             // and the delete call gets s_eliminarEstado(id).
             t_dtt_puntoIntegracion = t_i_estado.f_dtt_consultarEstadoIntegracion("active=1 and syn_puntoIntegracion_id_sistemaIntegrar=" + p_int_idsistema.ToString(),
                                              "'" + String.Format(t_str_estructuraEdicion, "s_cargarGestionEstado(false,'+cast(id_puntoIntegracion as varchar(10))+',\"'+cast(id as varchar(10))+'|'+" + String.Format(t_str_textoEscapado, "puntoIntegracion_estadoTipoDocumento") + "+'|'+cast(id_puntoIntegracion as varchar(10))+'|'+cast(id_estadoTipoDocumento as varchar(10)) +'\")") + "','"
                                              + String.Format(t_str_estructuraEliminacion, "s_eliminarEstado('+cast(id as varchar(10))+')") + "',"
                                              + "id,"
                                              + "puntoIntegracion_estadoTipoDocumento syn_puntointegracion_estadotipodocumento_puntointegracion_estadotipodocumento,"
                                              + "id_puntoIntegracion ,"
                                              + "id_estadoTipoDocumento syn_puntointegracion_estadotipodocumento_id_estadotipodocumento", "");


            t_dtt_puntoIntegracion.TableName = "estadoIntegracion";
            t_dts_data.Tables.Add(t_dtt_puntoIntegracion.Copy());
            // Returns the tables puntoIntegracion, campoIntegracion and estadoIntegracion, in that
            // order.
            return t_dts_data;
        }
        public DataTable f_dtt_obtenerSistemas(string p_str_filtro, string p_str_campo, string p_str_orden)
        {
            return t_i_sistema.f_dtt_consultarSistemaIntegracion(p_str_filtro, p_str_campo, p_str_orden);
        }
        public string f_str_crearCampoIntegracion(string p_str_json)
        {
            // Invalid JSON makes JObject.Parse throw before the service is called; the caller
            // receives only the service's result text.
            JObject t_obj_json = JObject.Parse(p_str_json);
            capadatos.samm_datos.syn_campoIntegracion t_obj_campo;
            return t_i_campo.f_str_guardarCampoIntegracion(t_obj_json, out t_obj_campo);
        }
        public string f_str_crearEstadoIntegracion(string p_str_json)
        {
            JObject t_obj_json = JObject.Parse(p_str_json);
            capadatos.samm_datos.syn_puntoIntegracion_estadoTipoDocumento t_obj_estado;
            return t_i_estado.f_str_guardarEstadoIntegracion(t_obj_json, out t_obj_estado);
        }
        public string f_str_crearPuntoIntegracion(string p_str_json)
        {
            JObject t_obj_json = JObject.Parse(p_str_json);
            capadatos.samm_datos.syn_puntoIntegracion t_obj_punto;
            return t_i_punto.f_str_guardarPuntoIntegracion(t_obj_json, out t_obj_punto);
        }
        public string f_str_crearSistemaIntegracion(string p_str_json)
        {
            JObject t_obj_json = JObject.Parse(p_str_json);
            capadatos.samm_datos.syn_sistemaIntegrar t_obj_sistemaIntegrar;
            return t_i_sistema.f_str_guardarSistemaIntegracion(t_obj_json, out t_obj_sistemaIntegrar);
        }
        public string f_str_eliminarCampoIntegracion(int p_int_idCampo)
        {
            return t_i_campo.f_str_eliminarCampoIntegracion(p_int_idCampo);
        }
        public string f_str_eliminarEstadoIntegracion(int p_int_idEstado)
        {
            return t_i_estado.f_str_eliminarEstadoIntegracion(p_int_idEstado);
        }
        public string f_str_eliminarPuntoIntegracion(int p_int_idPunto)
        {
            return t_i_punto.f_str_eliminarPuntoIntegracion(p_int_idPunto);
        }
        public string f_str_eliminarSistemaIntegracion(int p_int_idSistema)
        {
            return t_i_sistema.f_str_eliminarSistemaIntegracion(p_int_idSistema);
        }
        /// <summary>
        /// Quotes are written doubled because the template is embedded in a SQL string literal;
        /// they come out as single quotes in the generated HTML.
        /// </summary>
        private static string t_str_estructuraEliminacion = "<a class=''waves-effect waves-light'' onclick=''{0}'' ><i class=''material-icons'' >delete</i></a>";
        private static string t_str_estructuraEdicion = "<a class=''waves-effect waves-light''  onclick=''{0}'' ><i class=''material-icons'' >edit</i></a>";
        /// <summary>
        /// Escapa un campo de texto para la cadena javascript del onclick de edicion: \ y " para javascript, &amp; y ' para el atributo.
        /// </summary>
        private static string t_str_textoEscapado = "REPLACE(REPLACE(REPLACE(REPLACE({0},'&','&amp;'),'\\','\\\\'),'\"','\\\"'),'''','&#39;')";
    }
}
