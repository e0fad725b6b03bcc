namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para la relación promoción-producto premio.
    /// </summary>
    public class PromocionProdPremioDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador de la promoción.
        /// </summary>
        public long PromocionId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador del producto.
        /// </summary>
        public long? ProductoId { get; set; }

        /// <summary>
        /// Obtiene o establece el nombre del producto.
        /// </summary>
        public string NombreProducto { get; set; }

        /// <summary>
        /// Obtiene o establece el código del producto.
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// Obtiene o establece la cantidad del producto.
        /// </summary>
        public int Cantidad { get; set; }

        /// <summary>
        /// Obtiene o establece el monto del producto.
        /// </summary>
        public decimal Monto { get; set; }
    }
}
