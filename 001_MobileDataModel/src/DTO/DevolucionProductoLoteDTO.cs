/*
 * Holds one lot entry of a returned product line as pass-through properties, linked to its line
 * only by an int id.
 */
using System;

namespace MobileDataModel.DTO
{
    public class DevolucionProductoLoteDTO
    {
        /// <summary>
        /// DevolucionProductoDtoId is the only link to a product line. It is a plain int that
        /// starts at 0.
        /// </summary>
        public int DevolucionProductoDtoId { get; set; }
        private Int64 id;
        private Int64 objLoteID;
        private String numeroLote;
        /// <summary>
        /// fechaVencimiento is Int32, not Int64 like most dates in these DTOs, and is stored
        /// unconverted.
        /// </summary>
        private Int32 fechaVencimiento;
        /// <summary>
        /// cantidadDevuelta and cantidadDespachada are independent Int32 values. Any pair is
        /// accepted.
        /// </summary>
        private Int32 cantidadDevuelta;
        private Boolean fueraPolitica;
        private Int32 cantidadDespachada;
        /// <summary>
        /// deleted only flags the entry, and callers decide whether to skip it.
        /// </summary>
        private Boolean deleted;

        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }
        public Int64 ObjLoteID
        {
            get { return objLoteID; }
            set { objLoteID = value; }
        }
        public String NumeroLote
        {
            get { return numeroLote; }
            set { numeroLote = value; }
        }
        public Int32 FechaVencimiento
        {
            get { return fechaVencimiento; }
            set { fechaVencimiento = value; }
        }
        public Int32 CantidadDevuelta
        {
            get { return cantidadDevuelta; }
            set { cantidadDevuelta = value; }
        }
        public Boolean FueraPolitica
        {
            get { return fueraPolitica; }
            set { fueraPolitica = value; }
        }
        public Int32 CantidadDespachada
        {
            get { return cantidadDespachada; }
            set { cantidadDespachada = value; }
        }
        public Boolean Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

    }
}
