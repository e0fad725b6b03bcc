/*
 * Holds one document line of a receipt: its type and number, an EsAbono value kept as a string,
 * and decimal amounts for the applied value, totals, discount, retention, other, interest and
 * balance. All properties are plain accessors.
 */
namespace MobileDataModel {
    public class CReciboColDocumento {
        private string tipoDoc;

        private string numeroDoc;
        /// <summary>
        /// EsAbono is a string, not a bool, and this class does not restrict which values it takes.
        /// </summary>
        private string esAbono;

        private decimal montoAplicado;
        private decimal montoTotal;

        private decimal montoDoc;
        private decimal descuentoDoc;
        private decimal retencionDoc;
        private decimal otro;
        private decimal montoInteres;
        private decimal totalDoc;
        /// <summary>
        /// SaldoDoc and TotalDoc are stored, not derived. Nothing here computes TotalDoc from
        /// MontoDoc, MontoInteres, DescuentoDoc, RetencionDoc and Otro, or SaldoDoc from
        /// MontoAplicado, so each must be assigned explicitly.
        /// </summary>
        private decimal saldoDoc;

        public string TipoDoc {
            get { return tipoDoc; }
            set { tipoDoc = value; }
        }

        public string NumeroDoc {
            get { return numeroDoc; }
            set { numeroDoc = value; }
        }

        public string EsAbono {
            get { return esAbono; }
            set { esAbono = value; }
        }

        public decimal MontoAplicado {
            get { return montoAplicado; }
            set { montoAplicado = value; }
        }

        public decimal MontoTotal {
            get { return montoTotal; }
            set { montoTotal = value; }
        }

        public decimal MontoDoc {
            get { return montoDoc; }
            set { montoDoc = value; }
        }

        public decimal DescuentoDoc {
            get { return descuentoDoc; }
            set { descuentoDoc = value; }
        }

        public decimal RetencionDoc {
            get { return retencionDoc; }
            set { retencionDoc = value; }
        }

        public decimal Otro {
            get { return otro; }
            set { otro = value; }
        }

        public decimal MontoInteres {
            get { return montoInteres; }
            set { montoInteres = value; }
        }

        public decimal TotalDoc {
            get { return totalDoc; }
            set { totalDoc = value; }
        }

        public decimal SaldoDoc {
            get { return saldoDoc; }
            set { saldoDoc = value; }
        }
    }
}
