/*
 * Holds the signed-in user's session state and runs the login flow for the web layer. The
 * constructor builds the licence, cryptography and user services from factories. It passes the
 * user service the session user's id (0 when nobody is signed in), the fixed company code and the
 * licence from configuration. Login posts the credentials to the remote API, then reads the id,
 * profile and password-change flag from the user table. The result is stored under the session key
 * "p_obj_usuario", and the getters read that key back. Errors are appended to a daily log file
 * under a static lock.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Web;
using Sammmvc.App_Code.Utilitario;
using samcore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Sammmvc.App_Code.Seguridad
{
    public class VAutenticacion: VIAutenticacion
    {
        ILicencia t_i_licencia;
        ICriptografia t_i_encripcion;
        IUsuario t_i_Usuario;
        /// <summary>
        /// Static, so every instance on every request shares one lock; this serializes appends to
        /// the same daily log file across threads.
        /// </summary>
        private static readonly object t_obj_bloqueoLog = new object();

        public VAutenticacion()
        {
            t_i_licencia = FabricaLicencia.f_obj_obtenerLicencia();
            t_i_encripcion = FabricaCriptografia.f_obj_obtenerCriptografia();
            // Reads the session, so construction needs a live HttpContext; with no user in session
            // the id passed is 0.
            t_i_Usuario = FabricaUsuario.f_obtenerUsuario(f_obj_usuario()==null?0:f_obj_usuario().Value.int_id_usuario, f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
        }
        public string f_str_obtenerEmpresaActual()
        {
            return "01";
        }

        public int f_int_clienteAutenticado()
        {
            // Needs a user in session; without one, reading .Value on the empty nullable throws
            // InvalidOperationException.
            return t_i_Usuario.f_int_terceroClienteAutenticado(f_obj_usuario().Value.int_id_usuario, f_str_obtenerEmpresaActual());
        }
        /// <summary>
        /// Returns null when the session key is absent; otherwise unboxes the struct stored by
        /// s_AutenticacionXtoken or s_actualizarEstadoUsuario.
        /// </summary>
        private est_VariablesAutenticacion? f_obj_usuario() {
            if (HttpContext.Current.Session["p_obj_usuario"] == null)
                return null;
            return (est_VariablesAutenticacion)HttpContext.Current.Session["p_obj_usuario"];
        }


        public string f_str_obtenerTokenUsuario()
        {
            if (f_obj_usuario()!=null)
            {
                // The token is stored as the raw login response body, so quote characters are
                // removed; a body of "abc" with quotes comes back as abc.
                return f_obj_usuario().Value.str_token.Replace("\"", "");
            }
            return string.Empty;
        }
        public int f_int_obtenerUsuarioAutenticado()
        {
            return f_obj_usuario().Value.int_id_usuario;
        }
        public int f_int_obtenerPerfilUsuarioAutenticado()
        {
            return f_obj_usuario().Value.int_id_perfil;
        }
        public bool f_bol_esSuperadministrador()
        {
            // True only for profile id 1; like the other getters it needs a session user.
            return f_obj_usuario().Value.int_id_perfil == 1;
        }
        public string f_str_obtenerNombreUsuarioAutenticado()
        {
            // Looks up the user row by id and returns its "nombre" column, or an empty string when
            // no row matches.
            DataTable t_dtt_nombre = t_i_Usuario.f_str_obtener_usuarios("id=" + f_int_obtenerUsuarioAutenticado().ToString(), "nombre");
            string lstr_nombre = "";
            if (t_dtt_nombre.Rows.Count > 0)
            {
                lstr_nombre = t_dtt_nombre.Rows[0]["nombre"].ToString();
            }
            return lstr_nombre;

        }
        public string f_str_obtenerLicencia()
        {
            return System.Configuration.ConfigurationManager.AppSettings["licencia"];
        }
        public void s_registrarError(Exception p_obj_error)
        {
            #region Variables Locales
            int li_usuario;
            #endregion
            try
            {
                // With no session user the getter throws, so the catch logs the user as -1 instead
                // of failing the logging itself.
                li_usuario = f_int_obtenerUsuarioAutenticado();
            }
            catch (Exception)
            {
                li_usuario = -1;
            }
            string _serverPath = System.Web.HttpContext.Current.Server.MapPath("~/Archivos/logs/");
            System.IO.Directory.CreateDirectory(_serverPath);

            // The file name carries day, month and year digits, so each day gets its own file in
            // the logs folder.
            string _nombreArchivo = _serverPath + "logmvc_" + DateTime.Now.ToString("ddMMyyyy") + ".txt";

            string mensajeError = "Hora: " + DateTime.Now.TimeOfDay.ToString() + "\n";
            mensajeError += "Error: " + p_obj_error.Message + "\n";
            mensajeError += "stackTrace: " + ((string.IsNullOrEmpty(p_obj_error.StackTrace) ? "" : p_obj_error.StackTrace)) + "\n";
            mensajeError += "Link: " + System.Web.HttpContext.Current.Request.Url.AbsoluteUri + "\n";
            mensajeError += "Usuario: " + li_usuario.ToString() + "\n";
            lock (t_obj_bloqueoLog)
            {
                // The true flag appends, creating the file on the first error of the day.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_nombreArchivo, true))
                {
                    sw.WriteLine(mensajeError);
                }
            }
        }

        public est_VariablesAutenticacion f_str_iniciarSesion(string p_str_usuario, string p_str_clave)
        {
            JObject t_par_login = new JObject();
            t_par_login.Add("Username", p_str_usuario);
            t_par_login.Add("Password", p_str_clave);
            // Blocks on the API call; a successful login returns the token as the whole response
            // body.
            string t_str_respuesta=VUtilitarioWeb.f_str_EjecutarPeticionHTTP("api/login/authenticate", HttpMethod.Post, t_par_login).Result;
            est_VariablesAutenticacion t_est_usuario;
            t_est_usuario = new est_VariablesAutenticacion();
            // Success is judged only by a non-empty body that does not contain the text "error".
            if (!string.IsNullOrEmpty(t_str_respuesta) && !t_str_respuesta.Contains("error"))
            {
                // Even after the API accepts, the result stays unauthenticated with "No existe
                // usuario" if the local user table has no matching row.
                t_est_usuario = f_obj_obtenerInformacionUsuario(p_str_usuario);
                t_est_usuario.str_token = t_str_respuesta;
            }
            else
            {
                t_est_usuario.bln_autenticado = false;
                // Keeps the text after the first ':' and drops '}'; {"error":"bad"} gives "bad"
                // with its quotes. With no ':' the whole body is kept minus '}'.
                t_est_usuario.str_mensaje = string.IsNullOrEmpty(t_str_respuesta) ? "" : t_str_respuesta.Substring(t_str_respuesta.IndexOf(':') + 1).Replace("}", "");
            }

            return t_est_usuario;
        }

        public string f_str_encriptarAutenticacion(string p_str_usuario, string p_str_clave, string p_str_token)
        {
                // The licence string, read with a false argument, is passed as the key material,
                // as in f_str_encriptar and the decrypt in s_AutenticacionXtoken.
                return t_i_encripcion.f_str_encriptarAutenticacion(p_str_usuario, p_str_clave, p_str_token, t_i_licencia.f_str_obtenerLicencia(false));
        }

        public string f_str_obtenerNombreUsuario()
        {
            DataTable t_dtt_nombre = t_i_Usuario.f_str_obtener_usuarios("id=" + f_int_obtenerUsuarioAutenticado().ToString(), "nombre");
            string lstr_nombre="";
            if (t_dtt_nombre.Rows.Count > 0)
            {
                lstr_nombre = t_dtt_nombre.Rows[0]["nombre"].ToString();
            }
            return lstr_nombre;
        }
        public string f_str_recuperarClave(string p_str_usuario, string p_str_correo)
        {           
            return t_i_Usuario.f_str_enviarCorreoUsuario(p_str_usuario,p_str_correo);
        }
        
        /// <summary>
        /// Expects "&lt;encrypted part&gt;tkn=&lt;token&gt;", where the encrypted part decrypts to
        /// "usr=&lt;user&gt;clv=&lt;password&gt;". Each marker is replaced by '#' and split, so the
        /// values must not contain '#'.
        /// </summary>
        public void s_AutenticacionXtoken(string p_str_cadenaAutenticacion)
        {
            string lstr_Usuario;
            string lstr_clave;

                string lstr_tokenUsuario = p_str_cadenaAutenticacion.Replace("tkn=","#").Split('#')[1];
                string lstr_cadenaAutenticacion = t_i_encripcion.f_str_decriptar(p_str_cadenaAutenticacion.Replace("tkn=", "#").Split('#')[0], t_i_licencia.f_str_obtenerLicencia(false));                
                lstr_clave = lstr_cadenaAutenticacion.Replace("clv=", "#").Split('#')[1];
                // For "usr=u1clv=p1" the text becomes "usr=u1#p1": part 0 minus "usr=" gives u1
                // and part 1 gives p1.
                lstr_Usuario = lstr_cadenaAutenticacion.Replace("clv=", "#").Split('#')[0].Replace("usr=", "");

                est_VariablesAutenticacion lest_informacionUsuario = f_str_iniciarSesion(lstr_Usuario, lstr_clave);
            
                // Only a successful login writes the session user, plus "auCruz" set to "0"; a
                // failure leaves the session unchanged and logs the message.
                if (lest_informacionUsuario.bln_autenticado)
                {
                    HttpContext.Current.Session["p_obj_usuario"] = lest_informacionUsuario;
                    HttpContext.Current.Session["auCruz"] = "0";
                }
                else
                {
                    s_registrarError(new Exception(lest_informacionUsuario.str_mensaje));                   
                }
           
           
        }
        private est_VariablesAutenticacion f_obj_obtenerInformacionUsuario(string p_str_usuario)
        {
            est_VariablesAutenticacion t_est_usuario;
            t_est_usuario = new est_VariablesAutenticacion();
            // Single quotes are doubled so the name stays inside the filter's string literal; a
            // null name becomes an empty filter value.
            DataTable t_dtt_informacionUsuario = t_i_Usuario.f_str_obtener_usuarios("usuario='" + (p_str_usuario ?? "").Replace("'", "''") + "'", "");
            t_est_usuario.bln_autenticado = false;
            t_est_usuario.str_mensaje = "No existe usuario";
            if (t_dtt_informacionUsuario.Rows.Count > 0)
            {
                t_est_usuario.int_id_usuario = int.Parse(t_dtt_informacionUsuario.Rows[0]["id"].ToString());
                t_est_usuario.int_id_perfil = int.Parse(t_dtt_informacionUsuario.Rows[0]["id_perfil"].ToString());
                t_est_usuario.bln_autenticado = true;
                t_est_usuario.str_mensaje = "";
                // bool.Parse requires the column text to be "True" or "False".
                t_est_usuario.bln_cambiarClave = bool.Parse(t_dtt_informacionUsuario.Rows[0]["cambiarClave"].ToString());
                if (t_est_usuario.bln_cambiarClave == false)
                {
                    // When the stored flag is off, the user service decides from the last
                    // password-change date and the company whether a change is due.
                    t_est_usuario.bln_cambiarClave = t_i_Usuario.f_bol_cambiarClave(Convert.ToDateTime(t_dtt_informacionUsuario.Rows[0]["fechaUltimoCambioClave_fh"].ToString()), f_str_obtenerEmpresaActual());
                }
            }
            return t_est_usuario;
        }

        /// <summary>
        /// Rebuilds the session struct from the user table after a password change. The token is
        /// copied over because f_obj_obtenerInformacionUsuario does not set one.
        /// </summary>
        private void s_actualizarEstadoUsuario()
        {
            DataTable t_dtt_informacionUsuario = t_i_Usuario.f_str_obtener_usuarios("id=" + f_int_obtenerUsuarioAutenticado().ToString(), "");
            if (t_dtt_informacionUsuario.Rows.Count > 0)
            {
                est_VariablesAutenticacion t_est_usuario = f_obj_obtenerInformacionUsuario(t_dtt_informacionUsuario.Rows[0]["usuario"].ToString());
                t_est_usuario.str_token = f_obj_usuario().Value.str_token;
                HttpContext.Current.Session["p_obj_usuario"] = t_est_usuario;
            }
        }
        public string f_str_cambiarClave(string p_str_claveAntigua, string p_str_claveNueva, string p_str_claveNueva2)
        {
            string lstr_respuesta = string.Empty;
            lstr_respuesta = t_i_Usuario.f_str_cambiarClave(f_int_obtenerUsuarioAutenticado(), p_str_claveAntigua, p_str_claveNueva, p_str_claveNueva2);
            // Success is detected by the text "ok" anywhere in the service response; only then is
            // the session flag refreshed.
            if(lstr_respuesta.Contains("ok"))
            {//Se actualiza el estado del cambio de contraseña
                s_actualizarEstadoUsuario();
            }
            return lstr_respuesta;
        }
        public string f_str_encriptar(string p_str_texto)
        {
            return t_i_encripcion.f_str_encriptar(p_str_texto, t_i_licencia.f_str_obtenerLicencia(false));
        }
        public DataTable f_dtt_obtenerConfiguracionMenu()
        {
            return t_i_Usuario.f_dtt_obtenerMenusMVC();
        }
    }
}
