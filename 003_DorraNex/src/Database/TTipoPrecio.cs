/*
 * Subclass of TipoPrecio below, inheriting its Id, Codigo and Descripcion.
 */
namespace DorraNex.Database
{
    public class TTipoPrecio : TipoPrecio
    {
        
    }
}
