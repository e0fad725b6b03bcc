using System.Collections.Generic;

namespace DorraNex.BL
{
    public class CalcDescPPOutput
    {
        public decimal MontoAplicarDescPP { get; set; }             // Monto a aplicar al participante del DescPP
        public decimal TotalNCAplicar { get; set; }                 // Monto total del las NC a aplicar al cliente
        public decimal MtoTotalFacturasCancelar { get; set; }       // M.  Total de las facturas resultantes de la cancelación
        public decimal MtoTotalFacturasAplicar { get; set; }        // "Suma_Total" total de las facturas a aplicar al participante
        public List<DescFactura> DetalleFacturas { get; set; }      // Lista con el detalle de las facturas/Proveedor del Descuentos de PP

        /// <summary>
        /// The list starts empty so callers can add invoice details without checking for null.
        /// </summary>
        public CalcDescPPOutput()
        {
            DetalleFacturas = new List<DescFactura>();
        }
    }

    /// <summary>
    /// One invoice's share of the prompt-payment discount, with its per-supplier breakdown.
    /// </summary>
    public class DescFactura
    {
        public long IdFactura { get; set; }                         // ID de la factura
        public string NumFactura { get; set; }                      // Número de la factura
        public decimal MontoFact { get; set; }                      // Monto de la factura (Suma_Total factura)
        public decimal PorcMtoTotal { get; set; }                   // Porcentaje de participación del monto total de facturas
        public decimal MontoDescPP { get; set; }                    // Monto total del Desc PartPago aplicable por Factura
        public List<DescProveedor> DescuentosProveedor { get; set; }// Lista con detalle de Desc PartUtilid por Proveedor

        /// <summary>
        /// The supplier list starts empty so breakdowns can be added directly.
        /// </summary>
        public DescFactura()
        {
            DescuentosProveedor = new List<DescProveedor>();
        }
    }

    /// <summary>
    /// Per-supplier part of one invoice's prompt-payment discount; IdFactura repeats the owning
    /// invoice's ID.
    /// </summary>
    public class DescProveedor
    {
        public long IdFactura { get; set; }                         // ID de la factura
        public long IdProveedor { get; set; }                       // ID del Proveedor de la factura
        public string CodProveedor { get; set; }                    // Código del Proveedor para desglose
        public decimal MontoFactProv { get; set; }                  // Monto de la factura para el proveedor ("Suma_Total de FacturaCxCDTO de ese proveedor")
        public decimal PorcMtoFact { get; set; }                    // Porcentaje del monto de la factura para ese proveedor
        public decimal MtoAplicable { get; set; }                   // Monto aplicable de Desc PP para el proveedor
        public decimal PorcDescPP { get; set; }                     // Porcentaje de Desc PP para el proveedor
        public decimal MontoDescPPProv { get; set; }                // Monto del Desc PP para el proveedor
    }
}
