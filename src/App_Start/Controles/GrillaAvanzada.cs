using Sammmvc.App_Code;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using samcore;

namespace Sammmvc.App_Start.Controles
{
    /// <summary>
    /// Builds grouped grid markup for MVC views. WebForms controls are put together server side and
    /// rendered to a string, and the result is a collapsible list with one section per group.
    /// </summary>
    public static class GrillaAvanzada
    {
        private static string t_str_formNuevo = "forms/general/formNuevo.aspx?nc=-&t=arc&tab={0}&id={1}";
        private static string t_str_estructuraModal = @"<a class=waves-effect waves-light onclick=s_abrirVentanaEmergente(""{0}"")  ><i class=material-icons>folder</i></a>";

        /// <summary>
        /// Realiza la estructura para mostrar las tablas en un control de tipo grilla.
        /// </summary>
        /// <param name="p_str_id">Identificador del contenedor</param>
        /// <param name="p_str_tabla">Nombre de la tabla a consultar</param>
        /// <param name="p_str_filtro">Filtro para aplicar en el resultado de la tabla</param>
        /// <param name="p_str_campo">Campos de la tabla a mostrar</param>
        /// <param name="p_str_campoAgrupar">Campos a agrupar</param>
        /// <returns></returns>
        public static MvcHtmlString s_enlazar(string p_str_id, string p_str_tabla, string p_str_filtro, string p_str_campo, string p_str_class, string p_str_campoAgrupar)
        {
            // An empty array rather than null, so the loop that attaches client events runs zero
            // times.
            string[] t_arr_eventos = new string[0];
            return s_enlazar(p_str_id, p_str_tabla, p_str_filtro, p_str_campo, p_str_class, t_arr_eventos, p_str_campoAgrupar);
        }

        /// <summary>
        /// Realiza la estructura para mostrar las tablas en un control de tipo grilla.
        /// </summary>
        /// <param name="p_str_id">Identificador del contenedor</param>
        /// <param name="p_str_tabla">Nombre de la tabla a consultar</param>
        /// <param name="p_str_filtro">Filtro para aplicar en el resultado de la tabla</param>
        /// <param name="p_str_campo">Campos de la tabla a mostrar</param>
        /// <param name="p_arr_eventos">Eventos de la grilla</param>
        /// <param name="p_str_campoAgrupar">Campos a agrupar</param>
        /// <returns></returns>
        public static MvcHtmlString s_enlazar(string p_str_id, string p_str_tabla, string p_str_filtro, string p_str_campo, string p_str_class, string[] p_arr_eventos, string p_str_campoAgrupar)
        {
            StringBuilder t_stb = new StringBuilder();
            StringWriter t_stw = new StringWriter(t_stb);
            HtmlTextWriter t_htw = new HtmlTextWriter(t_stw);
            // The query adds a leading "adjuntos" column to every row, which holds the link that
            // opens the attachments window for that row's id.
            DataTable t_dtt = f_dtt_cargarResultado(p_str_tabla, p_str_filtro, p_str_campo);
            HtmlGenericControl t_hmg = fp_htg_AgruparResultados(t_dtt, p_str_id, p_str_tabla, p_str_campoAgrupar, p_arr_eventos, p_str_class, string.Empty);
            // The WebForms tree is rendered into the StringBuilder. MvcHtmlString then stops the
            // view from encoding the markup a second time.
            t_hmg.RenderControl(t_htw);
            return MvcHtmlString.Create(t_stb.ToString());
        }

