namespace MobileDataModel.DTO
{
	/// <summary>
	/// Objeto de transferencia de datos para la clase PedidoPromocion
	/// </summary>
    public class PedidoPromocionDTO
    {
        /// <summary>
        /// Links an order to an applied promotion; objPedidoPromocionID is the key that
        /// PedidoPromocionDetalleDTO refers back to.
        /// </summary>
        private long m_objPedidoPromocionID;
        private long m_objPedidoID;
        private long m_objPromocionID;
        /// <summary>
        /// Code and name are uninitialized copies of the promotion's data and start null.
        /// </summary>
        private string m_CodigoPromocion;
        private string m_NombrePromocion;
        /// <summary>
        /// Discount stored for this order and promotion, separate from PromocionDTO.Descuento,
        /// which may be a percentage.
        /// </summary>
        private decimal m_descuento;
        
        /// <summary>
        /// Obtiene o establece el correlativo (objPedidoPromocionID) de la relación de promoción de un pedido.
        /// </summary>
        public long objPedidoPromocionID
        {
            get { return m_objPedidoPromocionID; }
            set { m_objPedidoPromocionID = value; }
        }

        /// <summary>
        /// Obtiene o establece la referencia al pedido
        /// </summary>
        public long objPedidoID
        {
            get { return m_objPedidoID; }
            set { m_objPedidoID = value; }
        }

        /// <summary>
        /// Obtiene o establece la referencia a la promoción
        /// </summary>
        public long objPromocionID
        {
            get { return m_objPromocionID; }
            set { m_objPromocionID = value; }
        }

        /// <summary>
        /// Obtiene o establece el descuento otorgado por la promoción al pedido.
        /// </summary>
        public decimal Descuento
        {
            get { return m_descuento; }
            set { m_descuento = value; }
        }

        /// <summary>
        /// Obtiene o establece el código de la promoción.
        /// </summary>
        public string CodigoPromocion
        {
            get { return m_CodigoPromocion; }
            set { m_CodigoPromocion = value;}
        }

        /// <summary>
        /// Obtiene o establece el nombre de la promoción.
        /// </summary>
        public string NombrePromocion
        {
            get { return m_NombrePromocion; }
            set { m_NombrePromocion = value; }
        }
    }
}
