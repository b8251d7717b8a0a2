/*
 * Drives the equipment search and the equipment detail sections over HTTP as the signed-in client
 * user, against the shared stack from the "pila" collection. The search tests pull the ids of the
 * s_abrirEquipo calls out of the returned HTML and compare them in order. The detail tests request
 * the header, basic info, components, plans, requests and work-order sections for known ids and
 * check the rendered fragments. A last test checks that an unknown or missing id gives sections
 * with no data rows.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Sammmvc.Tests
{
    /// <summary>
    /// Every class in the "pila" collection gets the one Pila instance through its constructor, so
    /// all of them work against the same running stack and database.
    /// </summary>
    [Collection("pila")]
    public class EquiposTests
    {
        private readonly Pila t_pila;

        public EquiposTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        private static string[] fp_arr_equipos(string p_str_html)
        {
            // Captures the digits inside each s_abrirEquipo('N') call in document order, so HTML
            // holding s_abrirEquipo('3') and then s_abrirEquipo('4') gives ["3","4"]; Assert.Equal
            // then also checks the order of the results.
            return Regex.Matches(p_str_html, "s_abrirEquipo\\('(\\d+)'\\)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// porComponente is appended without escaping; the cases expect "1" and "true" to give the
        /// same ids for their terms, "0" to give 1 and 2 for "SN-" where "1" gives 3 and 4, and a
        /// term with an apostrophe to match nothing.
        /// </summary>
        [Theory]
        [InlineData("compres", "", new[] { "1", "3", "4" })]
        [InlineData("SN-", "1", new[] { "3", "4" })]
        [InlineData("EQ-00", "true", new[] { "3", "4" })]
        [InlineData("SN-", "0", new[] { "1", "2" })]
        [InlineData("o'neil", "false", new string[0])]
        public void Busqueda_por_nombre_codigo_o_serial_respeta_el_filtro_de_componentes(string p_str_palabra, string p_str_componente, string[] p_arr_esperados)
        {
            string l_str_html = t_pila.Navegador("cliente", "Cliente123").Get("Samm/BuscarEquipo?palabraClave=" + System.Uri.EscapeDataString(p_str_palabra) + "&porComponente=" + p_str_componente);
            Assert.Equal(p_arr_esperados, fp_arr_equipos(l_str_html));
        }

        [Fact]
        public void Codigo_exacto_abre_el_equipo_y_sus_secciones()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            // An exact code answers with a script that opens that equipment directly instead of
            // listing matches.
            Assert.Contains("<script>s_abrirEquipo('1');</script>", l_nav.Get("Samm/BuscarEquipo?palabraClave=EQ-001&porComponente="));
            string l_str_cabecera = l_nav.Get("Samm/CabeceraEquipo/1");
            // The last fragment only checks that the image is sent inline as a base64 data URI;
            // equipment 2 has no image tag at all.
            foreach (string l_str_dato in new[] { "<h4>Compresor de aire</h4>", "<dd>EQ-001</dd>", "<dd>6015550101</dd>", "<dd>Planta 1, cuarto de maquinas</dd>", "<dd>Luis Mantenimiento</dd>", "<dd>Operativo</dd>", "<dd>Sede Norte</dd>", "src=\"data:image;base64,iVBORw0KGgo" })
            {
                Assert.Contains(l_str_dato, l_str_cabecera);
            }
            Assert.DoesNotContain("<img", l_nav.Get("Samm/CabeceraEquipo/2"));
            Assert.Contains("<dd>SN-1001</dd>", l_nav.Get("Samm/InfoBasica/1"));
            string l_str_componentes = l_nav.Get("Samm/InfoAdicional/1");
            // Components must come out in this order: the motor heading before the filter heading.
            Assert.True(l_str_componentes.IndexOf("<h6>Motor electrico del compresor</h6>") < l_str_componentes.IndexOf("<h6>Filtro de aire del compresor</h6>"));
            string l_str_planes = l_nav.Get("Samm/PlanMantenimiento/1");
            Assert.Contains(">Cambio de aceite<", l_str_planes);
            Assert.DoesNotContain(">Limpieza de impulsor<", l_str_planes);
            // Requests and work orders are per equipment: SOL-2 belongs to equipment 2, so SOL-1
            // must not appear.
            string l_str_solicitudes = l_nav.Get("Samm/Solicitudes/2");
            Assert.Contains(">SOL-2<", l_str_solicitudes);
            Assert.DoesNotContain(">SOL-1<", l_str_solicitudes);
            string l_str_ots = l_nav.Get("Samm/OTS/1");
            Assert.Contains(">OTC-1<", l_str_ots);
        }

        [Fact]
        public void Id_desconocido_deja_las_secciones_vacias()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            // An unknown id (99), or a route with no id, must give sections with no dd, h6 or
            // RowGridView data rows, rather than an error status that would make Get throw.
            Assert.DoesNotContain("<dd>", l_nav.Get("Samm/InfoBasica/99"));
            Assert.DoesNotContain("<h6>", l_nav.Get("Samm/InfoAdicional"));
            Assert.DoesNotContain("RowGridView", l_nav.Get("Samm/PlanMantenimiento/99"));
            Assert.DoesNotContain("RowGridView", l_nav.Get("Samm/Solicitudes/99"));
            Assert.DoesNotContain("RowGridView", l_nav.Get("Samm/OTS"));
        }
    }
}
