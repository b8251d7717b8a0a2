/*
 * Renders the main navigation as an HTML string for MVC views. s_enlazar stores the authentication
 * service in a static field and builds a container div with a side-nav trigger and a list. The
 * list holds the user's dropdown first, then the top-level menu items. The menu table is fetched
 * twice, once for each part. Rows whose url is 'USUARIO' fill the dropdown. The other rows nest
 * through id_funcionalidad, where '0' marks a top-level item.
 */
using Sammmvc.App_Code.Seguridad;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Sammmvc.App_Start.Controles
{
    public static class Menu
    {
        /// <summary>
        /// Shared by all requests, and overwritten at the start of each s_enlazar call before any
        /// helper reads it.
        /// </summary>
        private static VIAutenticacion t_i_autenticacion;
        public static MvcHtmlString s_enlazar()
        {
            // Must run before fp_hgc_generarEncabezado, since the menu helpers read the field it
            // sets.
            t_i_autenticacion = Interfaz.FabricaSammweb.f_obj_obtenerNegocioAutenticacion();
            StringBuilder t_sb_menu = new StringBuilder();
            StringWriter t_sw_menu = new StringWriter(t_sb_menu);
            HtmlTextWriter t_hmt_menu = new HtmlTextWriter(t_sw_menu);
            HtmlGenericControl t_hgc_menu = fp_hgc_generarEncabezado();
            // The control tree is rendered into the StringBuilder through the writer chain, then
            // wrapped as an MvcHtmlString so Razor does not encode it again.
            t_hgc_menu.RenderControl(t_hmt_menu);
            return MvcHtmlString.Create(t_sb_menu.ToString());
        }
        private static DataTable fp_dtt_obtenerMenu()
        {
            DataTable t_dtt_menu = t_i_autenticacion.f_dtt_obtenerConfiguracionMenu();
            return t_dtt_menu;
        }
        private static HtmlGenericControl fp_hgc_generarEncabezado()
        {
            HtmlGenericControl t_hgc_contenedor = new HtmlGenericControl("div");
            HtmlGenericControl t_hgc_a = new HtmlGenericControl("a");
            HtmlGenericControl t_hgc_menu = new HtmlGenericControl("ul");
            HtmlGenericControl t_hgc_menuUsuario = new HtmlGenericControl("li");
            HtmlGenericControl t_hgc_usuario = new HtmlGenericControl("a");
            HtmlGenericControl t_hgc_opcionesUsuario = new HtmlGenericControl("ul");
            t_hgc_contenedor.ID = "div_mnprincipal";
            t_hgc_contenedor.Attributes.Add("class", "container section");
            t_hgc_a.Attributes.Add("class", "sidenav-trigger");
            t_hgc_a.Attributes.Add("data-target", "mn_principal");
            t_hgc_a.InnerHtml = "";
            t_hgc_contenedor.Controls.Add(t_hgc_a);
            t_hgc_menu.ID = "mn_principal";
            t_hgc_menu.Attributes.Add("class", "collapsible collapsible-accordion sidenav");
            t_hgc_usuario.Attributes.Add("class", "dropdown-trigger");
            t_hgc_usuario.Attributes.Add("data-target", "mn_opcionesUsuario");
            t_hgc_usuario.Attributes.Add("data-alignment", "bottom");
            // InnerText HTML-encodes the user name shown on the dropdown trigger.
            t_hgc_usuario.InnerText = BaseWeb.f_str_ObtenerNombreUsuario();
            t_hgc_menuUsuario.Controls.Add(t_hgc_usuario);
            t_hgc_opcionesUsuario.ID = "mn_opcionesUsuario";
            t_hgc_opcionesUsuario.Attributes.Add("class", "dropdown-content");
            // The dropdown is filled before it is attached, so the user's li ends up with the
            // trigger link followed by the options list.
            s_hgc_generarOpcionesUsuario(ref t_hgc_opcionesUsuario);
            t_hgc_menuUsuario.Controls.Add(t_hgc_opcionesUsuario);
            t_hgc_menu.Controls.Add(t_hgc_menuUsuario);
            s_hgc_generarMenu(ref t_hgc_menu);
            t_hgc_contenedor.Controls.Add(t_hgc_menu);
            return t_hgc_contenedor;
        }

        private static HtmlGenericControl s_hgc_generarMenu(ref HtmlGenericControl p_hgc_menu)
        {
            DataTable t_dtt_menu = fp_dtt_obtenerMenu();
            // Top-level items are non-USUARIO rows with id_funcionalidad '0', in ascending
            // "orden".
            foreach (DataRow ldtr_filaPadre in t_dtt_menu.Select(" url <>'USUARIO' and id_funcionalidad='0'", "orden asc"))
            {
                p_hgc_menu.Controls.Add(fp_hgc_generaropcionMenu(ldtr_filaPadre, t_dtt_menu));
            }
            return p_hgc_menu;
        }
        private static HtmlGenericControl fp_hgc_generaropcionMenu(DataRow p_dtr_opcion, DataTable p_dtt_menu)
        {
            HtmlGenericControl lhgc_opcion = new HtmlGenericControl("li");
            HtmlGenericControl lhgc_a = new HtmlGenericControl("a");
            HtmlGenericControl lhgc_i = new HtmlGenericControl("i");
            HtmlGenericControl lhgc_ul = new HtmlGenericControl("ul");
            HtmlGenericControl lhgc_divBody = new HtmlGenericControl("div");
            lhgc_i.Attributes.Add("class", "material-icons");
            lhgc_i.InnerText = p_dtr_opcion["urlImagen"].ToString();

            lhgc_a.InnerText = p_dtr_opcion["funcionalidad"].ToString();


            UrlHelper t_url = new UrlHelper(System.Web.HttpContext.Current.Request.RequestContext);
            string t_str_urlAccion = string.Empty;
            string[] t_str_urlsecciones = p_dtr_opcion["url"].ToString().Split('/');
            // A row becomes a group when any non-USUARIO row points to its id. The group's
            // children are built recursively inside a collapsible body, and the group link gets no
            // href or icon. Nesting depth therefore follows the table.
            if (p_dtt_menu.Select(" url <>'USUARIO' and id_funcionalidad=" + p_dtr_opcion["id"].ToString()).Length > 0)
            {
                lhgc_a.Attributes.Add("class", "collapsible-header");
                lhgc_ul.ID = p_dtr_opcion["nombreControl"].ToString();
                lhgc_ul.Attributes.Add("class", "collapsible collapsible-accordion");
                lhgc_divBody.Attributes.Add("class", "collapsible-body");
                foreach (DataRow ldtr_filaPadre in p_dtt_menu.Select(" url <>'USUARIO' and id_funcionalidad=" + p_dtr_opcion["id"].ToString(), "orden asc"))
                {
                    lhgc_ul.Controls.Add(fp_hgc_generaropcionMenu(ldtr_filaPadre, p_dtt_menu));
                }
                lhgc_divBody.Controls.Add(lhgc_ul);
                lhgc_opcion.Controls.Add(lhgc_a);
                lhgc_opcion.Controls.Add(lhgc_divBody);
            }
            else
            {
                lhgc_a.Controls.Add(lhgc_i);
                // In a leaf, a url containing "http" in any case is used as-is. Otherwise "A/B"
                // becomes Url.Action with action A and controller B. A url without '/' gets "#".
                if (p_dtr_opcion["url"].ToString().ToLower().Contains("http"))
                {
                    lhgc_a.Attributes.Add("href", p_dtr_opcion["url"].ToString());
                }
                else
                {
                    lhgc_a.Attributes.Add("href", (t_str_urlsecciones.Length > 1 ? t_url.Action(t_str_urlsecciones[0], t_str_urlsecciones[1]) : "#"));
                }
                // A non-empty "nombreComando" value is placed verbatim in onclick, alongside the
                // href.
                if (!string.IsNullOrEmpty(p_dtr_opcion["nombreComando"].ToString()))
                {
                    lhgc_a.Attributes.Add("onclick", p_dtr_opcion["nombreComando"].ToString());
                }
                lhgc_opcion.Controls.Add(lhgc_a);
            }
            return lhgc_opcion;
        }
        private static void s_hgc_generarOpcionesUsuario(ref HtmlGenericControl t_hgc_menu)
        {
            DataTable t_dtt_menu = fp_dtt_obtenerMenu();
            // The dropdown takes only rows whose url is exactly 'USUARIO', in "orden" order, built
            // with the same item builder as the main menu.
            foreach (DataRow ldtr_filaPadre in t_dtt_menu.Select(" url ='USUARIO' ", "orden asc"))
            {
                t_hgc_menu.Controls.Add(fp_hgc_generaropcionMenu(ldtr_filaPadre, t_dtt_menu));
            }
        }
    }
}
