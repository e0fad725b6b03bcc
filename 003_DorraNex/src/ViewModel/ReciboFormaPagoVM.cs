/*
 * Wraps a receipt payment-method detail row for binding in screens.
 */
using DorraNex.Database;
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class ReciboFormaPagoVM : ViewModelBase
    {
        public SccReciboDetFormaPago FP { get; set; }
    }
}
