namespace DorraNex.Database
{
    using MobileDataModel.DTO;
    using SQLite;

    /// <summary>
    /// Local return header; IdLocal is the SQLite key, separate from the server's id.
    /// </summary>
    public class SivDevolucion : DevolucionDTO
    {
        /// <summary>
        /// Mantengo mi propia clave, ya que el servidor reasigna la propia.
        /// </summary>
        /// <value>The identifier local.</value>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }
    }
}
