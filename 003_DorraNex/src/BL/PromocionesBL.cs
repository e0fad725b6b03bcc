using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MobileDataModel.DTO;
using DorraNex.ViewModel;
using DorraNex.Database;

namespace DorraNex.BL
{
    /// <summary>
    /// Holds static caches of the promotion tables, loaded on first read and kept until
    /// LimpiarCache clears them.
    /// </summary>
    public class PromocionesBL
    {
        static List<PromocionDTO> _promociones;
        static List<PromoDominioCatClienteDTO> _domCategCliente;
        static List<PromoDominioTipoClienteDTO> _domTipoCliente;
        static List<PromoDominioClienteDTO> _domCliente;
        static List<PromoDominioUbicacionDTO> _domUbic;
        static List<PromocionProdBaseDTO> _ProdsBase;
        static List<PromocionProdPremioDTO> _ProdsPremio;

        /// <summary>
        /// Call after syncing promotion tables so the next read reloads them from the database.
        /// </summary>
        public static void LimpiarCache()
        {
            _promociones = null;
            _domCategCliente = null;
            _domCliente = null;
            _domTipoCliente = null;
            _domUbic = null;
            _ProdsBase = null;
            _ProdsPremio = null;
        }

        public static List<PromocionDTO> Promociones
        {
            get
            {
                if (_promociones == null)
                {
                    _promociones = App.Db.Table<PromocionDTO>().ToList();
                }

                return _promociones;
            }
        }

        public static List<PromoDominioCatClienteDTO> DomCategCliente
        {
            get
            {
                if (_domCategCliente == null)
                {
                    _domCategCliente = App.Db.Table<PromoDominioCatClienteDTO>().ToList();
                }
                return _domCategCliente;
            }
        }

        public static List<PromoDominioTipoClienteDTO> DomTipoCliente
        {
            get
            {
                if (_domTipoCliente == null)
                {
                    _domTipoCliente = App.Db.Table<PromoDominioTipoClienteDTO>().ToList();
                }
                return _domTipoCliente;
            }
        }

        public static List<PromoDominioClienteDTO> DomCliente
        {
            get
            {
                if (_domCliente == null)
                {
                    _domCliente = App.Db.Table<PromoDominioClienteDTO>().ToList();
                }
                return _domCliente;
            }
        }

        public static List<PromoDominioUbicacionDTO> DomUbic
        {
            get
            {
                if (_domUbic == null)
                {
                    _domUbic = App.Db.Table<PromoDominioUbicacionDTO>().ToList();
                }
                return _domUbic;
            }
        }

        public static List<PromocionProdBaseDTO> ProductosBase
        {
            get
            {
                if (_ProdsBase == null)
                {
                    _ProdsBase = App.Db.Table<PromocionProdBaseDTO>().ToList();
                }
                return _ProdsBase;
            }
        }

        public static List<PromocionProdPremioDTO> ProductosPremio
        {
            get
            {
                if (_ProdsPremio == null)
                {
                    _ProdsPremio = App.Db.Table<PromocionProdPremioDTO>().ToList();
                }
                return _ProdsPremio;
            }
        }

