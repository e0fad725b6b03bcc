namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos de la relación de producto-especialidad.
    /// </summary>
    public class ProductoEspecialidadDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador del producto.
        /// </summary>
        public long ProductoId { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador de la especialidad.
        /// </summary>
        public long EspecialidadId { get; set; }
    }
}
