/*
 * One credit note applied on a receipt: its ids, amount, number, reference, description and two
 * dates. Properties wrap their fields with no validation.
 */
using System;

namespace MobileDataModel.DTO
{
    public class ReciboDetNCDTO
    {

        private long id;
        private long objNotaCreditoID;
        private decimal monto;
                /// <summary>
                /// ReferenciaNC is an Int32 while the ids are long, so reference values above
                /// Int32.MaxValue do not fit.
                /// </summary>
                private int referenciaNC;
        private string descripcion;
        private long objConceptoID;
        private string numero;
        /// <summary>
        /// Fecha and FechaVence are long here, unlike the Int32 Fecha of ReciboDetFormaPagoDTO;
        /// copying a value from here into that field needs an explicit cast that can overflow.
        /// </summary>
        private long fecha;
        private long fechaVence;

        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }

        public long ObjNotaCreditoID
        {
            get { return objNotaCreditoID; }
            set { objNotaCreditoID = value; }
        }

        public decimal Monto
        {
            get { return monto; }
            set { monto = value; }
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

        public Int32 ReferenciaNC
        {
            get { return referenciaNC; }
            set { referenciaNC = value; }
        }

        public string Descripcion
        {
            get { return descripcion; }
            set { descripcion = value; }
        }

        public long ObjConceptoID
        {
            get { return objConceptoID; }
            set { objConceptoID = value; }
        }


    }
}
