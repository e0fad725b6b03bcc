namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para la relación de promoción-producto base.
    /// </summary>
    public class PromocionProdBaseDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador de la promoción.
        /// </summary>
        public long PromocionId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador del producto.
        /// </summary>
        public long ProductoId { get; set; }

        /// <summary>
        /// Obtiene o establece la cantidad mínima requerida del producto.
        /// </summary>
        public int? CantidadMinima { get; set; }

        /// <summary>
        /// Obtiene o establece el monto mínimo requerido del producto.
        /// </summary>
        public decimal? MontoMinimo { get; set; }

        /// <summary>
        /// Obtiene o establece el monto máximo del producto.
        /// </summary>
        public decimal? MontoMaximo { get; set; }

        /// <summary>
        /// Indica si se aplica bonificación al producto.
        /// </summary>
        public bool AplicaBonificacion { get; set; }

        /// <summary>
        /// Obtiene o establece el tipo de descuento del producto. Este puede ser por: P=Porcentaje o M=Monto
        /// </summary>
        public string TipoDescuento { get; set; }

        /// <summary>
        /// Obtiene o establece el monto o porcentaje del descuento.
        /// </summary>
        public decimal Descuento { get; set; }
    }
}
