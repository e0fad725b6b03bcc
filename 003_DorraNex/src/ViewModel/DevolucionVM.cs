using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.Sof;
using DorraNex.Utils;
using MobileDataModel.DTO;
using Ninject;

namespace DorraNex.ViewModel
{
    /// <summary>
    /// Product return editor: the header with its product lines and their lots.
    /// </summary>
    public class DevolucionVM : ViewModelBase
    {
        private ClienteVM _cliente;
        public SivDevolucion Devolucion { get; set; }
        public ObservableCollection<DevolucionDetalleVM> Detalles { get; set; }

        /// <summary>
        /// New returns start as registered and dated now, in the long form DateHelper gives.
        /// </summary>
        public DevolucionVM(bool deVencido)
        {
            Devolucion = new SivDevolucion();
            Devolucion.Fecha = DateHelper.ToLong(DateTime.Now);
            Devolucion.DeVencido = deVencido;
            Devolucion.CodEstado = "REGISTRADA";
            Detalles = new ObservableCollection<DevolucionDetalleVM>();
        }

        public ClienteVM Cliente
        {
            get { return _cliente; }
            // Copies the client's ids and "code - name" into the header, so the value must have
            // its Cliente loaded.
            set
            {
                _cliente = value;
                Devolucion.ObjClienteID = _cliente.Cliente.IdCliente;
                Devolucion.ObjSucursalID = _cliente.Cliente.IdSucursal;
                Devolucion.NombreCliente = string.Format("{0} - {1}", _cliente.Codigo, _cliente.NombreCliente);
                OnPropertyChanged("Cliente");
            }
        }

        public DateTime Fecha { get { return Devolucion.Fecha.ToDate(); } }
        public decimal Total { get { return Devolucion.Total; } }

        /// <summary>
        /// A registered return can be changed until it is issued offline; a pre-registration is
        /// completed and sent again.
        /// </summary>
        public bool Editable()
        {
            return (Devolucion.CodEstado == "REGISTRADA" && !Devolucion.OffLine) || Devolucion.CodEstado == "PREREGISTRADA";
        }

        public void CargarDetalles()
        {
            CargarDetalles(false);
        }

        public void CargarDetalles(bool soloCliente)
        {
            var idSucursal = Devolucion.ObjSucursalID;
            var cliente = App.Db.Table<ClienteDTO>().Where(x => x.IdSucursal == idSucursal).FirstOrDefault();
            // Sets the field, not the property, so the loaded header keeps its own client ids and
            // name and no change is raised.
            _cliente = cliente == null ? null : new ClienteVM { Cliente = cliente };

            if (!soloCliente)
            {
                var idLocal = Devolucion.IdLocal;
                // Deleted lines are loaded too; totals, sending and printing skip them.
                Detalles = new ObservableCollection<DevolucionDetalleVM>();
                foreach (var det in App.Db.Table<SivDevolucionProducto>().Where(x => x.DevolucionDtoId == idLocal).ToList())
                {
                    var idDet = det.IdLocal;
                    Detalles.Add(new DevolucionDetalleVM
                    {
                        Detalle = det,
                        Lotes = App.Db.Table<SivDevolucionProductoLote>().Where(x => x.DevolucionProductoDtoId == idDet).ToList()
                            .Select(x => new DevolucionDetalleLoteVM { Lote = x }).ToList(),
                    });
                }
            }
        }

        public void CambiaMotivoTramite(ValorCatalogoVM motivo)
        {
            Devolucion.ObjMotivoID = motivo.Id;
            Devolucion.CodMotivo = motivo.Codigo;
            Devolucion.DescMotivo = motivo.Descripcion;
            // Only damaged goods let the user choose the procedure; any other reason is credited.
            if (motivo.Codigo != "DAÑADO")
                CambiaTipoTramite("NC");
        }

        public void CambiaTipoTramite(string codigo)
        {
            Devolucion.TipoTramite = codigo;
            if (codigo != "NC")
                Devolucion.AplicacionInmediata = false;
        }