        /// <summary>
        /// Realiza la estructura para mostrar las tablas en un control de tipo grilla.
        /// </summary>
        /// <param name="p_str_id">Identificador del contenedor</param>
        /// <param name="p_dtt_datos">Coleccion de datos a enlazar</param>
        /// <param name="p_str_recursoCampo">Identificador de la traduccion</param>
        /// <param name="p_str_campoAgrupar">Campos a agrupar</param>
        /// <returns></returns>
        public static MvcHtmlString s_enlazar(string p_str_id, DataTable p_dtt_datos, string p_str_recursoCampo, string p_str_class, string p_str_campoAgrupar)
        {
            string[] t_arr_eventos = new string[0];
            return s_enlazar(p_str_id, p_dtt_datos, p_str_recursoCampo, p_str_class, t_arr_eventos, p_str_campoAgrupar);
        }

        /// <summary>
        /// Realiza la estructura para mostrar las tablas en un control de tipo grilla.
        /// </summary>
        /// <param name="p_str_id">Identificador del contenedor</param>
        /// <param name="p_dtt_datos">Coleccion de datos a enlazar</param>
        /// <param name="p_str_recursoCampo">Identificador de la traduccion</param>
        /// <param name="p_arr_eventos">Eventos de la grilla</param>
        /// <param name="p_str_campoAgrupar">Campos a agrupar</param>
        /// <returns></returns>
        public static MvcHtmlString s_enlazar(string p_str_id, DataTable p_dtt_datos, string p_str_recursoCampo, string p_str_class, string[] p_arr_eventos, string p_str_campoAgrupar)
        {
            StringBuilder t_stb = new StringBuilder();
            StringWriter t_stw = new StringWriter(t_stb);
            HtmlTextWriter t_htw = new HtmlTextWriter(t_stw);
            // The table name is empty here, so column labels come from p_str_recursoCampo and
            // grouping options come from the DataTable's own columns, not from the database.
            HtmlGenericControl t_hmg = fp_htg_AgruparResultados(p_dtt_datos, p_str_id, string.Empty, p_str_campoAgrupar, p_arr_eventos, p_str_class, p_str_recursoCampo);
            t_hmg.RenderControl(t_htw);
            return MvcHtmlString.Create(t_stb.ToString());
        }

        /// <summary>
        /// Realiza la configuracion de la grilla incluyendo el icono
        /// </summary>
        /// <param name="p_dtt_coleccion">Coleccion de datos a enlazar</param>
        /// <param name="p_str_id">Identificador del contenedor</param>
        /// <param name="p_str_tabla">Nombre de la tabla a consultar</param>
        /// <param name="p_str_campoAgrupar">campo(s) a agrupar</param>
        /// <param name="p_arr_eventos">Eventos de la grilla</param>
        /// <param name="p_str_class">Clase css de la grilla</param>
        /// <param name="p_str_recurso">etiqueta principal del recurso utilizado</param>
        /// <returns></returns>
        private static HtmlGenericControl fp_htg_AgruparResultados(DataTable p_dtt_coleccion, string p_str_id, string p_str_tabla, string p_str_campoAgrupar, string[] p_arr_eventos, string p_str_class, string p_str_recurso)
        {
            HtmlGenericControl t_ul = new HtmlGenericControl("ul");
            // This must run first. It replaces the caller's table (hence ref) with a copy where
            // the link and tab columns are merged into "Column-1" at position 0, and both the
            // grouping options and the grids read that copy.
            f_dtc_crearTabsIconos(ref p_dtt_coleccion);
            t_ul.ID = p_str_id;
            t_ul.Attributes.Add("class", "collapsible");

            HtmlGenericControl t_li = new HtmlGenericControl("li");
            t_li.Attributes.Add("class", "divGrupoMenu");


            HtmlGenericControl t_htg = new HtmlGenericControl("div");
            t_htg.Attributes.Add("class", "collapsible-header");
            t_htg.InnerText = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "agruparPor");
            t_li.Controls.Add(t_htg);

