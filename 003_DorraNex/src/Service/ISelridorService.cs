/*
 * Async contract for remote calls: connectivity probes, login, catalog downloads keyed by branch
 * or product, submissions of orders, receipts, returns and deposits, and customer history queries.
 * Most queries answer with GenericListCallResult<T>, so callers unwrap one result shape. A few
 * return CallResult, DevolucionRequestData or bare values instead. Date bounds travel as int
 * rather than DateTime, so caller and implementation must share one encoding.
 */
using MobileDataModel;
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;
using DorraNex.Database;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorraNex.Service
{
    public interface ISelridorService
    {
        /// <summary>
        /// Connectivity probes: two answer with a bool, while CheckServiceConnection returns a bare
        /// Task, so it can only report trouble by faulting or through side effects.
        /// </summary>
        Task<bool> IsServiceAvailable();
        Task CheckServiceConnection();
        Task<bool> PingService();
        /// <summary>
        /// Login answers with a list wrapper of Usuario rather than a single user, the same shape
        /// most calls here use.
        /// </summary>
        Task<GenericListCallResult<Usuario>> LoginUser(string CodEmpresa, string UserName, string Password);
        Task<CallResult> CheckDevicePrefix(string PIN);
        Task<CallResult> GetDevicePrefix(string PIN);
        Task<GenericListCallResult<MaxIdsDocumentos>> GetMaxIds();
        Task<GenericListCallResult<Param>> GetParams();
        Task<bool> UserHasRol(string Rol);
        Task<GenericListCallResult<ValorCatalogo>> GetValoresCatalogo(string catName);
        Task<GenericListCallResult<Usuario>> GetDatosUsuario(string LoginUsuario);
        Task<GenericListCallResult<TasaCambio>> GetTasasCambio();
        /// <summary>
        /// The eight calls from here down to GetNotasCreditoClientes all take a SucursalID and
        /// return list wrappers of DTOs.
        /// </summary>
        Task<GenericListCallResult<ClienteDTO>> GetClientes(long SucursalID);
        Task<GenericListCallResult<NotaClienteDTO>> GetNotasClientes(long SucursalID);
        Task<GenericListCallResult<ClienteDescuentoProveedorDTO>> GetDescClientesPorProv(long SucursalID);
        Task<GenericListCallResult<FacturaDTO>> GetFacturasConSaldo(long SucursalID);
        Task<GenericListCallResult<FacturaMontoProveedorDTO>> GetFacturaMontosProveedor(long SucursalID);
        Task<GenericListCallResult<FacturaPromocionCobroDTO>> GetFacturaPromocionesCobro(long SucursalID);
        Task<GenericListCallResult<CCNotaDebitoDTO>> GetNotasDebitoClientes(long SucursalID);
        Task<GenericListCallResult<CCNotaCreditoDTO>> GetNotasCreditoClientes(long SucursalID);
        /// <summary>
        /// Product-keyed fetches. GetImagenProducto2 differs from GetImagenProducto by returning a
        /// dedicated CallResultFotoProducto rather than a list wrapper.
        /// </summary>
        Task<GenericListCallResult<ProductoDTO>> GetProductos(long ProductoId);
        Task<GenericListCallResult<NotaProductoDTO>> GetNotasProductos(long ProductoId);
        Task<GenericListCallResult<ProductoEspecialidadDTO>> GetEspecialidadesProductos(long ProductoId);
        Task<GenericListCallResult<ProductoPrecioDTO>> GetPrecios(long ProductoId);
        Task<GenericListCallResult<ProductoBonificacionDTO>> GetBonificaciones(long ProductoId);
        Task<GenericListCallResult<LoteDTO>> GetLotes(long ProductoId);
        Task<GenericListCallResult<ExistenciaDTO>> GetExistencias(long ProductoId);
        Task<GenericListCallResult<ProductoImagenDTO>> GetImagenProducto(long ProductoId);
        Task<CallResultFotoProducto> GetImagenProducto2(long ProductoId);
        /// <summary>
        /// The next ten fetches take no key and return whole lists.
        /// </summary>
        Task<GenericListCallResult<PromocionDTO>> GetPromociones();
        Task<GenericListCallResult<PromoDominioTipoClienteDTO>> GetPromocionesTiposCliente();
        Task<GenericListCallResult<PromoDominioCatClienteDTO>> GetPromocionesCatClientes();
        Task<GenericListCallResult<PromoDominioClienteDTO>> GetPromocionesClientes();
        Task<GenericListCallResult<PromoDominioUbicacionDTO>> GetPromocionesUbicaciones();
        Task<GenericListCallResult<PromocionProdBaseDTO>> GetPromocionesProdBase();
        Task<GenericListCallResult<PromocionProdPremioDTO>> GetPromocionesProdPremio();
        Task<GenericListCallResult<TipoClienteDTO>> GetTiposCliente();
        Task<GenericListCallResult<CategoriaClienteDTO>> GetCategsCliente();
        Task<GenericListCallResult<ProveedorDTO>> GetProveedores();
        Task<GenericListCallResult<PedidoDTO>> EnviarPedido(NuevoPedidoRequestData pedido);
        /// <summary>
        /// GetPedido takes a long id and GetPedidoByRef an int, so a value valid for one may not
        /// fit the other.
        /// </summary>
        Task<GenericListCallResult<PedidoDTO>> GetPedido(long id);
        Task<GenericListCallResult<PedidoDTO>> GetPedidoByRef(int id);
        Task<GenericListCallResult<PedidoDTO>> AnularPedido(long id);
        Task<GenericListCallResult<CVenta>> GetVentasVendedor(string tipo, int fi, int ff);
        Task<GenericListCallResult<RespuestaEnviarReciboDTO>> EnviarRecibo(ReciboRequestData recibo);
        /// <summary>
        /// The three discount-authorization calls share idCliente, idSucursal and referencia. They
        /// return raw long, int and string values rather than a CallResult wrapper.
        /// </summary>
        Task<long> SolicitarDescuento(long idCliente, long idSucursal, long referencia, string notas);
        Task<int> VerificarClaveAutorizacionDescuento(int fecha, long idCliente, long idSucursal, long referencia, string clave);
        Task<string> VerificarAutorizacionDescuento(int fecha, long idCliente, long idSucursal, long referencia);
        /// <summary>
        /// Several ROC ids arrive through one string, so callers must pack them in whatever form
        /// the implementation parses.
        /// </summary>
        Task<GenericListCallResult<ReciboEstadoDTO>> GetEstadosRocs(string idsRocs);
        /// <summary>
        /// Day, week and month flags sit beside an explicit int range, and the signature alone does
        /// not fix how they combine.
        /// </summary>
        Task<GenericListCallResult<CCobro>> GetCobroColector(bool delDia, bool deSemana, bool deMes, int fechaInic, int fechaFin);
        Task<GenericListCallResult<CFormaPago>> GetPagosColector(bool delDia, bool deSemana, bool deMes, int fechaInic, int fechaFin);
        Task<GenericListCallResult<CDetalleFactura>> GetDetalleFactura(long idFactura);
        
        /// <summary>
        /// History queries filter by an int date range and a codEstado string, plus a
        /// mostrarTodasSucursales flag. Only the invoice query adds soloConSaldo.
        /// </summary>
        Task<GenericListCallResult<FacturaDTO>> TraerFacturasCliente(long idSucursal, int fechaInic, int fechaFin, bool mostrarTodasSucursales, bool soloConSaldo, string codEstado);
        Task<GenericListCallResult<CCNotaDebitoDTO>> TraerNotasDebitoCliente(long idSucursal, int fechaInic, int fechaFin, bool mostrarTodasSucursales, string codEstado);
        Task<GenericListCallResult<CCNotaCreditoDTO>> TraerNotasCreditoCliente(long idSucursal, int fechaInic, int fechaFin, bool mostrarTodasSucursales, string codEstado);
        /// <summary>
        /// Returns flow through DevolucionRequestData: the search and send calls hand one back,
        /// while the other three take it and answer with a CallResult.
        /// </summary>
        Task<DevolucionRequestData> BuscarDevolucionDePedido(long SucursalID, int NumeroPedido, int NumeroFactura);
        Task<DevolucionRequestData> EnviarDevolucion(DevolucionRequestData dev);
        Task<CallResult> CalcMontoPromocionDevolucion(DevolucionRequestData dev);
        Task<CallResult> GetObservacionesDevolucion(DevolucionRequestData dev);
        Task<CallResult> AnularPrerregistroDevolucion(DevolucionRequestData dev);
        Task<GenericListCallResult<CVencido>> GetVencidosCliente(long SucursalID);
        Task<GenericListCallResult<CCProductoMasComprado>> TraerProductosMasCompradosCliente(long idSucursal, int fechaInic, int fechaFin);
        Task<GenericListCallResult<CCPedido>> TraerPedidosCliente(long idSucursal, int fechaInic, int fechaFin, string codEstado);
        /// <summary>
        /// Reports unsent orders, receipts and returns together in one call that takes three lists.
        /// </summary>
        Task<CallResult> EnviarNotifDocNoEnviados(List<SfaPedido> pedidos, List<SccReciboColector> recibos, List<SivDevolucion> devs);
        Task<CallResult> EnviarDeposito(NuevoDepositoRequestData deposito);
    }
}
