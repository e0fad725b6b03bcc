/*
 * Holds a full receipt: header fields, a text Fecha and Notas, a customer string, a set of decimal
 * totals, and two child arrays, Documentos of CReciboColDocumento and Pagos of CFormaPago.
 * Properties only store and return their fields, and none is computed.
 */
namespace MobileDataModel {
    public class CReciboCol {

        private long id;
        private string numero;
        private string fecha;
        private string notas;
        /// <summary>
        /// TotalRecibo is independent of the other totals and of the Pagos amounts, because this
        /// class never sums them. A caller that changes Pagos or the totals must update it too.
        /// </summary>
        private decimal totalRecibo;
        private string cliente;
        private decimal totalFacturas;
        private decimal totalND;
        private decimal totalInteres;
        /// <summary>
        /// SubTotal is likewise only stored. With TotalFacturas 300, TotalND 20 and TotalInteres 5,
        /// this class does not set it to 325.
        /// </summary>
        private decimal subTotal;
        private decimal totalDesc;
        private decimal totalRetenido;
        private decimal totalOtrasDed;
        private decimal totalNC;

        /// <summary>
        /// Both arrays are returned by reference and default to null, so code that loops over them
        /// needs a null check when the receipt was built without documents or payments.
        /// </summary>
        private CReciboColDocumento[] documentos;
        private CFormaPago[] pagos;

        public CFormaPago[] Pagos
        {
            get { return pagos; }
            set { pagos = value; }
        }

        public CReciboColDocumento[] Documentos
        {
            get { return documentos; }
            set { documentos = value; }
        }

        public long Id {
            get { return id; }
            set { id = value; }
        }

        public string Numero {
            get { return numero; }
            set { numero = value; }
        }

        public string Fecha {
            get { return fecha; }
            set { fecha = value; }
        }

        public string Notas {
            get { return notas; }
            set { notas = value; }
        }

        public decimal TotalRecibo {
            get { return totalRecibo; }
            set { totalRecibo = value; }
        }

        public string Cliente {
            get { return cliente; }
            set { cliente = value; }
        }

        public decimal TotalFacturas {
            get { return totalFacturas; }
            set { totalFacturas = value; }
        }

        public decimal TotalND {
            get { return totalND; }
            set { totalND = value; }
        }

        public decimal TotalInteres {
            get { return totalInteres; }
            set { totalInteres = value; }
        }

        public decimal SubTotal {
            get { return subTotal; }
            set { subTotal = value; }
        }

        public decimal TotalDesc {
            get { return totalDesc; }
            set { totalDesc = value; }
        }

        public decimal TotalRetenido {
            get { return totalRetenido; }
            set { totalRetenido = value; }
        }

        public decimal TotalOtrasDed {
            get { return totalOtrasDed; }
            set { totalOtrasDed = value; }
        }

        public decimal TotalNC {
            get { return totalNC; }
            set { totalNC = value; }
        }
    }
}
