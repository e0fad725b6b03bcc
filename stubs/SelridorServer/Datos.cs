// Stand-in (working replacement) of the company's back-office service "SelridorService": the data it
// holds in memory, loaded from data.json at start and changed by what the app sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MobileDataModel;
using MobileDataModel.DTO;
using Newtonsoft.Json;

namespace SelridorServer
{
    public class Cuenta
    {
        public Usuario Usuario { get; set; }
        public string Password { get; set; }
        public string Empresa { get; set; }
        public bool Activo { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
    }

    public class Dispositivo
    {
        public string Pin { get; set; }
        public int Prefijo { get; set; }
        public bool Activo { get; set; }
        public string Usuario { get; set; }
    }

    public class TasaBase
    {
        public string CodMoneda { get; set; }
        public decimal Tasa { get; set; }
        public int DiasAtras { get; set; }
        public int DiasAdelante { get; set; }
    }

    public class Despacho
    {
        public long ProductoId { get; set; }
        public long LoteId { get; set; }
        public int Cantidad { get; set; }
    }

    public class PedidoGuardado
    {
        public PedidoDTO Pedido { get; set; }
        public List<PedidoDetalleDTO> Detalles { get; set; } = new List<PedidoDetalleDTO>();
        public List<PedidoPromocionDTO> Promociones { get; set; } = new List<PedidoPromocionDTO>();
        public List<PedidoPromocionDetalleDTO> DetallesPromo { get; set; } = new List<PedidoPromocionDetalleDTO>();
        public List<Despacho> Despachos { get; set; } = new List<Despacho>();
        public long FacturaId { get; set; }
        public string Vendedor { get; set; }
    }

    public class ReciboGuardado
    {
        public ReciboColectorDTO Recibo { get; set; }
        public List<ReciboDetFacturaDTO> Facturas { get; set; } = new List<ReciboDetFacturaDTO>();
        public List<ReciboDetNDDTO> NotasDebito { get; set; } = new List<ReciboDetNDDTO>();
        public List<ReciboDetNCDTO> NotasCredito { get; set; } = new List<ReciboDetNCDTO>();
        public List<ReciboDetFormaPagoDTO> FormasPago { get; set; } = new List<ReciboDetFormaPagoDTO>();
        public string Vendedor { get; set; }
    }

    public class DevolucionGuardada
    {
        public DevolucionDTO Devolucion { get; set; }
        public List<DevolucionProductoDTO> Productos { get; set; } = new List<DevolucionProductoDTO>();
        public List<DevolucionProductoLoteDTO> Lotes { get; set; } = new List<DevolucionProductoLoteDTO>();
    }

    public class SolicitudDescuento
    {
        public long Id { get; set; }
        public int Fecha { get; set; }
        public long IdCliente { get; set; }
        public long IdSucursal { get; set; }
        public long Referencia { get; set; }
        public string Notas { get; set; }
        public string Vendedor { get; set; }
        // PENDIENTE until the back office sets AUTORIZADA (with Clave) or DENEGADA.
        public string Estado { get; set; }
        public string Clave { get; set; }
    }

    public class AvisoDocs
    {
        public DateTime Recibido { get; set; }
        public string Vendedor { get; set; }
        public List<string> Documentos { get; set; } = new List<string>();
    }