        /// <summary>
        /// Adds the line (and its lot) when new, recalculates it and the totals and saves them.
        /// </summary>
        public void SalvarProductoLote(DevolucionDetalleVM det, DevolucionDetalleLoteVM detLote, int? bonifManual)
        {
            // Price, tax rate and supplier are fixed only when the line is first added; later
            // saves keep them. The price depends on the quantity, the lot's when one is given.
            var prod = VentasBL.GetProducto(det.Detalle.ObjProductoID);
            if (!Detalles.Contains(det))
            {
                det.Detalle.Precio = VentasBL.GetPrecioProductoVEN(prod, detLote != null ? detLote.Lote.CantidadDevuelta : det.Detalle.CantidadDevolver);
                det.Detalle.Gravable = prod.EsGravable;
                // decimal.Parse reads the stored parameter with the current culture.
                det.Detalle.PorcImpuesto = prod.EsGravable ? decimal.Parse(Globals.Params["PorcentajeImpuesto"].Valor) : 0;
                det.Detalle.ObjProveedorID = prod.ObjProveedorID;
                Detalles.Add(det);
            }
            if (detLote != null)
            {
                var politica = DevolucionesBL.GetPoliticaVencido(prod, detLote.Lote);
                // Only returns of expired goods can be out of policy. A lot is inside policy when
                // near expiry or expired within policy.
                detLote.Lote.FueraPolitica = Devolucion.DeVencido && politica != DevolucionesBL.PROD_PROXIMO_VENCERSE
                    && politica != DevolucionesBL.PROD_VENCIDO_CUMPLE_POLITICA;
                if (!det.Lotes.Contains(detLote))
                    det.Lotes.Add(detLote);
            }
            ActualizarDetalle(det, bonifManual);
            GuardarCambios(det);
        }

        public void EliminarProducto(DevolucionDetalleVM det)
        {
            // Lines and lots are flagged, not removed, so the save updates their rows; totals and
            // printing skip them.
            det.Detalle.Deleted = true;
            foreach (var lote in det.Lotes)
                lote.Lote.Deleted = true;
            GuardarCambios(det);
        }

        public void EliminarProdLote(DevolucionDetalleVM det, DevolucionDetalleLoteVM lote)
        {
            // The lot is flagged before recalculation so the line's quantity drops its units.
            lote.Lote.Deleted = true;
            ActualizarDetalle(det, null);
            GuardarCambios(det);
        }

        /// <summary>
        /// Returns every dispatched unit of the order's lines and lots.
        /// </summary>
        public void DevolucionTotal(bool total)
        {
            // The partial flag is stored either way; only a total return overwrites quantities.
            // Lines with TotalProducto 0 keep what the user entered. Nothing is saved here.
            Devolucion.Parcial = !total;
            if (!total)
                return;
            foreach (var det in Detalles.Where(x => !x.Detalle.Deleted))
            {
                foreach (var lote in det.Lotes.Where(x => !x.Lote.Deleted && x.Lote.CantidadDespachada > 0))
                    lote.Lote.CantidadDevuelta = lote.Lote.CantidadDespachada;
                if (det.Detalle.TotalProducto > 0)
                    det.Detalle.CantidadDevolver = det.Detalle.TotalProducto;
                ActualizarDetalle(det, null);
            }
            CalcularTotales();
        }

        /// <summary>
        /// Brings the order's lines and dispatched lots from the server and saves them.
        /// </summary>
        public async Task BuscarPedido(int pedido, int factura)
        {
            var res = await App.Srv.BuscarDevolucionDePedido(Devolucion.ObjSucursalID, pedido, factura);
            if (!res.Ok)
                throw new BusinessException(res.Message);

            var s = App.Container.Get<ISof>();
            // The answer must hold at least one header.
            var enc = s.Decode<DevolucionDTO>(res.Encabezado, false)[0];
            Devolucion.ObjPedidoDevueltoID = enc.ObjPedidoDevueltoID;
            Devolucion.NumeroPedidoDevuelto = enc.NumeroPedidoDevuelto;
            Devolucion.NumeroFacturaDevuelta = enc.NumeroFacturaDevuelta;
            Devolucion.FechaFacturacion = enc.FechaFacturacion;
            Devolucion.PedidoTienePromociones = enc.PedidoTienePromociones;

            // The server numbers the lines 1..n and points each lot at its line through that Id.
            var lotes = s.Decode<SivDevolucionProductoLote>(res.DetalleProductoLotes, false);
            // Lots are matched on the server's line Id before saving; GuardarDetalle then points
            // them at the line's IdLocal.
            foreach (var det in s.Decode<SivDevolucionProducto>(res.DetalleProductos, false))
            {
                Detalles.Add(new DevolucionDetalleVM
                {
                    Detalle = det,
                    Lotes = lotes.Where(x => x.DevolucionProductoDtoId == det.Id).Select(x => new DevolucionDetalleLoteVM { Lote = x }).ToList(),
                });
            }
            // Unless the return is partial, every dispatched unit is returned before the first
            // save.
            if (!Devolucion.Parcial)
                DevolucionTotal(true);
            SalvarDevolucion();
        }

