/*
 * Extends DevolucionDTO with an array of DevolucionProducto lines, and each of those lines carries
 * its own lots.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class Devolucion : DevolucionDTO{
        private DevolucionProducto[] productosDevueltos;

        public DevolucionProducto[] ProductosDevueltos
        {
            get { return productosDevueltos; }
            set { productosDevueltos = value; }
        }
    }
}
