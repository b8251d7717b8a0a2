/*
 * Renders the document status-change widgets. These are a per-document search field listing the
 * states a document can move to, and a modal form for one transition with notes, reason,
 * attachments, optional mail recipients and a save button. The last is a state history grid
 * together with the button that opens it. State data comes from the t_i_estado property, which
 * builds a new object from the authenticated user on every read. Each method assembles an
 * HtmlGenericControl tree, renders it through an HtmlTextWriter into a StringBuilder and returns
 * MvcHtmlString. Search fields inside come from BusquedaAvanzada and are embedded as already
 * rendered HTML, and many element ids carry the document id as a suffix.
 */
namespace Sammmvc.App_Start.Controles {
    using capadatos.samm_datos;
    using Sammmvc.App_Code.Seguridad;
    using samcore;
    using samcore.Utilitario;
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Web.Mvc;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class CambioEstado {
        #region propiedades

        /// <summary>
        /// Each read calls the factory again with the current authenticated user and the literal
        /// "01". Nothing is cached, so a method that reads it twice works with two separate
        /// instances.
        /// </summary>
        static private Documento.IEstadoTipoDocumento t_i_estado
        {
            get { return Documento.FabricaEstadoTipoDocumento.f_obj_obtenerEstadoTipoDocumento(new VAutenticacion().f_int_obtenerUsuarioAutenticado(),"01"); }
        }

        #endregion
        /// <summary>
        /// Entry point for the per-document state selector; it forwards its arguments unchanged.
        /// </summary>
        public static MvcHtmlString s_enlazar(int p_int_idEstadodocumento, int p_int_idDocumento, string p_str_recurso) {
            return f_mhs_generarBuscambioEstado(p_int_idEstadodocumento, p_int_idDocumento,p_str_recurso);
        }

        #region metodos

        private static MvcHtmlString f_mhs_generarBuscambioEstado(int p_int_idEstadodocumento, int p_int_idDocumento,string p_str_recurso) { 

            StringBuilder v_stb_control = new StringBuilder();
            StringWriter v_stw_control = new StringWriter(v_stb_control);
            HtmlTextWriter v_htw_control = new HtmlTextWriter(v_stw_control);
            // Whether the document has any destination states decides which branch renders.
            DataTable p_dtt_estadosTipoDocumento = t_i_estado.f_dtt_obtenerEstadosDestino(p_int_idDocumento);

            HtmlGenericControl v_hgc_control = new HtmlGenericControl("div");
            // With at least one destination state, the div holds a hidden input with the document
            // id plus a search field whose text column is estadoTipoDocumento and value column id.
            // The field is optional and cargarValorDefecto is false, so even a single possible
            // state is not preselected. An empty p_str_recurso falls back to the
            // estadoTipoDocumento label resource.
            if(p_dtt_estadosTipoDocumento.Rows.Count > 0) {
                v_hgc_control.Attributes.Add("class", "datepicker-footer");                
                // InnerHtml receives the rendered search markup as raw text, so it is written out
                // unencoded when the div renders.
                v_hgc_control.InnerHtml = "<input type='hidden' id='hdd_" + p_int_idDocumento.ToString() + "' value='" + p_int_idDocumento.ToString() + "' />" +
                                            BusquedaAvanzada.s_enlazar("bus_estado_" + p_int_idDocumento.ToString(),
                                                                        p_dtt_estadosTipoDocumento, "estadoTipoDocumento", "id",
                                                                        (String.IsNullOrEmpty(p_str_recurso) ? Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "estadoTipoDocumento") : p_str_recurso), null, false, false).ToHtmlString();
                v_hgc_control.RenderControl(v_htw_control); 
            } else {
                // With no destination states, only the name of the current state is shown, encoded
                // through InnerText.
                doc_estadoTipoDocumento v_doc_estado = new doc_estadoTipoDocumento(p_int_idEstadodocumento, -1);
                v_hgc_control.InnerText = v_doc_estado.a_str_estadoTipoDocumento;
                v_hgc_control.RenderControl(v_htw_control);
            }

            return MvcHtmlString.Create(v_stb_control.ToString());
        }

