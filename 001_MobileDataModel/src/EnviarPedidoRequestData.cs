/*
 * Pairs a Credentials string with one Pedido, both plain auto-properties.
 */
namespace MobileDataModel{
    public class EnviarPedidoRequestData{
        public string Credentials{get;set;}
        public Pedido Pedido { get; set; }
    }
}
