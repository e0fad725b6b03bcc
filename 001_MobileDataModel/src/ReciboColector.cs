/*
 * Extends ReciboColectorDTO with four detail arrays, DetalleFacturas, DetalleNotasDebito,
 * DetalleNotasCredito and DetalleFormasPago, each typed by its own ReciboDet class.
 * EnviarReciboRequestData carries this object. The arrays are shared by reference and stay null
 * until assigned.
 */
using MobileDataModel.DTO;

namespace MobileDataModel {
    public class ReciboColector : ReciboColectorDTO{
        private ReciboDetFactura[] detalleFacturas;
        private ReciboDetND[] detalleNotasDebito;
        private ReciboDetNC[] detalleNotasCredito;
        private ReciboDetFormaPago[] detalleFormasPago;

        public ReciboDetFactura[] DetalleFacturas{
            get { return detalleFacturas; }
            set { detalleFacturas = value; }
        }

        public ReciboDetND[] DetalleNotasDebito {
            get { return detalleNotasDebito; }
            set { detalleNotasDebito = value; }
        }

        public ReciboDetNC[] DetalleNotasCredito {
            get { return detalleNotasCredito; }
            set { detalleNotasCredito = value; }
        }

        public ReciboDetFormaPago[] DetalleFormasPago {
            get { return detalleFormasPago; }
            set { detalleFormasPago = value; }
        }
    }
}
