namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para producto bonificación.
    /// </summary>
    public class ProductoBonificacionDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador del producto.
        /// </summary>
        public long objProductoID { get; set; }
        /// <summary>
        /// Obtiene o establece el identificador de la bonificación.
        /// </summary>
        public long objBonificacionID { get; set; }
        /// <summary>
        /// Obtiene o establece el identificador de la categoría de cliente.
        /// </summary>
        public long objCategoriaClienteID { get; set; }
        /// <summary>
        /// Obtiene o establece la cantidad del producto.
        /// </summary>
        public int Cantidad { get; set; }
        /// <summary>
        /// Obtiene o establece la cantidad de productos a bonificar.
        /// </summary>
        public int Bonificacion { get; set; }
        /// <summary>
        /// Obtiene o establece el código de la categoría de cliente.
        /// </summary>
        public string Codigo { get; set; }
    }
}
