/*
 * Reads product prices, bonus quantities, images and specialties from the local App.Db tables and
 * sends orders to the remote service. Every method is static and stateless, relying on shared
 * App.Db, App.Srv, App.Container and the Globals caches of parameters, price types and
 * specialties. Price lookups pick a row by matching the requested quantity against per-row ranges,
 * and GetPrecioProductoVEN reuses that lookup for the VEN price type. EnviarPedido serializes the
 * order parts with the ISof encoder, submits them, and only on success resynchronizes the client's
 * branch through CobroBL.
 */
using MobileDataModel.DTO;
using DorraNex.Database;
using DorraNex.Service;
using DorraNex.Sof;
using DorraNex.Utils;
using DorraNex.ViewModel;
using Ninject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MobileDataModel.CallContracts;


namespace DorraNex.BL
{
    public class VentasBL
    {
        public static ProductoBonificacionDTO GetBonificacion(ProductoDTO prod, long idCatCliente, int cantidad)
        {
            var bonifs = App.Db.Table<ProductoBonificacionDTO>().Where(x => x.objProductoID == prod.Id 
            && x.objCategoriaClienteID == idCatCliente).ToList();

            if (bonifs == null)
                return null;

            ProductoBonificacionDTO bonificacion = null;
            // Scans from the end of the list and keeps the last row, in list order, whose
            // threshold Cantidad is at or below the ordered quantity; no match yields null.
            for (int i=bonifs.Count-1; i>=0;i--) {
                var x = bonifs[i];
                if (cantidad >= x.Cantidad) {
                    bonificacion = x;
                    break;
                }
            }

            if (bonificacion != null)
            {
                var minimoEnteroFraccionarBonificacion = decimal.Parse(Globals.Params["DecimalRedondeoBonif"].Valor);
                decimal bonifAux = bonificacion.Bonificacion;
                decimal cantAux = bonificacion.Cantidad;

                // Scales the bonus proportionally, e.g. Bonificacion 2 per Cantidad 10 with 27
                // ordered gives 5.4, floored to 5; the fraction 0.4 adds one only if it reaches
                // the DecimalRedondeoBonif parameter.
                decimal result = (bonifAux / cantAux) * cantidad;

                var resultado = Convert.ToInt32(Math.Floor(result));

                if ((result - Math.Floor(result)) >= minimoEnteroFraccionarBonificacion)
                    resultado += 1;

                // Overwrites the bonus on the returned row object itself, so callers get the
                // scaled unit count rather than the table's per-threshold value.
                bonificacion.Bonificacion = resultado;
            }
            return bonificacion;
        }

        public static ClienteDTO GetClientePorIDSucursal(long objSucursalID)
        {
            // AsEnumerable makes the branch filter run in memory over all client rows; returns
            // null when none matches.
            return App.Db.Table<ClienteDTO>().AsEnumerable().FirstOrDefault(x => x.IdSucursal == objSucursalID);
        }

        public static decimal GetPrecioProducto(ProductoDTO prod, long idTipoPrecio, int cantidad)
        {
            var precio = App.Db.Table<ProductoPrecioDTO>().Where(x => x.ProductoId == prod.Id
            && x.TipoPrecioID == idTipoPrecio).ToList();

            if (precio.Count == 0)
                return 0;

            var resultado = precio[0];
            for (int i = 0; i < precio.Count; i++)
            {
                resultado = precio[i];
                // A row without an upper bound is treated as open-ended by setting Maximo on the
                // loaded object.
                if (!resultado.Maximo.HasValue)
                    resultado.Maximo = 9999999;

                // Example: rows 1–9 at 10 and 10–open at 8 with quantity 12 select 8. If no range
                // matches, the loop ends on the last row and its price is returned anyway.
                if (cantidad >= resultado.Minimo && cantidad <= resultado.Maximo)
                    break;
            }

            return resultado.Precio;
        }

