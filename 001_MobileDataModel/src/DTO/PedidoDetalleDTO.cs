namespace MobileDataModel.DTO
{
    /// <summary>
    /// DTO para el detalle de los pedidos.
    /// </summary>
    public class PedidoDetalleDTO
    {
        /// <summary>
        /// All fields here are plain storage with no validation, so totals, taxes and edited values
        /// stay consistent only if callers keep them so.
        /// </summary>
        protected long _id;
        protected long _objPedidoID;
        protected long _objProductoID;
        /// <summary>
        /// Code and name start as empty strings, so a new line never returns null for them unless
        /// null is assigned.
        /// </summary>
        protected string _codProducto = string.Empty;
        protected string _nombreProducto = string.Empty;
        protected int _cantidadOrdenada;
        protected int _cantidadBonificada;
        protected long _objBonificacionID;
        /// <summary>
        /// The edit flag and the edited quantity start as false and 0, so a new line reads as not
        /// edited until a caller sets both.
        /// </summary>
        protected bool _bonifEditada = false;
        protected int _cantidadBonificadaEditada = 0;
        protected decimal _precio;
        /// <summary>
        /// MontoPrecioEditado keeps the seller's price apart from Precio, so the list price is not
        /// overwritten when the seller edits it.
        /// </summary>
        protected decimal _montoPrecioEditado = 0;
        /// <summary>
        /// Starts false, so MontoPrecioEditado holds 0 on a new line and nothing here makes it
        /// replace Precio.
        /// </summary>
        protected bool _precioEditado = false;
        protected decimal _subtotal;
        protected decimal _descuento;
        /// <summary>
        /// PorcImpuesto and Impuesto are both stored; nothing here derives one from the other or
        /// from Subtotal.
        /// </summary>
        protected decimal _porcImpuesto;
        protected decimal _impuesto;
        protected decimal _total;
        /// <summary>
        /// The dispatch quantities start at 0 rather than at CantidadOrdenada, so a new line shows
        /// nothing dispatched and nothing to dispatch.
        /// </summary>
        protected int _cantidadDespachada = 0;
        protected int _cantidadADespachar = 0;
        /// <summary>
        /// This field is private, unlike the others, so derived classes reach it only through
        /// CantidadPromocion.
        /// </summary>
        private int _cantidadPromocion = 0;


        /// <summary>
        /// Obtiene o establece el correlativo (PedidoDetalleID).
        /// </summary>
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de PedidoID.
        /// </summary>
        public long objPedidoID
        {
            get { return _objPedidoID; }
            set { _objPedidoID = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de ProductoId.
        /// </summary>
        public long objProductoID
        {
            get { return _objProductoID; }
            set { _objProductoID = value; }
        }
        /// <summary>
        /// Obtiene o establece el código del producto.
        /// </summary>
        public string CodProducto
        {
            get { return _codProducto; }
            set { _codProducto = value; }
        }
        /// <summary>
        /// Obtiene o establece el nombre del producto
        /// </summary>
        public string NombreProducto
        {
            get { return _nombreProducto; }
            set { _nombreProducto = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad ordenada.
        /// </summary>
        public int CantidadOrdenada
        {
            get { return _cantidadOrdenada; }
            set { _cantidadOrdenada = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad bonificada.
        /// </summary>
        public int CantidadBonificada
        {
            get { return _cantidadBonificada; }
            set { _cantidadBonificada = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de BonificacionId.
        /// </summary>
        public long objBonificacionID
        {
            get { return _objBonificacionID; }
            set { _objBonificacionID = value; }
        }
        /// <summary>
        /// Indica si el monto de la bonificación ha sido editada por el vendedor.
        /// </summary>
        public bool BonifEditada
        {
            get { return _bonifEditada; }
            set { _bonifEditada = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad bonificada editada por el vendedor.
        /// </summary>
        public int CantidadBonificadaEditada
        {
            get { return _cantidadBonificadaEditada; }
            set { _cantidadBonificadaEditada = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto del precio del producot.
        /// </summary>
        public decimal Precio
        {
            get { return _precio; }
            set { _precio = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto del precio editado por el vendedor.
        /// </summary>
        public decimal MontoPrecioEditado
        {
            get { return _montoPrecioEditado; }
            set { _montoPrecioEditado = value; }
        }
        /// <summary>
        /// Indica si el monto del precio del producto ha sido editado por el vendedor.
        /// </summary>
        public bool PrecioEditado
        {
            get { return _precioEditado; }
            set { _precioEditado = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto del Subtotal.
        /// </summary>
        public decimal Subtotal
        {
            get { return _subtotal; }
            set { _subtotal = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto del Descuento.
        /// </summary>
        public decimal Descuento
        {
            get { return _descuento; }
            set { _descuento = value; }
        }
        /// <summary>
        /// Obtiene o establece un valor que indica el porcentaje de impuesto del producto.
        /// </summary>
        public decimal PorcImpuesto
        {
            get { return _porcImpuesto; }
            set { _porcImpuesto = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto de impuesto calculado.
        /// </summary>
        public decimal Impuesto
        {
            get { return _impuesto; }
            set { _impuesto = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto total del detalle del pedido.
        /// </summary>
        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad despachada desde el aplicativo en Linux.
        /// Campo sólo utilizado para mostrar en la aplicación móvil la cantidad despachada.
        /// </summary>
        public int CantidadDespachada
        {
            get { return _cantidadDespachada; }
            set { _cantidadDespachada = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad a despachar en las PreEntregas.
        /// Campo utilizado para trasladar al aplicativo en Linux la cantidad a despachar en el pedido.
        /// </summary>
        public int CantidadADespachar
        {
            get { return _cantidadADespachar; }
            set { _cantidadADespachar = value; }
        }

        /// <summary>
        /// Obtiene establece la cantidad del producto que se otorga por la promoción.
        /// </summary>
        public int CantidadPromocion
        {
            get { return _cantidadPromocion; }
            set { _cantidadPromocion = value; }
        }
    }
}
