using SQLite;
using MobileDataModel.DTO;

namespace DorraNex.Database
{
    /// <summary>
    /// Local receipt detail row for a debit note, keyed by its own autoincrement IdLocal.
    /// </summary>
    public class SccReciboDetND : ReciboDetNDDTO
    {
        /// <summary>
        /// Mantengo mi propia clave, ya que el servidor reasigna la propia.
        /// </summary>
        /// <value>The identifier local.</value>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }
        /// <summary>
        /// Points to the parent receipt's local key, so the link survives server reassignment.
        /// </summary>
        public int ReciboIdLocal { get; set; }
    }
}
