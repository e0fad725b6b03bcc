namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para la relación de la promoción-cliente.
    /// </summary>
    public class PromoDominioClienteDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador de la promoción.
        /// </summary>
        public long PromocionId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador del cliente.
        /// </summary>
        public long ClienteSucursalId { get; set; }
    }
}
