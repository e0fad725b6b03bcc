/*
 * State of a receipt: row Id, the state's id, and its code and description.
 */
namespace MobileDataModel.DTO
{
    public class ReciboEstadoDTO
    {
        public long Id { get; set; }

        public long objEstadoID { get; set; }

        public string CodEstado { get; set; }

        public string DescEstado { get; set; }
    }
}
