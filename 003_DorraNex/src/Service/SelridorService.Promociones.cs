using System;
using MobileDataModel;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;
using Newtonsoft.Json;
using System.Net.Http.Headers;

// Servicio para usar el Web Service
using System.Threading.Tasks;
using Ninject;

using DorraNex.BL;
using MobileDataModel.DTO;

namespace DorraNex.Service
{
	public partial class SelridorService : ISelridorService
	{

		/// <summary>
		/// Obtiene las promos por dominio cliente.
		/// </summary>
		/// <returns>The promos dominio cliente async.</returns>
		public async Task<GenericListCallResult<PromoDominioClienteDTO>> GetPromocionesClientes()
		{
			var dataService = new RestRequest(string.Format(@"getPromosCientes/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<PromoDominioClienteDTO>();
		}

		/// <summary>
		/// Obtiene las promociones de productos base.
		/// </summary>
		/// <returns>The promos p bas async.</returns>
		public async Task<GenericListCallResult<PromocionProdBaseDTO>> GetPromocionesProdBase()
		{
			var dataService = new RestRequest(string.Format(@"getPromosPB/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<PromocionProdBaseDTO>();
		}

		/// <summary>
		/// Obtiene las promocioles de productos premio.
		/// </summary>
		/// <returns>The promos p premio async.</returns>
		public async Task<GenericListCallResult<PromocionProdPremioDTO>> GetPromocionesProdPremio()
		{
			var dataService = new RestRequest(string.Format(@"getPromosPP/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<PromocionProdPremioDTO>();
		}

		/// <summary>
		/// Obtiene las promociones por dominio tipo cliente.
		/// </summary>
		/// <returns>The promos dominio tipo cliente async.</returns>
		public async Task<GenericListCallResult<PromoDominioTipoClienteDTO>> GetPromocionesTiposCliente()
		{
			var dataService = new RestRequest(string.Format(@"getPromosTC/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<PromoDominioTipoClienteDTO>();
		}

		/// <summary>
		/// Obtiene las promociones por dominio ubicacion.
		/// </summary>
		/// <returns>The promos dominio ubicacion async.</returns>
		public async Task<GenericListCallResult<PromoDominioUbicacionDTO>> GetPromocionesUbicaciones()
		{
			var dataService = new RestRequest(string.Format(@"getPromosUbic/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<PromoDominioUbicacionDTO>();
		}

		/// <summary>
		/// Obtiene los datos de proveedores
		/// </summary>
		/// <returns>The proveedores async.</returns>
		public async Task<GenericListCallResult<ProveedorDTO>> GetProveedores()
		{
			var dataService = new RestRequest(string.Format(@"getProveedores/{0}", AutenticacionBL.Credentials));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<ProveedorDTO>();
		}

		/// <summary>
		/// obtenemos las tasas de cambio disponibles
		/// </summary>
		/// <returns>The tasas async.</returns>
		public async Task<GenericListCallResult<TasaCambio>> GetTasasCambio()
		{
			var dataService = new RestRequest(string.Format(@"getTasas/{0}", AutenticacionBL.Credentials));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<TasaCambio>();
		}

		/// <summary>
		/// Obtiene los tipos de cliente.
		/// </summary>
		/// <returns>The tipos cliente async.</returns>
		public async Task<GenericListCallResult<TipoClienteDTO>> GetTiposCliente()
		{
			var dataService = new RestRequest(string.Format(@"getTiposCliente/{0}", AutenticacionBL.Credentials));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<TipoClienteDTO>();
		}

		/// <summary>
		/// Obtiene los valores catalogo por la categoria
		/// </summary>
		/// <returns>The valores cat async.</returns>
		/// <param name="catName">Cat name.</param>
		public async Task<GenericListCallResult<ValorCatalogo>> GetValoresCatalogo(String catName)
		{
			var dataService = new RestRequest(string.Format(@"getValoresCat/{0}/{1}", AutenticacionBL.Credentials, EscapeSegment(catName)));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<ValorCatalogo>();
		}

		/// <summary>
		/// Obtiene los datos de vencidos
		/// </summary>
		/// <returns>The vencidos async.</returns>
		/// <param name="SucursalID">Sucursal I.</param>
		public async Task<GenericListCallResult<CVencido>> GetVencidosAsync(long SucursalID)
		{
			var dataService = new RestRequest(string.Format(@"getVencidos/{0}/{1}", AutenticacionBL.Credentials, SucursalID));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<CVencido>();
		}

		/// <summary>
		/// Obtiene las ventas
		/// </summary>
		/// <returns>The ventas async.</returns>
		/// <param name="tipo">Tipo.</param>
		/// <param name="fi">Fi.</param>
		/// <param name="ff">Ff.</param>
		public async Task<GenericListCallResult<CVenta>> GetVentasVendedor(string tipo, int fi, int ff)
		{
			var dataService = new RestRequest(string.Format("ventas/{0}/{1}/{2}/{3}", AutenticacionBL.Credentials, EscapeSegment(tipo), fi, ff));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<CVenta>();
		}

		/// <summary>
		/// Verifica si hay conexion al servidor
		/// </summary>
		/// <returns><c>true</c> if s check server connectivity async; otherwise, <c>false</c>.</returns>
		public async Task<bool> IsServiceAvailable()
		{
			try
			{
				if (!App.Container.Get<IDeviceInfo>().IsInternetOn())
				{
					return false;
				}

				var client = new RestClient(new Uri(GetServiceUrl()))
				{
					Timeout = new TimeSpan(0, 0, 5)
				};

				var dataService = new RestRequest("check");
				var response = await client.Execute<bool>(dataService);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Obtiene el usuario.
		/// </summary>
		/// <returns>The user async.</returns>
		/// <param name="CodEmpresa">Cod empresa.</param>
		/// <param name="UserName">User name.</param>
		/// <param name="Password">Password.</param>
		public async Task<GenericListCallResult<Usuario>> GetUserAsync(string CodEmpresa, string UserName, string Password)
		{
			var dataService = new RestRequest(string.Format(@"login/{0}/{1}/{2}", EscapeSegment(CodEmpresa), EscapeSegment(UserName), EscapeSegment(Password)));
			var response = await this.ExecuteRequest(dataService);
			return response.Data.ToGeneric<Usuario>();
		}
	}
}
