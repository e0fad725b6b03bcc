// Stand-in (working replacement) of the company's back-office service "SelridorService": the routes
// the app's service client sends under /SelridorService.svc/ and the update files at the root,
// answered from the data in Datos. Written from the client's calls and what their callers read.
// Two routes under /backoffice/ do the back-office staff's part: approving an order that waits for
// validation and authorising an occasional discount request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MobileDataModel;
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelridorServer
{
    public class Servidor
    {
        public static void Main(string[] args)
        {
            Crear(args).Run();
        }

        /// <summary>
        /// Builds the server on the address given by --urls, with the seed data.json of the output
        /// folder. The data store is registered as the singleton Datos.
        /// </summary>
        public static WebApplication Crear(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = null);
            var datos = Datos.Cargar(Path.Combine(AppContext.BaseDirectory, "data.json"));
            builder.Services.AddSingleton(datos);
            var app = builder.Build();
            var srv = new Servidor(datos);
            app.MapGet("/version_droid.txt", () => Results.Text(datos.VersionDroid, "text/plain"));
            app.MapGet("/GarmeVan.apk", () => Results.File(Path.Combine(AppContext.BaseDirectory, "GarmeVan.apk"), "application/vnd.android.package-archive"));
            app.MapMethods("/SelridorService.svc/{**resto}", new[] { "GET", "POST" }, (Func<HttpContext, Task<IResult>>)srv.Atender);
            app.MapPost("/backoffice/pedidos/{referencia}/aprobar", (int referencia) => srv.AprobarPedido(referencia));
            app.MapPost("/backoffice/descuentos/{id}/autorizar", (long id) => srv.AutorizarDescuento(id));
            return app;
        }

        private const string MsgCredenciales = "Usuario o contraseña incorrectos.";

        private static readonly Dictionary<string, (long Id, string Desc)> Estados = new Dictionary<string, (long, string)>
        {
            ["PORVALIDAR"] = (2, "Por validar"), ["APROBADO"] = (3, "Aprobado"), ["FACTURADO"] = (4, "Facturado"),
            ["RECHAZADO"] = (5, "Rechazado"), ["ANULADO"] = (6, "Anulado"),
        };

        private readonly Datos d;

        public Servidor(Datos datos)
        {
            d = datos;
        }

        public async Task<IResult> Atender(HttpContext ctx)
        {
            // Segments are taken from the raw target: the credentials segment carries '|' and any
            // segment may be empty or hold an escaped '/'.
            string raw = ctx.Features.Get<IHttpRequestFeature>().RawTarget;
            int q = raw.IndexOf('?');
            if (q >= 0) raw = raw.Substring(0, q);
            raw = raw.Substring(raw.IndexOf(".svc/", StringComparison.OrdinalIgnoreCase) + 5);
            var s = raw.Split('/').Select(Uri.UnescapeDataString).ToArray();
            string cuerpo = null;
            if (HttpMethods.IsPost(ctx.Request.Method))
            {
                using (var r = new StreamReader(ctx.Request.Body, Encoding.UTF8))
                    cuerpo = await r.ReadToEndAsync();
            }
            object res;
            try
            {
                lock (d)
                    res = Ejecutar(s[0].ToLowerInvariant(), s, cuerpo);
            }
            catch (Exception ex)
            {
                res = new CallResult(false) { Ok = false, IsUnexpectedError = true, Message = ex.Message };
            }
            return Results.Text(JsonConvert.SerializeObject(res), "application/json; charset=utf-8", Encoding.UTF8);
        }

        /// <summary>
        /// Back office: approves the order with that reference (the app's number) while it waits for
        /// validation, so that the app's next status refresh sees it approved. Answers the new state.
        /// </summary>
        private IResult AprobarPedido(int referencia)
        {
            lock (d)
            {
                var g = d.Pedidos.FirstOrDefault(x => x.Pedido.NumeroMovil == referencia);
                if (g == null) return Rechazo("El pedido no existe en la oficina central.");
                if (g.Pedido.CodEstado != "PORVALIDAR") return Rechazo("El pedido no está por validar: " + g.Pedido.DescEstado + ".");
                CambiarEstado(g.Pedido, "APROBADO");
                return Results.Text(g.Pedido.CodEstado);
            }
        }

        /// <summary>
        /// Back office: authorises the occasional discount request with that id (numbered from 1 in
        /// each run) and answers the key it generates: the app gets it at its next authorisation
        /// check, or takes it typed when offline.
        /// </summary>
        private IResult AutorizarDescuento(long id)
        {
            lock (d)
            {
                var sd = d.SolicitudesDescuento.FirstOrDefault(x => x.Id == id);
                if (sd == null) return Rechazo("La solicitud no existe.");
                sd.Estado = "AUTORIZADA";
                sd.Clave ??= Random.Shared.Next(100000, 1000000).ToString();
                return Results.Text(sd.Clave);
            }
        }

        private static IResult Rechazo(string mensaje)
        {
            return Results.Text(mensaje, "text/plain; charset=utf-8", Encoding.UTF8, 400);
        }

        private object Ejecutar(string op, string[] s, string cuerpo)
        {
            string S(int i) => i < s.Length ? s[i] : "";
            long L(int i) => long.TryParse(S(i), out long v) ? v : 0;
            int I(int i) => (int)L(i);
            bool B(int i) => S(i) == "1" || S(i).Equals("true", StringComparison.OrdinalIgnoreCase);

            switch (op)
            {
                case "check":
                    return true;
                case "login":
                    var u = d.Cuentas.FirstOrDefault(c => c.Activo && Igual(c.Usuario.Login, S(2).Trim()) && c.Password == S(3) && Igual(c.Empresa, S(1)));
                    return u == null ? Error(MsgCredenciales) : Lista(new[] { u.Usuario });
                case "checkdevprefix":
                    return d.Dispositivos.Any(x => x.Activo && x.Pin == S(1)) ? new CallResult(false) : Error("Clave de acceso inválida.");
                case "enviarpedido":
                    return EnviarPedido(Leer<NuevoPedidoRequestData>(cuerpo));
                case "enviarrecibo":
                    return EnviarRecibo(Leer<ReciboRequestData>(cuerpo));
                case "enviardeposito":
                    return EnviarDeposito(Leer<NuevoDepositoRequestData>(cuerpo));
                case "notifdocs":
                    return NotificarDocs(Leer<NotifDocsRequestData>(cuerpo));
                case "enviardevolucion":
                case "calcmontopromociondevolucion":
                case "anularprerregistro":
                case "getobservacionesdevolucion":
                    return Devolucion(op, Leer<DevolucionRequestData>(cuerpo));
            }

            // Every other route carries the credentials "login||password||company" first.
            var cu = Autenticar(S(1));
            if (cu == null) return Error(MsgCredenciales);
            string vend = S(2) == "" ? cu.Usuario.Login : S(2);

            switch (op)
            {
                case "getdevprefix":
                    var dv = d.Dispositivos.FirstOrDefault(x => x.Activo && x.Pin == S(2));
                    if (dv == null) return Error("Clave de acceso inválida.");
                    dv.Usuario = cu.Usuario.Login;
                    return Dato(dv.Prefijo.ToString());
                case "getmaxids":
                    return Lista(new[] { MaxIds(S(2)) });
                case "getparams":
                    return Lista(d.Params);
                case "userhasrol":
                    return cu.Roles.Any(x => Igual(x, S(2)));
                case "getvalorescat":
                    var cat = d.Catalogos.FirstOrDefault(x => Norma(x.Key) == Norma(S(2)));
                    return cat.Value == null ? Error("Catálogo desconocido: " + S(2)) : Lista(cat.Value);
                case "getdatosusr":
                    return Lista(d.Cuentas.Where(x => Igual(x.Usuario.Login, S(2))).Select(x => x.Usuario));
                case "gettasas":
                    return Lista(d.Tasas);
                case "gettiposcliente":
                    return Lista(d.TiposCliente);
                case "getcategscliente":
                    return Lista(d.CategoriasCliente);
                case "getproveedores":
                    return Lista(d.Proveedores);

                case "getclientes":
                    return Lista(Clientes(cu, vend, L(3)));
                case "getnotasclientes":
                    var sucs = Clientes(cu, vend, L(3)).Select(x => x.IdSucursal).ToList();
                    return Lista(d.NotasClientes.Where(x => sucs.Contains(x.objSucursalID)));
                case "getdescclientesprov":
                    var cls = Clientes(cu, vend, L(3)).ToList();
                    return Lista(d.DescuentosProveedor.Where(x => cls.Any(c => c.IdSucursal == x.SucursalId || c.IdCliente == x.ClienteId)));
                case "getfacturas":
                    return Lista(FacturasAbiertas(cu, vend, L(3)));
                case "getfacturamtosprov":
                    var fm = FacturasAbiertas(cu, vend, L(3)).Select(x => x.Id).ToList();
                    return Lista(d.FacturaMontosProveedor.Where(x => fm.Contains(x.FacturaId)));
                case "getfacturapromoscobro":
                    var fp = FacturasAbiertas(cu, vend, L(3)).Select(x => x.Id).ToList();
                    return Lista(d.FacturaPromocionesCobro.Where(x => fp.Contains(x.FacturaId)));
                case "getnotasdebclientes":
                    var sd = Clientes(cu, vend, L(3)).Select(x => x.IdSucursal).ToList();
                    return Lista(NotasDebito(d.NotasDebito.Where(x => sd.Contains(x.SucursalId) && x.Saldo > 0)));
                case "getnotascredclientes":
                    var sc = Clientes(cu, vend, L(3)).Select(x => x.IdSucursal).ToList();
                    return Lista(d.NotasCredito.Where(x => sc.Contains(x.SucursalId) && string.IsNullOrEmpty(x.NumRColAplic)));

                // Product lists: ProductoId 0 = all products, otherwise that product.
                case "getproductos":
                    var prods = d.Productos.Where(x => L(3) == 0 || x.Id == L(3)).ToList();
                    prods.ForEach(x => x.Disponible = d.Existencias.Where(e => e.IdProducto == x.Id).Sum(e => e.Disponible));
                    return Lista(prods);
                case "getnotasprod":
                    return Lista(d.NotasProductos.Where(x => L(3) == 0 || x.ProductoId == L(3)));
                case "getespecialidadesprod":
                    return Lista(d.Especialidades.Where(x => L(3) == 0 || x.ProductoId == L(3)));
                case "getprecios":
                    return Lista(d.Precios.Where(x => L(3) == 0 || x.ProductoId == L(3)));
                case "getbonifs":
                    return Lista(d.Bonificaciones.Where(x => L(3) == 0 || x.objProductoID == L(3)));
                case "getlotes":
                    return Lista(d.Lotes.Where(x => L(3) == 0 || x.ProductoId == L(3)));
                case "getexistencias":
                    return Lista(d.Existencias.Where(x => L(3) == 0 || x.IdProducto == L(3)));
                case "getfotosprod":
                    return Lista(d.Imagenes.Where(x => L(3) == 0 || x.Id == L(3)));
                case "getfotosprod2":
                    return new CallResultFotoProducto { Ok = true, Message = "", Lista = d.Imagenes.Where(x => L(3) == 0 || x.Id == L(3)).ToList() };

                case "getpromos":
                    return Lista(d.Promociones.Where(x => x.FechaFin >= Datos.Hoy));
                case "getpromostc":
                    return Lista(d.PromosTipoCliente);
                case "getpromoscc":
                    return Lista(d.PromosCatCliente);
                case "getpromoscientes":
                    return Lista(d.PromosCliente);
                case "getpromosubic":
                    return Lista(d.PromosUbicacion);
                case "getpromospb":
                    return Lista(d.PromosProdBase);
                case "getpromospp":
                    return Lista(d.PromosProdPremio);

                case "getpedido":
                    var pi = d.Pedidos.FirstOrDefault(x => x.Pedido.Id == L(2));
                    return pi == null ? Error("El pedido no existe.") : Lista(new[] { pi.Pedido });
                case "getpedidobyref":
                    var pr = d.Pedidos.FirstOrDefault(x => x.Pedido.NumeroMovil == I(2));
                    return pr == null ? Error("El pedido no existe en la oficina central.") : Lista(new[] { pr.Pedido });
                case "anularpedido":
                    return AnularPedido(L(2));
                case "ventas":
                    var pv = Periodo(S(2) == "D", S(2) == "S", S(2) == "M", I(3), I(4));
                    return Lista(d.Pedidos.Where(x => Igual(x.Vendedor, cu.Usuario.Login) && x.Pedido.CodEstado == "FACTURADO" && EnRango(x.Pedido.Fecha, pv.Fi, pv.Ff))
                        .Select(x => new CVenta { NumeroCentral = x.Pedido.NumeroCentral.ToString(), NombreCliente = x.Pedido.NombreCliente, Fecha = Texto(x.Pedido.Fecha), Total = x.Pedido.Total, NumeroMovil = x.Pedido.NumeroMovil.ToString() }));

                case "solicdesc":
                    return SolicitarDescuento(cu, L(2), L(3), L(4), S(5));
                case "verifautorizdesc":
                    // "0" no request, "1" pending, "3" denied, otherwise the authorisation key.
                    var sa = Solicitud(I(2), L(3), L(4), L(5));
                    return Dato(sa == null ? "0" : sa.Estado == "AUTORIZADA" ? sa.Clave : sa.Estado == "DENEGADA" ? "3" : "1");
                case "verifclavedesc":
                    // Rule chosen: 1 when the key is the one authorised for that request, else 0.
                    var sk = Solicitud(I(2), L(3), L(4), L(5));
                    return Dato(sk != null && sk.Estado == "AUTORIZADA" && sk.Clave == S(6) ? "1" : "0");

                case "getestadosrocs":
                    var ids = S(2).Split(',').Select(x => long.TryParse(x, out long v) ? v : -1).ToList();
                    return Lista(d.Recibos.Where(x => ids.Contains(x.Recibo.Id))
                        .Select(x => new ReciboEstadoDTO { Id = x.Recibo.Id, objEstadoID = x.Recibo.ObjEstadoID, CodEstado = x.Recibo.CodEstado, DescEstado = x.Recibo.DescEstado }));
                case "getcobrocolector":
                    return Lista(Cobros(cu, B(2), B(3), B(4), I(5), I(6)).Select(x => x.Recibo)
                        .Select(x => new CCobro { NumeroCentral = x.Numero.ToString(), NombreCliente = x.NombreCliente, Fecha = Texto(x.Fecha), TotalRecibo = x.TotalRecibo, Referencia = x.Referencia.ToString() }));
                case "getpagoscolector":
                    return Lista(Cobros(cu, B(2), B(3), B(4), I(5), I(6)).SelectMany(x => x.FormasPago).GroupBy(x => new { x.CodFormaPago, x.CodMoneda })
                        .Select(x => new CFormaPago { CodFormaPago = x.Key.CodFormaPago, DescFormaPago = x.First().DescFormaPago, CodMoneda = x.Key.CodMoneda, DescMoneda = x.First().DescMoneda, Monto = x.Sum(y => y.Monto), MontoNacional = x.Sum(y => y.MontoNacional) }));

                case "getpagosdetallefactura":
                    var pf = d.Pedidos.FirstOrDefault(x => x.FacturaId == L(2));
                    return Lista((pf?.Detalles ?? new List<PedidoDetalleDTO>()).Select(x => new CDetalleFactura { NombreProducto = x.NombreProducto, Cantidad = x.CantidadOrdenada, Bonificado = x.CantidadBonificada, Promocion = x.CantidadPromocion, Precio = x.Precio, Impuesto = x.Impuesto, Total = x.Total }));
                case "traerfacturascliente":
                    var hf = Sucursales(L(2), B(5));
                    return Lista(d.Facturas.Where(x => hf.Contains(x.SucursalId) && EnRango(x.Fecha, I(3), I(4)) && (!B(6) || x.Saldo > 0) && Estado(x.CodEstado, S(7)))
                        .Select(Dias).OrderBy(x => x.Fecha));
                case "traernotasdebitocliente":
                    var hd = Sucursales(L(2), B(5));
                    return Lista(NotasDebito(d.NotasDebito.Where(x => hd.Contains(x.SucursalId) && EnRango(x.Fecha, I(3), I(4)) && Estado(x.CodEstado, S(6)))));
                case "traernotascreditocliente":
                    var hc = Sucursales(L(2), B(5));
                    return Lista(d.NotasCredito.Where(x => hc.Contains(x.SucursalId) && EnRango(x.Fecha, I(3), I(4)) && Estado(x.CodEstado, S(6))));
                case "getvencidoscliente":
                    return Lista(Vencidos(L(2)));
                case "traerproductosmascompradoscliente":
                    return Lista(Facturados(L(2), I(3), I(4)).SelectMany(x => x.Detalles).GroupBy(x => x.objProductoID)
                        .Select(x => new { P = d.Productos.FirstOrDefault(p => p.Id == x.Key), Cantidad = x.Sum(y => y.CantidadOrdenada) })
                        .Select(x => new CCProductoMasComprado { Codigo = x.P?.Codigo, Nombre = x.P?.Nombre, Cantidad = x.Cantidad }).OrderByDescending(x => x.Cantidad));
                case "traerpedidoscliente":
                    return Lista(d.Pedidos.Select(x => x.Pedido).Where(x => x.objSucursalID == L(2) && EnRango(x.Fecha, I(3), I(4)) && Estado(x.CodEstado, s[s.Length - 1]))
                        .OrderByDescending(x => x.Fecha)
                        .Select(x => new CCPedido { Numero = x.NumeroCentral.ToString(), Referencia = x.NumeroMovil.ToString(), Tipo = x.Tipo, Fecha = x.Fecha, TipoPrecio = x.DescTipoPrecio, Total = x.Total, Estado = x.DescEstado, CausaEstado = x.DescCausaEstado }));
                case "buscardevoluciondepedido":
                    return BuscarDevolucion(L(2), I(3), I(4));
            }
            return Error("Operación desconocida: " + s[0]);
        }

        #region Respuestas y ayudas

        private static CallResult Lista<T>(IEnumerable<T> lista)
        {
            return new CallResult(false) { Data = JsonConvert.SerializeObject(lista.ToList()) };
        }

        private static CallResult Dato(string valor)
        {
            return new CallResult(false) { Data = valor };
        }

        private static CallResult Error(string mensaje)
        {
            return new CallResult(false) { Ok = false, Message = mensaje };
        }

        private static T Leer<T>(string cuerpo)
        {
            return string.IsNullOrWhiteSpace(cuerpo) ? default(T) : JsonConvert.DeserializeObject<T>(cuerpo);
        }

        // List fields of the request bodies are the JSON text of a list (Sof.Encode without compression).
        private static List<T> Decodificar<T>(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto)) return new List<T>();
            texto = texto.Trim();
            return texto.StartsWith("[") ? JsonConvert.DeserializeObject<List<T>>(texto) : new List<T> { JsonConvert.DeserializeObject<T>(texto) };
        }

        private static bool Igual(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string Norma(string nombre)
        {
            return new string(nombre.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
        }

        private static bool EnRango(long fecha, int fi, int ff)
        {
            int f = Datos.Dia(fecha);
            return (fi == 0 || f >= fi) && (ff == 0 || f <= ff);
        }

        // An empty state, "TODOS" or "0" means every state.
        private static bool Estado(string codEstado, string filtro)
        {
            return filtro == "" || filtro == "0" || Igual(filtro, "TODOS") || Igual(codEstado, filtro);
        }

        private static string Texto(long fecha)
        {
            return Datos.ToDate(fecha).ToString("dd/MM/yy", CultureInfo.InvariantCulture);
        }

        private static (int Fi, int Ff) Periodo(bool dia, bool semana, bool mes, int fi, int ff)
        {
            var hoy = DateTime.Today;
            if (dia) return (Datos.Hoy, Datos.Hoy);
            if (semana) return (Datos.ToInt(hoy.AddDays(-(((int)hoy.DayOfWeek + 6) % 7))), Datos.Hoy);
            if (mes) return (Datos.ToInt(new DateTime(hoy.Year, hoy.Month, 1)), Datos.Hoy);
            return (fi, ff);
        }

        private static long Siguiente(IEnumerable<long> usados, long primero)
        {
            return Math.Max(usados.DefaultIfEmpty(0).Max() + 1, primero);
        }

        private Cuenta Autenticar(string credenciales)
        {
            var p = (credenciales ?? "").Split(new[] { "||" }, StringSplitOptions.None);
            if (p.Length < 3) return null;
            return d.Cuentas.FirstOrDefault(c => c.Activo && Igual(c.Usuario.Login, p[0].Trim()) && c.Password == p[1] && Igual(c.Empresa, p[2]));
        }

        // The seller's portfolio; SucursalID 0 = all its branches, otherwise that branch.
        private IEnumerable<ClienteDTO> Clientes(Cuenta cu, string vendedor, long sucursal)
        {
            var cartera = d.Cartera.FirstOrDefault(x => Igual(x.Key, vendedor)).Value;
            return d.Clientes.Where(x => sucursal > 0 ? x.IdSucursal == sucursal : cartera != null ? cartera.Contains(x.IdSucursal) : cu.Usuario.IsAdmin);
        }

        // The branch, or every branch of the same client.
        private List<long> Sucursales(long sucursal, bool todas)
        {
            var c = d.Clientes.FirstOrDefault(x => x.IdSucursal == sucursal);
            return todas && c != null ? d.Clientes.Where(x => x.IdCliente == c.IdCliente).Select(x => x.IdSucursal).ToList() : new List<long> { sucursal };
        }

        private FacturaDTO Dias(FacturaDTO f)
        {
            f.Dias = (DateTime.Today - Datos.ToDate(f.FechaVencimiento)).Days;
            return f;
        }

        private IEnumerable<CCNotaDebitoDTO> NotasDebito(IEnumerable<CCNotaDebitoDTO> notas)
        {
            return notas.Select(x => { x.Dias = (DateTime.Today - Datos.ToDate(x.FechaVence)).Days; return x; });
        }

        private List<FacturaDTO> FacturasAbiertas(Cuenta cu, string vendedor, long sucursal)
        {
            var sucs = Clientes(cu, vendedor, sucursal).Select(x => x.IdSucursal).ToList();
            return d.Facturas.Where(x => sucs.Contains(x.SucursalId) && x.Saldo > 0).Select(Dias).ToList();
        }

        private IEnumerable<PedidoGuardado> Facturados(long sucursal, int fi, int ff)
        {
            return d.Pedidos.Where(x => x.Pedido.objSucursalID == sucursal && x.Pedido.CodEstado == "FACTURADO" && EnRango(x.Pedido.Fecha, fi, ff));
        }

        private IEnumerable<ReciboGuardado> Cobros(Cuenta cu, bool dia, bool semana, bool mes, int fi, int ff)
        {
            var p = Periodo(dia, semana, mes, fi, ff);
            return d.Recibos.Where(x => Igual(x.Vendedor, cu.Usuario.Login) && x.Recibo.CodEstado == "PAGADO" && EnRango(x.Recibo.Fecha, p.Fi, p.Ff));
        }

        // The highest counter used after the device prefix, per kind of document.
        private MaxIdsDocumentos MaxIds(string prefijo)
        {
            int Max(IEnumerable<long> numeros) => numeros.Select(x => x.ToString())
                .Where(x => prefijo != "" && x.Length > prefijo.Length && x.StartsWith(prefijo))
                .Select(x => int.Parse(x.Substring(prefijo.Length))).DefaultIfEmpty(0).Max();
            var devs = d.Devoluciones.Select(x => x.Devolucion).ToList();
            return new MaxIdsDocumentos
            {
                MaxIdPedido = Max(d.Pedidos.Select(x => (long)x.Pedido.NumeroMovil)),
                MaxIdRecibo = Max(d.Recibos.Select(x => (long)x.Recibo.Referencia)),
                MaxIdDevolucion = Max(devs.Where(x => !x.DeVencido).Select(x => (long)x.Referencia)),
                MaxIdDevolucionVen = Max(devs.Where(x => x.DeVencido).Select(x => (long)x.Referencia)),
                MaxIdNC = Max(devs.Select(x => (long)x.ReferenciaNC)),
                MaxIdDeposito = Max(d.Depositos.Select(x => (long)x.Referencia)),
            };
        }

        #endregion

        #region Pedidos

        private object EnviarPedido(NuevoPedidoRequestData r)
        {
            var cu = Autenticar(r?.Credenciales);
            if (cu == null) return Error(MsgCredenciales);
            var p = Decodificar<PedidoDTO>(r.EncabezadoPedido).FirstOrDefault();
            if (p == null) return Error("El pedido no trae encabezado.");
            var g = d.Pedidos.FirstOrDefault(x => (p.Id > 0 && x.Pedido.Id == p.Id) || x.Pedido.NumeroMovil == p.NumeroMovil);
            // A second send of a stored order answers the stored order; an approved one is invoiced.
            if (g != null && g.Pedido.CodEstado != "APROBADO") return Lista(new[] { g.Pedido });
            var cli = d.Clientes.FirstOrDefault(x => x.IdSucursal == (g?.Pedido ?? p).objSucursalID);
            if (cli == null) return Error("El cliente del pedido no existe.");
            if (g == null)
            {
                var det = Decodificar<PedidoDetalleDTO>(r.DetallesPedido);
                if (det.Count == 0) return Error("El pedido no tiene productos.");
                var falta = det.FirstOrDefault(x => !d.Productos.Any(y => y.Id == x.objProductoID));
                if (falta != null) return Error("El producto " + falta.NombreProducto + " no existe.");
                p.Id = Siguiente(d.Pedidos.Select(x => x.Pedido.Id), 1);
                p.NumeroCentral = (int)Siguiente(d.Pedidos.Select(x => (long)x.Pedido.NumeroCentral), 5001);
                p.objClienteID = cli.IdCliente;
                p.objVendedorID = cu.Usuario.Id;
                p.NombreVendedor = cu.Usuario.Nombre;
                g = new PedidoGuardado
                {
                    Pedido = p, Detalles = det, Vendedor = cu.Usuario.Login,
                    Promociones = Decodificar<PedidoPromocionDTO>(r.Promociones),
                    DetallesPromo = Decodificar<PedidoPromocionDetalleDTO>(r.DetallesPromociones),
                };
                d.Pedidos.Add(g);
                // Rule chosen: an order that asks for a special price or bonus, comes with
                // conditions, edits a price or a bonus, or takes a credit order over the client's
                // credit limit waits for validation (PORVALIDAR); any other is invoiced at once.
                var saldo = d.Facturas.Where(x => x.ClienteId == cli.IdCliente).Sum(x => x.Saldo) + d.NotasDebito.Where(x => x.ClienteId == cli.IdCliente).Sum(x => x.Saldo);
                string causa = p.PrecioEspecial || det.Any(x => x.PrecioEditado) ? "PRECIO_ESPECIAL|Precio especial"
                    : p.BonificacionEspecial || det.Any(x => x.BonifEditada) ? "BONIF_ESPECIAL|Bonificación especial"
                    : p.PedidoCondicionado ? "CONDICIONADO|Pedido condicionado"
                    : p.Tipo == "CR" && saldo + p.Total > cli.LimiteCredito ? "LIMITE_CREDITO|Excede el límite de crédito" : null;
                if (causa != null)
                {
                    CambiarEstado(p, "PORVALIDAR");
                    p.CodCausaEstado = causa.Split('|')[0];
                    p.DescCausaEstado = causa.Split('|')[1];
                    return Lista(new[] { p });
                }
            }
            Facturar(g, cli);
            return Lista(new[] { g.Pedido });
        }

        private static void CambiarEstado(PedidoDTO p, string estado)
        {
            p.CodEstado = estado;
            p.objEstadoID = Estados[estado].Id;
            p.DescEstado = Estados[estado].Desc;
            p.CodCausaEstado = null;
            p.DescCausaEstado = null;
        }

        // Invoices the order: the invoice with its balance and supplier amounts, and each line
        // dispatched from the product's first lot not yet expired, lowering the stock.
        private void Facturar(PedidoGuardado g, ClienteDTO cli)
        {
            var p = g.Pedido;
            var hoy = DateTime.Today;
            var f = new FacturaDTO
            {
                Id = Siguiente(d.Facturas.Select(x => x.Id), 1),
                NoFactura = Siguiente(d.Facturas.Select(x => long.TryParse(x.NoFactura, out long n) ? n : 0), 90001).ToString(),
                ClienteId = cli.IdCliente, SucursalId = cli.IdSucursal, Tipo = p.Tipo, NoPedido = p.NumeroCentral.ToString(),
                Estado = "Pendiente", CodEstado = "PENDIENTE", Fecha = Datos.ToInt(hoy),
                FechaVencimiento = Datos.ToInt(hoy.AddDays(p.Tipo == "CR" ? cli.PlazoCredito : 0)),
                FechaAppDescPP = Datos.ToInt(hoy.AddDays(cli.PlazoDescuento)), PuedeAplicarDescPP = cli.PlazoDescuento > 0,
                TotalFacturado = p.Total, Saldo = p.Total, SubtotalFactura = p.Subtotal, ImpuestoFactura = p.Impuesto,
                DescuentoFactura = p.Descuento, Exenta = p.Exento,
            };
            d.Facturas.Add(f);
            g.FacturaId = f.Id;
            foreach (var grupo in g.Detalles.GroupBy(x => d.Productos.First(y => y.Id == x.objProductoID).ObjProveedorID))
            {
                var prov = d.Proveedores.FirstOrDefault(x => x.Id == grupo.Key);
                d.FacturaMontosProveedor.Add(new FacturaMontoProveedorDTO { FacturaId = f.Id, ObjProveedorID = grupo.Key, CodProveedor = prov?.Codigo, Monto = grupo.Sum(x => x.Total) });
            }
            foreach (var det in g.Detalles)
            {
                int cantidad = det.CantidadOrdenada + det.CantidadBonificada + det.CantidadPromocion;
                var lote = d.Lotes.Where(x => x.ProductoId == det.objProductoID && x.FechaVencimiento > f.Fecha).OrderBy(x => x.FechaVencimiento).FirstOrDefault();
                var ex = d.Existencias.FirstOrDefault(x => x.IdProducto == det.objProductoID);
                if (ex != null) ex.Disponible = Math.Max(0, ex.Disponible - cantidad);
                det.CantidadDespachada = cantidad;
                if (lote != null) g.Despachos.Add(new Despacho { ProductoId = det.objProductoID, LoteId = lote.Id, Cantidad = cantidad });
            }
            CambiarEstado(p, "FACTURADO");
        }

        private object AnularPedido(long id)
        {
            var g = d.Pedidos.FirstOrDefault(x => x.Pedido.Id == id);
            if (g == null) return Error("El pedido no existe.");
            // Only an order not yet invoiced (approved or awaiting validation) can be annulled.
            if (g.Pedido.CodEstado != "APROBADO" && g.Pedido.CodEstado != "PORVALIDAR")
                return Error("El pedido no puede anularse en estado " + g.Pedido.DescEstado + ".");
            CambiarEstado(g.Pedido, "ANULADO");
            g.Pedido.CodCausaEstado = "ANULADO_VENDEDOR";
            g.Pedido.DescCausaEstado = "Anulado por el vendedor";
            return Lista(new[] { g.Pedido });
        }

        // Dispatched lots of the branch's invoiced orders inside the product's return window:
        // Dpv = days until the lot expires (negative once expired), Dpd = days left to return it
        // (DiasDespuesVen after expiry). Rule chosen: listed from DiasAntesVen days before expiry
        // until the last day it can be returned.
        private IEnumerable<CVencido> Vencidos(long sucursal)
        {
            foreach (var g in Facturados(sucursal, 0, 0))
            {
                foreach (var ds in g.Despachos)
                {
                    var lote = d.Lotes.FirstOrDefault(x => x.Id == ds.LoteId);
                    var prod = d.Productos.FirstOrDefault(x => x.Id == ds.ProductoId);
                    if (lote == null || prod == null) continue;
                    var vence = Datos.ToDate(lote.FechaVencimiento);
                    int dpv = (vence - DateTime.Today).Days;
                    int dpd = dpv + prod.DiasDespuesVen;
                    if (dpv <= prod.DiasAntesVen && dpd >= 0)
                        yield return new CVencido { NumeroPedido = g.Pedido.NumeroCentral.ToString(), Producto = prod.Nombre, Lote = lote.NumeroLote, Vence = Texto(lote.FechaVencimiento), Dpv = dpv, Dpd = dpd };
                }
            }
        }

        #endregion

        #region Recibos, descuentos, depósitos y avisos

        private object EnviarRecibo(ReciboRequestData r)
        {
            var cu = Autenticar(r?.Credenciales);
            if (cu == null) return Error(MsgCredenciales);
            var rc = Decodificar<ReciboColectorDTO>(r.Encabezado).FirstOrDefault();
            if (rc == null) return Error("El recibo no trae encabezado.");
            var g = d.Recibos.FirstOrDefault(x => x.Recibo.Referencia == rc.Referencia);
            if (g == null)
            {
                // Rule chosen: a receipt dated after today is refused with RECHAZADO_FECHA.
                if (Datos.Dia(rc.Fecha) > Datos.Hoy)
                    return Lista(new[] { new RespuestaEnviarReciboDTO { IdNuevoEstado = 9, CodNuevoEstado = "RECHAZADO_FECHA", DescNuevoEstado = "Rechazado por fecha" } });
                g = new ReciboGuardado
                {
                    Recibo = rc, Vendedor = cu.Usuario.Login,
                    Facturas = Decodificar<ReciboDetFacturaDTO>(r.Facturas),
                    NotasDebito = Decodificar<ReciboDetNDDTO>(r.NotasDebito),
                    NotasCredito = Decodificar<ReciboDetNCDTO>(r.NotasCredito),
                    FormasPago = Decodificar<ReciboDetFormaPagoDTO>(r.FormasPago),
                };
                rc.Id = Siguiente(d.Recibos.Select(x => x.Recibo.Id), 1);
                rc.Numero = (int)Siguiente(d.Recibos.Select(x => (long)x.Recibo.Numero), 7001);
                rc.ObjEstadoID = 1;
                rc.CodEstado = "PAGADO";
                rc.DescEstado = "Pagado";
                if (rc.ObjColectorID == 0) rc.ObjColectorID = cu.Usuario.Id;
                // A payment in full (EsAbono false) settles the document; a part payment lowers its
                // balance by the amount paid less the interest in it.
                foreach (var rf in g.Facturas)
                {
                    var f = d.Facturas.FirstOrDefault(x => x.Id == rf.ObjFacturaID);
                    if (f == null) continue;
                    f.Abonado += rf.Monto - rf.MontoInteres;
                    f.Saldo = rf.EsAbono ? Math.Max(0, f.Saldo - (rf.Monto - rf.MontoInteres)) : 0;
                    if (f.Saldo == 0) { f.CodEstado = "CANCELADA"; f.Estado = "Cancelada"; }
                }
                foreach (var rn in g.NotasDebito)
                {
                    var n = d.NotasDebito.FirstOrDefault(x => x.Id == rn.ObjNotaDebitoID);
                    if (n == null) continue;
                    n.MontoAbonado += rn.MontoPagar - rn.MontoInteres;
                    n.Saldo = rn.EsAbono ? Math.Max(0, n.Saldo - (rn.MontoPagar - rn.MontoInteres)) : 0;
                    if (n.Saldo == 0) { n.CodEstado = "CANCELADA"; n.Estado = "Cancelada"; }
                }
                foreach (var rn in g.NotasCredito)
                {
                    var n = d.NotasCredito.FirstOrDefault(x => x.Id == rn.ObjNotaCreditoID);
                    if (n == null) continue;
                    n.NumRColAplic = rc.Numero.ToString();
                    n.CodEstado = "APLICADA";
                    n.Estado = "Aplicada";
                }
                d.Recibos.Add(g);
            }
            var x0 = g.Recibo;
            return Lista(new[] { new RespuestaEnviarReciboDTO { Id = x0.Id, IdNuevoEstado = x0.ObjEstadoID, CodNuevoEstado = x0.CodEstado, DescNuevoEstado = x0.DescEstado, NumeroCentral = x0.Numero } });
        }

        private object SolicitarDescuento(Cuenta cu, long cliente, long sucursal, long referencia, string notas)
        {
            var sd = Solicitud(Datos.Hoy, cliente, sucursal, referencia);
            if (sd == null || sd.Estado == "DENEGADA")
            {
                sd = new SolicitudDescuento
                {
                    Id = Siguiente(d.SolicitudesDescuento.Select(x => x.Id), 1), Fecha = Datos.Hoy, IdCliente = cliente,
                    IdSucursal = sucursal, Referencia = referencia, Notas = notas, Vendedor = cu.Usuario.Login, Estado = "PENDIENTE",
                };
                d.SolicitudesDescuento.Add(sd);
            }
            return Dato(sd.Id.ToString());
        }

        // A request is for one day, client branch and receipt; the latest one counts.
        private SolicitudDescuento Solicitud(int fecha, long cliente, long sucursal, long referencia)
        {
            return d.SolicitudesDescuento.LastOrDefault(x => x.Fecha == fecha && x.IdCliente == cliente && x.IdSucursal == sucursal && x.Referencia == referencia);
        }

        private object EnviarDeposito(NuevoDepositoRequestData r)
        {
            if (Autenticar(r?.Credenciales) == null) return Error(MsgCredenciales);
            var dep = Decodificar<DepositoBancoDTO>(r.EncabezadoDeposito).FirstOrDefault();
            if (dep == null) return Error("El depósito no trae encabezado.");
            var previo = d.Depositos.FirstOrDefault(x => x.Referencia == dep.Referencia);
            if (previo != null) return Dato(previo.Numero.ToString());
            dep.Id = Siguiente(d.Depositos.Select(x => x.Id), 1);
            dep.Numero = (int)Siguiente(d.Depositos.Select(x => (long)x.Numero), 1);
            d.Depositos.Add(dep);
            return Dato(dep.Numero.ToString());
        }

        // ListaDocs is the hex of the UTF-16LE text "TIPO|ref|fecha|cliente|total~...".
        private object NotificarDocs(NotifDocsRequestData r)
        {
            var cu = Autenticar(r?.Credentials);
            if (cu == null) return Error(MsgCredenciales);
            var hex = r.ListaDocs ?? "";
            var bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            var texto = Encoding.Unicode.GetString(bytes);
            d.Avisos.Add(new AvisoDocs { Recibido = DateTime.Now, Vendedor = r.Vendedor ?? cu.Usuario.Login, Documentos = texto.Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries).ToList() });
            return new CallResult(false);
        }

        #endregion

        #region Devoluciones

        private object BuscarDevolucion(long sucursal, int numeroPedido, int numeroFactura)
        {
            var g = d.Pedidos.FirstOrDefault(x => x.Pedido.objSucursalID == sucursal && x.Pedido.CodEstado == "FACTURADO"
                && (numeroPedido > 0 ? x.Pedido.NumeroCentral == numeroPedido : d.Facturas.Any(f => f.Id == x.FacturaId && f.NoFactura == numeroFactura.ToString())));
            if (g == null) return Error("No se encontró el pedido o la factura indicada en esta sucursal.");
            if (d.Devoluciones.Any(x => x.Devolucion.ObjPedidoDevueltoID == g.Pedido.Id && x.Devolucion.CodEstado != "ANULADA"))
                return Error("El pedido ya fue devuelto.");
            var fac = d.Facturas.First(x => x.Id == g.FacturaId);
            var dev = new DevolucionDTO
            {
                DevolucionDtoId = 1, ObjPedidoDevueltoID = g.Pedido.Id, NumeroPedidoDevuelto = g.Pedido.NumeroCentral,
                NumeroFacturaDevuelta = int.Parse(fac.NoFactura), FechaFacturacion = Datos.Dia(fac.Fecha) * 1000000L,
                ObjClienteID = fac.ClienteId, ObjSucursalID = fac.SucursalId, NombreCliente = g.Pedido.NombreCliente,
                PedidoTienePromociones = g.Promociones.Count > 0,
            };
            // Each line gets Id 1..n; its lots point to it through DevolucionProductoDtoId.
            var prods = new List<DevolucionProductoDTO>();
            var lotes = new List<DevolucionProductoLoteDTO>();
            foreach (var det in g.Detalles)
            {
                var p = d.Productos.First(x => x.Id == det.objProductoID);
                int n = prods.Count + 1;
                prods.Add(new DevolucionProductoDTO
                {
                    DevolucionDtoId = 1, Id = n, ObjProductoID = p.Id, NombreProducto = det.NombreProducto ?? p.Nombre,
                    CantidadOrdenada = det.CantidadOrdenada, CantidadBonificada = det.CantidadBonificada, CantidadPromocionada = det.CantidadPromocion,
                    TotalProducto = det.CantidadOrdenada + det.CantidadBonificada + det.CantidadPromocion, Precio = det.Precio,
                    PorcImpuesto = det.PorcImpuesto, Descuento = det.Descuento, Gravable = p.EsGravable, ObjProveedorID = p.ObjProveedorID, LoteRequerido = p.LoteRequerido,
                });
                foreach (var ds in g.Despachos.Where(x => x.ProductoId == p.Id))
                {
                    var l = d.Lotes.First(x => x.Id == ds.LoteId);
                    lotes.Add(new DevolucionProductoLoteDTO { DevolucionProductoDtoId = n, ObjLoteID = l.Id, NumeroLote = l.NumeroLote, FechaVencimiento = l.FechaVencimiento, CantidadDespachada = ds.Cantidad });
                }
            }
            return new DevolucionRequestData { Encabezado = JsonConvert.SerializeObject(new[] { dev }), DetalleProductos = JsonConvert.SerializeObject(prods), DetalleProductoLotes = JsonConvert.SerializeObject(lotes) };
        }

        private object Devolucion(string op, DevolucionRequestData r)
        {
            var cu = Autenticar(r?.Credentials);
            if (cu == null) return Error(MsgCredenciales);
            var dv = Decodificar<DevolucionDTO>(r.Encabezado).FirstOrDefault();
            if (dv == null) return Error("La devolución no trae encabezado.");
            var prods = Decodificar<DevolucionProductoDTO>(r.DetalleProductos);
            var lotes = Decodificar<DevolucionProductoLoteDTO>(r.DetalleProductoLotes);
            var g = d.Devoluciones.FirstOrDefault(x => x.Devolucion.CodEstado != "ANULADA"
                && (dv.Id > 0 ? x.Devolucion.Id == dv.Id : x.Devolucion.Referencia == dv.Referencia && x.Devolucion.DeVencido == dv.DeVencido));
            var pedido = d.Pedidos.FirstOrDefault(x => x.Pedido.Id == dv.ObjPedidoDevueltoID);
            switch (op)
            {
                case "calcmontopromociondevolucion":
                    // Rule chosen: the order's promotion discount in the share of its subtotal returned.
                    decimal monto = 0;
                    if (pedido != null && pedido.Promociones.Count > 0 && pedido.Pedido.Subtotal > 0)
                        monto = Math.Round(pedido.Promociones.Sum(x => x.Descuento) * prods.Where(x => !x.Deleted).Sum(x => x.CantidadDevolver * x.Precio) / pedido.Pedido.Subtotal, 2);
                    return Dato(monto.ToString(CultureInfo.InvariantCulture));
                case "getobservacionesdevolucion":
                    // Rule chosen: lots marked outside the expiry policy, and a partial return of an
                    // order that had promotions.
                    // A lot typed by hand (ObjLoteID 0) takes the name of its line, which the app keys by IdLocal.
                    var lineas = Decodificar<JObject>(r.DetalleProductos);
                    var obs = lotes.Where(x => x.FueraPolitica && !x.Deleted).Select(x => "El lote " + x.NumeroLote + " de "
                        + (d.Productos.FirstOrDefault(p => p.Id == d.Lotes.FirstOrDefault(l => l.Id == x.ObjLoteID)?.ProductoId)?.Nombre
                        ?? (string)lineas.FirstOrDefault(l => (int?)l["IdLocal"] == x.DevolucionProductoDtoId)?["NombreProducto"]) + " está fuera de la política de vencimientos.").ToList();
                    if (pedido != null && pedido.Promociones.Count > 0 && dv.Parcial)
                        obs.Add("Es una devolución parcial de un pedido con promociones.");
                    return Dato(string.Join(".LF.", obs));
                case "anularprerregistro":
                    if (g == null || g.Devolucion.CodEstado != "PREREGISTRADA") return Error("La devolución no está prerregistrada.");
                    g.Devolucion.CodEstado = "ANULADA";
                    g.Devolucion.DescEstado = "Anulada";
                    return new CallResult(false);
            }
            // enviarDevolucion: a stored return answers as stored, unless a pre-registration is now sent.
            if (g == null || (g.Devolucion.CodEstado == "PREREGISTRADA" && !dv.PreRegistro))
            {
                dv.Id = g?.Devolucion.Id ?? Siguiente(d.Devoluciones.Select(x => x.Devolucion.Id), 1);
                dv.NumeroCentral = g?.Devolucion.NumeroCentral ?? (int)Siguiente(d.Devoluciones.Select(x => (long)x.Devolucion.NumeroCentral), 8001);
                dv.ObjVendedorID = cu.Usuario.Id;
                dv.CodEstado = dv.PreRegistro ? "PREREGISTRADA" : "ENVIADA";
                dv.DescEstado = dv.PreRegistro ? "Prerregistrada" : "Enviada";
                dv.FechaEnviada = long.Parse(DateTime.Now.ToString("yyyyMMddHHmmss"));
                if (g == null) d.Devoluciones.Add(g = new DevolucionGuardada());
                g.Devolucion = dv;
                g.Productos = prods.Where(x => !x.Deleted).ToList();
                g.Lotes = lotes.Where(x => !x.Deleted).ToList();
                if (!dv.PreRegistro)
                {
                    // Goods in good condition go back to stock (the bonus is part of the quantity); a return by credit note gives the client one.
                    foreach (var p in g.Productos.Where(x => !dv.DeVencido))
                    {
                        var ex = d.Existencias.FirstOrDefault(x => x.IdProducto == p.ObjProductoID);
                        if (ex != null) ex.Disponible += p.CantidadDevolver;
                    }
                    if (dv.TipoTramite == "NC")
                    {
                        d.NotasCredito.Add(new CCNotaCreditoDTO
                        {
                            Id = Siguiente(d.NotasCredito.Select(x => x.Id), 1), Numero = "NC-" + dv.NumeroCentral, ClienteId = dv.ObjClienteID,
                            SucursalId = dv.ObjSucursalID, Fecha = Datos.Hoy, FechaVence = Datos.ToInt(DateTime.Today.AddDays(30)), Estado = "Pendiente",
                            CodEstado = "PENDIENTE", Concepto = "Devolución", CodConcepto = "DEV", Descripcion = "Devolución " + dv.NumeroCentral,
                            Monto = dv.Total, Referencia = dv.ReferenciaNC, NumDevolucion = dv.NumeroCentral.ToString(),
                        });
                    }
                }
            }
            return new DevolucionRequestData
            {
                Encabezado = JsonConvert.SerializeObject(new[] { g.Devolucion }),
                DetalleProductos = JsonConvert.SerializeObject(g.Productos),
                DetalleProductoLotes = JsonConvert.SerializeObject(g.Lotes),
            };
        }

        #endregion
    }
}
