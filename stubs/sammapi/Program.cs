// Stand-in for the maker's REST API (urlSAMMAPI) and the old site's SOAP service
// (sitioAutenticacion servicios/cli/info_sammWeb.asmx), on the stand-in database. Not the maker's code.
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using samcore;

namespace sammapi
{
    public static class Program
    {
        /// <summary>
        /// Uso: sammapi.exe http://127.0.0.1:PUERTO/ [carpeta fisica del sitio]
        /// </summary>
        public static void Main(string[] p_arr_args)
        {
            HttpListener l_lis = new HttpListener();
            l_lis.Prefixes.Add(p_arr_args[0]);
            l_lis.Start();
            Console.WriteLine("sammapi escuchando en " + p_arr_args[0]);
            while (true)
            {
                HttpListenerContext l_ctx = l_lis.GetContext();
                System.Threading.ThreadPool.QueueUserWorkItem(_ => s_atender(l_ctx));
            }
        }

        private static void s_atender(HttpListenerContext p_ctx)
        {
            string l_str_respuesta;
            int l_int_estado = 200;
            try
            {
                string l_str_cuerpo = new StreamReader(p_ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string l_str_ruta = p_ctx.Request.Url.AbsolutePath.TrimStart('/').ToLowerInvariant();
                switch (l_str_ruta)
                {
                    case "api/login/authenticate":
                        l_str_respuesta = f_str_autenticar(JObject.Parse(l_str_cuerpo));
                        break;
                    case "api/login/version":
                        l_str_respuesta = f_str_version();
                        break;
                    default:
                        l_int_estado = 404;
                        l_str_respuesta = "{\"error\":\"no existe " + l_str_ruta + "\"}";
                        break;
                }
            }
            catch (Exception ex)
            {
                l_int_estado = 500;
                l_str_respuesta = new JObject { { "error", ex.Message } }.ToString();
            }
            byte[] l_arr = Encoding.UTF8.GetBytes(l_str_respuesta);
            p_ctx.Response.StatusCode = l_int_estado;
            p_ctx.Response.ContentType = "application/json; charset=utf-8";
            p_ctx.Response.OutputStream.Write(l_arr, 0, l_arr.Length);
            p_ctx.Response.Close();
        }

        /// <summary>
        /// Valida usuario y clave; devuelve el token entre comillas o {"error":"..."}.
        /// </summary>
        public static string f_str_autenticar(JObject p_job_credenciales)
        {
            DataTable l_dtt = BaseDatos.f_dtt_consultar("select id, clave from seg_usuario where active=1 and usuario=@p0", (string)p_job_credenciales["Username"]);
            if (l_dtt.Rows.Count == 0 || l_dtt.Rows[0]["clave"].ToString() != BaseDatos.f_str_huella((string)p_job_credenciales["Password"]))
            {
                return "{\"error\":\"Usuario o clave incorrectos\"}";
            }
            string l_str_token = Guid.NewGuid().ToString("N");
            BaseDatos.f_int_ejecutar("insert into seg_token (token, id_usuario) values (@p0, @p1)", l_str_token, l_dtt.Rows[0]["id"]);
            return "\"" + l_str_token + "\"";
        }

        private static string f_str_version()
        {
            string l_str_version = typeof(Program).Assembly.GetName().Version.ToString();
            return new JObject
            {
                { "capadatos", capadatos.samm_datos.Aplication.f_str_version() },
                { "samm_logica", l_str_version },
                { "recursos", l_str_version },
                { "sammapi", l_str_version },
                { "bd", "sqlite " + BaseDatos.f_obj_escalar("select sqlite_version()") },
                { "samcore", Aplicacion.f_str_obtenerVersionSamcore() }
            }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
