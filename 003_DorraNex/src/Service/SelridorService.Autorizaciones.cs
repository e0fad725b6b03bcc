/*
 * Builds REST requests for login, connectivity and role checks, discount authorization, and
 * customer invoice, note, order and top-product queries, packing every argument into URL path
 * segments. Most methods hand the request to ExecuteRequest and turn its Data into a typed list
 * with ToGeneric or into a number with Convert. PingService and UserHasRol instead create a
 * RestClient from GetServiceUrl and read a bare boolean. Every call except login and ping starts
 * its path with AutenticacionBL.Credentials. Free-text arguments pass through EscapeSegment,
 * numbers are formatted as they are, and booleans become 1 or 0.
 */
using System;

using System.Threading.Tasks;
using RestSharp.Portable.HttpClient;
using RestSharp.Portable;
using MobileDataModel;
using MobileDataModel.DTO;

using DorraNex.BL;

namespace DorraNex.Service
{
    /// <summary>
    /// Clase genérica que accede los web services de Selridor, utiliza el objeto de acceso a datos (DAO por sus siglas en inglés)
    /// sqlite para tener la data en el dispositivo almacenada y evitar requerir internet constante.
    /// </summary>
    public partial class SelridorService : ISelridorService
    {
        /// <summary>
        /// Company, user and password form three path segments. Unlike the other calls there is no
        /// credentials segment, and the reply is converted to a list of Usuario.
        /// </summary>
        public async Task<GenericListCallResult<Usuario>> LoginUser(string CodEmpresa, string UserName, string Password)
        {
            // Escaping keeps each value inside its own segment: a password a/b is sent as a%2Fb,
            // so the route still has exactly three segments.
            var request = new RestRequest(string.Format("login/{0}/{1}/{2}", EscapeSegment(CodEmpresa),
                                                        EscapeSegment(UserName), EscapeSegment(Password)));

            var someObj = await this.ExecuteRequest(request);

            return someObj.Data.ToGeneric<Usuario>();
        }

