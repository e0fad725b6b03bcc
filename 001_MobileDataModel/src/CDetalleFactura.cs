namespace MobileDataModel {
    /// <summary>
    /// One detail line of an invoice.
    /// </summary>
    public class CDetalleFactura {

        /// <summary>
        /// Quantities are whole units while amounts are decimal. Total is stored as given; nothing
        /// here computes it from Precio, Cantidad or Impuesto.
        /// </summary>
        private string nombreProducto;
        private int cantidad;
        private int bonificado;
        private int promocion;
        private decimal precio;
        private decimal impuesto;
        private decimal total;

        public string NombreProducto {
            get { return nombreProducto; }
            set { nombreProducto = value; }
        }

        public int Cantidad {
            get { return cantidad; }
            set { cantidad = value; }
        }

        public int Bonificado {
            get { return bonificado; }
            set { bonificado = value; }
        }

        public int Promocion {
            get { return promocion; }
            set { promocion = value; }
        }

        public decimal Precio {
            get { return precio; }
            set { precio = value; }
        }

        public decimal Impuesto {
            get { return impuesto; }
            set { impuesto = value; }
        }

        public decimal Total {
            get { return total; }
            set { total = value; }
        }
    }
}
