/*
 * Adds one settable NombreSucursal string, null until assigned, to everything inherited from
 * CCNotaCreditoDTO.
 */
using MobileDataModel.DTO;

namespace MobileDataModel {
   public class CCNotaCredito : CCNotaCreditoDTO {

      private string nombreSucursal;

      public string NombreSucursal
      {
          get { return nombreSucursal; }
          set { nombreSucursal = value; }
      }
   }
}
