/*
 * Turns a JSON field description into HTML markup for an edit form. s_enlazar reads the field's
 * "tipo" and dispatches. Text, number and date fields go to the textbox builder, and booleans go
 * to the checkbox builder. Table and list kinds are built by BusquedaAvanzada or
 * BusquedaAvanzadaMultiple and then wrapped by f_hc_asignarDiv. Every branch passes through
 * f_str_renderizar to become a string. When a field carries "valorDefecto", both the textbox and
 * the wrapper append a dropdown of preset options through s_generarMenuXDefecto.
 */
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
using Sammmvc.App_Code;

namespace Sammmvc.App_Start.Controles
{
    /// <summary>
    /// Clase para crear los controles html de la fabrica de controles
    /// </summary>
    public static class ControlSamm
    {
        /// <summary>
        /// Metodo para enlazar los campos editables con la vista
        /// </summary>
        /// <param name="p_obj_campo">Objeto json para generar el control en html</param>
        /// <returns></returns>
        public static MvcHtmlString s_enlazar(JObject p_obj_campo)
        {
            // An unrecognised "tipo" falls through the switch and returns this empty markup, so
            // that field renders nothing.
            MvcHtmlString obj_controlHtml = new MvcHtmlString("");
            String str_item = p_obj_campo["item"].ToString();
            string filtro = string.Empty;
            // An item such as "res_x.y" is looked up as key "y" in resource "res_x". The text must
            // contain a dot, or the Split index 1 throws. The resolved text reaches only the
            // search-control branches; the textbox and checkbox builders read "item" unresolved.
            if (str_item.StartsWith("res_"))
            {
                str_item = Aplicacion.f_str_textoRecurso(str_item.Split('.')[0], str_item.Split('.')[1]);
            }
            // "tipo" must be present, or ToString on the null token throws.
            switch (p_obj_campo["tipo"].ToString())
            {
                case "texto":
                case "numero":
                case "fecha":
                    obj_controlHtml = MvcHtmlString.Create(f_str_renderizar(f_hc_crearTextbox(p_obj_campo)));
                    break;
                case "boolean":
                    obj_controlHtml = MvcHtmlString.Create(f_str_renderizar(f_hc_crearCheckbox(p_obj_campo)));
                    break;
                case "tabla":
                    
                    // The "tabla" kind requires a "filtro" property. Spaces are stripped only for
                    // the trailing-character test below.
                    filtro = p_obj_campo["filtro"].ToString().Replace(" ", "");
                    string id = p_obj_campo["id"].ToString();
                    // An explicit "tabla" property wins; otherwise the table name is derived from
                    // the id segment after the first underscore.
                    string tabla = p_obj_campo["tabla"] != null ? p_obj_campo["tabla"].ToString() : f_str_obtenerNombreTabla(p_obj_campo["id"].ToString());
                    // A filter whose last non-space character is "=" is replaced by an empty
                    // filter. For example, "estado = " strips to "estado=" and is dropped. Any
                    // other filter is passed with its original spacing.
                    string valFiltro = string.IsNullOrEmpty(filtro) || filtro[filtro.Length - 1].ToString() != "=" ? p_obj_campo["filtro"].ToString() : "";
                    obj_controlHtml = MvcHtmlString.Create(f_str_renderizar(f_hc_asignarDiv(BusquedaAvanzada.s_enlazar(id,
                        tabla, valFiltro, p_obj_campo["tabla"] != null ? f_str_ObtenerColumnaPrincipal(p_obj_campo["tabla"].ToString()) : f_str_ObtenerColumnaPrincipal(p_obj_campo["id"].ToString()), str_item, p_obj_campo), p_obj_campo)));
                    break;
                case "lista":
                    // The "opciones" array becomes a two-column table, and its "valor" and "id"
                    // columns are named as the display and key columns.
                    obj_controlHtml = MvcHtmlString.Create(f_str_renderizar(f_hc_asignarDiv(BusquedaAvanzada.s_enlazar(p_obj_campo["id"].ToString(), f_dtt_crearColeccion((JArray)p_obj_campo["opciones"]), "valor", "id", str_item, p_obj_campo), p_obj_campo)));
                    break;
                case "listaCondicional":
                    // Same inputs as "lista", with additional positional flags passed to
                    // BusquedaAvanzada.
                    obj_controlHtml = MvcHtmlString.Create(f_str_renderizar(f_hc_asignarDiv(BusquedaAvanzada.s_enlazar(p_obj_campo["id"].ToString(), f_dtt_crearColeccion((JArray)p_obj_campo["opciones"]), "valor", "id", str_item, true, p_obj_campo, false, true), p_obj_campo)));
                    break;
                case "multipleSeleccion":
                    obj_controlHtml = MvcHtmlString.Create(f_str_renderizar(f_hc_asignarDiv(BusquedaAvanzadaMultiple.s_enlazar(p_obj_campo["id"].ToString(), f_dtt_crearColeccion((JArray)p_obj_campo["opciones"]), "valor", "id", str_item, p_obj_campo), p_obj_campo)));
                    break;
            }
            return obj_controlHtml;
        }

