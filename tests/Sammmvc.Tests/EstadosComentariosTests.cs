/*
 * Covers state changes and comments on requests through the web app, checking the page, the
 * database and the mail and files the change produces. The state-change test prepares the row in
 * the database, loads the change form, posts a multipart change with a file, then checks the grid,
 * the history, the stored comment, the mail file and the saved attachment. A second test posts a
 * change that is not allowed and checks that nothing moved and no mail went out. The comment test
 * checks validation, a reply to an existing comment, HTML encoding and the grid label.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class EstadosComentariosTests
    {
        private readonly Pila t_pila;

        public EstadosComentariosTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        /// <summary>
        /// Mails are read back as .eml files from /tmp/samm-correo; only files written at or after
        /// the start time are kept, with one second of slack so a mail written in the same second
        /// as the start is not dropped when file times are coarser than DateTime.UtcNow.
        /// </summary>
        private static string[] fp_arr_correosDesde(DateTime p_dat_desde)
        {
            return new DirectoryInfo("/tmp/samm-correo").GetFiles("*.eml").Where(f => f.LastWriteTimeUtc >= p_dat_desde.AddSeconds(-1)).Select(f => File.ReadAllText(f.FullName)).ToArray();
        }

        [Fact]
        public void Cambio_de_estado_con_notas_motivo_correo_y_archivo()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            // Puts SOL-3 in state 2 first so that closing it (state 3) is an allowed change; the
            // next test shows that a jump from state 1 to state 3 is refused.
            BaseDatos.f_int_ejecutar("update doc_documento set id_estadoTipoDocumento=2 where id=3");
            string l_str_formulario = l_nav.Get("MisSolicitudes/CargarCambioEstado?p_str_idEstado=3&p_str_idDocumento=3");
            Assert.Contains(">Cambiar SOL-3 a Cerrada</h5>", l_str_formulario);
            Assert.Contains("id=\"notas_3\" class=\"materialize-textarea\" autocomplete=\"off\" required=\"\"", l_str_formulario);
            // The reason selector's options are held in a hidden "name:id" list, here the single
            // option "Resuelta" with id 3.
            Assert.Contains("id=\"bus_motivo_3_coleccion\" type=\"hidden\" value=\"Resuelta:3\"", l_str_formulario);
            Assert.Contains("id='flp_anexos' type='file'", l_str_formulario);
            Assert.Contains("carlos@cliente.test", l_str_formulario);
            Assert.Contains("id=\"correo\"", l_str_formulario);
            // The mail field is only rendered for some changes: cancelling SOL-1 (state 4) must
            // not offer it.
            Assert.DoesNotContain("id=\"correo\"", l_nav.Get("MisSolicitudes/CargarCambioEstado?p_str_idEstado=4&p_str_idDocumento=1"));

            DateTime l_dat_inicio = DateTime.UtcNow;
            // The JSON travels as a form field named "json" and the file as part "archivo0"; the
            // keys notas_3 and bus_motivo_3 carry the target state id as a suffix.
            string l_str_respuesta = l_nav.PostMultipart("CambioEstado/GuardarCambioEstado",
                new[] { "json", "{\"id_documento\":\"3\",\"id_estado\":\"3\",\"notas_3\":\"Filtro cambiado otra vez\",\"bus_motivo_3\":\"3\",\"correo\":\"carlos@cliente.test\"}" },
                Tuple.Create("acta.txt", Encoding.UTF8.GetBytes("acta de cierre")));
            // The answer is JSON text that itself holds escaped JSON, hence the backslash-escaped
            // quotes around "respuesta".
            Assert.Contains("\\\"respuesta\\\":200", l_str_respuesta);
            Assert.Contains("<div>Cerrada</div>", l_nav.Get("MisSolicitudes/ObtenerMisSolicitudes"));
            Assert.Contains("Filtro cambiado otra vez", l_nav.Get("MisSolicitudes/ConsultarEstadosDocumento?p_str_id=3"));
            // The comment row's id is needed below because the attachment is stored in a folder
            // named after it.
            object l_obj_comentario = BaseDatos.f_obj_escalar("select id from doc_documentoComentario where id_documento=3 and cerrada=1 and comentario='Filtro cambiado otra vez'");
            Assert.NotNull(l_obj_comentario);
            string l_str_correo = Assert.Single(fp_arr_correosDesde(l_dat_inicio), c => c.Contains("To: carlos@cliente.test"));
            Assert.Contains("SOL-3", l_str_correo);
            Assert.Contains("Cerrada", l_str_correo);
            Assert.Contains("Filtro cambiado otra vez", l_str_correo);
            Assert.Equal("acta de cierre", File.ReadAllText(Path.Combine(t_pila.Sitio, "archivos", "doc_documentoComentario", l_obj_comentario.ToString(), "acta.txt")));
        }

        [Fact]
        public void Cambio_no_permitido_responde_el_error_del_api_y_el_documento_conserva_su_estado()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            DateTime l_dat_inicio = DateTime.UtcNow;
            string l_str_respuesta = l_nav.PostMultipart("CambioEstado/GuardarCambioEstado", new[] { "json", "{\"id_documento\":\"1\",\"id_estado\":\"3\",\"notas_1\":\"salto\",\"correo\":\"carlos@cliente.test\"}" });
            Assert.Contains("\\\"respuesta\\\":400", l_str_respuesta);
            // SQLite hands integers back as long, so the expected value must be 1L; the state
            // stays 1 after the refused change.
            Assert.Equal(1L, BaseDatos.f_obj_escalar("select id_estadoTipoDocumento from doc_documento where id=1"));
            Assert.DoesNotContain(fp_arr_correosDesde(l_dat_inicio), c => c.Contains("SOL-1"));
        }

        [Fact]
        public void Comentarios_formulario_respuesta_al_abierto_e_historial()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            string l_str_formulario = l_nav.Get("MisSolicitudes/CargarComentario?p_str_idDocumento=2");
            Assert.Contains(">Comentario de SOL-2</h5>", l_str_formulario);
            Assert.Contains("id=\"finalizado\" type=\"checkbox\"", l_str_formulario);
            Assert.Contains("id=\"relevante\" type=\"checkbox\"", l_str_formulario);

            long l_lng_antes = (long)BaseDatos.f_obj_escalar("select count(*) from doc_documentoComentario");
            // A comment made only of spaces is refused with a JSON string starting "error|" and no
            // row is added, as the count before and after shows.
            Assert.StartsWith("\"error|", l_nav.PostJson("Comentarios/GuardarComentario", "{\"id_documento\":\"2\",\"comentario\":\"   \"}"));
            Assert.Equal(l_lng_antes, BaseDatos.f_obj_escalar("select count(*) from doc_documentoComentario"));

            // A reply stores its parent comment id (3 here); the second comment sets the finished
            // and relevant flags.
            Assert.StartsWith("\"ok|", l_nav.PostJson("Comentarios/GuardarComentario", "{\"id_documento\":\"2\",\"comentario\":\"Tablero revisado\",\"id_comentarioPadre\":\"3\"}"));
            Assert.StartsWith("\"ok|", l_nav.PostJson("Comentarios/GuardarComentario", "{\"id_documento\":\"2\",\"comentario\":\"Cerrar el caso: presion < 5 bar\",\"finalizado\":\"1\",\"relevante\":\"1\"}"));
            string l_str_historial = l_nav.Get("MisSolicitudes/ConsultarComentariosDocumento?p_str_id=2");
            Assert.Contains(">Tablero revisado<", l_str_historial);
            // The "<" typed in the comment comes back HTML-encoded as &lt; in the history.
            Assert.Contains(">Cerrar el caso: presion &lt; 5 bar<", l_str_historial);
            Assert.Equal(3L, BaseDatos.f_obj_escalar("select id_comentarioPadre from doc_documentoComentario where comentario='Tablero revisado'"));
            // The grid's comment box for SOL-2 is labelled with the reply just saved.
            Assert.Contains("<label for=\"txt_gridcomentario_2\">Tablero revisado</label>", l_nav.Get("MisSolicitudes/ObtenerMisSolicitudes"));
        }
    }
}
