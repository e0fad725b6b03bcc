/*
 * Receipt request sending credentials, header, invoices, debit notes, credit notes and payment
 * forms, each section as one string.
 */
namespace MobileDataModel.CallContracts
{
    public class ReciboRequestData
    {

        public string Credenciales { get; set; }
        public string Encabezado { get; set; }
        public string Facturas { get; set; }
        public string NotasDebito { get; set; }
        public string NotasCredito { get; set; }
        public string FormasPago { get; set; }

    }
}
