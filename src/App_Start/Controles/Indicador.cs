/*
 * Renders a reporting-indicator panel and its results. f_mhs_cargarIndicador posts to
 * "api/rep/obtenerIndicadores" with the user's bearer token, keeps the raw JSON list in the
 * session, and renders a selector of indicators. f_str_obtenerFiltros and f_mhs_ejecutarIndicador
 * do not call the service for the list; they read that cached JSON to find the chosen indicator's
 * filters, procedure name ("sp") and parameter types. f_mhs_cargarIndicador must therefore run
 * earlier in the same session. f_mhs_ejecutarIndicador then posts the filter values to
 * "api/rep/ejecutarIndicadores" and renders the returned periods as a table with proportional
 * bars.
 */
using Sammmvc.App_Code;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json.Linq;
using Sammmvc.App_Code.Utilitario;
using System.Net.Http.Headers;
using Sammmvc.App_Code.Seguridad;
using System.Net.Http;

namespace Sammmvc.App_Start.Controles
{
    public class Indicador
    {
        /// <summary>
        /// Almacena el listado de indicadores obtenido del servicio
        /// </summary>
        /// <param name="p_str_listado">Json del listado</param>
        private static void s_guardarListadoIndicadores(string p_str_listado)
        {
            // The raw response is stored as-is under "ListadoIndicadores", the same key read back
            // by fp_str_obtenerListadoIndicadores, and it replaces any earlier list.
            HttpContext.Current.Session["ListadoIndicadores"] = p_str_listado;
        }

        /// <summary>
        /// Obtiene el listado a almacenado en la variable de session
        /// </summary>
        /// <returns>cadena json</returns>
        private static string fp_str_obtenerListadoIndicadores()
        {
            string t_str_listado = string.Empty;
            // When nothing has been cached the result is an empty string rather than null, which
            // is what f_str_obtenerFiltros tests with IsNullOrEmpty.
            if (HttpContext.Current.Session["ListadoIndicadores"] != null)
            {
                t_str_listado = HttpContext.Current.Session["ListadoIndicadores"].ToString();
            }
            return t_str_listado;
        }
        /// <summary>
        /// Obtiene la estructura del boton del indicador
        /// </summary>
        /// <returns></returns>
        public static MvcHtmlString f_mhs_obtenerIconoNotificacion()
        {
            // The button only triggers the client-side function s_abrirIndicador; no indicator
            // data is loaded here.
            return BotonSamm.f_mhs_generarBoton("btnIndicadorNotificacion", "insert_chart", "s_abrirIndicador();");
        }

        /// <summary>
        /// Obtiene el render de html para mostrar los indicadores
        /// </summary>
        /// <returns></returns>
        public static MvcHtmlString f_mhs_cargarIndicador()
        {

            StringBuilder t_stb = new StringBuilder();
            StringWriter t_stw = new StringWriter(t_stb);
            HtmlTextWriter t_htw = new HtmlTextWriter(t_stw);
            HtmlGenericControl t_hcg_indicador = new HtmlGenericControl("div");
            t_hcg_indicador.ID = "divIndicadorContenedor";
            t_hcg_indicador.Attributes.Add("class", "row modal-content");

            HtmlGenericControl t_hg_titulo = new HtmlGenericControl("h4");
            t_hg_titulo.Attributes.Add("class", "tituloPop");
            t_hg_titulo.InnerText = VUtilitario.f_str_obtenerRecurso("res_etiquetas_mvc", "tituloIndicadores");
            t_hcg_indicador.Controls.Add(t_hg_titulo);

            HtmlGenericControl t_hcg_contBusqueda = new HtmlGenericControl("div");
            t_hcg_contBusqueda.ID = "divBusqueda";
            HtmlGenericControl t_hcg_busqueda = new HtmlGenericControl("div");
            t_hcg_busqueda.ID = "divIndicadorFiltro";

            HtmlGenericControl t_hcg_resultado = new HtmlGenericControl("div");
            t_hcg_resultado.ID = "divIndicadorResultado";
            t_hcg_resultado.Attributes.Add("class", "row ");


            // The request is sent without a body, and .Result waits synchronously for the response
            // text.
            string t_str_listadoIndicadores = VUtilitarioWeb.f_str_EjecutarPeticionHTTP("api/rep/obtenerIndicadores",
                                        HttpMethod.Post, null, new AuthenticationHeaderValue("Bearer", new VAutenticacion().f_str_obtenerTokenUsuario())).Result;

            // The list is cached before parsing so later requests in the session can look up each
            // indicator's "sp" and "filtros" by id.
            s_guardarListadoIndicadores(t_str_listadoIndicadores);
            DataTable t_dtt_indicadores = new DataTable();
            t_dtt_indicadores.Columns.Add("reporte", typeof(string));
            t_dtt_indicadores.Columns.Add("id", typeof(string));
            // The response must be a top-level JSON array; an object missing "reporte" or "id"
            // makes the indexer return null and ToString throw.
            foreach (JObject t_obj_indicador in JArray.Parse(t_str_listadoIndicadores))
            {
                DataRow t_drw_indicador = t_dtt_indicadores.NewRow();
                t_drw_indicador["reporte"] = t_obj_indicador["reporte"].ToString();
                t_drw_indicador["id"] = t_obj_indicador["id"].ToString();
                t_dtt_indicadores.Rows.Add(t_drw_indicador);
            }
            // The "reporte" column is passed as the visible text and "id" as the value, in the
            // same text-then-value order the grouping selector uses.
            string t_str_control = BusquedaAvanzada.s_enlazar("bus_indicador", t_dtt_indicadores, "reporte", "id", VUtilitario.f_str_obtenerRecurso("res_etiquetas_mvc", "indicador"), null).ToHtmlString();
            t_hcg_contBusqueda.InnerHtml = t_str_control;
            t_hcg_indicador.Controls.Add(t_hcg_contBusqueda);
            // The filter and result containers are rendered empty here; their content comes from
            // f_str_obtenerFiltros and f_mhs_ejecutarIndicador.
            t_hcg_indicador.Controls.Add(t_hcg_busqueda);
            t_hcg_indicador.Controls.Add(t_hcg_resultado);
            t_hcg_indicador.RenderControl(t_htw);
            return MvcHtmlString.Create(t_stb.ToString());
        }