        /// <summary>
        /// Null stays null, and string.Format prints a null argument as empty text, so a null
        /// codEstado produces an empty last segment such as .../1/0/ rather than an exception.
        /// </summary>
        private static string EscapeSegment(string value)
        {
            return value == null ? null : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Metodo que se utiliza para chequear si hay operatividad de internet en el dispositivo
        /// </summary>
        /// <returns>Se llama al webservice y retorna el valor nulo OK</returns>
        public async Task<bool> PingService()
        {
            // The URL is read again on each call. The check uses its own client and deserializes
            // the response body straight into a Boolean instead of going through ExecuteRequest.
            string baseUri = GetServiceUrl();

            var client = new RestClient(
                                        new Uri(baseUri)
                                       );
            var request = new RestRequest("check", Method.GET);

            var someObj = await client.Execute<Boolean>(request);

            return someObj.Data;
        }

        /// <summary>
        /// The server answer sits in Data.Data and is converted to Int64: a reply of 42 gives 42,
        /// and a null value gives 0.
        /// </summary>
        public async Task<long> SolicitarDescuento(long idCliente, long idSucursal, long referencia, string notas)
        {
            var request = new RestRequest(string.Format("solicDesc/{0}/{1}/{2}/{3}/{4}", AutenticacionBL.Credentials, idCliente,
                                                         idSucursal, referencia, EscapeSegment(notas)));
            var someObj = await this.ExecuteRequest(request);

            return Convert.ToInt64(someObj.Data.Data);
        }

        public async Task<GenericListCallResult<FacturaDTO>> GetFacturasCliente(long idSucursal, int fechaInic, int fechaFin,
                                                                           bool mostrarTodasSucursales, bool soloConSaldo,
                                                                           string codEstado)
        {
            // Segment order is credentials, branch, start, end, all-branches flag, with-balance
            // flag, status; with mostrarTodasSucursales true and soloConSaldo false the path ends
            // .../1/0/codEstado.
            var request = new RestRequest(string.Format("getFacturasCliente/{0}/{1}/{2}/{3}/{4}/{5}/{6}", AutenticacionBL.Credentials, idSucursal,
                                                         fechaInic, fechaFin,
                                                        (mostrarTodasSucursales) ? "1": "0",
                                                        (soloConSaldo) ? "1" : "0",
                                                        EscapeSegment(codEstado)
                                                        ));

            var someObj = await this.ExecuteRequest(request);

            return someObj.Data.ToGeneric<FacturaDTO>();
        }

        public async Task<GenericListCallResult<CCNotaCreditoDTO>> GetFacturasClienteNC(long idSucursal, int fechaInic, int fechaFin,
                                                                                    bool mostrarTodasSucursales, string codEstado)
        {
            // Same layout as the invoice query minus the with-balance flag, so six segments
            // instead of seven.
            var request = new RestRequest(string.Format("getNotasCreditoCliente/{0}/{1}/{2}/{3}/{4}/{5}", AutenticacionBL.Credentials,
                                                                    idSucursal, fechaInic, fechaFin,
                                                                    (mostrarTodasSucursales) ? "1" : "0", EscapeSegment(codEstado)
                                                                    ));

            var someObj = await this.ExecuteRequest(request);
            return someObj.Data.ToGeneric<CCNotaCreditoDTO>();

        }

        public async Task<GenericListCallResult<CCNotaDebitoDTO>> GetFacturasClienteND(long idSucursal, int fechaInic, int fechaFin,
                                                                                    bool mostrarTodasSucursales, string codEstado)
        {
            // Mirrors the credit-note query on the debit-note route; only the route name and
            // result type differ.
            var request = new RestRequest(string.Format("getNotasDebitoCliente/{0}/{1}/{2}/{3}/{4}/{5}", AutenticacionBL.Credentials,
                                                                idSucursal, fechaInic, fechaFin,
                                                                (mostrarTodasSucursales) ? "1" : "0", EscapeSegment(codEstado)
                                                                ));


            var someObj = await this.ExecuteRequest(request);
            return someObj.Data.ToGeneric<CCNotaDebitoDTO>();
        }

        public async Task<GenericListCallResult<CCPedido>> GetPedidosCliente(long idSucursal,
                                                                     int fechaInic,
                                                                     int fechaFin,
                                                                     string codEstado)
        {
            // The fifth segment is always a literal 0, so callers cannot choose it.
            var request = new RestRequest(string.Format("getPedidosCliente/{0}/{1}/{2}/{3}/{4}/{5}",
                                                            AutenticacionBL.Credentials,
                                                            idSucursal,
                                                            fechaInic,
                                                            fechaFin,
                                                            0,
                                                            EscapeSegment(codEstado)
                                                        ));
            // ConfigureAwait(false) lets the ToGeneric conversion below run off the caller's
            // synchronization context; the caller's own await still resumes where it started.
            var someObj = await this.ExecuteRequest(request).ConfigureAwait(false);
            return someObj.Data.ToGeneric<CCPedido>();
        }

        public async Task<GenericListCallResult<CCProductoMasComprado>> GetProductosMasCompradosCliente(long idSucursal,
                                                                             int fechaInic,
                                                                             int fechaFin)
        {
            // Like the order query, the last segment is fixed at 0 and no status is sent.
            var request = new RestRequest(string.Format("getProductosMasCompradosCliente/{0}/{1}/{2}/{3}/{4}",
                                                            AutenticacionBL.Credentials,
                                                            idSucursal,
                                                            fechaInic,
                                                            fechaFin,
                                                            0
                                                        ));

            var someObj = await this.ExecuteRequest(request);
            return someObj.Data.ToGeneric<CCProductoMasComprado>();
        }

        /// <summary>
        /// Retorna True si el usuario actual, tiene el rol consultado.
        /// </summary>
        public async Task<bool> UserHasRol (string Rol)
        {
            // Role name is escaped; the answer is a bare boolean, read with a direct client like
            // PingService.
            var request = new RestRequest(string.Format("userHasRol/{0}/{1}", AutenticacionBL.Credentials, EscapeSegment(Rol)));
            // A fresh client per call picks up the current GetServiceUrl value.
            var client = new RestClient(new Uri(GetServiceUrl()));

            var someObj = await client.Execute<Boolean>(request);
            return someObj.Data;
        }

        /// <summary>
        /// Retorna la autorizacion de la fecha indicada para realizar el cambio de descuentos
        /// </summary>
        public async Task<string> VerificarAutorizacionDescuento(int fecha, long idCliente, long idSucursal, long referencia)
        {
            // Returns Data.Data unchanged, so callers receive the server's text as it is.
            var request = new RestRequest(string.Format("verifAutorizDesc/{0}/{1}/{2}/{3}/{4}", AutenticacionBL.Credentials,
                                fecha, idCliente, idSucursal, referencia));
            var someObj = await this.ExecuteRequest(request);
            return someObj.Data.Data;
        }

        public async Task<int> VerificarClaveAutorizacionDescuento(int fecha, long idCliente, long idSucursal, long referencia, string clave)
        {
            // The key typed by the user is escaped like other free text; the numeric arguments
            // follow VerificarAutorizacionDescuento in the same order.
            var request = new RestRequest(string.Format("verifClaveDesc/{0}/{1}/{2}/{3}/{4}/{5}",
                                                            AutenticacionBL.Credentials, fecha, idCliente,
                                                            idSucursal, referencia, EscapeSegment(clave)));
            var someObj = await this.ExecuteRequest(request);
            // The reply is converted to Int32, so a reply of 1 gives 1 and a null value gives 0.
            return Convert.ToInt32(someObj.Data.Data);
        }

    }
}
