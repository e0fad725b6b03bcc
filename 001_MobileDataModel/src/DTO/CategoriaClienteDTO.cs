/*
 * Pairs an Int64 Id with a string Codigo through two unchecked auto-properties.
 */
using System;

namespace MobileDataModel.DTO
{
    public class CategoriaClienteDTO
    {
        public Int64 Id { get; set; }
        public String Codigo { get; set; }
    }

}
