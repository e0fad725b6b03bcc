/*
 * Client type record holding only a numeric Id and a Nombre.
 */
namespace MobileDataModel.DTO
{
    public class TipoClienteDTO
    {
        public long Id { get; set; }

        public string Nombre { get; set; }
    }
}
