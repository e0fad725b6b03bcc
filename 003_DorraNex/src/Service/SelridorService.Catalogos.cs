/*
 * Client calls to a REST service for catalog, order and account data. Apart from the observations
 * call, each method builds a relative path from AutenticacionBL.Credentials, often
 * AutenticacionBL.UsuarioVendedor, and an id or flags. It then sends the path through
 * ExecuteRequest and turns response.Data into a typed list with ToGeneric<T>. The static
 * AutenticacionBL values are read at call time, so they must be set before any of these calls. The
 * observations call sends its argument as a POST body through its own RestClient and returns the
 * CallResult unconverted.
 */
using System;
using System.Threading.Tasks;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;
using MobileDataModel;
using MobileDataModel.DTO;
using MobileDataModel.CallContracts;
using DorraNex.BL;
using Ninject;

namespace DorraNex.Service
{
    public partial class SelridorService : ISelridorService
    {
        /// <summary>
        /// Format used by GetPromosClienteColector: {0} takes the credentials and {1} the vendor
        /// user, so no id segment follows.
        /// </summary>
        private const string REST_SERVICE_GET_PROMOS_COLECTOR_CLIENTES = "getPromosCientes/{0}/{1}";

        /// <summary>
        /// Unlike the other methods here, this one sends data in the request body rather than in
        /// path segments.
        /// </summary>
        public async Task<CallResult> GetObservacionesColocacionDevolucion(DevolucionRequestData dev)
        {
            RestRequest request = new RestRequest("getObservacionesDevolucion", Method.POST);
            request.AddBody(dev);

            // A new RestClient is made for each call against GetServiceUrl(), and ExecuteRequest
            // is bypassed. response.Data is returned as it comes back, with no ToGeneric
            // conversion.
            var response = await new RestClient(new Uri(GetServiceUrl())).Execute<CallResult>(request);
            return response.Data;
        }

        public async Task<GenericListCallResult<NotaProductoDTO>> GetNotasProductos(long ProductoId)
        {
            // The path has three segments: credentials, vendor user and the product id, in that
            // order.
            RestRequest request = new RestRequest(String.Format("getNotasProd/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<NotaProductoDTO>();
        }

        public async Task<GenericListCallResult<CFormaPago>> ConsultaFormaPago(bool delDia, bool deSemana, bool deMes, int fechaInic, int fechaFin)
        {
            // Each flag becomes a "1" or "0" segment after the credentials, followed by the two
            // integer bounds. For example, delDia=true, deSemana=false, deMes=true, fechaInic=5,
            // fechaFin=9 gives getPagosColector/{cred}/1/0/1/5/9.
            RestRequest request = new RestRequest(String.Format("getPagosColector/{0}/{1}/{2}/{3}/{4}/{5}", AutenticacionBL.Credentials,
                delDia ? "1" : "0",
                deSemana ? "1" : "0",
                deMes ? "1" : "0",
                fechaInic, fechaFin));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<CFormaPago>();
        }

        public async Task<GenericListCallResult<PedidoDTO>> GetPedido(long id)
        {
            // Only the credentials and the id go into the path; the vendor user is not sent.
            RestRequest request = new RestRequest(String.Format("getPedido/{0}/{1}", AutenticacionBL.Credentials, id));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<PedidoDTO>();
        } 

        public async Task<GenericListCallResult<PedidoDTO>> GetPedidoByRef(int id)
        {
            // Same shape as GetPedido but takes an int and hits getPedidoByRef, so the id is
            // looked up by reference rather than by primary key.
            RestRequest request = new RestRequest(String.Format("getPedidoByRef/{0}/{1}", AutenticacionBL.Credentials, id));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<PedidoDTO>();
        }

        public async Task<GenericListCallResult<ProductoDTO>> GetProductos(long ProductoId)
        {
            RestRequest request = new RestRequest(String.Format("getProductos/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<ProductoDTO>();
        }

        public async Task<GenericListCallResult<PromocionDTO>> GetPromociones()
        {
            // Promotions are scoped to the credentials and the vendor user only, with no product
            // or branch segment.
            var request = new RestRequest(string.Format("getPromos/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<PromocionDTO>();
        }

        public async Task<GenericListCallResult<ProductoPrecioDTO>> GetPrecios(long ProductoId)
        {
            RestRequest request = new RestRequest(String.Format("getPrecios/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<ProductoPrecioDTO>();
        }

        public async Task<GenericListCallResult<CCNotaCreditoDTO>> GetNotasCreditoClientes(long SucursalID)
        {
            // SucursalID is placed after the vendor user as the third segment. The debit-note call
            // below uses the same layout with a different route.
            RestRequest request = new RestRequest(String.Format("getNotasCredClientes/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<CCNotaCreditoDTO>();
        }

        public async Task<GenericListCallResult<CCNotaDebitoDTO>> GetNotasDebitoClientes(long SucursalID)
        {
            RestRequest request = new RestRequest(String.Format("getNotasDebClientes/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<CCNotaDebitoDTO>();
        }

        public async Task<GenericListCallResult<PromoDominioCatClienteDTO>> GetPromocionesCatClientes()
        {
            // Same two-segment layout as GetPromociones, but the result is typed as
            // per-client-category promotion entries.
            RestRequest request = new RestRequest(String.Format("getPromosCC/{0}/{1}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<PromoDominioCatClienteDTO>();
        } 

        public async Task<GenericListCallResult<PromoDominioClienteDTO>> GetPromosClienteColector()
        {   
            // The route comes from the class constant rather than an inline literal, but is filled
            // in the same way as the other two-segment calls.
            RestRequest request = new RestRequest(String.Format(REST_SERVICE_GET_PROMOS_COLECTOR_CLIENTES, AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<PromoDominioClienteDTO>();
        }

        public async Task<GenericListCallResult<Param>> GetParams()
        {
            // Parameters are requested with the credentials alone, so the result does not depend
            // on the vendor user.
            RestRequest request = new RestRequest(String.Format("getParams/{0}", AutenticacionBL.Credentials));
            var response = await ExecuteRequest(request);
            return response.Data.ToGeneric<Param>();
        }
    }
}
