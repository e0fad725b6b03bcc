namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para la clase Producto.
    /// </summary>
    public class ProductoDTO
    {
        private long id;
        private string codigo;
        private string nombre;
        private bool esGravable;
        /// <summary>
        /// Disponible is an int with no lower bound, so nothing here stops it from going negative.
        /// </summary>
        private int disponible;
        private bool permiteDevolucion;
        private bool loteRequerido;
        private long objProveedorID;
        private int diasAntesVen;
        private int diasDespuesVen;

        /// <summary>
        /// These auto-properties have no summaries or initializers; the string starts null and the
        /// IDs start at 0.
        /// </summary>
        public string NombreGenerico { get; set; }
        public long FormaID { get; set; }
        public long AccionID { get; set; }
        public long TipoID { get; set; }
        public long CategoriaID { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador del producto.
        /// </summary>
        public long Id { get => id; set => id = value; }
        /// <summary>
        /// Obtiene o establece el código del producto.
        /// </summary>
        public string Codigo { get => codigo; set => codigo = value; }
        /// <summary>
        /// Obtiene o establece el nombre del producto.
        /// </summary>
        public string Nombre { get => nombre; set => nombre = value; }
        /// <summary>
        /// Indica si el producto es gravable.
        /// </summary>
        public bool EsGravable { get => esGravable; set => esGravable = value; }
        /// <summary>
        /// Obtiene o establece la cantidad disponible del producto.
        /// </summary>
        public int Disponible { get => disponible; set => disponible = value; }
        /// <summary>
        /// Indica si se permite devoluciones del producto.
        /// </summary>
        public bool PermiteDevolucion { get => permiteDevolucion; set => permiteDevolucion = value; }
        /// <summary>
        /// Indica si el lote del prodcuto es requerido.
        /// </summary>
        public bool LoteRequerido { get => loteRequerido; set => loteRequerido = value; }
        /// <summary>
        /// Obtiene o establece el identificador del proveedor.
        /// </summary>
        public long ObjProveedorID { get => objProveedorID; set => objProveedorID = value; }

        /// <summary>
        /// Day counts around expiry with no range check; both start at 0.
        /// </summary>
        public int DiasAntesVen { get => diasAntesVen; set => diasAntesVen = value; }
        public int DiasDespuesVen { get => diasDespuesVen; set => diasDespuesVen = value; }

        /// <summary>
        /// A flag only; the image bytes travel separately in ProductoImagenDTO.
        /// </summary>
        public bool TieneImagen { get; set; }
    }
}
