/*
 * Reuses DevolucionProductoLoteDTO unchanged as the innermost level of a Devolucion.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class DevolucionProductoLote : DevolucionProductoLoteDTO{
    }
}
