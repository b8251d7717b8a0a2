/*
 * Contract for the purchase assistant: suggested purchases, purchase orders created from JSON
 * text, and a PDF link looked up by id.
 */
using Newtonsoft.Json.Linq;
using Sammmvc.Modelos.AsistenteCompras;
using System.Collections.Generic;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    public interface VIAsistenteCompras
    {
        List<CompraSugerida> f_lst_obtenerComprasSugeridas();
        string f_str_crearOrdenesCompra(string p_str_json);
        string f_str_obtenerLinkPdf(int p_int_id);
    }
}
