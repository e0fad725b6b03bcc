namespace DorraNex.Database
{
	using MobileDataModel.DTO;
	using SQLite;

	/// <summary>
	/// Local order promotion detail row keyed by its own autoincrement IdLocal.
	/// </summary>
	public class SfaPedidoPromocionDetalle : PedidoPromocionDetalleDTO
	{
		/// <summary>
		/// Mantengo mi propia clave, ya que el servidor reasigna la propia.
		/// </summary>
		/// <value>The identifier local.</value>
		[PrimaryKey, AutoIncrement]
		public int IdLocal { get; set; }
	}
}