        /// <summary>
        /// Metodo que permite crear un textbox html controls
        /// </summary>
        /// <param name="p_obj_campo">Json con los datos del campo</param>
        /// <returns>Control Html</returns>
        private static HtmlGenericControl f_hc_crearTextbox(JObject p_obj_campo)
        {
            HtmlGenericControl obj_Contenedor = new HtmlGenericControl("div");
            HtmlGenericControl obj_textbox = new HtmlGenericControl("div");
            obj_textbox.Attributes.Add("class", "col s12");
            obj_textbox.Attributes.Add("class", "col input-field s12");
            Label obj_label = new Label();
            obj_label.Text = p_obj_campo["item"].ToString();
            TextBox obj_campo = new TextBox(); obj_campo.ID = p_obj_campo["id"].ToString();
            obj_campo.Attributes.Add("autocomplete", "off");
            // The initial text comes from "Valor" with a capital V, and only when it is non-empty.
            if (p_obj_campo["Valor"] != null && !string.IsNullOrEmpty(p_obj_campo["Valor"].ToString()))
            {
                obj_campo.Text = p_obj_campo["Valor"].ToString();
            }
            // A "fecha" field keeps the TextBox's default CssClass and only gains type="date", so
            // the browser shows its date input.
            switch (p_obj_campo["tipo"].ToString())
            {
                case "texto":
                    obj_campo.CssClass = "";
                    break;
                case "numero":
                    obj_campo.CssClass = "";
                    obj_campo.Attributes.Add("type", "number");
                    break;
                case "fecha":
                    obj_campo.Attributes.Add("type", "date");
                    break;
            }
            obj_textbox.Controls.Add(obj_label);
            obj_textbox.Controls.Add(obj_campo);
            obj_Contenedor.Controls.Add(obj_textbox);
            // "valorDefecto" must be a JArray, or the cast throws. The width shrinks to s10 to
            // leave room for the s1 menu column on the same 12-column row.
            if (p_obj_campo["valorDefecto"] != null)
            {
                obj_textbox.Attributes.Add("class", "col input-field s10");
                s_generarMenuXDefecto(ref obj_Contenedor, obj_campo.ID, (JArray)p_obj_campo["valorDefecto"]);
            }
            return obj_Contenedor;
        }

        /// <summary>
        /// Metodo que permite crear un checkbox html controls
        /// </summary>
        /// <param name="p_obj_campo">Json con los datos del campo</param>
        /// <returns>Control Html</returns>
        static HtmlGenericControl f_hc_crearCheckbox(JObject p_obj_campo)
        {
            HtmlGenericControl obj_contenedor = new HtmlGenericControl("div");
            HtmlGenericControl obj_contenedorLb = new HtmlGenericControl("label");
            HtmlGenericControl obj_labelNombre = new HtmlGenericControl("span");
            obj_contenedor.Attributes.Add("class", " row  col s12");
            CheckBox obj_checkBox = new CheckBox();
            obj_checkBox.ID = p_obj_campo["id"].ToString();
            // The checkbox gets no initial checked state from the JSON. Its caption is the raw
            // "item" text.
            obj_labelNombre.InnerText = p_obj_campo["item"].ToString();
            obj_contenedorLb.Controls.Add(obj_checkBox);
            obj_contenedorLb.Controls.Add(obj_labelNombre);
            obj_contenedor.Controls.Add(obj_contenedorLb);
            return obj_contenedor;
        }

        /// <summary>
        /// Metodo usado para convertir el control en html
        /// </summary>
        /// <param name="p_obj_control">Control html</param>
        /// <returns></returns>
        private static string f_str_renderizar(HtmlGenericControl p_obj_control)
        {
            StringBuilder str_sb = new StringBuilder();
            StringWriter str_sw = new StringWriter(str_sb);
            HtmlTextWriter obj_htw = new HtmlTextWriter(str_sw);
            p_obj_control.RenderControl(obj_htw);
            // Controls created with an empty tag name, as in f_hc_asignarDiv, render "<>" and
            // "</>"; both are removed here.
            return str_sb.ToString().Replace("<>", "").Replace("</>", "");
        }

        /// <summary>
        /// Metodo para obtener el nombre de la tabla a partir del campo del json
        /// </summary>
        /// <param name="p_str_nombre">Nombre del campo</param>
        /// <returns>Nombre de la tabla</returns>
        private static string f_str_obtenerNombreTabla(string p_str_nombre)
        {
            // The id segment after the first underscore is handed to Miscelanea.fp_nomTabla. For
            // example, "cmb_estado" gives "estado". An id with no underscore throws
            // IndexOutOfRangeException.
            return new Miscelanea().fp_nomTabla(p_str_nombre.Split("_".ToCharArray())[1]);
        }

        private static string f_str_ObtenerColumnaPrincipal(string p_str_nombre)
        {
            // Returns that same second segment unchanged as the column name, so "cmb_estado"
            // yields "estado".
            return p_str_nombre.Split("_".ToCharArray())[1];
        }

