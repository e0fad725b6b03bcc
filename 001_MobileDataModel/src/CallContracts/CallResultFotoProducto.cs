/*
 * Call result carrying a list of ProductoImagenDTO alongside the inherited Ok, IsUnexpectedError
 * and Message status fields.
 */
using MobileDataModel.DTO;
using System.Collections.Generic;

namespace MobileDataModel.CallContracts
{
    public class CallResultFotoProducto : CallResultBase
    {

        public List<ProductoImagenDTO> Lista { get; set; }

    }
}
