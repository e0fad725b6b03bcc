/*
 * Holds one client note as auto-properties only. Fecha is a DateTime that defaults to
 * DateTime.MinValue, while the other members start null or 0.
 */
using System;
using MobileDataModel;

namespace MobileDataModel.DTO
{
    public class NotaClienteDTO
    {
        public Int64 objSucursalID { get; set; }
        public DateTime Fecha { get; set; }
        public String RegistradaPor { get; set; }
        public String DescConcepto { get; set; }
        public string Nota { get; set; }
    }
}
