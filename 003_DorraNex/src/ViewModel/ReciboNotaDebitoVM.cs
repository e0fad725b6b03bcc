/*
 * Exposes one settable SccReciboDetND record; construction does nothing beyond the base
 * constructor.
 */
using DorraNex.Database;

namespace DorraNex.ViewModel
{
    public class ReciboNotaDebitoVM : ViewModelBase
    {
        public SccReciboDetND ND { get; set; }
        public ReciboNotaDebitoVM() : base()
        {

        }
    }
}
