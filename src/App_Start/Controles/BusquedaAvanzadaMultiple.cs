/*
 * Renders a multi-select search control: a div with class input-field holding a DropDownList
 * marked multiple and a label, returned as MvcHtmlString. The three entry points differ only in
 * where the options come from. They come from rows queried by table, filter and fields, from a
 * caller's DataTable, or from two parallel comma lists. All three go through
 * f_hgc_GenerarControlBusqueda. Earlier choices arrive in the Valor property of the field JObject
 * and are marked selected.
 */
using samcore;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sammmvc.App_Start.Controles
{
    public static class BusquedaAvanzadaMultiple
    {

        /// <summary>
        /// Option text is bound to p_str_campo and values to id, which f_dtt_cargarResultado adds
        /// to the queried columns.
        /// </summary>
        public static MvcHtmlString s_enlazar(string p_str_id, string p_str_tabla, string p_str_filtro, string p_str_campo, string p_str_recurso, JObject p_obj_campo)
        {
            StringBuilder l_str_sb = new StringBuilder();
            StringWriter l_writer = new StringWriter(l_str_sb);
            HtmlTextWriter l_hw = new HtmlTextWriter(l_writer);

            HtmlGenericControl l_hgc_control = f_hgc_GenerarControlBusqueda(p_str_id, p_str_campo, "id", p_str_recurso, f_dtt_cargarResultado(p_str_tabla, p_str_filtro, p_str_campo), p_obj_campo);
            l_hgc_control.RenderControl(l_hw);
            return MvcHtmlString.Create(l_str_sb.ToString());
        }

        /// <summary>
        /// The caller names both bound columns, and DataBind looks each one up by name in the
        /// table.
        /// </summary>
        public static MvcHtmlString s_enlazar(string p_str_id, DataTable p_dtt, string p_str_textField, string p_str_valueField, string p_str_recurso, JObject p_obj_campo)
        {

            StringBuilder l_str_sb = new StringBuilder();
            StringWriter l_writer = new StringWriter(l_str_sb);
            HtmlTextWriter l_hw = new HtmlTextWriter(l_writer);
            HtmlGenericControl l_hgc_control = f_hgc_GenerarControlBusqueda(p_str_id, p_str_textField, p_str_valueField, p_str_recurso, p_dtt, p_obj_campo);
            l_hgc_control.RenderControl(l_hw);
            return MvcHtmlString.Create(l_str_sb.ToString());
        }

        /// <summary>
        /// Rows are built from the comma lists, with text bound to valor and values to id.
        /// </summary>
        public static MvcHtmlString s_enlazarSinTabla(string p_str_id, string p_str_name, string p_str_textField, string p_str_valueField, string p_str_recurso, JObject p_obj_campo)
        {
            StringBuilder l_str_sb = new StringBuilder();
            StringWriter l_writer = new StringWriter(l_str_sb);
            HtmlTextWriter l_hw = new HtmlTextWriter(l_writer);
            HtmlGenericControl l_hgc_control = f_hgc_GenerarControlBusqueda(p_str_id, "valor", "id", p_str_recurso, f_dtt_generarOrigenDatos(p_str_textField, p_str_valueField), p_obj_campo);
            l_hgc_control.RenderControl(l_hw);
            return MvcHtmlString.Create(l_str_sb.ToString());
        }

        private static HtmlGenericControl f_hgc_GenerarControlBusqueda(string p_str_id, string p_str_campo, string p_str_campoValor, string p_str_recurso, DataTable p_dtt_coleccion, JObject p_obj_campo)
        {

            HtmlGenericControl l_hgc_contenedor = new HtmlGenericControl("div");
            l_hgc_contenedor.Attributes.Add("class", "input-field");
            HtmlGenericControl l_hgc_label = new HtmlGenericControl("label");
            l_hgc_label.Attributes.Add("for", p_str_id);
            l_hgc_label.InnerText = p_str_recurso;

            DropDownList l_ddl_select = new DropDownList();
            l_ddl_select.ID = p_str_id;
            l_ddl_select.DataSource = p_dtt_coleccion;
            l_ddl_select.DataValueField = p_str_campoValor;
            l_ddl_select.DataTextField = p_str_campo;
            l_ddl_select.DataBind();
            // Added after DataBind, the multiple attribute is written on the rendered select so
            // the browser allows several choices.
            l_ddl_select.Attributes.Add("multiple", "");

            // Valor holds comma-separated option values. For "3,7", the options with values 3 and
            // 7 get a selected attribute. Matching is exact, with no trimming, so in "3, 7" only 3
            // matches.
            if( p_obj_campo != null && p_obj_campo["Valor"] != null && !string.IsNullOrEmpty(p_obj_campo["Valor"].ToString()))
            {
                var listValores = p_obj_campo["Valor"].ToString().Split(',');
                foreach(var item in listValores)
                {
                    foreach(ListItem li in l_ddl_select.Items)
                    {
                        if(item.Equals(li.Value))
                        {
                            li.Attributes.Add("selected", "");
                            // Stops at the first option with that value, so with duplicate option
                            // values only one is marked.
                            break;
                        }
                            
                    }
                }
            }

            // The select is added before the label, so it renders first inside the div.
            l_hgc_contenedor.Controls.Add(l_ddl_select);
            l_hgc_contenedor.Controls.Add(l_hgc_label);

            return l_hgc_contenedor;
        }

        private static DataTable f_dtt_cargarResultado(string p_str_tabla, string p_str_filtro, string p_str_columna)
        {
            DataTable l_dtt_res = new DataTable();
            // The value field id is always queried. An empty column list becomes "id", and
            // "nombre" becomes "nombre,id". A null list skips this branch and becomes ",id".
            if (p_str_columna == string.Empty)
            {
                p_str_columna = "id";
            }
            else
            {
                p_str_columna += ",id";
            }
            l_dtt_res = new ConsultaBD().f_dtt_datosXtabla(p_str_tabla, p_str_filtro, p_str_columna, "");
            return l_dtt_res;
        }

        private static DataTable f_dtt_generarOrigenDatos(string p_str_textField, string p_str_valueField)
        {
            DataTable l_dtt_res = new DataTable();
            l_dtt_res.Columns.Add("id");
            l_dtt_res.Columns.Add("valor");

            // Builds one row per item of the value list, pairing it with the text item at the same
            // position. For values "1,2" and texts "Alto,Bajo" the rows are (1, Alto) and (2,
            // Bajo). A text list shorter than the value list throws IndexOutOfRangeException.
            for (int i = 0; i < p_str_valueField.Split(",".ToCharArray()).Length; i++)
            {
                DataRow l_dtr_fila = l_dtt_res.NewRow();
                l_dtr_fila["id"] = p_str_valueField.Split(",".ToCharArray())[i];
                l_dtr_fila["valor"] = p_str_textField.Split(",".ToCharArray())[i];
                l_dtt_res.Rows.Add(l_dtr_fila);
            }

            return l_dtt_res;

        }
    }
}
