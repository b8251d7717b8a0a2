/*
 * Checks the attribute screens of document 1 as a client user. The assignment form shows the saved
 * values, and saving a JSON list of id/value pairs replaces them. The additional-info form shows
 * only the subtype's information fields. A request without a document gets an empty form or a
 * failed save.
 */
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class AtributosTests
    {
        private readonly Pila t_pila;

        public AtributosTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        [Fact]
        public void Asignacion_muestra_los_valores_guardados_y_guardar_los_cambia()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            string l_str_html = l_nav.Get("Atributos/Asignacion?id_documento=1");
            Assert.Contains("<h5>Atributos SOL-1</h5>", l_str_html);
            Assert.Contains("value=\"Urgente antes del turno de noche\" name=\"atr_4\"", l_str_html);
            // Attribute 1 is a list control: the hidden input holds the option id and a separate
            // text field shows its label.
            Assert.Contains("id=\"atr_1\" type=\"hidden\" tabla=\"\" filtro=\"\" filtroBUS=\"\" campo=\"\" value=\"1\"", l_str_html);

            Assert.Equal("\"ok|Atributos guardados\"", l_nav.PostJson("Atributos/RegistrarAtributosDocumento", "{\"id\":1,\"atributos\":[{\"id\":\"atr_4\",\"valor\":\"Antes del lunes\"},{\"id\":\"atr_1\",\"valor\":\"2\"}]}"));
            l_str_html = l_nav.Get("Atributos/Asignacion?id_documento=1");
            Assert.Contains("value=\"Antes del lunes\" name=\"atr_4\"", l_str_html);
            // After option 2 is saved, atr_1 shows "Servicios generales", the label paired with 2
            // in the subtype's option list.
            Assert.Contains("value=\"Servicios generales\"", l_str_html);
        }

        [Fact]
        public void InfoAdicional_muestra_solo_los_campos_de_informacion_adicional_del_subtipo()
        {
            string l_str_html = t_pila.Navegador("cliente", "Cliente123").Get("Atributos/InfoAdicional?id_documento=1");
            Assert.Contains("<h5>Informacion adicional SOL-1</h5>", l_str_html);
            Assert.Contains("id=\"atr_1\"", l_str_html);
            Assert.Contains("id=\"atr_2\"", l_str_html);
            // atr_4 is an assignment attribute, not an information field, so it is left out here.
            Assert.DoesNotContain("id=\"atr_4\"", l_str_html);
        }

        [Fact]
        public void Sin_documento_formulario_vacio_y_sin_atributos_no_guarda()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            Assert.DoesNotContain("atr_", l_nav.Get("Atributos/Asignacion"));
            Assert.Contains("id=\"frm_atributos\"", l_nav.Get("Atributos/InfoAdicional"));
            long l_lng_antes = (long)BaseDatos.f_obj_escalar("select count(*) from doc_documentoAtributo");
            // The JSON is sent as a form value under an empty key. Without an atributos list the
            // server must answer 500 and add no attribute row.
            Assert.Equal(500, (int)l_nav.Post("Atributos/RegistrarAtributosDocumento", "=" + System.Uri.EscapeDataString("{\"id\":1}")).StatusCode);
            Assert.Equal(l_lng_antes, BaseDatos.f_obj_escalar("select count(*) from doc_documentoAtributo"));
        }
    }
}
