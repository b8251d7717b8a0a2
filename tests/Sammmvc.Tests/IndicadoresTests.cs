/*
 * Tests the indicators report as the admin user: the list of indicators, the filter form each one
 * needs and the table each one returns. Every test first loads the indicator list through
 * fp_nav_conIndicadores and then posts JSON to the filter and run endpoints. Results are read back
 * with regular expressions over the returned table rows.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class IndicadoresTests
    {
        private readonly Pila t_pila;

        public IndicadoresTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        /// <summary>
        /// Besides signing in as admin, checks that the two indicators are offered as a hidden
        /// "name:id" list, so a test using the returned client starts from a known indicator set.
        /// </summary>
        private static Navegador fp_nav_conIndicadores(Pila p_pila)
        {
            Navegador l_nav = p_pila.Navegador("admin", "Admin123");
            Assert.Contains("value=\"Solicitudes por mes:1,Costo promedio sugerido de un producto:2\"", l_nav.Get("Reporte/CargarIndicadores"));
            return l_nav;
        }

        [Fact]
        public void Lista_filtros_y_resultado_por_periodo_con_barras_escaladas_al_mayor()
        {
            Navegador l_nav = fp_nav_conIndicadores(t_pila);
            string l_str_filtros = l_nav.PostJson("Reporte/FiltrosIndicadores", "{\"p_str_indicador\":\"1\"}");
            Assert.Contains("id=\"fechaInicial\"", l_str_filtros);
            Assert.Contains("id=\"fechaFinal\"", l_str_filtros);
            Assert.Contains("s_ejecutarIndicador();", l_str_filtros);
            Assert.Contains("id=\"id_producto_coleccion\"", l_nav.PostJson("Reporte/FiltrosIndicadores", "{\"p_str_indicador\":\"2\"}"));

            string l_str_tabla = l_nav.PostJson("Reporte/EjecutarIndicadores", "{\"id\":\"1\",\"fechaInicial\":\"2026-10-01\",\"fechaFinal\":\"2026-12-05\"}");
            // Each row gives period, count and bar width, joined as "period=count:width"; widths
            // are relative to the largest count, so with December at 2 it gets 100% and the months
            // with 1 get 50%.
            string[] l_arr_filas = Regex.Matches(l_str_tabla, "<td>([^<]*)</td><td>([^<]*)</td><td width=\"80%\" style=\"background-image: linear-gradient\\(to right, #cace31 (\\d+)%")
                .Cast<Match>().Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value + ":" + m.Groups[3].Value).ToArray();
            Assert.Equal(new[] { "2026-10=1:50", "2026-11=1:50", "2026-12=2:100" }, l_arr_filas);
        }

        [Fact]
        public void Valor_unico_con_coma_decimal_y_rango_sin_datos_da_tabla_vacia()
        {
            Navegador l_nav = fp_nav_conIndicadores(t_pila);
            string l_str_tabla = l_nav.PostJson("Reporte/EjecutarIndicadores", "{\"id\":\"2\",\"id_producto\":\"1\"}");
            // The single value uses a comma as decimal separator, and the row must appear exactly
            // once.
            Assert.Single(Regex.Matches(l_str_tabla, "<td>Filtro de aire GA-30</td><td>82000,38</td>").Cast<Match>());
            // A date range with no data gives a table with no td cells at all.
            Assert.DoesNotContain("<td>", l_nav.PostJson("Reporte/EjecutarIndicadores", "{\"id\":\"1\",\"fechaInicial\":\"2020-01-01\",\"fechaFinal\":\"2020-12-31\"}"));
        }
    }
}
