namespace DorraNex.BL
{
    /// <summary>
    /// Result totals for the overdue discount: invoice totals and the credit-note amount split
    /// between overdue and current invoices.
    /// </summary>
    public class CalcDescOcaOutput
    {
        public decimal MtoFacturasVencidas { get; set; }            // Suma_Total de las facturas vencidas
        public decimal MtoNcProporcionalVencidas { get; set; }      // Monto de las NC proporcional a vencidas
        public decimal MtoTotalFacturas { get; set; }               // Suma_Total de todas las facturas (vencida + vigente)
        public decimal MtoFacturasVigentes { get; set; }            // Suma_Total de todas las facturas vigentes
        public decimal MtoTotalNC { get; set; }                     // Monto total de todas las NC
        public decimal MtoNcProporcionalVigente { get; set; }       // Monto de las NC proporcional a vigente
    }
}
