namespace MobileDataModel.DTO
{
    /// <summary>
    /// DTO para la tabla "PromoDominioCatCliente".
    /// </summary>
    public class PromoDominioCatClienteDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador de la promoción.
        /// </summary>
        public long PromocionId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador de la categoría de cliente.
        /// </summary>
        public long CategClienteId { get; set; }
    }
}
