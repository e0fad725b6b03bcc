/*
 * Pairs an order promotion row with its list of detail rows.
 */
using DorraNex.Database;
using DorraNex.Utils;
using System.Collections.Generic;

namespace DorraNex.ViewModel
{
    public class PedidoPromocionVM : ViewModelBase
    {
        public SfaPedidoPromocion PedidoPromocion
        {
            get;
            set;
        }

        public List<SfaPedidoPromocionDetalle> DetallesPromo
        {
            get;
            set;
        }

        public PedidoPromocionVM()
        {
            // Starts with an empty list so callers can add details without a null check.
            DetallesPromo = new List<SfaPedidoPromocionDetalle>();
        }
    }
}
