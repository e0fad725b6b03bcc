namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para PromoDominioUbicacion.
    /// </summary>
    public class PromoDominioUbicacionDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador de la promoción.
        /// </summary>
        public long PromocionId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador de la ubicación.
        /// </summary>
        public long UbicacionId { get; set; }
    }
}
