/*
 * Wraps a receipt invoice-detail row for binding in receipt screens.
 */
using DorraNex.Database;

namespace DorraNex.ViewModel
{
    public class ReciboFacturaVM : ViewModelBase
    {
        public SccReciboDetFactura Factura { get; set; }
    }
}
