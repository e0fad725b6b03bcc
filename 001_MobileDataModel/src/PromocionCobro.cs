/*
 * Reuses FacturaPromocionCobroDTO unchanged as the element type of Factura.DetallePromocionCobro.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class PromocionCobro : FacturaPromocionCobroDTO{
    }
}
