/*
 * Drives sign-in through an authentication business object. Autenticacion checks the posted
 * credentials and passes the result to s_asignarUsuario in both outcomes, then redirects to
 * MisSolicitudes on success or back to Ingresar. Ingresar shows the login form; when f_obj_usuario
 * returns a value it displays that value's str_mensaje and clears the session. The other actions
 * hand account recovery, token sign-in and password change to the same object.
 */
using Sammmvc.App_Start;
using Sammmvc.App_Start.Interfaz;
using System.Configuration;
using System.Web.Mvc;

namespace Sammmvc.Controllers
{
    public class LoginController : BaseWeb
    {
        public ActionResult Ingresar()
        {
            ViewBag.Status = true;
            if (f_obj_usuario() != null)
            {
                ViewBag.Status = false;
                ViewBag.Message = f_obj_usuario().Value.str_mensaje;
                s_limpiarSesion();
            }

            // The flag is reset to "" so the logout URL for other applications is only set on this
            // one visit.
            if (Session["salir"] != null && Session["salir"].Equals("1"))
            {
                Session["salir"] = "";
                ViewBag.urlsalirOtrasApp = ConfigurationManager.AppSettings["sitioAutenticacion"] + "forms/Publica/Logout.aspx";
            }

            return PartialView();
        }

        public ActionResult RecuperarCuenta()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Autenticacion()
        {
            var objEstructura = FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_str_iniciarSesion(Request.Params["txt_login"], Request.Params["txt_pasword"]);

            if (objEstructura.bln_autenticado)
            {
                // Built from the login, the password and the returned token, and set before
                // s_asignarUsuario so the stored structure includes it.
                objEstructura.str_clvSamm = FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_str_encriptarAutenticacion(Request.Params["txt_login"], Request.Params["txt_pasword"], objEstructura.str_token);

                s_asignarUsuario(objEstructura);

                Session["auCruz"] = "1";
                return RedirectToAction("Index", "MisSolicitudes");
            }
            else
            {
                // A failed result is still passed to s_asignarUsuario.
                s_asignarUsuario(objEstructura);
                return RedirectToAction("Ingresar");
            }
        }

        [HttpPost]
        public JsonResult RecuperarClave()
        {
            var json = FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_str_recuperarClave(Request.Params["txt_usuario"], Request.Params["txt_correo"]);
            return Json(json);
        }

        public ActionResult AutenticacionXToken()
        {
            // The partial view is returned without checking any outcome of the token call.
            FabricaSammweb.f_obj_obtenerNegocioAutenticacion().s_AutenticacionXtoken(Request.QueryString["aut"]);
            return PartialView();
        }

        public ActionResult ActualizacionClave()
        {
            return PartialView();
        }

        [HttpPost]
        public JsonResult ActualizarClave()
        {
            // The current password and both new-password fields go to the authentication object
            // unchanged.
            var json = FabricaSammweb.f_obj_obtenerNegocioAutenticacion().f_str_cambiarClave(Request.Params["txt_claveActual"], Request.Params["txt_contrasena"], Request.Params["txt_contrasena2"]);
            return Json(json);
        }
    }
}
