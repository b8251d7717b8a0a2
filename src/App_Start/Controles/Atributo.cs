/*
 * Renders an anchor holding a material-icons "assignment" glyph whose click opens extra
 * information for one document. The markup comes from server controls rendered into a
 * StringBuilder and is wrapped as MvcHtmlString, so Razor writes it without encoding it again.
 */
using samcore;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Mvc;
using System.IO;

namespace Sammmvc.App_Start.Controles
{
    public class Atributo
    {

        public static MvcHtmlString f_mhs_botonOpcionInfoAdicional(int p_int_idDocumento)
        {
            return fp_mhs_generarOpcionInfoAdicional(p_int_idDocumento);
        }

        private static MvcHtmlString fp_mhs_generarOpcionInfoAdicional(int p_int_idDocumento)
        {
            StringBuilder l_str_sb = new StringBuilder();
            StringWriter l_writer = new StringWriter(l_str_sb);

            HtmlTextWriter l_hw = new HtmlTextWriter(l_writer);
            HtmlGenericControl l_hgc_btnLink = new HtmlGenericControl("a");
            HtmlGenericControl l_hgc_btnIcono = new HtmlGenericControl("i");

            l_hgc_btnLink.Attributes.Add("class", "waves-effect waves-light");
            // For id 42 the handler is s_abrirInfoAdicional('42');return false;. The return false
            // stops the anchor's default navigation.
            l_hgc_btnLink.Attributes.Add("onclick", "s_abrirInfoAdicional('" + p_int_idDocumento.ToString() + "');return false;");

            l_hgc_btnIcono.Attributes.Add("class", "material-icons");
            l_hgc_btnIcono.InnerHtml = "assignment";

            l_hgc_btnLink.Controls.Add(l_hgc_btnIcono);
            l_hgc_btnLink.RenderControl(l_hw);

            return MvcHtmlString.Create(l_str_sb.ToString());
        }

    }
}
