/*
 * Sends requests to the API whose base URL is the "urlSAMMAPI" app setting, with the relative path
 * appended. Each call builds a new HttpClient into the static field and sets the authorization
 * header and JSON body when given. It blocks until the response arrives and returns the body
 * wrapped in a completed Task. The status code is not checked, so error bodies come back as
 * ordinary text.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Sammmvc.App_Code.Utilitario
{
    public class VUtilitarioWeb
    {
        private static HttpClient t_htc_cliente;
        

        public static Task<string> f_str_EjecutarPeticionHTTP(string p_str_url, HttpMethod p_hm_tipoPeticion, Newtonsoft.Json.Linq.JObject p_obj_parametros)
        {
            return f_str_EjecutarPeticionHTTP(p_str_url, p_hm_tipoPeticion, p_obj_parametros, null);
        }
        public static Task<string> f_str_EjecutarPeticionHTTP(string p_str_url, HttpMethod p_hm_tipoPeticion, Newtonsoft.Json.Linq.JObject p_obj_parametros, AuthenticationHeaderValue t_auh_token)
        {
            t_htc_cliente = new HttpClient();
            HttpRequestMessage t_hrm_request = new HttpRequestMessage();
            t_hrm_request.Method = p_hm_tipoPeticion;
            t_hrm_request.RequestUri = new Uri(ConfigurationManager.AppSettings["urlSAMMAPI"] + p_str_url);

            if (t_auh_token != null)
            {
                t_hrm_request.Headers.Authorization = t_auh_token;
            }

            if (p_obj_parametros != null)
            {
                // Line breaks are removed from JObject.ToString's indented output so the body is
                // sent as single-line JSON.
                t_hrm_request.Content = new StringContent(p_obj_parametros.ToString().Replace("\r", "").Replace("\n", ""), Encoding.UTF8, "application/json");
                t_hrm_request.Content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
            }
            Task<HttpResponseMessage> t_tsk_respuesta = t_htc_cliente.SendAsync(t_hrm_request);
            // Both waits block the calling thread; failures surface as an AggregateException from
            // .Result.
            string t_str_respuesta = t_tsk_respuesta.Result.Content.ReadAsStringAsync().Result;
            return Task.FromResult<string>(t_str_respuesta);
        }
        /// <summary>
        /// Consulta la version del api
        /// </summary>
        /// <returns> Respuesta del servicio de version del API</returns>
        public static string f_str_obtenerVersionApi()
        {
            // A GET with no body and no authorization header.
            string t_str_respuesta = f_str_EjecutarPeticionHTTP("api/login/version", HttpMethod.Get, null).Result;
            return t_str_respuesta;
        }
    }
}
