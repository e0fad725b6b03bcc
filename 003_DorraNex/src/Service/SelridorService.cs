using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MobileDataModel;
using RestSharp.Portable;
using MobileDataModel.ClientBO;
using MobileDataModel.Interfaces;
using Newtonsoft.Json;
using DorraNex.BL;
using RestSharp.Portable.HttpClient;
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;

namespace DorraNex.Service
{
    public class SelridorService: ISelridorService
    {
        /// <summary>
        /// This field is shared by every instance and is public, so it can be set directly. Once it
        /// holds a non-empty value, GetServiceUrl stops reading the settings. A later change to the
        /// configured server only takes effect after this field is cleared or reassigned.
        /// </summary>
        public static string SERVICE_URL;

        /*Antes de hacer un llamado se debera comprobar que la propiedad se haya cargado correctamente de otra manera el servicio no se comunicara*/
        public static string GetServiceUrl()
        {
            // An empty value counts as unset. The settings are read again on every call until they
            // supply a non-empty base.
            if (string.IsNullOrEmpty(SERVICE_URL))
            {
                SERVICE_URL = SettingsBL.GetSettings().UrlServer;
            }
            // The field keeps only the base address, and the service file name is appended on each
            // call. Storing the full path in SERVICE_URL would make the file name appear twice.
            return SERVICE_URL + "/SelridorService.svc";
        }

        /// <summary>
        /// Servicio que verificara y retornara un booleano indicando si se encuentra disponible el Web Service 
        /// </summary>
        public async Task<bool> IsServiceAvailable()
        {
            bool response = await PingService();
            return response;
        }
                
        /// <summary>
        /// Every ping failure gets the same connectivity message: no network, a server error or an
        /// empty body. The exception alone does not tell these cases apart.
        /// </summary>
        public async Task CheckServiceConnection()
        {
            if(await IsServiceAvailable()== false)
                throw new MessageException("CheckServiceConnection", "No se puede tener acceso al servidor, por favor, confirme que tenga conexión a internet y que el servidor esté en línea.");
        }

        /// <summary>
        /// Every service call goes through here, so these rules hold for all of them. The URL is
        /// resolved again and a new RestClient is built for each request. A response that comes
        /// back always has non-null Data. Any failure leaves as a MessageException, whether it came
        /// from the server, from an empty body or from the transport. The HTTP and JSON error check
        /// runs before the null-data check, so an error the server reports wins over the generic
        /// internal-server message.
        /// </summary>
        public async Task<IRestResponse<CallResult>> ExecuteRequest(IRestRequest request)
        {
            try
            {
                // A new client per call picks up any change made to SERVICE_URL since the previous
                // request.
                var client = new RestClient(SelridorService.GetServiceUrl());
                // The body is deserialized as the base CallResult. Callers then cast Data to a
                // specific result type with as, which yields null instead of throwing when the
                // object is not of that type. Methods that return such a cast directly return null
                // in that case.
                var response = await client.Execute<CallResult>(request);

                /*Se verifica que el json este sin errores, de lo contrario que los obtenga y lance el mensaje personalizado*/
                ExceptionHandlerBL.FromHttpResponse(response);

                /*Si la respuesta viene nula es porque la configuracion del servidor alojador del servicio esta mal realizada*/
                if (response.Data == null)
                    throw new MessageException(MensajeError.Codigos.InternalServerError, ((MessageException)MessageException.ERROR_INTERNO_WEBSERVER).Message);

                // Data is never null past this point.
                return response;
            }
            catch (MessageException me)
            {
                // MessageExceptions pass through unwrapped. The server's message, or the
                // internal-server message above, reaches the caller unchanged.
                throw me;
            }
            catch (Exception e)
            {
                // Anything else, such as a transport or deserialization failure, is wrapped with
                // this class name and method. Callers only ever see a MessageException.
                throw new MessageException(GetType().Name + " - ExecuteRequest", e);
            }
        }