        public void SalvarEncabezado()
        {
            App.Db.BeginTransaction();
            try
            {
                GuardarEncabezado();
                App.Db.Commit();
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }
        }

        public void SalvarDevolucion()
        {
            // Header and every line, deleted ones included, are saved in one transaction, and a
            // failure rolls them all back.
            App.Db.BeginTransaction();
            try
            {
                GuardarEncabezado();
                foreach (var det in Detalles)
                    GuardarDetalle(det);
                App.Db.Commit();
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }
        }

        public async Task<bool> ValidarEnvio()
        {
            if (Cliente == null)
                throw new BusinessException("Seleccione primero el cliente de la devolución.");
            // Returns of expired goods need no reason.
            if (!Devolucion.DeVencido && string.IsNullOrWhiteSpace(Devolucion.CodMotivo))
                throw new BusinessException("Seleccione el motivo de la devolución.");
            if (string.IsNullOrWhiteSpace(Devolucion.TipoTramite))
                throw new BusinessException("Seleccione el tipo de trámite de la devolución.");
            // At least one live line with a quantity to return is required.
            if (!Detalles.Any(x => !x.Detalle.Deleted && x.Detalle.CantidadDevolver > 0))
                throw new BusinessException("La devolución no tiene productos a devolver.");

            // The promotion given on the returned order is taken back in the share returned,
            // which only the server can calculate.
            if (Devolucion.PedidoTienePromociones && await App.Srv.IsServiceAvailable())
            {
                // Without service the check is skipped and the stored promotion amount stays.
                var res = await App.Srv.CalcMontoPromocionDevolucion(DevolucionesBL.CrearRequest(this));
                if (!res.Ok)
                    throw new BusinessException(res.Message);
                // The server sends the amount in invariant format.
                Devolucion.MontoPromocion = decimal.Parse(res.Data, CultureInfo.InvariantCulture);
                // With immediate application the salesman's amount stays as it was; otherwise it
                // follows the recalculated promotion.
                if (!Devolucion.AplicacionInmediata)
                    Devolucion.MontoPromocionVen = Devolucion.MontoPromocion;
                CalcularTotales();
                SalvarEncabezado();
            }
            return true;
        }

        /// <summary>
        /// True when the return will be issued offline and left pending; a pre-registration or a
        /// return already issued offline needs the server.
        /// </summary>
        public async Task<bool> CheckQuedaraPendienteEnvio()
        {
            if (await App.Srv.IsServiceAvailable())
                return false;
            if (Devolucion.OffLine || Devolucion.PreRegistro)
                throw new BusinessException("La operación no puede ser realizada ya que está fuera de cobertura o el servidor Selridor no está disponible.");
            return true;
        }

        public async Task<bool> PuedeEmitirseOnline()
        {
            return await App.Srv.IsServiceAvailable();
        }

