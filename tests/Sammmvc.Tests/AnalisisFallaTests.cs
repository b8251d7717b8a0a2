/*
 * Exercises the fault-analysis screen over HTTP as an administrator. The catalog page lists each
 * fault as an h5 heading, followed by the inputs of that fault's analyses. JSON posts create
 * faults and analyses and answer with a quoted "ok|id" string. Malformed JSON is rejected without
 * writing rows. Later calls use ids read from earlier replies, so create, update and delete must
 * run in that order.
 */
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    /// <summary>
    /// Tests in the "pila" collection share the Pila passed to the constructor and run one at a
    /// time.
    /// </summary>
    [Collection("pila")]
    public class AnalisisFallaTests
    {
        private readonly Pila t_pila;

        public AnalisisFallaTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        [Fact]
        public void Cada_falla_del_catalogo_muestra_sus_analisis()
        {
            string l_str_html = t_pila.Navegador("admin", "Admin123").Get("AnalisisFalla/Index?p_str_idCatalogoEquipo=1");
            // Positions are compared so that each analysis input is checked to sit between its own
            // fault heading and the next one.
            int l_int_noArranca = l_str_html.IndexOf("<h5>No arranca</h5>");
            int l_int_sobrecalentamiento = l_str_html.IndexOf("<h5>Sobrecalentamiento</h5>");
            Assert.True(l_int_noArranca >= 0 && l_int_sobrecalentamiento > l_int_noArranca);
            int l_int_fusible = l_str_html.IndexOf("value=\"Fusible quemado\"");
            int l_int_filtro = l_str_html.IndexOf("value=\"Filtro de aire obstruido\"");
            Assert.True(l_int_fusible > l_int_noArranca && l_int_fusible < l_int_sobrecalentamiento);
            Assert.True(l_int_filtro > l_int_sobrecalentamiento);
            // A fault that belongs to another catalog must not appear for catalog 1.
            Assert.DoesNotContain("Fuga de agua", l_str_html);
        }

        [Fact]
        public void Crear_falla_y_analisis_actualizar_y_eliminar()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            string l_str_falla = l_nav.PostJson("AnalisisFalla/CrearFalla", "{\"falla\":\"Vibracion excesiva\",\"id_catalogoEquipo\":\"3\"}");
            Assert.Matches("^\"ok\\|\\d+\"$", l_str_falla);
            Assert.Contains("<h5>Vibracion excesiva</h5>", l_nav.Get("AnalisisFalla/Index?p_str_idCatalogoEquipo=3"));
            // A reply such as "ok|12" in quotes becomes ok|12 after trimming, and the part after
            // the bar is the id "12".
            string l_str_idFalla = l_str_falla.Trim('"').Split('|')[1];

            string l_str_analisis = l_nav.PostJson("AnalisisFalla/CrearAnalisisFalla", "{\"id_falla\":\"" + l_str_idFalla + "\",\"causa\":\"Desbalance\",\"efecto\":\"Ruido\",\"solucion\":\"Balancear el rotor\"}");
            string l_str_id = l_str_analisis.Trim('"').Split('|')[1];
            Assert.Contains("id=\"causa_" + l_str_id + "\" value=\"Desbalance\"", l_nav.Get("AnalisisFalla/Index?p_str_idCatalogoEquipo=3"));

            // The update sends only causa and must echo the same id.
            Assert.Equal("\"ok|" + l_str_id + "\"", l_nav.PostJson("AnalisisFalla/ActualizarAnalisisFalla", "{\"id\":\"" + l_str_id + "\",\"causa\":\"Rotor desbalanceado\"}"));
            Assert.Contains("value=\"Rotor desbalanceado\"", l_nav.Get("AnalisisFalla/Index?p_str_idCatalogoEquipo=3"));

            // Delete is a form post, so its raw body is read here.
            Assert.Equal("\"ok|" + l_str_id + "\"", l_nav.Post("AnalisisFalla/EliminarAnalisisFalla", "p_str_idAnalisisFalla=" + l_str_id).Content.ReadAsStringAsync().Result);
            Assert.DoesNotContain("causa_" + l_str_id + "\"", l_nav.Get("AnalisisFalla/Index?p_str_idCatalogoEquipo=3"));
        }

        [Fact]
        public void Json_invalido_responde_error_y_no_cambia_nada()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            long l_lng_antes = (long)BaseDatos.f_obj_escalar("select count(*) from equ_analisisFalla");
            // A truncated object and an array both map to the generic save error, and the row
            // count must match the one taken before.
            Assert.Equal("\"error|No fue posible guardar la informacion\"", l_nav.PostJson("AnalisisFalla/CrearAnalisisFalla", "{causa sin cerrar"));
            Assert.Equal("\"error|No fue posible guardar la informacion\"", l_nav.PostJson("AnalisisFalla/ActualizarAnalisisFalla", "[1,"));
            Assert.Equal(l_lng_antes, BaseDatos.f_obj_escalar("select count(*) from equ_analisisFalla"));
        }
    }
}
