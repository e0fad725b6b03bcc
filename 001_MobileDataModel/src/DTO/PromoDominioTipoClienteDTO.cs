namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de trasferencia de datos de la tabla "PromoDominioTipoCliente".
    /// </summary>
    public class PromoDominioTipoClienteDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador de la promoción.
        /// </summary>
        public long PromocionId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador del tipo de cliente.
        /// </summary>
        public long TipoClienteId { get; set; }
    }
}
