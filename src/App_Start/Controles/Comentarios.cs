using Sammmvc.App_Code.Seguridad;
using capadatos;
using capadatos.samm_datos;
using Newtonsoft.Json.Linq;
using samcore;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Sammmvc.App_Start.Controles
{
    /// <summary>
    /// Clase para generar los botones relacionados con comentarios
    /// </summary>
    public class Comentarios
    {
        private static IComentario t_i_comentario
        {
            // A new comment object is built on every read of this property, so each method that
            // uses it gets its own instance for the current authenticated user.
            get { return FabricaComentario.f_str_crearComentario(new VAutenticacion().f_int_obtenerUsuarioAutenticado(), "01"); }
        }

        /// <summary>
        /// Genera los controles usados para escribir un comentario sobre un documento.
        /// </summary>
        /// <returns></returns>
        public static MvcHtmlString s_enlazar(int p_int_idDocumento, string p_str_recurso)
        {
            return f_mhs_generarCampoComentario(p_int_idDocumento, p_str_recurso);
        }

        /// <summary>
        /// Metodo utilizado para generar los controles html usados para escribir un comentario sobre un documento.
        /// </summary>
        /// <param name="p_int_idDocumento">ID del documento</param>
        /// <param name="p_str_recurso">Recurso</param>
        /// <returns>Control que renderiza los controles html.</returns>
        private static MvcHtmlString f_mhs_generarCampoComentario(int p_int_idDocumento, string p_str_recurso)
        {
            StringBuilder str_sb = new StringBuilder();
            StringWriter str_sw = new StringWriter(str_sb);
            HtmlTextWriter obj_htw = new HtmlTextWriter(str_sw);
            // Only the first row of this table is read; an empty table leaves the parent id at "0"
            // and the label empty.
            DataTable dt = t_i_comentario.f_dtt_ObtenerUltimoComentarioAbierto(p_int_idDocumento);
            HtmlGenericControl contenedor = new HtmlGenericControl("div");
            contenedor.Attributes.Add("class", "input-field datepicker-controls");

            HiddenField hdd = new HiddenField();
            hdd.ID = "hdd_gridComentarioDoc_" + p_int_idDocumento;
            contenedor.Controls.Add(hdd);
            // The value is set after the field is added to the container; it is still rendered,
            // because rendering happens only at the end.
            hdd.Value = p_int_idDocumento.ToString();

            HtmlGenericControl lblComentario = new HtmlGenericControl("label");
            TextBox txt = new TextBox();
            
            txt.ID = "txt_gridcomentario_" + p_int_idDocumento;
                txt.Attributes.Add("autocomplete", "off");
                txt.Attributes.Add("class", "txtComentario");

            // The same variable is reused for a second hidden field. The first one is already in
            // the container, so reassigning it does not remove it.
            hdd = new HiddenField();
            hdd.ID = "hdd_gridComentarioPadre_" + p_int_idDocumento;
            // "0" is the value sent when the document has no open comment; the first row's id
            // replaces it below.
            hdd.Value = "0";
            lblComentario.Attributes.Add("for", txt.ID);

            // The label text and the parent id come from the same row, so the text shown and the
            // id sent refer to one comment.
            if (dt.Rows.Count > 0)
            {
                hdd.Value = dt.Rows[0]["id"].ToString();
                lblComentario.InnerText = dt.Rows[0]["comentario"].ToString();
            }

            // The order of the additions gives the order in the HTML: document id, parent id,
            // label and then the text box.
            contenedor.Controls.Add(hdd);
            contenedor.Controls.Add(lblComentario);
            contenedor.Controls.Add(txt);
            contenedor.RenderControl(obj_htw);
            return MvcHtmlString.Create(str_sb.ToString());
        }

        /// <summary>
        /// Metodo utilizado para generar los controles html usados en el formulario donde se escribe un comentario.
        /// </summary>
        /// <returns>DIV que contiene el html del formulario.</returns>
        public static MvcHtmlString f_mhs_cargarCamposComentario(int p_int_idDocumento)
        {
            StringBuilder str_sb = new StringBuilder();
            StringWriter str_sw = new StringWriter(str_sb);
            HtmlTextWriter obj_htw = new HtmlTextWriter(str_sw);
            doc_documento doc_documento = new doc_documento(p_int_idDocumento, -1);
            JArray arr_campos = new BaseWeb().f_jar_obtenerCamposEdicion("doc_documentoComentario");

            HtmlGenericControl div_contenedor = new HtmlGenericControl("div");
            div_contenedor.ID = "div_comentario";
            div_contenedor.Attributes.Add("class", "row modal-content center");

            HtmlGenericControl h5_titulo = new HtmlGenericControl("h5");
            h5_titulo.Attributes.Add("class", "tituloPop");
            h5_titulo.InnerText = string.Format(Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "tituloComentarios"), doc_documento.a_str_prefijo + "-" + doc_documento.a_int_documento_numero);
            div_contenedor.Controls.Add(h5_titulo);

            HtmlGenericControl div_contenido = new HtmlGenericControl("div");
            HtmlGenericControl btn_guardarComentario;

            foreach (JObject obj_campo in arr_campos)
            {
                // These two fields are forced to the checkbox type whatever type the field list
                // gives them, so ControlSamm renders them as checkboxes.
                if (obj_campo["id"].ToString().Equals("finalizado") || obj_campo["id"].ToString().Equals("relevante"))
                {
                    obj_campo["tipo"] = "boolean";
                }
                // Each field is appended as raw HTML to InnerHtml, so the order of the array is
                // the order on screen.
                div_contenido.InnerHtml += ControlSamm.s_enlazar(obj_campo).ToString();
            }
            div_contenedor.Controls.Add(div_contenido);

            btn_guardarComentario = new HtmlGenericControl("button");
            btn_guardarComentario.Attributes.Add("class", "btn blue");
            btn_guardarComentario.Attributes.Add("onclick", "s_guardarComentario();return false;");
            btn_guardarComentario.ID = "btn_guardarComentario";
            btn_guardarComentario.InnerText = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "guardar");
            div_contenedor.Controls.Add(btn_guardarComentario);

            div_contenedor.RenderControl(obj_htw);
            return MvcHtmlString.Create(str_sb.ToString());
        }

        /// <summary>
        /// Metodo que genera el control usado para mostrar un historico de los comentarios.
        /// <param name="p_int_documento">Numero del documento en el que se encuentra.</param>
        /// </summary>
        public static MvcHtmlString f_mhs_obtenerComentarios(int p_int_documento, string p_str_grupo)
        {
            DataTable dt = t_i_comentario.f_dtt_obtenerComentariosXDocumento(p_int_documento);
            // The grid shows its comentario column as HTML, so the stored text is encoded here.
            foreach (DataRow dr in dt.Rows)
            {
                dr["comentario"] = HttpUtility.HtmlEncode(dr["comentario"].ToString());
            }
            HtmlGenericControl div_contenido = new HtmlGenericControl("div");
            
            div_contenido.Attributes.Add("class", "row modal-content center");
            // The title, the grid and the hidden document id are joined as raw HTML strings; the
            // resource text and the grid output go in without encoding.
            div_contenido.InnerHtml = "<h5 class='tituloPop'>" + Aplicacion.f_str_textoRecurso("res_etiquetas_doc", "historialComentario") + "</h5>" + GrillaAvanzada.s_enlazar("grd_comentario", dt, "", "", p_str_grupo).ToHtmlString() + "<input id='hddDocumento' type='hidden' value='" + p_int_documento + "' />";

            StringBuilder str_sb = new StringBuilder();
            StringWriter str_sw = new StringWriter(str_sb);
            HtmlTextWriter obj_htw = new HtmlTextWriter(str_sw);
            div_contenido.RenderControl(obj_htw);
            return MvcHtmlString.Create(str_sb.ToString());
        }

        /// <summary>
        /// Metodo que devuelve un boton utilizado para mostrar el historico de comentarios de un documento.
        /// <param name="p_int_documento">Numero del documento en el que se encuentra.</param>
        /// </summary>
        public static MvcHtmlString f_mhs_generarBotonHistoricoComentarios(int p_int_documento)
        {
            // The document id goes into the button id and the script argument, so each document
            // gets its own button with its own call.
            return BotonSamm.f_mhs_generarBoton("btnComentario_" + p_int_documento, "question_answer", "cargarHistoricoComentario('" + p_int_documento + "');return false;");
        }

    }
}
