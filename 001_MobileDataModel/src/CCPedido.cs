namespace MobileDataModel {
    /// <summary>
    /// One row in a client's recent orders.
    /// </summary>
    public class CCPedido {

        /// <summary>
        /// Plain holder filled by callers. Nothing is checked or derived here, so strings start
        /// null and numbers zero. Fecha is kept as an int, not a DateTime.
        /// </summary>
        private string numero;
        private string referencia;
        private string tipo;
        private string tipoPrecio;
        private string estado;
        private string causaEstado;
        private int fecha;
        private decimal total;

        public string Numero {
            get { return numero; }
            set { numero = value; }
        }

        public string Referencia {
            get { return referencia; }
            set { referencia = value; }
        }

        public string Tipo {
            get { return tipo; }
            set { tipo = value; }
        }

        public string TipoPrecio {
            get { return tipoPrecio; }
            set { tipoPrecio = value; }
        }

        public string Estado {
            get { return estado; }
            set { estado = value; }
        }

        public string CausaEstado {
            get { return causaEstado; }
            set { causaEstado = value; }
        }

        public int Fecha {
            get { return fecha; }
            set { fecha = value; }
        }

        public decimal Total {
            get { return total; }
            set { total = value; }
        }
    }
}