        #region Procesamiento de Promociones
        /// <summary>
        /// Returns promotions not yet applied to the order that pass every domain, amount and
        /// base-product check, in table order.
        /// </summary>
        public static List<PromocionDTO> BuscarPromocionesAplican(PedidoVM p)
        {
            List<PromocionDTO> lst = new List<PromocionDTO>();
            // Promotions already on the order are excluded, so the same promotion can't be offered
            // twice.
            List<long> idsAplicadas = p.PromocionesAplicadas.Select(x => x.PedidoPromocion.objPromocionID).ToList();

            List<PromocionDTO> borradores = Promociones.Where(x => !idsAplicadas.Contains(x.Id)).ToList();

            // The customer is looked up from the order's branch; every domain check below reads
            // from it, so a missing customer makes them throw.
            ClienteDTO clie = VentasBL.GetClientePorIDSucursal(p.Pedido.objSucursalID);

            foreach (PromocionDTO prom in borradores)
            {
                //Descartar si no aplica a creditos
                if (p.Pedido.Tipo == "CR" && !prom.AplicaCredito)
                {
                    continue;
                }

                //Reviso dominio categoria de cliente
                List<PromoDominioCatClienteDTO> dcc = DomCategCliente.Where(x => x.PromocionId == prom.Id).ToList();
                // Each domain list works as "empty means everyone"; once a promotion has any rows
                // of a kind, the customer must match one of them.
                if (dcc.Count > 0)
                {
                    if (dcc.FirstOrDefault(x => x.CategClienteId == clie.objCategoriaClienteID) == null)
                    {
                        continue;
                    }
                }

                //Reviso dominio tipo de cliente
                List<PromoDominioTipoClienteDTO> dtc = DomTipoCliente.Where(x => x.PromocionId == prom.Id).ToList();

                if (dtc.Count > 0)
                {
                    if (dtc.FirstOrDefault(x => x.TipoClienteId == clie.objTipoClienteID) == null)
                    {
                        continue;
                    }
                }

                //Reviso dominio cliente (tienda puntual)
                List<PromoDominioClienteDTO> dc = DomCliente.Where(x => x.PromocionId == prom.Id).ToList();
                if (dc.Count > 0)
                {
                    if (dc.FirstOrDefault(x => x.ClienteSucursalId == clie.IdSucursal) == null)
                    {
                        continue;
                    }
                }

                //Reviso dominio ubicacion
                List<PromoDominioUbicacionDTO> du = DomUbic.Where(x => x.PromocionId == prom.Id).ToList();
                if (du.Count > 0)
                {
                    // UG holds the customer's locations separated by '*', each compared as text
                    // with UbicacionId.
                    string[] ubicaciones = clie.UG.Split('*');
                    bool coincide = false;
                    for (int u = 0; u < ubicaciones.Length; u++)
                    {
                        string strUbicacion = ubicaciones[u];
                        if (du.FirstOrDefault(x => x.UbicacionId.ToString() == strUbicacion) != null)
                        {
                            coincide = true;
                            break;
                        }
                    }

                    if (!coincide)
                    {
                        continue;
                    }
                }

                //**** Hasta aqui ya se hizo los chequeos de dominio.  Ahora a chequear monto minimo y demás comparacion de items. ****

                //Revisar el monto minimo
                if (prom.TipoPromo == "MONTO-PROD" ||
                    prom.TipoPromo == "MONTO-DESC")
                {
                    // Amount-based promotions compare the whole order subtotal against
                    // MontoMinimo, in the order's currency.
                    if (p.Pedido.Subtotal < prom.MontoMinimo)
                    {
                        //Descartar esta promocion
                        continue;
                    }
                }

                if (prom.TipoPromo == "PROD-DESC" ||
                    prom.TipoPromo == "PROD-PROD")
                {
                    //Para este tipo de promociones hay mas campos para revisar
                    //Productos Bases.
                    int idBuenos = 0;
                    int idMonto = 0;
                    List<PromocionProdBaseDTO> prodsBase = ProductosBase.Where(x => x.PromocionId == prom.Id).ToList();

                    // With CantidadMinimaItems set, this first counts how many distinct base
                    // products appear in the order at all, whatever their quantity.
                    if (prom.CantidadMinimaItems > 0) //Esto viene dado por la Config del canal.
                    {
                        //Hay que calcular cuantos productos bases tienen cantidad ordenada
                        idBuenos = 0;
                        for (int p_1 = 0; p_1 < prodsBase.Count; p_1++)
                        {
                            PromocionProdBaseDTO pb = prodsBase[p_1];
                            if (p.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == pb.ProductoId) != null)
                            {
                                idBuenos++;
                            }
                        }

                        if (idBuenos < prom.CantidadMinimaItems)
                        {
                            //Descartar esta promocion
                            continue;
                        }
                    }

                    //Ver si la suma de las cantidades de productos coinciden
                    if (prom.CantidadMinimaBaseUnica)
                    {
                        int ordBase = 0;
                        for (int pb = 0; pb < prodsBase.Count; pb++)
                        {
                            PromocionProdBaseDTO prodBas = prodsBase[pb];
                            PedidoDetalleVM dp = p.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == prodBas.ProductoId);
                            if (dp != null)
                            {
                                ordBase += dp.Detalle.CantidadOrdenada;
                            }
                        }

                        // Quantities of all base products in the order are added up, e.g. 3 of one
                        // and 4 of another gives 7 against CantidadMinimaBase.
                        if (ordBase < prom.CantidadMinimaBase)
                        {
                            //Descartar esta promocion
                            continue;
                        }
                    }

                    //Si el monto minimo se calcula como suma de los productos base
                    //se tiene que sumar el subtotal de estos!!!  Sólo valido cuando es "minimo y maximo unicos".
                    if (prom.MontoBaseUnico)
                    {
                        decimal montoBase = p.Detalles.Where(x => prodsBase.Any(pb => pb.ProductoId == x.Detalle.objProductoID)).Sum(x => x.Detalle.Subtotal);
                        if (prom.MontoBaseMaximo != 0)
                        {
                            // The range is half-open: the base products' subtotal must be at least
                            // the minimum and below the maximum; a maximum of 0 means no upper bound.
                            if (montoBase < prom.MontoBaseMinimo || montoBase >= prom.MontoBaseMaximo)
                            {
                                //Descartar esta promocion
                                continue;
                            }
                        }
                        else
                        {
                            if (montoBase < prom.MontoBaseMinimo)
                            {
                                //Descartar esta promocion
                                continue;
                            }
                        }
                    }

                    //Buscar todos los detalles, buscando! si hay alguno que no se cumpla se descarta la promocion
                    idMonto = 0;
                    for (int pb = 0; pb < prodsBase.Count; pb++)
                    {
                        bool cumple = true;
                        PromocionProdBaseDTO prodBas = prodsBase[pb];
                        PedidoDetalleVM dp = p.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == prodBas.ProductoId);
                        if (dp == null)
                        {
                            cumple = false;
                        }
                        else
                        {
                            // Per-product rules are checked in priority order: minimum quantity,
                            // then an amount range, then a minimum amount; a product with none of
                            // them passes once it is present.
                            if (prodBas.CantidadMinima > 0)
                            {
                                if (dp.Detalle.CantidadOrdenada < prodBas.CantidadMinima)
                                {
                                    cumple = false;
                                }
                            }
                            else if (prodBas.MontoMaximo > 0)
                            {
                                if (dp.Subtotal < prodBas.MontoMinimo || dp.Subtotal >= prodBas.MontoMaximo)
                                {
                                    cumple = false;
                                }
                            }
                            else if (prodBas.MontoMinimo > 0)
                            {
                                if (dp.Subtotal < prodBas.MontoMinimo)
                                {
                                    cumple = false;
                                }
                            }
                        }

                        if (cumple)
                        {
                            idMonto++;
                        }
                    }

