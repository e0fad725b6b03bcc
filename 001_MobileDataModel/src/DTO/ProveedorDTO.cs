namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para la clase Proveedor.
    /// </summary>
    public class ProveedorDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador del proveedor.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Obtiene o establece el código del proveedor.
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// Obtiene o establece el nombre del proveedor.
        /// </summary>
        public string Nombre { get; set; }
    }
}