        /// <summary>
        /// Builds the modal form for moving document p_int_idDocumento into state
        /// p_int_idEstadodocumento. The target state record decides whether notes and a reason are
        /// required. The mail block appears only when a mail rule exists for the state and
        /// recipient rows are found.
        /// </summary>
        public static MvcHtmlString s_enlazarCamposCambioEstado(int p_int_idEstadodocumento, int p_int_idDocumento) {

            StringBuilder v_stb_control = new StringBuilder();
            StringWriter v_stw_control = new StringWriter(v_stb_control);
            HtmlTextWriter v_htw_control = new HtmlTextWriter(v_stw_control);
            doc_documento v_doc_documento = new doc_documento(p_int_idDocumento,-1);
            // The state record and its reasons come from two separate reads of t_i_estado, each
            // creating its own instance.
            doc_estadoTipoDocumento v_doc_estado = t_i_estado.f_obj_obtenerEstadoDocumento(p_int_idEstadodocumento,-1);
            DataTable p_dtt_motivos = t_i_estado.f_dtt_obtenerMotivosXEstado(p_int_idEstadodocumento);
            HtmlGenericControl v_hgc_control = new HtmlGenericControl("div");
            v_hgc_control.ID = "div_cambioEstado";
            v_hgc_control.Attributes.Add("class", "row modal-content center");
            HtmlGenericControl v_hgc_titulo = new HtmlGenericControl("h5");
            v_hgc_titulo.Attributes.Add("class", "tituloPop");
            // string.Format receives prefix and number joined by a dash as argument 0 and the
            // target state name as argument 1. Example: prefix FAC and number 15 give FAC-15.
            v_hgc_titulo.InnerText = string.Format(Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "tituloCambioEstado"), v_doc_documento.a_str_prefijo + "-" + v_doc_documento.a_int_documento_numero.ToString(),v_doc_estado.a_str_estadoTipoDocumento);
            v_hgc_control.Controls.Add(v_hgc_titulo);

            //Parametros extras
            HiddenField v_hdd_idDocumento = new HiddenField();
            v_hdd_idDocumento.ID = "id_documento";
            v_hdd_idDocumento.Value = p_int_idDocumento.ToString();
            v_hgc_control.Controls.Add(v_hdd_idDocumento);
            // The variable is reused for a second hidden field; the first one stays in Controls
            // because it was already added.
            v_hdd_idDocumento = new HiddenField();
            v_hdd_idDocumento.ID = "id_estado";
            v_hdd_idDocumento.Value = p_int_idEstadodocumento.ToString();
            v_hgc_control.Controls.Add(v_hdd_idDocumento);

            //Campos Generales
            //Notas Generales
            HtmlGenericControl v_hgc_divcontrol = new HtmlGenericControl("div");
            v_hgc_divcontrol.Attributes.Add("class", "col s12");
            Label v_lbl_control = new Label();
            v_lbl_control.Text = Aplicacion.f_str_textoRecurso("res_metadata", "doc_documento_estadotipodocumento_notas");
            TextBox v_txt_control = new TextBox();
            v_txt_control.ID = "notas_" + p_int_idDocumento.ToString();
            v_txt_control.Attributes.Add("autocomplete", "off");
            v_txt_control.CssClass = "materialize-textarea";
            // Notes become required only when the target state demands observations, and
            // aria-required mirrors that rule.
            if(v_doc_estado.a_bol_observacionesObligatorio) {
                v_txt_control.Attributes.Add("required", "");
                v_txt_control.Attributes.Add("aria-required", "true");
            }
            v_hgc_divcontrol.Controls.Add(v_lbl_control);
            v_hgc_divcontrol.Controls.Add(v_txt_control);

