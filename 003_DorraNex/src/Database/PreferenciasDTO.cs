using SQLite;

namespace DorraNex.Database
{
    /// <summary>
    /// Printer preferences kept locally; IdLocal is assigned by SQLite on insert, so leave it at 0
    /// for new rows.
    /// </summary>
    public class PreferenciasDTO
    {
        /// <summary>
        /// Key para evitar duplicidad de registro
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int IdLocal { get; set; }

        /// <summary>
        /// Nombre de la impresora
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// Tipo de impresora
        /// </summary>
        public string TipoImpresora {get; set; }
    }
}
