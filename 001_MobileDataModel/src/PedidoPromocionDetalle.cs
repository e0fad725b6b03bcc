/*
 * Reuses PedidoPromocionDetalleDTO unchanged as the element type of PedidoPromocion.Detalles.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class PedidoPromocionDetalle : PedidoPromocionDetalleDTO{
    }
}
