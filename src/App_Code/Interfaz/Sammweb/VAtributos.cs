/*
 * Thin web-facing wrapper over the attribute service, bound in the constructor to the
 * authenticated user, current company and licence. The two read methods pass straight through,
 * including the ref document string that the service may fill.
 */
using Newtonsoft.Json.Linq;
using samcore;
using System;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    /// <summary>
    /// Clase que contiene los métodos necesarios para hacer la gestión de el cargue de atributos configurados en sammweb, documentos y su info adicional
    /// </summary>
    public class VAtributos : Seguridad.VAutenticacion, VIAtributos
    {
        private samcore.IAtributo t_i_atributo;
        public VAtributos()
        {
            t_i_atributo = FabricaAtributo.f_obj_obtenerAtributo(f_int_obtenerUsuarioAutenticado(), f_str_obtenerEmpresaActual(), f_str_obtenerLicencia());
        }

        public JArray f_jar_obtenerAtributosxIdDocumento(int p_int_documento, ref string p_str_documento)
        {
            return t_i_atributo.f_jar_obtenerAtributosxIdDocumento(p_int_documento,ref p_str_documento);
        }

        public JArray f_jar_obtenerConfiguracionInfoAdicional(int p_int_documento, ref string p_str_documento)
        {
            return t_i_atributo.f_jar_obtenerConfiguracionInfoAdicional(p_int_documento,ref p_str_documento);
        }

        /// <summary>
        /// Expects a JSON body with an id and an atributos array; the array is reparsed from its
        /// text and the id converted to int before both go to the service. Exceptions are not
        /// caught here.
        /// </summary>
        public string f_str_RegistrarAtributosXDocumento(string p_str_cuerpoJson)
        {
            var t_job_objeto = Newtonsoft.Json.Linq.JObject.Parse(p_str_cuerpoJson);
            var  t_job_atributos = Newtonsoft.Json.Linq.JArray.Parse(t_job_objeto.SelectToken("atributos").ToString());
            return t_i_atributo.f_str_crearAtributosDocumento(Convert.ToInt32(t_job_objeto.SelectToken("id")),t_job_atributos);
        }
    }
}
