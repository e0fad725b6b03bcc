/*
 * Reuses LoteDTO unchanged as the element type of Producto.ListaLotes.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class Lote : LoteDTO{
    }
}
