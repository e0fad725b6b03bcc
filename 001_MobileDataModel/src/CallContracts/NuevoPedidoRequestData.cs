/*
 * Order request split into string parts: credentials, header, lines, promotions and promotion
 * details, with no base class or status fields.
 */
namespace MobileDataModel.CallContracts
{
    public class NuevoPedidoRequestData
    {
        public string Credenciales { get; set; }

        public string EncabezadoPedido  { get; set; }

        public string DetallesPedido  { get; set; }

        public string Promociones { get; set; }

        public string DetallesPromociones { get; set; }
    }
}
