/*
 * Renders the user's request list page. On the first visit after the session flag is set to "1",
 * it injects script that opens the configured authentication site's token login in a new window.
 */
using Newtonsoft.Json.Linq;
using Sammmvc.App_Start;
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class MisSolicitudesController : BaseWeb
    {
        // GET: MisSolicitudes
        public ActionResult Index()
        {
            // Both sides of the single & are evaluated, so Session["auCruz"] must exist whenever
            // Index runs. Setting it to "0" makes the window open only once.
            if (f_obj_usuario() != null & Session["auCruz"].ToString().Equals("1"))
            {
                Session["auCruz"] = "0";
                ViewBag.JavascriptFuncion =
                "var Urlsammweb= window.open('" + ConfigurationManager.AppSettings["sitioAutenticacion"] + "forms/Publica/LoginToken.aspx?aut=" + f_obj_usuario().Value.str_clvSamm + "','_blank'); " ;
            }
            return View();
        }

        public ActionResult ObtenerMisSolicitudes()
        {
            DataTable tlc_solicitudes = f_dtt_obtenerConfiguracionMisSolicitudes();
            return PartialView(tlc_solicitudes);
        }
    }
}
