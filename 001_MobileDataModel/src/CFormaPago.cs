/*
 * Describes one payment line with a payment-method code and description, a currency code and
 * description, and two decimal amounts. All properties are plain field accessors.
 */
namespace MobileDataModel {
    public class CFormaPago {

        private string codFormaPago;
        private string descFormaPago;
        private string codMoneda;
        private string descMoneda;
        private decimal monto;
        /// <summary>
        /// Monto and MontoNacional are independent fields. This class applies no exchange rate, so
        /// setting Monto to 100 leaves MontoNacional unchanged.
        /// </summary>
        private decimal montoNacional;

        public string CodFormaPago {
            get { return codFormaPago; }
            set { codFormaPago = value; }
        }

        public string DescFormaPago {
            get { return descFormaPago; }
            set { descFormaPago = value; }
        }

        public decimal MontoNacional {
            get { return montoNacional; }
            set { montoNacional = value; }
        }

        public string CodMoneda {
            get { return codMoneda; }
            set { codMoneda = value; }
        }

        public string DescMoneda {
            get { return descMoneda; }
            set { descMoneda = value; }
        }

        public decimal Monto {
            get { return monto; }
            set { monto = value; }
        }
    }
}
