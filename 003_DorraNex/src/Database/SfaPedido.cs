namespace DorraNex.Database
{
    using MobileDataModel.DTO;
    using SQLite;

    /// <summary>
    /// Local order row; IdLocal is the SQLite primary key, assigned by autoincrement on insert.
    /// </summary>
    public class SfaPedido : PedidoDTO
    {
        /// <summary>
        /// Mantengo mi propia clave, ya que el servidor reasigna la propia.
        /// </summary>
        /// <value>The identifier local.</value>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }
    }
}
