using MobileDataModel.DTO;

using SQLite;

namespace DorraNex.Database
{
    /// <summary>
    /// Local key on top of the receipt DTO; detail rows point here through ReciboIdLocal.
    /// </summary>
    public class SccReciboColector : ReciboColectorDTO
    {
        /// <summary>
        /// Key para evitar duplicidad de registro
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }
    }
}
