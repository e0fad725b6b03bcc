/*
 * Keeps one collector receipt in memory and in the local database. The receipt is a header record
 * plus lists of paid invoices, debit notes, credit notes and payment forms. Edits change the
 * in-memory list first. They then open a transaction on App.Db, save the header through
 * SalvarRecibo, write the detail row and often let CobroBL redistribute taxes and discounts before
 * committing. CalcularTotales derives the header totals from the lists, so it runs after a list
 * changes and before the header is written. PagarTodo and PagarMonto rebuild the documents,
 * EnviarRecibo submits the receipt, and the print methods lay it out as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorraNex.Database;
using DorraNex.BL;
using DorraNex.Service;
using MobileDataModel.CallContracts;
using DorraNex.Utils;

namespace DorraNex.ViewModel {
    /// <summary>
    /// View-model for one receipt; a new instance starts empty in the REGISTRADO state for the
    /// logged-in collector, and CargarDetalles fills the lists for a receipt already stored.
    /// </summary>
    public class ReciboVM : ViewModelBase {

        /// <summary>
        /// Backing field of the Cliente property. CargarDetalles assigns it directly, so loading a
        /// stored receipt does not rewrite the header's client ids or raise a change notification.
        /// </summary>
        public ClienteVM _cliente;
        /// <summary>
        /// Header row written by SalvarRecibo; its IdLocal links every detail row through
        /// ReciboIdLocal, and its totals are only as current as the last CalcularTotales call.
        /// </summary>
        public SccReciboColector Recibo { get; set; }
        /// <summary>
        /// Debit notes on the receipt, each with its own MontoPagar that may be less than its
        /// SaldoTotal when paid partially.
        /// </summary>
        public List<ReciboFacturaVM> Facturas { get; set; }
        public List<ReciboNotaDebitoVM> NDs { get; set; }
        public List<ReciboNotaCreditoVM> NCs { get; set; }
        /// <summary>
        /// Payment forms; their MontoNacional values make up TotalPagoRecibo, which must equal
        /// TotalRecibo before the receipt can be sent.
        /// </summary>
        public List<ReciboFormaPagoVM> FPs { get; set; }

        /// <summary>
        /// Every instance starts as a new unsaved receipt; nothing reaches the database until the
        /// first detail is added and SalvarRecibo runs.
        /// </summary>
        public ReciboVM() {
            InicializarNuevoRecibo();
        }

        /// <summary>
        /// Only the REGISTRADO state allows edits; a receipt stored as PAGADO_OFFLINE or returned
        /// as PAGADO from the server is read-only.
        /// </summary>
        public bool Editable() {
            return Recibo.CodEstado == "REGISTRADO";
        }

        /// <summary>
        /// Assigns fresh empty lists so the Sum calls in CalcularTotales and TotalPagoRecibo work
        /// before anything is added.
        /// </summary>
        private void InicializarNuevoRecibo() {
            Recibo = new SccReciboColector();
            Recibo.Fecha = DateHelper.ToLong(DateTime.Now);
            // Goes through the CodEstado property rather than the field so DescEstado is filled as
            // well.
            CodEstado = "REGISTRADO";
            // Reads the collector id from the authenticated user, so a user must be logged in
            // before a receipt view-model is created.
            Recibo.ObjColectorID = AutenticacionBL.Usuario.Id;
            Facturas = new List<ReciboFacturaVM>();
            NDs = new List<ReciboNotaDebitoVM>();
            NCs = new List<ReciboNotaCreditoVM>();
            FPs = new List<ReciboFormaPagoVM>();
        }

        /// <summary>
        /// Reloads the client and all four detail lists.
        /// </summary>
        public void CargarDetalles() {
            CargarDetalles(false);
        }

        /**
         * Transformar los DTO en los modelos de UI
         */
        public void CargarDetalles(bool soloCliente) {
            // The client is found by branch id alone, taking the first match; if no row matches,
            // the wrapped client is null.
            var clienteDB = App.Db.Table<MobileDataModel.DTO.ClienteDTO>().Where(x => x.IdSucursal == Recibo.ObjSucursalID).FirstOrDefault();
            _cliente = new ClienteVM() { Cliente = clienteDB };

            // With soloCliente true only the client is refreshed and the detail lists stay as they
            // are.
            if (!soloCliente) {
                // Each list is replaced with new view-model objects built from the rows whose
                // ReciboIdLocal equals the header's IdLocal, so references held to earlier items
                // no longer belong to the lists.
                var facturasDB = App.Db.Table<SccReciboDetFactura>().Where(x => x.ReciboIdLocal == Recibo.IdLocal).ToList();
                Facturas = facturasDB.Select(x => { return new ReciboFacturaVM() { Factura = x }; }).ToList();

                var ndsDB = App.Db.Table<SccReciboDetND>().Where(x => x.ReciboIdLocal == Recibo.IdLocal).ToList();
                NDs = ndsDB.Select(x => { return new ReciboNotaDebitoVM() { ND = x }; }).ToList();

                var ncsDB = App.Db.Table<SccReciboDetNC>().Where(x => x.ReciboIdLocal == Recibo.IdLocal).ToList();
                NCs = ncsDB.Select(x => { return new ReciboNotaCreditoVM() { NC = x }; }).ToList();

                var fpsDB = App.Db.Table<SccReciboDetFormaPago>().Where(x => x.ReciboIdLocal == Recibo.IdLocal).ToList();
                FPs = fpsDB.Select(x => { return new ReciboFormaPagoVM() { FP = x }; }).ToList();
            }
        }

        /// <summary>
        /// Setting the code also sets the display text: REGISTRADO and PAGADO_OFFLINE both show
        /// Registrado, PAGADO shows Pagado, and any other code leaves DescEstado unchanged.
        /// </summary>
        public string CodEstado {
            get {
                return Recibo.CodEstado;
            }
            set {
                Recibo.CodEstado = value;
                if ((Recibo.CodEstado == "REGISTRADO") 
                    || (Recibo.CodEstado == "PAGADO_OFFLINE")) {
                    Recibo.DescEstado = "Registrado";
                }
                if (Recibo.CodEstado == "PAGADO") {
                    Recibo.DescEstado = "Pagado";
                }
                // Raised only when the code is set through this property; EnviarRecibo writes
                // Recibo.CodEstado directly and raises no notification.
                OnPropertyChanged("CodEstado");
            }
        }

        /// <summary>
        /// Exposes the stored numeric date as a DateTime, converting with DateHelper in both
        /// directions.
        /// </summary>
        public DateTime Fecha {
            get {
                return DateHelper.ToDate(Recibo.Fecha);
            }
            set {
                Recibo.Fecha = DateHelper.ToInt(value);
                OnPropertyChanged("Fecha");
            }
        }

        #region Secciión de forma de pago
        /// <summary>
        /// Returns an error message when the credit note belongs to another client or branch, and
        /// null on success; database failures are thrown, not returned.
        /// </summary>
        public string AgregarNC(NotaCreditoVM nc) {
            if (Recibo.ObjClienteID != nc.NC.ClienteId) {
                return "La nota de crédito no puede agregarse ya que no pertenece al mismo cliente del recibo. Si el problema persiste, por favor cierre, vuelva abrir la aplicación y vuelva a intentarlo.";
            }
            if (Recibo.ObjSucursalID != nc.NC.SucursalId) {
                return "La nota de crédito no puede agregarse ya que no pertenece a la misma sucursal del cliente del recibo. Si el problema persiste, por favor cierre, vuelva abrir la aplicación y vuelva a intentarlo.";
            }
            // Builds a new receipt detail row from the credit note's data, keeping the source id
            // in ObjNotaCreditoID.
            var reciboNC = new ReciboNotaCreditoVM();
            reciboNC.NC = new SccReciboDetNC() {
                Descripcion = nc.NC.Descripcion,
                Fecha = nc.NC.Fecha,
                FechaVence = nc.NC.FechaVence,
                Monto = nc.NC.Monto,
                Numero = nc.NC.Numero,
                ObjNotaCreditoID = nc.NC.Id,
                ReferenciaNC = nc.NC.Referencia,
                NumDevolucion=nc.NC.NumDevolucion,
                Concepto=nc.NC.Concepto
            };
            // The note joins NCs before the transaction so CalcularTotales counts it; a rollback
            // undoes only the database writes, not this list change.
            NCs.Add(reciboNC);
            // Totals, header save, detail insert and redistribution run in one transaction so they
            // commit together.
            App.Db.BeginTransaction();
            try {
                CalcularTotales();
                SalvarRecibo();
                // Read after SalvarRecibo so that, on a receipt's first save, the header's newly
                // assigned local id is used for the link.
                reciboNC.NC.ReciboIdLocal = Recibo.IdLocal;
                App.Db.Insert(reciboNC.NC);

                // Calcular imps y descs distribuyedos
                CobroBL.CalcularDetFacturasRecibo(this, true);

                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
            return null;
        }
        /// <summary>
        /// Asks the server about an occasional-discount authorization for today's date, this client
        /// and branch, and the receipt reference; the reference is 0 until the receipt has been
        /// saved once.
        /// </summary>
        public async Task<string> VerificarAutorizacionDescOca() {
            return await App.Srv.VerificarAutorizacionDescuento(DateHelper.ToInt(DateTime.Now.Date), Cliente.Cliente.IdCliente, Cliente.Cliente.IdSucursal, Recibo.Referencia);
        }
        /// <summary>
        /// Same query as VerificarAutorizacionDescOca with the authorization key added; the
        /// server's integer result is returned unchanged.
        /// </summary>
        public async Task<int> VerificarClaveAutorizacionDescOca(string clave) {
            return await App.Srv.VerificarClaveAutorizacionDescuento(DateHelper.ToInt(DateTime.Now.Date), Cliente.Cliente.IdCliente, Cliente.Cliente.IdSucursal, Recibo.Referencia, clave);
        }

        /// <summary>
        /// Removes one invoice from the database and from Facturas, then recalculates totals and
        /// redistributes within one transaction.
        /// </summary>
        public void EliminarFactura(ReciboFacturaVM fac) {
            try {
                App.Db.BeginTransaction();
                App.Db.Delete(fac.Factura);
                // The list entry is found by IdLocal, so the caller may pass a different object
                // for the same row; First throws when none matches, which rolls back the delete.
                Facturas.Remove(Facturas.First(x => x.Factura.IdLocal == fac.Factura.IdLocal));
                CalcularTotales();
                // Updated directly rather than through SalvarRecibo, because a receipt with an
                // invoice to delete has already been saved.
                App.Db.Update(this.Recibo);
                CobroBL.CalcularDetFacturasRecibo(this, true);
                App.Db.Commit();
            }
            catch (Exception ex) {
                App.Db.Rollback();
                // Any failure is rethrown as a BusinessException carrying only the original
                // message.
                throw new BusinessException(ex.Message);
            }
        }

        /// <summary>
        /// Setting a client copies its client and branch ids into the header and builds
        /// NombreCliente as "Codigo - NombreCliente". The value must be non-null and hold a loaded
        /// Cliente.
        /// </summary>
        public ClienteVM Cliente {
            get {
                return _cliente;
            }
            set {
                _cliente = value;
                Recibo.ObjClienteID = _cliente.Cliente.IdCliente;
                Recibo.ObjSucursalID = _cliente.Cliente.IdSucursal;
                Recibo.NombreCliente = string.Format("{0} - {1}", _cliente.Codigo, _cliente.NombreCliente);
                OnPropertyChanged("Cliente");
            }
        }

        /// <summary>
        /// Sum of payment forms in national currency; it is not stored on the header.
        /// </summary>
        public decimal TotalPagoRecibo {
            get {
                return FPs.Sum(x => x.FP.MontoNacional);
            }
        }

        /// <summary>
        /// Derives every header total from the current lists. Invoice and debit-note amounts
        /// already include interest, so interest is split out for display. Example: one invoice
        /// with Monto 1000 and MontoInteres 50, one debit note with MontoPagar 200 and MontoInteres
        /// 20, a credit note of 100, an occasional discount of 30 and a retention of 20 give
        /// TotalFacturas 950, TotalND 180, TotalInteres 70, SubTotal 1200, and TotalRecibo 1200 −
        /// 100 − 30 − 20 = 1050.
        /// </summary>
        public void CalcularTotales() {
            decimal mtoInteres = Facturas.Sum(x => x.Factura.MontoInteres);
            decimal mtoFac     = Facturas.Sum(x => x.Factura.Monto);
            decimal mtoND      = NDs.Sum(x => x.ND.MontoPagar);
            decimal mtoNC      = NCs.Sum(x => x.NC.Monto);
            decimal mtoDescOca = Facturas.Sum(x => x.Factura.MontoDescOcasional);
            decimal mtoDescPro = Facturas.Sum(x => x.Factura.MontoDescPromocion);
            decimal mtoDescPP  = Facturas.Sum(x => x.Factura.MontoDescEspecifico);
            decimal mtoRet     = Facturas.Sum(x => x.Factura.MontoRetencion);
            decimal mtoOtro    = Facturas.Sum(x => x.Factura.MontoOtrasDeducciones);
            decimal mtoIntND   = NDs.Sum(x => x.ND.MontoInteres);
            decimal mtoImp     = Facturas.Sum(x => x.Factura.MontoImpuesto);
            decimal mtoExo     = Facturas.Sum(x => x.Factura.MontoImpuestoExento);

            // Interest is removed here because it is reported on its own in TotalInteres.
            Recibo.TotalFacturas = mtoFac - mtoInteres;
            Recibo.TotalND = mtoND - mtoIntND;
            Recibo.TotalInteres = mtoInteres + mtoIntND;
            Recibo.SubTotal = mtoFac + mtoND;
            Recibo.TotalNC = mtoNC;
            // TotalDesc joins occasional, promotional and specific discounts; it is what
            // PagarMonto adds back on its second pass.
            Recibo.TotalDesc = mtoDescOca + mtoDescPro + mtoDescPP;
            Recibo.TotalRetenido = mtoRet;
            Recibo.TotalOtrasDed = mtoOtro;
            Recibo.TotalDescOca = mtoDescOca;
            Recibo.TotalDescPP = mtoDescPP;
            Recibo.TotalDescPromo = mtoDescPro;
            Recibo.TotalImpuestoProporcional = mtoImp;
            Recibo.TotalImpuestoExonerado = mtoExo;

            // The net due starts from the gross documents, which include interest. Credit notes,
            // the three discounts, retention, other deductions and exonerated tax come off it;
            // MontoImpuesto is not subtracted.
            decimal totalRec = mtoFac + mtoND;
            totalRec -= mtoNC;
            totalRec -= mtoDescOca;
            totalRec -= mtoDescPro;
            totalRec -= mtoDescPP;
            totalRec -= mtoRet;
            totalRec -= mtoOtro;
            totalRec -= mtoExo;
            Recibo.TotalRecibo = totalRec;
        }

        /// <summary>
        /// Copies only MontoPagar from the given debit note onto the list entry with the same
        /// IdLocal. It recalculates totals and saves the header and the row together.
        /// </summary>
        public void ActualizarND(ReciboNotaDebitoVM reciboND) {
            var ND = NDs.FirstOrDefault(x => x.ND.IdLocal == reciboND.ND.IdLocal);
            ND.ND.MontoPagar = reciboND.ND.MontoPagar;
            // Totals are recalculated before the transaction so the header saved inside it carries
            // the new amount.
            CalcularTotales();
            App.Db.BeginTransaction();
            try {
                SalvarRecibo();
                App.Db.Update(ND.ND);
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Loads the source debit note by ObjNotaDebitoID to check that it belongs to the receipt's
        /// client and branch. It returns an error message on mismatch and null on success.
        /// </summary>
        public string AgregarND(ReciboNotaDebitoVM reciboND) {
            var nd = App.Db.Table<MobileDataModel.DTO.CCNotaDebitoDTO>().Where(x => x.Id == reciboND.ND.ObjNotaDebitoID).FirstOrDefault();
            if (Recibo.ObjClienteID != nd.ClienteId) {
                return "La nota de débito no puede agregarse ya que no pertenece al mismo cliente del recibo. Si el problema persiste, por favor cierre, vuelva abrir la aplicación y vuelva a intentarlo.";
            }
            if (Recibo.ObjSucursalID != nd.SucursalId) {
                return "La nota de débito no puede agregarse ya que no pertenece a la misma sucursal del cliente del recibo. Si el problema persiste, por favor cierre, vuelva abrir la aplicación y vuelva a intentarlo.";
            }
            // Unlike invoices and credit notes, adding a debit note does not redistribute taxes
            // and discounts; callers such as PagarTodo do that afterwards.
            NDs.Add(reciboND);
            App.Db.BeginTransaction();
            try {
                CalcularTotales();
                SalvarRecibo();
                // Linked after SalvarRecibo so a first save has supplied the header's local id.
                reciboND.ND.ReciboIdLocal = Recibo.IdLocal;
                App.Db.Insert(reciboND.ND);
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
            return null;
        }

        /// <summary>
        /// Removes a payment form from the database and the list, then rewrites the header.
        /// </summary>
        public void EliminarFormaPago(ReciboFormaPagoVM fp) {
            try {
                App.Db.BeginTransaction();
                App.Db.Delete(fp.FP);
                FPs.Remove(FPs.First(x => x.FP.IdLocal == fp.FP.IdLocal));
                // CalcularTotales does not read FPs, so the header totals stay the same; only
                // TotalPagoRecibo changes.
                CalcularTotales();
                App.Db.Update(this.Recibo);
                App.Db.Commit();
            }
            catch (Exception ex) {
                App.Db.Rollback();
                throw new BusinessException(ex.Message);
            }
        }

        /// <summary>
        /// The first save gives the receipt a reference: the settings counter is incremented and
        /// appended to the id prefix, then the digits are parsed as an integer. Example: prefix 12
        /// and counter 44 become 45 and reference 1245. int.Parse throws when the joined digits
        /// exceed the int range.
        /// </summary>
        public void SalvarRecibo() {
            // Verificar si debe de generarse la referencia
            if (Recibo.Referencia == 0) {
                var settings = SettingsBL.GetSettings();
                settings.MaxIdRecibo++;
                int refRecibo = int.Parse(string.Format("{0}{1}", settings.PrefijoIds, settings.MaxIdRecibo));
                Recibo.Referencia = refRecibo;
                // The incremented counter is saved straight away so the next receipt gets the next
                // number.
                SettingsBL.GuardarSettings(settings);
            }
            // IdLocal 0 marks a header never inserted; after the insert the header carries the id
            // that the detail rows link to.
            if (Recibo.IdLocal == 0) {
                App.Db.Insert(Recibo);
            }
            else {
                App.Db.Update(Recibo);
            }
        }

        /// <summary>
        /// Adds an invoice and redistributes taxes and discounts immediately.
        /// </summary>
        public string AgregarFactura(FacturaVM factura, decimal montoPago) {
            return AgregarFactura(factura, montoPago, true);
        }

        /// <summary>
        /// Returns an error message for another client or branch and null on success. Pass
        /// calcularDetsFacturas false when many invoices are added in a row; the caller must then
        /// call CobroBL.CalcularDetFacturasRecibo itself.
        /// </summary>
        public string AgregarFactura(FacturaVM factura, decimal montoPago, bool calcularDetsFacturas) {
            if (Recibo.ObjClienteID != factura.Factura.ClienteId) {
                return "La factura no puede agregarse ya que no pertenece al mismo cliente del recibo. Si el problema persiste, por favor cierre, vuelva abrir la aplicación y vuelva a intentarlo.";
            }
            if (Recibo.ObjSucursalID != factura.Factura.SucursalId) {
                return "La factura no puede agregarse ya que no pertenece a la misma sucursal del cliente del recibo. Si el problema persiste, por favor cierre, vuelva abrir la aplicación y vuelva a intentarlo.";
            }

            var reciboFac = new ReciboFacturaVM();
            reciboFac.Factura = new SccReciboDetFactura();
            reciboFac.Factura.ObjFacturaID = factura.Factura.Id;
            reciboFac.Factura.Numero = factura.Factura.NoFactura;
            reciboFac.Factura.Fecha = factura.Factura.Fecha;
            reciboFac.Factura.FechaVence = factura.Factura.FechaVencimiento;
            reciboFac.Factura.FechaAplicaDescPP = factura.Factura.FechaAppDescPP;

            // Paying less than the total balance marks a partial payment. Example: SaldoTotal 500
            // and montoPago 300 give EsAbono true, and the printout later shows 200 pending.
            reciboFac.Factura.EsAbono = montoPago < factura.SaldoTotal;
            reciboFac.Factura.Impuesto = factura.Factura.ImpuestoFactura;

            // Tax, discount, retention and net amounts start at zero; the redistribution step or
            // later edits fill them in.
            reciboFac.Factura.MontoImpuesto = 0;
            // The interest rate comes from the global parameter table, while the interest amount
            // comes from the invoice view-model's MtoMora.
            reciboFac.Factura.InteresMoratorio = Convert.ToDecimal(Globals.Params["PorcInteresMoratorio"].Valor);
            reciboFac.Factura.MontoInteres = factura.MtoMora;
            reciboFac.Factura.MontoDescEspecifico = 0;
            reciboFac.Factura.PorcDescPromo = 0;
            reciboFac.Factura.MontoDescPromocion = 0;
            reciboFac.Factura.PorcDescOcasional = 0;
            reciboFac.Factura.MontoDescOcasional = 0;
            reciboFac.Factura.MontoNeto = 0;
            reciboFac.Factura.MontoOtrasDeducciones = 0;
            reciboFac.Factura.MontoRetencionDGI = 0;
            reciboFac.Factura.MontoRetencionIMI = 0;
            reciboFac.Factura.MontoRetencion = 0;
            reciboFac.Factura.Saldofactura = factura.Factura.Saldo;
            reciboFac.Factura.SaldoTotal = factura.SaldoTotal;
            // The receipt's subtotal for the invoice is its subtotal minus the invoice's own
            // discount.
            reciboFac.Factura.SubTotal = factura.Factura.SubtotalFactura - factura.Factura.DescuentoFactura;
            reciboFac.Factura.Totalfactura = factura.Factura.TotalFacturado;
            reciboFac.Factura.Monto = montoPago;
            // Unlike AgregarNC, this method does not call CalcularTotales before saving, so the
            // header's totals are not recomputed here.
            Facturas.Add(reciboFac);
            App.Db.BeginTransaction();
            try {
                SalvarRecibo();
                reciboFac.Factura.ReciboIdLocal = Recibo.IdLocal;
                App.Db.Insert(reciboFac.Factura);

                // When false, the invoice is stored without redistribution, leaving its tax and
                // discount amounts at the zero values set above until a later call.
                if (calcularDetsFacturas) {
                    // Calcular imps y descs distribuyedos
                    CobroBL.CalcularDetFacturasRecibo(this, true);
                }

                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
            return null;
        }

        /// <summary>
        /// Deletes a credit note and removes it from NCs by IdLocal, then recalculates, rewrites
        /// the header and redistributes, all in one transaction. Failures come back as
        /// BusinessException.
        /// </summary>
        public void EliminarNC(ReciboNotaCreditoVM nc) {
            try {
                App.Db.BeginTransaction();
                App.Db.Delete(nc.NC);
                NCs.Remove(NCs.First(x => x.NC.IdLocal == nc.NC.IdLocal));
                CalcularTotales();
                App.Db.Update(this.Recibo);

                // Calcular imps y descs distribuyedos
                CobroBL.CalcularDetFacturasRecibo(this, true);

                App.Db.Commit();
            }
            catch (Exception ex) {
                App.Db.Rollback();
                throw new BusinessException(ex.Message);
            }
        }

        /// <summary>
        /// Same as EliminarNC for a debit note, except that no redistribution runs afterwards.
        /// </summary>
        public void EliminarND(ReciboNotaDebitoVM nd) {
            try {
                App.Db.BeginTransaction();
                App.Db.Delete(nd.ND);
                NDs.Remove(NDs.First(x => x.ND.IdLocal == nd.ND.IdLocal));
                CalcularTotales();
                App.Db.Update(this.Recibo);
                App.Db.Commit();
            }
            catch (Exception ex) {
                App.Db.Rollback();
                throw new BusinessException(ex.Message);
            }
        }

        /**
         * Al modificar descuento por pronto pago solamente
         */
        public void ActualizarDescPPFactura(ReciboFacturaVM reciboFac) {
            // The invoice row is written first so CobroBL recomputes net amounts from the stored
            // discount. Totals are derived from those net amounts before the header is saved.
            App.Db.BeginTransaction();
            try {
                App.Db.Update(reciboFac.Factura);
                CobroBL.ActualizaMtoNetoFacturasrecibo(this);
                CalcularTotales();
                SalvarRecibo();
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
        }

        /**
         * Al modificar una factura
         */
        public void ActualizarFactura(ReciboFacturaVM reciboFac, decimal saldoTotal,
                decimal montoPago, decimal mtoRetencionDGI, decimal mtoRetencionIMI,
                decimal prcDescOca, decimal mtoOtro, decimal mtoInteres) {
            // Applies edited amounts to the list entry with the same IdLocal, then saves the
            // header and the invoice and redistributes in one transaction.
            var facRec = Facturas.FirstOrDefault(x => x.Factura.IdLocal == reciboFac.Factura.IdLocal);
            var facInfo = new FacturaVM();
            facInfo.Factura = App.Db.Table<MobileDataModel.DTO.FacturaDTO>().FirstOrDefault(x => x.Id == facRec.Factura.ObjFacturaID);
            facRec.Factura.SaldoTotal = saldoTotal;
            facRec.Factura.Monto = montoPago;
            // The net starts equal to the payment; the redistribution call below may change it.
            facRec.Factura.MontoNeto = montoPago;
            // Partial-payment status is recomputed against the new total balance, for example 300
            // against 500 gives true and 500 against 500 gives false.
            facRec.Factura.EsAbono = montoPago < facRec.Factura.SaldoTotal;
            facRec.Factura.MontoRetencionDGI = mtoRetencionDGI;
            facRec.Factura.MontoRetencionIMI = mtoRetencionIMI;
            facRec.Factura.MontoRetencion = mtoRetencionDGI + mtoRetencionIMI;
            facRec.Factura.PorcDescOcasional = prcDescOca;
            facRec.Factura.MontoOtrasDeducciones = mtoOtro;
            facRec.Factura.MontoInteres = mtoInteres;
            // Done before the transaction so the header saved inside it reflects the edited
            // invoice.
            CalcularTotales();
            App.Db.BeginTransaction();
            try {
                SalvarRecibo();
                App.Db.Update(facRec.Factura);

                // Calcular imps y descs distribuyedos
                CobroBL.CalcularDetFacturasRecibo(this, true);

                App.Db.Commit();
            }
            catch (Exception) {
                
                App.Db.Rollback();
                throw;
            }
        }
        #endregion

        #region Sección de formas de pago
        /// <summary>
        /// Adds a payment form and stores it with the header; totals stay the same because
        /// CalcularTotales ignores payment forms.
        /// </summary>
        public void AgregarFormaPago(ReciboFormaPagoVM _reciboFP) {
            FPs.Add(_reciboFP);
            App.Db.BeginTransaction();
            try {
                SalvarRecibo();
                // Linked after SalvarRecibo so a header saved for the first time has its local id.
                _reciboFP.FP.ReciboIdLocal = Recibo.IdLocal;
                App.Db.Insert(_reciboFP.FP);
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Copies the editable fields of the given payment form onto the list entry with the same
        /// IdLocal, then updates that entry's row. IdLocal and ReciboIdLocal are kept from the
        /// existing entry.
        /// </summary>
        public void ActualizarFormaPago(ReciboFormaPagoVM _reciboFP) {
            var FF = FPs.FirstOrDefault(x => x.FP.IdLocal == _reciboFP.FP.IdLocal);
            FF.FP.Monto = _reciboFP.FP.Monto;
            FF.FP.MontoNacional = _reciboFP.FP.MontoNacional;
            FF.FP.Numero = _reciboFP.FP.Numero;
            FF.FP.ObjEntidadID = _reciboFP.FP.ObjEntidadID;
            FF.FP.ObjFormaPagoID = _reciboFP.FP.ObjFormaPagoID;
            FF.FP.ObjMonedaID = _reciboFP.FP.ObjMonedaID;
            FF.FP.SerieBilletes = _reciboFP.FP.SerieBilletes;
            FF.FP.TasaCambio = _reciboFP.FP.TasaCambio;
            FF.FP.CodEntidad = _reciboFP.FP.CodEntidad;
            FF.FP.CodFormaPago = _reciboFP.FP.CodFormaPago;
            FF.FP.CodMoneda = _reciboFP.FP.CodMoneda;
            FF.FP.DescEntidad = _reciboFP.FP.DescEntidad;
            FF.FP.DescFormaPago = _reciboFP.FP.DescFormaPago;
            FF.FP.DescMoneda = _reciboFP.FP.DescMoneda;
            FF.FP.Fecha = _reciboFP.FP.Fecha;
            FF.FP.FechaPagoChk = _reciboFP.FP.FechaPagoChk;
            // The header is saved too, which gives a new receipt its reference if it has none yet.
            App.Db.BeginTransaction();
            try {
                SalvarRecibo();
                App.Db.Update(FF.FP);
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Same test as Editable: true only while the receipt is REGISTRADO.
        /// </summary>
        public bool EsEditable() {
            return Recibo.CodEstado == "REGISTRADO";
        }

        #region Secciones de operaciones de pago
        /**
         * Primero eliminar todo lo que se haya pagado o abonado
         * Luego asignar a esta liquidación todas las facturas y todas las ND
         * como si se fueran a pagar enteramente todo el total
         */
        public void PagarTodo() {
            // Walks backwards because EliminarFactura removes the item from Facturas, which would
            // shift later indexes in a forward loop.
            if (Facturas.Count > 0) {
                for (int i = Facturas.Count - 1; i >= 0; i--) {
                    EliminarFactura(Facturas[i]);
                }
            }
            if (NDs.Count > 0) {
                for (int i = NDs.Count - 1; i >= 0; i--) {
                    EliminarND(NDs[i]);
                }
            }

            // The client's invoices and debit notes are reloaded so each is added for its full
            // balance.
            var facs = CobroBL.TraerFacturasCliente(this.Cliente.Cliente.IdCliente, this.Cliente.Cliente.IdSucursal, true);
            var nds = CobroBL.TraerNDsCliente(this.Cliente.Cliente.IdCliente, this.Cliente.Cliente.IdSucursal);
            // Invoices are added without redistribution; it runs once at the end for the whole
            // set.
            foreach (var fac in facs) {
                var factura = new FacturaVM() { Factura = fac };
                this.AgregarFactura(factura, factura.SaldoTotal, false);
            }
            foreach (var nD in nds) {
                var ND = new ReciboNotaDebitoVM();
                ND.ND = new SccReciboDetND() {
                    EsAbono = false,
                    Fecha = nD.Fecha,
                    FechaVence = nD.FechaVence,
                    MontoND = nD.Monto,
                    Numero = nD.Numero,
                    ObjNotaDebitoID = nD.Id,
                    SaldoND = nD.Saldo
                };
                ND.ND.MontoInteres = CobroBL.GetInteresMoratorio(nD.FechaVence.ToDate(), nD.Saldo);
                ND.ND.InteresMoratorio = Convert.ToDecimal(Globals.Params["PorcInteresMoratorio"].Valor);
                // The amount due is the remaining balance plus computed interest, and the whole of
                // it is paid, which is why EsAbono is false above.
                ND.ND.SaldoTotal = ND.ND.SaldoND + ND.ND.MontoInteres;
                ND.ND.MontoPagar = ND.ND.SaldoTotal;
                this.AgregarND(ND);
            }
            // A single redistribution after all documents are in, since the invoices were added
            // with calcularDetsFacturas false.
            CobroBL.CalcularDetFacturasRecibo(this, true);
        }

        /**
         * Primero eliminar todo lo que se haya pagado o abonado
         * Luego asignar a esta liquidación las facturas y ND suficientes para
         * cubrir el monto dado
         */
        public void PagarMonto(decimal monto) {
            PagarMonto(monto, true);
        }

        /// <summary>
        /// Spreads monto over invoices by due date, then debit notes by due date, paying each in
        /// full until the rest is smaller than a balance. Example: 700 against invoices of 500 and
        /// 400 pays 500 in full and 200 as a partial payment. If the first pass produces discounts,
        /// it runs again with the discount added, so the net after discounts gets closer to monto.
        /// </summary>
        private void PagarMonto(decimal monto, bool primeraPasada) {
            if (Facturas.Count > 0) {
                // Copies of the lists are iterated because the delete calls remove items from the
                // originals.
                var facturas = new List<ReciboFacturaVM>(Facturas);
                foreach (var f in facturas) {
                    EliminarFactura(f);
                }
            }
            if (NDs.Count > 0) {
                var nds = new List<ReciboNotaDebitoVM>(NDs);
                foreach (var nd in nds) {
                    EliminarND(nd);
                }
            }
            // Oldest due dates come first so older debt is settled before newer debt.
            var facs = CobroBL.TraerFacturasCliente(this.Cliente.Cliente.IdCliente, this.Cliente.Cliente.IdSucursal, true)
                .OrderBy(x => x.FechaVencimiento).ToList();
            var nds2 = CobroBL.TraerNDsCliente(this.Cliente.Cliente.IdCliente, this.Cliente.Cliente.IdSucursal)
                .OrderBy(x => x.FechaVence).ToList();

            decimal precalculo = monto;
            foreach (var fac in facs) {
                // Stops once the amount is used up; documents after that point are not added.
                if (precalculo == 0) break;
                var factura = new FacturaVM() { Factura = fac };
                decimal mtoPagar = factura.SaldoTotal;
                // The last document reached gets only what remains, and AgregarFactura marks it as
                // a partial payment.
                if (mtoPagar > precalculo) {
                    mtoPagar = precalculo;
                }
                this.AgregarFactura(factura, mtoPagar, false);

                precalculo -= mtoPagar;
            }
            foreach (var nD in nds2) {
                if (precalculo == 0) break;
                var ND = new ReciboNotaDebitoVM();
                ND.ND = new SccReciboDetND() {
                    Fecha = nD.Fecha,
                    FechaVence = nD.FechaVence,
                    MontoND = nD.Monto,
                    Numero = nD.Numero,
                    ObjNotaDebitoID = nD.Id,
                    SaldoND = nD.Saldo
                };
                ND.ND.MontoInteres = CobroBL.GetInteresMoratorio(nD.FechaVence.ToDate(), nD.Saldo);
                ND.ND.InteresMoratorio = Convert.ToDecimal(Globals.Params["PorcInteresMoratorio"].Valor);
                ND.ND.SaldoTotal = ND.ND.SaldoND + ND.ND.MontoInteres;
                decimal mtoPagar = ND.ND.SaldoTotal;
                if (mtoPagar > precalculo) {
                    mtoPagar = precalculo;
                }
                // The debit note may be paid partially; EsAbono records whether the amount covers
                // its balance plus interest.
                ND.ND.MontoPagar = mtoPagar;
                ND.ND.EsAbono = mtoPagar < ND.ND.SaldoTotal;
                this.AgregarND(ND);

                precalculo -= mtoPagar;
            }
            // Discounts and taxes are distributed once after all documents are in.
            CobroBL.CalcularDetFacturasRecibo(this, true);
            // The second pass is limited to one by primeraPasada. Example: monto 1000 with 50 of
            // discount reruns with 1050; discounts from that run do not trigger another pass.
            if (primeraPasada && this.Recibo.TotalDesc > 0) {
                PagarMonto(monto + this.Recibo.TotalDesc, false);
            }
        }

        /**
         * Al desaplicar el descuento
         */
        public void DesaplicarDescOca() {
            // Clears the authorization key and the collector's percentage on the header and every
            // invoice, then redistributes in a transaction so the amounts drop the discount.
            Recibo.ClaveAutorizaDescOca = null;
            Recibo.PorcDescOcaColector = 0.0M;
            foreach (var fac in Facturas) {
                fac.Factura.PorcDescOcasional = 0.0M;
            }
            App.Db.BeginTransaction();
            try {
                // Calcular imps y descs distribuyedos
                CobroBL.CalcularDetFacturasRecibo(this, true);
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
        }

        /**
         * Al solicitar descuento en un recibo
         */
        public async Task SolicitarDescuentoOcasional(string notas) {
            // Sends a discount request for this client, branch and receipt reference along with
            // the collector's notes; the result is not returned.
            await App.Srv.SolicitarDescuento(this.Cliente.Cliente.IdCliente, this.Cliente.Cliente.IdSucursal, this.Recibo.Referencia, notas);
        }

        /// <summary>
        /// True when at least one invoice paid in full has an early-payment date that, plus the
        /// configured grace days, falls on or before today. Example: a date of the 1st with 5 grace
        /// days qualifies from the 6th on. With no invoices it returns false at once.
        /// </summary>
        public bool PuedeAplicarDescOca() {
            if (Facturas.Count == 0) return false;
            bool found = false;
            var today = DateTime.Now.Date;
            int diasHolgura = Convert.ToInt32(Globals.Params["HolguraDiasAplicarDescPP"].Valor);
            foreach (var fac in Facturas) {
                // Invoices paid only in part are skipped.
                if (fac.Factura.EsAbono) continue;
                if (fac.Factura.FechaAplicaDescPP.ToDate().AddDays(diasHolgura) <= today) {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Checks before sending: a client must be set, the net must not be zero, and payment forms
        /// in national currency must equal the net exactly, as decimal equality with no tolerance.
        /// </summary>
        public void ValidarEnvio() {
            if (Cliente == null) {
                throw new BusinessException("Seleccione primero el cliente del recibo.");
            }
            if (Recibo.TotalRecibo == 0) {
                throw new BusinessException("No es posible enviar un recibo con monto cero.");
            }
            if (Recibo.TotalRecibo != TotalPagoRecibo) {
                throw new BusinessException("No es posible enviar el recibo ya que en total del mismo con el monto de las formas de pago no cuadran.");
            }

        }

        /// <summary>
        /// Returns true for a first send, whether it reached the server or was stored offline. It
        /// returns false when a receipt already stored as PAGADO_OFFLINE is resent. The receipt is
        /// saved locally in every case that does not throw.
        /// </summary>
        public async Task<bool> EnviarRecibo() {
            ValidarEnvio();
            bool pedidoOnline = true;
            bool primerEnvio = true;
            // A receipt already stored offline can only be resent while the service is reachable;
            // otherwise the method throws and nothing changes.
            if (Recibo.CodEstado == "PAGADO_OFFLINE") {
                if (!(await App.Srv.IsServiceAvailable())) {
                    throw new BusinessException("La operación no puede ser realizada ya que está fuera de cobertura o el servidor Selridor no está disponible.");
                }
                primerEnvio = false;
            }
            else {
                // On a first send, an unreachable service is not an error; the receipt is then
                // stored as PAGADO_OFFLINE below.
                pedidoOnline = await App.Srv.IsServiceAvailable();
            }

            try {
                if (pedidoOnline) {
                    var res1 = await CobroBL.EnviarRecibo(this);
                    if (!res1.Ok) {
                        // Server failures are split: unexpected ones become plain exceptions and
                        // expected ones become BusinessException with the server's message.
                        if (res1.IsUnexpectedError) {
                            throw new Exception(res1.Message);
                        }
                        else {
                            throw new BusinessException(res1.Message);
                        }
                    }
                    // A date rejection from the server is raised as a business error, and the
                    // receipt is not saved locally with the new state.
                    if (res1.Lista[0].CodNuevoEstado == "RECHAZADO_FECHA") {
                        throw new BusinessException("El pedido fue rechazado por el servidor.\r\nFecha inválida.");
                    }
                    // The first entry of the reply supplies the server id, the new state and the
                    // central number. The state is written straight to Recibo, bypassing the
                    // CodEstado property and its notification.
                    this.Recibo.Id = res1.Lista[0].Id;
                    this.Recibo.ObjEstadoID = res1.Lista[0].IdNuevoEstado;
                    this.Recibo.CodEstado = res1.Lista[0].CodNuevoEstado;
                    this.Recibo.DescEstado = res1.Lista[0].DescNuevoEstado;
                    this.Recibo.Numero = res1.Lista[0].NumeroCentral;
                    // The client's branch data is synchronized after a successful send.
                    await (CobroBL.SincronizarCliente(this.Cliente.Cliente.IdSucursal));

                }
                // Si el pedido no pudo completarse online entonces cambiar el estado a 
                // PAGADO_OFFLINE
                else {
                    // The offline code keeps the Registrado display text, matching the CodEstado
                    // setter.
                    this.Recibo.CodEstado = "PAGADO_OFFLINE";
                    this.Recibo.DescEstado = "Registrado";
                }
                // The header write runs on a worker thread; it completes before the method
                // returns.
                await Task.Run(() => 
                {
                    SalvarRecibo();
                });
                return primerEnvio;
            }
            catch (BusinessException) {
                throw;
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Marks the receipt tax-exempt with the given authorization and redistributes in a
        /// transaction. Header totals are not recalculated or saved here directly.
        /// </summary>
        public void ExonerarImpuesto(string autorizacionDGI) {
            Recibo.Exento = true;
            Recibo.AutorizacionDGI = autorizacionDGI;
            App.Db.BeginTransaction();
            try {
                // Recalcular totales de det facturas
                CobroBL.CalcularDetFacturasRecibo(this, true);
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Reverses ExonerarImpuesto by clearing the exemption and authorization and redistributing
        /// again.
        /// </summary>
        public void AplicarImpuesto() {
            Recibo.Exento = false;
            Recibo.AutorizacionDGI = null;
            App.Db.BeginTransaction();
            try {
                // Recalcular totales de det facturas
                CobroBL.CalcularDetFacturasRecibo(this, true);
                App.Db.Commit();
            }
            catch (Exception) {
                App.Db.Rollback();
                throw;
            }
        }

        #endregion

        #region Sección de impresión del recibo
        /// <summary>
        /// Printing always uses the plain-text layout.
        /// </summary>
        public void ImprimirRecibo(bool reimpresion) {
            ImprimirReciboRAW(reimpresion);
        }
        /// <summary>
        /// Builds label-printer command text. Body lines place text at x and y positions, with y
        /// growing as sections are added. The header giving the label height is built last and put
        /// in front, because the height depends on the final y.
        /// </summary>
        private void ImprimirReciboZebra(bool reimpresion) {
            var lineas = new List<string>(200);
            var moneda = Globals.Params["MonedaNacional"].Valor;
            lineas.Add("T 7 0 120 2 Comercial Ejemplo - CEJ");
            lineas.Add("T 7 0 170 33 Recibo de Colector");
            lineas.Add("LINE 0 70 575 70 1");
            lineas.Add("T 7 0 0 80 Fecha:");
            // Fecha is formatted with the current culture's short date pattern.
            lineas.Add(string.Format("T 7 0 155 80 {0:d}", Fecha));
            lineas.Add("T 7 0 0 110 Recibo:");
            lineas.Add(string.Format("T 7 0 155 110 {0}", Recibo.Referencia));

            lineas.Add("RIGHT 575");
            lineas.Add(string.Format("T 7 0 0 110 Monto: C$ {0:N2}", this.Recibo.TotalRecibo));
            lineas.Add("LEFT");
            string cliente = Cliente.Cliente.NombreLegalCliente;
            var part1 = cliente;
            var part2 = "";
            // Names longer than 35 characters are split at the last space within the first 35. The
            // second part keeps its leading space until Trim, and anything longer than two lines
            // stays on the second line.
            if (cliente.Length > 35) {
                var pos = cliente.Substring(0, 35).LastIndexOf(' ');
                part1 = cliente.Substring(0, pos);
                part2 = cliente.Substring(pos, cliente.Length - pos);
            }
            // y is the running vertical position; each extra wrapped line adds 20, and each new
            // block adds 30 or more.
            int y = 140;
            lineas.Add("T 7 0 0 " + y + " Recibimos de:");
            lineas.Add("T 7 0 155 " + y + " " + part1.Trim());
            if (part2.Length > 0) {
                y += 20;
                lineas.Add("T 7 0 155 " + y + " " + part2.Trim());
            }
            // The total as returned by Num2let.ToCardinal is wrapped into up to three 35-character
            // lines, using the same last-space split.
            var linea1 = Num2let.ToCardinal(this.Recibo.TotalRecibo);
            part1 = linea1;
            part2 = "";
            var part3 = "";
            if (linea1.Length > 35) {
                var pos = linea1.Substring(0, 35).LastIndexOf(' ');
                part1 = linea1.Substring(0, pos);
                part2 = linea1.Substring(pos, linea1.Length - pos);
                linea1 = part2;
                if (linea1.Length > 35) {
                    pos = linea1.Substring(0, 35).LastIndexOf(' ');
                    part2 = linea1.Substring(0, pos);
                    part3 = linea1.Substring(pos, linea1.Length - pos);
                }
            }
            y += 30;
            lineas.Add("T 7 0 0 " + y + " El monto de:");
            lineas.Add("T 7 0 155 " + y + " " + part1.Trim());
            if (part2.Length > 0) {
                y += 20;
                lineas.Add("T 7 0 155 " + y + " " + part2.Trim());
            }
            if (part3.Length > 0) {
                y += 20;
                lineas.Add("T 7 0 155 " + y + " " + part3.Trim());
            }
            y += 30;
            lineas.Add("T 7 0 0 " + y + " En concepto:");
            lineas.Add("T 7 0 155 " + y + " Abono/cancelación de facturas y/o");
            y += 20;
            lineas.Add("T 7 0 155 " + y + " notas de débito que se detallan.");
            y += 45;
            lineas.Add("T 7 0 0 " + y + " Doc");
            lineas.Add("T 7 0 50 " + y + " Numero");
            lineas.Add("T 7 0 170 " + y + " A/C");
            lineas.Add("RIGHT 360");
            lineas.Add("T 7 0 0 " + y + " Monto");
            lineas.Add("RIGHT 480");
            lineas.Add("T 7 0 0 " + y + " Desc.");
            lineas.Add("RIGHT 575");
            lineas.Add("T 7 0 0 " + y + " Reten.");
            lineas.Add("LEFT");
            y += 30;
            lineas.Add("LINE 0 " + y + " 575 " + y + " 1");
            y += 10;
            // Column totals are summed while printing the rows, and only invoices add discounts
            // and retentions. Other deductions are counted with retentions.
            decimal totMtoRecibo = 0, totMtoDesc = 0, totMtoRet = 0;
            bool esAbono = false;
            if (Facturas.Count > 0) {
                for (int i = 0; i < Facturas.Count; i++) {
                    var fac = Facturas[i].Factura;
                    esAbono = esAbono || fac.EsAbono;
                    // The first row uses the current y and each later row moves down 30.
                    if (i > 0) {
                        y += 30;
                    }
                    lineas.Add("T 7 0 0 " + y + " FA");
                    lineas.Add("T 7 0 50 " + y + " " + fac.Numero);
                    lineas.Add("T 7 0 180 " + y + " " + (fac.EsAbono ? "A" : "C"));
                    lineas.Add("RIGHT 360");
                    lineas.Add("T 7 0 0 " + y + " " + fac.Monto.ToString("N2"));
                    totMtoRecibo += fac.Monto;
                    var montoDescs = fac.MontoDescEspecifico + fac.MontoDescOcasional + fac.MontoDescPromocion;
                    lineas.Add("RIGHT 480");
                    lineas.Add("T 7 0 0 " + y + " " + montoDescs.ToString("N2"));
                    totMtoDesc += montoDescs;
                    var montoRets = fac.MontoRetencion + fac.MontoOtrasDeducciones;
                    lineas.Add("RIGHT 575");
                    lineas.Add("T 7 0 0 " + y + " " + montoRets.ToString("N2"));
                    lineas.Add("LEFT");
                    totMtoRet += montoRets;
                }
            }
            if (NDs.Count > 0) {
                for (int i = 0; i < NDs.Count; i++) {
                    var nd = NDs[i].ND;
                    esAbono = esAbono || nd.EsAbono;
                    y += 30;
                    lineas.Add("T 7 0 0 " + y + " ND");
                    lineas.Add("T 7 0 50 " + y + " " + nd.Numero);
                    lineas.Add("T 7 0 180 " + y + " " + (nd.EsAbono ? "A" : "C"));
                    lineas.Add("RIGHT 360");
                    lineas.Add("T 7 0 0 " + y + " " + nd.MontoPagar.ToString("N2"));
                    totMtoRecibo += nd.MontoPagar;
                }
            }

            y += 30;
            lineas.Add("LINE 0 " + y + " 575 " + y + " 1");
            y += 10;
            lineas.Add("RIGHT 360");
            lineas.Add("T 7 0 0 " + y + " " + totMtoRecibo.ToString("N2"));
            lineas.Add("RIGHT 480");
            lineas.Add("T 7 0 0 " + y + " " + totMtoDesc.ToString("N2"));
            lineas.Add("RIGHT 575");
            lineas.Add("T 7 0 0 " + y + " " + totMtoRet.ToString("N2"));
            lineas.Add("LEFT");
            y += 55;
            lineas.Add("T 7 0 0 " + y + " F/Pago");
            lineas.Add("T 7 0 80 " + y + " Banco");
            lineas.Add("RIGHT 340");
            lineas.Add("T 7 0 0 " + y + " Monto");
            lineas.Add("LEFT");
            lineas.Add("T 7 0 360 " + y + " Fecha");
            lineas.Add("T 7 0 470 " + y + " Numero");
            y += 30;
            lineas.Add("LINE 0 " + y + " 575 " + y + " 1");
            y += 10;
            // The first exchange rate seen for each currency other than the national one, later
            // listed under the payment table.
            Dictionary<string, decimal> monedasForaneas = new Dictionary<string, decimal>();
            if (FPs.Count > 0) {
                for (int i = 0; i < FPs.Count; i++) {
                    var fp = FPs[i].FP;
                    if (i > 0) {
                        y += 30;
                    }
                    lineas.Add("T 7 0 0 " + y + " " + fp.CodFormaPago);
                    if (!string.IsNullOrWhiteSpace(fp.CodEntidad)) {
                        lineas.Add("T 7 0 80 " + y + " " + fp.CodEntidad);
                    }
                    var codMoneda = fp.CodMoneda;
                    if (!monedasForaneas.ContainsKey(codMoneda)) {
                        if (codMoneda != moneda) {
                            monedasForaneas.Add(codMoneda, fp.TasaCambio);
                        }
                    }
                    lineas.Add("RIGHT 340");
                    lineas.Add("T 7 0 0 " + y + " " + codMoneda + " " + fp.Monto.ToString("N2"));
                    lineas.Add("LEFT");
                    // Cash lines show only the form code, entity and amount; date and number are
                    // left out.
                    if (fp.CodFormaPago == "EFEC") {
                        continue;
                    }
                    if (fp.Fecha > 0) {
                        lineas.Add("T 7 0 360 " + y + " " + fp.Fecha.ToDate().ToString("dd/MM/yy"));
                    }
                    if (!string.IsNullOrWhiteSpace(fp.Numero)) {
                        lineas.Add("T 7 0 470 " + y + " " + fp.Numero);
                    }
                }
            }
            if (NCs.Count > 0) {
                for (int i = 0; i < NCs.Count; i++) {
                    var nc = NCs[i].NC;
                    y += 30;
                    lineas.Add("T 7 0 0 " + y + " NC");
                    lineas.Add("RIGHT 340");
                    lineas.Add("T 7 0 0 " + y + " " + moneda + " " + nc.Monto.ToString("N2"));
                    lineas.Add("LEFT");
                    var numNC = nc.Numero;
                    // A credit note without a number and with a positive reference prints REF
                    // followed by the reference.
                    if (string.IsNullOrWhiteSpace(numNC) && nc.ReferenciaNC > 0) {
                        numNC = "REF" + nc.ReferenciaNC;
                    }
                    lineas.Add("T 7 0 470 " + y + " " + numNC);
                }
            }
            y += 30;
            lineas.Add("LINE 0 " + y + " 575 " + y + " 1");
            y += 40;
            lineas.Add("T 7 0 0 " + y + " Resumen");
            y += 30;
            lineas.Add("LINE 0 " + y + " 575 " + y + " 1");
            y += 5;
            // Summary rows appear only for positive totals, so zero or negative totals are left
            // out.
            if (this.Recibo.TotalFacturas > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " +Total Facturas:");
                lineas.Add("RIGHT 400");
                lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalFacturas.ToString("N2"));
                y += 30;
            }
            if (this.Recibo.TotalND > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " +ND:");
                lineas.Add("RIGHT 400");
                lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalND.ToString("N2"));
                y += 30;
            }
            if (this.Recibo.TotalInteres > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " +Interés Moratorio:");
                lineas.Add("T 7 0 200 " + y + " " + this.Recibo.TotalInteres.ToString("N2"));
                y += 30;
            }
            if (this.Recibo.TotalNC > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " -NC:");
                lineas.Add("RIGHT 400");
                lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalNC.ToString("N2"));
                y += 30;
            }
            if (this.Recibo.TotalDesc > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " -Descuento:");
                lineas.Add("RIGHT 400");
                lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalDesc.ToString("N2"));
                y += 30;
            }
            if (this.Recibo.TotalRetenido > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " -Retención:");
                lineas.Add("RIGHT 400");
                lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalRetenido.ToString("N2"));
                y += 30;
            }
            if (this.Recibo.TotalOtrasDed > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " -Otros:");
                lineas.Add("RIGHT 400");
                lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalOtrasDed.ToString("N2"));
                y += 30;
            }
            if (this.Recibo.TotalImpuestoExonerado > 0) {
                lineas.Add("LEFT");
                lineas.Add("T 7 0 0 " + y + " -Impuesto Exento:");
                lineas.Add("RIGHT 400");
                lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalImpuestoExonerado.ToString("N2"));
                y += 30;
            }
            lineas.Add("LEFT");
            lineas.Add("LINE 0 " + y + " 575 " + y + " 1");
            y += 5;
            lineas.Add("T 7 0 0 " + y + " Neto a Pagar:");
            lineas.Add("RIGHT 400");
            lineas.Add("T 7 0 0 " + y + " " + this.Recibo.TotalRecibo.ToString("N2"));
            lineas.Add("LEFT");
            y += 40;
            // Pending balances are listed only when some invoice or debit note was paid in part.
            // Each balance is its total balance minus what this receipt pays.
            if (esAbono) {
                lineas.Add("T 7 0 0 " + y + " Saldo Pendiente de Documentos Abonados");
                y += 30;
                lineas.Add("LINE 0 " + y + " 576 " + y + " 1");
                y += 5;
                var facs = Facturas.Where(x => x.Factura.EsAbono).Select(x => x.Factura).ToList();
                if (facs.Count > 0) {
                    for (int i = 0; i < facs.Count; i++) {
                        var fac = facs[i];
                        lineas.Add("T 7 0 0 " + y + " FA");
                        lineas.Add("T 7 0 50 " + y + " " + fac.Numero);
                        lineas.Add("RIGHT 400");
                        lineas.Add("T 7 0 0 " + y + " " + (fac.SaldoTotal - fac.Monto).ToString("N2"));
                        lineas.Add("LEFT");
                        y += 30;
                    }
                }
                var nds = NDs.Where(x => x.ND.EsAbono).Select(x => x.ND).ToList();
                if (nds.Count > 0) {
                    for (int i = 0; i < nds.Count; i++) {
                        var nd = nds[i];
                        lineas.Add("T 7 0 0 " + y + " ND");
                        lineas.Add("T 7 0 50 " + y + " " + nd.Numero);
                        lineas.Add("RIGHT 400");
                        lineas.Add("T 7 0 0 " + y + " " + (nd.SaldoTotal - nd.MontoPagar).ToString("N2"));
                        lineas.Add("LEFT");
                        y += 30;
                    }
                }
                lineas.Add("LINE 0 " + y + " 575 " + y + " 1");
                y += 40;
            }
            if (monedasForaneas.Count > 0) {
                var joined = String.Join(",", monedasForaneas.Select(x => string.Format("{0} -> {1:N2}", x.Key, x.Value)).ToArray());
                joined = "Tasas de cambio: " + joined;
                lineas.Add("T 0 0 0 " + y + " " + joined);
                y += 20;
            }
            var notas = this.Recibo.Notas ?? "";
            part1 = notas;
            part2 = "";
            part3 = "";
            // Notes wrap at 60 characters into at most three lines, split at the last space as
            // above.
            if (notas.Length > 60) {
                var pos = notas.Substring(0, 60).LastIndexOf(' ');
                part1 = notas.Substring(0, pos);
                part2 = notas.Substring(pos, notas.Length - pos);
                notas = part2;
                if (notas.Length > 60) {
                    pos = notas.Substring(0, 60).LastIndexOf(' ');
                    part2 = notas.Substring(0, pos);
                    part3 = notas.Substring(pos, notas.Length - pos);
                }
            }
            if (part1.Length > 0) {
                lineas.Add("T 0 0 0 " + y + " Notas:");
                lineas.Add("T 0 0 80 " + y + " " + part1.Trim());
                if (part2.Length > 0) {
                    y += 20;
                    lineas.Add("T 0 0 80 " + y + " " + part2.Trim());
                }
                if (part3.Length > 0) {
                    y += 20;
                    lineas.Add("T 0 0 80 " + y + " " + part3.Trim());
                }
                y += 30;
            }
            lineas.Add("T 7 0 0 " + y + " Colector: " + AutenticacionBL.Usuario.Nombre);
            y += 40;
            lineas.Add("T 7 0 50 " + y + " Este recibo no requiere firma y sello");
            y += 30;
            lineas.Add("T 7 0 80 " + y + " ******Gracias por su pago******");
            if (reimpresion) {
                y += 30;
                lineas.Add("T 7 0 210 " + y + " Reimpresion");
            }
            lineas.Add("FORM");
            lineas.Add("PRINT");
            // The final y plus a margin becomes the label height in the header line built next.
            y += 60;
            var codigo = new List<string>();
            codigo.Add("! 0 200 200 " + y + " 1");
            codigo.Add("ENCODING UTF-8");
            codigo.Add("LABEL");
            codigo.Add("CONTRAST 0");
            codigo.Add("TONE 0");
            codigo.Add("SPEED 3");
            codigo.Add("PAGE-WIDTH 600");
            codigo.Add("BAR-SENSE");
            // The header lines come first, then the body, joined with CR LF.
            var cmd = String.Join("\r\n", codigo.ToArray());
            cmd += "\r\n" + String.Join("\r\n", lineas.ToArray());
            App.Printer.PrintZebra(cmd);
        }

        /// <summary>
        /// Builds the receipt as plain 48-column lines for App.Printer.PrintLines. Fixed-width
        /// columns are made by padding each value and cutting it with Substring, so longer values
        /// are truncated. Amounts use invariant-culture N2 formatting, for example 1234.5 prints as
        /// 1,234.50.
        /// </summary>
        private void ImprimirReciboRAW(bool reimpresion) {
            var lineas = new List<string>();
            var moneda = Globals.Params["MonedaNacional"].Valor;
            var conf = App.Printer;
            var _empresa = Globals.Params["MOB_NOMBRE_EMPRESA"].Valor.ToString();
            // Centers within 48 columns by padding to half the width plus half the text length.
            // Example: the 18-character title pads to 33, leaving 15 leading spaces.
            _empresa = _empresa.PadLeft(24 + _empresa.Length / 2, ' ');
            var _titulo = "Recibo de Colector";
            _titulo = _titulo.PadLeft(24 + _titulo.Length / 2, ' ');
            lineas.Add("");
            lineas.Add(_empresa);
            lineas.Add(_titulo);
            lineas.Add("------------------------------------------------");
            lineas.Add(string.Format("Fecha: {0:d}  |  Recibo: {1}", Fecha, Recibo.Referencia));
            lineas.Add(string.Format("Monto: {0}", Recibo.TotalRecibo.ToString("N2", System.Globalization.CultureInfo.InvariantCulture)));
            string cliente = Cliente.Cliente.NombreLegalCliente;

            var part1 = cliente;
            var part2 = "";
            var part3 = "";
            // Unlike the label layout, the client name may wrap onto a third line here.
            if (cliente.Length > 35) {
                var pos = cliente.Substring(0, 35).LastIndexOf(' ');
                part1 = cliente.Substring(0, pos);
                part2 = cliente.Substring(pos, cliente.Length - pos);
                cliente = part2;
                if (cliente.Length > 35) {
                    pos = cliente.Substring(0, 35).LastIndexOf(' ');
                    part2 = cliente.Substring(0, pos);
                    part3 = cliente.Substring(pos, cliente.Length - pos);
                }
            }
            lineas.Add("Recibimos de: " + part1.Trim());
            if (part2.Length > 0) {
                lineas.Add("              " + part2.Trim());
            }
            if (part3.Length > 0) {
                lineas.Add("              " + part3.Trim());
            }
            var linea1 = Num2let.ToCardinal(this.Recibo.TotalRecibo);
            part1 = linea1;
            part2 = "";
            part3 = "";
            if (linea1.Length > 35) {
                var pos = linea1.Substring(0, 35).LastIndexOf(' ');
                part1 = linea1.Substring(0, pos);
                part2 = linea1.Substring(pos, linea1.Length - pos);
                linea1 = part2;
                if (linea1.Length > 35) {
                    pos = linea1.Substring(0, 35).LastIndexOf(' ');
                    part2 = linea1.Substring(0, pos);
                    part3 = linea1.Substring(pos, linea1.Length - pos);
                }
            }
            lineas.Add("El monto de: " + part1.Trim());
            if (part2.Length > 0) {
                lineas.Add("             " + part2.Trim());
            }
            if (part3.Length > 0) {
                lineas.Add("             " + part3.Trim());
            }
            lineas.Add("En concepto: Abono/cancelación de facturas y/o");
            lineas.Add("             notas de débito que se detallan.");
            lineas.Add("");
            lineas.Add("------------------ DOCUMENTOS ------------------");
            lineas.Add("Doc Número    A/C      Monto     Desc.    Reten.");
            lineas.Add("------------------------------------------------");
            // Totals include invoice amounts and debit-note payments; discounts and retentions
            // come only from invoices.
            decimal totMtoRecibo = 0, totMtoDesc = 0, totMtoRet = 0;
            bool esAbono = false;
            if (Facturas.Count > 0) {
                for (int i = 0; i < Facturas.Count; i++) {
                    var fac = Facturas[i].Factura;

                    esAbono = esAbono || fac.EsAbono;
                    var montoDescs = fac.MontoDescEspecifico + fac.MontoDescOcasional + fac.MontoDescPromocion;
                    var montoRets = fac.MontoRetencion + fac.MontoOtrasDeducciones;
                    totMtoDesc += montoDescs;
                    totMtoRet += montoRets;
                    totMtoRecibo += fac.Monto;

                    part1 = "";
                    // Each invoice row has a 3-column type, a 9-column number, the A/C mark for
                    // partial or full payment, then 12-, 9- and 9-column amounts.
                    part1 += "FA".PadRight(3, ' ').Substring(0, 3) + " ";
                    part1 += fac.Numero.PadRight(9, ' ').Substring(0, 9) + " ";
                    part1 += (fac.EsAbono ? "A" : "C") + " ";
                    part1 += fac.Monto.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(12, ' ').Substring(0, 12) + " ";
                    part1 += montoDescs.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(9, ' ').Substring(0, 9) + " ";
                    part1 += montoRets.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(9, ' ').Substring(0, 9);
                    lineas.Add(part1);
                }
            }
            if (NDs.Count > 0) {
                for (int i = 0; i < NDs.Count; i++) {
                    var nd = NDs[i].ND;
                    esAbono = esAbono || nd.EsAbono;
                    totMtoRecibo += nd.MontoPagar;

                    part1 = "";
                    part1 += "ND".PadRight(3, ' ').Substring(0, 3) + " ";
                    part1 += nd.Numero.PadRight(9, ' ').Substring(0, 9) + " ";
                    part1 += (nd.EsAbono ? "A" : "C") + " ";
                    part1 += nd.MontoPagar.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(12, ' ').Substring(0, 12) + " ";
                    lineas.Add(part1);
                }
            }
            lineas.Add("------------------------------------------------");

            // Sixteen spaces push the totals under the Monto, Desc. and Reten. columns of the rows
            // above.
            part1 = "                ";
            part1 += totMtoRecibo.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(12, ' ').Substring(0, 12) + " ";
            part1 += totMtoDesc.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(9, ' ').Substring(0, 9) + " ";
            part1 += totMtoRet.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(9, ' ').Substring(0, 9);
            lineas.Add(part1);
            lineas.Add("");
            lineas.Add("---------------- FORMAS DE PAGO ----------------");
            lineas.Add("F/P  Banco               Monto Fecha    Número  ");
            lineas.Add("------------------------------------------------");
            Dictionary<string, decimal> monedasForaneas = new Dictionary<string, decimal>();
            if (FPs.Count > 0) {
                for (int i = 0; i < FPs.Count; i++) {
                    var fp = FPs[i].FP;
                    part1 = "";
                    part1 += fp.CodFormaPago.PadRight(4, ' ').Substring(0, 4) + " ";
                    var codEntidad = (fp.CodEntidad ?? " ").PadRight(9, ' ').Substring(0, 9);
                    part1 += codEntidad + " ";
                    // COR prints C$, USD prints $, and every other currency code prints EU.
                    var codMoneda = fp.CodMoneda == "COR" ? "C$ " :
                            (fp.CodMoneda == "USD" ? "$ " : "EU ");
                    // The rate list is keyed by the raw currency code, so it reads the same as the
                    // label layout.
                    if (!monedasForaneas.ContainsKey(fp.CodMoneda)) {
                        if (fp.CodMoneda != moneda) {
                            monedasForaneas.Add(fp.CodMoneda, fp.TasaCambio);
                        }
                    }
                    part1 += (codMoneda + fp.Monto.ToString("N2", System.Globalization.CultureInfo.InvariantCulture)).PadLeft(15, ' ').Substring(0, 15) + " ";
                    // Cash rows end after the amount.
                    if (fp.CodFormaPago == "EFEC") {
                        lineas.Add(part1);
                        continue;
                    }
                    if (fp.Fecha > 0) {
                        part1 += fp.Fecha.ToDate().ToString("dd/MM/yy").PadRight(8, ' ').Substring(0, 8) + " ";
                    }
                    if (!string.IsNullOrWhiteSpace(fp.Numero)) {
                        var numRef = fp.Numero.Trim();
                        // Payment numbers are trimmed and cut to 8 characters to fit the last
                        // column.
                        if (numRef.Length > 8) {
                            numRef = numRef.Substring(0, 8);
                        }
                        part1 += numRef.PadRight(8, ' ').Substring(0, 8);
                    }
                    lineas.Add(part1);
                }
            }
            if (NCs.Count > 0) {
                for (int i = 0; i < NCs.Count; i++) {
                    var nc = NCs[i].NC;
                    part1 = "";
                    // Credit notes fill the payment table with blank entity and date columns and
                    // always show C$ regardless of the national currency parameter.
                    part1 += "NC".PadRight(4, ' ').Substring(0, 4) + " ";
                    part1 += " ".PadRight(9, ' ').Substring(0, 9) + " ";
                    part1 += ("C$ " + nc.Monto.ToString("N2", System.Globalization.CultureInfo.InvariantCulture)).PadLeft(15, ' ').Substring(0, 15) + " ";
                    part1 += " ".PadRight(8, ' ').Substring(0, 8) + " ";
                    var numRef = nc.Numero ?? "";
                    // A credit note without a number and with a positive reference prints REF plus
                    // the reference instead.
                    if (string.IsNullOrWhiteSpace(numRef) && nc.ReferenciaNC > 0) {
                        numRef = "REF" + nc.ReferenciaNC;
                    }
                    if (numRef.Length > 8) {
                        numRef = numRef.Substring(0, 8);
                    }
                    part1 += numRef.PadRight(8, ' ').Substring(0, 8);
                    lineas.Add(part1);
                }
            }
            lineas.Add("------------------------------------------------");
            lineas.Add("");
            lineas.Add("------------------ RESUMEN ---------------------");
            // Each summary label is 20 characters wide followed by an 18-column right-aligned
            // amount, reaching 38 columns.
            if (this.Recibo.TotalFacturas > 0) {
                lineas.Add(string.Format("+Total Facturas:    {0}", this.Recibo.TotalFacturas.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            if (this.Recibo.TotalND > 0) {
                lineas.Add(string.Format("+ND:                {0}", this.Recibo.TotalND.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            if (this.Recibo.TotalInteres > 0) {
                lineas.Add(string.Format("+Interés Moratorio: {0}", this.Recibo.TotalInteres.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            if (this.Recibo.TotalNC > 0) {
                lineas.Add(string.Format("-NC:                {0}", this.Recibo.TotalNC.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            if (this.Recibo.TotalDesc > 0) {
                lineas.Add(string.Format("-Descuento:         {0}", this.Recibo.TotalDesc.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            if (this.Recibo.TotalRetenido > 0) {
                lineas.Add(string.Format("-Retención:         {0}", this.Recibo.TotalRetenido.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            if (this.Recibo.TotalOtrasDed > 0) {
                lineas.Add(string.Format("-Otros:             {0}", this.Recibo.TotalOtrasDed.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            if (this.Recibo.TotalImpuestoExonerado > 0) {
                lineas.Add(string.Format("-Impuesto Exento:   {0}", this.Recibo.TotalImpuestoExonerado.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            }
            lineas.Add("------------------------------------------------");
            lineas.Add(string.Format("Neto a Pagar:       {0}", this.Recibo.TotalRecibo.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ').Substring(0, 18)));
            lineas.Add("");
            if (esAbono) {
                lineas.Add("---- SALDO PENDIENTE DE DOCUMENTOS ABONADOS ----");
                lineas.Add("Tipo              Número                   Monto");
                lineas.Add("------------------------------------------------");
                var facs = Facturas.Where(x => x.Factura.EsAbono).Select(x => x.Factura).ToList();
                if (facs.Count > 0) {
                    for (int i = 0; i < facs.Count; i++) {
                        var fac = facs[i];
                        part1 = "Factura           ";
                        part1 += fac.Numero.PadRight(12, ' ').Substring(0, 12) + " ";
                        // The pending balance of a partial payment, for example 500 − 300 printed
                        // as 200.00.
                        part1 += (fac.SaldoTotal - fac.Monto).ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(17, ' ').Substring(0, 17);
                        lineas.Add(part1);
                    }
                }
                var nds = NDs.Where(x => x.ND.EsAbono).Select(x => x.ND).ToList();
                if (nds.Count > 0) {
                    for (int i = 0; i < nds.Count; i++) {
                        var nd = nds[i];
                        part1 = "ND                ";
                        part1 += nd.Numero.PadRight(12, ' ').Substring(0, 12) + " ";
                        part1 += (nd.SaldoTotal - nd.MontoPagar).ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(17, ' ').Substring(0, 17);
                        lineas.Add(part1);
                    }
                }
                lineas.Add("------------------------------------------------");
                lineas.Add("");
            }
            // Joined as "CODE -> rate" pairs separated by commas, using the current culture's
            // number format.
            if (monedasForaneas.Count > 0) {
                var joined = String.Join(",", monedasForaneas.Select(x => string.Format("{0} -> {1:N2}", x.Key, x.Value)).ToArray());
                joined = "Tasas de cambio: " + joined;
                lineas.Add(joined);
            }
            var notas = this.Recibo.Notas ?? "";
            part1 = notas;
            part2 = "";
            part3 = "";
            if (notas.Length > 60) {
                var pos = notas.Substring(0, 60).LastIndexOf(' ');
                part1 = notas.Substring(0, pos);
                part2 = notas.Substring(pos, notas.Length - pos);
                notas = part2;
                if (notas.Length > 60) {
                    pos = notas.Substring(0, 60).LastIndexOf(' ');
                    part2 = notas.Substring(0, pos);
                    part3 = notas.Substring(pos, notas.Length - pos);
                }
            }
            if (part1.Length > 0) {
                lineas.Add("Notas: " + part1.Trim());
                if (part2.Length > 0) {
                    lineas.Add("       " + part2.Trim());
                }
                if (part3.Length > 0) {
                    lineas.Add("       " + part3.Trim());
                }
            }
            lineas.Add("Colector: " + AutenticacionBL.Usuario.Nombre);
            lineas.Add("Este recibo no requiere firma y sello");
            var _footer = "*** Gracias por su pago ***";
            // The footer and the reprint marker use the same centering rule as the title.
            _footer = _footer.PadLeft(24 + _footer.Length / 2, ' ');
            lineas.Add(_footer);
            if (reimpresion) {
                lineas.Add(" ");
                var _reimp = "Reimpresión";
                _reimp = _reimp.PadLeft(24 + _reimp.Length / 2, ' ');
                lineas.Add(_reimp);
            }
            // Two nearly blank lines end the output.
            lineas.Add(". ");
            lineas.Add(". ");
            App.Printer.PrintLines(lineas);
        }
        #endregion
    }
}
