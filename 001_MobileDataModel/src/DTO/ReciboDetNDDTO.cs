/*
 * One debit note paid on a receipt, with its ids, number, dates and a set of decimal amounts and
 * balances. Each property simply reads or writes its backing field.
 */
using System;

namespace MobileDataModel.DTO
{
    public class ReciboDetNDDTO
    {

        private long id;
        private long objNotaDebitoID;
        /// <summary>
        /// None of the amounts is computed from another; for example SaldoTotal is not set from
        /// SaldoND plus InteresMoratorio, so whoever fills the object must supply every figure.
        /// </summary>
        private decimal montoInteres;
        /// <summary>
        /// EsAbono is only a stored flag; nothing here checks it against MontoPagar or MontoND.
        /// </summary>
        private bool esAbono;
        private decimal montoPagar;
        private string numero;
        /// <summary>
        /// Both dates are long values, matching ReciboDetNCDTO rather than the Int32 Fecha of
        /// ReciboDetFormaPagoDTO.
        /// </summary>
        private long fecha;
        private long fechaVence;

        /// <summary>
        /// The second group of amounts has public properties that behave exactly like the first,
        /// with no derived values.
        /// </summary>
        private decimal montoND;
        private decimal saldoND;
        private decimal interesMoratorio;
        private decimal saldoTotal;
        private decimal montoNeto;

        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }

        public long ObjNotaDebitoID
        {
            get { return objNotaDebitoID; }
            set { objNotaDebitoID = value; }
        }

        public decimal MontoInteres
        {
            get { return montoInteres; }
            set { montoInteres = value; }
        }

        public bool EsAbono
        {
            get { return esAbono; }
            set { esAbono = value; }
        }

        public decimal MontoPagar
        {
            get { return montoPagar; }
            set { montoPagar = value; }
        }

        public string Numero
        {
            get { return numero; }
            set { numero = value; }
        }

        public Int64 Fecha
        {
            get { return fecha; }
            set { fecha = value; }
        }

        public Int64 FechaVence
        {
            get { return fechaVence; }
            set { fechaVence = value; }
        }

        public decimal MontoND
        {
            get { return montoND; }
            set { montoND = value; }
        }

        public decimal SaldoND
        {
            get { return saldoND; }
            set { saldoND = value; }
        }

        public decimal InteresMoratorio
        {
            get { return interesMoratorio; }
            set { interesMoratorio = value; }
        }

        public decimal SaldoTotal
        {
            get { return saldoTotal; }
            set { saldoTotal = value; }
        }

        public decimal MontoNeto
        {
            get { return montoNeto; }
            set { montoNeto = value; }
        }

    }
}
