/*
 * Deposit request holding credentials and a header as strings, with no base class.
 */
namespace MobileDataModel.CallContracts
{
    public class NuevoDepositoRequestData
    {

        public string Credenciales { get; set; }

        public string EncabezadoDeposito { get; set; }

    }
}
