/*
 * Holds one product line of a return: product and provider ids, quantities, price, tax, discount
 * and totals, plus deletion and lot flags. Its fields are exposed through pass-through properties,
 * and no amount or quantity is computed here. New instances read 0, false or null.
 */
using System;

namespace MobileDataModel.DTO
{
    public class DevolucionProductoDTO
    {
        /// <summary>
        /// DevolucionDtoId is an int auto-property with the same name and type as the one in
        /// DevolucionDTO. This class holds only that number, not a reference to the header object.
        /// </summary>
        public int DevolucionDtoId { get; set; }
        private Int64 id;
        private Int64 objProductoID;
        private String nombreProducto;
        /// <summary>
        /// The quantities are Int32 and unrelated in code, so any values, including negatives or a
        /// return larger than the ordered amount, are stored as given.
        /// </summary>
        private Int32 cantidadDevolver;
        private Int32 bonificacion;
        private Int32 bonificacionVen;
        /// <summary>
        /// Subtotal is not precio times cantidadDevolver. With Precio 2.50 and CantidadDevolver 4,
        /// Subtotal stays 0 until a caller sets 10.00.
        /// </summary>
        private decimal precio;
        private decimal subtotal;
        /// <summary>
        /// porcImpuesto is stored beside impuesto, but impuesto is never derived from it or from
        /// subtotal.
        /// </summary>
        private decimal porcImpuesto;
        private decimal impuesto;
        private decimal total;
        private decimal totalVen;
        private decimal montoBonif;
        private decimal montoBonifVen;
        private decimal impuestoVen;
        private Int32 cantidadOrdenada;
        private Int32 cantidadBonificada;
        private Int32 cantidadPromocionada;
        private decimal descuento;
        /// <summary>
        /// totalProducto is an Int32 count, while total is a decimal amount. They are separate
        /// values.
        /// </summary>
        private Int32 totalProducto;
        /// <summary>
        /// gravable is only a stored flag and has no effect on impuesto within this class.
        /// </summary>
        private Boolean gravable;
        /// <summary>
        /// deleted marks the line without removing anything. Callers must check it to skip such
        /// lines.
        /// </summary>
        private Boolean deleted;
        /// <summary>
        /// LoteRequerido is an auto-property placed among the fields and starts false.
        /// </summary>
        public bool LoteRequerido { get; set; }
        private Int64 objProveedorID;

        public Int64 Id
        {
            get { return id; }
            set { id = value; }
        }
        public Int64 ObjProductoID
        {
            get { return objProductoID; }
            set { objProductoID = value; }
        }
        public String NombreProducto
        {
            get { return nombreProducto; }
            set { nombreProducto = value; }
        }
        public Int32 CantidadDevolver
        {
            get { return cantidadDevolver; }
            set { cantidadDevolver = value; }
        }
        public Int32 Bonificacion
        {
            get { return bonificacion; }
            set { bonificacion = value; }
        }
        public Int32 BonificacionVen
        {
            get { return bonificacionVen; }
            set { bonificacionVen = value; }
        }
        public decimal Precio
        {
            get { return precio; }
            set { precio = value; }
        }
        public decimal Subtotal
        {
            get { return subtotal; }
            set { subtotal = value; }
        }
        public decimal PorcImpuesto
        {
            get { return porcImpuesto; }
            set { porcImpuesto = value; }
        }
        public decimal Impuesto
        {
            get { return impuesto; }
            set { impuesto = value; }
        }
        public decimal Total
        {
            get { return total; }
            set { total = value; }
        }
        public decimal TotalVen
        {
            get { return totalVen; }
            set { totalVen = value; }
        }
        public decimal MontoBonif
        {
            get { return montoBonif; }
            set { montoBonif = value; }
        }
        public decimal MontoBonifVen
        {
            get { return montoBonifVen; }
            set { montoBonifVen = value; }
        }
        public decimal ImpuestoVen
        {
            get { return impuestoVen; }
            set { impuestoVen = value; }
        }
        public Int32 CantidadOrdenada
        {
            get { return cantidadOrdenada; }
            set { cantidadOrdenada = value; }
        }
        public Int32 CantidadBonificada
        {
            get { return cantidadBonificada; }
            set { cantidadBonificada = value; }
        }
        public Int32 CantidadPromocionada
        {
            get { return cantidadPromocionada; }
            set { cantidadPromocionada = value; }
        }
        public decimal Descuento
        {
            get { return descuento; }
            set { descuento = value; }
        }
        public Int32 TotalProducto
        {
            get { return totalProducto; }
            set { totalProducto = value; }
        }
        public Boolean Gravable
        {
            get { return gravable; }
            set { gravable = value; }
        }
        public Boolean Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        /// <summary>
        /// ObjProveedorID is declared after the other properties. It stores the Int64 it is given
        /// and defaults to 0.
        /// </summary>
        public Int64 ObjProveedorID
        {
            get { return objProveedorID; }
            set { objProveedorID = value; }
        }
    }
}
