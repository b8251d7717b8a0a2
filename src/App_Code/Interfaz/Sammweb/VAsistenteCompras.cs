/*
 * Turns suggested purchases into purchase orders, one per supplier, and serves them to a web view.
 * The constructor binds the assistant and order-document services to the authenticated user,
 * current company and licence, and reads the site base URL that order links and PDF paths are
 * built on. f_lst_obtenerComprasSugeridas groups suggestion rows by product, with each product's
 * suppliers sorted by cost. f_str_crearOrdenesCompra splits the chosen products by supplier and
 * builds one order JSON per supplier through f_job_generarJsonOC, then returns the created orders
 * as JSON. f_str_obtenerLinkPdf maps a generated report file path onto a URL under that site.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using samcore;
using samcore.Comercial;
using Sammmvc.Modelos.AsistenteCompras;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Configuration;

namespace Sammmvc.App_Code.Interfaz.Sammweb
{
    /// <summary>
    /// Clase para gestion del AsdsistenteCompras en sammweb
    /// </summary>
    public class VAsistenteCompras : Seguridad.VAutenticacion, VIAsistenteCompras
    {
        private readonly IAsistenteCompras m_i_asistenteCompras;
        private readonly IDocumentoOrdenCompra m_i_documentoOrdenCompra;
        private readonly string m_str_sitioSammWeb;
        /// <summary>
        /// Query helper used for the batch supplier lookup and for finding the purchase-order
        /// report template.
        /// </summary>
        private readonly ConsultaBD m_consultaDB;
        /// <summary>
        /// Current company id, read once and passed to both services and to every query this class
        /// makes.
        /// </summary>
        private readonly string m_str_eid;

        public VAsistenteCompras()
        {
            m_str_eid = f_str_obtenerEmpresaActual();
            m_i_asistenteCompras = FabricaAsistenteCompras.obtenerAsistenteCompras(f_int_obtenerUsuarioAutenticado(), m_str_eid, f_str_obtenerLicencia());
            m_i_documentoOrdenCompra = FabricaDocumentos.obtenerDocumentoOrdenCompra(f_int_obtenerUsuarioAutenticado(), m_str_eid, f_str_obtenerLicencia());
            // Base site URL from the sitioAutenticacion app setting; relative paths are appended
            // to it directly, with no separator added.
            m_str_sitioSammWeb = WebConfigurationManager.AppSettings["sitioAutenticacion"];
            m_consultaDB = new ConsultaBD();
        }

        /// <summary>
        /// obtiene las comprar sugeridas para el asistente de compras
        /// </summary>
        /// <returns>Lista compras sugeridas</returns>
        public List<CompraSugerida> f_lst_obtenerComprasSugeridas()
        {
            // Flat suggestion rows, one per product and supplier pair, with the columns read
            // below.
            var dtt_comprasSugeridas = m_i_asistenteCompras.f_dtt_obtenerComprasSugeridas();

            // Every column is read as text first, then rows are grouped by id_producto; the
            // product name is the Max of its group's names, and ids and cost are parsed back with
            // int.Parse and double.Parse, so a non-numeric value throws. For example, rows
            // (product 7, supplier 3, cost 12.5) and (product 7, supplier 9, cost 10) give one
            // product 7 whose suppliers are ordered 9 then 3.
            List<CompraSugerida> compras = dtt_comprasSugeridas.AsEnumerable()
                .Select(x => new
                {
                    id_producto = x["id_producto"].ToString(),
                    producto = x["producto"].ToString(),
                    id_proveedor = x["id_proveedor"].ToString(),
                    proveedor = x["proveedor"].ToString(),
                    costo = x["costo"].ToString(),
                    observaciones = x["observaciones"].ToString()
                }).GroupBy(x => new { x.id_producto })
                .Select(x => new CompraSugerida
                {
                    Id_producto = int.Parse(x.Key.id_producto),
                    Producto = x.Max(p => p.producto),
                    ProveedoresDetalle = x.Select(r => new ProveedorCompraSugerida
                    {
                        Id_proveedor = int.Parse(r.id_proveedor),
                        Proveedor = r.proveedor,
                        Costo = double.Parse(r.costo),
                        Observaciones = r.observaciones
                    }).OrderBy(o => o.Costo).ToList()
                })
                .ToList();

            // Each product also gets a DataTable of its suppliers, in the same cost order, for the
            // view's selector.
            compras.ForEach(x => x.Proveedores = f_dtt_proveedores(x.ProveedoresDetalle));
            return compras;
        }


        /// <summary>
        /// metodo para generar las ordenes de compra sugerida
        /// </summary>
        /// <param name="p_str_json">objeto en string con los datos para el documento</param>
        /// <returns>string con las url de los documentos generados</returns>
        public string f_str_crearOrdenesCompra(string p_str_json)
        {
            string t_str_return;
            // The {0} placeholder is replaced with each created order's id.
            string t_url = m_str_sitioSammWeb + "forms/doc/doc_documento_ordenCompra.aspx?id={0}";
            List<OrdenCompraGenerada> t_lst_ordenesCompra = new List<OrdenCompraGenerada>();
            try
            {
                var t_json = JsonConvert.DeserializeObject<CrearOrdenCompra>(p_str_json);
                // Distinct supplier ids among the selected products, in order of first appearance;
                // one order is created for each.
                List<int> t_lst_proveedoresId = t_json.productos.GroupBy(x => new { x.id_proveedor })
                    .Select(x => x.Key.id_proveedor).ToList();
                // One query fetches id, payment form and delivery time for all those suppliers at
                // once, filtered by the ids joined with commas, for example "id in (3,9)".
                DataTable t_dtt_info_proveedores = m_consultaDB.f_dtt_datosXtabla("ter_tercero", "id in (" + string.Join(",", t_lst_proveedoresId) + ")", "id, id_formaDePago, tiempoEntrega", m_str_eid);
                foreach (var t_int_idProveedor in t_lst_proveedoresId)
                {
                    // Picks this supplier's row from the batch result; a supplier id with no row
                    // makes the [0] index throw, which lands in the catch below.
                    DataRow t_dtr_proveedor = t_dtt_info_proveedores.Select("id = " + t_int_idProveedor.ToString())[0];
                    //productos seleccionados de este proveedor
                    List<ProductosSeleccionados> t_lst_productosSeleccionados = t_json.productos.Where(x => x.id_proveedor == t_int_idProveedor).ToList();

                    // Only the products chosen for this supplier go into its order.
                    JObject t_json_documento = f_job_generarJsonOC(t_lst_productosSeleccionados, t_json.subtipoDoc, t_dtr_proveedor);
                    // On success the service fills entidad with the new order's id, prefix and
                    // number, which are used below.
                    string t_resul_documento = m_i_documentoOrdenCompra.f_str_crearOrdenCompra(t_json_documento, out capadatos.samm_datos.doc_documento_ordenCompra entidad);
                    // Stops at the first reply that does not start with "ok|" and returns it as
                    // is; orders already created for earlier suppliers stay created.
                    if (!t_resul_documento.StartsWith("ok|"))
                        return t_resul_documento;

                    // The label joins prefix and number, for example prefix OC and number 15 give
                    // "OC - 15".
                    t_lst_ordenesCompra.Add(new OrdenCompraGenerada()
                    {
                        id = entidad.a_int_id,
                        documento = string.Format("{0} - {1}", entidad.a_str_prefijo, entidad.a_int_documento_numero),
                        url = string.Format(t_url, entidad.a_int_id)
                    });

                }

                // Success returns a JSON array of orders, while failures return a string beginning
                // "error|", so callers must tell the two apart.
                t_str_return = JsonConvert.SerializeObject(t_lst_ordenesCompra);

            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                // Any exception, including malformed JSON, yields the generic save-error text from
                // res_mensajes.
                t_str_return = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }
            return t_str_return;
        }


        /// <summary>
        /// obtiene el pdf para ver la orden de compra
        /// </summary>
        /// <param name="p_int_id">id documento</param>
        /// <returns>string con el link del pdf generado</returns>
        public string f_str_obtenerLinkPdf(int p_int_id)
        {
            string t_resultado;
            try
            {
                // Looks up the report template configured as the header for
                // doc_documento_ordenCompra; zero or less means none is set up.
                int t_int_plantillaOC = m_consultaDB.f_int_buscarValor("cabecera", "doc_documento_ordenCompra", "rep_reporte");
                if (t_int_plantillaOC <= 0)
                {
                    return "error|No existe formato o reporte para orden de compra";
                }
                // The info_sammWeb web service on the same site renders the report for this
                // document and template and returns its file path.
                SAMM_info.info_sammWeb t_info_sammweb = new SAMM_info.info_sammWeb
                {
                    Url = m_str_sitioSammWeb + "servicios/cli/info_sammWeb.asmx"
                };
                var t_str_path = t_info_sammweb.f_str_pathReporteDocumento(p_int_id, t_int_plantillaOC, m_str_eid);
                // Keeps the path from the archivos folder onward and turns backslashes into
                // slashes, so a path ending in \archivos\rep\oc15.pdf becomes the site URL plus
                // archivos/rep/oc15.pdf; if the folder is absent, IndexOf gives -1 and the whole
                // path is appended.
                int t_int_indice = t_str_path.IndexOf(@"\archivos\");
                t_resultado = m_str_sitioSammWeb + t_str_path.Substring(t_int_indice + 1).Replace(@"\", @"/");
            }
            catch (Exception ex)
            {
                s_registrarError(ex);
                t_resultado = "error|" + Aplicacion.f_str_textoRecurso("res_mensajes", "errorGuardar");
            }
            return t_resultado;
        }


        /// <summary>
        /// Crear el objeto json a partir de los productos seleccionados, el subtipo doc y los datos del proveedor
        /// </summary>
        /// <param name="p_lst_productosSeleccionados">lista con los productos seleccionados para wste proveedor en la oc</param>
        /// <param name="p_int_subtipoDocumento">id de subtipo documento</param>
        /// <param name="p_dtr_proveedor">datarow de los datos del proveedor</param>
        /// <returns>JObject con los datos de la orden de compra</returns>
        private JObject f_job_generarJsonOC(List<ProductosSeleccionados> p_lst_productosSeleccionados, int p_int_subtipoDocumento, DataRow p_dtr_proveedor)
        {
            // Each selected product becomes one item; only id_catalogo and costoEjecutado carry
            // values, and every other field is sent as an empty string.
            JArray t_job_items = new JArray();
            foreach (ProductosSeleccionados item in p_lst_productosSeleccionados)
            {
                t_job_items.Add(
                    new JObject
                    {
                        {"itemDocumento", "" },
                        {"itemDocumento_codigo", "" },
                        {"detalle", "" },
                        {"id_catalogo", item.id_producto }, 
                        {"id_bodega", "" },
                        {"id_incoterm", "" },
                        {"cantidadPlaneado", "" },
                        {"cantidadEjecutado", "" },
                        {"valorUnitarioPlaneado", "" },
                        {"valorUnitarioEjecutado", "" },
                        {"subtotalPlaneado", "" },
                        {"subtotalEjecutado", "" },
                        {"totalPlaneado", "" },
                        {"totalEjecutado", "" },
                        {"porciva", "" },
                        {"ivaPlaneado", "" },
                        {"ivaEjecutado", "" },
                        {"porcdto", "" }, 
                        {"dtoPlaneado", "" },
                        {"dtoEjecutado", "" },
                        {"costear", "" }, 
                        {"esUrgente", "" },
                        {"vencimientoGarantia_ff", "" },
                        {"horasGarantia", "" },
                        {"porcentajeCliente", "" },
                        {"porcentajeDistribuidor", ""},
                        {"porcentajeFabricante", "" },
                        {"afectoInventario", "" },
                        {"costoPlaneado", "" },
                        {"costoEjecutado", item.costo},
                        {"id_centroCosto", "" }
                    }
                ) ;
            }

            // Header costo is the sum of item costs, fechaSugerida_fh is now plus the supplier's
            // tiempoEntrega in days, and id_formaPago comes from the supplier row; the supplier id
            // is taken from the first product, since all products here share it. For example,
            // costs 10 and 12.5 with tiempoEntrega 5 give costo 22.5 and a date five days ahead.
            JObject t_job_json = new JObject
                {
                    {"documento", "" },
                    {"documento_codigo", "" },
                    {"documento_numero", "" },
                    {"prefijo", "" },
                    {"subtotal", "" },
                    {"descuento", "" },
                    {"iva", "" },
                    {"total", "" },
                    {"costo", p_lst_productosSeleccionados.Select(x => x.costo).Sum()},
                    {"rentabilidad", "" },
                    {"trm", "" },
                    {"fecha_fh", "" },
                    {"fechaSugerida_fh", DateTime.Now.AddDays(int.Parse(p_dtr_proveedor["tiempoEntrega"].ToString())) },
                    {"fechaCierre_ff", "" },
                    {"fechaLimite_fh", "" },
                    {"id_subtipoDocumento", p_int_subtipoDocumento},
                    {"id_tercero_cliente",""},
                    {"id_documento","" },
                    {"id_tercero_proveedor",p_lst_productosSeleccionados.First().id_proveedor },
                    {"id_prioridadDocumento", "" },
                    {"id_moneda","" },
                    {"id_estadoTipoDocumento","" },
                    {"id_motivoestado", "" },
                    {"subtotalPlaneado","" },
                    {"descuentoPlaneado","" },
                    {"ivaPlaneado","" },
                    {"totalPlaneado","" },
                    {"costoPlaneado","" },
                    {"documento_ordenCompra","" },
                    {"telefonoEntrega","" },
                    {"direccionEntrega","" },
                    {"asunto","" },
                    {"observaciones","" },
                    {"fechaPago_ff","" },
                    {"solicitante","" },
                    {"id_formaPago", int.Parse(p_dtr_proveedor["id_formaDePago"].ToString()) },
                    {"id_sucursal", "" },
                    {"id_usuario_asignado","" },
                    {"doc_itemDocumento",t_job_items}
                };

            return t_job_json;
        }

        /// <summary>
        /// crear la tabla de proveedores para la lista a partir del detalle de proveedores
        /// </summary>
        /// <param name="p_lst_proveedores">lista de los proveedores</param>
        /// <returns>DataTable con los proveedores para el combobox de la vista</returns>
        private DataTable f_dtt_proveedores(List<ProveedorCompraSugerida> p_lst_proveedores)
        {
            // Builds a combo-box source where proveedor is the text column and id the integer
            // value column; rows keep the list's order.
            string t_str_textField = "proveedor";
            string t_str_fieldValue = "id";
            DataTable Proveedores = new DataTable("Proveedores");
            Proveedores.Columns.Add(t_str_textField);
            Proveedores.Columns.Add(t_str_fieldValue, typeof(int));
            DataRow t_dtr;
            p_lst_proveedores.ForEach(x => {
                t_dtr = Proveedores.NewRow();
                t_dtr[t_str_fieldValue] = x.Id_proveedor;
                t_dtr[t_str_textField] = x.Proveedor;
                Proveedores.Rows.Add(t_dtr);
            });
            return Proveedores;
        }
    }
}
