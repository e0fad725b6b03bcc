using System;
using System.Linq;
using RestSharp;
using RestSharp.Portable;
using System.Threading.Tasks;
using RestSharp.Portable.HttpClient;
using System.Collections.Generic;
using System.Text;
using Ninject;
using DorraNex.Database;
using MobileDataModel;
using DorraNex.BL;
using MobileDataModel.DTO;
using MobileDataModel.CallContracts;

namespace DorraNex.Service
{
	public partial class SelridorService : ISelridorService
    {
		
        /// <summary>
        /// GetServiceUrl and each RestClient are built from this static value, so it must hold a
        /// valid absolute URI before any call. new Uri throws if it does not.
        /// </summary>
        public static string SERVICE_URL = "";

		/// <summary>
		/// Falls back to the server URL stored in the settings when SERVICE_URL is still empty.
		/// </summary>
		public static string GetServiceUrl()
		{
			if (string.IsNullOrEmpty(SERVICE_URL))
			{
				SERVICE_URL = SettingsBL.GetSettings().UrlServer;
			}
			return SERVICE_URL + "/SelridorService.svc";
		}

		/// <returns>The colector.</returns>
		/// <param name="delDia">If set to <c>true</c> del dia.</param>
		/// <param name="deSemana">If set to <c>true</c> de semana.</param>
		/// <param name="deMes">If set to <c>true</c> de mes.</param>
		public async Task<GenericListCallResult<CFormaPago>> GetPagosColector(bool delDia, bool deSemana, bool deMes, 
			int fechaInic, int fechaFin)
		{
			// Path segments are positional, and the server matches them by order, so the format
			// indices and the argument list must stay aligned.
			var request = new RestRequest (string.Format ("getPagosColector/{0}/{1}/{2}/{3}/{4}/{5}", 
				                         AutenticacionBL.Credentials, 
				                         delDia, deSemana, deMes, fechaInic, fechaFin), Method.GET);

			// ExecuteRequest returns the raw result, and ToGeneric converts its Data into the
			// typed list result that callers expect.
			return (await ExecuteRequest (request)).Data.ToGeneric<CFormaPago> ();

		}

		/// <returns>The detalle factura.</returns>
		/// <param name="idFactura">Identifier factura.</param>
		public async Task<GenericListCallResult<CDetalleFactura>> GetDetalleFactura(long idFactura)
		{
			var request = new RestRequest (string.Format ("getPagosDetalleFactura/{0}/{1}", 
				AutenticacionBL.Credentials, 
				idFactura), Method.GET);

			return (await ExecuteRequest (request)).Data.ToGeneric<CDetalleFactura> ();
		}

		/// <summary>
		/// Traers the facturas cliente.
		/// </summary>
		/// <returns>The facturas cliente.</returns>
		/// <param name="idSucursal">Identifier sucursal.</param>
		/// <param name="fechaInic">Fecha inic.</param>
		/// <param name="fechaFin">Fecha fin.</param>
		/// <param name="mostrarTodasSucursales">Si es <c>true</c> muestra todas las facturas de cada sucursal del cliente. En caso
		/// contrario solo la de la sucursal especificada en el parámetro <paramref name="idSucursal"/></param>
		/// <param name="soloConSaldo">Si es <c>true</c> trae solamente las facturas con saldo > 0.</param>
		public async Task<GenericListCallResult<FacturaDTO>> TraerFacturasCliente (long idSucursal, int fechaInic, int fechaFin,
			bool mostrarTodasSucursales, bool soloConSaldo, string codEstado)
		{
			// Booleans format as "True"/"False" in the path. codEstado is inserted unescaped, so a
			// null value becomes an empty segment.
			var request = new RestRequest (string.Format ("traerFacturasCliente/{0}/{1}/{2}/{3}/{4}/{5}/{6}",
				                         AutenticacionBL.Credentials,
				                         idSucursal, fechaInic, fechaFin, mostrarTodasSucursales, soloConSaldo, codEstado), Method.GET);

			return (await ExecuteRequest (request)).Data.ToGeneric<FacturaDTO>();
		}

		/// <summary>
		/// Trae las notas de débito de un cliente
		/// </summary>
		/// <returns>The notas debito cliente.</returns>
		/// <param name="idSucursal">Identifier sucursal.</param>
		/// <param name="fechaInic">Fecha inic.</param>
		/// <param name="fechaFin">Fecha fin.</param>
		/// <param name="mostrarTodasSucursales">Si es <c>true</c> muestra todas las facturas de cada sucursal del cliente. En caso
		/// contrario solo la de la sucursal especificada en el parámetro <paramref name="idSucursal"/></param>		
		public async Task<GenericListCallResult<CCNotaDebitoDTO>> TraerNotasDebitoCliente (long idSucursal, 
			int fechaInic, int fechaFin, bool mostrarTodasSucursales, string codEstado)
		{
			var request = new RestRequest (string.Format ("traerNotasDebitoCliente/{0}/{1}/{2}/{3}/{4}/{5}",
				                         AutenticacionBL.Credentials,
				                         idSucursal, fechaInic, fechaFin, mostrarTodasSucursales, codEstado), Method.GET);

			return (await ExecuteRequest (request)).Data.ToGeneric<CCNotaDebitoDTO>();
		}