    public class Datos
    {
        public string VersionDroid { get; set; }
        public List<Cuenta> Cuentas { get; set; } = new List<Cuenta>();
        public List<Dispositivo> Dispositivos { get; set; } = new List<Dispositivo>();
        public List<Param> Params { get; set; } = new List<Param>();
        public Dictionary<string, List<ValorCatalogo>> Catalogos { get; set; } = new Dictionary<string, List<ValorCatalogo>>();
        public List<TipoClienteDTO> TiposCliente { get; set; } = new List<TipoClienteDTO>();
        public List<CategoriaClienteDTO> CategoriasCliente { get; set; } = new List<CategoriaClienteDTO>();
        public List<ProveedorDTO> Proveedores { get; set; } = new List<ProveedorDTO>();
        public List<TasaBase> TasasBase { get; set; } = new List<TasaBase>();
        public List<TasaCambio> Tasas { get; set; } = new List<TasaCambio>();
        public List<ClienteDTO> Clientes { get; set; } = new List<ClienteDTO>();
        public Dictionary<string, List<long>> Cartera { get; set; } = new Dictionary<string, List<long>>();
        public List<NotaClienteDTO> NotasClientes { get; set; } = new List<NotaClienteDTO>();
        public List<ClienteDescuentoProveedorDTO> DescuentosProveedor { get; set; } = new List<ClienteDescuentoProveedorDTO>();
        public List<ProductoDTO> Productos { get; set; } = new List<ProductoDTO>();
        public List<NotaProductoDTO> NotasProductos { get; set; } = new List<NotaProductoDTO>();
        public List<ProductoEspecialidadDTO> Especialidades { get; set; } = new List<ProductoEspecialidadDTO>();
        public List<ProductoPrecioDTO> Precios { get; set; } = new List<ProductoPrecioDTO>();
        public List<ProductoBonificacionDTO> Bonificaciones { get; set; } = new List<ProductoBonificacionDTO>();
        public List<LoteDTO> Lotes { get; set; } = new List<LoteDTO>();
        public List<ExistenciaDTO> Existencias { get; set; } = new List<ExistenciaDTO>();
        public List<ProductoImagenDTO> Imagenes { get; set; } = new List<ProductoImagenDTO>();
        public List<PromocionDTO> Promociones { get; set; } = new List<PromocionDTO>();
        public List<PromoDominioTipoClienteDTO> PromosTipoCliente { get; set; } = new List<PromoDominioTipoClienteDTO>();
        public List<PromoDominioCatClienteDTO> PromosCatCliente { get; set; } = new List<PromoDominioCatClienteDTO>();
        public List<PromoDominioClienteDTO> PromosCliente { get; set; } = new List<PromoDominioClienteDTO>();
        public List<PromoDominioUbicacionDTO> PromosUbicacion { get; set; } = new List<PromoDominioUbicacionDTO>();
        public List<PromocionProdBaseDTO> PromosProdBase { get; set; } = new List<PromocionProdBaseDTO>();
        public List<PromocionProdPremioDTO> PromosProdPremio { get; set; } = new List<PromocionProdPremioDTO>();
        public List<FacturaDTO> Facturas { get; set; } = new List<FacturaDTO>();
        public List<FacturaMontoProveedorDTO> FacturaMontosProveedor { get; set; } = new List<FacturaMontoProveedorDTO>();
        public List<FacturaPromocionCobroDTO> FacturaPromocionesCobro { get; set; } = new List<FacturaPromocionCobroDTO>();
        public List<CCNotaDebitoDTO> NotasDebito { get; set; } = new List<CCNotaDebitoDTO>();
        public List<CCNotaCreditoDTO> NotasCredito { get; set; } = new List<CCNotaCreditoDTO>();
        public List<PedidoGuardado> Pedidos { get; set; } = new List<PedidoGuardado>();
        public List<ReciboGuardado> Recibos { get; set; } = new List<ReciboGuardado>();
        public List<DevolucionGuardada> Devoluciones { get; set; } = new List<DevolucionGuardada>();
        public List<DepositoBancoDTO> Depositos { get; set; } = new List<DepositoBancoDTO>();
        public List<SolicitudDescuento> SolicitudesDescuento { get; set; } = new List<SolicitudDescuento>();
        public List<AvisoDocs> Avisos { get; set; } = new List<AvisoDocs>();

        public static int Hoy { get { return ToInt(DateTime.Today); } }

        public static int ToInt(DateTime d)
        {
            return d.Year * 10000 + d.Month * 100 + d.Day;
        }

        // Dates travel as yyyyMMdd, or yyyyMMddHHmmss for receipts and returns.
        public static DateTime ToDate(long v)
        {
            if (v > 99999999) v /= 1000000;
            if (v < 10000101) return DateTime.MinValue;
            return new DateTime((int)(v / 10000), (int)(v / 100 % 100), (int)(v % 100));
        }

        public static int Dia(long v)
        {
            return v > 99999999 ? (int)(v / 1000000) : (int)v;
        }

        // In data.json a date smaller than 100000 is a number of days from today.
        private static int Rel(long v)
        {
            return Math.Abs(v) < 100000 ? ToInt(DateTime.Today.AddDays(v)) : (int)v;
        }

        public static Datos Cargar(string archivo)
        {
            var d = JsonConvert.DeserializeObject<Datos>(File.ReadAllText(archivo));
            d.Lotes.ForEach(x => x.FechaVencimiento = Rel(x.FechaVencimiento));
            d.Promociones.ForEach(x => x.FechaFin = Rel(x.FechaFin));
            d.Facturas.ForEach(x => { x.Fecha = Rel(x.Fecha); x.FechaVencimiento = Rel(x.FechaVencimiento); x.FechaAppDescPP = Rel(x.FechaAppDescPP); });
            d.NotasDebito.ForEach(x => { x.Fecha = Rel(x.Fecha); x.FechaVence = Rel(x.FechaVence); });
            d.NotasCredito.ForEach(x => { x.Fecha = Rel(x.Fecha); x.FechaVence = Rel(x.FechaVence); });
            d.Pedidos.ForEach(x => x.Pedido.Fecha = Rel(x.Pedido.Fecha));
            d.Recibos.ForEach(x => { x.Recibo.Fecha = Rel(x.Recibo.Fecha); x.FormasPago.ForEach(f => f.Fecha = Rel(f.Fecha)); });
            foreach (var t in d.TasasBase)
            {
                for (int i = -t.DiasAtras; i <= t.DiasAdelante; i++)
                {
                    d.Tasas.Add(new TasaCambio { CodMoneda = t.CodMoneda, Fecha = ToInt(DateTime.Today.AddDays(i)), Tasa = t.Tasa });
                }
            }
            return d;
        }
    }
}
