using Newtonsoft.Json.Linq;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    /// <summary>
    /// Contract for reading and saving additional document attributes.
    /// </summary>
    public interface VIAtributos
    {
        /// <summary>
        /// The ref argument returns the document text alongside the attributes.
        /// </summary>
        JArray f_jar_obtenerAtributosxIdDocumento(int p_int_documento, ref string p_str_documento);
        /// <summary>
        /// Metodo que me permite registar los atributos del documento
        /// </summary>
        /// <returns></returns>
        string f_str_RegistrarAtributosXDocumento(string p_str_cuerpoJson);

        JArray f_jar_obtenerConfiguracionInfoAdicional(int p_int_documento, ref string p_str_documento);
    }
}
