/*
 * Call result whose payload is a single Pedido, next to the inherited status fields.
 */
namespace MobileDataModel.CallContracts
{
    public class CallResultPedido : CallResultBase
    {
        public Pedido Pedido { get; set; }
    }
}
