/*
 * Tests the masters screen as admin: listing the two master tables, creating, editing and deleting
 * records, and refusing bad deletes. Create and update both go through Maestros/CrearMaestro with
 * a JSON form field; an id of "0" creates and a real id updates. Answers carry a "codigo" field, 1
 * for success and 0 when nothing was changed.
 */
using System;
using Newtonsoft.Json.Linq;
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class MaestrosTests
    {
        private readonly Pila t_pila;

        public MaestrosTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        private static JObject fp_job_respuesta(Navegador p_nav, string p_str_ruta, string p_str_formulario)
        {
            // The body may be a JSON object or a JSON string holding one; JToken.Parse plus
            // ToString yields the object text in both cases, which JObject.Parse then reads.
            return JObject.Parse(JToken.Parse(p_nav.Post(p_str_ruta, p_str_formulario).Content.ReadAsStringAsync().Result).ToString());
        }

        [Fact]
        public void Lista_los_dos_maestros_y_sus_registros_con_editar_y_eliminar()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            string l_str_indice = l_nav.Get("Maestros/Index");
            Assert.Contains("'/Maestros/ConsultarMaestros?tabla=gen_tipoarchivo'", l_str_indice);
            Assert.Contains("'/Maestros/ConsultarMaestros?tabla=doc_tipopendiente'", l_str_indice);
            string l_str_grilla = l_nav.Get("Maestros/ConsultarMaestros?tabla=doc_tipopendiente");
            Assert.Contains(">Repuesto por llegar<", l_str_grilla);
            Assert.Contains("s_editarMaestro(1)", l_str_grilla);
            Assert.Contains("s_eliminarMaestro('1','doc_tipopendiente')", l_str_grilla);
            // A table name with an apostrophe is echoed back HTML-encoded as &#39;.
            Assert.Contains("value='gen_tipo&#39;archivo'", l_nav.Get("Maestros/ConsultarRegistroMaestros?p_str_tabla=gen_tipo%27archivo&p_str_grupo="));
        }

        [Theory]
        [InlineData("gen_tipoarchivo", "tipoarchivo", "extension", "Plano", "dwg")]
        [InlineData("doc_tipopendiente", "tipopendiente", "diasVencimiento", "Visita del cliente", "4")]
        public void Crear_editar_y_eliminar_un_registro(string p_str_tabla, string p_str_campo1, string p_str_campo2, string p_str_valor1, string p_str_valor2)
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            // a_str_tabla picks the master, "id" "0" means a new record, and the two data fields
            // differ per table, as in the InlineData rows.
            JObject l_job = new JObject { { "a_str_tabla", p_str_tabla }, { "id", "0" }, { p_str_campo1, p_str_valor1 }, { p_str_campo2, p_str_valor2 } };
            JObject l_job_respuesta = fp_job_respuesta(l_nav, "Maestros/CrearMaestro", "p_str_json=" + Uri.EscapeDataString(l_job.ToString()));
            Assert.Equal(1, (int)l_job_respuesta["codigo"]);
            // The id returned by the create is used for the edit form, the update and the delete.
            string l_str_id = (string)l_job_respuesta["id"];
            Assert.Contains(">" + p_str_valor1 + "<", l_nav.Get("Maestros/ConsultarRegistroMaestros?p_str_tabla=" + p_str_tabla + "&p_str_grupo="));

            string l_str_edicion = l_nav.Get("Maestros/CargarEdicionMaestros?tabla=" + p_str_tabla + "&id=" + l_str_id);
            Assert.Contains("value=\"" + p_str_valor1 + "\" name=\"" + p_str_campo1 + "\"", l_str_edicion);
            // The same JSON with the real id and a changed first field becomes an update of that
            // record.
            l_job["id"] = l_str_id;
            l_job[p_str_campo1] = p_str_valor1 + " editado";
            Assert.Equal(1, (int)fp_job_respuesta(l_nav, "Maestros/CrearMaestro", "p_str_json=" + Uri.EscapeDataString(l_job.ToString()))["codigo"]);
            Assert.Contains(">" + p_str_valor1 + " editado<", l_nav.Get("Maestros/ConsultarMaestros?tabla=" + p_str_tabla));

            Assert.Equal(1, (int)fp_job_respuesta(l_nav, "Maestros/EliminarMaestro", "p_str_tabla=" + p_str_tabla + "&p_str_id=" + l_str_id)["codigo"]);
            Assert.DoesNotContain(p_str_valor1, l_nav.Get("Maestros/ConsultarMaestros?tabla=" + p_str_tabla));
        }

        [Fact]
        public void Eliminar_un_id_inexistente_o_no_numerico_o_de_otra_tabla_no_cambia_nada()
        {
            Navegador l_nav = t_pila.Navegador("admin", "Admin123");
            long l_lng_antes = (long)BaseDatos.f_obj_escalar("select count(*) from gen_tipoarchivo");
            // A missing id (999) and a non-numeric id ("uno") both answer codigo 0.
            Assert.Equal(0, (int)fp_job_respuesta(l_nav, "Maestros/EliminarMaestro", "p_str_tabla=gen_tipoarchivo&p_str_id=999")["codigo"]);
            Assert.Equal(0, (int)fp_job_respuesta(l_nav, "Maestros/EliminarMaestro", "p_str_tabla=gen_tipoarchivo&p_str_id=uno")["codigo"]);
            // A table that is not one of the masters answers HTTP 500, and user 1 is left in
            // place.
            Assert.Equal(500, (int)l_nav.Post("Maestros/EliminarMaestro", "p_str_tabla=seg_usuario&p_str_id=1").StatusCode);
            Assert.Equal(l_lng_antes, BaseDatos.f_obj_escalar("select count(*) from gen_tipoarchivo"));
            // The three users with ids up to 3 must still exist after the refused delete.
            Assert.Equal(3L, BaseDatos.f_obj_escalar("select count(*) from seg_usuario where id<=3"));
        }
    }
}
