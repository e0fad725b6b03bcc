/*
 * Holds one customer-branch record: ids, names, credit figures, terms, pricing and discount text,
 * contact details, and an array of CNota entries. Every property only reads or writes its private
 * field, with no checks and no derived values. Unset numbers stay 0, and unset strings and the
 * Notas array stay null.
 */
namespace MobileDataModel {
    public class CCCliente {

        private long idCliente;
        private long idSucursal;
        private string nombreCliente;
        private string nombreSucursal;
        private bool creditoCentralizado;
        private decimal limiteCredito;
        private decimal saldoActual;
        /// <summary>
        /// Disponible is stored on its own and never computed here. Setting LimiteCredito to 1000
        /// and SaldoActual to 400 leaves Disponible at whatever was last assigned, not 600, so the
        /// code that fills this object must keep the three consistent.
        /// </summary>
        private decimal disponible;
        /// <summary>
        /// PlazoCredito and PlazoDescuento accept any int, including negatives; no range is
        /// enforced.
        /// </summary>
        private int plazoCredito;
        private int plazoDescuento;
        private decimal montoMinimoAbono;
        /// <summary>
        /// PrecioVenta and Descuentos are kept as plain text, and this class interprets nothing
        /// inside them.
        /// </summary>
        private string precioVenta;
        private string descuentos;
        private CNota[] notas;
        private string direccionSucursal;
        private string tipo;
        private string categoria;
        private string telefono;

        /// <summary>
        /// The getter hands out the stored array itself, so changing an element through it also
        /// changes this object's notes.
        /// </summary>
        public CNota[] Notas
        {
            get { return notas; }
            set { notas = value; }
        }

        public long IdCliente {
            get { return idCliente; }
            set { idCliente = value; }
        }

        public long IdSucursal {
            get { return idSucursal; }
            set { idSucursal = value; }
        }

        public string NombreCliente {
            get { return nombreCliente; }
            set { nombreCliente = value; }
        }

        public string NombreSucursal {
            get { return nombreSucursal; }
            set { nombreSucursal = value; }
        }

        public bool CreditoCentralizado {
            get { return creditoCentralizado; }
            set { creditoCentralizado = value; }
        }

        public decimal LimiteCredito {
            get { return limiteCredito; }
            set { limiteCredito = value; }
        }

        public decimal SaldoActual {
            get { return saldoActual; }
            set { saldoActual = value; }
        }

        public decimal Disponible {
            get { return disponible; }
            set { disponible = value; }
        }

        public int PlazoCredito {
            get { return plazoCredito; }
            set { plazoCredito = value; }
        }

        public string PrecioVenta {
            get { return precioVenta; }
            set { precioVenta = value; }
        }

        public string Descuentos {
            get { return descuentos; }
            set { descuentos = value; }
        }

        public string DireccionSucursal {
            get { return direccionSucursal; }
            set { direccionSucursal = value; }
        }

        public string Tipo {
            get { return tipo; }
            set { tipo = value; }
        }

        public string Categoria {
            get { return categoria; }
            set { categoria = value; }
        }

        public string Telefono {
            get { return telefono; }
            set { telefono = value; }
        }

        public int PlazoDescuento {
            get { return plazoDescuento; }
            set { plazoDescuento = value; }
        }

        public decimal MontoMinimoAbono {
            get { return montoMinimoAbono; }
            set { montoMinimoAbono = value; }
        }
    }
}