        /// <summary>
        /// Sends the return, or without coverage issues it offline. Returns true when the return
        /// was issued offline, so the caller prints it.
        /// </summary>
        public async Task<bool> EnviarDevolucion()
        {
            // An offline issue is saved as pending without reserving a credit note reference.
            if (await CheckQuedaraPendienteEnvio())
            {
                Devolucion.OffLine = true;
                SalvarDevolucion();
                return true;
            }

            // A stored pre-registration is now sent as the final return.
            if (Devolucion.CodEstado == "PREREGISTRADA")
                Devolucion.PreRegistro = false;
            // The credit note reference is reserved once and saved before sending, so a failed
            // send keeps it and a retry reuses it. Pre-registrations get none. Prefix 12 and
            // counter 7 give 127.
            if (Devolucion.TipoTramite == "NC" && !Devolucion.PreRegistro && Devolucion.ReferenciaNC == 0)
            {
                var settings = SettingsBL.GetSettings();
                settings.MaxIdNC++;
                Devolucion.ReferenciaNC = int.Parse(string.Format("{0}{1}", settings.PrefijoIds, settings.MaxIdNC));
                SettingsBL.GuardarSettings(settings);
            }

            var res = await App.Srv.EnviarDevolucion(DevolucionesBL.CrearRequest(this));
            if (!res.Ok)
                throw new BusinessException(res.Message);

            // The server's header supplies the id, central number and state; lines are left as
            // they are.
            var enc = App.Container.Get<ISof>().Decode<DevolucionDTO>(res.Encabezado, false)[0];
            Devolucion.Id = enc.Id;
            Devolucion.NumeroCentral = enc.NumeroCentral;
            Devolucion.ObjVendedorID = enc.ObjVendedorID;
            Devolucion.ObjEstadoID = enc.ObjEstadoID;
            Devolucion.CodEstado = enc.CodEstado;
            Devolucion.DescEstado = enc.DescEstado;
            Devolucion.FechaEnviada = enc.FechaEnviada;
            // Saved before the client sync, so a sync failure still leaves the sent state stored.
            SalvarDevolucion();

            // A credit note given to the client is brought with the client's balances.
            if (Devolucion.CodEstado == "ENVIADA" && Devolucion.TipoTramite == "NC")
                await CobroBL.SincronizarCliente(Devolucion.ObjSucursalID);
            return Devolucion.OffLine;
        }

        public void Imprimir(bool reimpresion)
        {
            var lineas = new List<string>();
            lineas.Add("");
            // Every line fits 48 columns. Params must hold MOB_NOMBRE_EMPRESA.
            lineas.Add(Centrar(Globals.Params["MOB_NOMBRE_EMPRESA"].Valor));
            lineas.Add(Centrar(Devolucion.DeVencido ? "Devolución de Vencidos" : "Devolución"));
            if (reimpresion)
                lineas.Add(Centrar("REIMPRESIÓN"));
            lineas.Add("------------------------------------------------");
            lineas.Add(string.Format("Fecha: {0}  |  Referencia: {1}", Fecha.ToString("dd/MM/yyyy"), DevolucionesBL.GetNumeroDev(Devolucion.Referencia)));
            lineas.Add(Devolucion.NumeroCentral > 0 ? string.Format("Número: {0}", Devolucion.NumeroCentral) : "Pendiente de envío");
            lineas.Add(string.Format("Cliente: {0}", Devolucion.NombreCliente));
            lineas.Add(string.Format("Vendedor: {0}", AutenticacionBL.Usuario.Nombre));
            if (!Devolucion.DeVencido)
                lineas.Add(string.Format("Motivo: {0}", Devolucion.DescMotivo));
            lineas.Add(string.Format("Trámite: {0}", Devolucion.TipoTramite == "RE" ? "Reposición" : "Nota de Crédito"));
            if (Devolucion.NumeroPedidoDevuelto > 0 || Devolucion.NumeroFacturaDevuelta > 0)
                lineas.Add(string.Format("Pedido: {0}  |  Factura: {1}", Devolucion.NumeroPedidoDevuelto, Devolucion.NumeroFacturaDevuelta));
            lineas.Add("------------------------------------------------");
            lineas.Add("Producto                    Cant  Bonif    Total");
            lineas.Add("------------------------------------------------");
            foreach (var det in Detalles.Where(x => !x.Detalle.Deleted && x.Detalle.CantidadDevolver > 0))
            {
                // Columns of 26+2, 5+1, 4+1 and 9 fill the 48 columns of the ticket.
                string line = det.Detalle.NombreProducto.Trim().PadRight(26, ' ').Substring(0, 26) + "  ";
                line += det.Detalle.CantidadDevolver.ToString().PadRight(5, ' ').Substring(0, 5) + " ";
                line += det.Detalle.Bonificacion.ToString().PadRight(4, ' ').Substring(0, 4) + " ";
                // The total is right-aligned, and the Substring keeps exactly 9 characters.
                line += det.Detalle.Total.ToString("N2").PadLeft(9, ' ').Substring(0, 9);
                lineas.Add(line);
                foreach (var lote in det.Lotes.Where(x => !x.Lote.Deleted && x.Lote.CantidadDevuelta > 0))
                    lineas.Add(string.Format("   Lote {0} vence {1:dd/MM/yyyy}: {2}", lote.Lote.NumeroLote, lote.Lote.FechaVencimiento.ToDate(), lote.Lote.CantidadDevuelta));
            }
            lineas.Add("------------------------------------------------");
            // The amount fills 15 characters after its label, and the whole is right-aligned to
            // 48, e.g. "Total:" plus 15 is 21 characters after 27 spaces.
            lineas.Add(("Subtotal:" + Devolucion.Subtotal.ToString("N2").PadLeft(15, ' ')).PadLeft(48, ' '));
            lineas.Add(("Bonificación:" + Devolucion.MontoBonif.ToString("N2").PadLeft(15, ' ')).PadLeft(48, ' '));
            lineas.Add(("Impuesto:" + Devolucion.Impuesto.ToString("N2").PadLeft(15, ' ')).PadLeft(48, ' '));
            lineas.Add(("Promoción:" + Devolucion.MontoPromocion.ToString("N2").PadLeft(15, ' ')).PadLeft(48, ' '));
            lineas.Add(("Total:" + Devolucion.Total.ToString("N2").PadLeft(15, ' ')).PadLeft(48, ' '));
            lineas.Add("------------------------------------------------");
            lineas.Add("");
            lineas.Add("");
            lineas.Add("");

            App.Printer.PrintLines(lineas);
        }

