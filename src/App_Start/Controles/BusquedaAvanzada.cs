/*
 * Builds the server-side markup for an autocomplete search field and the "text:value,text:value"
 * collection that feeds it. Each public s_enlazar overload gets its rows in one of three ways:
 * from the database through f_str_cargarResultado, from a ready DataTable, or from two comma
 * lists. It turns them into the collection string and passes that to f_hgc_GenerarControlBusqueda.
 * That method assembles a div holding a visible text input, its label, a hidden input for the
 * chosen value and a hidden input carrying the whole collection. The tree is rendered through an
 * HtmlTextWriter into a StringBuilder and wrapped in MvcHtmlString so Razor writes it without
 * encoding it again. f_str_GenerarColeccion is public and is reused elsewhere to build the same
 * collection format.
 */
namespace Sammmvc.App_Start.Controles {
    using System;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using capadatos.samm_datos;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using samcore;
    using samcore.Utilitario;

    public static class BusquedaAvanzada {
        /// <summary>
        /// Queries the collection for the given table, filter and column. The field is never
        /// dependent or required, and a collection with one item is preselected before p_obj_campo
        /// is even looked at.
        /// </summary>
        public static MvcHtmlString s_enlazar(string p_str_id, string p_str_tabla, string p_str_filtro,
                                              string p_str_campo, string p_str_recurso, JObject p_obj_campo) {
            StringBuilder stringBuilder = new StringBuilder();
            StringWriter stringWriter = new StringWriter(stringBuilder);
            HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);
            HtmlGenericControl hgc_busqueda = f_hgc_GenerarControlBusqueda(p_str_id, p_str_tabla, p_str_filtro,
                                                                           p_str_campo, p_str_recurso,
                                                                           f_str_cargarResultado(p_str_tabla,
                                                                                                 p_str_filtro,
                                                                                                 p_str_campo), false,
                                                                           p_obj_campo, false, true);
            // RenderControl pushes the whole div tree through the writer chain into stringBuilder,
            // so the builder holds the finished HTML afterwards.
            hgc_busqueda.RenderControl(htmlTextWriter);

            return MvcHtmlString.Create(stringBuilder.ToString());
        }

        /// <summary>
        /// Same as the overload above but without a prefill object, so only a collection with one
        /// item can put a value into the field.
        /// </summary>
        public static MvcHtmlString s_enlazar(string p_str_id, string p_str_tabla, string p_str_filtro,
                                              string p_str_campo, string p_str_recurso) {
            StringBuilder stringBuilder = new StringBuilder();
            StringWriter stringWriter = new StringWriter(stringBuilder);
            HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);
            HtmlGenericControl hgc_busqueda = f_hgc_GenerarControlBusqueda(p_str_id, p_str_tabla, p_str_filtro,
                                                                           p_str_campo, p_str_recurso,
                                                                           f_str_cargarResultado(p_str_tabla,
                                                                                                 p_str_filtro,
                                                                                                 p_str_campo), false,
                                                                           null, false, true);
            hgc_busqueda.RenderControl(htmlTextWriter);