		/// <summary>
		/// Traers the notas credito cliente.
		/// </summary>
		/// <returns>The notas credito cliente.</returns>
		/// <param name="idSucursal">Identifier sucursal.</param>
		/// <param name="fechaInic">Fecha inic.</param>
		/// <param name="fechaFin">Fecha fin.</param>
		/// <param name="mostrarTodasSucursales">Si es <c>true</c> muestra todas las facturas de cada sucursal del cliente. En caso
		/// contrario solo la de la sucursal especificada en el parámetro <paramref name="idSucursal"/></param>
		public async Task<GenericListCallResult<CCNotaCreditoDTO>> TraerNotasCreditoCliente (long idSucursal, 
			int fechaInic, int fechaFin, bool mostrarTodasSucursales, string codEstado)
		{
			var request = new RestRequest (string.Format ("traerNotasCreditoCliente/{0}/{1}/{2}/{3}/{4}/{5}",
				AutenticacionBL.Credentials,
				idSucursal, fechaInic, fechaFin, mostrarTodasSucursales, codEstado), Method.GET);

			return (await ExecuteRequest (request)).Data.ToGeneric<CCNotaCreditoDTO>();
		}

		/// <param name="SucursalID">Identifier sucursal.</param>
		/// <param name="NumeroPedido">Número pedido.</param>
        public async Task<DevolucionRequestData> BuscarDevolucionDePedido(long SucursalID, int NumeroPedido, int NumeroFactura)
        {
            var request = new RestRequest(string.Format("buscarDevolucionDePedido/{0}/{1}/{2}/{3}",
                                        AutenticacionBL.Credentials,
                                        SucursalID, NumeroPedido, NumeroFactura), Method.GET);

            // Each devolución call builds its own client from GetServiceUrl instead of using
            // ExecuteRequest. These calls therefore return Data typed directly, with no ToGeneric
            // conversion.
            return (await new RestClient(new Uri(GetServiceUrl())).Execute<DevolucionRequestData>(request)).Data;
        }
		public async Task<DevolucionRequestData> EnviarDevolucion(DevolucionRequestData dev)
		{
			var request = new RestRequest("enviarDevolucion", Method.POST);
			request.AddBody(dev);

			return (await new RestClient(new Uri(GetServiceUrl())).Execute<DevolucionRequestData>(request)).Data;
		}

		public async Task<CallResult> CalcMontoPromocionDevolucion(DevolucionRequestData dev)
		{
			var request = new RestRequest("calcMontoPromocionDevolucion", Method.POST);
			request.AddBody(dev);

			return (await new RestClient(new Uri(GetServiceUrl())).Execute<CallResult>(request)).Data;
		}

		public async Task<CallResult> CheckDevicePrefix(string PIN)
		{			
			// PIN is placed into the path as-is, so characters such as '/' would change the route.
			var request = new RestRequest(string.Format("checkDevPrefix/{0}", PIN), Method.GET);			
			return (await new RestClient(new Uri(GetServiceUrl())).Execute<CallResult>(request)).Data;
		}

		/// <summary>
		/// Sends the request of anularPrerregistro.
		/// </summary>
		/// <param name="dev">Devolución.</param>
		public async Task<CallResult> AnularPrerregistroDevolucion(DevolucionRequestData dev)
		{
			var request = new RestRequest ("anularPrerregistro", Method.POST);
			request.AddBody(dev);

			return (await new RestClient(new Uri(GetServiceUrl())).Execute<CallResult>(request)).Data;
		}

		public async Task<CallResult> GetObservacionesDevolucion(DevolucionRequestData dev)
		{
			var request = new RestRequest("getObservacionesDevolucion", Method.POST);
			request.AddBody(dev);

			return (await new RestClient(new Uri(GetServiceUrl())).Execute<CallResult>(request)).Data;
		}

		public async Task<GenericListCallResult<CVencido>> GetVencidosCliente (long SucursalID)
		{
			var request = new RestRequest (string.Format ("getVencidosCliente/{0}/{1}",
				AutenticacionBL.Credentials,
				SucursalID), Method.GET);

			return (await ExecuteRequest (request)).Data.ToGeneric<CVencido>();
		}

		public async Task<GenericListCallResult<CCProductoMasComprado>> TraerProductosMasCompradosCliente (long idSucursal, 
			int fechaInic, int fechaFin)
		{
			var request = new RestRequest (string.Format ("traerProductosMasCompradosCliente/{0}/{1}/{2}/{3}",
				AutenticacionBL.Credentials,
				idSucursal, fechaInic, fechaFin), Method.GET);

			return (await ExecuteRequest (request)).Data.ToGeneric<CCProductoMasComprado>();
		}

