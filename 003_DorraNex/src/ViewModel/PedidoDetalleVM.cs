/*
 * Exposes an order line for editing in a view. Each setter writes straight into the wrapped
 * Detalle row and then raises a change notification, so the view and the row stay in step. Detalle
 * must be set before any other property is read or written. Setting one amount neither recomputes
 * nor notifies the others, so Total does not change after Precio or Cantidad is set.
 */
using DorraNex.Database;
using DorraNex.Utils;
using System;
using MobileDataModel.DTO;
using DorraNex.BL;

namespace DorraNex.ViewModel
{
    public class PedidoDetalleVM : ViewModelBase
    {        
        public SfaPedidoDetalle Detalle
        {
            get;
            set;
        }

        public string NombreProducto
        {
            get
            {
                // The getter joins code and name, e.g. "A12 - Arroz", but the setter stores only
                // the name, so reading back after a set shows the code prefix again.
                return String.Format("{0} - {1}", Detalle.CodProducto, Detalle.NombreProducto);
            }
            set
            {
                Detalle.NombreProducto = value;
                OnPropertyChanged();
            }
        }

        public int Cantidad
        {
            get
            {
                return this.Detalle.CantidadOrdenada;
            }
            set
            {
                this.Detalle.CantidadOrdenada = value;
                OnPropertyChanged();
            }
        }

        public int Bonificacion
        {
            get
            {
                // Maps to the edited bonus field CantidadBonificadaEditada of the row.
                return this.Detalle.CantidadBonificadaEditada;
            }
            set
            {
                this.Detalle.CantidadBonificadaEditada = value;
                OnPropertyChanged();
            }
        }

        public int Promocion
        {
            get
            {
                return this.Detalle.CantidadPromocion;
            }
            set
            {
                this.Detalle.CantidadPromocion = value;
                OnPropertyChanged();
            }
        }

        public decimal Precio
        {
            get
            {
                // Maps to the edited price field MontoPrecioEditado in the same way.
                return this.Detalle.MontoPrecioEditado;
            }
            set
            {
                this.Detalle.MontoPrecioEditado = value;
                OnPropertyChanged();
            }
        }

        public decimal Impuesto
        {
            get
            {
                return this.Detalle.Impuesto;
            }
            set
            {
                this.Detalle.Impuesto = value;
                OnPropertyChanged();
            }
        }

        public decimal Subtotal
        {
            get
            {
                return this.Detalle.Subtotal;
            }
            set
            {
                this.Detalle.Subtotal = value;
                OnPropertyChanged();
            }
        }

        public decimal Descuento
        {
            get
            {
                return this.Detalle.Descuento;
            }
            set
            {
                this.Detalle.Descuento = value;
                OnPropertyChanged();
            }
        }

        public decimal Total
        {
            get
            {
                return this.Detalle.Total;
            }
            set
            {
                // Total is stored exactly as given and is not derived here from Subtotal, Impuesto
                // or Descuento.
                this.Detalle.Total = value;
                OnPropertyChanged();
            }
        }        
    }
}
