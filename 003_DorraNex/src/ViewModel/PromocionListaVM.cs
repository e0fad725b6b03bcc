/*
 * Holds the promotions that apply to an order, for display. Cargar takes the order's
 * PromocionesAplicables list as given and raises a change notification through the Promociones
 * setter.
 */
using System.Collections.Generic;
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class PromocionListaVM : ViewModelBase
    {
        public List<PromocionDTO> _promociones;
        public List<PromocionDTO> Promociones
        {
            get
            {
                return _promociones;
            }
            set
            {
                this._promociones = value;
                OnPropertyChanged("Promociones");
            }
        }

        public void Cargar(PedidoVM pedido)
        {
            this.Promociones = pedido.PromocionesAplicables;
        }


    }
}