		public async Task<GenericListCallResult<CCPedido>> TraerPedidosCliente(long idSucursal, int fechaInic, int fechaFin, string codEstado)
		{
			var request = new RestRequest (string.Format ("traerPedidosCliente/{0}/{1}/{2}/{3}/{4}",
				AutenticacionBL.Credentials,
				idSucursal,
				fechaInic, fechaFin, codEstado), Method.GET);
			return (await ExecuteRequest (request)).Data.ToGeneric<CCPedido>();
		}

		/// <summary>
		/// Anula el pedido indicado.
		/// </summary>
		/// <param name="id">Identificador del pedido.</param>
		public async Task<GenericListCallResult<PedidoDTO>> AnularPedido(long id)
		{
			var request = new RestRequest (string.Format ("anularPedido/{0}/{1}",
				AutenticacionBL.Credentials, id), Method.GET);
			return (await ExecuteRequest (request)).Data.ToGeneric<PedidoDTO>();
		}
   
		/// <param name="pedidos">Lista de pedidos.</param>
		/// <param name="recibos">Lista de recibos.</param>
		/// <param name="devs">Lista de devoluciones.</param>
		/// <summary>
		/// Envía la notificación al Selridor Service para que notifique la no-transmisión de algún/o(s)
		/// documento/s: Pedidos, Recibos y/o Devoluciones.
		/// </summary>
		/// <returns>Objeto de tipo CallResult indicando posibles errores en la llamada al servicio</returns>
		public async Task<CallResult> EnviarNotifDocNoEnviados(List<SfaPedido> pedidos, List<SccReciboColector> recibos, List<SivDevolucion> devs)
		{
			// NotificarDocumentos joins pedidos, recibos and devoluciones into one notice, sent in
			// one POST.
			return await NotificarDocumentos(pedidos, recibos, devs);
		}

		/// <summary>
		/// Enviars the deposito.
		/// </summary>
		/// <param name="deposito">Deposito.</param>
		public async Task<CallResult> EnviarDeposito(NuevoDepositoRequestData deposito)
		{
			var request = new RestRequest("enviarDeposito", Method.POST);
			request.AddBody(deposito);

			return (await new RestClient(new Uri(GetServiceUrl())).Execute<CallResult>(request)).Data;
		}

		/// <summary>
		/// Checks the connection with the server.
		/// </summary>
		/// <returns>The connection.</returns>
		public async Task CheckServiceConnection ()
		{
			// The device check runs before any request, so a device with no network fails at once
			// with a BusinessException and never waits on the 30-second timeout below.
			if (!(App.Container.Get<IDeviceInfo>().IsInternetOn()))
			{
				throw new BusinessException("No hay conexión a Internet dispobible en el dispositivo en este momento.");
			}

			string url = GetServiceUrl();            

			var client = new RestClient(new Uri(url));
			// This limit applies to each attempt, so with three attempts the worst case is about
			// 90 seconds before the final exception.
			client.Timeout = new TimeSpan(00, 00, 30);

			var request = new RestRequest ("check", Method.GET);

			var connectionTries = 0;
			var responseOk = false;

			while (!responseOk)
			{
				try
				{
					// The returned bool is not inspected. Only a thrown exception counts as a
					// failed attempt, so any response that does not throw ends the loop as a
					// success.
					await client.Execute<bool>(request);
					responseOk = true;
				}
				catch (Exception ex)
				{
					// The counter rises only on failure, so at most three attempts are made and
					// the third failure ends the loop. Only the last exception's message reaches
					// the user; earlier ones are discarded.
					if (++connectionTries >= 3)
					{
						throw new BusinessException(string.Format("No fue posible establecer una conexión con el servidor." +
							"\n\n{0}. \n\nPor favor inténtelo más tarde.", ex.Message));
					}
				}
			}
		}

		/// <summary>
		/// Devuelve una representación en String de los Bytes convertidos en String del parámetro str
		/// </summary>
		/// <param name="str"></param>
		/// <returns>Representación en String del str</returns>
		public static string ToHexString(string str)
		{
			var sb = new StringBuilder();

			// Encoding.Unicode is UTF-16 little-endian, so each char yields two bytes, low byte
			// first. For example, "A" becomes bytes 0x41 0x00 and the output is "4100". An empty
			// string gives an empty result, and a null string throws from GetBytes.
			var bytes = Encoding.Unicode.GetBytes(str);
			foreach (var t in bytes)
			{
				// "X2" writes each byte as exactly two uppercase hex digits, so the output is
				// always four characters per UTF-16 code unit.
				sb.Append(t.ToString("X2"));
			}

			return sb.ToString();
		}
	}
}
