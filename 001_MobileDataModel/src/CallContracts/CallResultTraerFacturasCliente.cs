/*
 * Call result bringing back a list of Factura alongside the inherited status fields.
 */
using System.Collections.Generic;

namespace MobileDataModel.CallContracts
{
    public class CallResultTraerFacturasCliente : CallResultBase
    {
        public List<Factura> Facturas { get; set; }
    }
}