            //Motivo Cambio Estado
            HtmlGenericControl v_hgc_divcontrol1 = new HtmlGenericControl("div");
            v_hgc_divcontrol1.Attributes.Add("class", "col s12");
            // The reason field is required when the state demands a reason. Because
            // cargarValorDefecto is true, a state with exactly one reason gets it preselected.
            v_hgc_divcontrol1.InnerHtml = BusquedaAvanzada.s_enlazar("bus_motivo_" + p_int_idDocumento.ToString(),
                                                                     p_dtt_motivos, "motivoestado", "id",
                                                                     Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "motivos"),
                                                                     null,v_doc_estado.a_bol_motivoObligatorio,true).ToHtmlString();
            
            //Cargar anexos
            v_hgc_control.Controls.Add(v_hgc_divcontrol);
            // Add order is render order: title, the two hidden ids, notes, reason, attachments,
            // the optional mail block, then the save button.
            v_hgc_control.Controls.Add(v_hgc_divcontrol1);
            HtmlGenericControl v_hgc_divcontrol2 = new HtmlGenericControl("div");
            v_hgc_divcontrol2.Attributes.Add("class", "col s12 file-field  input-field");
            // The attachment picker is literal markup: a multi-file input flp_anexos beside a text
            // input whose placeholder comes from the cargarMasArchivos resource.
            v_hgc_divcontrol2.InnerHtml = "<div class='btn blue'><i class='material-icons white-text small'>archive</i><input id='flp_anexos' type='file' multiple ></div><div class='file-path-wrapper'><input class='file-path validate' type='text' placeholder='" + Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "cargarMasArchivos") + "'></div>";
            v_hgc_control.Controls.Add(v_hgc_divcontrol2);

            //Correo Electrónico
            if (Correo.f_bol_tienaReglaXEstado(p_int_idEstadodocumento, "01")) {
                DataTable v_dtt_correos = Correo.f_dtt_obtenerCorreos(p_int_idDocumento,(new VAutenticacion()).f_int_obtenerUsuarioAutenticado(), "01");
                if(v_dtt_correos.Rows.Count > 0) {
                    v_hgc_control.Controls.Add(camposCorreos(v_dtt_correos));
                }
            }

            //Boton de guardado
            HtmlGenericControl v_hgc_btnguardar = new HtmlGenericControl("button");
            v_hgc_btnguardar.Attributes.Add("class", "btn blue");
            // Returning false after s_guardarCambioEstado cancels the button's default action, so
            // an enclosing form is not submitted by the click.
            v_hgc_btnguardar.Attributes.Add("onclick", "s_guardarCambioEstado();return false;");
            v_hgc_btnguardar.ID = "btn_guardarEstado";
            v_hgc_btnguardar.InnerText = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "guardar");
            v_hgc_control.Controls.Add(v_hgc_btnguardar);
            v_hgc_control.RenderControl(v_htw_control);
            return MvcHtmlString.Create(v_stb_control.ToString());
        }

        /// <summary>
        /// Builds the recipient picker from a table with destinatario, correo and tipodestinatario
        /// columns. The table passed in is changed: two expression columns copy correo and
        /// tipodestinatario, because f_str_GenerarColeccion needs distinct column names even when
        /// text and value show the same data. Calling this twice on the same table makes
        /// Columns.Add throw on the existing names.
        /// </summary>
        public static HtmlGenericControl camposCorreos(DataTable p_dtt_correos) {
            //Aniadiendo dos columnas
            p_dtt_correos.Columns.Add("dcorreo", typeof(string), "correo");
            p_dtt_correos.Columns.Add("dtipodestinatario", typeof(string), "tipodestinatario");

            // Each hidden field holds a "text:value" collection over a distinct column pair, with
            // the text column listed first as f_str_GenerarColeccion requires. For a row R1, e1,
            // T1 this gives hddNombre R1:e1, hddEmail e1:e1, hddTipo T1:T1 and hddTipoCorreo
            // T1:e1. ToTable(true, ...) drops repeated pairs, so two addresses under one type give
            // T1:e1,T1:e2.
            HiddenField v_hdd_nombre = new HiddenField();
            v_hdd_nombre.ID = "hddNombre";
            v_hdd_nombre.Value = BusquedaAvanzada.f_str_GenerarColeccion(p_dtt_correos.DefaultView.ToTable(true, new string[] { "destinatario", "correo" }), "destinatario", "correo");
            HiddenField v_hdd_email = new HiddenField();
            v_hdd_email.ID = "hddEmail";
            v_hdd_email.Value = BusquedaAvanzada.f_str_GenerarColeccion(p_dtt_correos.DefaultView.ToTable(true, new string[] { "dcorreo", "correo" }), "dcorreo", "correo");
            HiddenField v_hdd_tipo = new HiddenField();
            v_hdd_tipo.ID = "hddTipo";
            v_hdd_tipo.Value = BusquedaAvanzada.f_str_GenerarColeccion(p_dtt_correos.DefaultView.ToTable(true, new string[] { "dtipodestinatario", "tipodestinatario" }), "dtipodestinatario", "tipodestinatario");
            HiddenField v_hdd_tipoCorreo = new HiddenField();
            v_hdd_tipoCorreo.ID = "hddTipoCorreo";
            v_hdd_tipoCorreo.Value = BusquedaAvanzada.f_str_GenerarColeccion(p_dtt_correos.DefaultView.ToTable(true, new string[] { "dtipodestinatario", "correo" }), "dtipodestinatario", "correo");

            HtmlGenericControl v_hgc_contenedor = new HtmlGenericControl("div");
            v_hgc_contenedor.Attributes.Add("class", "col s12");
            Label v_lbl_titulo = new Label();
            v_lbl_titulo.Text = "Seleccione los emails a los que desea adjuntar el correo:";
            v_lbl_titulo.Attributes.Add("class", "col s12 m12 l12");
            HtmlGenericControl v_hgc_Arbol = new HtmlGenericControl("div");
            v_hgc_Arbol.Attributes.Add("class", "col s12 m12 l12");
            HtmlGenericControl v_hgc_par1 = new HtmlGenericControl("p");
            v_hgc_par1.Attributes.Add("class", "col s4 m4 l4");
            HtmlGenericControl v_hgc_lbl1 = new HtmlGenericControl("label");
            // The three radios share the name groupOpcions, so the browser keeps just one checked.
            // The nombre option starts checked, and values 1, 2 and 3 go with the nombre, email
            // and tipo keys passed to seleccionarTipoCorreo.
            HtmlGenericControl v_hgc_radio1 = new HtmlGenericControl("input");
            v_hgc_radio1.ID = "rdNombre";
            v_hgc_radio1.Attributes.Add("type", "radio");
            v_hgc_radio1.Attributes.Add("checked", "true");
            v_hgc_radio1.Attributes.Add("class", "with-gap");
            v_hgc_radio1.Attributes.Add("name", "groupOpcions");
            v_hgc_radio1.Attributes.Add("onclick", "seleccionarTipoCorreo('nombre');");
            v_hgc_radio1.Attributes.Add("value", "1");
            Label v_lbl_radio1 = new Label();
            v_lbl_radio1.Text = "Nombre";

            HtmlGenericControl v_hgc_par2 = new HtmlGenericControl("p");
            v_hgc_par2.Attributes.Add("class", "col s4 m4 l4");
            HtmlGenericControl v_hgc_lbl2 = new HtmlGenericControl("label");
            HtmlGenericControl v_hgc_radio2 = new HtmlGenericControl("input");
            v_hgc_radio2.ID = "rdEmail";
            v_hgc_radio2.Attributes.Add("type", "radio");            
            v_hgc_radio2.Attributes.Add("class", "with-gap");
            v_hgc_radio2.Attributes.Add("name", "groupOpcions");
            v_hgc_radio2.Attributes.Add("onclick", "seleccionarTipoCorreo('email');");
            v_hgc_radio2.Attributes.Add("value", "2");
            Label v_lbl_radio2 = new Label();
            v_lbl_radio2.Text = "Email";

            HtmlGenericControl v_hgc_par3 = new HtmlGenericControl("p");
            v_hgc_par3.Attributes.Add("class", "col s4 m4 l4");
            HtmlGenericControl v_hgc_lbl3 = new HtmlGenericControl("label");
            HtmlGenericControl v_hgc_radio3 = new HtmlGenericControl("input");
            v_hgc_radio3.ID = "rdTipo";
            v_hgc_radio3.Attributes.Add("type", "radio");
            v_hgc_radio3.Attributes.Add("class", "with-gap");
            v_hgc_radio3.Attributes.Add("name", "groupOpcions");
            v_hgc_radio3.Attributes.Add("onclick", "seleccionarTipoCorreo('tipo');");
            v_hgc_radio3.Attributes.Add("value", "3");
            Label v_lbl_radio3 = new Label();
            v_lbl_radio3.Text = "Tipo";            
            //Armando estructura
            v_hgc_contenedor.Controls.Add(v_lbl_titulo);
            v_hgc_contenedor.Controls.Add(v_hgc_Arbol);
                // Each label element wraps its radio and caption, so clicking the caption selects
                // the radio. Each paragraph repeats its radio's seleccionarTipoCorreo call, so a
                // click anywhere in it triggers the same switch.
                v_hgc_Arbol.Controls.Add(v_hgc_par1);
                    v_hgc_par1.Controls.Add(v_hgc_lbl1);
                        v_hgc_lbl1.Controls.Add(v_hgc_radio1);
                        v_hgc_lbl1.Controls.Add(v_lbl_radio1);
                    v_hgc_par1.Attributes.Add("onclick", "seleccionarTipoCorreo('nombre');");
                v_hgc_Arbol.Controls.Add(v_hgc_par2);
                    v_hgc_par2.Controls.Add(v_hgc_lbl2);
                        v_hgc_lbl2.Controls.Add(v_hgc_radio2);
                        v_hgc_lbl2.Controls.Add(v_lbl_radio2);
                    v_hgc_par2.Attributes.Add("onclick", "seleccionarTipoCorreo('email');");
                v_hgc_Arbol.Controls.Add(v_hgc_par3);
                    v_hgc_par3.Controls.Add(v_hgc_lbl3);
                        v_hgc_lbl3.Controls.Add(v_hgc_radio3);
                        v_hgc_lbl3.Controls.Add(v_lbl_radio3);
                    v_hgc_par3.Attributes.Add("onclick", "seleccionarTipoCorreo('tipo');");

            //Crear un div para el combo de destinatarios
            HtmlGenericControl v_hgc_selctDiv = new HtmlGenericControl("div");
            v_hgc_selctDiv.Attributes.Add("class", "row");
            HtmlGenericControl v_hgc_selctDiv2 = new HtmlGenericControl("div");
            v_hgc_selctDiv2.Attributes.Add("class", "input-field col s12");

            HtmlGenericControl v_hgc_selctlabel2 = new HtmlGenericControl("label");
            v_hgc_selctlabel2.Attributes.Add("for", "email");
            v_hgc_selctlabel2.InnerText = "Información adicional";

            v_hgc_contenedor.Controls.Add(v_hgc_selctDiv);
            v_hgc_selctDiv2.Controls.Add(v_hgc_selctlabel2);
            // The bus_correo field shows destinatario as text and stores correo as value. It goes
            // through the overload that preselects when only one distinct recipient exists, and
            // LiteralControl inserts its rendered HTML as it is.
            v_hgc_selctDiv2.Controls.Add(new LiteralControl(BusquedaAvanzada.s_enlazar("bus_correo", p_dtt_correos.DefaultView.ToTable(true, new string[] { "destinatario","correo" }), "destinatario", "correo",
                                                                 Aplicacion.f_str_textoRecurso("res_metadata", "ter_tercero_email"),null).ToHtmlString()));

            v_hgc_selctDiv.Controls.Add(v_hgc_selctDiv2);

            //Crear un input para el campo Responder a
            HtmlGenericControl v_hgc_textDiv = new HtmlGenericControl("div");
            v_hgc_textDiv.Attributes.Add("class", "row");
            HtmlGenericControl v_hgc_textDiv2 = new HtmlGenericControl("div");
            v_hgc_textDiv2.Attributes.Add("class", "input-field col s12");

            HtmlGenericControl v_hgc_text = new HtmlGenericControl("input");
            v_hgc_text.Attributes.Add("class", "validate");
            v_hgc_text.Attributes.Add("id", "correo");
            v_hgc_text.Attributes.Add("type", "text");

            HtmlGenericControl v_hgc_textlabel2 = new HtmlGenericControl("label");
            v_hgc_textlabel2.ID = "lblCorreo";
            v_hgc_textlabel2.Attributes.Add("for", "correo");
            v_hgc_textlabel2.InnerText = "Responder a:";

            v_hgc_textDiv2.Controls.Add(v_hgc_text);
            v_hgc_text.Controls.Add(v_hgc_textlabel2);

            v_hgc_contenedor.Controls.Add(v_hgc_textDiv);
            v_hgc_textDiv.Controls.Add(v_hgc_textDiv2);

            //Adjuntando los HiddenField
            v_hgc_contenedor.Controls.Add(v_hdd_email);
            v_hgc_contenedor.Controls.Add(v_hdd_tipo);
            v_hgc_contenedor.Controls.Add(v_hdd_tipoCorreo);
            v_hgc_contenedor.Controls.Add(v_hdd_nombre);
            return v_hgc_contenedor;
        }

        /// <summary>
        /// Shows a document's state history as a grid inside a modal body. p_str_grupo is passed
        /// straight to GrillaAvanzada, and the document id is kept in the hidden input
        /// hddDocumento.
        /// </summary>
        public static MvcHtmlString f_mhs_obtenerHistoricoEstados(int p_int_documento,string p_str_grupo) {
            DataTable p_dtt_historicoEstado = t_i_estado.f_dtt_obtenerEstadosXDocumento(p_int_documento); 

            HtmlGenericControl v_hgc_div = new HtmlGenericControl("div");
            v_hgc_div.Attributes.Add("class", "row modal-content center");
            v_hgc_div.InnerHtml = "<h5 class='tituloPop'>" + Aplicacion.f_str_textoRecurso("res_etiquetas_doc", "verHistorial") + "</h5>" +
                GrillaAvanzada.s_enlazar("grd_historicoEstados", p_dtt_historicoEstado, "", "", p_str_grupo).ToHtmlString() +
                "<input id='hddDocumento' type='hidden' value='" + p_int_documento.ToString() + "' />";

            //renderizando el html
            StringBuilder p_stb_control = new StringBuilder();
            StringWriter v_stw_control = new StringWriter(p_stb_control);
            HtmlTextWriter v_htw_control = new HtmlTextWriter(v_stw_control);
            v_hgc_div.RenderControl(v_htw_control);

            return MvcHtmlString.Create(p_stb_control.ToString());
        }

        public static MvcHtmlString f_mhs_generarBotonHistoricoEstados(int p_int_documento) {
            // The button id embeds the document id, and its click runs cargarHistoricoEstados with
            // that id as a quoted string, then returns false to cancel the default action.
            return BotonSamm.f_mhs_generarBoton("btnEstado_" + p_int_documento.ToString(), "receipt", "cargarHistoricoEstados('" + p_int_documento.ToString() + "');return false;");
        }
        #endregion

    }
}
