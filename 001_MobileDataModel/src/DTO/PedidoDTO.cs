namespace MobileDataModel.DTO
{
    /// <summary>
    /// Objeto de transferencia de datos (DTO) para clase Pedido
    /// </summary>
    public class PedidoDTO
    {
        /// <summary>
        /// Fields are plain storage; header totals are not summed from the detail lines here, so
        /// callers must keep them in step.
        /// </summary>
        protected long _id;
        /// <summary>
        /// NumeroMovil and NumeroCentral are separate numbers, so one order can carry both the
        /// device sequence and the central one.
        /// </summary>
        protected int _numeroMovil;
        protected int _numeroCentral;
        /// <summary>
        /// Tipo is a free string with no check against the C, R and D codes named in its summary.
        /// </summary>
        protected string _tipo = string.Empty;
        /// <summary>
        /// Fecha is an int, unlike the long dates on the receipts, so any encoding used must fit in
        /// 32 bits.
        /// </summary>
        protected int _fecha;
        protected long _objClienteID;
        protected string _nombreCliente = string.Empty;
        protected long _objSucursalID;
        protected string _nombreSucursal = string.Empty;
        protected long _objTipoPrecioVentaID;
        protected string _codTipoPrecio = string.Empty;
        protected string _descTipoPrecio = string.Empty;
        protected long _objVendedorID;
        /// <summary>
        /// Each special request pairs a flag with a text field; the text starts empty and nothing
        /// here ties it to its flag.
        /// </summary>
        protected bool _bonificacionEspecial;
        protected string _bonificacionSolicitada = string.Empty;
        protected bool _precioEspecial;
        protected string _precioSolicitado = string.Empty;
        /// <summary>
        /// PedidoCondicionado and Condicion follow the same flag-plus-text pairing, with the reason
        /// starting empty.
        /// </summary>
        protected bool _pedidoCondicionado;
        protected string _condicion = string.Empty;
        protected decimal _subtotal;
        protected decimal _descuento;
        protected decimal _impuesto;
        protected decimal _total;
        /// <summary>
        /// The state and its cause are each kept as an ID plus code and description copies, which
        /// are not refreshed when the ID changes.
        /// </summary>
        protected long _objEstadoID;
        protected string _codEstado = string.Empty;
        protected string _descEstado = string.Empty;
        protected long _objCausaEstadoID;
        protected string _codCausaEstado = string.Empty;
        protected string _descCausaEstado = string.Empty;
        protected string _nombreVendedor = string.Empty;
        /// <summary>
        /// Nota starts empty; the 500-character limit in its summary is not enforced by the setter.
        /// </summary>
        private string _nota = string.Empty;
        /// <summary>
        /// These two fields are private and have no initializer, so AutorizacionDGI is null on a
        /// new order while the other strings start empty.
        /// </summary>
        private bool exento;
        private string autorizacionDGI;

        /// <summary>
        /// Obtiene o establece el correlativo (PedidoID).
        /// </summary>
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Obtiene o establece el número de pedido secuencial por móvil.
        /// </summary>
        public int NumeroMovil
        {
            get { return _numeroMovil; }
            set { _numeroMovil = value; }
        }
        /// <summary>
        /// Obtiene o establece el número de pedido de la central.
        /// </summary>
        public int NumeroCentral
        {
            get { return _numeroCentral; }
            set { _numeroCentral = value; }
        }
        /// <summary>
        /// Obtiene o establece el tipo de venta: Puede ser C (al Contado), R (Pre-venta) o D (Pre-entrega).
        /// </summary>
        public string Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }
        /// <summary>
        /// Obtiene o establece la fecha del pedido
        /// </summary>
        public int Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de ClienteId
        /// </summary>
        public long objClienteID
        {
            get { return _objClienteID; }
            set { _objClienteID = value; }
        }
        /// <summary>
        /// Obtiene o establece el nombre del cliente
        /// </summary>
        public string NombreCliente
        {
            get { return _nombreCliente; }
            set { _nombreCliente = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de SucursalId
        /// </summary>
        public long objSucursalID
        {
            get { return _objSucursalID; }
            set { _objSucursalID = value; }
        }
        /// <summary>
        /// Obtiene o establece el nombre de la sucursal
        /// </summary>
        public string NombreSucursal
        {
            get { return _nombreSucursal; }
            set { _nombreSucursal = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de TipoPrecioVentaID
        /// </summary>
        public long objTipoPrecioVentaID
        {
            get { return _objTipoPrecioVentaID; }
            set { _objTipoPrecioVentaID = value; }
        }
        /// <summary>
        /// Obtiene o establece el código del tipo de precio de venta
        /// </summary>
        public string CodTipoPrecio
        {
            get { return _codTipoPrecio; }
            set { _codTipoPrecio = value; }
        }
        /// <summary>
        /// Obtiene o establece la descripcion del tipo de precio de venta
        /// </summary>
        public string DescTipoPrecio
        {
            get { return _descTipoPrecio; }
            set { _descTipoPrecio = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de VendedorId
        /// </summary>
        public long objVendedorID
        {
            get { return _objVendedorID; }
            set { _objVendedorID = value; }
        }
        /// <summary>
        /// Indica si el vendedor ha solicitado una bonificación especial
        /// </summary>
        public bool BonificacionEspecial
        {
            get { return _bonificacionEspecial; }
            set { _bonificacionEspecial = value; }
        }
        /// <summary>
        /// Obtiene o establece la descripcion de la bonificación solicitada
        /// </summary>
        public string BonificacionSolicitada
        {
            get { return _bonificacionSolicitada; }
            set { _bonificacionSolicitada = value; }
        }
        /// <summary>
        /// Indica si el vendedor ha solicitado un precio especial
        /// </summary>
        public bool PrecioEspecial
        {
            get { return _precioEspecial; }
            set { _precioEspecial = value; }
        }
        /// <summary>
        /// Obtiene o establece la descripcion del precio solicitado
        /// </summary>
        public string PrecioSolicitado
        {
            get { return _precioSolicitado; }
            set { _precioSolicitado = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de PedidoCondicionado
        /// </summary>
        public bool PedidoCondicionado
        {
            get { return _pedidoCondicionado; }
            set { _pedidoCondicionado = value; }
        }
        /// <summary>
        /// Obtiene o establece la razón por la cual el pedido esta condicionado
        /// </summary>
        public string Condicion
        {
            get { return _condicion; }
            set { _condicion = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de Subtotal
        /// </summary>
        public decimal Subtotal
        {
            get { return _subtotal; }
            set { _subtotal = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de Descuento
        /// </summary>
        public decimal Descuento
        {
            get { return _descuento; }
            set { _descuento = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de Impuesto
        /// </summary>
        public decimal Impuesto
        {
            get { return _impuesto; }
            set { _impuesto = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de Total
        /// </summary>
        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de EstadoID
        /// </summary>
        public long objEstadoID
        {
            get { return _objEstadoID; }
            set { _objEstadoID = value; }
        }
        /// <summary>
        /// Obtiene o establece el código del estado del pedido
        /// </summary>
        public string CodEstado
        {
            get { return _codEstado; }
            set { _codEstado = value; }
        }
        /// <summary>
        /// Obtiene o establece la descripción del estado del pedido
        /// </summary>
        public string DescEstado
        {
            get { return _descEstado; }
            set { _descEstado = value; }
        }
        /// <summary>
        /// Obtiene o establece el valor de CausaEstadoID
        /// </summary>
        public long objCausaEstadoID
        {
            get { return _objCausaEstadoID; }
            set { _objCausaEstadoID = value; }
        }
        /// <summary>
        /// Obtiene o establece el código de la causa del estado del pedido
        /// </summary>
        public string CodCausaEstado
        {
            get { return _codCausaEstado; }
            set { _codCausaEstado = value; }
        }
        /// <summary>
        /// Obtiene o establece la descripción de la causa del estado
        /// </summary>
        public string DescCausaEstado
        {
            get { return _descCausaEstado; }
            set { _descCausaEstado = value; }
        }
        /// <summary>
        /// Obtiene o establece el nombre del vendedor
        /// </summary>
        public string NombreVendedor
        {
            get { return _nombreVendedor; }
            set { _nombreVendedor = value; }
        }
        /// <summary>
        /// Obtiene o establece la nota del pedido el cual será de 500 cracteres máximos
        /// </summary>
        public string Nota
        {
            get { return _nota; }
            set { _nota = value; }
        }

        /// <summary>
        /// Indica si el pedido es exento
        /// </summary>
        public bool Exento { get => exento; set => exento = value; }

        /// <summary>
        /// Obtiene o establece el numero de autorizacion DGI
        /// </summary>
        public string AutorizacionDGI { get => autorizacionDGI; set => autorizacionDGI = value; }
    }
}
