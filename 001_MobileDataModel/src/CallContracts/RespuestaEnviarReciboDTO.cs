/*
 * Reply to sending a receipt: its Id, the new state's id, code and description, and a
 * NumeroCentral number.
 */
namespace MobileDataModel.CallContracts
{
    public class RespuestaEnviarReciboDTO
    {

        /// <summary>
        /// These four backing fields are read and written only through their matching properties,
        /// with no checks or conversions, so they behave like auto-properties.
        /// </summary>
        private long idNuevoEstado;
        private string codNuevoEstado;
        private string descNuevoEstado;
        private int numeroCentral;

        public long Id { get; set; }

        public long IdNuevoEstado
        {
            get { return idNuevoEstado; }
            set { idNuevoEstado = value; }
        }

        public string CodNuevoEstado
        {
            get { return codNuevoEstado; }
            set { codNuevoEstado = value; }
        }

        public string DescNuevoEstado
        {
            get { return descNuevoEstado; }
            set { descNuevoEstado = value; }
        }

        public int NumeroCentral
        {
            get { return numeroCentral; }
            set { numeroCentral = value; }
        }

    }
}
