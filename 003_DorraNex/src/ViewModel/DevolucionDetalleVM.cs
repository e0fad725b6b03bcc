/*
 * Pairs one returned-product detail row with its lot view models; DevolucionListadoVM deletes the
 * lots before the detail when removing a return.
 */
using System.Collections.Generic;
using MobileDataModel;
using DorraNex.Database;

namespace DorraNex.ViewModel
{
    public class DevolucionDetalleVM : ViewModelBase
    {
        public DevolucionDetalleVM()
        {
            Lotes = new List<DevolucionDetalleLoteVM>();
        }

        public SivDevolucionProducto Detalle { get; set; }
        public List<DevolucionDetalleLoteVM> Lotes { get; set; }
    }
}
