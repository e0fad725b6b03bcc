namespace MobileDataModel.DTO
{
	/// <summary>
	/// Objeto de transferencia de datos para la clase Promocion
	/// </summary>
	public class PromocionDTO
    {
        protected long _id;
        protected string _codigo = string.Empty;
        protected string _descripcion = string.Empty;
        protected bool _aplicaCredito;
        /// <summary>
        /// FechaFin is an int, matching the encoding of PedidoDTO.Fecha.
        /// </summary>
        protected int _fechaFin;
        /// <summary>
        /// The coded strings MomentoAplicacion, TipoPromo, TipoDescuento, ProductosOtorgadosPor and
        /// MontoEntregadoPor have no allowed values checked here.
        /// </summary>
        protected string _momentoAplicacion = string.Empty;
        protected string _tipoPromo = string.Empty;
        protected decimal _montoMinimo;
        protected string _tipoDescuento = string.Empty;
        /// <summary>
        /// Descuento holds either an amount or a percentage as set by TipoDescuento, so reading it
        /// requires checking that string first.
        /// </summary>
        protected decimal _descuento;
        protected bool _aplicacionMultiple;
        protected int _cantidadMinimaItems;
        protected bool _cantidadMinimaBaseUnica;
        /// <summary>
        /// CantidadMinimaBase and CantidadPremio are int, so when they hold an amount, as their
        /// summaries allow, fractions cannot be stored.
        /// </summary>
        protected int _cantidadMinimaBase;
        protected bool _cantidadPremioUnica;
        protected int _cantidadPremio;
        protected string _productosOtorgadosPor = string.Empty;
        protected string _montoEntregadoPor = string.Empty;
        protected string _descripcionPromocion = string.Empty;
        /// <summary>
        /// The Monto* fields are decimal counterparts of the Cantidad* base and prize fields and
        /// are private, unlike the protected fields above.
        /// </summary>
        private bool m_MontoBaseUnico = false;
        private decimal m_MontoBaseMinimo = 0;
        /// <summary>
        /// Min and max start at 0 and nothing checks min against max, so a 0 maximum is
        /// indistinguishable from unset here.
        /// </summary>
        private decimal m_MontoBaseMaximo = 0;
        private bool m_MontoPremioUnico = false;
        private decimal m_MontoPremio = 0;

        /// <summary>
        /// Obtiene o establece el correlativo (PromocionID).
        /// </summary>
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Obtiene o establece el código de la promoción.
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
            set { _codigo = value; }
        }
        /// <summary>
        /// Obtiene o establece la descripción de la promoción.
        /// </summary>
        public string Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; }
        }
        /// <summary>
        /// Indica si la promoción aplica a ventas al crédito (ventas a Distribuidores no) o (Distribuidores y ventas de contado tamb).
        /// </summary>
        public bool AplicaCredito
        {
            get { return _aplicaCredito; }
            set { _aplicaCredito = value; }
        }
        /// <summary>
        /// Obtiene o establece la fecha hasta la cual está vigente la promoción.
        /// </summary>
        public int FechaFin
        {
            get { return _fechaFin; }
            set { _fechaFin = value; }
        }
        /// <summary>
        /// Obtiene o establece cuando se applica la promoción sea cuando esté en el pedido o al finalizar el pedido.
        /// </summary>
        public string MomentoAplicacion
        {
            get { return _momentoAplicacion; }
            set { _momentoAplicacion = value; }
        }
        /// <summary>
        /// Obtiene o establece si la promoción aplica por cantidad del producto o de todo el pedido.
        /// </summary>
        public string TipoPromo
        {
            get { return _tipoPromo; }
            set { _tipoPromo = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto mínimo para que la promoción aplique.
        /// </summary>
        public decimal MontoMinimo
        {
            get { return _montoMinimo; }
            set { _montoMinimo = value; }
        }
        /// <summary>
        /// Obtiene o establece si el descuento es por monto o porcentaje.
        /// </summary>
        public string TipoDescuento
        {
            get { return _tipoDescuento; }
            set { _tipoDescuento = value; }
        }
        /// <summary>
        /// Obtiene o establece el monto o porcentaje del descuento.
        /// </summary>
        public decimal Descuento
        {
            get { return _descuento; }
            set { _descuento = value; }
        }
        /// <summary>
        /// Indica si la promoción aplica varias veces o no.
        /// </summary>
        public bool AplicacionMultiple
        {
            get { return _aplicacionMultiple; }
            set { _aplicacionMultiple = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad mínima de renglones o ítems dentro del pedido para aplicar la promoción.
        /// </summary>
        public int CantidadMinimaItems
        {
            get { return _cantidadMinimaItems; }
            set { _cantidadMinimaItems = value; }
        }
        /// <summary>
        /// Indica si la cantidad (o el monto) base es única
        /// </summary>
        public bool CantidadMinimaBaseUnica
        {
            get { return _cantidadMinimaBaseUnica; }
            set { _cantidadMinimaBaseUnica = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad (o el monto) mínimo base
        /// </summary>
        public int CantidadMinimaBase
        {
            get { return _cantidadMinimaBase; }
            set { _cantidadMinimaBase = value; }
        }
        /// <summary>
        /// Indica si la cantidad (o el monto) premio es única
        /// </summary>
        public bool CantidadPremioUnica
        {
            get { return _cantidadPremioUnica; }
            set { _cantidadPremioUnica = value; }
        }
        /// <summary>
        /// Obtiene o establece la cantidad (o el monto) premio.
        /// </summary>
        public int CantidadPremio
        {
            get { return _cantidadPremio; }
            set { _cantidadPremio = value; }
        }
        /// <summary>
        /// Obtiene o establece si los productos otorgados por la promoción están basados 
        /// en una cantidad fija o una cantidad por cada producto base.
        /// </summary>
        public string ProductosOtorgadosPor
        {
            get { return _productosOtorgadosPor; }
            set { _productosOtorgadosPor = value; }
        }
        /// <summary>
        /// Obtiene o establece si el monto a rebajar del premio está basado en un único monto o en 
        /// un monto por cada unidad o paquete de productos base.
        /// </summary>
        public string MontoEntregadoPor
        {
            get { return _montoEntregadoPor; }
            set { _montoEntregadoPor = value; }
        }
        /// <summary>
        /// Obtiene o establece la descripción que se muestra al vendedor en vez de la descripción genérica de la promoción.
        /// </summary>
        public string DescripcionPromocion
        {
            get { return _descripcionPromocion; }
            set { _descripcionPromocion = value; }
        }

        /// <summary>
        /// Indica si se va a aplicar un monto base único o no.
        /// </summary>
        public bool MontoBaseUnico
        {
            get { return m_MontoBaseUnico; }
            set { m_MontoBaseUnico = value; }
        }

        /// <summary>
        /// Obtiene o establece el monto mínimo base requerido para aplicar la promoción.
        /// </summary>
        public decimal MontoBaseMinimo
        {
            get { return m_MontoBaseMinimo; }
            set { m_MontoBaseMinimo = value; }
        }

        /// <summary>
        /// Obtiene o establece el monto máximo base para aplicar la promoción.
        /// </summary>
        public decimal MontoBaseMaximo
        {
            get { return m_MontoBaseMaximo; }
            set { m_MontoBaseMaximo = value; }
        }

        /// <summary>
        /// Indica si se aplica un monto premio único o no.
        /// </summary>
        public bool MontoPremioUnico
        {
            get { return m_MontoPremioUnico; }
            set { m_MontoPremioUnico = value; }
        }

        /// <summary>
        /// Obtiene o establece el monto del premio de la promoción.
        /// </summary>
        public decimal MontoPremio
        {
            get { return m_MontoPremio; }
            set { m_MontoPremio = value; }
        }
    }
}
