namespace DorraNex.Database
{
	using MobileDataModel.DTO;
	using SQLite;
	/// <summary>
	/// Local order line; its own autoincrement IdLocal stays stable whatever id the server assigns.
	/// </summary>
	public class SfaPedidoDetalle : PedidoDetalleDTO
	{
		/// <summary>
		/// Mantengo mi propia clave, ya que el servidor reasigna la propia.
		/// </summary>
		/// <value>The identifier local.</value>
		[PrimaryKey, AutoIncrement]
		public int IdLocal { get; set; }
	}
}
