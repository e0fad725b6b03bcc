namespace DorraNex.Database
{
	using MobileDataModel.DTO;
	using SQLite;

	/// <summary>
	/// Local lot row for a returned product, keyed by its own autoincrement IdLocal.
	/// </summary>
	public class SivDevolucionProductoLote : DevolucionProductoLoteDTO
	{
		/// <summary>
		/// Mantengo mi propia clave, ya que el servidor reasigna la propia.
		/// </summary>
		/// <value>The identifier local.</value>
		[PrimaryKey, AutoIncrement]
		public int IdLocal { get; set; }
	}
}
