/*
 * Extends DevolucionProductoDTO with a DevolucionProductoLote array, completing the Devolucion to
 * product to lot nesting.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class DevolucionProducto : DevolucionProductoDTO{
        private DevolucionProductoLote[] productoLotes;
        public DevolucionProductoLote[] ProductoLotes
        {
            get { return productoLotes; }
            set { productoLotes = value; }
        }
    }
}
