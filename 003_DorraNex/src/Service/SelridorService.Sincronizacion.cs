/*
 * Sincronizacion calls to the remote service, each sent as a POST whose whole request is encoded
 * in the URL path, with no body. The path starts with AutenticacionBL.Credentials and usually
 * AutenticacionBL.UsuarioVendedor, so those values must be set before any call. Most methods send
 * through the shared ExecuteRequest helper and convert its untyped Data with ToGeneric into a
 * typed list result. GetDevicePrefix and GetImagenProducto2 instead build their own RestClient
 * from GetServiceUrl and deserialize a dedicated result type.
 */
using MobileDataModel.CallContracts;
using RestSharp.Portable;
using System;
using System.Threading.Tasks;
using MobileDataModel.DTO;
using DorraNex.BL;
using DorraNex.Utils;
using RestSharp.Portable.HttpClient;
using MobileDataModel;

namespace DorraNex.Service
{
    public partial class SelridorService : ISelridorService
    {
        /// <summary>
        /// Sends the PIN under the current credentials and returns the service's CallResult as
        /// deserialized.
        /// </summary>
        public async Task<CallResult> GetDevicePrefix(string PIN)
        {
            var request = new RestRequest(string.Format("getDevPrefix/{0}/{1}", AutenticacionBL.Credentials, PIN), Method.POST);
            // Goes straight to a new RestClient, so it skips ExecuteRequest and the
            // CheckServiceConnection step that GetImagenProducto2 performs.
            var client = new RestClient(new Uri(GetServiceUrl()));
            var response = await client.Execute<CallResult>(request);
            return response.Data;
        }

        public async Task<GenericListCallResult<ProductoEspecialidadDTO>> GetEspecialidadesProductos(long ProductoId)
        {
            // The product id is the last path segment, e.g. ProductoId 42 gives
            // "getEspecialidadesProd/{credentials}/{vendor}/42".
            var request = new RestRequest(string.Format("getEspecialidadesProd/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId), Method.POST);

            // ExecuteRequest returns an untyped response, so Data must be converted before the
            // caller gets typed items.
            var response = await ExecuteRequest(request);

            // ToGeneric turns the general list result into one typed to ProductoEspecialidadDTO;
            // each list method below repeats this with its own DTO.
            var result = response.Data.ToGeneric<ProductoEspecialidadDTO>();

            return result;
        }

        public async Task<GenericListCallResult<ReciboEstadoDTO>> GetEstadosRocs(string idsRocs)
        {
            // idsRocs is inserted into the path as passed, with no vendor segment, so the caller
            // must format the id list the way the service expects.
            var request = new RestRequest(string.Format("getEstadosRocs/{0}/{1}", AutenticacionBL.Credentials, idsRocs), Method.POST);

            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<ReciboEstadoDTO>();

            return result;
        }

        public async Task<GenericListCallResult<ExistenciaDTO>> GetExistencias(long ProductoId)
        {
            // Stock per product, with the same credentials, vendor and product id path layout as
            // the other product calls.
            var request = new RestRequest(string.Format("getExistencias/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId), Method.POST);
            
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<ExistenciaDTO>();

            return result;
        }

        public async Task<GenericListCallResult<FacturaMontoProveedorDTO>> GetFacturaMontosProveedor(long SucursalID)
        {
            // These invoice queries (amounts, collection promotions, balances, client notes) are
            // keyed by branch id instead of product id.
            var request = new RestRequest(string.Format("getFacturaMtosProv/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID), Method.POST);
           
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<FacturaMontoProveedorDTO>();

            return result;
        }

        public async Task<GenericListCallResult<FacturaPromocionCobroDTO>> GetFacturaPromocionesCobro(long SucursalID)
        {
            var request = new RestRequest(string.Format("getFacturaPromosCobro/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID), Method.POST);
            
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<FacturaPromocionCobroDTO>();

            return result;
        }

        public async Task<GenericListCallResult<FacturaDTO>> GetFacturasConSaldo(long SucursalID)
        {
            var request = new RestRequest(string.Format("getFacturas/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID), Method.POST);
            
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<FacturaDTO>();

            return result;
        }

        public async Task<GenericListCallResult<LoteDTO>> GetLotes(long ProductoId)
        {
            var request = new RestRequest(string.Format("getLotes/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId), Method.POST);
            
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<LoteDTO>();

            return result;
        }

        public async Task<GenericListCallResult<MaxIdsDocumentos>> GetMaxIds()
        {
            // Keyed by AutenticacionBL.PrefijoIds instead of the vendor, so the returned maximum
            // document ids belong to the device prefix obtained through GetDevicePrefix.
            var request = new RestRequest(string.Format("getMaxIds/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.PrefijoIds), Method.POST);
            
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<MaxIdsDocumentos>();

            return result;
        }

        public async Task<GenericListCallResult<NotaClienteDTO>> GetNotasClientes(long SucursalID)
        {
            var request = new RestRequest(string.Format("getNotasClientes/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID), Method.POST);
            
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<NotaClienteDTO>();

            return result;
        }

        /// <summary>
        /// Variant of GetImagenProducto that returns the photo result type CallResultFotoProducto
        /// instead of a generic list.
        /// </summary>
        public async Task<CallResultFotoProducto> GetImagenProducto2(long ProductoId)
        {
            var request = new RestRequest(string.Format("getFotosProd2/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId), Method.POST);

            // The connection check must finish before the request goes out, because the client
            // below is created directly and not through ExecuteRequest.
            await CheckServiceConnection();

            // A new RestClient is built per call from GetServiceUrl, so a change of service URL
            // affects the next call.
            var response = await new RestClient(new Uri(GetServiceUrl())).Execute<CallResultFotoProducto>(request);

            var result = response.Data;

            return result;

        }

        public async Task<GenericListCallResult<ProductoImagenDTO>> GetImagenProducto(long ProductoId)
        {
            // Uses the "getFotosProd" route and the shared ExecuteRequest path, returning the
            // images as ProductoImagenDTO items.
            var request = new RestRequest(string.Format("getFotosProd/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId), Method.POST);
            
            var response = await ExecuteRequest(request);

            var result = response.Data.ToGeneric<ProductoImagenDTO>();

            return result;
        }
    }
}
