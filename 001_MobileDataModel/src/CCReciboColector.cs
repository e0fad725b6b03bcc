/*
 * Holds a summary row for one receipt: id, branch name, state and number, an int Fecha, and a set
 * of decimal totals ending in NetoRecibo. Each property is a plain get/set over its private field,
 * with no validation.
 */
namespace MobileDataModel {
    public class CCReciboColector {

        private long id;
        private string nombreSucursal;
        private string estado;
        private string numero;
        /// <summary>
        /// Fecha is an int, unlike the string Fecha of CReciboCol, so any date encoding is up to
        /// the code that fills it; unset, it reads 0.
        /// </summary>
        private int fecha;
        private decimal totalFacturas;
        private decimal totalND;
        private decimal totalIntereses;
        private decimal totalNC;
        private decimal totalDescPP;
        private decimal totalDescOca;
        private decimal totalDescProm;
        private decimal totalRetenido;
        private decimal totalOtro;
        /// <summary>
        /// NetoRecibo is not derived from the totals above, because nothing here adds or subtracts
        /// them. With TotalFacturas 500 and TotalNC 50 it still holds only what was assigned, 0 by
        /// default, so whoever changes a total must also set NetoRecibo.
        /// </summary>
        private decimal netoRecibo;

        public string NombreSucursal {
            get { return nombreSucursal; }
            set { nombreSucursal = value; }
        }

        public string Estado {
            get { return estado; }
            set { estado = value; }
        }

        public string Numero {
            get { return numero; }
            set { numero = value; }
        }

        public int Fecha {
            get { return fecha; }
            set { fecha = value; }
        }

        public decimal TotalFacturas {
            get { return totalFacturas; }
            set { totalFacturas = value; }
        }

        public decimal TotalND {
            get { return totalND; }
            set { totalND = value; }
        }

        public decimal TotalIntereses {
            get { return totalIntereses; }
            set { totalIntereses = value; }
        }

        public decimal TotalNC {
            get { return totalNC; }
            set { totalNC = value; }
        }

        public decimal TotalDescPP {
            get { return totalDescPP; }
            set { totalDescPP = value; }
        }

        public decimal TotalDescOca {
            get { return totalDescOca; }
            set { totalDescOca = value; }
        }

        public decimal TotalDescProm {
            get { return totalDescProm; }
            set { totalDescProm = value; }
        }

        public decimal TotalRetenido {
            get { return totalRetenido; }
            set { totalRetenido = value; }
        }

        public decimal TotalOtro {
            get { return totalOtro; }
            set { totalOtro = value; }
        }

        public decimal NetoRecibo {
            get { return netoRecibo; }
            set { netoRecibo = value; }
        }

        public long Id {
            get { return id; }
            set { id = value; }
        }
    }
}
