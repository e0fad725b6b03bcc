/*
 * Pairs a stored price row with its price-type description for display.
 */
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class ProductoPrecioVM: ViewModelBase
    {
        public ProductoPrecioDTO ProductoPrecio { get; set; }
        public string TipoPrecio { get; set; }
    }
}
