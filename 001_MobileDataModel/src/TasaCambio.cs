/*
 * Holds a currency code, an int Fecha and a decimal Tasa. The class applies the rate to nothing
 * and does not check its sign.
 */
namespace MobileDataModel {
    public class TasaCambio {

        private string codMoneda;
        private int fecha;
        private decimal tasa;

        public string CodMoneda {
            get { return codMoneda; }
            set { codMoneda = value; }
        }

        public int Fecha {
            get { return fecha; }
            set { fecha = value; }
        }

        public decimal Tasa {
            get { return tasa; }
            set { tasa = value; }
        }
    }
}
