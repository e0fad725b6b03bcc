/*
 * Reuses ReciboDetFacturaDTO unchanged as the element type of ReciboColector.DetalleFacturas.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class ReciboDetFactura : ReciboDetFacturaDTO{
    }
}
