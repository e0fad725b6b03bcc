namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos para la clase PedidoPromocionDetalle
    /// </summary>
    public class PedidoPromocionDetalleDTO
    {
        /// <summary>
        /// NombreProducto also has no initializer and starts null, unlike the empty-string defaults
        /// in PedidoDetalleDTO.
        /// </summary>
        private long m_objPedidoPromocionID;
        private long m_objProductoID;
        private string m_NombreProducto;
        private int m_CantidadEntregada;
        private decimal m_Descuento;

        /// <summary>
        /// Auto-property with no initializer, so CodProducto is null until set.
        /// </summary>
        public string CodProducto { get; set; }

        /// <summary>
        /// Obtiene o establece la referencia a la promoción
        /// </summary>
        public long objPedidoPromocionID
        {
            get { return m_objPedidoPromocionID; }
            set { m_objPedidoPromocionID = value; }
        }

        /// <summary>
        /// Obtiene o estable la referencia al  producto otorgado por la promoción
        /// </summary>
        public long objProductoID
        {
            get { return m_objProductoID; }
            set { m_objProductoID = value; }
        }

        /// <summary>
        /// Obtien o establece el nombre del producto que se ahorró.
        /// </summary>
        public string NombreProducto
        {
            get { return m_NombreProducto; }
            set { m_NombreProducto = value; }
        }

        /// <summary>
        /// Units of the prize product handed out for this promotion line.
        /// </summary>
        public int CantidadEntregada
        {
            get { return m_CantidadEntregada; }
            set { m_CantidadEntregada = value; }
        }

        /// <summary>
        /// Discount amount for this promotion line, stored as given.
        /// </summary>
        public decimal Descuento
        {
            get { return m_Descuento; }
            set { m_Descuento = value; }
        }
    }
}
