/*
 * Holds one debit-note record as private fields behind pass-through properties, with no checks on
 * assigned values. The three amounts are stored independently, and the class never derives one
 * from the others. Unset numbers read 0 and unset strings read null.
 */
using System;
namespace MobileDataModel.DTO
{
    public class CCNotaDebitoDTO
    {
        private Int64 id;
        private Int64 clienteId;
        private Int64 sucursalId;
        private String codEstado;
        private String estado;
        private String numero;
        /// <summary>
        /// Both dates are Int64 and are not converted here. Their meaning depends on the code that
        /// writes them.
        /// </summary>
        private Int64 fecha;
        private Int64 fechaVence;
        /// <summary>
        /// dias is stored as given and is not computed from fecha or fechaVence.
        /// </summary>
        private int dias;
        private String concepto;
        private decimal monto;
        private decimal montoAbonado;
        /// <summary>
        /// saldo is not derived from monto and montoAbonado. Setting Monto to 100 and MontoAbonado
        /// to 40 leaves Saldo at 0 until a caller assigns 60 or any other value.
        /// </summary>
        private decimal saldo;
        private String descripcion;
        public Int64 ClienteId
        {
            get { return clienteId; }
            set { clienteId = value; }
        }
        public Int64 SucursalId
        {
            get { return sucursalId; }
            set { sucursalId = value; }
        }
        public String Estado
        {
            get { return estado; }
            set { estado = value; }
        }
        public String Numero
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
        public int Dias
        {
            get { return dias; }
            set { dias = value; }
        }
        public String Concepto
        {
            get { return concepto; }
            set { concepto = value; }
        }
        public decimal Monto
        {
            get { return monto; }
            set { monto = value; }
        }
        public decimal MontoAbonado
        {
            get { return montoAbonado; }
            set { montoAbonado = value; }
        }
        public decimal Saldo
        {
            get { return saldo; }
            set { saldo = value; }
        }
        public String CodEstado
        {
            get { return codEstado; }
            set { codEstado = value; }
        }
        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }
        public String Descripcion
        {
            get { return descripcion; }
            set { descripcion = value; }
        }
    }
}