        /// <summary>
        /// This is a POST with no parameters, and its body is ignored; only whether ExecuteRequest
        /// completes matters. Catching MessageException alone is enough, because ExecuteRequest
        /// turns every other exception into one. For any failure this method returns false instead
        /// of throwing.
        /// </summary>
        public async Task<bool> PingService()
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.PingService, Method.POST);       
                var response = await ExecuteRequest(request);
                return true;
            }
            catch (MessageException e)
            {
                return false;
            }
        }

        /// <summary>
        /// A Resultado other than exactly OK throws, with the server's Mensaje as the text. A
        /// response flagged InningunRegistro returns before the list is read, and an empty list is
        /// returned as is. All three successful paths return the same cast object, so callers must
        /// inspect InningunRegistro and ListaRespuesta themselves. A null ListaRespuesta on a
        /// response not flagged InningunRegistro reaches the caller as a MessageException tagged
        /// LoginUser through the general catch.
        /// </summary>
        public async Task<GenericListCallResult<Usuario>> LoginUser(string CodEmpresa, string UserName, string Password)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.LoginUser, Method.GET);       
                request.AddParameter("CodEmpresa", CodEmpresa, ParameterType.QueryString);
                request.AddParameter("UserName", UserName, ParameterType.QueryString);
                request.AddParameter("Password", Password, ParameterType.QueryString);
                var response = await ExecuteRequest(request);

                if (response.Data == null)
                {
                    throw new MessageException("LoginUser", new Exception("The service doesnt return a value."));
                }
                // The comparison is ordinal and case-sensitive, so only exactly OK passes.
                if (response.Data.Resultado != "OK")
                {
                    throw new MessageException(response.Data.Mensaje);
                }
                if (response.Data.InningunRegistro)
                {
                    return response.Data as GenericListCallResult<Usuario>;
                }

                if (response.Data.ListaRespuesta.Count <= 0)
                {
                    return response.Data as GenericListCallResult<Usuario>;
                }

                GenericListCallResult<Usuario> ret = response.Data as GenericListCallResult<Usuario>;
                return ret;
            }
            catch (MessageException sec)
            {
                throw sec;
            }
            catch (Exception e)
            {
                throw new MessageException("LoginUser", e);
            }
        }

        /// <summary>
        /// Unlike most calls here, this one never throws for a failed request. Controlled and
        /// unexpected errors both come back as a new CallResult whose CallError holds the message.
        /// Callers must check CallError instead of catching.
        /// </summary>
        public async Task<CallResult> CheckDevicePrefix(string PIN)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.CheckDevicePrefix, Method.GET);
                request.AddParameter("PIN", PIN, ParameterType.QueryString);
                var response = await ExecuteRequest(request);

                return response.Data;
            }
            catch (MessageException e)
            {
                return new CallResult()
                {
                    CallError = e.Message
                };
            }
            catch (Exception e)
            {
                return new CallResult()
                {
                    CallError = e.Message
                };
            }
        }

        /// <summary>
        /// Same contract as CheckDevicePrefix: failures come back in CallError, not as exceptions.
        /// </summary>
        public async Task<CallResult> GetDevicePrefix(string PIN)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetDevicePrefix, Method.GET);
                request.AddParameter("PIN", PIN, ParameterType.QueryString);
                var response = await ExecuteRequest(request);

                return response.Data;
            }
            catch (MessageException e)
            {
                return new CallResult()
                {
                    CallError = e.Message
                };
            }
            catch (Exception e)
            {
                return new CallResult()
                {
                    CallError = e.Message
                };
            }
        }

        /// <summary>
        /// Like GetParams, GetTasasCambio, GetValoresCatalogo and GetDatosUsuario, this request is
        /// sent without going through SetParams.
        /// </summary>
        public async Task<GenericListCallResult<MobileDataModel.MaxIdsDocumentos>> GetMaxIds()
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetMaxIds, Method.GET);

                var response = await ExecuteRequest(request);
          
                return response.Data as GenericListCallResult<MaxIdsDocumentos>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetParams", e);
            }
        }

        public async Task<GenericListCallResult<MobileDataModel.Param>> GetParams()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetParams, Method.GET);

                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<MobileDataModel.Param>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetParams", e);
            }
        }

        /// <summary>
        /// The role goes into the resource path through String.Format on FuncionService.UserHasRol,
        /// not into the query string. It is not query-encoded and must be valid as part of a path.
        /// When Data is not a tipoBLValrCatalogoGrpBool, the as cast gives null and the member
        /// access throws. The general catch turns that into a MessageException.
        /// </summary>
        public async Task<bool> UserHasRol(string Rol)
        {
            try
            {
                RestRequest request = new RestRequest(String.Format(FuncionService.UserHasRol, Rol), Method.GET);

                var response = await ExecuteRequest(request);

                if (response.Data == null)
                {
                    throw new MessageException("LoginUser", new Exception("The service doesnt return a value."));
                }
                if (response.Data.Resultado != "OK")
                {
                    throw new MessageException(response.Data.Mensaje);
                }
                return (bool)(response.Data as tipoBLValrCatalogoGrpBool).valrCatalogoGrpBool;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("SelridorService - UserHasRol", e);
            }
        }

        /// <summary>
        /// catName is sent as an encoded query value, so spaces and reserved characters in it are
        /// escaped.
        /// </summary>
        public async Task<GenericListCallResult<MobileDataModel.ValorCatalogo>> GetValoresCatalogo(string catName)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetValoresCatalogo, Method.GET);
                request.AddParameter("catName", catName, ParameterType.QueryString);
                var response = await ExecuteRequest(request);
                
                return response.Data as GenericListCallResult<ValorCatalogo>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetValoresCatalogo", e);
            }
        }

        /// <summary>
        /// The resource called is FuncionService.GetDatosVendedor. LoginUsuario goes as an encoded
        /// query value.
        /// </summary>
        public async Task<GenericListCallResult<Usuario>> GetDatosUsuario(string LoginUsuario)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetDatosVendedor, Method.GET);
                request.AddParameter("LoginUsuario", LoginUsuario, ParameterType.QueryString);
                var response = await ExecuteRequest(request);
                
                return response.Data as GenericListCallResult<Usuario>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetDatosUsuario", e);
            }
        }

        public async Task<GenericListCallResult<MobileDataModel.TasaCambio>> GetTasasCambio()
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetTasasCambio, Method.GET);
                var response = await ExecuteRequest(request);

                return response.Data as GenericListCallResult<MobileDataModel.TasaCambio>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetTasasCambio", e);
            }
        }
  
        /// <summary>
        /// SucursalID is a long, so its text is only digits and an optional minus sign, and it can
        /// go into the query without encoding. SetParams runs after the parameters are added and
        /// before the request is sent. Every list call below follows the same order.
        /// </summary>
        public async Task<GenericListCallResult<ClienteDTO>> GetClientes(long SucursalID)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetClientes, Method.GET);

                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);

                string content = ParametrosBL.SetParams(request);


                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ClienteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetClientes", e);
            }
        }

        public async Task<GenericListCallResult<NotaClienteDTO>> GetNotasClientes(long SucursalID)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetNotasClientes, Method.GET);
                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<NotaClienteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetNotasClientes", e);
            }
        }

        public async Task<GenericListCallResult<FacturaDTO>> GetFacturasConSaldo(long SucursalID)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetFacturasConSaldo, Method.GET);
                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<FacturaDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetFacturasConSaldo", e);
            }
        }

        public async Task<GenericListCallResult<ClienteDescuentoProveedorDTO>> GetDescClientesPorProv(long SucursalID)
        {
            try
            {
                //Se crea la peticion
                RestRequest request = new RestRequest(FuncionService.GetDescClientesPorProv, Method.GET);
                //Se agregan los parametros al GET
                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                //Se ejecuta la peticion
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ClienteDescuentoProveedorDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetDescClientesPorProv", e);
            }
        }

        public async Task<GenericListCallResult<FacturaMontoProveedorDTO>> GetFacturaMontosProveedor(long SucursalID)
        {
            try
            {
                //Se crea la peticion
                RestRequest request = new RestRequest(FuncionService.GetFacturaMontosProveedor, Method.GET);
                //Se agregan los parametros al GET
                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                //Se ejecuta la peticion
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<FacturaMontoProveedorDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetFacturaMontosProveedor", e);
            }
        }

        public async Task<GenericListCallResult<FacturaPromocionCobroDTO>> GetFacturaPromocionesCobro(long SucursalID)
        {
            try
            {
                //Se crea la peticion
                RestRequest request = new RestRequest(FuncionService.GetFacturaPromocionesCobro, Method.GET);
                //Se agregan los parametros al GET
                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                //Se ejecuta la peticion
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<FacturaPromocionCobroDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetFacturaPromocionesCobro", e);
            }
        }

        public async Task<GenericListCallResult<CCNotaDebitoDTO>> GetNotasDebitoClientes(long SucursalID)
        {
            try
            {
                //Se crea la peticion
                RestRequest request = new RestRequest(FuncionService.GetNotasDebitoClientes, Method.GET);
                //Se agregan los parametros al GET
                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                //Se ejecuta la peticion
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<CCNotaDebitoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetNotasDebitoClientes", e);
            }
        }

        public async Task<GenericListCallResult<CCNotaCreditoDTO>> GetNotasCreditoClientes(long SucursalID)
        {
            try
            {
                //Se crea la peticion
                RestRequest request = new RestRequest(FuncionService.GetNotasCreditoClientes, Method.GET);
                //Se agregan los parametros al GET
                request.AddParameter("SucursalID", SucursalID, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                //Se ejecuta la peticion
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<CCNotaCreditoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetNotasCreditoClientes", e);
            }
        }

        /// <summary>
        /// The product calls take ProductoId the same way the customer calls take SucursalID: added
        /// unencoded, then SetParams, then ExecuteRequest.
        /// </summary>
        public async Task<GenericListCallResult<ProductoDTO>> GetProductos(long ProductoId)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetProductos, Method.GET);

                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);

                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ProductoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetProductos", e);
            }
        }

        public async Task<GenericListCallResult<NotaProductoDTO>> GetNotasProductos(long ProductoId)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetNotasProductos, Method.GET);
                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<NotaProductoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetNotasProductos", e);
            }
        }

        public async Task<GenericListCallResult<ProductoEspecialidadDTO>> GetEspecialidadesProductos(long ProductoId)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetEspecialidadesProductos, Method.GET);
                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ProductoEspecialidadDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetEspecialidadesProductos", e);
            }
        }

        public async Task<GenericListCallResult<ProductoPrecioDTO>> GetPrecios(long ProductoId)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetPrecios, Method.GET);
                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);

               
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ProductoPrecioDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPrecios", e);
            }
        }

        public async Task<GenericListCallResult<ProductoBonificacionDTO>> GetBonificaciones(long ProductoId)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetBonificaciones, Method.GET);
                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ProductoBonificacionDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetBonificaciones", e);
            }
        }

        public async Task<GenericListCallResult<LoteDTO>> GetLotes(long ProductoId)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetLotes, Method.GET);

                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);

                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<LoteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetLotes", e);
            }
        }

        public async Task<GenericListCallResult<ExistenciaDTO>> GetExistencias(long ProductoId)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetExistencias, Method.GET);

                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);

                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ExistenciaDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetExistencias", e);
            }
        }

        public async Task<GenericListCallResult<ProductoImagenDTO>> GetImagenProducto(long ProductoId)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetImagenProductoFromDB, Method.GET);
                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ProductoImagenDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetImagenProducto", e);
            }
        }

        /// <summary>
        /// This calls the GetImagenProducto resource, while GetImagenProducto above calls
        /// GetImagenProductoFromDB. This variant never returns null. A response of another type is
        /// replaced by a fresh CallResultFotoProducto, and so is one whose CallError is anything
        /// other than the empty string, including null. A caller therefore receives the same empty
        /// object for a server-reported error as for a missing result.
        /// </summary>
        public async Task<MobileDataModel.CallContracts.CallResultFotoProducto> GetImagenProducto2(long ProductoId)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetImagenProducto, Method.GET);
                request.AddParameter("ProductoId", ProductoId, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);

                CallResultFotoProducto tempvar = response.Data as CallResultFotoProducto;

                return (tempvar == null || tempvar.CallError != "") ? new CallResultFotoProducto() : tempvar;

            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetImagenProducto", e);
            }
        }

        /// <summary>
        /// The promotion and catalogue lists take no filter. SetParams is still applied to the bare
        /// request before sending.
        /// </summary>
        public async Task<GenericListCallResult<PromocionDTO>> GetPromociones()
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetPromociones, Method.GET);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PromocionDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPromociones", e);
            }
        }

        public async Task<GenericListCallResult<PromoDominioTipoClienteDTO>> GetPromocionesTiposCliente()
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetPromocionesTiposCliente, Method.GET);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PromoDominioTipoClienteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPromocionesTiposCliente", e);
            }
        }

        public async Task<GenericListCallResult<PromoDominioCatClienteDTO>> GetPromocionesCatClientes()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetPromocionesCatClientes, Method.GET);

                string content = ParametrosBL.SetParams(request);


                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PromoDominioCatClienteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPromocionesCatClientes", e);
            }
        }

        public async Task<GenericListCallResult<PromoDominioClienteDTO>> GetPromocionesClientes()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetPromocionesClientes, Method.GET);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PromoDominioClienteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPromocionesClientes", e);
            }
        }

        public async Task<GenericListCallResult<PromoDominioUbicacionDTO>> GetPromocionesUbicaciones()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetPromocionesUbicaciones, Method.GET);

                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);

                return response.Data as GenericListCallResult<PromoDominioUbicacionDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPromocionesUbicaciones", e);
            }
        }

        public async Task<GenericListCallResult<PromocionProdBaseDTO>> GetPromocionesProdBase()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetPromocionesProdBase, Method.GET);

                string content = ParametrosBL.SetParams(request);


                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PromocionProdBaseDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPromocionesProdBase", e);
            }
        }

        public async Task<GenericListCallResult<PromocionProdPremioDTO>> GetPromocionesProdPremio()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetPromocionesProdPremio, Method.GET);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PromocionProdPremioDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPromocionesProdPremio", e);
            }
        }

        public async Task<GenericListCallResult<TipoClienteDTO>> GetTiposCliente()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetTiposCliente, Method.GET);
                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<TipoClienteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetTiposCliente", e);
            }
        }

        public async Task<GenericListCallResult<CategoriaClienteDTO>> GetCategsCliente()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetCategsCliente, Method.GET);

                string content = ParametrosBL.SetParams(request);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<CategoriaClienteDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetCategsCliente", e);
            }
        }

        public async Task<GenericListCallResult<ProveedorDTO>> GetProveedores()
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetProveedores, Method.GET);

                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<ProveedorDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetProveedores", e);
            }
        }

        /// <summary>
        /// The order is serialized with Json.NET, passed through SetContent and sent as the raw
        /// JSON body of a POST.
        /// </summary>
        public async Task<GenericListCallResult<PedidoDTO>> EnviarPedido(NuevoPedidoRequestData pedido)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.EnviarPedido, Method.POST);
                string content = ParametrosBL.SetContent(JsonConvert.SerializeObject(pedido));
                request.AddParameter("application/json", content, ParameterType.RequestBody);
                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PedidoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("EnviarPedido", e);
            }
        }

        public async Task<GenericListCallResult<PedidoDTO>> GetPedido(long id)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.GetPedido, Method.GET);

                request.AddParameter("id", id, ParameterType.QueryStringWithoutEncode);
                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PedidoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPedido", e);
            }
        }

        public async Task<GenericListCallResult<PedidoDTO>> GetPedidoByRef(int id)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetPedidoByRef, Method.GET);

                request.AddParameter("id", id, ParameterType.QueryStringWithoutEncode);

                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);
                return response.Data as GenericListCallResult<PedidoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetPedidoByRef", e);
            }
        }

        /// <summary>
        /// The resource path is prefixed with Globals.servicioSelridor and a slash, which no other
        /// call here does. The order id travels in the reqpedido header, not in the query or body.
        /// </summary>
        public async Task<GenericListCallResult<MobileDataModel.DTO.PedidoDTO>> AnularPedido(long id)
        {
            try
            {
                //Se crea la peticion
                RestRequest request = new RestRequest(Globals.servicioSelridor + "/" + FuncionService.AnularPedido, Method.POST);
                //Se asigna el encabezado de la peticion
                request.AddHeader("reqpedido", id.ToString());
                //Se ejecuta la peticion
                var response = await ExecuteRequest(request);
                //Se retorna la respuesta
                return response.Data as GenericListCallResult<MobileDataModel.DTO.PedidoDTO>;
            }
            catch (MessageException me)
            {
                //Se lanza la exceccion que controlada
                throw me;
            }
            catch (Exception e)
            {
                //Se lanza la exceccion de manera general
                throw new MessageException("AnularPedido", e);
            }
        }

        /// <summary>
        /// These parameters are added without a type, so they use RestSharp's GetOrPost default. On
        /// a GET that places them in the query string, encoded, unlike the unencoded parameters
        /// used by the list calls in this class.
        /// </summary>
        public async Task<GenericListCallResult<MobileDataModel.CVenta>> GetVentasVendedor(string tipo, int fi, int ff)
        {
            try
            {
                //Se crea la peticion
                var request = new RestRequest(FuncionService.GetVentasVendedor, Method.GET);
                //Se añaden los parametros
                request.AddParameter("tipo", tipo);
                request.AddParameter("fi", fi);
                request.AddParameter("ff", ff);
                //Se ejecuta la peticion
                var response = await ExecuteRequest(request);
                //Se retorna la respuesta
                return response.Data as GenericListCallResult<MobileDataModel.CVenta>;
            }
            catch (MessageException me)
            {
                //Se lanza la excepción
                throw me;
            }
            catch (Exception e)
            {
                //Se lanza la excepción
                throw new MessageException("GetVentasVendedor", e);
            }
        }

        /// <summary>
        /// The receipt's fields travel as request headers. Only the items list goes in the JSON
        /// body, serialized with Json.NET and then passed through SetArrayContent.
        /// </summary>
        public async Task<GenericListCallResult<MobileDataModel.CallContracts.RespuestaEnviarReciboDTO>> EnviarRecibo(ReciboRequestData recibo)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.EnviarRecibo, Method.POST);

                request.AddHeader("requerter", recibo.AppIdOriginador);
                request.AddHeader("reqcobrador", recibo.WsCodigoCobrador);
                // bool.ToString gives True or False, so lowering it sends true or false.
                request.AddHeader("reqind", recibo.WsIndAplicarRetencion.ToString().ToLower());
                request.AddHeader("reqdes", recibo.WsPrcRetencion.ToString());
                request.AddHeader("reqdoc", recibo.WsNumDocumento);
                request.AddHeader("reqforma", recibo.WsIdFormaPago);
                request.AddHeader("reqnota", recibo.WsNota);
                request.AddHeader("reqsuc", recibo.WsIdNegocio);
                request.AddHeader("reqfecha", recibo.WsFecha);

                string content = ParametrosBL.SetArrayContent(JsonConvert.SerializeObject(recibo.WsItems));

                request.AddParameter("application/json", content, ParameterType.RequestBody);

                var response = await ExecuteRequest(request);
               
                // When the server flags no records, a new result is built. It copies the status
                // fields and always carries an empty, non-null list, so in that case callers can
                // iterate ListaRespuesta without a null check. Any other response is cast with as
                // and is null if the object is not of the requested type.
                GenericListCallResult<RespuestaEnviarReciboDTO> temp = null;
                if (response.Data != null)
                {
                    if (response.Data.InningunRegistro)
                    {
                        temp = new GenericListCallResult<RespuestaEnviarReciboDTO>();
                        temp.CallError = response.Data.CallError;
                        temp.Resultado = response.Data.Resultado;
                        temp.InningunRegistro = response.Data.InningunRegistro;
                        temp.Mensaje = response.Data.Mensaje;
                        temp.ListaRespuesta = new List<RespuestaEnviarReciboDTO>();
                    }
                }

                GenericListCallResult<RespuestaEnviarReciboDTO> ret =
                    (temp != null) ? temp : response.Data as GenericListCallResult<RespuestaEnviarReciboDTO>;

                return ret;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("EnviarRecibo", e);
            }
        }

        /// <summary>
        /// Every input travels in a request header on a GET, with nothing in the query or body. The
        /// direct cast to tipoBLInt64CallResult throws InvalidCastException when Data is another
        /// type. That exception is wrapped as a MessageException tagged SolicitarDescuento.
        /// </summary>
        public async Task<long> SolicitarDescuento(long idCliente, long idSucursal, long referencia, string notas)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.SolicitarDescuento, Method.GET);

                request.AddHeader("reqCliente", idCliente.ToString());
                request.AddHeader("reqSucursal", idSucursal.ToString());
                request.AddHeader("reqPedido", referencia.ToString());
                request.AddHeader("reqNota", notas);

                var response = await ExecuteRequest(request);

                return ((tipoBLInt64CallResult)response.Data).BLInt64;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("SolicitarDescuento", e);
            }
        }

        /// <summary>
        /// All values are sent in headers on a POST. The returned BLString must be a whole number
        /// within Int32 range. Int32.Parse throws on null, non-numeric or out-of-range text, and
        /// each of those reaches the caller as a MessageException tagged with this method. Parsing
        /// follows the current culture's number format.
        /// </summary>
        public async Task<int> VerificarClaveAutorizacionDescuento(int fecha, long idCliente, long idSucursal, long referencia, string clave)
        {
            try
            {

                RestRequest request = new RestRequest(FuncionService.VerifClavAutoImgDscto, Method.POST);

                request.AddHeader("reqFecha", fecha.ToString());
                request.AddHeader("reqCliente", idCliente.ToString());
                request.AddHeader("reqSucursal", idSucursal.ToString());
                request.AddHeader("reqReferencia", referencia.ToString());
                request.AddHeader("reqAutorizacion", clave);

                var response = await ExecuteRequest(request);

                return Int32.Parse(((tipoBLStringCallResult)response.Data).BLString);
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("VerificarClaveAutorizacionDescuento", e);
            }
        }

        public async Task<string> VerificarAutorizacionDescuento(int fecha, long idCliente, long idSucursal, long referencia)
        {
            try
            {   
                RestRequest request = new RestRequest(FuncionService.VerifAutoImgDscto, Method.GET);

                request.AddHeader("reqFecha", fecha.ToString());
                request.AddHeader("reqCliente", idCliente.ToString());
                request.AddHeader("reqSucursal", idSucursal.ToString());
                request.AddHeader("reqReferencia", referencia.ToString());

                var response = await ExecuteRequest(request);

                return ((tipoBLStringCallResult)response.Data).BLString;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("VerificarAutorizacionDescuento", e);
            }
        }

        /// <summary>
        /// idsRocs is passed as one encoded query value named strIdsRocs. How several ids are
        /// joined inside it is left to the caller and the server.
        /// </summary>
        public async Task<GenericListCallResult<ReciboEstadoDTO>> GetEstadosRocs(string idsRocs)
        {
            try
            {
                RestRequest request = new RestRequest(FuncionService.GetStatusRecibo, Method.GET);

                request.AddParameter("strIdsRocs", idsRocs, ParameterType.QueryString);

                string content = ParametrosBL.SetParams(request);

                var response = await ExecuteRequest(request);
               
                return response.Data as GenericListCallResult<ReciboEstadoDTO>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetEstadosRocs", e);
            }
        }

        /// <summary>
        /// The three flags and the two dates go into the query unencoded. Only a null
        /// ListaRespuesta is replaced here, by a made-up OK result flagged InningunRegistro with an
        /// empty list. Data itself is never null after ExecuteRequest. An empty but non-null list
        /// is returned as received, and the final as cast can still yield null.
        /// </summary>
        public async Task<GenericListCallResult<MobileDataModel.CCobro>> GetCobroColector(bool delDia, bool deSemana, bool deMes, int fechaInic, int fechaFin)
        {
            try
            {
                //Se construye la peticion del GET
                RestRequest request = new RestRequest(FuncionService.GetCobroColector, Method.GET);

                //Se añaden los parametros de la peticion del GET
                request.AddParameter("delDia", delDia, ParameterType.QueryStringWithoutEncode);
                request.AddParameter("deSemana", deSemana, ParameterType.QueryStringWithoutEncode);
                request.AddParameter("deMes", deMes, ParameterType.QueryStringWithoutEncode);
                request.AddParameter("fechaInic", fechaInic, ParameterType.QueryStringWithoutEncode);
                request.AddParameter("fechaFin", fechaFin, ParameterType.QueryStringWithoutEncode);

                //Se ejecuta el llamado del Web Service
                var response = await ExecuteRequest(request);
               
                //Si la respuesta viene nula o con registros en 0, se retorna una instancia vacia
                if (response.Data == null || response.Data.ListaRespuesta == null)
                    return new GenericListCallResult<MobileDataModel.CCobro>() { Resultado = "OK", InningunRegistro = true, ListaRespuesta = new List<MobileDataModel.CCobro>() };

                //Se retorna el resultado si todo salio bien
                return response.Data as GenericListCallResult<MobileDataModel.CCobro>;
            }
            catch (MessageException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new MessageException("GetCobroColector", e);
            }
        }
    }
}
