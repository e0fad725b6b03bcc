/*
 * Holds one credit-note record as plain mutable state. Each private field is exposed through a
 * public property whose getter and setter read and write it directly, with no validation,
 * conversion or events. Unset members keep their .NET defaults: Int64, int and decimal read 0, and
 * strings read null until a caller assigns them.
 */
using System;

namespace MobileDataModel.DTO
{
    public class CCNotaCreditoDTO
    {
        private Int64 id;
        private String numero;
        /// <summary>
        /// fecha and fechaVence are Int64 rather than DateTime, and nothing here converts them, so
        /// whoever fills and reads them must agree on the encoding.
        /// </summary>
        private Int64 fecha;
        private Int64 fechaVence;
        private Int64 clienteId;
        private Int64 sucursalId;
        private String estado;
        private String codEstado;
        private String numRColAplic;
        private String concepto;
        private decimal monto;
        private String descripcion;
        /// <summary>
        /// referencia is an int while id is Int64, so a value above Int32.MaxValue cannot be stored
        /// here.
        /// </summary>
        private int referencia;
        private String codConcepto;
        /// <summary>
        /// NumDevolucion is the only member backed by a compiler-generated field instead of an
        /// explicit one. It behaves the same way and starts as null.
        /// </summary>
        public String NumDevolucion { get; set; }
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
        public String NumRColAplic
        {
            get { return numRColAplic; }
            set { numRColAplic = value; }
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
        public int Referencia
        {
            get { return referencia; }
            set { referencia = value; }
        }
        public String CodConcepto
        {
            get { return codConcepto; }
            set { codConcepto = value; }
        }
    }
}
