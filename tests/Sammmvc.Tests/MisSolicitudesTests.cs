/*
 * Checks the "my requests" grid: which rows a user sees, the controls on each row and grouping by
 * a column. Each test signs in and reads the rendered HTML; data rows carry the RowGridView
 * marker, which the empty-grid test relies on.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class MisSolicitudesTests
    {
        private readonly Pila t_pila;

        public MisSolicitudesTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        [Fact]
        public void Lista_solo_las_solicitudes_del_usuario_con_los_controles_de_cada_fila()
        {
            string l_str_html = t_pila.Navegador("cliente", "Cliente123").Get("MisSolicitudes/ObtenerMisSolicitudes");
            Assert.Contains(">SOL-1<", l_str_html);
            Assert.Contains(">SOL-2<", l_str_html);
            Assert.Contains(">SOL-3<", l_str_html);
            // Only the signed-in user's requests are listed; SG-1 belongs to someone else.
            Assert.DoesNotContain(">SG-1<", l_str_html);
            Assert.Contains(">Documento</th>", l_str_html);
            Assert.Contains(">Estado</th>", l_str_html);
            // Open requests get a state selector whose options come from a hidden "name:id" list,
            // here "En proceso:2,Anulada:4" for SOL-1.
            Assert.Contains("id=\"bus_estado_1_coleccion\" type=\"hidden\" value=\"En proceso:2,Anulada:4\"", l_str_html);
            Assert.Contains("<div>Cerrada</div>", l_str_html);
            // The closed SOL-3 shows its state as plain text and gets no selector.
            Assert.DoesNotContain("bus_estado_3", l_str_html);
            // The comment box of each row holds the id of the latest comment as parent and shows
            // its text as label.
            Assert.Matches("hdd_gridComentarioPadre_1\" value=\"\\d+\" /><label for=\"txt_gridcomentario_1\">Esperando repuesto del proveedor</label>", l_str_html);
            // Most handlers are inside HTML attributes, so their quotes come back as &#39;;
            // s_edicionSOL keeps plain quotes.
            foreach (string l_str_boton in new[] { "s_edicionSOL('1')", "cargarHistoricoEstados(&#39;1&#39;)", "cargarHistoricoComentario(&#39;1&#39;)", "s_abrirInfoAdicional(&#39;1&#39;)", "tab=doc_documento_solicitud&id=1" })
            {
                Assert.Contains(l_str_boton, l_str_html);
            }
        }

        [Fact]
        public void Agrupa_por_la_columna_pedida_o_muestra_una_seccion_todos()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            string l_str_grupos = l_nav.Get("MisSolicitudes/ConsultarGrillaMisSOLs?p_str_id=g&p_str_grupo=doc_prioridad_prioridad");
            // Grouping by priority gives one li per value in the order Baja, Media, Alta.
            Assert.Equal(new[] { "li_Baja", "li_Media", "li_Alta" }, Regex.Matches(l_str_grupos, "<li id=\"(li_[^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            string l_str_todos = l_nav.Get("MisSolicitudes/ConsultarGrillaMisSOLs?p_str_id=g");
            // Without p_str_grupo a single section with id li__all holds all rows.
            Assert.Contains("<li id=\"li__all\"", l_str_todos);
        }

        [Fact]
        public void Usuario_sin_solicitudes_recibe_la_grilla_sin_filas()
        {
            string l_str_html = t_pila.Navegador("admin", "Admin123").Get("MisSolicitudes/ObtenerMisSolicitudes");
            Assert.Contains("id=\"grd_misSolicitudes\"", l_str_html);
            Assert.DoesNotContain("RowGridView", l_str_html);
        }
    }
}