            t_htg = new HtmlGenericControl("div");
            t_htg.Attributes.Add("class", "collapsible-body ");
            // With a table name, grouping options come from the database column list. Otherwise
            // they come from the columns of the table already loaded.
            t_htg.InnerHtml = BusquedaAvanzada.s_enlazar(p_str_id + "_grupo", !string.IsNullOrEmpty(p_str_tabla) ? fp_dtt_ObtenerOpcionesAgrupado(p_str_tabla) : fp_dtt_ObtenerOpcionesAgrupado(p_dtt_coleccion, p_str_recurso), "texto", "campo", Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "campo"), null).ToHtmlString();
            t_li.Controls.Add(t_htg);
            t_ul.Controls.Add(t_li);

            if (!string.IsNullOrEmpty(p_str_campoAgrupar))
            {
                // ToTable(true, column) yields each grouping value once. It is evaluated before
                // the loop starts, so the RowFilter set inside the loop does not change what is
                // enumerated. The last filter stays on DefaultView after the loop.
                foreach (DataRow t_fila in p_dtt_coleccion.DefaultView.ToTable(true, p_str_campoAgrupar).Rows)
                {

                    t_li = new HtmlGenericControl("li");
                    // Spaces become underscores so the value can be used in an id, e.g. "En curso"
                    // gives "li_En_curso".
                    t_li.ID = "li_" + t_fila[p_str_campoAgrupar].ToString().Replace(" ", "_");

                    t_htg = new HtmlGenericControl("div");
                    t_htg.Attributes.Add("class", "collapsible-header");
                    t_htg.InnerText = t_fila[p_str_campoAgrupar].ToString();
                    t_li.Controls.Add(t_htg);

                    t_htg = new HtmlGenericControl("div");
                    t_htg.ID = "div_" + t_fila[p_str_campoAgrupar].ToString();
                    t_htg.Attributes.Add("class", "collapsible-body  divcontenidogeilla");

                    GridView t_grd = new GridView();
                    t_grd.ID = "grd_" + t_fila[p_str_campoAgrupar].ToString().Replace(" ", "_");
                    t_grd.CssClass = p_str_class;
                    t_grd.AutoGenerateColumns = false;

                    // Single quotes are doubled to keep the value a valid DataView literal, e.g.
                    // O'Brien gives campo='O''Brien'.
                    p_dtt_coleccion.DefaultView.RowFilter = p_str_campoAgrupar + "='" + t_fila[p_str_campoAgrupar].ToString().Replace("'", "''") + "'";
                    DataTable t_dtt = p_dtt_coleccion.DefaultView.ToTable();

                    // AutoGenerateColumns is off, so without these BoundFields the grid would show
                    // no columns.
                    s_cargarColumnas(ref t_grd, t_dtt, p_str_tabla);
                    t_grd.DataSource = t_dtt;
                    t_grd.DataBind();
                    if (p_arr_eventos.Length > 0)
                    {
                        foreach (string t_evento in p_arr_eventos)
                        {
                            // Each event name becomes an attribute that calls a page function
                            // named after the grid id and the event. For example, "onclick" on
                            // grd_A gives "javascript:grd_A_onclick(this);", so the page must
                            // define that function.
                            t_grd.Attributes.Add(t_evento, "javascript:" + t_grd.ID + "_" + t_evento + "(this);");
                        }
                    }
                    // Called after DataBind, because data-label is set on row cells that only
                    // exist once bound.
                    s_ajustarColumnas(ref t_grd);
                    t_htg.Controls.Add(t_grd);
                    t_li.Controls.Add(t_htg);
                    t_ul.Controls.Add(t_li);
                }
            }
            else
            {
                // Without grouping there is one section, marked active and shown open. It uses the
                // fixed class "TableGrid" and attaches no client events.
                t_li = new HtmlGenericControl("li");
                t_li.Attributes.Add("class", "active");
                // When the DataTable overload is used, the table name is empty and the id becomes
                // "li__all".
                t_li.ID = "li_" + p_str_tabla + "_all";

                t_htg = new HtmlGenericControl("div");
                t_htg.Attributes.Add("class", "collapsible-header");
                t_htg.InnerText = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "todos");
                t_li.Controls.Add(t_htg);

