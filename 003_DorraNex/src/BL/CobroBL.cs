/*
 * Static helpers that read a client's invoices, debit notes and credit notes from the local
 * database through App.Db, refresh those tables from the App.Srv service, and compute the
 * per-invoice amounts of a receipt held in a ReciboVM. Document lists leave out documents already
 * sitting on collector receipts, found with raw SQL joins against the receipt tables.
 * CalcularDetFacturasRecibo drives the main calculation: it clears the specific discount,
 * optionally takes prompt-payment discounts from CalcularDescPP, lets CalcularDescuentoOcasional
 * set occasional and promotion amounts, derives tax, exemption, retention and net amount, writes
 * each line and has the receipt total and save itself. Both discount calculations read
 * HolguraDiasAplicarDescPP from Globals.Params and spread the receipt's credit notes over invoices
 * in proportion to their subtotals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;
using DorraNex.ViewModel;
using DorraNex.Utils;
using DorraNex.Service;
using DorraNex.Database;
using DorraNex.Sof;
using Ninject;

namespace DorraNex.BL
{
    /// <summary>
    /// Holds no state of its own; its members work against the shared App.Db connection, the
    /// Globals lookup tables and the App.Srv service.
    /// </summary>
    public class CobroBL
    {
        /// <summary>
        /// Returns every ClienteDTO row whose IdCliente matches; rows of one client differ by
        /// IdSucursal, the branch id that GetFacturaCliente and GetDescPPProveedor filter on. An
        /// unknown id gives an empty list.
        /// </summary>
        public static List<ClienteDTO> TraerSucursalesCliente(long clienteId)
        {
            return App.Db.Table<ClienteDTO>().Where(x => x.IdCliente == clienteId).ToList();
        }

        /// <summary>
        /// Charges the percentage once on the whole balance, not per day of delay: only when the
        /// due date plus the DiasDespuesVenceCalculaMora grace days is strictly before today.
        /// Example: rate 2, grace 5, due on the 1st, today the 7th: the 6th is before the 7th, so a
        /// balance of 1000 gives 20.00; on the 6th itself the result is 0.
        /// </summary>
        public static decimal GetInteresMoratorio(DateTime fechaVen, decimal saldo)
        {
            decimal porIntMoratorio = Convert.ToDecimal(Globals.Params["PorcInteresMoratorio"].Valor);
            // A zero rate returns before the grace-days parameter is read, so that parameter is
            // only needed when interest is configured.
            if (porIntMoratorio == 0)
            {
                return 0M;
            }
            
            int diasDespuesVencimiento = Convert.ToInt32(Globals.Params["DiasDespuesVenceCalculaMora"].Valor);
            DateTime fechaModifVen = fechaVen.AddDays(diasDespuesVencimiento);
            decimal resultado = 0;
            // Both sides are compared without time of day, since Now.Date drops it.
            if (fechaModifVen < DateTime.Now.Date)
            {
                resultado = saldo * porIntMoratorio / 100;
            }
            // Math.Round on decimal uses banker's rounding by default, so 12.345 becomes 12.34 and
            // 12.355 becomes 12.36.
            return Math.Round(resultado, 2);
        }

        /// <summary>
        /// The final filter uses only SucursalId; ClienteId only narrows the receipt lookup. Any
        /// invoice whose id appears on a matching receipt line is dropped, however much of it that
        /// line pays.
        /// </summary>
        public static List<FacturaDTO> TraerFacturasCliente(long ClienteId, long SucursalId, bool agregando)
        {
            var query = App.Db.Table<FacturaDTO>();
            var ids = TraerFacturasClienteEnRecibos(ClienteId, SucursalId, agregando);
            var idsRes = ids.Select(x => x.DocumentoId).ToList();
            var res = query.Where(x => x.SucursalId == SucursalId && idsRes.Contains(x.Id) == false).ToList();
            return res;
        }

        /// <summary>
        /// Joins receipt invoice lines to their receipt header by local receipt id, with a left
        /// join to FacturaDTO so a line whose invoice is no longer in the local table still comes
        /// back, with a null TipoFac. The aliases are what map the columns onto DocEnRecibo
        /// properties.
        /// </summary>
        public static List<DocEnRecibo> TraerFacturasClienteEnRecibos(long ClienteId, long SucursalId, bool agregando)
        {
            string sql = "select rf.ReciboIdLocal ReciboId, rcol.Numero NumRecibo, rcol.Referencia, rf.ObjFacturaID DocumentoId, rf.Monto, rf.Numero NumDocumento,  ";
            sql += "rf.Fecha, rf.FechaVence, rf.SaldoTotal Saldo, fac.Tipo TipoFac ";
            sql += " from SccReciboDetFactura rf inner join SccReciboColector rcol on rf.ReciboIdLocal = rcol.IdLocal ";
            sql += " left join FacturaDTO fac on rf.ObjFacturaID = fac.Id ";
            sql += "where rcol.objClienteID = ? and rcol.objSucursalID = ?";
            // With agregando false only REGISTRADO receipts count; with true PAGADO_OFFLINE
            // receipts count as well, so TraerFacturasCliente hides more invoices.
            if (agregando == false)
            {
                sql += " and (rcol.CodEstado = 'REGISTRADO')";
            }
            else
            {
                sql += " and (rcol.CodEstado = 'REGISTRADO' or rcol.CodEstado = 'PAGADO_OFFLINE')";
            }
            
            // The two placeholders are bound in order: client id first, then branch id, matching
            // the where clause.
            var res = App.Db.Query<DocEnRecibo>(sql, ClienteId, SucursalId);
            return res;
        }

        /// <summary>
        /// Unlike invoices and credit notes, a debit note with a positive Saldo stays in the list
        /// even when a receipt already holds it; only notes with Saldo zero or less that appear on
        /// some receipt are dropped. Receipt state is not checked.
        /// </summary>
        public static List<CCNotaDebitoDTO> TraerNDsCliente(long ClienteId, long SucursalId)
        {
            var query = App.Db.Table<CCNotaDebitoDTO>();
            var ids = TraerNDsClienteEnRecibos(ClienteId, SucursalId);
            var idsRes = ids.Select(x => x.DocumentoId).ToList();
            var res = query.Where(x => x.ClienteId == ClienteId && x.SucursalId == SucursalId && (x.Saldo > 0 || idsRes.Contains(x.Id) == false)).ToList();
            return res;
        }

        /// <summary>
        /// Returns debit-note lines from receipts of any state; MontoND is aliased to Monto so all
        /// three document kinds fill the same DocEnRecibo shape.
        /// </summary>
        public static List<DocEnRecibo> TraerNDsClienteEnRecibos(long ClienteId, long SucursalId)
        {
            string sql = "select rnd.ReciboIdLocal ReciboId, rcol.Numero NumRecibo, rcol.Referencia, rnd.ObjNotaDebitoID DocumentoId, rnd.MontoND Monto, rnd.Numero NumDocumento from SccReciboDetND rnd inner join SccReciboColector rcol on rnd.ReciboIdLocal = rcol.IdLocal ";
            sql += "where rcol.objClienteID = ? and rcol.objSucursalID = ?";
            var res = App.Db.Query<DocEnRecibo>(sql, ClienteId, SucursalId);
            return res;
        }

        /// <summary>
        /// Passes true, so credit notes held only by ANULADO receipts are offered again while notes
        /// on any other receipt are hidden.
        /// </summary>
        public static List<CCNotaCreditoDTO> TraerNCsCliente(long ClienteId, long SucursalId)
        {
            var query = App.Db.Table<CCNotaCreditoDTO>();
            var ids = TraerNCsClienteEnRecibos(ClienteId, SucursalId, true);
            var idsRes = ids.Select(x => x.DocumentoId).ToList();
            var res = query.Where(x => x.ClienteId == ClienteId && x.SucursalId == SucursalId && idsRes.Contains(x.Id) == false).ToList();
            return res;
        }

        /// <summary>
        /// This overload keeps lines from ANULADO receipts as well.
        /// </summary>
        public static List<DocEnRecibo> TraerNCsClienteEnRecibos(long ClienteId, long SucursalId)
        {
            return TraerNCsClienteEnRecibos(ClienteId, SucursalId, false);
        }

        public static List<DocEnRecibo> TraerNCsClienteEnRecibos(long ClienteId, long SucursalId, bool excluirAnulados)
        {
            string sql = "select rnc.ReciboIdLocal ReciboId, rcol.Numero NumRecibo, rcol.Referencia, rnc.ObjNotaCreditoID DocumentoId, rnc.Monto, rnc.Numero NumDocumento from SccReciboDetNC rnc inner join SccReciboColector rcol on rnc.ReciboIdLocal = rcol.IdLocal ";
            sql += "where rcol.objClienteID = ? and rcol.objSucursalID = ?";
            if (excluirAnulados)
            {
                sql += " and rcol.CodEstado <> 'ANULADO'";
            }
            var res = App.Db.Query<DocEnRecibo>(sql, ClienteId, SucursalId);
            return res;
        }

        /// <summary>
        /// Opens its own transaction; callers already inside one use the two-argument overload with
        /// false.
        /// </summary>
        public static async Task<bool> SincronizarCliente(long idSucursal)
        {
            return await CobroBL.SincronizarCliente(idSucursal, true);
        }

        /// <summary>
        /// All five remote calls run one after another before the database is touched; the first
        /// response with Ok false throws BusinessException with its message and leaves local data
        /// as it was. Then each table's rows for the branch are deleted and replaced with the lists
        /// received.
        /// </summary>
        public static async Task<bool> SincronizarCliente(long idSucursal, bool iniciarTran)
        {
            var rf = await App.Srv.GetFacturasConSaldo(idSucursal);
            if (rf.Ok == false)
            {
                throw new BusinessException(rf.Message);
            }
            var rnd = await App.Srv.GetNotasDebitoClientes(idSucursal);
            if (rnd.Ok == false)
            {
                throw new BusinessException(rnd.Message);
            }
            var rnc = await App.Srv.GetNotasCreditoClientes(idSucursal);
            if (rnc.Ok == false)
            {
                throw new BusinessException(rnc.Message);
            }

            var rmpv = await App.Srv.GetFacturaMontosProveedor(idSucursal);
            if (rmpv.Ok == false)
            {
                throw new BusinessException(rmpv.Message);
            }

            var rfpc = await App.Srv.GetFacturaPromocionesCobro(idSucursal);
            if (rfpc.Ok == false)
            {
                throw new BusinessException(rfpc.Message);
            }

            // With iniciarTran false nothing here begins, commits or rolls back, so the whole
            // replace is only atomic inside the caller's own transaction.
            if (iniciarTran == true)
            {
                App.Db.BeginTransaction();
            }
            try
            {
                // Facturas
                App.Db.Execute("delete from FacturaDTO where SucursalId = ?", idSucursal);
                // The invoice delete above is scoped to the branch, so rows of other branches
                // survive a sync.
                App.Db.InsertAll(rf.Lista, true);

                // Notas debito
                App.Db.Execute("delete from CCNotaDebitoDTO where SucursalId = ?", idSucursal);
                App.Db.InsertAll(rnd.Lista, true);

                // NC
                App.Db.Execute("delete from CCNotaCreditoDTO where SucursalId = ?", idSucursal);
                App.Db.InsertAll(rnc.Lista, true);

                // Monto proveedo por factura
                App.Db.Execute("delete from FacturaMontoProveedorDTO where FacturaId in (select Id from FacturaDTO where SucursalId = ?)", idSucursal);
                // The delete just above finds invoice ids through FacturaDTO, which was refilled
                // from rf a few lines earlier, so it targets the invoices just received; it
                // depends on staying after that insert.
                App.Db.InsertAll(rmpv.Lista, true);

                // Promociones de cobro por factura
                App.Db.Execute("delete from FacturaPromocionCobroDTO where FacturaId in (select Id from FacturaDTO where SucursalId = ?)", idSucursal);
                App.Db.InsertAll(rfpc.Lista, true);

                if (iniciarTran == true)
                {
                    App.Db.Commit();
                }
            }
            catch (Exception)
            {
                if (iniciarTran == true)
                {
                    App.Db.Rollback();
                }
                // Rollback happens only when this method opened the transaction; the exception is
                // rethrown with its original stack either way.
                throw;
            }
            // Success is always reported as true; failures surface only as exceptions.
            return true;
        }

        /// <summary>
        /// Adds up MontoNacional of each payment form, the amount in national currency; with no
        /// forms the result is 0, as Sum would also give.
        /// </summary>
        public static decimal GetTotalPagoRecibo(ReciboVM rcol)
        {
            if (rcol.FPs.Count == 0)
            {
                return 0;
            }
            return rcol.FPs.Sum(x => x.FP.MontoNacional);
        }

        /// <summary>
        /// The key is the currency code, a hyphen and DateHelper.ToInt of today's date, so only a
        /// rate loaded for today is found; without one the method returns 0 rather than an older
        /// rate, and callers see 0 as no rate.
        /// </summary>
        public static decimal GetTasaCambioHoy(string codMoneda)
        {
            string key = codMoneda + "-" + DateHelper.ToInt(DateTime.Now.Date).ToString();
            if (Globals.TasasCambio.ContainsKey(key) == false)
            {
                return 0;
            }
            return Globals.TasasCambio[key].Tasa;
        }

        /// <summary>
        /// Recomputes MontoNeto from deductions already stored on each line without recalculating
        /// any discount, then writes each line. Example: Monto 1000, specific 20, occasional 10,
        /// retention 15, exempt tax 5, the rest 0, gives 950.
        /// </summary>
        public static void ActualizaMtoNetoFacturasrecibo(ReciboVM rcol)
        {
            for (var i =0; i < rcol.Facturas.Count; i++)
            {
                var rdf = rcol.Facturas[i];

                rdf.Factura.MontoNeto =
                        rdf.Factura.Monto - rdf.Factura.MontoInteres - rdf.Factura.MontoDescEspecifico -
                        rdf.Factura.MontoDescOcasional - rdf.Factura.MontoDescPromocion - rdf.Factura.MontoRetencion -
                        rdf.Factura.MontoOtrasDeducciones - rdf.Factura.MontoImpuestoExento;
                App.Db.Update(rdf.Factura);
            }
        }

        /// <summary>
        /// blnCalcDesc false leaves the specific discount at the zero set below, because it is
        /// cleared first. The occasional and promotion step always runs, and tax, exemption,
        /// retention and net are derived from the values it leaves.
        /// </summary>
        public static void CalcularDetFacturasRecibo(ReciboVM rcol, bool blnCalcDesc)
        {
            // Primero limpio los valores calculados de descuento especifico en la facturas
            if (rcol.Facturas.Count == 0)
            {
                // An empty receipt returns without recalculating totals or saving.
                return;
            }

            for (var i = 0; i < rcol.Facturas.Count; i++)
            {
                // Clearing first makes invoices absent from the prompt-payment result end with
                // zero instead of an older value.
                rcol.Facturas[i].Factura.MontoDescEspecificoCalc = 0.0M;
                rcol.Facturas[i].Factura.MontoDescEspecifico = 0.0M;
            }

            // Calcular desc Proveedores pronto pago
            if (blnCalcDesc)
            {
                var dr = CobroBL.CalcularDescPP(rcol);
                var h = new Dictionary<long, decimal>();
                for (var i = 0; i < dr.DetalleFacturas.Count; i++)
                {
                    var f = dr.DetalleFacturas[i];
                    // Dictionary.Add throws on a repeated key, so this relies on CalcularDescPP
                    // listing each invoice id at most once; two receipt lines for the same invoice
                    // would both be listed and make it throw.
                    h.Add(f.IdFactura, f.MontoDescPP);
                }

                for (var i = 0; i < rcol.Facturas.Count; i++)
                {
                    var rdf = rcol.Facturas[i];
                    // Abono lines, lines past the prompt-payment window and lines not found for
                    // the client are absent from the result and keep zero.
                    if (h.ContainsKey(rdf.Factura.ObjFacturaID))
                    {
                        rdf.Factura.MontoDescEspecificoCalc = h[rdf.Factura.ObjFacturaID];
                        rdf.Factura.MontoDescEspecifico = rdf.Factura.MontoDescEspecificoCalc;
                    }
                }
            }

            // Called for its writes to each line's MontoDescOcasional, MontoDescPromocion and
            // PorcDescPromo, which feed MontoNeto below.
            var dres = CobroBL.CalcularDescuentoOcasional(rcol);
            for (var i = 0; i < rcol.Facturas.Count; i++)
            {
                var rdf = rcol.Facturas[i];
                // Impuesto
                if (rdf.Factura.EsAbono)
                {
                    rdf.Factura.MontoDescEspecifico = 0.0M;
                }
                // Tax is taken in proportion to the amount paid: Monto 500 of a Totalfactura 1000
                // with Impuesto 150 gives 75. A zero Totalfactura throws DivideByZeroException.
                rdf.Factura.MontoImpuesto = (rdf.Factura.Monto * rdf.Factura.Impuesto) / rdf.Factura.Totalfactura;

                // Exentos
                rdf.Factura.MontoImpuestoExento = 0.0M;
                if (rdf.Factura.EsAbono == false && rcol.Recibo.Exento == true)
                {
                    // On an exempt receipt the full invoice tax, not the proportional
                    // MontoImpuesto, is deducted, and only on lines that are not abonos.
                    rdf.Factura.MontoImpuestoExento = rdf.Factura.Impuesto;
                }

                // Retencion
                rdf.Factura.MontoRetencion = rdf.Factura.MontoRetencionDGI + rdf.Factura.MontoRetencionIMI;

                rdf.Factura.MontoNeto =
                        rdf.Factura.Monto - rdf.Factura.MontoInteres - rdf.Factura.MontoDescEspecifico -
                        rdf.Factura.MontoDescOcasional - rdf.Factura.MontoDescPromocion - rdf.Factura.MontoRetencion -
                        rdf.Factura.MontoOtrasDeducciones - rdf.Factura.MontoImpuestoExento;

                App.Db.Update(rdf.Factura);
            }

            // Todas las facturas ya tienen todos los valores calculados, ahora guardo
            for (var i = 0; i < rcol.Facturas.Count; i++)
            {
                var rdf = rcol.Facturas[i];
                App.Db.Update(rdf.Factura);
            }
            // Totals run only after every line holds its new values, then the receipt saves
            // itself.
            rcol.CalcularTotales();
            rcol.SalvarRecibo();
        }

        /// <summary>
        /// Caps the requested percentage by the highest prompt-payment percentage this client has
        /// with any provider on the invoice. With no provider rows, or all percentages zero, any
        /// value passes. Example: providers at 3 and 5; asking 6 throws naming the provider at 5,
        /// asking 5 passes.
        /// </summary>
        public static void ValidarDescOca(ReciboVM reciboActual, ReciboFacturaVM reciboFac, decimal prcDescOca)
        {
            // Valido el maximo de desc ocasional que se puede dar: Es el mayor descuento pronto pago de los proveedores que esten en la factura
            List<FacturaMontoProveedorDTO> facProvs =
                App.Db.Table<FacturaMontoProveedorDTO>().Where(x => x.FacturaId == reciboFac.Factura.ObjFacturaID).ToList();
            if (facProvs.Count == 0)
            {
                return;
            }

            decimal prcMaxDescOca = 0;
            string codProvMax = null;
            foreach(var fv in facProvs)
            {
                decimal prcDescPP = CobroBL.GetDescPPProveedor(reciboActual.Cliente.Cliente, fv.ObjProveedorID);
                // Strict greater-than keeps the first provider when two share the top percentage.
                if (prcDescPP > prcMaxDescOca)
                {
                    prcMaxDescOca = prcDescPP;
                    codProvMax = fv.CodProveedor;
                }
            }

            if (prcMaxDescOca > 0 && prcDescOca > prcMaxDescOca)
            {
                // InvariantCulture with N2 prints percentages like 5.00 whatever the device
                // culture.
                throw new BusinessException("No es posible dar un descuento ocasional de " +
                    prcDescOca.ToString("N2", CultureInfo.InvariantCulture) + "% ya que es mayor que el descuento pronto pago dado " +
                    "por el proveedor '" + codProvMax + "' que es de " +
                    prcMaxDescOca.ToString("N2", CultureInfo.InvariantCulture) + "%.");
            }

        }

        /// <summary>
        /// Builds per-invoice and per-provider prompt-payment discounts and returns them without
        /// changing the receipt. Invoices not found for the client, or marked abono, are skipped;
        /// the rest sum into the total to cancel, and those still inside the window and allowed by
        /// PuedeAplicarDescPP sum into the total to apply. The receipt's credit-note share is taken
        /// off that total before the discount is spread.
        /// </summary>
        public static CalcDescPPOutput CalcularDescPP(ReciboVM rcol)
        {
            CalcDescPPOutput dr = new CalcDescPPOutput();

            // Pago todas las facturas?
            if (rcol.Facturas.Count == 0)
            {
                return dr;
            }
            DateTime ahora = DateTime.Now.Date;
            foreach (var facRCol in rcol.Facturas)
            {
                // An invoice missing from the client's local table is skipped entirely and counts
                // in neither total.
                FacturaDTO fac = CobroBL.GetFacturaCliente(rcol.Cliente.Cliente, facRCol.Factura.ObjFacturaID);
                if (fac == null)
                {
                    continue;
                }
                if (facRCol.Factura.EsAbono == true)
                {
                    continue;
                }
                // Por defecto toda factura se incluye en el sumario para poder calcular los non cual si es posible el desc pp
                dr.MtoTotalFacturasCancelar += facRCol.Factura.SubTotal;

                // El desc pp se aplica si la factura que cancela entra en la holgura de dias para aplicar el desc pp
                int diasHolguraDescPP = Convert.ToInt32(Globals.Params["HolguraDiasAplicarDescPP"].Valor);
                // Eligible while FechaAplicaDescPP plus the grace days is today or later: date on
                // the 10th with grace 2 is still eligible on the 12th, not on the 13th.
                DateTime fechaMaxDadoPP = DateHelper.ToDate(facRCol.Factura.FechaAplicaDescPP);
                fechaMaxDadoPP = fechaMaxDadoPP.AddDays(diasHolguraDescPP);
                if (fechaMaxDadoPP >= ahora && fac.PuedeAplicarDescPP)
                {
                    dr.MtoTotalFacturasAplicar += facRCol.Factura.SubTotal;
                    var df = new DescFactura()
                    {
                        IdFactura = facRCol.Factura.ObjFacturaID,
                        NumFactura = facRCol.Factura.Numero,
                        MontoFact = facRCol.Factura.SubTotal,
                    };
                    List<FacturaMontoProveedorDTO> facProvs =
                        App.Db.Table<FacturaMontoProveedorDTO>().Where(x => x.FacturaId == facRCol.Factura.ObjFacturaID).ToList();
                    if (facProvs.Count > 0)
                    {

                        // Calculo porcentaje de cada proveedor
                        decimal sumPorcProv = 0;
                        for (var i = 0; i < facProvs.Count; i++)
                        {
                            FacturaMontoProveedorDTO fv = facProvs[i];
                            var dp = new DescProveedor()
                            {
                                IdFactura = facRCol.Factura.ObjFacturaID,
                                IdProveedor = fv.ObjProveedorID,
                                CodProveedor = fv.CodProveedor,
                                MontoFactProv = fv.Monto,
                            };

                            // Each provider's share of the invoice subtotal, rounded to 2; the
                            // last provider gets 100 minus the rest so shares add to exactly 100.
                            // Example: three providers of 100 on a subtotal of 300 give 33.33,
                            // 33.33 and 33.34.
                            decimal porcFact = Math.Round(((fv.Monto / facRCol.Factura.SubTotal) * 100.0M), 2);
                            decimal porcFactCalculado = porcFact;
                            if (i == facProvs.Count - 1)
                            {
                                porcFactCalculado = 100.0M - sumPorcProv;
                            }
                            else
                            {
                                sumPorcProv += porcFact;
                            }
                            dp.PorcMtoFact = porcFactCalculado;

                            // Obtengo desc pp proveedor
                            dp.PorcDescPP = CobroBL.GetDescPPProveedor(rcol.Cliente.Cliente, fv.ObjProveedorID);
                            df.DescuentosProveedor.Add(dp);
                        }
                    }
                    // An eligible invoice without provider rows is still listed; it has no
                    // provider entries, so its summed discount is zero.
                    dr.DetalleFacturas.Add(df);
                }
            }

            // Calculo la proporcion que el desc pp va a representar sobre cada factura dependiendo de su porc. de monto
            // Esto despues se tiene que dividir en la proporcion de cada proveedor en la factura
            if (dr.MtoTotalFacturasAplicar > 0)
            {
                var totalNCRC = CobroBL.GetTotalNC_RCol(rcol);
                // Only the eligible invoices' share of the receipt's credit notes lowers the base.
                // Example: credit notes 100, eligible 1000 of 1250 to cancel, gives 80.00, so the
                // base set below is 920.
                dr.TotalNCAplicar = Math.Round(totalNCRC * (dr.MtoTotalFacturasAplicar / dr.MtoTotalFacturasCancelar), 2);

                decimal sumPorcProv = 0;
                for (var i = 0; i < dr.DetalleFacturas.Count; i++)
                {
                    DescFactura df = dr.DetalleFacturas[i];
                    // Same remainder rule across invoices: invoices of 600 and 400 in an eligible
                    // 1000 give 60 and, as the last, 40.
                    decimal porcCal = Math.Round(((df.MontoFact / dr.MtoTotalFacturasAplicar) * 100.0M), 2);
                    decimal porcCalFactCalculado = porcCal;
                    if (i == dr.DetalleFacturas.Count - 1)
                    {
                        porcCalFactCalculado = 100.0M - sumPorcProv;
                    }
                    else
                    {
                        sumPorcProv += porcCal;
                    }
                    df.PorcMtoTotal = porcCalFactCalculado;
                }

                // Calculo el monto neto que se debe aplicar del desc pp
                dr.MontoAplicarDescPP = dr.MtoTotalFacturasAplicar - dr.TotalNCAplicar;

                // calculo PORC_DESCPPPROV
                for (var i = 0; i < dr.DetalleFacturas.Count; i++)
                {
                    var rdf = dr.DetalleFacturas[i];
                    var dp = rdf.DescuentosProveedor;
                    for (var j = 0; j < dp.Count; j++)
                    {
                        var rprov = dp[j];
                        // porcPP is the provider's share of the whole eligible total: its amount
                        // weighted by the invoice's PorcMtoTotal over the invoice subtotal.
                        // Example: provider 300 on an invoice of 600 that is 60 percent of the
                        // total gives 300 * 0.6 / 600 * 100 = 30.
                        decimal porcPP = Math.Round((((((rprov.MontoFactProv * (rdf.PorcMtoTotal / 100.0M))
                            / rdf.MontoFact) * 100.0M))), 2);
                        // Continuing the example with base 920 and a provider rate of 5: 920 *
                        // 0.30 * 0.05 = 13.80.
                        decimal mtoDescPPProv = Math.Round(dr.MontoAplicarDescPP * (porcPP / 100.0M) * (rprov.PorcDescPP / 100.0M), 2);
                        // The provider's slice of the base before its rate, 276.00 in the example.
                        rprov.MtoAplicable = Math.Round((dr.MontoAplicarDescPP * (porcPP / 100.0M)), 2);
                        rprov.MontoDescPPProv = mtoDescPPProv;
                    }
                }

                // Sumarizo el MontoDescPP a la factura de los prov
                for (var i = 0; i < dr.DetalleFacturas.Count; i++)
                {
                    var rdf = dr.DetalleFacturas[i];
                    var dp = rdf.DescuentosProveedor;
                    decimal totDescPP = 0;
                    for (var j = 0; j < dp.Count; j++)
                    {
                        var rprov = dp[j];
                        totDescPP += rprov.MontoDescPPProv;
                    }
                    // The invoice discount sums provider amounts already rounded, so it can differ
                    // by cents from rounding one total.
                    rdf.MontoDescPP = totDescPP;
                }
            }
            
            return dr;
        }

        /// <summary>
        /// Makes two passes over the receipt lines. The first chooses at most one collection
        /// promotion per line and splits subtotals into those still inside the prompt-payment
        /// window and those past it. The second spreads the receipt's credit notes over each group
        /// by its share of all subtotals and sets each line's occasional and percentage-promotion
        /// amounts from its own group's net. Abono lines are left out of both and get their
        /// promotion fields zeroed.
        /// </summary>
        public static CalcDescOcaOutput CalcularDescuentoOcasional(ReciboVM rcol)
        {
            var dr = new CalcDescOcaOutput();
            
            if (rcol.Facturas.Count == 0)
            {
                return dr;
            }
            decimal mtoFac = 0;
            decimal mtoVen = 0;
            decimal mtoVige = 0;
            decimal mtoNCs = 0;
            decimal mtoProND = 0;
            decimal mtoProNCVen = 0;
            // Only the date part is used in the window comparisons.
            DateTime ahora = DateTime.Now;
            DateTime ahoraStr = ahora.Date;
            int diasHolguraDescPP = Convert.ToInt32(Globals.Params["HolguraDiasAplicarDescPP"].Valor);
            foreach (var facRCol in rcol.Facturas)
            {
                if (facRCol.Factura.EsAbono == true)
                {
                    facRCol.Factura.PorcDescPromo = 0.0M;
                    facRCol.Factura.MontoDescPromocion = 0.0M;
                    continue;
                }

                DateTime fechaMaxDadoPP = DateHelper.ToDate(facRCol.Factura.FechaAplicaDescPP);
                fechaMaxDadoPP = fechaMaxDadoPP.AddDays(diasHolguraDescPP);
                bool mismoDia = false;
                bool esAplDesc = facRCol.Factura.PorcDescOcasional > 0;

                // An invoice missing from the client's local table gets no promotion, but its
                // subtotal still counts in the totals, unlike in CalcularDescPP.
                var fac = CobroBL.GetFacturaCliente(rcol.Cliente.Cliente, facRCol.Factura.ObjFacturaID);
                if (fac != null)
                {
                    var promos = App.Db.Table<FacturaPromocionCobroDTO>().Where(x => x.FacturaId == fac.Id).ToList();
                    if (promos.Count > 0)
                    {
                        // Promotions are tried in table order and the first that applies wins
                        // through break; if none applies, PorcDescPromo and MontoDescPromocion
                        // keep whatever the line already held.
                        foreach (var p in promos)
                        {
                            // Decidir cual promo aplica y si aplica

                            // Si es en la factura, aplica
                            mismoDia = (p.FacturasAplicacion == "T");

                            // Si es en la Venta y la venta fue ayer o fecha<hoy, aplica
                            if (mismoDia == false)
                            {
                                // The V and C codes are told apart by the same past-window test
                                // used for the group split below.
                                mismoDia = (fechaMaxDadoPP < ahoraStr && p.FacturasAplicacion == "V");
                            }

                            // Si es en la Venta y la venta fue en el mismo día, aplica
                            if (mismoDia == false)
                            {
                                mismoDia = (fechaMaxDadoPP >= ahoraStr && p.FacturasAplicacion == "C");
                            }

                            // Si aplica, pongo el descuento a la factura
                            if (mismoDia == true)
                            {
                                // Both fields are cleared before one is set, so a line ends with
                                // either a percentage (TipoDescuento P) or a fixed amount, not
                                // both.
                                facRCol.Factura.PorcDescPromo = 0.0M;
                                facRCol.Factura.MontoDescPromocion = 0.0M;
                                if (p.TipoDescuento == "P")
                                {
                                    facRCol.Factura.PorcDescPromo = p.Descuento;
                                    break;
                                }
                                else
                                {
                                    facRCol.Factura.MontoDescPromocion = p.Descuento;
                                    break;
                                }
                            }
                        }
                        
                    }
                }


                decimal mtoBaseSub = facRCol.Factura.SubTotal;
                mtoFac += mtoBaseSub;

                // Same window test as CalcularDescPP: still inside the window counts as vigente.
                if (fechaMaxDadoPP >= ahoraStr)
                {
                    mtoVige += mtoBaseSub;
                }
                else
                {
                    mtoVen += mtoBaseSub;
                }
            }

            if (mtoFac > 0)
            {
                mtoNCs = CobroBL.GetTotalNC_RCol(rcol);
                // Credit notes are split by group share: notes 100 with 600 inside the window and
                // 400 past it give 60.00 and 40.00, leaving nets of 540 and 360.
                mtoProND = Math.Round(mtoNCs * (mtoVige / mtoFac), 2);
                mtoProNCVen = Math.Round(mtoNCs * (mtoVen/ mtoFac), 2);
                var totalMtoNeto = mtoVige - mtoProND;
                var totalMtoNetoVen = mtoVen - mtoProNCVen;
                foreach (var facRCol in rcol.Facturas)
                {
                    decimal mtoOca = 0.0M;
                    decimal mtoProm = 0.0M;
                    if (facRCol.Factura.EsAbono == true)
                    {
                        facRCol.Factura.PorcDescPromo = 0.0M;
                        facRCol.Factura.MontoDescPromocion = 0.0M;
                        continue;
                    }

                    DateTime fechaMaxDadoPP = DateHelper.ToDate(facRCol.Factura.FechaAplicaDescPP);
                    fechaMaxDadoPP = fechaMaxDadoPP.AddDays(diasHolguraDescPP);
                    // Here the flag is true when the line is past its window and picks that
                    // group's totals.
                    bool mismoDia = fechaMaxDadoPP < ahoraStr;
                    decimal totalMonto = mismoDia == true ? mtoVen : mtoVige;
                    decimal totalMontoConNCIncl = mismoDia == true ? totalMtoNetoVen : totalMtoNeto;

                    decimal facSubTot = facRCol.Factura.SubTotal;
                    if (facRCol.Factura.PorcDescOcasional > 0)
                    {
                        // Line share of its group times the group net times the percentage:
                        // subtotal 300 in a group of 600 with net 540 at 5 percent gives 0.5 * 540
                        // * 0.05 = 13.50.
                        mtoOca = Math.Round((facSubTot / totalMonto) * (totalMontoConNCIncl * (facRCol.Factura.PorcDescOcasional / 100.0M)), 2);
                    }
                    // A fixed-amount promotion passes through unchanged; a percentage promotion
                    // replaces it using the same proportional formula.
                    mtoProm = facRCol.Factura.MontoDescPromocion;
                    if (facRCol.Factura.PorcDescPromo > 0)
                    {
                        mtoProm = Math.Round((facSubTot / totalMonto) * (totalMontoConNCIncl * (facRCol.Factura.PorcDescPromo / 100.0M)), 2);
                    }

                    // Written every pass, so a line with PorcDescOcasional 0 ends with
                    // MontoDescOcasional 0.
                    facRCol.Factura.MontoDescOcasional = mtoOca;
                    facRCol.Factura.MontoDescPromocion = mtoProm;
                }
            }

            dr.MtoFacturasVencidas = mtoVen;
            dr.MtoNcProporcionalVencidas = mtoProNCVen;
            dr.MtoFacturasVencidas = mtoVen;
            dr.MtoFacturasVigentes = mtoVige;
            dr.MtoTotalFacturas = mtoFac;
            dr.MtoTotalNC = mtoNCs;
            dr.MtoNcProporcionalVigente = mtoProND;
            return dr;
        }

        /// <summary>
        /// Matches client, branch and invoice id together, so an invoice of another branch of the
        /// same client gives null.
        /// </summary>
        private static FacturaDTO GetFacturaCliente(ClienteDTO cliente, long idFactura)
        {
            return App.Db.Table<FacturaDTO>().FirstOrDefault(x => x.ClienteId == cliente.IdCliente && x.SucursalId == cliente.IdSucursal && x.Id == idFactura);
        }

        /// <summary>
        /// Sum of Monto over the receipt's credit-note lines; 0 when there are none.
        /// </summary>
        private static decimal GetTotalNC_RCol(ReciboVM rcol)
        {
            return rcol.NCs.Sum(x => x.NC.Monto);
        }

        /// <summary>
        /// A row matched by branch and provider wins; only when none exists is a row matched by
        /// client and provider used, and with neither the rate is 0. The first query does not
        /// filter by client.
        /// </summary>
        private static decimal GetDescPPProveedor(ClienteDTO cliente, long idProveedor)
        {
            var desc = App.Db.Table<ClienteDescuentoProveedorDTO>().FirstOrDefault(x => x.SucursalId == cliente.IdSucursal && x.ObjProveedorID == idProveedor);
            if (desc == null)
            {
                desc = App.Db.Table<ClienteDescuentoProveedorDTO>().FirstOrDefault(x => x.ClienteId == cliente.IdCliente && x.ObjProveedorID == idProveedor);
            }
            if (desc == null)
            {
                return 0.0M;
            }
            return desc.PrcDescuento;
        }

        /// <summary>
        /// Gathers this client's and branch's documents that sit on receipts other than
        /// rocActualId. Invoices come from REGISTRADO and PAGADO_OFFLINE receipts, while debit and
        /// credit notes come from receipts in any state, ANULADO included.
        /// </summary>
        public static List<DocEnRecibo> TraerDocsEnOtrosRocs(long ClienteId, long SucursalId, long rocActualId)
        {
            var facRocs = TraerFacturasClienteEnRecibos(ClienteId, SucursalId, true);
            var ndRocs = TraerNDsClienteEnRecibos(ClienteId, SucursalId);
            var ncRocs = TraerNCsClienteEnRecibos(ClienteId, SucursalId);
            var res = new List<DocEnRecibo>();
            res.AddRange(facRocs.Where(x => x.ReciboId != rocActualId));
            // Labels follow each AddRange: this ForEach marks everything present as Factura, and
            // the later passes fill only items whose TipoDoc is still empty, so moving these lines
            // changes the labels.
            res.ForEach(x => x.TipoDoc = "Factura");
            res.AddRange(ndRocs.Where(x => x.ReciboId != rocActualId));
            res.Where(x => string.IsNullOrEmpty(x.TipoDoc) == true).ToList().ForEach(x => x.TipoDoc = "ND");
            res.AddRange(ncRocs.Where(x => x.ReciboId != rocActualId));
            res.Where(x => string.IsNullOrEmpty(x.TipoDoc) == true).ToList().ForEach(x => x.TipoDoc = "NC");
            return res;
        }

        /// <summary>
        /// Packs the AutenticacionBL credentials with the header and four detail lists, each
        /// encoded by the container's ISof, and posts them through App.Srv.
        /// </summary>
        public static async Task<GenericListCallResult<RespuestaEnviarReciboDTO>> EnviarRecibo(ReciboVM rcol)
        {
            var s = App.Container.Get<ISof>();
            var req = new ReciboRequestData()
            {
                Credenciales = AutenticacionBL.Credentials,
                // Encabezado
                Encabezado = s.Encode<ReciboColectorDTO>(new List<ReciboColectorDTO>() { (ReciboColectorDTO)rcol.Recibo}, false),
                // Facturas
                Facturas = s.Encode<ReciboDetFacturaDTO>(rcol.Facturas.Select(x => x.Factura).ToList(), false),
                // Notas debito
                NotasDebito = s.Encode<ReciboDetNDDTO>(rcol.NDs.Select(x => x.ND).ToList(), false),
                // Notas de credito
                NotasCredito = s.Encode<ReciboDetNCDTO>(rcol.NCs.Select(x => x.NC).ToList(), false),
                // Formas de pago
                FormasPago = s.Encode<ReciboDetFormaPagoDTO>(rcol.FPs.Select(x => x.FP).ToList(), false),
            };
            // The service result is returned as is; Ok is not checked and no local data is changed
            // here.
            var res = await App.Srv.EnviarRecibo(req);
            return res;
        }

    }
}
