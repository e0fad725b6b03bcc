/*
 * Attaches a discount type and a decimal discount to an invoice id, with FacturasAplicacion kept
 * as a single string.
 */
using System;

namespace MobileDataModel.DTO
{
    public class FacturaPromocionCobroDTO
    {
        /// <summary>
        /// facturasAplicacion is one string. This class does not split or parse it into separate
        /// invoices.
        /// </summary>
        private String facturasAplicacion;
        private String tipoDescuento;
        private decimal descuento;
        public Int64 FacturaId { get; set; }
        public String FacturasAplicacion
        {
            get { return this.facturasAplicacion; }
            set { this.facturasAplicacion = value; }
        }
        public String TipoDescuento
        {
            get { return this.tipoDescuento; }
            set { this.tipoDescuento = value; }
        }
        public decimal Descuento
        {
            get { return this.descuento; }
            set { this.descuento = value; }
        }
    }
}
