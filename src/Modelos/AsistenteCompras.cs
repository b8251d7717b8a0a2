using System.Collections.Generic;
using System.Data;

namespace Sammmvc.Modelos.AsistenteCompras
{
    /// <summary>
    /// Producto sugerido para compra con sus proveedores, del mas barato al mas caro.
    /// </summary>
    public class CompraSugerida
    {
        public int Id_producto { get; set; }
        public string Producto { get; set; }
        public List<ProveedorCompraSugerida> ProveedoresDetalle { get; set; }
        public DataTable Proveedores { get; set; }
    }

    /// <summary>
    /// Proveedor que ofrece un producto sugerido.
    /// </summary>
    public class ProveedorCompraSugerida
    {
        public int Id_proveedor { get; set; }
        public string Proveedor { get; set; }
        public double Costo { get; set; }
        public string Observaciones { get; set; }
    }

    /// <summary>
    /// Solicitud de creacion de ordenes de compra enviada por la vista.
    /// </summary>
    public class CrearOrdenCompra
    {
        public List<ProductosSeleccionados> productos { get; set; }
        public int subtipoDoc { get; set; }
    }

    /// <summary>
    /// Producto elegido con su proveedor y costo.
    /// </summary>
    public class ProductosSeleccionados
    {
        public int id_producto { get; set; }
        public int id_proveedor { get; set; }
        public double costo { get; set; }
    }

    /// <summary>
    /// Orden de compra creada: id, "prefijo - numero" y url.
    /// </summary>
    public class OrdenCompraGenerada
    {
        public int id { get; set; }
        public string documento { get; set; }
        public string url { get; set; }
    }
}
