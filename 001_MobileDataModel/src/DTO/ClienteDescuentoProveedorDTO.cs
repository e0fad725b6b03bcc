/*
 * Links an optional client id and an optional branch id to a provider id and a decimal discount
 * value. ClienteId and SucursalId are nullable and start null, while ObjProveedorID and
 * PrcDescuento start at 0.
 */
using System;
namespace MobileDataModel.DTO
{
    public class ClienteDescuentoProveedorDTO
    {
        public long? ClienteId { get; set; }

        public long? SucursalId { get; set; }

        private Int64 objProveedorID;

        private Decimal prcDescuento;

        public Int64 ObjProveedorID
        {
            get { return objProveedorID; }
            set { objProveedorID = value; }
        }

        public Decimal PrcDescuento
        {
            get { return prcDescuento; }
            set { prcDescuento = value; }
        }
    }
}
