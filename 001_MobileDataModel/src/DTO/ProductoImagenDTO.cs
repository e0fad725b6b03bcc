namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para Imagen de producto.
    /// </summary>
    public class ProductoImagenDTO
    {
        /// <summary>
        /// Obtiene o establece el identificador de la imagen de producto.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Obtiene o establece la imagen del producto.
        /// </summary>
        public byte[] Imagen { get; set; }

        /// <summary>
        /// Obtiene o establece la miniatura de la imagen del producto.
        /// </summary>
        public byte[] ImagenThumbnail { get; set; }
    }
}
