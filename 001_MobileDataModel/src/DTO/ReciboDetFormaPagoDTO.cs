/*
 * One payment-form line of a receipt: the payment form, currency and entity each as an id, code
 * and description, plus number, amounts, exchange rate, dates, bill series and image. Every
 * property just reads or writes its backing field with no checks.
 */
using System;

namespace MobileDataModel.DTO
{
    public class ReciboDetFormaPagoDTO
    {

        private long id;
        private long objFormaPagoID;
        private string codFormaPago;
        private string descFormaPago;
        private string numero;
        private long objMonedaID;
        private string codMoneda;
        private string descMoneda;
        /// <summary>
        /// Monto, MontoNacional and TasaCambio are stored independently; nothing here derives one
        /// from the others, so whoever fills the object must keep them consistent.
        /// </summary>
        private decimal monto;
        private decimal montoNacional;
        private long objEntidadID;
        private string codEntidad;
        private string descEntidad;
        /// <summary>
        /// Fecha is a plain Int32 here, while the credit and debit note DTOs keep their dates as
        /// long; the encoding is left to the code that fills them.
        /// </summary>
        private int fecha;
        private string serieBilletes;
        private decimal tasaCambio;

        /// <summary>
        /// FechaPagoChk is another Int32 value with no link to Fecha inside this class.
        /// </summary>
        private Int32  fechaPagoChk;

        /// <summary>
        /// Imagen is a string, so whatever image data a caller keeps here must already be in text
        /// form.
        /// </summary>
        private string imagen;

        public string Imagen
        {
            get { return imagen;  }
            set {  imagen = value; }
        }

        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }

        public Int64 ObjFormaPagoID
        {
            get { return objFormaPagoID; }
            set {objFormaPagoID = value; }
        }

        public string CodFormaPago
        {
            get { return codFormaPago; }
            set { codFormaPago =  value; }
        }

        public string DescFormaPago
        {
            get { return descFormaPago; }
            set { descFormaPago = value; }
        }

        public string Numero
        {
            get { return numero; }
            set {  numero = value; }
        }

        public Int64 ObjMonedaID
        {
            get { return objMonedaID; }
            set { objMonedaID = value; }
        }

        public string CodMoneda
        {
            get { return codMoneda; }
            set { codMoneda = value; }
        }

        public string DescMoneda
        {
            get { return descMoneda; }
            set { descMoneda = value; }
        }

        public decimal Monto
        {
            get {return monto; }
            set { monto = value; }
        }

        public decimal MontoNacional
        {
            get { return montoNacional; }
            set { montoNacional = value; }
        }

        public long ObjEntidadID
        {
            get { return objEntidadID; }
            set { objEntidadID = value; }
        }

        public string CodEntidad
        {
            get { return codEntidad; }
            set { codEntidad = value; }
        }

        public string DescEntidad
        {
            get { return descEntidad; }
            set {  descEntidad = value; }
        }

        public Int32 Fecha
        {
            get { return fecha; }
            set { fecha = value; }
        }

        public string SerieBilletes
        {
            get { return serieBilletes; }
            set {  serieBilletes = value; }
        }

        public decimal TasaCambio
        {
            get { return tasaCambio; }
            set { tasaCambio = value; }
        }

        public Int32 FechaPagoChk
        {
            get { return fechaPagoChk; }
            set { fechaPagoChk = value; }
        }

    }
}
