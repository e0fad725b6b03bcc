/*
 * Holds a credit note for binding and adds nothing beyond that property.
 */
using MobileDataModel.DTO;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.Utils;

namespace DorraNex.ViewModel
{
    public class NotaCreditoVM : ViewModelBase
    {
        public CCNotaCreditoDTO NC
        {
            get;
            set;
        }
    }
}
