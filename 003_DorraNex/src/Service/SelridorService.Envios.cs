/*
 * Wraps calls to a remote REST service as typed results. Most methods build a relative path from
 * AutenticacionBL credentials, the seller user and an id, or attach a body for POST. They then go
 * through ExecuteRequest, and ToGeneric turns the returned CallResult payload into a typed list
 * result. ExecuteRequest checks the service connection and sends through a new client bound to
 * GetServiceUrl, retrying on exceptions. NotificarDocumentos is static, so it builds its own
 * client and posts a flattened text summary of orders, receipts and returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorraNex.BL;
using MobileDataModel;
using MobileDataModel.DTO;
using DorraNex.Database;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;
using MobileDataModel.CallContracts;

namespace DorraNex.Service
{
    public partial class SelridorService : ISelridorService
   {
        public async Task<GenericListCallResult<ClienteDTO>> GetClientes(long SucursalID)
        {
                // Credentials and the seller user are read from AutenticacionBL when the call is
                // made, so they must be set before any of these requests are built.
                RestRequest request = new RestRequest(String.Format("getClientes/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID), Method.GET);
                
                // If the response has no data, the ToGeneric call runs on whatever Data holds; the
                // CallResult envelope is not inspected here.
                return (await ExecuteRequest(request)).Data.ToGeneric<ClienteDTO>();

                
        }

        public async Task<GenericListCallResult<ProductoBonificacionDTO>> GetBonificaciones(long ProductoId)
        {
            RestRequest request = new RestRequest(String.Format("getBonifs/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, ProductoId), Method.GET);

            return (await ExecuteRequest(request)).Data.ToGeneric<ProductoBonificacionDTO>();


        }

        public async Task<GenericListCallResult<CategoriaClienteDTO>> GetCategsCliente()
        {
            RestRequest request = new RestRequest(String.Format("getCategsCliente/{0}", AutenticacionBL.Credentials), Method.GET);

            return (await ExecuteRequest(request)).Data.ToGeneric<CategoriaClienteDTO>();


        }

        public async Task<GenericListCallResult<ClienteDescuentoProveedorDTO>> GetDescClientesPorProv(long SucursalID)
        {
            RestRequest request = new RestRequest(String.Format("getDescClientesProv/{0}/{1}/{2}", AutenticacionBL.Credentials, AutenticacionBL.UsuarioVendedor, SucursalID), Method.GET);

            return (await ExecuteRequest(request)).Data.ToGeneric<ClienteDescuentoProveedorDTO>();

        }

        public async Task<GenericListCallResult<MobileDataModel.Usuario>> GetDatosUsuario(String LoginUsuario)
        {
            RestRequest request = new RestRequest(String.Format("getDatosUsr/{0}/{1}", AutenticacionBL.Credentials, LoginUsuario), Method.GET);

            return (await ExecuteRequest(request)).Data.ToGeneric<MobileDataModel.Usuario>();

        }

       public async Task<GenericListCallResult<PedidoDTO>> EnviarPedido(NuevoPedidoRequestData pedido)
       {
               // The body sent below carries the order itself.
               RestRequest request = new RestRequest(String.Format("EnviarPedido",AutenticacionBL.Credentials), Method.POST);

               request.AddBody(pedido);

               return (await ExecuteRequest(request)).Data.ToGeneric<PedidoDTO>();

           
       }

       public async Task<GenericListCallResult<RespuestaEnviarReciboDTO>> EnviarRecibo(ReciboRequestData recibo)
       {
           RestRequest request = new RestRequest("enviarRecibo", Method.POST);

           request.AddBody(recibo);

           return (await ExecuteRequest(request)).Data.ToGeneric<RespuestaEnviarReciboDTO>();


       }

       /// <summary>
       /// Each boolean flag becomes a path segment of "1" or "0", followed by the two integer
       /// bounds. For example, (true, false, false, 5, 9) gives
       /// getCobroColector/{credentials}/1/0/0/5/9.
       /// </summary>
       public async Task<GenericListCallResult<CCobro>> GetCobroColector(bool delDia, bool deSemana, bool deMes, int fechaInic, int fechaFin)
       {
           RestRequest request = new RestRequest(String.Format("getCobroColector/{0}/{1}/{2}/{3}/{4}/{5}", AutenticacionBL.Credentials, (delDia) ? "1" : "0", (deSemana) ? "1" : "0", (deMes) ? "1" : "0", fechaInic, fechaFin), Method.GET);

           return (await ExecuteRequest(request)).Data.ToGeneric<CCobro>();

       }
      public static async Task<CallResult> NotificarDocumentos(List<SfaPedido> pedidos, List<SccReciboColector> recibos, List<SivDevolucion> devs)
       {
           // Each document becomes one line of a type tag and four pipe-separated fields, in the
           // order orders, then receipts, then returns. One order and one return join into
           // "PED|…~DEV|…". Empty lists produce an empty string before encoding. A null list
           // throws in its foreach.
           List<string> ll = new List<string>();
           foreach (var p in pedidos)
           {
               ll.Add(String.Format("PED|{0}|{1}|{2}|{3}", p.NumeroMovil, p.Fecha, p.NombreCliente, p.Total));
           }
           foreach (var r in recibos)
           {
               ll.Add(String.Format("RC|{0}|{1}|{2}|{3}", r.Referencia, r.Fecha, r.NombreCliente, r.TotalRecibo));
           }
           foreach (var d in devs)
           {
               ll.Add(String.Format("DEV|{0}|{1}|{2}|{3}", d.Referencia, d.Fecha, d.NombreCliente, d.Total));
           }
           var strLista = string.Join("~", ll.ToArray());

           // The joined text is passed through ToHexString before it is put in the body, so the
           // server receives that encoded form rather than the raw separators.
           strLista = SelridorService.ToHexString(strLista);
           NotifDocsRequestData data = new NotifDocsRequestData()
           {
               Credentials = AutenticacionBL.Credentials,
               Vendedor = AutenticacionBL.UsuarioVendedor,
               ListaDocs = strLista
           };

           RestRequest request = new RestRequest("notifDocs", Method.POST);

           request.AddBody(data);

           // This method is static and cannot use ExecuteRequest. It sends once, with no
           // connection check, no explicit timeout and no retry loop.
           RestClient client = new RestClient(new Uri(GetServiceUrl()));

           return (await client.Execute<CallResult>(request)).Data;
       }

        public async Task<GenericListCallResult<CDetalleFactura>> GetDetallesFacturaCCobro(long idFactura)
        {
            RestRequest request = new RestRequest(String.Format("getDetalleFactura/{0}/{1}", AutenticacionBL.Credentials, idFactura), Method.GET);

            return (await ExecuteRequest(request)).Data.ToGeneric<CDetalleFactura>();
        }


        public async Task<IRestResponse<CallResult>> ExecuteRequest(IRestRequest request)
        {
            // This connection check runs once per request, before the retry loop, not before each
            // attempt.
            await this.CheckServiceConnection();
            IRestResponse<CallResult> response = null;
            int nretries = 0;
            bool success = false;

            while (!success)
            {
                try
                {
                    // Each attempt builds a new client, so a change in the URL returned by
                    // GetServiceUrl is picked up on the next try.
                    RestClient client = new RestClient(new Uri(GetServiceUrl()));
                    
                    client.Timeout = new TimeSpan(0, 0, 30);
                    
                    response = await client.Execute<CallResult>(request);
                    
                    // A response that comes back without an exception ends the loop, whatever its
                    // content.
                    success = true;

                }
                catch (Exception ex)
                {
                    // There is no delay between attempts. After two failures the request is sent
                    // again, and the third exception raises a BusinessException that carries the
                    // last error message.
                    nretries++;
                    if (nretries >= 3)
                    {
                        throw new BusinessException(String.Format("No fue posible establecer una conexión con el servidor.\n\n{0}. \n\nPor favor inténtelo más tarde.", ex.Message));
                    }
                }
            }

            return response;
        }
    }
}
