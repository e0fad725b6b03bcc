/*
 * Subclass of CategoriaProducto that declares no members of its own.
 */
namespace DorraNex.Database
{
    public class TCategoriaProducto : CategoriaProducto
    {

    }
}