            return MvcHtmlString.Create(stringBuilder.ToString());
        }

        /// <summary>
        /// Fixes p_bol_dependiente to false and forwards everything else to the full DataTable
        /// overload.
        /// </summary>
        public static MvcHtmlString s_enlazar(string p_str_id, System.Data.DataTable p_dtt, string p_str_textField, string p_str_valueField,
                                                string p_str_recurso, JObject p_obj_campo, bool p_bol_obligatorio,
            bool p_bol_cargarvalorXDefecto) {
            return s_enlazar(p_str_id, p_dtt, p_str_textField, p_str_valueField, p_str_recurso, false, p_obj_campo, p_bol_obligatorio, p_bol_cargarvalorXDefecto);            
        }

        /// <summary>
        /// Shorthand for an optional, non-dependent field that preselects the value when the table
        /// yields a single item.
        /// </summary>
        public static MvcHtmlString s_enlazar(string p_str_id, System.Data.DataTable p_dtt, string p_str_textField, string p_str_valueField,
                                              string p_str_recurso, JObject p_obj_campo) {
            return s_enlazar(p_str_id, p_dtt, p_str_textField, p_str_valueField, p_str_recurso, false,
                p_obj_campo, false, true);
        }

        /// <summary>
        /// Builds the collection from an in-memory table instead of querying, and passes tabla,
        /// filtro and campo as empty strings, so the rendered inputs carry empty attributes of
        /// those names.
        /// </summary>
        public static MvcHtmlString s_enlazar(string p_str_id, System.Data.DataTable p_dtt, string p_str_textField, string p_str_valueField,
                                              string p_str_recurso, bool p_bol_dependiente, JObject p_obj_campo,
                                                bool p_bol_obligatorio, bool p_bol_cargarValorDefecto) {
            StringBuilder stringBuilder = new StringBuilder();
            StringWriter stringWriter = new StringWriter(stringBuilder);
            HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);
            HtmlGenericControl hgc_busqueda = f_hgc_GenerarControlBusqueda(p_str_id, "", "", "",
                                                                           p_str_recurso,
                                                                           f_str_GenerarColeccion(p_dtt,
                                                                                                  p_str_textField,
                                                                                                  p_str_valueField),
                                                                           p_bol_dependiente, p_obj_campo, p_bol_obligatorio, p_bol_cargarValorDefecto);
            hgc_busqueda.RenderControl(htmlTextWriter);

            return MvcHtmlString.Create(stringBuilder.ToString());
        }

        /// <summary>
        /// Pairs two comma-separated lists position by position. The value list sets the item
        /// count, so p_str_textField must have at least as many entries or the indexing throws.
        /// Example: text "Yes,No" and value "1,0" give "Yes:1,No:0".
        /// </summary>
        public static MvcHtmlString s_enlazarSinTabla(string p_str_id, string p_str_name, string p_str_textField,
                                                       string p_str_valueField, string p_str_recurso) {
            StringBuilder stringBuilder = new StringBuilder();
            StringWriter stringWriter = new StringWriter(stringBuilder);
            HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);
            string v_str_coleccion = "";
            for(int i = 0; i < p_str_valueField.Split(",".ToCharArray()).Length; i++) {
                // A comma follows every pair except the last, so the result has no trailing
                // separator.
                v_str_coleccion += p_str_textField.Split(",".ToCharArray())[i] + ":" +
                                  p_str_valueField.Split(",".ToCharArray())[i] +
                                  (i < p_str_valueField.Split(",".ToCharArray()).Length - 1 ? "," : "");
            }
            HtmlGenericControl hgc_busqueda = f_hgc_GenerarControlBusqueda(p_str_id, "", "", "",
                                                                           p_str_recurso,
                                                                           v_str_coleccion,
                                                                           false, null,false,true);
            hgc_busqueda.RenderControl(htmlTextWriter);

            return MvcHtmlString.Create(stringBuilder.ToString());
        }

        /// <summary>
        ///     Método que genera el Control de Busqueda Avanzada
        /// </summary>
        /// <param name="p_str_id">Identificador único de control, acompañado del numero de fila (si se cargan desde grilla)</param>
        /// <param name="p_str_tabla">Tabla Principal</param>
        /// <param name="p_str_filtro">Filtro o Alias de la tabla principal</param>
        /// <param name="p_str_campo">Campo de la tabla principal que mostrara como lista de datos</param>
        /// <param name="p_str_recurso">Recurso de la pagina</param>
        /// <param name="p_str_coleccion">elementos autocompletables</param>
        private static HtmlGenericControl f_hgc_GenerarControlBusqueda(string p_str_id, string p_str_tabla,
                                                                       string p_str_filtro, string p_str_campo,
                                                                       string p_str_recurso, string p_str_coleccion,
                                                                       bool p_bol_dependiente, JObject p_obj_campo,
                                                                       bool p_bol_obligatorio, bool p_bol_cargarValorDefecto) {
            // The visible input is txt_<id>, its label lbl_<id>, the hidden value input is <id>
            // itself and the collection sits in <id>_coleccion, so all four are reachable from the
            // one id.
            HtmlGenericControl hgc_div = new HtmlGenericControl("div");
            hgc_div.Attributes.Add("class", "col input-field s11");
            HtmlInputText hig_txt = new HtmlInputText();
            // A dependent field gets the extra atributos class next to autocomplete.
            hig_txt.Attributes.Add("class", (p_bol_dependiente ? "autocomplete atributos" : "autocomplete"));
            hig_txt.Attributes.Add("type", "text");
            hig_txt.ID = "txt_" + p_str_id;
            hig_txt.Attributes.Add("autocomplete", "off");
            hig_txt.Attributes.Add("tabla", p_str_tabla);
            hig_txt.Attributes.Add("filtro", p_str_filtro);
            hig_txt.Attributes.Add("filtroBUS", p_str_filtro);
            hig_txt.Attributes.Add("campo", p_str_campo);
            // Only the visible text input can be marked required; the hidden value input never is.
            if(p_bol_obligatorio) {
                hig_txt.Attributes.Add("required", "");
            }
            HtmlGenericControl hgc_lblshow = new HtmlGenericControl("label");
            hgc_lblshow.ID = "lbl_" + p_str_id;
            hgc_lblshow.Attributes.Add("for", "txt_" + p_str_id);
            hgc_lblshow.InnerText = p_str_recurso;
            HtmlInputHidden hih_hddvalue = new HtmlInputHidden();
            hih_hddvalue.ID = p_str_id;
            hih_hddvalue.Attributes.Add("tabla", p_str_tabla);
            hih_hddvalue.Attributes.Add("filtro", p_str_filtro);
            hih_hddvalue.Attributes.Add("filtroBUS", p_str_filtro);
            hih_hddvalue.Attributes.Add("campo", p_str_campo);
            HtmlInputHidden hih_hddvalues = new HtmlInputHidden();
            hih_hddvalues.ID = p_str_id + "_coleccion";
            hih_hddvalues.Value = p_str_coleccion;

            // A collection with one item is preselected: splitting on ',' gives fewer than two
            // parts, then the text before ':' is shown and the text after it is stored. Example:
            // "Red:7" fills txt_<id> with "Red" and the hidden input with "7". The empty check
            // matters because "" split on ':' has no second part.
            if(p_bol_cargarValorDefecto && p_str_coleccion.Split(',').Length < 2 && !string.IsNullOrEmpty(p_str_coleccion)) {
                hgc_lblshow.Attributes.Add("class", "active");
                hig_txt.Value = p_str_coleccion.Split(':')[0];
                hih_hddvalue.Value = p_str_coleccion.Split(':')[1];
            }
            else if(p_obj_campo != null && p_obj_campo["Valor"] != null && !string.IsNullOrEmpty(p_obj_campo["ValorTexto"].ToString())) {
                hgc_lblshow.Attributes.Add("class", "active");
                hig_txt.Value = p_obj_campo["ValorTexto"].ToString();
                hih_hddvalue.Value = p_obj_campo["Valor"].ToString();
            }

            // Add order is render order: text input, label, hidden value, hidden collection, then
            // the optional extra div.
            hgc_div.Controls.Add(hig_txt);
            hgc_div.Controls.Add(hgc_lblshow);
            hgc_div.Controls.Add(hih_hddvalue);
            hgc_div.Controls.Add(hih_hddvalues);
            if (p_bol_dependiente)
            {
                //Se usa este elemento para que no ataje este control como buscador independiente
                HtmlGenericControl hgc_divExtra = new HtmlGenericControl("div");
                hgc_divExtra.ID = "div_" + p_str_id;
                hgc_div.Controls.Add(hgc_divExtra);
            }

            return hgc_div;
        }

        /// <summary>
        ///     Método que retorna el resultado de la consluta a BD, para un campo especifico
        /// </summary>
        /// <param name="p_str_tabla">Tabla Principal</param>
        /// <param name="p_str_filtro">Filtro o Alias de la tabla principal</param>
        /// <param name="p_str_columna">Campo de la tabla principal que mostrara como lista de datos</param>
        /// <returns>Cadena con los datos</returns>
        private static string f_str_cargarResultado(string p_str_tabla, string p_str_filtro, string p_str_columna) {
            System.Data.DataTable p_dtt_dt = new System.Data.DataTable();
            string v_str_columnas;
            // With no column name only id is selected. Otherwise the column comes first and id
            // second, because f_str_GenerarColeccion needs the text key to precede the value key
            // in every serialized row.
            if(p_str_columna == string.Empty) {
                v_str_columnas = "id";
            }
            else {
                // REPLACE strips ':' and ',' from the text values, since those characters separate
                // text from value and pair from pair in the collection. The alias keeps the JSON
                // key equal to p_str_columna.
                v_str_columnas =
                    "REPLACE(REPLACE(" + p_str_columna + ",':',''),',','') as '" + p_str_columna + "'";
                v_str_columnas += ",id";
            }
            ConsultaBD CBD = new ConsultaBD();
            p_dtt_dt = CBD.f_dtt_datosXtabla(p_str_tabla, p_str_filtro, v_str_columnas, "");

            // The column name serves as the text field and id as the value field.
            return f_str_GenerarColeccion(p_dtt_dt, p_str_columna, "id");
        }

        /// <summary>
        ///     Generar un cadena en formato texfield json
        /// </summary>
        /// <param name="p_dtt">DataTable</param>
        /// <param name="p_str_textField">Columna del Texo</param>
        /// <param name="p_str_valueField">Columna del Valor</param>
        public static string f_str_GenerarColeccion(System.Data.DataTable p_dtt, string p_str_textField, string p_str_valueField) {
            // Turns a table into "text:value,text:value" by editing the JSON that Json.NET writes
            // for the DataTable. Trace for columns nombre,id with rows (Red,1),(Blue,2):
            // [{"nombre":"Red","id":1},{"nombre":"Blue","id":2}] becomes [{,"Red":1},{,"Blue":2}]
            // after the key replacements. It then becomes [{,"Red":1,"Blue":2}] once "},{" is
            // removed, and "Red:1,Blue:2" after the prefix, suffix and quotes go.
            string v_str_arr_datos = "";
            v_str_arr_datos = JsonConvert.SerializeObject(p_dtt, Formatting.None);
            v_str_arr_datos = v_str_arr_datos.Trim();
            // Replacing the text key with a comma leaves a leading comma in each row. That comma
            // becomes the pair separator once the "},{" joins vanish, and the first one is dropped
            // together with "[{".
            v_str_arr_datos = v_str_arr_datos.Replace("\"" + p_str_textField + "\":", ",");
            // The value key matches only when a comma precedes it, so the text column must come
            // before the value column in every row or no pairs form.
            v_str_arr_datos = v_str_arr_datos.Replace(",\"" + p_str_valueField + "\":", ":");
            v_str_arr_datos = v_str_arr_datos.Replace("},{", "");
            v_str_arr_datos = v_str_arr_datos.Replace("[{,", "");
            v_str_arr_datos = v_str_arr_datos.Replace("}]", "");
            v_str_arr_datos = v_str_arr_datos.Replace(@"""", "");

            // An empty table serializes as "[]", which none of the replacements touch, so it is
            // mapped to an empty collection here.
            if(v_str_arr_datos.Equals("[]")) {
                v_str_arr_datos = "";
            }

            return v_str_arr_datos;
        }

        public static string f_str_Consultar(string p_str_tabla, string p_str_filtro, string p_str_columna) {
            // Returns an empty string without querying when any of the three arguments is null.
            if(p_str_tabla != null && p_str_columna != null && p_str_filtro != null) {
                string v_str_arr_datos = f_str_cargarResultado(p_str_tabla, p_str_filtro, p_str_columna);
                return v_str_arr_datos;
            }
            return System.String.Empty;
        }

        public static string f_str_obtenerRegistrosMinimos() {
            // Returns the general parameter registrosDrop from group otros as the raw string,
            // without parsing it.
            string v_str_cantidadRegistros = Aplicacion.f_str_parametroGeneral("registrosDrop", "otros","01");
            return v_str_cantidadRegistros;
        }
    }

}
