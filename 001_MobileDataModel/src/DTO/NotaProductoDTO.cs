/*
 * Holds one product note linked to a product by an Int64 id. The date and author are kept as text.
 */
using System;

namespace MobileDataModel.DTO
{
    public class NotaProductoDTO
    {
        private String concepto;
        /// <summary>
        /// fecha is a String, not a number or DateTime, and is returned exactly as stored, without
        /// parsing.
        /// </summary>
        private String fecha;
        private String elaboradaPor;
        private String textoNota;
        public Int64 ProductoId { get; set; }
        public String Fecha
        {
            get { return fecha; }
            set { fecha = value; }
        }
        public String ElaboradaPor
        {
            get { return elaboradaPor; }
            set { elaboradaPor = value; }
        }
        public String TextoNota
        {
            get { return textoNota; }
            set { textoNota = value; }
        }
        public String Concepto
        {
            get { return concepto; }
            set { concepto = value; }
        }
    }
}
