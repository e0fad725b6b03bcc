/*
 * Manages one sales order (SfaPedido) on the device: its header, its line items, its applied
 * promotions and its printed receipt. Line edits go through ActualizarDetalle, which first undoes
 * any applied promotions, then recomputes the line and the order totals, and inserts or updates
 * both rows in one App.Db transaction. Tax exemption, promotion changes and line deletion follow
 * the same pattern: change the in-memory objects, call CalcularTotalesPedido, save, and roll back
 * and rethrow on failure. Pedido, Detalles and PromocionesAplicadas are shared state that every
 * operation reads and rewrites, so totals stay correct only if CalcularTotalesPedido runs after
 * each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorraNex.Database;
using System.Collections.ObjectModel;
using DorraNex.BL;
using DorraNex.Utils;

namespace DorraNex.ViewModel {
    public class PedidoVM : ViewModelBase {
        public SfaPedido Pedido { get; set; }
        public ClienteVM Cliente { get; set; }

        public ObservableCollection<PedidoDetalleVM> Detalles { get; set; }

        /// <summary>
        /// Stays null until RefrescarPromocionesAplicables runs, and PromocionesAplicables returns
        /// whatever this field holds.
        /// </summary>
        private List<MobileDataModel.DTO.PromocionDTO> _promocionesAplicables;
        public ObservableCollection<PedidoPromocionVM> PromocionesAplicadas { get; set; }

        /// <summary>
        /// Rebuilds the applied promotions from the database: for each promotion row of this order,
        /// it loads the detail rows linked by the promotion's IdLocal. It assigns a new collection
        /// instance, so views bound to the old instance see no change.
        /// </summary>
        public void RefrescarPromocionesAplicadas () {
            var lstPromoPed = App.Db.Table<SfaPedidoPromocion>()
                .Where (x => x.objPedidoID == this.Pedido.IdLocal)
                .ToList ();
            this.PromocionesAplicadas = new ObservableCollection<PedidoPromocionVM> ();
            foreach (var promo in lstPromoPed) {
                var promo_vm = new PedidoPromocionVM {
                    PedidoPromocion = promo,
                };

                promo_vm.DetallesPromo = App.Db.Table<SfaPedidoPromocionDetalle>()
                    .Where (x => x.objPedidoPromocionID == promo.IdLocal)
                    .ToList ();

                this.PromocionesAplicadas.Add (promo_vm);
            }
        }

        public void RefrescarPromocionesAplicables () {
            _promocionesAplicables = PromocionesBL.BuscarPromocionesAplican (this);
        }

        public List<MobileDataModel.DTO.PromocionDTO> PromocionesAplicables { get { return _promocionesAplicables; } }

        /// <summary>
        /// InicializarEncabezado creates Pedido before it sets Fecha, because the Fecha setter
        /// writes into Pedido.
        /// </summary>
        public PedidoVM () {
            InicializarEncabezado ();
        }

        /// <summary>
        /// Only REGISTRADO and APROBADO orders are editable; any other state code, including null,
        /// returns false.
        /// </summary>
        public bool Editable () {
            return Pedido.CodEstado == "REGISTRADO" || Pedido.CodEstado == "APROBADO";
        }

        void InicializarEncabezado () {
            Pedido = new SfaPedido ();
            Fecha = DateTime.Now;
            Pedido.CodEstado = "REGISTRADO";
            Pedido.Tipo = "CR";
            Pedido.AutorizacionDGI = "";
            Detalles = new ObservableCollection<PedidoDetalleVM> ();
            PromocionesAplicadas = new ObservableCollection<PedidoPromocionVM>();

        }

        public void CargarDetalles () {
            CargarDetalles (false);
        }

        /// <summary>
        /// Looks up the client by the order's branch id. If no row matches, FirstOrDefault yields
        /// null and the ClienteVM wraps a null Cliente. With soloCliente true, lines and promotions
        /// are left as they are.
        /// </summary>
        public void CargarDetalles (bool soloCliente) {
            var cliente = App.Db.Table<MobileDataModel.DTO.ClienteDTO>().Where (x => x.IdSucursal == this.Pedido.objSucursalID).FirstOrDefault ();
            Cliente = new ClienteVM {
                Cliente = cliente,
            };

            if (!soloCliente) {
                var lstDetalles = App.Db.Table<SfaPedidoDetalle>()
                    .Where (x => x.objPedidoID == this.Pedido.IdLocal)
                    .ToList ();
                Detalles = new ObservableCollection<PedidoDetalleVM> ();
                foreach (var det in lstDetalles) {
                    Detalles.Add (new PedidoDetalleVM {
                        Detalle = det,
                    });
                }

                RefrescarPromocionesAplicadas ();
            }
        }

        /// <summary>
        /// Expects NombreCliente in "branch/client" form: part 1 becomes the client name, and part
        /// 0 becomes the branch name prefixed with the code. For example, "Centro/Tienda" with code
        /// C01 gives "Tienda" and "C01 - Centro". A name without '/' throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetCliente (ClienteVM cliente) {
            this.Cliente = cliente;
            Pedido.objClienteID = cliente.Cliente.IdCliente;
            Pedido.objSucursalID = cliente.Cliente.IdSucursal;
            var nombre = cliente.NombreCliente.Split ('/');
            Pedido.NombreCliente = nombre [1];
            Pedido.NombreSucursal = string.Format ("{0} - {1}", cliente.Codigo, nombre [0]);

            Pedido.objTipoPrecioVentaID = cliente.Cliente.objPrecioVentaID;
            // The client's price type id must be present in Globals.TiposPrecio, or the indexer
            // lookup fails.
            Pedido.DescTipoPrecio = Globals.TiposPrecio [cliente.Cliente.objPrecioVentaID].Descripcion;
            Pedido.CodTipoPrecio = Globals.TiposPrecio [cliente.Cliente.objPrecioVentaID].Codigo;
        }

        /// <summary>
        /// Applies the promotion, updates the order from its promotions and recomputes the totals,
        /// all inside one transaction. Any failure rolls back and rethrows.
        /// </summary>
        public void AplicarPromocion (MobileDataModel.DTO.PromocionDTO promoActual) {
            App.Db.BeginTransaction ();
            try {
                PromocionesBL.AplicarPromocion (this, promoActual);
                PromocionesBL.ActualizaPedidoDePromociones (this);
                CalcularTotalesPedido ();

                App.Db.Update (Pedido);
                App.Db.Commit ();
            }
            catch (Exception) {
                App.Db.Rollback ();
                throw;
            }
        }

        /// <summary>
        /// viaPrecio selects both the bonus and the price list. With null or false, a volume bonus
        /// is looked up for the client's category. With false, the general price type from
        /// Globals.Params is used. With null or true, the client's price type is used, and true
        /// skips the bonus.
        /// </summary>
        public void AgregarProducto (MobileDataModel.DTO.ProductoDTO prod, int cant, bool? viaPrecio) {
            var det = new PedidoDetalleVM {
                Detalle = new SfaPedidoDetalle (),
            };

            det.Detalle.CodProducto = prod.Codigo;
            det.Detalle.objProductoID = prod.Id;
            det.Detalle.NombreProducto = prod.Nombre;
            det.Detalle.CantidadOrdenada = cant;

            if (viaPrecio == null || viaPrecio == false) {
                var bonif = VentasBL.GetBonificacion (prod, Cliente.Cliente.objCategoriaClienteID, cant);
                if (bonif != null) {
                    det.Detalle.CantidadBonificada = bonif.Bonificacion;
                    det.Detalle.CantidadBonificadaEditada = bonif.Bonificacion;
                    det.Detalle.objBonificacionID = bonif.objBonificacionID;
                    det.Detalle.BonifEditada = false;
                }
            }

            long idTipoPrecioOrdenado = Pedido.objTipoPrecioVentaID;
            if (viaPrecio != null && viaPrecio == false) {
                idTipoPrecioOrdenado = long.Parse (Globals.Params ["IdTipoPrecioGeneral"].Valor);
            }
            var precio = VentasBL.GetPrecioProducto (prod, idTipoPrecioOrdenado, cant);
            // Precio and MontoPrecioEditado start equal, so ActualizarDetalle marks the line as
            // not price-edited until the user changes the edited amount.
            det.Detalle.Precio = det.Detalle.MontoPrecioEditado = precio;

            // The line is added to Detalles before it is persisted, so CalcularTotalesPedido
            // inside ActualizarDetalle already counts it.
            Detalles.Add (det);

            ActualizarDetalle (det, prod);

        }

        /// <summary>
        /// Printing is blocked while the order is still REGISTRADO, and also for ANULADO and
        /// RECHAZADO.
        /// </summary>
        public bool PuedeImprimirse () {
            return this.Pedido.CodEstado != "REGISTRADO" && this.Pedido.CodEstado != "ANULADO" && this.Pedido.CodEstado != "RECHAZADO";
        }

        /// <summary>
        /// The in-memory promotion list is emptied only after the commit succeeds, so a failed undo
        /// leaves it as it was. Items are removed one by one from a ToList copy, which keeps the
        /// same collection instance and avoids changing it while iterating.
        /// </summary>
        public void DesaplicarPromociones () {
            App.Db.BeginTransaction ();
            try {
                PromocionesBL.DesaplicarPromociones (this);
                PromocionesBL.ActualizaPedidoDePromociones (this);
                CalcularTotalesPedido ();
                App.Db.Commit ();
                foreach (var item in PromocionesAplicadas.ToList()) {
                    PromocionesAplicadas.Remove (item);
                }
            }
            catch (Exception) {
                App.Db.Rollback ();
                throw;
            }
        }

        public void SalvarCambios () {
            App.Db.Update (this.Pedido);
        }

        /// <summary>
        /// Tax is recomputed only when a positive rate is set. Subtotal 100, discount 10 and rate
        /// 15 give tax 13.5 and total 103.5. With a zero rate the existing Impuesto value is kept
        /// and used in the total.
        /// </summary>
        public void RecalcularDetalle (PedidoDetalleVM _detalle) {
            if (_detalle.Detalle.PorcImpuesto > 0)
                _detalle.Detalle.Impuesto = (_detalle.Detalle.Subtotal - _detalle.Detalle.Descuento) * _detalle.Detalle.PorcImpuesto / 100;
            _detalle.Detalle.Total = _detalle.Detalle.Subtotal + _detalle.Detalle.Impuesto - _detalle.Detalle.Descuento;
        }

        /// <summary>
        /// _detalle carries the edited values. For a saved line (IdLocal &gt; 0), the matching
        /// entry in Detalles receives them. For a new line, det is _detalle itself.
        /// </summary>
        public void ActualizarDetalle (PedidoDetalleVM _detalle, MobileDataModel.DTO.ProductoDTO prod) {
            bool nuevo = false;
            var det = _detalle;

            // Any change to a line invalidates the applied promotions, so they are undone in their
            // own committed transaction before the line is recomputed.
            if (this.PromocionesAplicadas.Count > 0) {
                DesaplicarPromociones ();
            }

            if (_detalle.Detalle.IdLocal > 0) {
                det = this.Detalles.FirstOrDefault (x => x.Detalle.IdLocal == _detalle.Detalle.IdLocal);
                if (det == null) {
                    throw new Exception ("Registro no encontrado en los detalles del pedido");
                }
            }
            det.Detalle.CantidadOrdenada = _detalle.Detalle.CantidadOrdenada;
            det.Detalle.MontoPrecioEditado = _detalle.Detalle.MontoPrecioEditado;
            det.Detalle.CantidadBonificadaEditada = _detalle.Detalle.CantidadBonificadaEditada;
            // Edit flags compare the original bonus and price with the edited ones. Each edit is
            // tracked separately, and only the edited values feed the subtotal.
            det.Detalle.BonifEditada = det.Detalle.CantidadBonificada != det.Detalle.CantidadBonificadaEditada;
            det.Detalle.PrecioEditado = (det.Detalle.Precio != det.Detalle.MontoPrecioEditado);
            // Subtotal uses the edited price: 3 units at 10.50 give 31.50.
            det.Detalle.Subtotal = det.Detalle.CantidadOrdenada * det.Detalle.MontoPrecioEditado;

            // The tax rate comes from the PorcentajeImpuesto parameter and applies only to taxable
            // products on a non-exempt order.
            if (prod.EsGravable && !this.Pedido.Exento) {
                var porcImpuesto = decimal.Parse (Globals.Params ["PorcentajeImpuesto"].Valor);
                det.Detalle.PorcImpuesto = porcImpuesto;
            }
                RecalcularDetalle(det);

            CalcularTotalesPedido ();


            try {
                App.Db.BeginTransaction ();
                // An IdLocal of 0 means the order has never been saved. It gets a mobile number
                // built by concatenating PrefijoIds with the incremented MaxIdPedido as text:
                // prefix 12 and counter 7 give 127. If the text exceeds the int range, int.Parse
                // throws and the transaction rolls back.
                if (Pedido.IdLocal == 0) {
                    nuevo = true;
                    var settings = SettingsBL.GetSettings ();
                    settings.MaxIdPedido++;
                    int nuevoid = int.Parse (String.Format ("{0}{1}", settings.PrefijoIds, settings.MaxIdPedido));
                    Pedido.NumeroMovil = nuevoid;
                    Pedido.objEstadoID = 0;
                    Pedido.objCausaEstadoID = 0;
                    Pedido.CodEstado = "REGISTRADO";
                    Pedido.DescEstado = "Elaboración";
                    Pedido.CodCausaEstado = "REGISTRADO";
                    Pedido.DescCausaEstado = "Registrado";
                    App.Db.Insert (Pedido);
                    // The incremented counter is saved only after the order insert succeeds,
                    // inside the same transaction.
                    SettingsBL.GuardarSettings (settings);
                }
                else {
                    App.Db.Update (Pedido);
                }


                // A new line needs the order's IdLocal as its foreign key, which exists only after
                // the order row is inserted above.
                if (det.Detalle.IdLocal == 0) {
                    _detalle.Detalle.objPedidoID = (long)Pedido.IdLocal;
                    App.Db.Insert (det.Detalle);
                }
                else {
                    App.Db.Update (det.Detalle);
                }
                App.Db.Commit ();
                // The order is added to the global listing only after the commit, and only the
                // first time it is saved.
                if (nuevo)
                    Globals.ListadoPedidos.AgregarPedido (this);
            }
            catch (Exception) {
                App.Db.Rollback ();
                throw;
            }
        }

        /// <summary>
        /// Returns at once if the order is already exempt, so an existing authorization is not
        /// overwritten. Otherwise every line's rate and tax are set to zero and saved in one
        /// transaction.
        /// </summary>
        public void ExonerarImpuesto(string autorizacionDGI) {
            if (this.Pedido.Exento)
                return;
            try {
                App.Db.BeginTransaction ();
                this.Pedido.Exento = true;
                this.Pedido.AutorizacionDGI = autorizacionDGI;

                if (Detalles != null || Detalles.Count > 0) {
                    foreach (var det in Detalles) {
                        det.Detalle.PorcImpuesto = 0;
                        det.Impuesto = 0;
                        det.Total = det.Subtotal + det.Impuesto - det.Descuento;
                        App.Db.Update (det.Detalle);
                    }
                    CalcularTotalesPedido ();
                }
                App.Db.Update (this.Pedido);
                App.Db.Commit ();
            }
            catch (Exception) {
                App.Db.Rollback ();
                throw;
            }
        }

        /// <summary>
        /// Reverses an exemption: each product is looked up again so that only taxable ones get the
        /// PorcentajeImpuesto rate. Tax is computed as (Subtotal - Descuento) * rate / 100, the
        /// same as in RecalcularDetalle.
        /// </summary>
        public void AplicarImpuesto () {
            if (!this.Pedido.Exento)
                return;
            try {
                App.Db.BeginTransaction ();
                this.Pedido.Exento = false;
                this.Pedido.AutorizacionDGI = "";
                
                decimal porcImpuesto = Convert.ToDecimal(Globals.Params["PorcentajeImpuesto"].Valor);
                foreach (var det in Detalles) {
                    var prod = VentasBL.GetProducto(det.Detalle.objProductoID);
                    det.Detalle.PorcImpuesto = 0;
                    det.Impuesto = 0;
                    if (prod.EsGravable) {
                        det.Detalle.PorcImpuesto = porcImpuesto;
                        det.Impuesto = (det.Subtotal - det.Descuento) * det.Detalle.PorcImpuesto / 100;
                    }
                    det.Total = det.Subtotal + det.Impuesto - det.Descuento;
                    App.Db.Update (det.Detalle);
                }
                CalcularTotalesPedido ();
                App.Db.Update (this.Pedido);
                App.Db.Commit ();
            }
            catch (Exception) {
                App.Db.Rollback ();
                throw;
            }
        }

        /// <summary>
        /// Order totals are plain sums of the line fields. With no lines, all four totals become
        /// zero.
        /// </summary>
        public void CalcularTotalesPedido () {
            this.Pedido.Subtotal = Detalles.Sum (x => x.Detalle.Subtotal);
            this.Pedido.Descuento = Detalles.Sum (x => x.Detalle.Descuento);
            this.Pedido.Impuesto = Detalles.Sum (x => x.Detalle.Impuesto);
            this.Pedido.Total = Detalles.Sum (x => x.Detalle.Total);
        }

        public int Numero {
            get { return Pedido.NumeroMovil; }
            set {
                this.Pedido.NumeroMovil = value;
                OnPropertyChanged ("Numero");
            }
        }

        /// <summary>
        /// Builds a 48-column text receipt and sends it to App.Printer. A title is centered by
        /// left-padding it to 24 + length/2 characters: "Orden de Pedido" (15 chars) pads to 31,
        /// which gives 16 leading spaces.
        /// </summary>
        public void ImprimirPedido () {
            var lstLinesToPrint = new List<string> ();

            lstLinesToPrint.Add ("");
            var nombreEmp = Globals.Params["MOB_NOMBRE_EMPRESA"].Valor.ToString ();
            nombreEmp = nombreEmp.PadLeft (24 + nombreEmp.Length / 2, ' ');
            lstLinesToPrint.Add (nombreEmp);
            var titulo = "Orden de Pedido";
            titulo = titulo.PadLeft (24 + titulo.Length / 2, ' ');
            lstLinesToPrint.Add (titulo);
            lstLinesToPrint.Add ("------------------------------------------------");
            // The reference is the mobile number left-padded with zeros to the width set by
            // CerosRellenoNumRefPedido.
            lstLinesToPrint.Add (String.Format ("Fecha: {0}  |  Referencia: {1}", Fecha.ToString ("dd/MM/yyyy"), Pedido.NumeroMovil.ToString ().PadLeft (Convert.ToInt32 (Globals.Params["CerosRellenoNumRefPedido"].Valor), '0')));
            lstLinesToPrint.Add (String.Format ("Cliente: {0}", Pedido.NombreCliente));
            lstLinesToPrint.Add (String.Format ("         {0}", Pedido.NombreSucursal));
            lstLinesToPrint.Add (String.Format ("Vendedor: {0}", AutenticacionBL.Usuario.Nombre));
            lstLinesToPrint.Add ("");
            lstLinesToPrint.Add ("------------------------------------------------");
            lstLinesToPrint.Add ("Producto                    Cant   B+P    Precio");
            lstLinesToPrint.Add ("------------------------------------------------");
            foreach (var det in Detalles) {
                string line = "";
                // Column widths 26+2, 6+1, 3+1 and 9 add up to 48. Each field is padded before
                // Substring, so Substring never runs past the end. Longer values are cut to their
                // column width, and a price wider than 9 keeps only its leading characters.
                line += (det.Detalle.CodProducto + " " + det.Detalle.NombreProducto.Trim ()).PadRight (26, ' ').Substring (0, 26) + "  ";
                line += det.Cantidad.ToString ().PadRight (6, ' ').Substring (0, 6) + " ";
                // The B+P column shows the bonus plus the promotion quantity for the line.
                line += (det.Bonificacion + det.Promocion).ToString().PadRight(3,' ').Substring(0,3) + " ";
                line += det.Precio.ToString("N2").PadLeft(9,' ').Substring(0,9);
                lstLinesToPrint.Add (line);
            }
            lstLinesToPrint.Add ("------------------------------------------------");
            // The value is right-aligned in 15 characters after its label, and the whole line is
            // then right-aligned to the 48-column width.
            lstLinesToPrint.Add (("Subtotal:" + Pedido.Subtotal.ToString ("N2").PadLeft (15, ' ')).PadLeft (48, ' '));
            lstLinesToPrint.Add (("Descuento:" + Pedido.Descuento.ToString("N2").PadLeft(15, ' ')).PadLeft(48, ' '));
            lstLinesToPrint.Add (("Impuesto:" + Pedido.Impuesto.ToString ("N2").PadLeft (15, ' ')).PadLeft (48, ' '));
            lstLinesToPrint.Add (("Total:" + Pedido.Total.ToString ("N2").PadLeft (15, ' ')).PadLeft (48, ' '));
            lstLinesToPrint.Add ("------------------------------------------------");
            var gracias = "Gracias por su pedido";
            gracias = gracias.PadLeft (24 + gracias.Length / 2, ' ');
            lstLinesToPrint.Add (gracias);
            // nombreEmp is still the centered form from the header, so the footer repeats it
            // centered.
            lstLinesToPrint.Add (nombreEmp);
            lstLinesToPrint.Add ("");
            lstLinesToPrint.Add ("");
            lstLinesToPrint.Add ("");

            App.Printer.PrintLines(lstLinesToPrint);
        }

        /// <summary>
        /// The date is stored as an int through the ToInt and ToDate extensions. The getter and
        /// setter depend on those two staying inverse.
        /// </summary>
        public DateTime Fecha {
            get { return Pedido.Fecha.ToDate (); }
            set {
                Pedido.Fecha = value.ToInt ();
                OnPropertyChanged ("Fecha");
            }
        }
        public string Estado {
            get { return Pedido.DescEstado; }
            set {
                Pedido.DescEstado = value;
                OnPropertyChanged ("Estado");
            }
        }

        public decimal Total {
            get { return Pedido.Total; }
            set {
                this.Pedido.Total = value;
                OnPropertyChanged ("Total");
            }
        }

        /// <summary>
        /// Without a loaded Cliente, the name is taken from the branch and client names stored on
        /// the order, and it is empty when no branch name is stored. With a loaded Cliente, the
        /// ClienteVM's code and name are used instead. The setter writes only Pedido.NombreCliente,
        /// which the getter does not read when Cliente is set.
        /// </summary>
        public string NombreCliente {
            get {
                if (this.Cliente == null)
                    if (string.IsNullOrWhiteSpace (this.Pedido.NombreSucursal)) {
                        return "";
                    }
                    else {
                        return string.Format ("{0} / {1}", this.Pedido.NombreSucursal, this.Pedido.NombreCliente);
                    }
                else
                    return string.Format ("{0} - {1}", Cliente.Codigo, Cliente.NombreCliente);
            }
            set {
                Pedido.NombreCliente = value;
                OnPropertyChanged ("NombreCliente");
            }
        }

        /// <summary>
        /// Deletes the line row and removes the entry with the same IdLocal from Detalles. If no
        /// entry matches, First throws, the transaction rolls back, and the message is rethrown as
        /// a BusinessException. Returns true when promotions had to be undone, so the caller knows
        /// they are no longer applied.
        /// </summary>
        public bool EliminarDetalle(PedidoDetalleVM det) {
            bool recalcular = false;
            try {
                App.Db.BeginTransaction ();
                App.Db.Delete (det.Detalle);
                Detalles.Remove (Detalles.First (x => x.Detalle.IdLocal == det.Detalle.IdLocal));
                if(this.PromocionesAplicadas.Count > 0) {
                    PromocionesBL.DesaplicarPromociones (this);
                    PromocionesBL.ActualizaPedidoDePromociones (this);
                    recalcular = true;
                }
                CalcularTotalesPedido ();
                App.Db.Update (this.Pedido);
                App.Db.Commit ();
            }
            catch (Exception ex) {
                App.Db.Rollback ();
                throw new BusinessException (ex.Message);
            }
            return recalcular;
        }

        /// <summary>
        /// Sending is allowed for APROBADO orders and for REGISTRADO orders that have no central
        /// number yet (NumeroCentral of 0 or less).
        /// </summary>
        public bool PuedeSerEnviado () {
            if (this.Pedido.CodEstado != "REGISTRADO" && this.Pedido.CodEstado != "APROBADO")
                return false;
            if (this.Pedido.CodEstado == "REGISTRADO" && this.Pedido.NumeroCentral > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Undoes one promotion through PromocionesBL, removes it from the list and recomputes the
        /// totals. This runs outside any transaction, and the order row is not saved here.
        /// </summary>
        public void DesaplicarPromocion (PedidoPromocionVM pp) {
            PromocionesBL.DesaplicarPromocion (this, pp);
            this.PromocionesAplicadas.Remove (pp);
            this.CalcularTotalesPedido ();
        }
    }
}