        /// <summary>
        /// Centers in 48 columns by left padding only, e.g. "Devolución" (10 characters) gets 19
        /// spaces. Text over 48 characters is not cut.
        /// </summary>
        private static string Centrar(string texto)
        {
            return texto.PadLeft(24 + texto.Length / 2, ' ');
        }

        /// <summary>
        /// Lot lines return the sum of their lots. The bonus returned is the order's share of free
        /// goods, or the current bonus scale for a line without order; the user's bonus replaces it.
        /// </summary>
        private void ActualizarDetalle(DevolucionDetalleVM det, int? bonifManual)
        {
            var d = det.Detalle;
            // For lot-managed lines with lots, the quantity is always the sum of the live lots,
            // replacing what was typed.
            if (d.LoteRequerido && det.Lotes.Count > 0)
                d.CantidadDevolver = det.Lotes.Where(x => !x.Lote.Deleted).Sum(x => x.Lote.CantidadDevuelta);

            // The order's free units are returned in proportion, e.g. returning 5 of 10 units with
            // 2 bonus and none promoted gives 1.
            if (d.TotalProducto > 0)
            {
                d.Bonificacion = d.CantidadDevolver * (d.CantidadBonificada + d.CantidadPromocionada) / d.TotalProducto;
            }
            else
            {
                // Without an order, the bonus scale uses the client's category, so Cliente must be
                // set.
                var bonif = VentasBL.GetBonificacion(VentasBL.GetProducto(d.ObjProductoID), Cliente.Cliente.objCategoriaClienteID, d.CantidadDevolver);
                d.Bonificacion = bonif == null ? 0 : bonif.Bonificacion;
            }
            // The user's bonus changes only the Ven amounts.
            d.BonificacionVen = bonifManual ?? d.Bonificacion;

            d.Subtotal = d.CantidadDevolver * d.Precio;
            d.MontoBonif = d.Bonificacion * d.Precio;
            d.MontoBonifVen = d.BonificacionVen * d.Precio;
            // Tax is on the amount after the bonus, e.g. subtotal 100, bonus 10 and 12% give
            // 10.80.
            d.Impuesto = (d.Subtotal - d.MontoBonif) * d.PorcImpuesto / 100;
            d.ImpuestoVen = (d.Subtotal - d.MontoBonifVen) * d.PorcImpuesto / 100;
            d.Total = d.Subtotal - d.MontoBonif + d.Impuesto;
            d.TotalVen = d.Subtotal - d.MontoBonifVen + d.ImpuestoVen;
        }

