// Stand-in for the maker's samcore security types (sign-in data, licence text, encryption, users),
// written from the callers in src/. Not the maker's code.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace samcore
{
    /// <summary>
    /// Resultado de la autenticacion que se guarda en la sesion.
    /// </summary>
    [Serializable]
    public struct est_VariablesAutenticacion
    {
        public bool bln_autenticado;
        public string str_mensaje;
        public string str_token;
        public string str_clvSamm;
        public int int_id_usuario;
        public int int_id_perfil;
        public bool bln_cambiarClave;
    }

    public interface ILicencia
    {
        string f_str_obtenerLicencia(bool p_bol_completa);
    }

    /// <summary>
    /// Entrega el texto del parametro licencia tal como esta; no lo valida.
    /// </summary>
    public class FabricaLicencia : ILicencia
    {
        public static ILicencia f_obj_obtenerLicencia()
        {
            return new FabricaLicencia();
        }

        public string f_str_obtenerLicencia(bool p_bol_completa)
        {
            return ConfigurationManager.AppSettings["licencia"] ?? "";
        }
    }

    public interface ICriptografia
    {
        string f_str_encriptarAutenticacion(string p_str_usuario, string p_str_clave, string p_str_token, string p_str_licencia);
        string f_str_decriptar(string p_str_texto, string p_str_licencia);
        string f_str_encriptar(string p_str_texto, string p_str_licencia);
    }

    /// <summary>
    /// AES con clave derivada del texto recibido; el resultado es base64 apto para URL.
    /// </summary>
    public class FabricaCriptografia : ICriptografia
    {
        public static ICriptografia f_obj_obtenerCriptografia()
        {
            return new FabricaCriptografia();
        }

        private static Aes fp_aes_crear(string p_str_licencia)
        {
            Aes l_aes = Aes.Create();
            using (SHA256 l_sha = SHA256.Create())
            {
                l_aes.Key = l_sha.ComputeHash(Encoding.UTF8.GetBytes("samm|" + (p_str_licencia ?? "")));
            }
            return l_aes;
        }

        public string f_str_encriptar(string p_str_texto, string p_str_licencia)
        {
            using (Aes l_aes = fp_aes_crear(p_str_licencia))
            {
                l_aes.GenerateIV();
                byte[] l_arr_texto = Encoding.UTF8.GetBytes(p_str_texto ?? "");
                byte[] l_arr_cifrado = l_aes.CreateEncryptor().TransformFinalBlock(l_arr_texto, 0, l_arr_texto.Length);
                byte[] l_arr_todo = new byte[l_aes.IV.Length + l_arr_cifrado.Length];
                l_aes.IV.CopyTo(l_arr_todo, 0);
                l_arr_cifrado.CopyTo(l_arr_todo, l_aes.IV.Length);
                return Convert.ToBase64String(l_arr_todo).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        public string f_str_decriptar(string p_str_texto, string p_str_licencia)
        {
            string l_str_base = p_str_texto.Replace('-', '+').Replace('_', '/');
            l_str_base = l_str_base.PadRight(l_str_base.Length + (4 - l_str_base.Length % 4) % 4, '=');
            byte[] l_arr_todo = Convert.FromBase64String(l_str_base);
            using (Aes l_aes = fp_aes_crear(p_str_licencia))
            {
                byte[] l_arr_iv = new byte[16];
                Array.Copy(l_arr_todo, l_arr_iv, 16);
                l_aes.IV = l_arr_iv;
                byte[] l_arr_texto = l_aes.CreateDecryptor().TransformFinalBlock(l_arr_todo, 16, l_arr_todo.Length - 16);
                return Encoding.UTF8.GetString(l_arr_texto);
            }
        }

        public string f_str_encriptarAutenticacion(string p_str_usuario, string p_str_clave, string p_str_token, string p_str_licencia)
        {
            return f_str_encriptar("usr=" + p_str_usuario + "clv=" + p_str_clave, p_str_licencia) + "tkn=" + p_str_token;
        }
    }

    public interface IUsuario
    {
        int f_int_terceroClienteAutenticado(int p_int_usuario, string p_str_eid);
        DataTable f_str_obtener_usuarios(string p_str_filtro, string p_str_campos);
        string f_str_enviarCorreoUsuario(string p_str_usuario, string p_str_correo);
        bool f_bol_cambiarClave(DateTime p_dat_ultimoCambio, string p_str_eid);
        string f_str_cambiarClave(int p_int_usuario, string p_str_claveAntigua, string p_str_claveNueva, string p_str_claveNueva2);
        DataTable f_dtt_obtenerMenusMVC();
        JObject f_job_ObtenerDatosSolicitanteAutenticado();
    }

    /// <summary>
    /// Usuarios de la base de reemplazo (tabla seg_usuario).
    /// </summary>
    public class FabricaUsuario : IUsuario
    {
        private int t_int_usuario;

        public static IUsuario f_obtenerUsuario(int p_int_usuario, string p_str_eid, string p_str_licencia)
        {
            return new FabricaUsuario { t_int_usuario = p_int_usuario };
        }

        public int f_int_terceroClienteAutenticado(int p_int_usuario, string p_str_eid)
        {
            object l_obj = BaseDatos.f_obj_escalar("select id_tercero from seg_usuario where id=@p0", p_int_usuario);
            return l_obj == null || l_obj == DBNull.Value ? 0 : Convert.ToInt32(l_obj);
        }

        public DataTable f_str_obtener_usuarios(string p_str_filtro, string p_str_campos)
        {
            return BaseDatos.f_dtt_consultarTabla("seg_usuario", p_str_filtro, p_str_campos, "");
        }

        public bool f_bol_cambiarClave(DateTime p_dat_ultimoCambio, string p_str_eid)
        {
            int l_int_dias = Convert.ToInt32(Aplicacion.f_str_parametroGeneral("diasCambioClave", "seguridad", p_str_eid));
            return (DateTime.Today - p_dat_ultimoCambio.Date).TotalDays > l_int_dias;
        }

        /// <summary>
        /// Si el correo es el del usuario, le asigna una clave temporal que debe cambiar y se la
        /// envia por correo.
        /// </summary>
        public string f_str_enviarCorreoUsuario(string p_str_usuario, string p_str_correo)
        {
            DataTable l_dtt = BaseDatos.f_dtt_consultar("select id, nombre, correo from seg_usuario where active=1 and usuario=@p0 and lower(correo)=lower(@p1)", p_str_usuario ?? "", p_str_correo ?? "");
            if (l_dtt.Rows.Count == 0)
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "usuarioCorreoNoCoincide");
            }
            byte[] l_arr = new byte[6];
            using (RandomNumberGenerator l_rng = RandomNumberGenerator.Create())
            {
                l_rng.GetBytes(l_arr);
            }
            string l_str_clave = Convert.ToBase64String(l_arr).Replace('+', 'x').Replace('/', 'y');
            MailMessage l_msj = new MailMessage();
            l_msj.To.Add(l_dtt.Rows[0]["correo"].ToString());
            l_msj.Subject = Aplicacion.f_str_textoRecurso("res_mensajes", "asuntoRecuperarClave");
            l_msj.Body = string.Format(Aplicacion.f_str_textoRecurso("res_mensajes", "cuerpoRecuperarClave"), l_dtt.Rows[0]["nombre"], p_str_usuario, l_str_clave);
            fp_smtp_cliente(l_msj).Send(l_msj);
            BaseDatos.f_int_ejecutar("update seg_usuario set clave=@p0, cambiarClave=1 where id=@p1", BaseDatos.f_str_huella(l_str_clave), l_dtt.Rows[0]["id"]);
            return "ok|" + string.Format(Aplicacion.f_str_textoRecurso("res_mensajes", "claveEnviada"), l_dtt.Rows[0]["correo"]);
        }

        /// <summary>
        /// Cliente de correo con la configuracion system.net/mailSettings/smtp, que Mono no aplica
        /// por si solo a la entrega en carpeta. El reemplazo del API lo usa tambien.
        /// </summary>
        public static SmtpClient fp_smtp_cliente(MailMessage p_msj)
        {
            SmtpClient l_cli = new SmtpClient();
            SmtpSection l_cfg = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            if (l_cfg != null && l_cfg.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
            {
                l_cli.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                l_cli.PickupDirectoryLocation = l_cfg.SpecifiedPickupDirectory.PickupDirectoryLocation;
            }
            if (p_msj.From == null && l_cfg != null)
            {
                p_msj.From = new MailAddress(l_cfg.From);
            }
            return l_cli;
        }

        /// <summary>
        /// Cambia la clave si la actual es correcta y las dos nuevas coinciden.
        /// </summary>
        public string f_str_cambiarClave(int p_int_usuario, string p_str_claveAntigua, string p_str_claveNueva, string p_str_claveNueva2)
        {
            object l_obj_clave = BaseDatos.f_obj_escalar("select clave from seg_usuario where id=@p0", p_int_usuario);
            if (l_obj_clave == null || l_obj_clave.ToString() != BaseDatos.f_str_huella(p_str_claveAntigua))
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "claveActualIncorrecta");
            }
            if (string.IsNullOrEmpty(p_str_claveNueva) || p_str_claveNueva != p_str_claveNueva2)
            {
                return "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "clavesNoCoinciden");
            }
            BaseDatos.f_int_ejecutar("update seg_usuario set clave=@p0, cambiarClave=0, fechaUltimoCambioClave_fh=date('now') where id=@p1", BaseDatos.f_str_huella(p_str_claveNueva), p_int_usuario);
            return "ok|" + Aplicacion.f_str_textoRecurso("res_mensajes", "claveActualizada");
        }

        public DataTable f_dtt_obtenerMenusMVC()
        {
            return BaseDatos.f_dtt_consultar("select f.id, f.funcionalidad, f.url, f.urlImagen, f.id_funcionalidad, f.orden, f.nombreControl, f.nombreComando from seg_funcionalidad f"
                + " join seg_perfil_funcionalidad p on p.id_funcionalidad=f.id join seg_usuario u on u.id_perfil=p.id_perfil where u.id=@p0", t_int_usuario);
        }

        /// <summary>
        /// Datos del usuario autenticado para los campos del solicitante.
        /// </summary>
        public JObject f_job_ObtenerDatosSolicitanteAutenticado()
        {
            DataTable l_dtt = BaseDatos.f_dtt_consultar("select u.nombre, u.correo, t.telefono from seg_usuario u left join ter_tercero t on t.id = u.id_tercero where u.id=@p0", t_int_usuario);
            JObject l_job = new JObject();
            if (l_dtt.Rows.Count > 0)
            {
                l_job.Add("nombreSolicitante", l_dtt.Rows[0]["nombre"].ToString());
                l_job.Add("correoSolicitante", l_dtt.Rows[0]["correo"].ToString());
                l_job.Add("telefonoSolicitante", l_dtt.Rows[0]["telefono"].ToString());
            }
            return l_job;
        }
    }
}
