/*
 * Drives the service-request and work-order forms end to end. The creation form is checked for its
 * fields. The helper actions for attributes, dependent controls, requester data and limit dates
 * are queried. JSON posts create or update documents, and the results are checked in the database
 * and in the listings. Invalid posts are shown not to add documents by comparing the document
 * count before and after. The generic grid and the advanced search are checked for grouping and
 * for their "text:id" output.
 */
using System;
using System.Text.RegularExpressions;
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class DocumentosTests
    {
        private readonly Pila t_pila;

        public DocumentosTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        /// <summary>
        /// Counts all rows in doc_documento; the count is compared before and after a post to show
        /// whether a document was added.
        /// </summary>
        private static long fp_lng_documentos()
        {
            return (long)BaseDatos.f_obj_escalar("select count(*) from doc_documento");
        }

        [Fact]
        public void Nueva_solicitud_muestra_sus_campos_y_al_guardar_aparece_en_mis_solicitudes()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            string l_str_formulario = l_nav.Get("Samm/CrearSOL");
            // Each list control has a hidden "_coleccion" input that holds its options as
            // comma-separated "label:id" pairs.
            Assert.Contains("id=\"id_subtipoDocumento_coleccion\" type=\"hidden\" value=\"Solicitud de servicio:1\"", l_str_formulario);
            Assert.Contains("id=\"id_sucursal_coleccion\" type=\"hidden\" value=\"Sede Norte:1,Sede Sur:2\"", l_str_formulario);
            Assert.Contains("id=\"fechaLimite\"", l_str_formulario);
            Assert.Contains("id=\"horasEstimadas\" autocomplete=\"off\" type=\"number\"", l_str_formulario);
            Assert.Contains("id=\"esUrgente\" type=\"checkbox\"", l_str_formulario);
            Assert.DoesNotContain("</>", l_str_formulario);

            string l_str_atributos = l_nav.Get("Samm/ObtenerAtributosXSubtipo?p_str_idSubtipo=1");
            Assert.Contains("id=\"atr_1_coleccion\" type=\"hidden\" value=\"Produccion:1,Servicios generales:2\"", l_str_atributos);
            Assert.Contains("id=\"div_atr_2\"", l_str_atributos);
            // The subtype does not offer atr_3 directly; it is loaded as a control that depends on
            // option 3, as the next call checks.
            Assert.DoesNotContain("atr_3", l_str_atributos);
            Assert.Contains("id=\"atr_3\"", l_nav.Get("Samm/ObtenerControlesDependientes?p_str_idOpcionPadre=3&p_str_documento="));
            Assert.Contains("\"nombreSolicitante\": \"Carlos Cliente\"", l_nav.Get("Samm/ObtenerDatosSolicitanteAutenticado?p_str_subitpo=1"));
            // Subtype 2 returns no requester data, while subtype 1 returns the logged-in user's
            // name.
            Assert.Equal("", l_nav.Get("Samm/ObtenerDatosSolicitanteAutenticado?p_str_subitpo=2"));
            // The limit date is derived from priority 3 and the given start date.
            Assert.Equal("2026-12-20", l_nav.Get("Samm/ObtenerFechaLimite?p_str_idPrioridad=3&p_str_fecha=2026-12-13"));

            string l_str_respuesta = l_nav.PostJson("Samm/CrearSOL", "{\"id\":\"0\",\"id_subtipoDocumento\":\"1\",\"id_tercero_cliente\":\"1\",\"id_sucursal\":\"2\",\"id_prioridad\":\"3\","
                + "\"descripcion\":\"Fuga en la valvula\",\"esUrgente\":\"1\",\"atributos\":[{\"id\":\"atr_1\",\"valor\":\"2\"},{\"id\":\"atr_3\",\"valor\":\"4\"}]}");
            // The reply has the form "ok|id|SOL-n" inside quotes. Splitting on the bar leaves the
            // quote on the first part, so element 1 is the bare id.
            Assert.Matches("^\"ok\\|\\d+\\|SOL-\\d+\"$", l_str_respuesta);
            string l_str_id = l_str_respuesta.Split('|')[1];
            Assert.Equal("Abierta", BaseDatos.f_obj_escalar("select doc_estadoTipoDocumento_estadoTipoDocumento from doc_documento_solicitud where id=@p0", l_str_id));
            // The dependent attribute atr_3 is stored as a row keyed by the new document's id.
            Assert.Equal("4", BaseDatos.f_obj_escalar("select valor from doc_documentoAtributo where id_documento=@p0 and id_atributo=3", l_str_id));
            Assert.Contains(">Fuga en la valvula<", l_nav.Get("MisSolicitudes/ObtenerMisSolicitudes"));
        }

        [Fact]
        public void Editar_muestra_los_valores_guardados_y_actualiza_la_misma_solicitud()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            string l_str_formulario = l_nav.Get("Samm/CrearSOL?id=2");
            Assert.Contains("id=\"id\" value=\"2\"", l_str_formulario);
            Assert.Contains("value=\"Sede Sur\"", l_str_formulario);
            Assert.Contains("value=\"La bomba no arranca\"", l_str_formulario);
            Assert.Contains("id=\"txt_atr_1\" type=\"text\" class=\"autocomplete\" autocomplete=\"off\" tabla=\"\" filtro=\"\" filtroBUS=\"\" campo=\"\" value=\"Servicios generales\"", l_str_formulario);

            long l_lng_antes = fp_lng_documentos();
            // Posting with id 2 updates that request, so its number and the document count stay
            // the same.
            Assert.StartsWith("\"ok|2|SOL-2", l_nav.PostJson("Samm/CrearSOL", "{\"id\":\"2\",\"descripcion\":\"La bomba no arranca en frio\",\"atributos\":[{\"id\":\"atr_1\",\"valor\":\"1\"}]}"));
            Assert.Equal(l_lng_antes, fp_lng_documentos());
            Assert.Contains("value=\"La bomba no arranca en frio\"", l_nav.Get("Samm/CrearSOL?id=2"));
        }

        [Fact]
        public void Orden_de_trabajo_del_equipo_ofrece_las_sucursales_de_su_cliente_y_aparece_en_sus_ordenes()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            Assert.Contains("'/Samm/CrearOT?tercero=' + document.getElementById('hdd_terceroEquipo').value", l_nav.Get("Samm/Index"));
            // The client id of equipment 2 is read from its header and passed to the order form,
            // as the index page's script does.
            string l_str_tercero = Regex.Match(l_nav.Get("Samm/CabeceraEquipo/2"), "id=\"hdd_terceroEquipo\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value;
            string l_str_formulario = l_nav.Get("Samm/CrearOT?tercero=" + l_str_tercero);
            Assert.Contains("id=\"id_usuario_asignado_coleccion\"", l_str_formulario);
            Assert.Contains("id=\"id_sucursal_coleccion\" type=\"hidden\" value=\"Sede Norte:1,Sede Sur:2\"", l_str_formulario);
            string l_str_respuesta = l_nav.PostJson("Samm/CrearOT", "{\"id_subtipoDocumento\":\"3\",\"id_tercero_cliente\":\"1\",\"id_sucursal\":\"2\",\"id_equipo\":\"2\",\"descripcion\":\"Cambio de sello\"}");
            Assert.Matches("^\"ok\\|\\d+\\|OTC-\\d+\"$", l_str_respuesta);
            // The filter is the URL-encoded form of id_equipo=2.
            string l_str_grilla = l_nav.Get("Samm/ConsultarGrilla?p_str_id=g&p_str_tabla=doc_documento.ot&p_str_filtro=id_equipo%3D2&p_str_campo=&p_str_grupo=");
            Assert.Contains(">Cambio de sello<", l_str_grilla);
            Assert.Contains("data-label=\"Sucursal\">Sede Sur<", l_str_grilla);
            // The grid row links to the order by the id taken from the create reply.
            Assert.Contains("tab=doc_documento_ot&id=" + l_str_respuesta.Split('|')[1], l_str_grilla);
        }

        /// <summary>
        /// The three cases are an empty required description, a subtype that belongs to another
        /// document table, and text that is not JSON; each returns its own error and none may add a
        /// document.
        /// </summary>
        [Theory]
        [InlineData("{\"id_subtipoDocumento\":\"1\",\"descripcion\":\"\"}", "\"error|El campo Descripcion es obligatorio\"")]
        [InlineData("{\"id_subtipoDocumento\":\"3\",\"descripcion\":\"subtipo de otra tabla\"}", "\"error|El tipo de documento no es valido\"")]
        [InlineData("{no es json", "\"error|No fue posible guardar la informacion\"")]
        public void Guardar_con_datos_invalidos_responde_error_y_no_guarda(string p_str_json, string p_str_esperado)
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            long l_lng_antes = fp_lng_documentos();
            Assert.Equal(p_str_esperado, l_nav.PostJson("Samm/CrearSOL", p_str_json));
            Assert.Equal(l_lng_antes, fp_lng_documentos());
        }

        [Fact]
        public void Grilla_generica_se_agrupa_y_la_busqueda_responde_texto_e_id()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            // Grouping by id_tercero gives one list item per client, while each row still links to
            // its own record by id.
            string l_str_grilla = l_nav.Get("Samm/ConsultarGrilla?p_str_id=g&p_str_tabla=ter_sucursal&p_str_filtro=&p_str_campo=sucursal,id_tercero,id&p_str_grupo=id_tercero");
            Assert.Contains("<li id=\"li_1\"", l_str_grilla);
            Assert.Contains("<li id=\"li_2\"", l_str_grilla);
            Assert.Contains("tab=ter_sucursal&id=3", l_str_grilla);
            // The search returns matching rows as "label:id" pairs, limited here to client 1.
            Assert.Equal("Sede Norte:1,Sede Sur:2", l_nav.Get("Samm/ConsultarBusquedaAvanzada?p_str_tabla=ter_sucursal&p_str_filtro=id_tercero%3D1&p_str_campo=sucursal"));
        }
    }
}