        /// <summary>
        /// Metodo para generar el data table de las opciones
        /// </summary>
        /// <param name="p_arr_coleccion">Array con los objetos json que contiene los datos a mostrar</param>
        /// <returns></returns>
        private static DataTable f_dtt_crearColeccion(JArray p_arr_coleccion)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("valor");
            dt.Columns.Add("id");
            foreach (JObject fila in p_arr_coleccion)
            {
                // Each JSON option adds one row, filled by index on the last row. Every option
                // needs "id" and "opcion"; a missing key throws on ToString. An empty array gives
                // an empty table.
                dt.Rows.Add(dt.NewRow());
                dt.Rows[dt.Rows.Count - 1]["id"] = fila["id"].ToString();
                dt.Rows[dt.Rows.Count - 1]["valor"] = fila["opcion"].ToString();
            }
            return dt;
        }

        /// <summary>
        /// Metodo para crear un div y asignarle el control buscambio
        /// </summary>
        /// <param name="p_obj_control">Mvc controls para agregarle el div</param>
        /// <param name="p_obj_campo">Objeto json del campo</param>
        /// <returns></returns>
        private static HtmlGenericControl f_hc_asignarDiv(MvcHtmlString p_obj_control, JObject p_obj_campo)
        {
            HtmlGenericControl div_contenedor = new HtmlGenericControl("div");
            // An empty tag name makes this control render as "<>" around its inner HTML.
            // f_str_renderizar removes those markers, leaving only the inner HTML.
            HtmlGenericControl div_buscambio = new HtmlGenericControl("");
            div_contenedor.Attributes.Add("class", "col s12");
            // Every kind that s_enlazar routes here is in this exclusion list, so no label is
            // added. The label text travels inside the search control instead.
            if (p_obj_campo["tipo"].ToString() != "boolean" && p_obj_campo["tipo"].ToString() != "tabla" && p_obj_campo["tipo"].ToString() != "lista" && p_obj_campo["tipo"].ToString() != "multipleSeleccion" && p_obj_campo["tipo"].ToString() != "listaCondicional")
            {
                Label obj_label = new Label();
                obj_label.Text = p_obj_campo["item"].ToString();
                div_contenedor.Controls.Add(obj_label);
            }
            // The search control is already markup, so it is inserted as raw inner HTML rather
            // than as a child control.
            div_buscambio.InnerHtml = p_obj_control.ToHtmlString();
            div_contenedor.Controls.Add(div_buscambio);
            if (p_obj_campo["valorDefecto"] != null)
            {
                // Narrows the wrapper to s10 so the s1 default-value column appended next fits
                // beside it.
                div_contenedor.Attributes.Add("class", "col s10");
                s_generarMenuXDefecto(ref div_contenedor, p_obj_campo["id"].ToString(), (JArray)p_obj_campo["valorDefecto"]);
            }
            return div_contenedor;
        }

        /// <summary>
        /// Appends to the given container a column holding a list of preset values and an icon link
        /// that opens it. Each entry calls the client function s_asignarValorDefecto with the
        /// target control id, the option id and the option text.
        /// </summary>
        private static void s_generarMenuXDefecto(ref HtmlGenericControl p_hgc_contenedor, string p_str_idControl, JArray p_arr_opcionesXdefecto)
        {
            HtmlGenericControl div_contenedor = new HtmlGenericControl("div");
            HtmlGenericControl Ul = new HtmlGenericControl("ul");
            foreach (JObject item in p_arr_opcionesXdefecto)
            {
                HtmlGenericControl li = new HtmlGenericControl("li");
                HtmlGenericControl a = new HtmlGenericControl("a");
                // InnerText is HTML-encoded on render, so the option text displays literally.
                a.InnerText = item["opcion"].ToString();
                // The id and text of each option go into the script call inside single quotes,
                // escaped for javascript.
                a.Attributes.Add("onclick", "s_asignarValorDefecto('" + p_str_idControl + "','" + HttpUtility.JavaScriptStringEncode(item["id"].ToString()) + "','" + HttpUtility.JavaScriptStringEncode(item["opcion"].ToString()) + "') ;return false;");
                li.Controls.Add(a);
                Ul.Controls.Add(li);
            }
            Ul.Attributes.Add("class", "dropdown-content");
            // The list id is "uldef_" plus the control id. The trigger's data-target below must
            // match it for the dropdown to find its list.
            Ul.ID = "uldef_" + p_str_idControl;
            HtmlGenericControl aDrop = new HtmlGenericControl("a");
            aDrop.Attributes.Add("class", "dropdown-trigger");
            aDrop.Attributes.Add("data-alignment", "left");
            aDrop.Attributes.Add("data-target", Ul.ID);
            // Raw HTML is used here so the icon element renders as markup instead of escaped text.
            aDrop.InnerHtml = "<i class=\"material-icons right\">list</i>";
            div_contenedor.Attributes.Add("class", "input-field col s1");
            div_contenedor.Controls.Add(Ul);
            div_contenedor.Controls.Add(aDrop);
            // The menu column is added after the field's own content, so it renders to the right
            // of the field.
            p_hgc_contenedor.Controls.Add(div_contenedor);
        }
    }
}