        public static decimal GetPrecioPromedioProducto(ProductoDTO prod, long idTipoPrecio)
        {
            var precio = App.Db.Table<ProductoPrecioDTO>().Where(x => x.ProductoId == prod.Id
            && x.TipoPrecioID == idTipoPrecio).ToList();

            // Returning early avoids dividing by zero below.
            if (precio.Count == 0)
                return 0;

            decimal resultado = 0;

            for (int i = 0; i < precio.Count; i++)
            {
                var productoPrecioDTO = precio[i];
                resultado += productoPrecioDTO.Precio;
            }
            // Plain mean of every row's price, ignoring quantity ranges.
            resultado = resultado / precio.Count;

            return resultado;
        }

        public static ProductoDTO GetProducto(long id)
        {
            // First throws when no product has this id.
            return App.Db.Table<ProductoDTO>().Where(x => x.Id == id).First();
        }

        public static String GetImagenThumbnailProd(long id)
        {
            // The id is bound as a query parameter; yields null when the product has no image row.
            return App.Db.Query<QueryStringClass>("select ImagenThumbnail as CharString from SfaProductoImagen where ProductoId = ?", id).FirstOrDefault()?.CharString;
        }

        public static String GetImagenProd(long id)
        {
            return App.Db.Query<QueryStringClass>("select Imagen as CharString from SfaProductoImagen where ProductoId = ?", id).FirstOrDefault()?.CharString;
        }

        public static async Task<GenericListCallResult<PedidoDTO>> EnviarPedido(PedidoVM pedido)
        {
            var serializer = App.Container.Get<ISof>();

            var promociones = pedido.PromocionesAplicadas.Select(x => x.PedidoPromocion).ToList();
            foreach (var promocion in promociones)
                promocion.objPedidoPromocionID = (long)promocion.IdLocal;

            NuevoPedidoRequestData Request = new NuevoPedidoRequestData
            {
                EncabezadoPedido = serializer.Encode<PedidoDTO>(new List<PedidoDTO> { (PedidoDTO)pedido.Pedido }, false),
                DetallesPedido = serializer.Encode<PedidoDetalleDTO>(pedido.Detalles.Select(x => x.Detalle).ToList(), false),
                Promociones = serializer.Encode<PedidoPromocionDTO>(promociones, false),
                DetallesPromociones = serializer.Encode<PedidoPromocionDetalleDTO>(pedido.PromocionesAplicadas.SelectMany(x => x.DetallesPromo).ToList(), false),
                Credenciales = AutenticacionBL.Credentials
            };
            var result = await App.Srv.EnviarPedido(Request);


            // Resynchronization runs only after a successful send; a failed result is returned
            // unchanged.
            if (result.Ok) {
                await CobroBL.SincronizarCliente(pedido.Cliente.Cliente.IdSucursal);
            }
            return result;
        }

        public static string GetEspecialidadesProducto(long ProductoId) {
            var especialidades = App.Db.Table<ProductoEspecialidadDTO>().Where(x => x.ProductoId == ProductoId).ToList();
            if (especialidades.Count == 0)
                return "No Definido";
            // Specialty ids are resolved to descriptions through the Globals cache and joined with
            // commas.
            return String.Join(", ", especialidades.Select(x => Globals.Epecialidades[x.EspecialidadId].Descripcion).ToArray());
        }

        /// <summary>
        /// Se obtiene el precio del producto basado en el tipo de precio definido como VEN. 
        /// El valor que este tipo de precio tenga definido es el conocido como precio "lista" o "reclamo".
        /// </summary>
        /// <param name="prod">Producto del cual se desea el precio.</param>
        /// <param name="cantidad">Cantidad a comprar, en caso en esa cantidad el tipo de precio VEN tenga un precio compuesto </param>
        internal static decimal GetPrecioProductoVEN(ProductoDTO prod, int cantidad)
        {
            var tipoPrecioVen = Globals.TiposPrecio.Values.FirstOrDefault(x => x.Codigo == "VEN");
            // Lacking a VEN price type gives zero, the same value as a product with no price rows.
            if (tipoPrecioVen == null)
                return decimal.Zero;
            return GetPrecioProducto(prod, tipoPrecioVen.Id, cantidad);
        }

       
    }
}
