/*
 * Adds one settable NombreSucursal string, null until assigned, to all members inherited from
 * CCNotaDebitoDTO.
 */
using MobileDataModel.DTO;

namespace MobileDataModel {
    public class CCNotaDebito : CCNotaDebitoDTO
    {
        private string nombreSucursal;

        public string NombreSucursal
        {
            get { return nombreSucursal; }
            set { nombreSucursal = value; }
        }
    }
}