        /// <summary>
        /// Obtiene los filtros asociados al indicador
        /// </summary>
        /// <returns></returns>
        public static string f_str_obtenerFiltros(string p_str_indicador)
        {
            HtmlGenericControl t_div = new HtmlGenericControl("div");
            string t_str_listado = string.Empty;
            if (!string.IsNullOrEmpty(fp_str_obtenerListadoIndicadores()))
            {
                JArray t_arr_listado = JArray.Parse(fp_str_obtenerListadoIndicadores());
                // The JSONPath filter picks the cached entry whose id equals the argument; with no
                // match SelectToken returns null and reading "filtros" throws.
                JToken t_com_listado = t_arr_listado.SelectToken("$.[?(@.id == '" + p_str_indicador + "')]");
                foreach (JObject t_obj_listado in t_com_listado["filtros"])
                {
                    // Each filter object is turned into one input control and the HTML strings are
                    // concatenated in list order.
                    t_str_listado = t_str_listado + ControlSamm.s_enlazar(t_obj_listado).ToHtmlString();
                }
            }
            // The run button is appended even when no list is cached, in which case it is the only
            // output.
            t_str_listado = t_str_listado + "<div class='col input-field s12 center'>" +
                                            BotonSamm.f_mhs_generarBoton("btnejecutarIndicador", "insert_chart", "s_ejecutarIndicador();", VUtilitario.f_str_obtenerRecurso("res_etiquetas_mvc", "consultar"), "btn blue", "material-icons white-text").ToHtmlString() +
                                            "</div>";
            return t_str_listado;
        }

