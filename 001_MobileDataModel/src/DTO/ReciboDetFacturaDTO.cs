/*
 * Holds one invoice line of a receipt in plain fields behind get/set properties. It stores the
 * invoice reference, the amount applied and the EsAbono flag. It also holds a breakdown of
 * discounts, retentions, tax, interest and other deductions, and the invoice's own dates, totals
 * and balances. No member derives one value from another, so the filler of the object must set
 * every amount.
 */
namespace MobileDataModel.DTO
{
    public class ReciboDetFacturaDTO
    {
        private long id;
        private long objFacturaID;
        private decimal monto;
        private bool esAbono;
        /// <summary>
        /// MontoDescEspecifico and MontoDescEspecificoCalc are separate fields with no link in this
        /// class, so setting one leaves the other at its previous value, which is 0 by default.
        /// </summary>
        private decimal montoDescEspecifico;
        private decimal montoDescOcasional;
        private decimal montoRetencionDGI;
        private decimal montoRetencionIMI;
        /// <summary>
        /// MontoRetencion is stored on its own and is not the sum of MontoRetencionDGI and
        /// MontoRetencionIMI unless the caller sets it that way.
        /// </summary>
        private decimal montoRetencion;
        private decimal montoImpuesto;
        private decimal montoInteres;
        private decimal montoNeto;
        private decimal montoOtrasDeducciones;
        private decimal montoDescPromocion;
        /// <summary>
        /// Percentage fields sit beside amount fields, but nothing converts between them: setting
        /// PorcDescOcasional to 5 leaves MontoDescOcasional unchanged.
        /// </summary>
        private decimal porcDescOcasional;
        private decimal porcDescPromo;
        private decimal montoImpuestoExento;
        private decimal montoDescEspecificoCalc;
        /// <summary>
        /// Numero is a string here while ReciboColectorDTO.Numero is an int, so invoice numbers can
        /// hold leading zeros or non-digit characters; it stays null until assigned.
        /// </summary>
        private string numero;
        /// <summary>
        /// Fecha, FechaVence and FechaAplicaDescPP are longs like ReciboColectorDTO.Fecha, and none
        /// of them is checked against another.
        /// </summary>
        private long fecha;
        private long fechaVence;
        private long fechaAplicaDescPP;
        private decimal subTotal;
        private decimal impuesto;
        private decimal totalfactura;
        private decimal saldofactura;
        private decimal interesMoratorio;
        /// <summary>
        /// SaldoTotal is not computed from Saldofactura and InteresMoratorio; each of these values
        /// is set separately.
        /// </summary>
        private decimal saldoTotal;

        public long Id { get => id; set => id = value; }
        public long ObjFacturaID { get => objFacturaID; set => objFacturaID = value; }
        public decimal Monto { get => monto; set => monto = value; }
        public bool EsAbono { get => esAbono; set => esAbono = value; }
        public decimal MontoDescEspecifico { get => montoDescEspecifico; set => montoDescEspecifico = value; }
        public decimal MontoDescOcasional { get => montoDescOcasional; set => montoDescOcasional = value; }
        public decimal MontoRetencionDGI { get => montoRetencionDGI; set => montoRetencionDGI = value; }
        public decimal MontoRetencionIMI { get => montoRetencionIMI; set => montoRetencionIMI = value; }
        public decimal MontoRetencion { get => montoRetencion; set => montoRetencion = value; }
        public decimal MontoImpuesto { get => montoImpuesto; set => montoImpuesto = value; }
        public decimal MontoInteres { get => montoInteres; set => montoInteres = value; }
        public decimal MontoNeto { get => montoNeto; set => montoNeto = value; }
        public decimal MontoOtrasDeducciones { get => montoOtrasDeducciones; set => montoOtrasDeducciones = value; }
        public decimal MontoDescPromocion { get => montoDescPromocion; set => montoDescPromocion = value; }
        public decimal PorcDescOcasional { get => porcDescOcasional; set => porcDescOcasional = value; }
        public decimal PorcDescPromo { get => porcDescPromo; set => porcDescPromo = value; }
        public string Numero { get => numero; set => numero = value; }
        public long Fecha { get => fecha; set => fecha = value; }
        public long FechaVence { get => fechaVence; set => fechaVence = value; }
        public long FechaAplicaDescPP { get => fechaAplicaDescPP; set => fechaAplicaDescPP = value; }
        public decimal SubTotal { get => subTotal; set => subTotal = value; }
        public decimal Impuesto { get => impuesto; set => impuesto = value; }
        public decimal Totalfactura { get => totalfactura; set => totalfactura = value; }
        public decimal Saldofactura { get => saldofactura; set => saldofactura = value; }
        public decimal InteresMoratorio { get => interesMoratorio; set => interesMoratorio = value; }
        public decimal SaldoTotal { get => saldoTotal; set => saldoTotal = value; }
        public decimal MontoImpuestoExento { get => montoImpuestoExento; set => montoImpuestoExento = value; }
        public decimal MontoDescEspecificoCalc { get => montoDescEspecificoCalc; set => montoDescEspecificoCalc = value; }
    }
}
