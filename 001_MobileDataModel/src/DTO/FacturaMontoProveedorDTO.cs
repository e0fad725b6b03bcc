/*
 * Ties an invoice id to a provider id, a provider code and a decimal amount. Every value is stored
 * as given, with 0 or null until set.
 */
using System;
namespace MobileDataModel.DTO
{
    public class FacturaMontoProveedorDTO
    {
        /// <summary>
        /// FacturaId is a long, the same type as FacturaDTO.Id. Only the number is held, not the
        /// invoice object.
        /// </summary>
        public long FacturaId { get; set; }

        private Int64 objProveedorID;

        private String codProveedor;

        private decimal monto;

        public Int64 ObjProveedorID
        {
            get { return objProveedorID; }
            set { objProveedorID = value; }
        }

        public decimal Monto
        {
            get { return monto; }
            set { monto = value; }
        }

        public string CodProveedor
        {
            get { return codProveedor; }
            set { codProveedor = value; }
        }
    }
}
