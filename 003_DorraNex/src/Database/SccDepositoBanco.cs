using MobileDataModel.DTO;

using SQLite;

namespace DorraNex.Database
{
    /// <summary>
    /// Adds a local key and send state to the shared deposit DTO; IdLocal exists only on the
    /// device.
    /// </summary>
    public class SccDepositoBanco : DepositoBancoDTO
    {
        /// <summary>
        /// Key para evitar duplicidad de registro
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }

        /// <summary>
        /// Guarda si ha sido enviado el recibo al servidor o no
        /// </summary>
        public string Estado { get; set; }

    }
}
