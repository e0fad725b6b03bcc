namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para los precios de productos.
    /// </summary>
    public class ProductoPrecioDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador del producto.
        /// </summary>
        public long ProductoId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador del tipo de precio de venta.
        /// </summary>
        public long TipoPrecioID { get; set; }

        /// <summary>
        /// Obtiene o establece la cantidad mínima para aplicar el precio.
        /// </summary>
        public int Minimo { get; set; }

        /// <summary>
        /// Obtiene o establece la cantidad máxima para aplicar el precio.
        /// </summary>
        public int? Maximo { get; set; }

        /// <summary>
        /// Obtiene o establece el precio del producto.
        /// </summary>
        public decimal Precio { get; set; }
    }
}
