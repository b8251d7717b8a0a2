/*
 * Exercises the purchase assistant as an administrator. The index page offers, for each product, a
 * hidden list of "provider:id" pairs. Posting a selection groups the products by provider into one
 * purchase order each. The items, total and suggested date of those orders are then read back from
 * the database. An order's PDF link is requested and downloaded. The error paths (no active
 * template, unknown provider) are checked to leave the document count unchanged.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class AsistenteComprasTests
    {
        private readonly Pila t_pila;

        public AsistenteComprasTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        [Fact]
        public void Lista_los_productos_con_sus_proveedores_del_mas_barato_al_mas_caro()
        {
            string l_str_html = t_pila.Navegador("admin", "Admin123").Get("AsistenteCompras/Index");
            // Product 1 has two providers and the list must name them cheapest first; product 3
            // has only one provider.
            Assert.Contains("id=\"bus_proveedor_1_coleccion\" type=\"hidden\" value=\"Suministros del Norte:3,Proveedor Industrial Ltda.:2\"", l_str_html);
            Assert.Contains("id=\"bus_proveedor_3_coleccion\" type=\"hidden\" value=\"Suministros del Norte:3\"", l_str_html);
            Assert.Contains(">Aceite para compresor 5 L<", l_str_html);
            Assert.Contains("href=\"/AsistenteCompras/Index\"", l_str_html);
        }

        [Fact]
        public void Crea_una_orden_por_proveedor_con_sus_productos_y_da_el_enlace_del_pdf()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            // The action returns the array as a JSON-encoded string, so this parse unwraps the
            // string and the next one reads the array.
            string l_str_respuesta = JToken.Parse(l_nav.PostJson("AsistenteCompras/CrearOrdenesCompra",
                "{\"subtipoDoc\":4,\"productos\":[{\"id_producto\":1,\"id_proveedor\":3,\"costo\":79000.25},{\"id_producto\":2,\"id_proveedor\":2,\"costo\":120000},{\"id_producto\":3,\"id_proveedor\":3,\"costo\":230000}]}")).ToString();
            JArray l_jar_ordenes = JArray.Parse(l_str_respuesta);
            // Three products go to only two providers (3 and 2), so two orders result; the first
            // one belongs to provider 3, as the row check below confirms.
            Assert.Equal(2, l_jar_ordenes.Count);
            int l_int_norte = (int)l_jar_ordenes[0]["id"];
            Assert.Matches("^OC - \\d+$", (string)l_jar_ordenes[0]["documento"]);
            Assert.Equal("http://127.0.0.1:18081/forms/doc/doc_documento_ordenCompra.aspx?id=" + l_int_norte, (string)l_jar_ordenes[0]["url"]);
            // Products 1 and 3 both go to provider 3, so that order's cost is 79000.25 + 230000 =
            // 309000.25. Its suggested date is eight days out, while the other order's date is
            // three days out.
            Assert.Equal(new object[] { 3L, DateTime.Today.AddDays(8).ToString("yyyy-MM-dd"), 309000.25 },
                BaseDatos.f_dtt_consultar("select id_tercero_proveedor, fechaSugerida_fh, costo from doc_documento where id=@p0", l_int_norte).Rows[0].ItemArray);
            Assert.Equal(new[] { 1L, 3L }, BaseDatos.f_dtt_consultar("select id_catalogo from doc_itemDocumento where id_documento=@p0 order by id_catalogo", l_int_norte).Rows.Cast<System.Data.DataRow>().Select(r => (long)r[0]).ToArray());
            Assert.Equal(DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"), BaseDatos.f_obj_escalar("select fechaSugerida_fh from doc_documento where id=@p0", (int)l_jar_ordenes[1]["id"]));

            // Same double encoding as the order reply: the link arrives as a JSON string.
            string l_str_pdf = JToken.Parse(l_nav.Post("AsistenteCompras/ObtenerLinkPdf", "p_str_id=" + l_int_norte).Content.ReadAsStringAsync().Result).ToString();
            Assert.Equal("http://127.0.0.1:18081/archivos/rep_reporte/1/documento_" + l_int_norte + ".pdf", l_str_pdf);
            Assert.Contains("OC-", new System.Net.Http.HttpClient().GetStringAsync(l_str_pdf).Result);
        }

        [Fact]
        public void Sin_plantilla_o_con_proveedor_inexistente_responde_error()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            // Every report template is switched off to force the missing-format error, and
            // switched back on in finally because the other tests share this database.
            BaseDatos.f_int_ejecutar("update rep_reporte set active=0");
            try
            {
                Assert.StartsWith("\"error|No existe formato", l_nav.Post("AsistenteCompras/ObtenerLinkPdf", "p_str_id=1").Content.ReadAsStringAsync().Result);
            }
            finally
            {
                BaseDatos.f_int_ejecutar("update rep_reporte set active=1");
            }
            long l_lng_antes = (long)BaseDatos.f_obj_escalar("select count(*) from doc_documento");
            // Provider 99 does not exist; the request must fail without leaving any document row
            // behind.
            Assert.Equal("\"error|No fue posible guardar la informacion\"", l_nav.PostJson("AsistenteCompras/CrearOrdenesCompra", "{\"subtipoDoc\":4,\"productos\":[{\"id_producto\":1,\"id_proveedor\":99,\"costo\":1}]}"));
            Assert.Equal(l_lng_antes, BaseDatos.f_obj_escalar("select count(*) from doc_documento"));
        }
    }
}
