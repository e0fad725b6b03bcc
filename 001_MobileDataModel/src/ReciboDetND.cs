/*
 * Reuses ReciboDetNDDTO unchanged as the element type of ReciboColector.DetalleNotasDebito.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class ReciboDetND : ReciboDetNDDTO{
    }
}
