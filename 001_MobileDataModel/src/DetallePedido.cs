/*
 * Reuses PedidoDetalleDTO unchanged as the line type of Pedido.Detalles.
 */
using MobileDataModel.DTO;
using System.Xml.Serialization;

namespace MobileDataModel{
    public class DetallePedido : PedidoDetalleDTO{

    }
}