        /// <summary>
        /// Obtiene el tag html para mostrar el resutlado de los indicadores
        /// </summary>
        /// <param name="p_str_filtro">cadena json de los filtros</param>
        /// <returns>resultado html</returns>
        public static MvcHtmlString f_mhs_ejecutarIndicador(string p_str_filtro)
        {

            StringBuilder t_stb = new StringBuilder();
            StringWriter t_stw = new StringWriter(t_stb);
            HtmlTextWriter t_htw = new HtmlTextWriter(t_stw);
            HtmlTable t_htt = new HtmlTable();
            HtmlTableRow t_htr;
            HtmlTableCell t_htc;
            double t_dob_maximo = 0;

            // The filter JSON holds "id" plus one property per filter, e.g. {"id":"5","anio":"2"}
            // becomes filtros [{parametro:"anio", valor:"2", tipo:<idtipo of filter anio>}].
            JObject t_obj_info = JObject.Parse(p_str_filtro);
            JObject t_obj_objeto = new JObject();

            JObject t_objnode;
            JArray t_arr_lista = new JArray();
            // No empty check here: without a cached list JArray.Parse receives an empty string and
            // fails.
            JArray t_arr_listado = JArray.Parse(fp_str_obtenerListadoIndicadores());
            JToken t_com_listado = t_arr_listado.SelectToken("$.[?(@.id == '" + t_obj_info["id"].ToString() + "')]");
            // The procedure name is sent to the service and is also the property read back from
            // the response.
            string p_str_procedimiento = t_com_listado["sp"].ToString();
            t_obj_objeto.Add("sp", p_str_procedimiento);
            double t_dob_valor = 0;
            // Every key except "id" becomes a parameter; its type comes from the cached filter
            // with the same id, so a key with no matching filter throws on the null lookup.
            foreach (string t_str_key in t_obj_info.Properties().Select(p => p.Name).ToList())
            {
                if (!t_str_key.Equals("id"))
                {
                    t_objnode = new JObject();
                    t_objnode.Add("parametro", t_str_key);
                    t_objnode.Add("valor", t_obj_info[t_str_key].ToString());
                    t_objnode.Add("tipo", t_com_listado["filtros"].SelectToken("$.[?(@.id == '" + t_str_key + "')]")["idtipo"].ToString());
                    t_arr_lista.Add(t_objnode);
                }
            }
            t_obj_objeto.Add("filtros", t_arr_lista);

            string t_str_resultado = VUtilitarioWeb.f_str_EjecutarPeticionHTTP("api/rep/ejecutarIndicadores",
                                        HttpMethod.Post, t_obj_objeto, new AuthenticationHeaderValue("Bearer", new VAutenticacion().f_str_obtenerTokenUsuario())).Result;
            JObject t_obj_result = JObject.Parse(t_str_resultado);
            // The response is expected as {"NewDataSet":{"<sp>": ...}}; if the procedure key is
            // absent, only an empty table is rendered.
            if (t_obj_result["NewDataSet"][p_str_procedimiento] != null)
            {
                t_htr = new HtmlTableRow();
                t_htc = new HtmlTableCell();
                t_htc.InnerText = VUtilitario.f_str_obtenerRecurso("res_controles", "periodo");
                t_htr.Cells.Add(t_htc);
                t_htc.Align = "Center";
                t_htc.Attributes.Add("style", "font-weight:bold");
                t_htc = new HtmlTableCell();
                t_htc.InnerText = VUtilitario.f_str_obtenerRecurso("res_campoAyuda", "cnt_pagoscontrato_valor");
                t_htc.ColSpan = 2;
                t_htc.Align = "Center";
                t_htc.Attributes.Add("style", "font-weight:bold");
                t_htr.Cells.Add(t_htc);
                t_htt.Rows.Add(t_htr);
                // The result comes back either as an array of rows or as a single object, and each
                // shape is rendered separately below.
                switch (t_obj_result["NewDataSet"][p_str_procedimiento].GetType().Name)
                {
                    case "JArray":
                        // The largest "valor" scales every bar, e.g. values 50 and 200 give a
                        // maximum of 200.
                        t_dob_maximo = ((JArray)t_obj_result["NewDataSet"][p_str_procedimiento]).Max(p => (double)p["valor"]);
                        foreach (JObject t_obj_key in t_obj_result["NewDataSet"][p_str_procedimiento])
                        {
                            // Dots are replaced by commas before double.Parse, so the parse relies
                            // on the current culture using a comma decimal separator; "1234.567"
                            // becomes 1234.567 and rounds to 1234.57.
                            t_dob_valor = Math.Round(double.Parse(t_obj_key["valor"].ToString().Replace(".", ",")), 2);
                            t_htr = new HtmlTableRow();
                            t_htc = new HtmlTableCell();
                            t_htc.InnerText = t_obj_key["periodo"].ToString();
                            t_htr.Cells.Add(t_htc);
                            t_htc = new HtmlTableCell();
                            t_htc.InnerText = t_dob_valor.ToString();
                            t_htr.Cells.Add(t_htc);
                            t_htc = new HtmlTableCell();
                            t_htc.Width = "80%";
                            // The gradient paints the colour up to the value's share of the
                            // maximum and white after it; with maximum 200, a value of 50 gives
                            // 25%.
                            t_htc.Attributes.Add("style", "background-image: linear-gradient(to right, #cace31 " + Math.Round((t_dob_valor / t_dob_maximo) * 100, 0).ToString() + "%, #ffffff 0%);");
                            t_htr.Cells.Add(t_htc);
                            t_htt.Rows.Add(t_htr);
                        }
                        break;
                    case "JObject":
                        JObject t_obj_valor = (JObject)t_obj_result["NewDataSet"][p_str_procedimiento];
                        t_dob_valor = Math.Round(double.Parse(t_obj_valor["valor"].ToString().Replace(".", ",")), 2);
                        // A single row is its own maximum, so its bar fills 100% whenever the
                        // value is non-zero.
                        t_dob_maximo = t_dob_valor;

                        t_htr = new HtmlTableRow();
                        t_htc = new HtmlTableCell();
                        t_htc.InnerText = t_obj_valor["periodo"].ToString();
                        t_htr.Cells.Add(t_htc);
                        t_htc = new HtmlTableCell();
                        t_htc.InnerText = t_dob_valor.ToString();
                        t_htr.Cells.Add(t_htc);
                        t_htc = new HtmlTableCell();
                        t_htc.Width = "80%";
                        t_htc.Attributes.Add("style", "background-image: linear-gradient(to right, #cace31 " + Math.Round((t_dob_valor / t_dob_maximo) * 100, 0).ToString() + "%, #ffffff 0%);");
                        t_htr.Cells.Add(t_htc);
                        t_htt.Rows.Add(t_htr);

                        break;
                }
            }
            // Only the table is rendered; the header row exists only when the procedure key was
            // found in the response.
            t_htt.RenderControl(t_htw);
            return MvcHtmlString.Create(t_stb.ToString());
        }
    }
}
