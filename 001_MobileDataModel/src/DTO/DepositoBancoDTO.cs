/*
 * Carries one bank deposit entry, mostly as auto-properties. Fecha is a DateTime here, unlike the
 * Int64 dates in several other DTOs. Imagen is the one member with an explicit backing field.
 */
using System;

namespace MobileDataModel.DTO
{
    public class DepositoBancoDTO
    {
        public Int64 Id { get; set; }
        public Int32 Numero { get; set; }
        public Int32 Referencia { get; set; }
        public DateTime Fecha { get; set; }
        public Int64 objMonedaID {get;set;}        
        public String NumeroMinuta { get; set; }
        public decimal Monto { get; set; }
        public decimal MontoNacional { get; set; }
        public Int64 objEntidadID {get;set;}
        public Int64 objColectorID { get; set; }
        /// <summary>
        /// TasaCambio is stored beside Monto and MontoNacional but never applied here. Keeping the
        /// three consistent is up to the caller.
        /// </summary>
        public decimal TasaCambio { get; set; }
        private String imagen;
        public String Imagen
        {
            get { return this.imagen; }
            set { this.imagen = value; }
        }
    }
}
