using SQLite;

namespace DorraNex.Database
{
    /// <summary>
    /// Product image row; Id is a local autoincrement key, so several rows may share one
    /// ProductoId.
    /// </summary>
    public class SfaProductoImagen
    {
		/// <summary>
		/// Mantengo mi propia clave, ya que el servidor reasigna la propia.
		/// </summary>
		/// <value>The identifier local.</value>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
        /// <summary>
        /// Joins to the product by the product's id, not by a local key.
        /// </summary>
        public long ProductoId { get; set; }
        public string Imagen { get; set; }
        public string ImagenThumbnail { get; set; }
    }
}
