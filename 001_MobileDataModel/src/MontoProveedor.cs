/*
 * Reuses FacturaMontoProveedorDTO unchanged as the element type of Factura.DetalleMontoProveedor.
 */
using MobileDataModel.DTO;

namespace MobileDataModel {
    public class MontoProveedor : FacturaMontoProveedorDTO{
    }
}
