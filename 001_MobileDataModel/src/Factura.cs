/*
 * Extends FacturaDTO with a NombreSucursal auto-property and two child arrays holding
 * PromocionCobro and MontoProveedor entries. The arrays are returned by reference and stay null
 * until set.
 */
using MobileDataModel.DTO;

namespace MobileDataModel {
    public class Factura : FacturaDTO{

        public string NombreSucursal { get; set; }
        
        private PromocionCobro[] detallePromocionCobro;
        private MontoProveedor[] detalleMontoProveedor;

        public PromocionCobro[] DetallePromocionCobro
        {
            get { return detallePromocionCobro; }
            set { detallePromocionCobro = value; }
        }

        public MontoProveedor[] DetalleMontoProveedor
        {
            get { return detalleMontoProveedor; }
            set { detalleMontoProveedor = value; }
        }
    }
}
