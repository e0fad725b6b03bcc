/*
 * Call result returning a list of CDetalleFactura rows besides the inherited status fields.
 */
using System.Collections.Generic;

namespace MobileDataModel.CallContracts
{
    public class CallResultGetDetalleFactura : CallResultBase
    {
        public List<CDetalleFactura> Detalles { get; set; }
    }
}
