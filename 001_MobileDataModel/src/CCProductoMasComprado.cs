namespace MobileDataModel {
    /// <summary>
    /// One row in a client's most bought products.
    /// </summary>
    public class CCProductoMasComprado {

        /// <summary>
        /// Cantidad is decimal, so fractional quantities are kept as given.
        /// </summary>
        private string codigo;
        private string nombre;
        private decimal cantidad;

        public string Codigo {
            get { return codigo; }
            set { codigo = value; }
        }

        public string Nombre {
            get { return nombre; }
            set { nombre = value; }
        }

        public decimal Cantidad {
            get { return cantidad; }
            set { cantidad = value; }
        }
    }
}
