/*
 * Holds one lot as an Int64 id, an Int64 product id, a lot number string and an Int32 expiry
 * value, all stored without checks.
 */
using System;

namespace MobileDataModel.DTO
{
    public class LoteDTO
    {
        private Int64 id;
        private Int64 productoId;
        private String numeroLote;
        /// <summary>
        /// fechaVencimiento is Int32, like the lot entries of returns and unlike most Int64 dates
        /// here. It is not converted.
        /// </summary>
        private Int32 fechaVencimiento;
        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }
        public Int64 ProductoId
        {
            get { return productoId; }
            set { productoId = value; }
        }
        public String NumeroLote
        {
            get { return numeroLote; }
            set { numeroLote = value; }
        }
        public Int32 FechaVencimiento
        {
            get { return fechaVencimiento; }
            set { fechaVencimiento = value; }
        }
    }
}
