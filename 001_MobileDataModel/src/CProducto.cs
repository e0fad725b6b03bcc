/*
 * Holds a product's descriptive record: a numeric Id, code and names, registration, supplier,
 * category, pharmaceutical form and action, type, specialties, and an array of CNota notes. All
 * properties are plain field accessors, so the strings and Notas stay null until set.
 */
namespace MobileDataModel {
    public class CProducto {

        /// <summary>
        /// Id and Codigo are separate, Id a long and Codigo free text, and nothing here ties one to
        /// the other.
        /// </summary>
        private long id;
        private string codigo;
        private string nombre;
        private string registro;
        private string nombreComercial;
        private string nombreGenerico;
        private string proveedor;
        private string categoria;
        private string formaFarmaceutica;
        private string accionFarmacologica;
        private string tipoProducto;
        /// <summary>
        /// Especialidades is a single string; this class does no splitting or checking of its
        /// content.
        /// </summary>
        private string especialidades;
        private CNota[] notas;

        /// <summary>
        /// The getter returns the stored array reference, so callers share it with this object.
        /// Assigning null is allowed and is also the default.
        /// </summary>
        public CNota[] Notas
        {
            get { return notas; }
            set { notas = value; }
        }

        public long Id {
            get { return id; }
            set { id = value; }
        }

        public string Codigo {
            get { return codigo; }
            set { codigo = value; }
        }

        public string Nombre {
            get { return nombre; }
            set { nombre = value; }
        }

        public string Registro {
            get { return registro; }
            set { registro = value; }
        }

        public string NombreComercial {
            get { return nombreComercial; }
            set { nombreComercial = value; }
        }

        public string NombreGenerico {
            get { return nombreGenerico; }
            set { nombreGenerico = value; }
        }

        public string Proveedor {
            get { return proveedor; }
            set { proveedor = value; }
        }

        public string Categoria {
            get { return categoria; }
            set { categoria = value; }
        }

        public string FormaFarmaceutica {
            get { return formaFarmaceutica; }
            set { formaFarmaceutica = value; }
        }

        public string AccionFarmacologica {
            get { return accionFarmacologica; }
            set { accionFarmacologica = value; }
        }

        public string TipoProducto {
            get { return tipoProducto; }
            set { tipoProducto = value; }
        }

        public string Especialidades {
            get { return especialidades; }
            set { especialidades = value; }
        }
    }
}
