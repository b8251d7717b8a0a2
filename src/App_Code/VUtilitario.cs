/*
 * Static helpers for views: a key/value lookup in a DataTable, pass-throughs to resource texts,
 * stream-to-Base64 conversion and the client's logo URL. The helpers that depend on the client
 * create a new VAutenticacion, so they need an HttpContext with a user in session.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using Sammmvc.App_Code.Seguridad;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Sammmvc.App_Code.Sincronizador;
using System.Configuration;

namespace Sammmvc.App_Code
{
    public class VUtilitario
    {
        public static string ObtenerValor(DataRow p_dtr_item, string p_str_columna)
        {
            string t_str_valor = "";
            // The row's table is treated as pairs with columns "campo" and "valor"; asking for "x"
            // returns the first row's valor where campo is 'x', or "" when there is none.
            if (p_dtr_item.Table.Select("campo='" + p_str_columna + "'").Count() > 0)
            {
                t_str_valor = p_dtr_item.Table.Select("campo='" + p_str_columna + "'")[0]["valor"].ToString();
            }
            return t_str_valor;
        }

        public static String f_str_obtenerRecurso(string p_str_archivo, string p_str_clave)
        {
            return samcore.Aplicacion.f_str_textoRecurso(p_str_archivo, p_str_clave);
        }
        public static String f_str_textoRecursoImagen(string p_str_archivo, string p_str_clave)
        {
            return samcore.Aplicacion.f_str_textoRecursoImagen(p_str_archivo, p_str_clave);
        }

        public static int f_int_clienteAutenticado()
        {
            return new VAutenticacion().f_int_clienteAutenticado();
        }

        public static string f_str_obtenerVersionAplicacion()
        {
            return Sammmvc.App_Start.BaseWeb.f_str_obtenerVersionAplicacion();
        }
        public static string f_str_convertirStreamToBase64(Stream p_stm_archivo)
        {
            BinaryReader t_bnr_reader = new BinaryReader(p_stm_archivo);
            // Reads Length bytes from the stream's current position, so the stream must support
            // Length and be positioned at its start to get the whole content.
            Byte[] t_byt_base = t_bnr_reader.ReadBytes((int)p_stm_archivo.Length);
            return Convert.ToBase64String(t_byt_base, 0, t_byt_base.Length);
        }

        /// <summary>
        /// Returns the client's logo URL when the client id is above 0 and
        /// sitioFisico/archivos/ter_tercero/&lt;id&gt;/principalLogo/ exists and holds a file. The
        /// URL is built under sitioAutenticacion with the first name GetFiles returns. In every
        /// other case it returns the "logoEmpresa" image resource.
        /// </summary>
        public static string f_str_obtenerImagenXCliente()
        {
            VAutenticacion t_i_autenticacion = new VAutenticacion();
            int t_int_cliente =t_i_autenticacion.f_int_clienteAutenticado();
            string t_str_ruta = "";
            string t_str_archivo = "";
            string t_str_imagen = "";
            if (t_int_cliente > 0)
            {
                t_str_ruta = ConfigurationManager.AppSettings["sitioFisico"] + "archivos/ter_tercero/" + t_int_cliente.ToString() + "/principalLogo/";
                if (Directory.Exists(t_str_ruta))
                {
                    DirectoryInfo dir = new DirectoryInfo(t_str_ruta);

                    FileInfo[] t_fli_archivos = dir.GetFiles();
                    t_str_archivo = t_fli_archivos.Length > 0 ? t_fli_archivos[0].Name : "";

                    if (!string.IsNullOrEmpty(t_str_archivo))
                    {
                        t_str_imagen = ConfigurationManager.AppSettings["sitioAutenticacion"] + "archivos/ter_tercero/" + t_int_cliente.ToString() + "/principalLogo/" + t_str_archivo;

                    }
                    else {
                        t_str_imagen = f_str_textoRecursoImagen("res_imagenes", "logoEmpresa");}
                }
                else
                    t_str_imagen = f_str_textoRecursoImagen("res_imagenes", "logoEmpresa");
            }
            else
                t_str_imagen = f_str_textoRecursoImagen("res_imagenes", "logoEmpresa");

            return t_str_imagen;
        }

    }
}
