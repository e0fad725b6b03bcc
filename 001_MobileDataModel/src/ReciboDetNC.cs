/*
 * Reuses ReciboDetNCDTO unchanged as the element type of ReciboColector.DetalleNotasCredito.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class ReciboDetNC : ReciboDetNCDTO{
    }
}
