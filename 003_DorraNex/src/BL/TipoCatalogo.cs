namespace DorraNex.BL
{
    public enum TipoCatalogo
    {
        Parametros = 0,
        Basico = 1,
        Cliente = 2,
        Productos = 3,
        Promociones = 4,
        Imagenes = 5,
        Todos = 6
    }
}
