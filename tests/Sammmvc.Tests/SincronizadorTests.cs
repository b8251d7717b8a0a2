/*
 * Tests the integration settings as admin: systems, their integration points, and each point's
 * fields and states. The main test creates the whole chain, reads it back from the rendered pages,
 * edits each level with partial JSON and then deletes it from the fields and states up to the
 * system. Every save and delete answers a JSON string "ok|<id>", checked and split by fp_str_id. A
 * second test checks that broken JSON and unknown ids are refused without touching the systems
 * table.
 */
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class SincronizadorTests
    {
        private readonly Pila t_pila;

        public SincronizadorTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        private static string fp_str_id(string p_str_respuesta)
        {
            // The whole body must be the JSON string "ok|<digits>"; anything else fails here, and
            // the digits are returned, e.g. "\"ok|12\"" gives "12".
            Assert.Matches("^\"ok\\|\\d+\"$", p_str_respuesta);
            return p_str_respuesta.Trim('"').Split('|')[1];
        }

        [Fact]
        public void Sistema_punto_campo_y_estado_se_crean_editan_y_eliminan()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            // An id of "0" creates the record; the id returned is then used as the parent of the
            // next level.
            string l_str_sistema = fp_str_id(l_nav.PostJson("Sincronizador/GuardarSistema", "{\"id\":\"0\",\"sistemaIntegrar\":\"Mesa de ayuda\",\"url\":\"http://mesa.local\",\"usuario\":\"samm\"}"));
            Assert.Contains("Mesa de ayuda", l_nav.Get("Sincronizador/Index"));
            // The details come back as JSON text holding escaped JSON, so the quotes appear
            // backslash-escaped and a space follows the colon.
            Assert.Contains("\\\"url\\\": \\\"http://mesa.local\\\"", l_nav.Post("Sincronizador/ObtenerDetallesistema", "p_str_idSistema=" + l_str_sistema).Content.ReadAsStringAsync().Result);

            string l_str_punto = fp_str_id(l_nav.PostJson("Sincronizador/GuardarPunto", "{\"id\":\"0\",\"id_sistemaIntegrar\":\"" + l_str_sistema + "\",\"puntoIntegracion\":\"Tickets\",\"tabla\":\"doc_documento.solicitud\",\"metodo\":\"POST\"}"));
            // valorXDefecto holds apostrophes to check how they are encoded in the page.
            string l_str_campo = fp_str_id(l_nav.PostJson("Sincronizador/GuardarCampo", "{\"id\":\"0\",\"id_puntoIntegracion\":\"" + l_str_punto + "\",\"campoIntegracion\":\"Asunto\",\"campoIntegracion_codigo\":\"SUBJ\",\"campoLocal\":\"descripcion\",\"valorXDefecto\":\"N/A 'pendiente'\",\"tipoDato\":\"1\",\"longitud\":\"80\",\"esLlave\":\"0\",\"orden\":\"1\"}"));
            string l_str_estado = fp_str_id(l_nav.PostJson("Sincronizador/GuardarEstado", "{\"id\":\"0\",\"id_puntoIntegracion\":\"" + l_str_punto + "\",\"puntoIntegracion_estadoTipoDocumento\":\"Al cerrar\",\"id_estadoTipoDocumento\":\"3\"}"));
            string l_str_puntos = l_nav.Get("Sincronizador/PuntoIntegracion?p_str_idSistema=" + l_str_sistema);
            Assert.Contains("<h5>Tickets (doc_documento.solicitud)</h5>", l_str_puntos);
            // The field is passed to the page as one pipe-joined string: id, name, code, local
            // field, two empty values, default (apostrophes as &#39;), type 1, length 80, key flag
            // 0, order 1 and the point id.
            Assert.Contains("s_cargarGestionCampo(false," + l_str_punto + ",\"" + l_str_campo + "|Asunto|SUBJ|descripcion|||N/A &#39;pendiente&#39;|1|80|0|1|" + l_str_punto + "\")", l_str_puntos);
            Assert.Contains("s_eliminarCampo(" + l_str_campo + ")", l_str_puntos);
            // A state is joined as id, name, point id and document state id.
            Assert.Contains("s_cargarGestionEstado(false," + l_str_punto + ",\"" + l_str_estado + "|Al cerrar|" + l_str_punto + "|3\")", l_str_puntos);
            Assert.Contains("s_eliminarEstado(" + l_str_estado + ")", l_str_puntos);
            Assert.Contains("id=\"id_puntoIntegracion\"", l_nav.Get("Sincronizador/GestionCampo?p_str_idPunto=" + l_str_punto));

            // Updates send only the id and the fields to change; the checks below show the other
            // values (code SUBJ, table doc_documento.solicitud) are kept.
            fp_str_id(l_nav.PostJson("Sincronizador/GuardarCampo", "{\"id\":\"" + l_str_campo + "\",\"campoIntegracion\":\"Titulo\"}"));
            fp_str_id(l_nav.PostJson("Sincronizador/GuardarEstado", "{\"id\":\"" + l_str_estado + "\",\"puntoIntegracion_estadoTipoDocumento\":\"Al anular\",\"id_estadoTipoDocumento\":\"4\"}"));
            fp_str_id(l_nav.PostJson("Sincronizador/GuardarPunto", "{\"id\":\"" + l_str_punto + "\",\"puntoIntegracion\":\"Casos\"}"));
            l_str_puntos = l_nav.Get("Sincronizador/PuntoIntegracion?p_str_idSistema=" + l_str_sistema);
            Assert.Contains("<h5>Casos (doc_documento.solicitud)</h5>", l_str_puntos);
            Assert.Contains("|Titulo|SUBJ|", l_str_puntos);
            Assert.Contains("|Al anular|" + l_str_punto + "|4\")", l_str_puntos);

            // Deletes go from fields and states to the point and then to the system, each answer
            // checked by fp_str_id.
            fp_str_id(l_nav.Post("Sincronizador/EliminarCampo", "p_str_idCampo=" + l_str_campo).Content.ReadAsStringAsync().Result);
            fp_str_id(l_nav.Post("Sincronizador/EliminarEstado", "p_str_idEstado=" + l_str_estado).Content.ReadAsStringAsync().Result);
            l_str_puntos = l_nav.Get("Sincronizador/PuntoIntegracion?p_str_idSistema=" + l_str_sistema);
            Assert.DoesNotContain("s_eliminarCampo(" + l_str_campo + ")", l_str_puntos);
            Assert.DoesNotContain("s_eliminarEstado(" + l_str_estado + ")", l_str_puntos);
            fp_str_id(l_nav.Post("Sincronizador/EliminarPunto", "p_str_idPunto=" + l_str_punto).Content.ReadAsStringAsync().Result);
            Assert.DoesNotContain("Casos", l_nav.Get("Sincronizador/PuntoIntegracion?p_str_idSistema=" + l_str_sistema));
            fp_str_id(l_nav.Post("Sincronizador/EliminarSistema", "p_str_idSistema=" + l_str_sistema).Content.ReadAsStringAsync().Result);
            Assert.DoesNotContain("Mesa de ayuda", l_nav.Get("Sincronizador/Index"));
        }

        [Fact]
        public void Json_invalido_o_id_desconocido_responde_error_y_no_cambia_nada()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            long l_lng_antes = (long)BaseDatos.f_obj_escalar("select count(*) from syn_sistemaIntegrar");
            // Truncated JSON makes the save fail with HTTP 500.
            Assert.Equal(500, (int)l_nav.Post("Sincronizador/GuardarSistema", "=" + System.Uri.EscapeDataString("{\"sistemaIntegrar\":")).StatusCode);
            // Deleting an unknown id answers the exact error string rather than an HTTP error.
            Assert.Equal("\"error|El registro no existe\"", l_nav.Post("Sincronizador/EliminarSistema", "p_str_idSistema=999").Content.ReadAsStringAsync().Result);
            Assert.Equal("\"error|El registro no existe\"", l_nav.Post("Sincronizador/EliminarCampo", "p_str_idCampo=999").Content.ReadAsStringAsync().Result);
            // The number of systems is the same as before the failed calls.
            Assert.Equal(l_lng_antes, BaseDatos.f_obj_escalar("select count(*) from syn_sistemaIntegrar"));
        }
    }
}