                    //Reviso si la cantidad de productos/montos se cumplen
                    int total = prodsBase.Count();                    
                    if (prom.CantidadMinimaItems > 0) //Esto viene dado por la Config del canal.
                    {
                        // By default every base product must meet its rule; CantidadMinimaItems
                        // lowers that to the first N met, e.g. 2 of 5.
                        total = prom.CantidadMinimaItems;
                    }

                    if(idMonto < total)
                    {
                        continue;
                    }

                    //Se encontraron productos que cumplen con las condiciones de la promocion
                }

                //La promocion califica
                lst.Add(prom);
            }

            return lst;
        }
        #endregion

        #region Funciones para Aplicar y Desaplicar Promociones en un pedido
        /// <summary>
        /// Saves the promotion row and its premio or discount rows, and updates the order discount
        /// in memory.
        /// </summary>
        public static void AplicarPromocion(PedidoVM pedido, PromocionDTO promo)
        {
            //Vamos a aplicar la promocion usando la siguiente regla:
            //a) El descuento se aplicara a nivel de pedido si la promo es MONTO-DESC
            //b) El premio se pondra a nivel de detalle una fila con cada producto
            //c) En la promocion se guardaran todos los objetos resultantes de la aplicación de las promociones

            //El factor multiple nos sirve para saber cuantas veces el monto del pedido es mayor al monto base de la promo
            int factorMultiple = GetFactorAplicacionMultiple(pedido, promo);

            //Buscar info de la promo
            string premio = "";
            List<PromocionProdPremioDTO> ppremio = ProductosPremio.Where(x => x.PromocionId == promo.Id).ToList();
            if (ppremio.Count > 0)
            {
                if (promo.TipoPromo == "PROD-PROD" ||
                    promo.TipoPromo == "MONTO-PROD")
                {
                    if (promo.CantidadPremioUnica || promo.MontoPremioUnico)
                    {
                        //Si el objeto es de unico tipo, no deberia haber mas de una fila
                        if (ppremio.Count > 1)
                        {
                            //ERROR, la fila no viene bien configurada en la DB.
                            return;
                        }

                        PromocionProdPremioDTO pr = ppremio[0];
                        if (promo.ProductosOtorgadosPor == "C")
                        {
                            int cant = promo.CantidadPremio*factorMultiple; //<== Aqui se calcula las unidades de producto que se agregaran al pedido
                            premio = string.Format("{0},{1}", pr.ProductoId ?? 0, cant);
                        }
                        else
                        {
                            decimal montoPromo = promo.MontoPremio*factorMultiple;
                            if (promo.MontoEntregadoPor == "P")
                            {
                                // A percentage premio replaces the multiplied amount and is not
                                // scaled by factorMultiple, e.g. subtotal 2000 at 5 gives 100.
                                montoPromo = pedido.Pedido.Subtotal*promo.MontoPremio/100;
                            }

                            //vemos a cuanto le podemos distribuir a ese monto.
                            decimal pp = VentasBL.GetPrecioPromedioProducto(VentasBL.GetProducto(pr.ProductoId.Value), pedido.Pedido.objTipoPrecioVentaID);

                            // Units are the premio amount divided by the average price, rounded
                            // down, e.g. amount 100 at price 30 gives 3 units; an average price of
                            // 0 throws DivideByZeroException.
                            int cant = (int)Math.Floor(montoPromo/pp);

                            premio = string.Format("{0},{1}", pr.ProductoId, cant);
                        }
                    }
                }

            }

            //guardar en array los productos premios/descuentos
            Dictionary<long, int> prodsPremio;
            if (premio != "")
            {
                prodsPremio = new Dictionary<long, int>();
                // The string is built as "productId,quantity" pairs joined by ';'; only one pair
                // is ever produced above.
                List<string> prods = new List<string>(premio.Split(';'));
                for (int p = 0; p < prods.Count; p++)
                {
                    List<string> prod2 = new List<string>(prods[p].Split(','));
                    long codProd = Convert.ToInt64(prod2[0]);
                    int cantProd = Convert.ToInt32(prod2[1]);
                    // Products whose computed quantity is 0 are left out, so the detail loop below
                    // gives them CantidadEntregada 0 and does not insert them.
                    if (cantProd > 0)
                    {
                        prodsPremio.Add(codProd, cantProd);
                    }
                }
            }
            else
            {
                prodsPremio = new Dictionary<long, int>();
            }

            //Aplico promo
            PedidoPromocionVM newprom = new PedidoPromocionVM();
            newprom.PedidoPromocion = new SfaPedidoPromocion();
            newprom.PedidoPromocion.objPedidoID = pedido.Pedido.IdLocal;
            newprom.PedidoPromocion.objPromocionID = promo.Id;
            newprom.PedidoPromocion.CodigoPromocion = promo.Codigo;
            newprom.PedidoPromocion.NombrePromocion = promo.Descripcion;
            newprom.PedidoPromocion.Descuento = 0;
            App.Db.Insert(newprom.PedidoPromocion);
            pedido.PromocionesAplicadas.Add(newprom);

            //Aplico descuento
            if (promo.TipoPromo == "MONTO-DESC")
            {
                if (promo.TipoDescuento == "P")
                {
                    newprom.PedidoPromocion.Descuento = (pedido.Pedido.Subtotal*promo.Descuento/100);
                }
                else
                {
                    newprom.PedidoPromocion.Descuento = factorMultiple * promo.Descuento;
                }

                //Si el descuento es de nivel de pedido solamente se pone aqui
                if (promo.MomentoAplicacion == "F")
                {
                    // Only discounts applied at invoice time ("F") add to the order discount;
                    // otherwise the amount stays only on the promotion row.
                    pedido.Pedido.Descuento += newprom.PedidoPromocion.Descuento;
                }
            }

            //Aplico premio regalias
            if (promo.TipoPromo == "MONTO-PROD"
                || promo.TipoPromo == "PROD-PROD")
            {
                for (int p = 0; p < ppremio.Count; p++)
                {
                    PromocionProdPremioDTO prodp = ppremio[p];
                    //AL FINAL ES CON ESTO se crean los productos de premio
                    SfaPedidoPromocionDetalle det = new SfaPedidoPromocionDetalle();
                    det.objPedidoPromocionID = newprom.PedidoPromocion.IdLocal;
                    if (prodp.ProductoId != null)
                    {
                        det.objProductoID = prodp.ProductoId.Value;
                    }
                    det.NombreProducto = prodp.NombreProducto;
                    det.CodProducto = prodp.Codigo;
                    det.CantidadEntregada = 0;
                    det.Descuento = 0;

                    if (promo.ProductosOtorgadosPor == "C")
                    {
                        if (promo.CantidadPremioUnica)
                        {
                            long pr = prodp.ProductoId == null ? 0 : prodp.ProductoId.Value;
                            if (prodsPremio.ContainsKey(pr))
                            {
                                int cp = prodsPremio[pr];
                                det.CantidadEntregada = cp;
                            }
                        }
                        else //cantidad premio multiple
                        {
                            // Non-unique quantity premios grant each row's own Cantidad times the
                            // factor, e.g. 2 units with factor 3 gives 6.
                            det.CantidadEntregada = factorMultiple*prodp.Cantidad;
                        }
                    }

                    if (promo.ProductosOtorgadosPor == "M")
                    {
                        if (promo.MontoPremioUnico)
                        {
                            long pr = prodp.ProductoId.Value;
                            if (prodsPremio.ContainsKey(pr))
                            {
                                int cp = prodsPremio[pr];
                                det.CantidadEntregada = cp;
                            }
                        }
                        else
                        {
                            //Aqui deberia calcular un precio promedio para ese producto
                            decimal pp = VentasBL.GetPrecioPromedioProducto(VentasBL.GetProducto(prodp.ProductoId.Value), pedido.Pedido.objTipoPrecioVentaID);

                            //El factor multiple nos sirve para saber cuantas veces el monto del pedido es mayor al monto base de la promo
                            int cant = (int)Math.Floor(prodp.Monto/pp);

                            // The factor is applied after flooring, e.g. Monto 100 at price 30
                            // gives 3 units, times factor 2 gives 6, not floor(200/30) = 6 by
                            // chance in general.
                            det.CantidadEntregada = factorMultiple*cant;
                        }
                    }

                    // Rows with nothing to deliver are neither saved nor kept on the promotion.
                    if (det.CantidadEntregada > 0)
                    {
                        App.Db.Insert(det);

                        //Lo guardo en la promo actual
                        newprom.DetallesPromo.Add(det);
                    }
                }
            }

            if (promo.TipoPromo == "PROD-DESC")
            {
                //Se busca que productos aplican a la activacion (productos base)
                List<PromocionProdBaseDTO> prodsBase = ProductosBase.Where(x => x.PromocionId == promo.Id).ToList();
                for (int pb = 0; pb < prodsBase.Count; pb++)
                {
                    PromocionProdBaseDTO prodBase = prodsBase[pb];
                    PedidoDetalleVM det = pedido.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == prodBase.ProductoId);
                    if (det != null)
                    {
                        ProductoDTO prod = VentasBL.GetProducto(prodBase.ProductoId);
                        SfaPedidoPromocionDetalle detprom = new SfaPedidoPromocionDetalle();
                        detprom.objPedidoPromocionID = newprom.PedidoPromocion.IdLocal;
                        detprom.objProductoID = prodBase.ProductoId;
                        detprom.NombreProducto = prod.Nombre;
                        detprom.CodProducto = prod.Codigo;
                        detprom.CantidadEntregada = 0;
                        detprom.Descuento = 0;

                        //Calculo del monto a balancear (equilibrar)
                        if (prodBase.TipoDescuento == "P")
                        {
                            // A percentage discount uses the line subtotal and is not multiplied
                            // by the factor; a fixed discount is.
                            detprom.Descuento = (det.Subtotal*prodBase.Descuento/100);
                        }
                        else //descuento por monto 
                        {
                            //el factor multiple es para poder convertir el monto a monto multiple.
                            //ej: si monto descuento es C300 y tengo un factor multiple de 5x el producto son C1500
                            detprom.Descuento = factorMultiple*prodBase.Descuento;
                        }

                        //Agrego el descuento al Pedido
                        pedido.Pedido.Descuento += detprom.Descuento;

                        //Si el descuento es de promo a nivel de factura solo queda ahi
                        if (promo.MomentoAplicacion == "F")
                        {
                            newprom.PedidoPromocion.Descuento += detprom.Descuento;
                        }

                        App.Db.Insert(detprom);
                        newprom.DetallesPromo.Add(detprom);
                    }
                }
            }
            App.Db.Update(newprom.PedidoPromocion);

            if (promo.TipoPromo == "PROD-PROD"
                || promo.TipoPromo == "PROD-DESC")
            {
                //Setear a cero la promocion de los productos bases.
                //primero debo encontrar los productos base de la promocion
                List<PromocionProdBaseDTO> prodsBase = ProductosBase.Where(x => x.PromocionId == promo.Id).ToList();

                for (int p = 0; p < pedido.Detalles.Count; p++)
                {
                    PedidoDetalleVM det = pedido.Detalles[p];
                    for (int bs = 0; bs < prodsBase.Count; bs++)
                    {
                        PromocionProdBaseDTO prodBase = prodsBase[bs];
                        if (prodBase.ProductoId == det.Detalle.objProductoID)
                        {
                            //Si no es aplicacion bonificacion se deja en 0 y se actualiza el detalle
                            if (prodBase.AplicaBonificacion) 
                                break;
                            det.Detalle.CantidadBonificadaEditada = 0;
                            App.Db.Update(det.Detalle);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns how many times the order meets the promotion's base, 1 when multiple application
        /// is off.
        /// </summary>
        private static int GetFactorAplicacionMultiple(PedidoVM pedido, PromocionDTO promo)
        {
            //Si es true, se calcula el minimo valor de factor multiple
            int factorMultiple = 1;
            int unidades = 0;

            if (promo.AplicacionMultiple)
            {
                // A MONTO-DESC promo by amount (TipoDescuento "M") and a MONTO-PROD promo take
                // the amount-based factor.
                if ((promo.TipoPromo == "MONTO-DESC"
                     && promo.TipoDescuento == "M") ||
                    (promo.TipoPromo == "MONTO-PROD"))
                {
                    // Integer division by MontoMinimo, e.g. subtotal 950 and minimum 300 gives
                    // floor(3.16) = 3 applications; a MontoMinimo of 0 throws
                    // DivideByZeroException because the operands are decimal.
                    factorMultiple = (int)Math.Floor(pedido.Pedido.Subtotal/promo.MontoMinimo);
                }

                if (promo.TipoPromo == "PROD-DESC"
                    || promo.TipoPromo == "PROD-PROD")
                {
                    // Sentinel for "no limit found yet"; if no rule below yields a positive value,
                    // the factor stays 1.
                    int minvalor = 999999;
                    //Primero encontrar los buenos (estos productos son los mismos de los que 
                    //habia identificado al chequear monto minimo y demás.
                    //para la aplicacion multiple me interesa saber cuantas unidades
                    //se multiplican de los mismos productos, por tanto lo pongo en una variable
                    int valor = 0;
                    List<PromocionProdBaseDTO> prodsBase = ProductosBase.Where(x => x.PromocionId == promo.Id).ToList();

                    //las reglas pueden ser extensas también :P
                    //CantidadMinimaBaseUnica nos define si se suman todas las cantidades o no
                    if (promo.CantidadMinimaBaseUnica && promo.CantidadMinimaBase > 0)
                    {
                        for (int p = 0; p < prodsBase.Count; p++)
                        {
                            PromocionProdBaseDTO pb = prodsBase[p];
                            PedidoDetalleVM det = pedido.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == pb.ProductoId);
                            if (det != null)
                            {
                                unidades += det.Detalle.CantidadOrdenada;
                            }
                        }
                        //revisar cual era el valor minimo
                        valor = (int)Math.Floor(Convert.ToDecimal(unidades)/Convert.ToDecimal(promo.CantidadMinimaBase));
                        // Only positive quotients lower the minimum, so a rule the order meets
                        // zero times is ignored here rather than forcing the factor to 0.
                        if (valor < minvalor && valor > 0)
                        {
                            minvalor = valor;
                        }
                    }

                    if (promo.MontoBaseUnico && promo.MontoBaseMinimo > 0)
                    {
                        //revisar cual era el valor minimo
                        valor = (int)Math.Floor(pedido.Detalles.Where(x => prodsBase.Any(pb => pb.ProductoId == x.Detalle.objProductoID)).Sum(x => x.Detalle.Subtotal)/promo.MontoBaseMinimo);
                        if (valor < minvalor && valor > 0)
                        {
                            minvalor = valor;
                        }
                    }

                    //recorrer todos los detalles de los productos
                    if (!promo.CantidadMinimaBaseUnica || !promo.MontoBaseUnico)
                    {
                        for (int p = 0; p < prodsBase.Count; p++)
                        {
                            PromocionProdBaseDTO pb = prodsBase[p];
                            PedidoDetalleVM det = pedido.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == pb.ProductoId);
                            if (det != null)
                            {
                                //cant min item
                                if (pb.CantidadMinima != null && pb.CantidadMinima > 0)
                                {
                                    valor = (int)Math.Floor(Convert.ToDecimal(det.Detalle.CantidadOrdenada)/Convert.ToDecimal(pb.CantidadMinima.Value));
                                }
                                if (pb.MontoMinimo != null && pb.MontoMinimo > 0)
                                {
                                    valor = (int)Math.Floor(det.Detalle.Subtotal/pb.MontoMinimo.Value);
                                }
                            }

                            // valor is not reset per product, so a base product missing from the
                            // order reuses the previous product's quotient in this comparison.
                            if (valor < minvalor && valor > 0)
                            {
                                minvalor = valor;
                            }
                        }
                    }

                    // The factor is the smallest positive quotient across all rules, e.g. 7 units
                    // over a minimum of 2 gives 3, subtotal 500 over 200 gives 2, so the factor is
                    // 2.
                    if (minvalor < 999999)
                        factorMultiple = minvalor;
                }
            }

            return factorMultiple;
        }

        /// <summary>
        /// Removes one applied promotion, undoing its premio units and line discounts.
        /// </summary>
        public static void DesaplicarPromocion(PedidoVM pedido, PedidoPromocionVM pp)
        {
            // Discount and detail changes are saved as one transaction, so a failure part-way
            // leaves the database as it was.
            App.Db.BeginTransaction();
            try
            {
                //Los que queden en cero se deben eliminar
                List<PedidoDetalleVM> aEliminar = new List<PedidoDetalleVM>();

                foreach (var ppd in pp.DetallesPromo)
                {
                    if (ppd.CantidadEntregada > 0) //Conozco todos los que tienen 
                    {
                        // Only a line already holding promo units is matched, so a normal line for
                        // the same product is left alone.
                        PedidoDetalleVM detpromo = pedido.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == ppd.objProductoID && x.Detalle.CantidadPromocion > 0);
                        if (detpromo != null)
                        {
                            detpromo.Detalle.CantidadPromocion -= ppd.CantidadEntregada;

                            // Recalculo el detalle del pedido
                            pedido.RecalcularDetalle(detpromo);

                            //Si la cant promocion y cantidad normal es 0 se debe eliminar
                            if (detpromo.Detalle.CantidadOrdenada == 0 && detpromo.Detalle.CantidadPromocion == 0)
                            {
                                aEliminar.Add(detpromo);
                                App.Db.Delete(detpromo.Detalle);
                            }
                            else
                            {
                                detpromo.Detalle.CantidadBonificadaEditada = detpromo.Detalle.CantidadBonificada;
                                App.Db.Update(detpromo.Detalle);
                            }
                        }
                    }

                    if (ppd.Descuento > 0)
                    {
                        //Buscar el detalle en el pedido
                        PedidoDetalleVM detdesc = pedido.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == ppd.objProductoID && x.Descuento > 0);
                        if (detdesc != null)
                        {
                            detdesc.Descuento -= ppd.Descuento;
                            pedido.RecalcularDetalle(detdesc);
                            App.Db.Update(detdesc.Detalle);
                        }
                    }

                    App.Db.Delete(ppd);
                }

                App.Db.Delete(pp.PedidoPromocion);
                App.Db.Commit();

                // The in-memory collection changes only after a successful commit, so a rollback
                // leaves it matching the database.
                if (aEliminar.Count > 0)
                {
                    //Eliminar de la coleccion
                    foreach (PedidoDetalleVM item in aEliminar)
                    {
                        pedido.Detalles.Remove(item);
                    }
                }
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }
        }

        public static void DesaplicarPromociones(PedidoVM pedido)
        {
            // Resets every applied discount at once, unlike DesaplicarPromocion, which undoes a
            // single promotion; the order row is saved only at the end.
            pedido.Pedido.Descuento = 0;
            //recalcular usando
            ObservableCollection<PedidoDetalleVM> dets = pedido.Detalles;
            if (dets == null || dets.Count == 0)
                return;

            for (int d = 0; d < dets.Count; d++)
            {
                dets[d].Detalle.Descuento = 0;
                dets[d].Detalle.CantidadPromocion = 0;
                // Tax is recomputed on subtotal less the now-zero discount, e.g. 15% on 200 gives
                // 30.
                dets[d].Impuesto = dets[d].Detalle.PorcImpuesto/100*(dets[d].Detalle.Subtotal - dets[d].Detalle.Descuento);
                dets[d].Total = (dets[d].Subtotal - dets[d].Descuento + dets[d].Impuesto);
            }

            //Depurar los detalles de los que no sean en 0
            //los demás se actualizan en DB porque vienen con CantidadPromocion en 0
            List<PedidoDetalleVM> aEliminar = new List<PedidoDetalleVM>();
            for (int d = 0; d < dets.Count; d++)
            {
                PedidoDetalleVM ddet = dets[d];
                // Lines with no ordered quantity were only premio lines and are deleted; the kept
                // list is named aEliminar but holds the lines that remain.
                if (ddet.Detalle.CantidadOrdenada == 0)
                {
                    App.Db.Delete(ddet.Detalle);
                }
                else
                {
                    ddet.Detalle.CantidadBonificadaEditada = ddet.Detalle.CantidadBonificada;
                    App.Db.Update(ddet.Detalle);
                    aEliminar.Add(ddet);
                }
            }

            pedido.Detalles = new ObservableCollection<PedidoDetalleVM>(aEliminar);

            //Eliminar los PedidoPromocionDetalle y los PedidoPromocion
            foreach (PedidoPromocionVM ppv in pedido.PromocionesAplicadas)
            {
                foreach (SfaPedidoPromocionDetalle detprom in ppv.DetallesPromo)
                {
                    App.Db.Delete(detprom);
                }

                App.Db.Delete(ppv.PedidoPromocion);
            }
            pedido.PromocionesAplicadas = new ObservableCollection<PedidoPromocionVM>();
            App.Db.Update(pedido.Pedido);
        }

        //Se encarga de distribuir los descuentos de los productos y Promos
        //del pedido en la lista de los productos definidos en los
        //detalles de la promocion.
        public static void DistribuirDescuentosPromos(PedidoVM pedido)
        {
            //Primero se limpia los descuentos en productos
            Dictionary<long, PedidoDetalleVM> buffer = new Dictionary<long, PedidoDetalleVM>();
            for (int d = 0; d < pedido.Detalles.Count; d++)
            {
                pedido.Detalles[d].Descuento = 0;
                // Keyed by product ID, so two lines for the same product make Add throw
                // ArgumentException.
                buffer.Add(pedido.Detalles[d].Detalle.objProductoID, pedido.Detalles[d]);
            }

            //Reviso que promos tengo 
            if (pedido.PromocionesAplicadas == null || pedido.PromocionesAplicadas.Count == 0)
            {
                return;
            }

            // With no order discount, line discounts stay cleared at 0 and taxes are not
            // recomputed.
            if (pedido.Pedido.Descuento == 0)
                return;

            //Obtengo el descuento acumulado en todas las promos
            decimal dctoPromos = 0;
            for (int p = 0; p < pedido.PromocionesAplicadas.Count; p++)
            {
                PedidoPromocionVM pv = pedido.PromocionesAplicadas[p];
                for (int d = 0; d < pv.DetallesPromo.Count; d++)
                {
                    SfaPedidoPromocionDetalle der = pv.DetallesPromo[d];
                    if (der.Descuento > 0)
                    {
                        // A promo detail for a product not in the order makes the dictionary
                        // lookup throw KeyNotFoundException.
                        buffer[der.objProductoID].Descuento += der.Descuento;
                        dctoPromos += der.Descuento;
                    }
                }
            }

            // Whatever order discount is not already tied to products is spread by subtotal share.
            decimal dctoRestante = pedido.Pedido.Descuento - dctoPromos;
            //Distribuyo el descuento de acuerdo al peso de los subtotales de los productos
            if (dctoRestante > 0)
            {
                // E.g. remaining 50 on subtotal 1000 gives 0.05, so a 400 line gets 20; a zero
                // subtotal throws.
                decimal ratio = dctoRestante/pedido.Pedido.Subtotal;
                decimal dcto = 0;
                List<PedidoDetalleVM> bufferL = buffer.Values.ToList();
                for (int b = 0; b < bufferL.Count; b++)
                {
                    decimal desc_adic = 0;
                    //Si estoy en el ultimo elemento calculo el dcto a la orden
                    PedidoDetalleVM p = bufferL[b];
                    // If dctoRestante is 0 or less, taxes are not recomputed either, even though
                    // promo discounts were added to lines above.
                    if (b == bufferL.Count - 1)
                    {
                        // The last line takes the remainder, so rounding never makes the spread
                        // pieces differ from dctoRestante.
                        desc_adic = dctoRestante - dcto;
                    }
                    else
                    {
                        desc_adic = p.Subtotal*ratio;
                    }
                    p.Descuento += desc_adic;
                    dcto += desc_adic;
                }

                //Desde el buffer actualizo los PedidoDetalleVM
                for (int d = 0; d < pedido.Detalles.Count; d++)
                {
                    PedidoDetalleVM pd = pedido.Detalles[d];
                    PedidoDetalleVM det_buffer = buffer[pd.Detalle.objProductoID];
                    pd.Descuento = det_buffer.Descuento;
                    pd.Impuesto = pd.Detalle.PorcImpuesto/100*(pd.Subtotal - pd.Descuento);
                    pd.Total = pd.Subtotal - pd.Descuento + pd.Impuesto;
                }
            }
        }

        /// <summary>
        /// Spreads discounts, rebuilds premio lines from applied promotions and saves recalculated
        /// line taxes and totals.
        /// </summary>
        public static void ActualizaPedidoDePromociones(PedidoVM pedido)
        {
            //Veo como actualizar el pedido en base a las promociones
            //primero veo los cambios en los productos, se actualizan en DB

            //Segun la regla sobre la distribucion del descuento solo habria un descuento
            //asi que se distribuye ese valor entre todos los productos del pedido

            // Si el descuento es mayo a cero se debe distribuir entre los productos
            DistribuirDescuentosPromos(pedido);

            //Identifico las promociones aplicadas y como debo cambiar el pedido
            ObservableCollection<PedidoPromocionVM> promos = pedido.PromocionesAplicadas;
            if (promos == null || promos.Count == 0)
            {
                return;
            }

            ObservableCollection<PedidoDetalleVM> dets = pedido.Detalles;
            if (dets == null || dets.Count == 0)
            {
                return;
            }

            List<PedidoDetalleVM> aMantener = new List<PedidoDetalleVM>();

            for (int d = 0; d < dets.Count; d++)
            {
                PedidoDetalleVM det = dets[d];
                // Premio-only lines are dropped and rebuilt from the promotions below, so
                // quantities from an earlier pass don't pile up.
                if (det.Detalle.CantidadOrdenada == 0)
                {
                    App.Db.Delete(det.Detalle);
                }
                else
                {
                    det.Detalle.CantidadBonificadaEditada = det.Detalle.CantidadBonificada;
                    App.Db.Update(det.Detalle);
                    aMantener.Add(det);
                }
            }

            pedido.Detalles = new ObservableCollection<PedidoDetalleVM>(aMantener);

            //Buffer de la informacion de las promociones
            List<SfaPedidoPromocionDetalle> buff = new List<SfaPedidoPromocionDetalle>();
            for (int p = 0; p < promos.Count; p++)
            {
                //Vemos cada uno de los productos y los agregamos en el pedido si no estan previamente
                List<SfaPedidoPromocionDetalle> premios = promos[p].DetallesPromo;
                if (premios != null && premios.Count != 0)
                {
                    for (int i = 0; i < premios.Count; i++)
                    {
                        SfaPedidoPromocionDetalle pd = premios[i];
                        SfaPedidoPromocionDetalle de = buff.FirstOrDefault(x => x.objProductoID == pd.objProductoID);
                        // The matched buffer entry is added a second time, so the product appears
                        // twice and is set twice below with the same running total.
                        if (de != null) // ya existe en bufer;
                        {
                            // Premios for the same product from several promotions add up into one
                            // quantity.
                            de.CantidadEntregada += pd.CantidadEntregada;
                            buff.Add(de);
                        }
                        else //no lo he agregado al buffer
                        {
                            SfaPedidoPromocionDetalle det = new SfaPedidoPromocionDetalle();
                            det.objPedidoPromocionID = pd.objPedidoPromocionID;
                            det.CantidadEntregada = pd.CantidadEntregada;
                            det.CodProducto = pd.CodProducto;
                            det.Descuento = pd.Descuento;
                            det.NombreProducto = pd.NombreProducto;
                            det.objProductoID = pd.objProductoID;
                            buff.Add(det);
                        }
                    }
                }
            }

            //Si la lista no esta vacia se procesa
            if (buff.Count == 0)
            {
                return;
            }

            for (int p = 0; p < buff.Count; p++)
            {
                SfaPedidoPromocionDetalle pd = buff[p];
                //Debo revisar si ese producto estaba en el pedido previamente:
                PedidoDetalleVM pdet = pedido.Detalles.FirstOrDefault(x => x.Detalle.objProductoID == pd.objProductoID);
                if (pdet != null) //Tenia el producto de antes, se actualiza la cantidad en el pedido
                {
                    if (pd.CantidadEntregada > 0)
                    {
                        //juego a la segura
                        pdet.Detalle.CantidadPromocion = pd.CantidadEntregada;
                    }
                }
                else //No tenia en el pedido anterior el producto
                {
                    if (pd.CantidadEntregada > 0)
                    {
                        // A product granted only as a premio gets a new line with zero price,
                        // subtotal and ordered quantity, saved at once.
                        pdet = new PedidoDetalleVM();
                        pdet.Detalle = new SfaPedidoDetalle();
                        pdet.Detalle.objProductoID = pd.objProductoID;
                        pdet.Detalle.CodProducto = pd.CodProducto;
                        pdet.Detalle.NombreProducto = pd.NombreProducto;
                        pdet.Detalle.objPedidoID = pedido.Pedido.IdLocal;
                        pdet.Detalle.CantidadOrdenada = 0;
                        pdet.Detalle.CantidadBonificada = 0;
                        pdet.Detalle.CantidadBonificadaEditada = 0;
                        pdet.Detalle.Precio = 0;
                        pdet.Detalle.MontoPrecioEditado = 0;
                        pdet.Detalle.BonifEditada = false;
                        pdet.Detalle.PrecioEditado = false;
                        pdet.Detalle.Subtotal = 0;
                        pdet.Detalle.Descuento = 0;
                        pdet.Detalle.Impuesto = 0;
                        pdet.Detalle.Total = 0;
                        pdet.Detalle.CantidadPromocion = pd.CantidadEntregada;
                        App.Db.Insert(pdet.Detalle);
                        pedido.Detalles.Add(pdet);
                    }
                }
            }

            // dets is the collection taken before the rebuild, so new premio lines are not
            // recomputed here while deleted zero-quantity lines are updated again.
            for (int p = 0; p < dets.Count; p++)
            {
                PedidoDetalleVM pd = dets[p];
                // Tax is written to Detalle.Impuesto here while the earlier steps set the view
                // model's Impuesto.
                pd.Detalle.Impuesto = ((pd.Subtotal - pd.Descuento)*pd.Detalle.PorcImpuesto)/(decimal)100.0;
                pd.Total = pd.Subtotal - pd.Descuento + pd.Impuesto;
                App.Db.Update(pd.Detalle);
            }
        }
        #endregion
    }
}
