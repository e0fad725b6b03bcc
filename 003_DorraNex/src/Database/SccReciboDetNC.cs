using SQLite;
using MobileDataModel.DTO;

namespace DorraNex.Database
{
    /// <summary>
    /// Local receipt detail row for a credit note; IdLocal is the SQLite key, independent of any
    /// server id.
    /// </summary>
    public class SccReciboDetNC : ReciboDetNCDTO
    {
        /// <summary>
        /// Mantengo mi propia clave, ya que el servidor reasigna la propia.
        /// </summary>
        /// <value>The identifier local.</value>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }
        /// <summary>
        /// Links this row to its parent receipt by the receipt's local key, not a server id.
        /// </summary>
        public int ReciboIdLocal { get; set; }
        public string Concepto { get; set; }
        public string NumDevolucion { get; set; }
    }
}
