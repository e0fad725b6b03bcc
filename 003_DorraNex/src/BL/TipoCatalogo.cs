namespace DorraNex.BL
{
    public enum TipoCatalogo
    {
        Params = 0,
        Basicos = 1,
        Clientes = 2,
        Productos = 3,
        Promociones = 4,
        Imagenes = 5,
        Todos = 6
    }
}
