/*
 * Declares the app's settings record as public auto-properties with no logic: device and server
 * identity, login values, integer Max* counters per document kind, and the step and time of the
 * last sync, so whatever code reads or stores it sees every value directly.
 */
using System;

namespace DorraNex.Database
{
    public class Settings
    {
        public string DeviceId { get; set; }
        public string CustomDeviceId { get; set; }
        public string UrlServer { get; set; }
        public int PrefijoIds { get; set; }
        public string Empresa { get; set; }
        public string Usuario { get; set; }
        public string Password { get; set; }
        public string VendedorId { get; set; }

        public int MaxIdPedido { get; set; }
        public int MaxIdRecibo { get; set; }
        public int MaxIdDevNV { get; set; }
        public int MaxIdDevVen { get; set; }
        public int MaxIdNC { get; set; }
        public int MaxIdDeposito { get; set; }

        public int PasoUltimaSync { get; set; }
        /// <summary>
        /// Public setters: sqlite-net stores only properties with a public setter.
        /// </summary>
        public DateTime? UltFechaSync { get; set; }
        /// <summary>
        /// Nullable, so it stays null until a value is assigned, apart from any value loaded from
        /// storage.
        /// </summary>
        public DateTime? UltFechaNotidDocsSinEnviar { get; set; }
    }
}
