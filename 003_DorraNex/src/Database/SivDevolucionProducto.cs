namespace DorraNex.Database
{
	using MobileDataModel.DTO;
	using SQLite;

	/// <summary>
	/// Local returned product line keyed by its own autoincrement IdLocal.
	/// </summary>
	public class SivDevolucionProducto : DevolucionProductoDTO
	{
		/// <summary>
		/// Mantengo mi propia clave, ya que el servidor reasigna la propia.
		/// </summary>
		/// <value>The identifier local.</value>
		[PrimaryKey, AutoIncrement]
		public int IdLocal { get; set; }
	}
}
