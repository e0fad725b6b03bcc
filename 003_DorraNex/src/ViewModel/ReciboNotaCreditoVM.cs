/*
 * Exposes one settable SccReciboDetNC record on a ViewModelBase subclass with an empty
 * constructor.
 */
using DorraNex.Database;

namespace DorraNex.ViewModel
{
    public class ReciboNotaCreditoVM : ViewModelBase
    {
        public SccReciboDetNC NC { get; set; }
        public ReciboNotaCreditoVM()
            : base()
        {
        }
    }
}
