/*
 * Renders an anchor button with an icon child and returns it as MvcHtmlString for direct output in
 * views. Both public overloads go through the same private builder, which renders server controls
 * into a StringBuilder.
 */
using System.Web;
using samcore;
using System.Web.UI.HtmlControls;
using System.Web.Mvc;
using System.IO;
using System.Text;
using System.Web.UI;

namespace Sammmvc.App_Start.Controles
{
    public class BotonSamm
    {

        public static MvcHtmlString f_mhs_generarBoton(string p_str_idBoton, string p_str_icono, string p_str_evento)
        {
            // Short form with no text, using the waves-effect waves-light link classes and the
            // material-icons icon class.
            return fp_mhs_generarBoton(p_str_idBoton, p_str_icono, p_str_evento, string.Empty, "waves-effect waves-light", "material-icons");
        }

        public static MvcHtmlString f_mhs_generarBoton(string p_str_idBoton,string p_str_icono, string p_str_evento, string p_str_texto, string p_str_classLink, string p_str_classIcono)
        {
            return fp_mhs_generarBoton(p_str_idBoton, p_str_icono, p_str_evento, p_str_texto, p_str_classLink, p_str_classIcono);
        }

        private static MvcHtmlString fp_mhs_generarBoton(string p_str_idBoton, string p_str_icono, string p_str_evento, string p_str_texto, string p_str_classLink, string p_str_classIcono)
        {
            StringBuilder l_str_sb = new StringBuilder();
            StringWriter l_writer = new StringWriter(l_str_sb);

            HtmlTextWriter l_hw = new HtmlTextWriter(l_writer);
            HtmlGenericControl l_hgc_btnLink = new HtmlGenericControl("a");
            HtmlGenericControl l_hgc_btnIcono = new HtmlGenericControl("i");

            l_hgc_btnLink.ID = p_str_idBoton;
            l_hgc_btnLink.Attributes.Add("class", p_str_classLink);
            l_hgc_btnLink.Attributes.Add("onclick", p_str_evento);
            // InnerText is encoded and replaces the anchor's child controls. It is set before the
            // icon is added, so the icon follows the text; setting it after Controls.Add would
            // drop the icon.
            l_hgc_btnLink.InnerText = p_str_texto;

            l_hgc_btnIcono.Attributes.Add("class", p_str_classIcono);
            // The icon name is set through InnerHtml, so it is written unencoded as the ligature
            // name inside the i element.
            l_hgc_btnIcono.InnerHtml = p_str_icono;

            l_hgc_btnLink.Controls.Add(l_hgc_btnIcono);
            l_hgc_btnLink.RenderControl(l_hw);

            return MvcHtmlString.Create(l_str_sb.ToString());
        }
    }
}