        /// <summary>
        /// The header amounts are sums of the live lines, less the promotion and charges; the Ven
        /// amounts are the salesman's, as the cost sheet computes them.
        /// </summary>
        private void CalcularTotales()
        {
            // Deleted lines are left out. Total deducts the promotion and administrative charge;
            // TotalVen also deducts the vignette amount.
            var dets = Detalles.Where(x => !x.Detalle.Deleted).Select(x => x.Detalle).ToList();
            var dev = Devolucion;
            dev.Subtotal = dets.Sum(x => x.Subtotal);
            dev.MontoBonif = dets.Sum(x => x.MontoBonif);
            dev.MontoBonifVen = dets.Sum(x => x.MontoBonifVen);
            dev.Impuesto = dets.Sum(x => x.Impuesto);
            dev.ImpuestoVen = dets.Sum(x => x.ImpuestoVen);
            dev.Total = dev.Subtotal - dev.MontoBonif + dev.Impuesto - dev.MontoPromocion - dev.MontoCargoAdm;
            dev.TotalVen = dev.Subtotal - dev.MontoBonifVen + dev.ImpuestoVen - dev.MontoPromocionVen - dev.MontoCargoAdmVen - dev.MontoVinieta;
        }

        private void GuardarCambios(DevolucionDetalleVM det)
        {
            // Totals are recalculated first so the header is saved with them. Only the given line
            // is written.
            CalcularTotales();
            App.Db.BeginTransaction();
            try
            {
                GuardarEncabezado();
                GuardarDetalle(det);
                App.Db.Commit();
            }
            catch (Exception)
            {
                App.Db.Rollback();
                throw;
            }
        }

        /// <summary>
        /// The first save reserves the reference: the settings prefix followed by the next counter
        /// of returns or of expired-goods returns, e.g. prefix 12 and counter 35 give 1235.
        /// </summary>
        private void GuardarEncabezado()
        {
            // Prefix and counter are joined as text, and int.Parse throws once the digits exceed
            // the int range. The counter lives in settings, outside the database transaction, so a
            // rollback does not give it back.
            if (Devolucion.Referencia == 0)
            {
                var settings = SettingsBL.GetSettings();
                int max = Devolucion.DeVencido ? ++settings.MaxIdDevVen : ++settings.MaxIdDevNV;
                Devolucion.Referencia = int.Parse(string.Format("{0}{1}", settings.PrefijoIds, max));
                SettingsBL.GuardarSettings(settings);
            }
            // Insert assigns IdLocal, and DevolucionDtoId mirrors it, hence the update even after
            // an insert.
            if (Devolucion.IdLocal == 0)
                App.Db.Insert(Devolucion);
            Devolucion.DevolucionDtoId = Devolucion.IdLocal;
            App.Db.Update(Devolucion);
        }

        /// <summary>
        /// Lines point at the header's IdLocal, and lots at their line's IdLocal.
        /// </summary>
        private void GuardarDetalle(DevolucionDetalleVM det)
        {
            // The header must be saved first so its IdLocal is set. A new line is inserted before
            // its lots so they get its IdLocal.
            det.Detalle.DevolucionDtoId = Devolucion.IdLocal;
            if (det.Detalle.IdLocal == 0)
                App.Db.Insert(det.Detalle);
            else
                App.Db.Update(det.Detalle);
            foreach (var lote in det.Lotes)
            {
                lote.Lote.DevolucionProductoDtoId = det.Detalle.IdLocal;
                if (lote.Lote.IdLocal == 0)
                    App.Db.Insert(lote.Lote);
                else
                    App.Db.Update(lote.Lote);
            }
        }
    }
}
