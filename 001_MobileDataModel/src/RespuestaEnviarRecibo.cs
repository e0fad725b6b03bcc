/*
 * Holds a long Id, an int NumeroCentral and a ValorCatalogo NuevoEstado. The numbers default to 0,
 * and NuevoEstado stays null until set.
 */
using MobileDataModel.DTO;

namespace MobileDataModel {
    public class RespuestaEnviarRecibo {

        public long Id {
            get;
            set;
        }

        private ValorCatalogo nuevoEstado;

        public ValorCatalogo NuevoEstado
        {
            get { return nuevoEstado; }
            set { nuevoEstado = value; }
        }
        public int NumeroCentral{
            get;
            set;
        }
    }
}
