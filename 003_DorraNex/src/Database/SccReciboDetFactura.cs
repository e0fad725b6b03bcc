using MobileDataModel.DTO;
using SQLite;

namespace DorraNex.Database
{
    /// <summary>
    /// Invoice line of a receipt. ReciboIdLocal must hold the parent's IdLocal, which is only known
    /// after the parent is inserted.
    /// </summary>
    public class SccReciboDetFactura : ReciboDetFacturaDTO
    {
        /// <summary>
        /// Key para evitar duplicidad de registro, declarada como unica ya que es el identity de la tabla
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }

        /// <summary>
        /// LLave foranea hacia la tabla de recibo, donde se guardaran los datos de la trans
        /// </summary>
        public int ReciboIdLocal { get; set; }
    }

}
