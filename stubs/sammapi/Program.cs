// Stand-in for the maker's REST API (urlSAMMAPI) and the old site's SOAP service
// (sitioAutenticacion servicios/cli/info_sammWeb.asmx), on the stand-in database. Not the maker's code.
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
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
        private static string t_str_sitioFisico = "";

        public static void Main(string[] p_arr_args)
        {
            t_str_sitioFisico = p_arr_args.Length > 1 ? p_arr_args[1] : "";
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
            string l_str_tipo = "application/json; charset=utf-8";
            try
            {
                string l_str_cuerpo = new StreamReader(p_ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string l_str_ruta = p_ctx.Request.Url.AbsolutePath.TrimStart('/').ToLowerInvariant();
                string l_str_archivo = Path.Combine(t_str_sitioFisico, Uri.UnescapeDataString(p_ctx.Request.Url.AbsolutePath.TrimStart('/')));
                if (l_str_ruta.StartsWith("archivos/") && !l_str_ruta.Contains("..") && File.Exists(l_str_archivo))
                {
                    byte[] l_arr_archivo = File.ReadAllBytes(l_str_archivo);
                    p_ctx.Response.ContentType = "application/octet-stream";
                    p_ctx.Response.OutputStream.Write(l_arr_archivo, 0, l_arr_archivo.Length);
                    p_ctx.Response.Close();
                    return;
                }
                switch (l_str_ruta)
                {
                    case "servicios/cli/info_sammweb.asmx":
                        l_str_tipo = "text/xml; charset=utf-8";
                        l_str_respuesta = f_str_pathReporteDocumento(System.Xml.Linq.XDocument.Parse(l_str_cuerpo));
                        break;
                    case "api/login/authenticate":
                        l_str_respuesta = f_str_autenticar(JObject.Parse(l_str_cuerpo));
                        break;
                    case "api/login/version":
                        l_str_respuesta = f_str_version();
                        break;
                    case "api/docs/confirma":
                    case "api/util/adjunto":
                    case "api/rep/obtenerindicadores":
                    case "api/rep/ejecutarindicadores":
                        int l_int_usuario = f_int_usuarioToken(p_ctx.Request.Headers["Authorization"]);
                        if (l_int_usuario <= 0)
                        {
                            l_int_estado = 401;
                            l_str_respuesta = "{\"respuesta\":401,\"error\":\"Token invalido\"}";
                        }
                        else
                        {
                            l_str_respuesta = l_str_ruta == "api/docs/confirma" ? f_str_confirmar(JObject.Parse(l_str_cuerpo), l_int_usuario)
                                : l_str_ruta == "api/util/adjunto" ? f_str_adjuntar(JObject.Parse(l_str_cuerpo))
                                : l_str_ruta == "api/rep/obtenerindicadores" ? f_str_indicadores() : f_str_ejecutarIndicador(JObject.Parse(l_str_cuerpo));
                        }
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
            p_ctx.Response.ContentType = l_str_tipo;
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

        /// <summary>
        /// Usuario del token "Bearer ..."; 0 si falta o no existe.
        /// </summary>
        private static int f_int_usuarioToken(string p_str_autorizacion)
        {
            if (string.IsNullOrEmpty(p_str_autorizacion) || !p_str_autorizacion.StartsWith("Bearer "))
            {
                return 0;
            }
            object l_obj = BaseDatos.f_obj_escalar("select id_usuario from seg_token where token=@p0", p_str_autorizacion.Substring(7).Trim());
            return l_obj == null ? 0 : Convert.ToInt32(l_obj);
        }

        /// <summary>
        /// Pasa cada documento (prefijo-numero) al estado con codigo_estado si la transicion esta
        /// permitida, lo registra en el historial y, si trae email, lo avisa por correo.
        /// </summary>
        public static string f_str_confirmar(JObject p_job_cuerpo, int p_int_usuario)
        {
            foreach (JObject l_job_doc in (JArray)p_job_cuerpo["documentos"])
            {
                string l_str_documento = (string)l_job_doc["documento_samm"];
                DataTable l_dtt = BaseDatos.f_dtt_consultar("select d.id, e.id as estado, e.estadoTipoDocumento from doc_documento d join doc_transicionEstado t on t.id_estadoOrigen = d.id_estadoTipoDocumento"
                    + " join doc_estadoTipoDocumento e on e.id = t.id_estadoDestino and e.id_subtipoDocumento = d.id_subtipoDocumento"
                    + " where d.prefijo || '-' || d.documento_numero = @p0 and e.codigo = @p1", l_str_documento, (string)l_job_doc["codigo_estado"]);
                if (l_dtt.Rows.Count == 0)
                {
                    return new JObject { { "respuesta", 400 }, { "error", "El documento " + l_str_documento + " no puede pasar al estado " + l_job_doc["codigo_estado"] } }.ToString(Newtonsoft.Json.Formatting.None);
                }
                BaseDatos.f_int_ejecutar("update doc_documento set id_estadoTipoDocumento=@p0 where id=@p1", l_dtt.Rows[0]["estado"], l_dtt.Rows[0]["id"]);
                BaseDatos.f_int_ejecutar("insert into doc_documento_estadoTipoDocumento (id_documento, id_estadoTipoDocumento, notas, id_usuario) values (@p0, @p1, @p2, @p3)",
                    l_dtt.Rows[0]["id"], l_dtt.Rows[0]["estado"], (string)l_job_doc["mensaje"] ?? "", p_int_usuario);
                if (l_job_doc["email"] != null)
                {
                    MailMessage l_msj = new MailMessage();
                    l_msj.To.Add((string)l_job_doc["email"]);
                    l_msj.Subject = l_str_documento + ": " + l_dtt.Rows[0]["estadoTipoDocumento"];
                    l_msj.Body = "El documento " + l_str_documento + " paso al estado " + l_dtt.Rows[0]["estadoTipoDocumento"] + ".\n\nNotas: " + (string)l_job_doc["mensaje"];
                    FabricaUsuario.fp_smtp_cliente(l_msj).Send(l_msj);
                }
            }
            return "{\"respuesta\":200,\"mensaje\":\"Estado actualizado\"}";
        }

        /// <summary>
        /// Guarda cada archivo base64 en archivos/doc_documentoComentario/id/ del sitio.
        /// </summary>
        public static string f_str_adjuntar(JObject p_job_cuerpo)
        {
            foreach (JObject l_job_archivo in (JArray)p_job_cuerpo["doc_documentoComentario"])
            {
                string l_str_carpeta = Path.Combine(t_str_sitioFisico, "archivos", "doc_documentoComentario", Convert.ToInt32((string)l_job_archivo["id"]).ToString());
                Directory.CreateDirectory(l_str_carpeta);
                File.WriteAllBytes(Path.Combine(l_str_carpeta, Path.GetFileName((string)l_job_archivo["nombre"])), Convert.FromBase64String((string)l_job_archivo["base64"]));
            }
            return "{\"respuesta\":200,\"mensaje\":\"Adjuntos guardados\"}";
        }

        /// <summary>
        /// Indicadores con sus filtros como los lee ControlSamm, mas idtipo.
        /// </summary>
        public static string f_str_indicadores()
        {
            JArray l_jar = new JArray();
            foreach (DataRow l_dtr in BaseDatos.f_dtt_consultar("select id, reporte, sp from rep_indicador where active=1 order by id").Rows)
            {
                JArray l_jar_filtros = new JArray();
                foreach (DataRow l_dtr_filtro in BaseDatos.f_dtt_consultar("select * from rep_indicadorFiltro where id_indicador=@p0 order by orden", l_dtr["id"]).Rows)
                {
                    JObject l_job_filtro = new JObject { { "id", l_dtr_filtro["campo"].ToString() }, { "item", l_dtr_filtro["item"].ToString() }, { "tipo", l_dtr_filtro["tipo"].ToString() },
                        { "filtro", "" }, { "idtipo", l_dtr_filtro["idtipo"].ToString() } };
                    if (l_dtr_filtro["tablaRef"] != DBNull.Value) l_job_filtro.Add("tabla", l_dtr_filtro["tablaRef"].ToString());
                    l_jar_filtros.Add(l_job_filtro);
                }
                l_jar.Add(new JObject { { "id", l_dtr["id"].ToString() }, { "reporte", l_dtr["reporte"].ToString() }, { "sp", l_dtr["sp"].ToString() }, { "filtros", l_jar_filtros } });
            }
            return l_jar.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Ejecuta la consulta del indicador con los filtros como parametros; una fila sale como
        /// objeto y varias como arreglo, como en la conversion de un DataSet a JSON.
        /// </summary>
        public static string f_str_ejecutarIndicador(JObject p_job_cuerpo)
        {
            string l_str_sp = (string)p_job_cuerpo["sp"];
            string l_str_consulta = (string)BaseDatos.f_obj_escalar("select consulta from rep_indicador where sp=@p0", l_str_sp);
            System.Collections.Generic.List<object> l_lst_valores = new System.Collections.Generic.List<object>();
            foreach (JObject l_job_filtro in (JArray)p_job_cuerpo["filtros"])
            {
                l_str_consulta = l_str_consulta.Replace("@" + (string)l_job_filtro["parametro"], "@p" + l_lst_valores.Count);
                l_lst_valores.Add((string)l_job_filtro["valor"]);
            }
            JArray l_jar_filas = new JArray();
            foreach (DataRow l_dtr in BaseDatos.f_dtt_consultar(l_str_consulta, l_lst_valores.ToArray()).Rows)
            {
                l_jar_filas.Add(new JObject { { "periodo", l_dtr["periodo"].ToString() }, { "valor", Convert.ToDouble(l_dtr["valor"]) } });
            }
            JObject l_job_datos = new JObject();
            if (l_jar_filas.Count > 0)
            {
                l_job_datos.Add(l_str_sp, l_jar_filas.Count == 1 ? l_jar_filas[0] : l_jar_filas);
            }
            return new JObject { { "NewDataSet", l_job_datos } }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Servicio SOAP del sitio anterior: escribe un archivo marcador del reporte del documento
        /// en archivos/rep_reporte/plantilla/ y responde su ruta con separadores \.
        /// </summary>
        public static string f_str_pathReporteDocumento(System.Xml.Linq.XDocument p_xdc_cuerpo)
        {
            Func<string, string> l_fn_valor = p_str_nombre => System.Linq.Enumerable.First(System.Linq.Enumerable.Where(p_xdc_cuerpo.Descendants(), e => e.Name.LocalName == p_str_nombre)).Value;
            int l_int_id = Convert.ToInt32(l_fn_valor("p_int_id"));
            int l_int_plantilla = Convert.ToInt32(l_fn_valor("p_int_plantilla"));
            object l_obj_documento = BaseDatos.f_obj_escalar("select prefijo || '-' || documento_numero from doc_documento where id=@p0", l_int_id);
            string l_str_carpeta = Path.Combine(t_str_sitioFisico, "archivos", "rep_reporte", l_int_plantilla.ToString());
            Directory.CreateDirectory(l_str_carpeta);
            string l_str_archivo = "documento_" + l_int_id + ".pdf";
            File.WriteAllText(Path.Combine(l_str_carpeta, l_str_archivo), "Reporte " + l_int_plantilla + " del documento " + l_obj_documento + " (marcador del renderizador de reportes)");
            string l_str_ruta = (t_str_sitioFisico.TrimEnd('/') + "/archivos/rep_reporte/" + l_int_plantilla + "/" + l_str_archivo).Replace('/', '\\');
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<f_str_pathReporteDocumentoResponse xmlns=\"http://tempuri.org/\"><f_str_pathReporteDocumentoResult>" + System.Security.SecurityElement.Escape(l_str_ruta)
                + "</f_str_pathReporteDocumentoResult></f_str_pathReporteDocumentoResponse></soap:Body></soap:Envelope>";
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
