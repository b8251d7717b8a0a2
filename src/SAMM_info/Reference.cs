/*
 * SOAP client for the info_sammWeb service. f_str_pathReporteDocumento sends a document id, a
 * template number and p_str_eid as a document/literal wrapped call, then returns the string the
 * service answers. The three event-argument classes each keep the result array of an asynchronous
 * call and expose its first element as a string.
 */
namespace Sammmvc.SAMM_info {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Cliente del servicio web info_sammWeb del sitio anterior.
    /// </summary>
    [WebServiceBinding(Name = "info_sammWebSoap", Namespace = "http://tempuri.org/")]
    public partial class info_sammWeb : SoapHttpClientProtocol {

        /// <summary>
        /// Ruta fisica del reporte de un documento con la plantilla dada.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/f_str_pathReporteDocumento", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string f_str_pathReporteDocumento(int p_int_id, int p_int_plantilla, string p_str_eid) {
            // The name given to Invoke must match the service operation. The values go in the
            // order the service declares its parameters, and results[0] holds the operation's
            // return value.
            object[] results = this.Invoke("f_str_pathReporteDocumento", new object[] { p_int_id, p_int_plantilla, p_str_eid });
            return ((string)(results[0]));
        }
    }

    public partial class f_str_pathReporteCompletedEventArgs : AsyncCompletedEventArgs {
        internal f_str_pathReporteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        private object[] results;
        /// <summary>
        /// RaiseExceptionIfNecessary throws before the result is read if the call was cancelled or
        /// ended in an error. A cancelled call gives an InvalidOperationException, and an error is
        /// wrapped in a TargetInvocationException.
        /// </summary>
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class f_str_pathReporteDocumentoCompletedEventArgs : AsyncCompletedEventArgs {
        internal f_str_pathReporteDocumentoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        private object[] results;
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }

    public partial class f_str_pathReporteGeneralCompletedEventArgs : AsyncCompletedEventArgs {
        internal f_str_pathReporteGeneralCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        private object[] results;
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
}
