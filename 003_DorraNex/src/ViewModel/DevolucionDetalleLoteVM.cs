/*
 * Wraps one returned-product lot row for a return's detail view.
 */
using MobileDataModel;
using DorraNex.Database;

namespace DorraNex.ViewModel
{
    public class DevolucionDetalleLoteVM : ViewModelBase
    {
        public SivDevolucionProductoLote Lote { get; set; }
    }
}