                t_htg = new HtmlGenericControl("div");
                t_htg.ID = "div_" + p_str_tabla + "_all";
                t_htg.Attributes.Add("class", "collapsible-body  divcontenidogeilla");
                t_htg.Attributes.Add("style", "display: block;");
                GridView t_grd = new GridView();
                t_grd.CssClass = "TableGrid";
                t_grd.AutoGenerateColumns = false;

                s_cargarColumnas(ref t_grd, p_dtt_coleccion, p_str_tabla);
                t_grd.DataSource = p_dtt_coleccion;
                t_grd.DataBind();
                t_grd.HeaderStyle.CssClass = "HeaderGridView";
                t_grd.RowStyle.CssClass = "RowGridView";
                s_ajustarColumnas(ref t_grd);
                t_htg.Controls.Add(t_grd);
                t_li.Controls.Add(t_htg);
                t_ul.Controls.Add(t_li);
            }
            return t_ul;
        }

        /// <summary>
        /// Consulta los datos de la tabla incluyendo el enlace a los adjuntos.
        /// </summary>
        /// <param name="p_str_tabla">Nombre de la tabla</param>
        /// <param name="p_str_filtro">Filtro para aplicar en el resultado de la tabla</param>
        /// <param name="p_str_columna">Columna de la tabla a mostrar</param>
        /// <returns></returns>
        private static DataTable f_dtt_cargarResultado(string p_str_tabla, string p_str_filtro, string p_str_columna)
        {
            // The id placeholder is filled with a SQL concatenation fragment, so the quoted link
            // literal takes each row's id when the SELECT runs. The table must therefore have an
            // "id" column. Dots in the table name become underscores, e.g. "doc.solicitud" gives
            // "doc_solicitud".
            string t_str_url = System.Configuration.ConfigurationManager.AppSettings["sitioAutenticacion"] + string.Format(t_str_formNuevo, p_str_tabla.Replace(".", "_"), "'+cast(id as varchar(10))+'");
            string t_str_enlace = string.Format(t_str_estructuraModal, t_str_url);
            ConsultaBD t_cbd = new ConsultaBD();
            DataTable t_dtt = new DataTable();
            // Only an exact empty string asks for the full column list.
            if (p_str_columna == string.Empty)
            {
                p_str_columna = t_cbd.f_str_todasColumnas(p_str_tabla, true);
            }
            // The link literal is placed first, so "adjuntos" is always the leading column of the
            // result.
            p_str_columna = "'" + t_str_enlace + "' as adjuntos," + p_str_columna;
            t_dtt = t_cbd.f_dtt_datosXtabla(p_str_tabla, p_str_filtro, p_str_columna, "");
            return t_dtt;
        }

        /// <summary>
        /// Realiza la configuracion de las columnas de la grilla
        /// </summary>
        /// <param name="t_grd">Objeto grilla</param>
        /// <param name="p_dtt">Resultado de los datos a enlazar</param>
        /// <param name="p_str_tabla">Nombre del recurso de la traduccion</param>
        private static void s_cargarColumnas(ref GridView t_grd, DataTable p_dtt, string p_str_tabla)
        {
            // Adds one BoundField per DataColumn in table order. Hidden columns get the "hide"
            // class instead of being removed, so cell index and column index stay aligned for
            // s_ajustarColumnas.
            BoundField t_bfd_columna;
            bool t_booColumnasocultas = false;

            foreach (DataColumn dc in p_dtt.Columns)
            {
                t_bfd_columna = new BoundField();
                t_bfd_columna.DataField = dc.ColumnName;
                // Columns carrying markup (links, tabs, state, comments, extra info) skip HTML
                // encoding so their tags render. Only EstadoDoc and comentario get a fixed header;
                // the rest get the "iconos" style and no header.
                if (!dc.ColumnName.Equals("adjuntos") && !dc.ColumnName.Equals("EstadoDoc") && !dc.ColumnName.Contains("Column") &&
                    !dc.ColumnName.Equals("comentario") && !dc.ColumnName.Contains("infoAdicional"))
                {
                    t_bfd_columna.HeaderText = fp_str_obtenerEtiquetaGrillas(p_str_tabla, dc.ColumnName);
                }
                else
                {
                    t_bfd_columna.HtmlEncode = false;
                    if (dc.ColumnName.Equals("EstadoDoc"))
                    {
                        t_bfd_columna.HeaderText = fp_str_obtenerEtiquetaGrillas("doc_documento.solicitud", "doc_estadoTipoDocumento_estadoTipoDocumento");
                    }
                    else if (dc.ColumnName.Equals("comentario"))
                    {
                        t_bfd_columna.HeaderText = fp_str_obtenerEtiquetaGrillas("doc_documentoComentario", "doc_documentocomentario_comentario");
                    }
                    else
                    {
                        t_bfd_columna.ItemStyle.CssClass = "iconos";
                    }
                }
                // Any column whose lowercase name contains "id_" is hidden, e.g. "ID_Tercero". The
                // remaining technical names are matched exactly below.
                if (dc.ColumnName.ToLower().Contains("id_"))
                {
                    t_bfd_columna.HeaderStyle.CssClass = "hide";
                    t_bfd_columna.ItemStyle.CssClass = "hide";
                    t_booColumnasocultas = true;
                }
                else
                {
                    switch (dc.ColumnName.ToLower())
                    {
                        case "id":
                        case "eid":
                        case "uid":
                        case "fechacreacion":
                        case "fechamodificacion":
                        case "id_usuario_modifico":
                        case "id_usuario_creo":
                        case "active":
                            t_bfd_columna.HeaderStyle.CssClass = "hide";
                            t_bfd_columna.ItemStyle.CssClass = "hide";
                            t_booColumnasocultas = true;
                            break;
                    }
                }
                // Visible columns get the standard styles, but an "iconos" cell keeps its style.
                // The flag is reset after each column.
                if (!t_booColumnasocultas)
                {
                    t_bfd_columna.HeaderStyle.CssClass = "HeaderColumns";

                    if (!t_bfd_columna.ItemStyle.CssClass.Contains("iconos"))
                    {
                        t_bfd_columna.ItemStyle.CssClass = "RowColumns";
                    }
                }
                t_booColumnasocultas = false;
                t_grd.Columns.Add(t_bfd_columna);
            }
        }

        /// <summary>
        /// Realiza el retorno de la etiqueta de la columna de la grilla
        /// </summary>
        /// <param name="p_str_tabla">Nombre del recurso de la traduccion</param>
        /// <param name="p_str_campo">Nombre de la columna</param>
        /// <returns></returns>
        private static string fp_str_obtenerEtiquetaGrillas(string p_str_tabla, string p_str_campo)
        {
            // With a table name, the label comes from the grid resource for that table. Otherwise
            // res_campoGrilla is tried first, and a result containing "campogrilla" counts as not
            // found, so res_etiquetas_mvc is used instead.
            string t_str_etiquetaColumna = "";
            if (p_str_tabla != string.Empty)
            {
                t_str_etiquetaColumna = Aplicacion.f_str_textoRecursoGrilla(p_str_campo, p_str_tabla);
            }
            else
            {
                t_str_etiquetaColumna = Aplicacion.f_str_textoRecurso("res_campoGrilla", p_str_campo);
                if (t_str_etiquetaColumna.ToLower().Contains("campogrilla"))
                {
                    t_str_etiquetaColumna = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", p_str_campo);
                }
            }
            return t_str_etiquetaColumna;
        }

        /// <summary>
        /// Realiza la configuracion de las opciones del control de agrupacion desde un datatable
        /// </summary>
        /// <param name="p_dtt_coleccion">resultado de la consulta de datos</param>
        /// <param name="p_str_recurso">identificador de la etiqueta</param>
        /// <returns></returns>
        private static DataTable fp_dtt_ObtenerOpcionesAgrupado(DataTable p_dtt_coleccion, string p_str_recurso)
        {
            // Offers every column except the technical ones hidden in the grid, plus any name
            // containing "column". By this point the tab step has already folded "adjuntos" into
            // "Column-1", so that column is excluded too.
            DataTable t_dtt = new DataTable();
            t_dtt.Columns.Add("texto", typeof(string));
            t_dtt.Columns.Add("campo", typeof(string));
            string t_str_columna = string.Empty;
            foreach (DataColumn t_dtc in p_dtt_coleccion.Columns)
            {
                t_str_columna = t_dtc.ColumnName.ToLower();
                if (!t_str_columna.Equals("id") && !t_str_columna.Contains("id_") && !t_str_columna.Equals("eid") &&
                    !t_str_columna.Equals("uid") && !t_str_columna.Equals("fechacreacion") && !t_str_columna.Equals("fechamodificacion") &&
                    !t_str_columna.Equals("id_usuario_modifico") && !t_str_columna.Equals("id_usuario_creo") && !t_str_columna.Equals("active") &&
                    !t_str_columna.Contains("column"))
                {
                    DataRow t_fila = t_dtt.NewRow();
                    t_fila["texto"] = t_dtc.ColumnName;
                    if (!string.IsNullOrEmpty(p_str_recurso))
                    {
                        t_fila["texto"] = Aplicacion.f_str_textoRecurso(p_str_recurso, t_dtc.ColumnName);
                    }
                    else
                    {
                        t_fila["texto"] = fp_str_obtenerEtiquetaGrillas(string.Empty, t_dtc.ColumnName);
                    }
                    // A translation that contains the resource name without "res_", or one that is
                    // empty, counts as missing and falls back to the column name. For example,
                    // with "res_reporte", any text containing "reporte" is replaced.
                    if ((!string.IsNullOrEmpty(p_str_recurso) && t_fila["texto"].ToString().Contains(p_str_recurso.Replace("res_", ""))) || string.IsNullOrEmpty(t_fila["texto"].ToString()))
                    {
                        t_fila["texto"] = t_dtc.ColumnName;
                    }
                    t_fila["campo"] = t_dtc.ColumnName;
                    t_dtt.Rows.Add(t_fila);
                }
            }
            DataRow t_filaTodos = t_dtt.NewRow();
            t_filaTodos["texto"] = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "todos");
            t_filaTodos["campo"] = string.Empty;
            t_dtt.Rows.InsertAt(t_filaTodos, 0);
            return t_dtt;
        }
        /// <summary>
        /// Realiza la configuracion de las opciones del control de agrupacion
        /// </summary>
        /// <param name="p_str_tabla">Nombre de la tabla a consultar</param>
        /// <returns></returns>
        private static DataTable fp_dtt_ObtenerOpcionesAgrupado(string p_str_tabla)
        {
            ConsultaBD t_cbd = new ConsultaBD();
            DataTable t_dtt = new DataTable();
            t_dtt.Columns.Add("texto", typeof(string));
            t_dtt.Columns.Add("campo", typeof(string));
            string t_str_columnas = t_cbd.f_str_todasColumnas(p_str_tabla, true);
            // Spaces are removed before splitting on commas. Unlike the DataTable overload, only
            // "id" and names containing "id_" are excluded, and the match is case sensitive.
            foreach (string t_str_columna in t_str_columnas.Replace(" ", "").Split(','))
            {
                if (!t_str_columna.Equals("id") && !t_str_columna.Contains("id_"))
                {
                    DataRow t_fila = t_dtt.NewRow();
                    t_fila["texto"] = fp_str_obtenerEtiquetaGrillas(p_str_tabla, t_str_columna);
                    t_fila["campo"] = t_str_columna;
                    t_dtt.Rows.Add(t_fila);
                }
            }
            DataRow t_filaTodos = t_dtt.NewRow();
            t_filaTodos["texto"] = Aplicacion.f_str_textoRecurso("res_etiquetas_mvc", "todos");
            t_filaTodos["campo"] = string.Empty;
            t_dtt.Rows.InsertAt(t_filaTodos, 0);
            return t_dtt;
        }

        /// <summary>
        /// Agrega a cada celda de la grilla la etiqueta de su columna
        /// </summary>
        /// <param name="p_grdGrilla">Objeto grilla</param>
        private static void s_ajustarColumnas(ref GridView p_grdGrilla)
        {
            // Assumes cell n of every row belongs to column n, which holds because hidden columns
            // still render cells. Each cell gets its column header as data-label.
            int t_cantColumnas = 0;
            foreach (DataControlField t_columnas in p_grdGrilla.Columns)
            {
                foreach (GridViewRow t_grw in p_grdGrilla.Rows)
                {
                    t_grw.Cells[t_cantColumnas].Attributes.Add("data-label", t_columnas.HeaderText);
                }
                t_cantColumnas++;
            }
        }

        /// <summary>
        /// Realiza la configuracion de las columnas para que cree lista de tipo tab
        /// </summary>
        /// <param name="p_dtt">datatable para realizar la iteracion y buscar las columnas designadas</param>
        private static void f_dtc_crearTabsIconos(ref DataTable p_dtt)
        {
            // Columns whose name contains "column" (any case) or "infoAdicional", or that are
            // exactly "adjuntos", are merged into one computed column "Column-1". That column
            // holds an ul of tabs, and the originals are dropped.
            List<DataColumn> t_lis_colCreadas = new List<DataColumn>();
            List<string> t_lis_colNoCreadas = new List<string>();
            DataColumn t_dtc_column = null;
            string t_str_lista = "'<ul class=\"tabs\">'+{0}+'</ul>'";
            string t_str_listaElementos = "'<li class=\"tab\">'+{0}+'</li>'";
            string t_str_columna = string.Empty;
            foreach (DataColumn dtc in p_dtt.Columns)
            {
                if (dtc.ColumnName.ToLower().Contains("column") || dtc.ColumnName.Equals("adjuntos") || dtc.ColumnName.Contains("infoAdicional"))
                {
                    t_lis_colCreadas.Add(dtc);
                    // Each fragment is a DataColumn expression, e.g. '<li
                    // class="tab">'+adjuntos+'</li>'. Appending two leaves a doubled quote between
                    // them.
                    t_str_columna = t_str_columna + string.Format(t_str_listaElementos, dtc.ColumnName);
                }
                else
                {
                    t_lis_colNoCreadas.Add(dtc.ColumnName);
                }
            }
            if (!string.IsNullOrEmpty(t_str_columna))
            {
                t_dtc_column = new DataColumn();
                t_dtc_column.ColumnName = "Column-1";
                // Replacing each doubled quote with '+' joins the fragments into one
                // concatenation: ...'</li>''<li... becomes ...'</li>'+'<li.... This runs on the
                // whole string, so any other doubled quote is changed too.
                t_dtc_column.Expression = string.Format(t_str_lista, t_str_columna.Replace("''", @"'+'"));
                p_dtt.Columns.Add(t_dtc_column);
                t_lis_colNoCreadas.Add(t_dtc_column.ColumnName);

                // Distinct is true, so rows that are identical across the kept columns collapse
                // into one. If no column matched, the table is returned untouched.
                p_dtt = p_dtt.DefaultView.ToTable(true, t_lis_colNoCreadas.ToArray());
                // Moved to position 0 so the tabs column is shown first in the grid.
                p_dtt.Columns["Column-1"].SetOrdinal(0);
            }
        }
    }
}
