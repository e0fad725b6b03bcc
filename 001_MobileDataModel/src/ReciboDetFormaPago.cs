/*
 * Reuses ReciboDetFormaPagoDTO unchanged as the element type of ReciboColector.DetalleFormasPago.
 */
using MobileDataModel.DTO;

namespace MobileDataModel {
   public class ReciboDetFormaPago : ReciboDetFormaPagoDTO {
   }
}
