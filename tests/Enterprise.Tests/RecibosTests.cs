/*
 * Drives a simulated phone through scripted UI steps to test the receipts list and the receipt
 * editor, checking the rendered screen text, the local SQLite tables and the server-side data the
 * phone syncs with. Four private helpers build common starting points: Recibo opens a new receipt
 * for the first client, Factura and Efectivo add an invoice line and a payment, and Enviado
 * produces a fully paid, sent receipt back on the list. Each test owns its Telefono in a using
 * block. Steps are strings run in order by Ejecutar, so a test that depends on a dialog must
 * dismiss it with "button positive" before its next step.
 */
using System;
using System.IO;
using System.Linq;
using DorraNex.Database;
using DorraNex.Utils;
using MobileDataModel.DTO;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Receipts: the list and the receipt editor (jobs 44-51, 53, 55-76).
    /// </summary>
    public class RecibosTests
    {
        // A new receipt for SUC. NORTE (client C0001, branch 1001: invoices 90001 and 90002, ND-0001, NC-0001).
        private static Telefono Recibo()
        {
            // Printer preferences are stored before navigating, so the send and print steps in
            // later tests have a printer configured.
            var t = Telefono.EnInicio();
            using (var db = t.Db())
                db.Insert(new PreferenciasDTO { PrinterName = "Zebra ZQ520", TipoImpresora = "Genérica" });
            // Client row 0 of the picker is the one the other tests treat as C0001 SUC. NORTE;
            // every test built on this helper relies on that row order.
            t.Ejecutar("menu home", "menu nav_recibos", "menu menu_add", "tap layNombreCliente", "item VClientes_ListView 0");
            return t;
        }

        /// <summary>
        /// Adds the invoice at picker row fila with the given amount, accepts it and goes back to
        /// the editor. Row 0 is 90001, whose balance is 4,896.00; row 1 is paid at 3461.50 in the
        /// tests that use it.
        /// </summary>
        private static void Factura(Telefono t, int fila, string monto)
        {
            t.Ejecutar("tap tabFacturas", "menu mnu_recibo_agregar", "item lvFacturas " + fila, "type txtMtoPagar " + monto, "tap imgAceptar", "back");
        }

        /// <summary>
        /// Adds a payment with the form as it opens. Tests that send right after it succeed, so the
        /// prefilled amount covers what is still unpaid on the receipt.
        /// </summary>
        private static void Efectivo(Telefono t)
        {
            t.Ejecutar("tap tabPago", "menu mnu_recibo_agregar", "tap imgAceptar");
        }

        // A receipt paying 90001 in full in cash, sent; back on the list.
        private static Telefono Enviado()
        {
            // Invoice 90001 is paid at 4896, its full balance, so Efectivo's prefilled payment is
            // enough for the send to balance.
            var t = Recibo();
            Factura(t, 0, "4896");
            Efectivo(t);
            // The three positives confirm the send, acknowledge the assigned number, which starts
            // the printing, and dismiss the print message, in the order Job73_74 and Job48_49
            // show.
            t.Ejecutar("menu mnu_recibo_enviar", "button positive", "button positive", "button positive", "back");
            return t;
        }

        [Fact]
        public void Job45_55_NuevoRecibo_ConSuCliente()
        {
            using (var t = Telefono.EnInicio())
            {
                // The client is not chosen yet, so txtCliente renders empty and adding a document
                // is refused until a client is picked.
                t.Ejecutar("menu home", "menu nav_recibos", "menu menu_add");
                Assert.Contains("== MainActivity: Nuevo recibo ==", t.Pantalla);
                Assert.Contains("[TextView txtCliente]\n", t.Pantalla);
                t.Ejecutar("menu mnu_recibo_agregar");
                Assert.Contains("Seleccione primero el cliente del recibo.", t.Pantalla);
                t.Ejecutar("button positive", "tap layNombreCliente", "item VClientes_ListView 0");
                Assert.Contains("[TextView txtCliente] C0001 - SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
                Assert.Contains("[ImageView imgCxC]", t.Pantalla);
                // Once the receipt holds an invoice, the client is locked, so tapping the client
                // area only shows a refusal.
                Factura(t, 0, "100");
                t.Ejecutar("tap layNombreCliente");
                Assert.Contains("No es posible cambiar el cliente", t.Pantalla);
            }
        }

        [Fact]
        public void Job56_AgregarFactura_MontoMayorAlSaldoRechazado()
        {
            using (var t = Recibo())
            {
                // Both invoices of the client are offered before any is added; after one is added,
                // only the other remains.
                t.Ejecutar("menu mnu_recibo_agregar");
                Assert.Contains("2 Facturas", t.Pantalla);
                // 5000 exceeds the 4,896.00 balance of 90001 and is rejected; the form stays open,
                // so the next type step edits the same field.
                t.Ejecutar("item lvFacturas 0", "type txtMtoPagar 5000", "tap imgAceptar");
                Assert.Contains("!El monto debe menor o igual que 4,896.00", t.Pantalla);
                t.Ejecutar("type txtMtoPagar 1000", "tap imgAceptar");
                Assert.Contains("1 Facturas", t.Pantalla);
                t.Ejecutar("back");
                Assert.Contains("[TextView txtLabelFacturas] FACS (1)", t.Pantalla);
                // 1000 is less than the 4,896.00 balance, so the line is shown as Abono rather
                // than paid in full.
                Assert.Contains("[TextView tvTipoPago] Abono", t.Pantalla);
                Assert.Contains("[TextView tvMtoNeto] 1,000.00", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal(1000m, db.Table<SccReciboDetFactura>().Single().Monto);
            }
        }

        [Fact]
        public void Job64_FormaPago_ChequeConFoto()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                // The invoice line is 1000 and no payment exists yet, so 2000 is refused against a
                // remaining 1,000.00.
                t.Ejecutar("tap tabPago", "menu mnu_recibo_agregar", "type txtMtoPagar 2000", "tap imgAceptar");
                Assert.Contains("no debe ser mayor al faltante de pago del recibo (1,000.00)", t.Pantalla);
                // Choosing form index 1 asks for a bank, a number and a check date. Accepting
                // without a photo is refused with the check-photo prompt.
                t.Ejecutar("type txtMtoPagar 1000", "select spinFormaPago 1", "select spinEntidadBancaria 1", "type txtNumero 555",
                    "tap txtFechaPagoChk", "date " + DateTime.Today.ToString("yyyy-MM-dd"), "tap imgAceptar");
                Assert.Contains("Favor capturar o adjuntar foto del cheque.", t.Pantalla);
                // Writes a small image file into the phone's directory for the photo step to hand
                // back to the camera.
                var png = Path.Combine(t.Dir, "cheque.png");
                File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
                // A picture the camera cannot hand back is reported, and the form stays open.
                Assert.Contains("Ha ocurrido un error al acceder a la cámara", t.Ejecutar("photo " + png + ".falta", "tap imgCamera"));
                // The positive button dismisses the camera error. The photo step then points at
                // the real file, so the second camera tap attaches it and the payment can be
                // accepted.
                t.Ejecutar("button positive", "photo " + png, "tap imgCamera", "tap imgAceptar");
                Assert.Contains("[TextView txtLabelPago] PAGOS (1)", t.Pantalla);
                using (var db = t.Db())
                {
                    var fp = db.Table<SccReciboDetFormaPago>().Single();
                    Assert.Equal("555", fp.Numero);
                    // Imagen holds the picture as hex text, and the check compares its first four
                    // bytes with the PNG file signature.
                    Assert.StartsWith("89504E47", fp.Imagen.ToUpper());
                }
            }
        }

        [Fact]
        public void Job73_74_EnviarDesdeElEditor_YImprime()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "4896");
                // Only the invoice is on the receipt, with no payment, so totals do not match and
                // the send is refused.
                t.Ejecutar("menu mnu_recibo_enviar");
                Assert.Contains("no cuadran", t.Pantalla);
                t.Ejecutar("button positive");
                Efectivo(t);
                t.Ejecutar("menu mnu_recibo_enviar", "button positive");
                // The number comes from the server on send and is shown padded to eight digits:
                // 7002 becomes 00007002.
                Assert.Contains("se le ha asignado el número 7002", t.Pantalla);
                Assert.Contains("[TextView txtNumero] 00007002", t.Pantalla);
                var g = t.Datos.Recibos.Single(x => x.Recibo.Numero == 7002);
                Assert.Equal(4896m, g.Recibo.TotalRecibo);
                // Paying 4896 on a 4,896.00 balance leaves the server's saldo for 90001 at 0.
                Assert.Equal(0m, t.Datos.Facturas.Single(x => x.NoFactura == "90001").Saldo);
                t.Ejecutar("button positive");
                // The printed receipt spells out the total in words, checked here by its leading
                // words.
                Assert.Contains("CUATRO MIL OCHOCIENTOS NOVENTA Y", t.Impreso);
                // After a successful send the editor drops the send action, so the receipt can't
                // be sent twice.
                Assert.DoesNotContain("mnu_recibo_enviar", t.Pantalla);
                // Removes the earlier print's file before reprinting from the menu.
                File.Delete(Path.Combine(t.Dir, "printer.txt"));
                t.Ejecutar("menu mnu_recibo_imprimir");
                // The status column reads C for this line paid in full; the partial 1000 line in
                // Job48_49 prints A instead.
                Assert.Contains("FA  90001     C     4,896.00", t.Impreso);
            }
        }

        [Fact]
        public void Job44_Lista_YBusqueda()
        {
            using (var t = Enviado())
            {
                // A second REGISTRADO receipt of 10 is written straight to the local table for
                // another client, so the list holds two receipts.
                using (var db = t.Db())
                    db.Insert(new SccReciboColector { CodEstado = "REGISTRADO", Fecha = DateTime.Now.ToLong(), Referencia = 130, NombreCliente = "OTRO CLIENTE", TotalRecibo = 10 });
                t.Ejecutar("back", "menu home", "menu nav_recibos");
                // The header counts receipts and adds their totals: 4,896.00 + 10.00 = 4,906.00.
                Assert.Contains("[TextView txtCuentaRegistros] 2 Recibos (4,906.00)", t.Pantalla);
                // The search text filters by client name; only the SUC. NORTE receipt matches, so
                // count and sum drop to that one receipt.
                t.Ejecutar("type txtBuscar norte");
                Assert.Contains("[TextView txtCuentaRegistros] 1 Recibos (4,896.00)", t.Pantalla);
                Assert.Contains("[TextView tvNumero] 00007002", t.Pantalla);
                Assert.Contains("[TextView tvFecha] " + DateTime.Today.ToString("dd/MM/yyyy"), t.Pantalla);
            }
        }

        [Fact]
        public void Job46_AbrirYEditar()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                // The two backs leave the invoice form and the editor. Reopening receipts from the
                // menu reloads the list, so the saved draft appears at row 0.
                t.Ejecutar("back", "back", "menu home", "menu nav_recibos", "tap recibosListView 0 layItem");
                Assert.Contains("== MainActivity: Editar recibo ==", t.Pantalla);
                Assert.Contains("[TextView txtCliente] C0001 - SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
                Assert.Contains("[TextView tvNumFactura] 90001", t.Pantalla);
                Assert.Contains("[TextView tvMtoNeto] 1,000.00", t.Pantalla);
            }
        }

        [Fact]
        public void Job47_Eliminar()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                t.Ejecutar("back", "back", "menu home", "menu nav_recibos", "tap recibosListView 0 imgCmdBorrar");
                // The prompt identifies the unsent receipt by the value '122'; deleting it removes
                // the header row and its invoice lines from SQLite.
                Assert.Contains("¿Confirma que desea eliminar el recibo '122'?", t.Pantalla);
                t.Ejecutar("button positive");
                Assert.Contains("El recibo ha sido eliminado.", t.Pantalla);
                Assert.Contains("[TextView txtCuentaRegistros] 0 Recibos (0.00)", t.Pantalla);
                using (var db = t.Db())
                {
                    Assert.Empty(db.Table<SccReciboColector>());
                    Assert.Empty(db.Table<SccReciboDetFactura>());
                }
            }
        }

        [Fact]
        public void Job48_49_EnviarDesdeLaLista_AplicaElSaldoEImprime()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                // The draft holds a 1000 invoice line and no payment, so sending from the list is
                // refused just as from the editor.
                t.Ejecutar("back", "back", "menu home", "menu nav_recibos", "tap recibosListView 0 imgCmdEnviar");
                Assert.Contains("no cuadran", t.Pantalla);
                t.Ejecutar("button positive", "tap recibosListView 0 layItem");
                Efectivo(t);
                // A payment is added through the editor. Back then returns to the list, where the
                // send is confirmed.
                t.Ejecutar("back", "tap recibosListView 0 imgCmdEnviar", "button positive");
                Assert.Contains("se le ha asignado el número 7002", t.Pantalla);
                Assert.Contains("[TextView tvNumero] 00007002", t.Pantalla);
                // The server and the local FacturaDTO both drop the saldo of 90001 by the payment:
                // 4896 − 1000 = 3896.
                Assert.Equal(3896m, t.Datos.Facturas.Single(x => x.NoFactura == "90001").Saldo);
                using (var db = t.Db())
                    Assert.Equal(3896m, db.Table<FacturaDTO>().ToList().Single(x => x.NoFactura == "90001").Saldo);
                t.Ejecutar("button positive");
                Assert.Contains("Abono/cancelacion", t.Impreso);
                File.Delete(Path.Combine(t.Dir, "printer.txt"));
                // The extra positive dismisses the print message. Printing from the list asks for
                // confirmation and reprints the receipt, with the partial line marked A.
                t.Ejecutar("button positive", "tap recibosListView 0 imgCmdPrint", "button positive");
                Assert.Contains("El recibo ha sido enviado a la impresora.", t.Pantalla);
                Assert.Contains("FA  90001     A     1,000.00", t.Impreso);
            }
        }

        [Fact]
        public void Job50_51_RefrescarEstados_YEliminarFinalizados()
        {
            using (var t = Enviado())
            {
                // Changing the state on the server-side copy of the receipt is what the refresh
                // action picks up for the phone's list.
                t.Datos.Recibos.Single(x => x.Recibo.Numero == 7002).Recibo.CodEstado = "ANULADO";
                t.Ejecutar("menu menu_refrescar");
                Assert.Contains("Se han refrescado 1 recibos.", t.Pantalla);
                // An annulled receipt is drawn with the deny icon after the refresh.
                Assert.Contains("<ic_action_deny>", t.Pantalla);
                // Deleting completed receipts removes the annulled one. Running it again on an
                // empty list reports there is nothing to delete.
                t.Ejecutar("button positive", "menu menu_eliminar_completados", "button positive");
                Assert.Contains("Se han eliminado 1 recibos.", t.Pantalla);
                Assert.Contains("[TextView txtCuentaRegistros] 0 Recibos", t.Pantalla);
                t.Ejecutar("button positive", "menu menu_eliminar_completados", "button positive");
                Assert.Contains("No hay recibos pendientes de eliminar.", t.Pantalla);
            }
        }

        [Fact]
        public void Job53_FichaYCxC()
        {
            using (var t = Enviado())
            {
                t.Ejecutar("tap recibosListView 0 imgCmdFicha");
                Assert.Contains("== MainActivity: Ficha del cliente ==", t.Pantalla);
                // With 90001 paid in full, the client card shows a saldo of 3,461.50, the same
                // amount other tests pay on invoice row 1.
                Assert.Contains("[TextView txtSaldo] 3,461.50", t.Pantalla);
                t.Ejecutar("back", "tap recibosListView 0 imgCmdCxC");
                Assert.Contains("== MainActivity: Cuentas por cobrar ==", t.Pantalla);
                // The accounts-receivable screen reached from the same list row still lists
                // invoice 90002.
                Assert.Contains("90002", t.Pantalla);
            }
        }

        [Fact]
        public void Job57_58_EditarYQuitarFactura()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "4896");
                // The interest typed on the first opening is left with back. Reopening shows the
                // pay amount still at 4,896.00 in edit mode.
                t.Ejecutar("tap listViewFacturas 0 layItem", "type txtInteres 25", "back", "tap listViewFacturas 0 layItem");
                Assert.Contains("[TextView tvTitulo] Editar Factura", t.Pantalla);
                Assert.Contains("[EditText txtMtoPagar] \"4,896.00\"", t.Pantalla);
                // A retention of 5000 exceeds the 4,896.00 being paid and is refused; 100 is
                // accepted together with 50 in other deductions.
                t.Ejecutar("type txtRetencionDGI 5000", "tap imgAceptar");
                Assert.Contains("!El monto retenido no puede ser mayor al monto a pagar.", t.Pantalla);
                t.Ejecutar("type txtRetencionDGI 100", "type txtOtro 50", "tap imgAceptar");
                Assert.Contains("[TextView tvMtoRetencion] 100.00", t.Pantalla);
                Assert.Contains("[TextView tvMtoOtros] 50.00", t.Pantalla);
                t.Ejecutar("tap listViewFacturas 0 imgCmdBorrar");
                Assert.Contains("¿Confirma que desea eliminar la factura '90001' del recibo?", t.Pantalla);
                t.Ejecutar("button positive");
                // With no invoice lines left, the tab label loses its count and the net falls to
                // 0.00.
                Assert.Contains("[TextView txtLabelFacturas] FACS\n", t.Pantalla);
                Assert.Contains("[TextView tvMtoNeto] 0.00", t.Pantalla);
                using (var db = t.Db())
                    Assert.Empty(db.Table<SccReciboDetFactura>());
            }
        }

        [Fact]
        public void Job59_DescuentoProntoPago_TopadoAlCalculado()
        {
            using (var t = Recibo())
            {
                using (var db = t.Db())
                    db.Insert(new ClienteDescuentoProveedorDTO { SucursalId = 1001, ObjProveedorID = 2, PrcDescuento = 2 });
                Factura(t, 1, "3461.50");
                // The discount comes from the payment: 3461.50 × 2 / 100 = 69.23.
                Assert.Contains("[TextView tvDescPP] 69.23", t.Pantalla);
                // A manual discount is capped at the computed 69.23, so 80 is refused and 30 is
                // accepted.
                t.Ejecutar("tap listViewFacturas 0 imgCmdEditarDescPP", "type txtInput 80", "tap imgAceptar");
                Assert.Contains("!El monto no puede ser mayor que 69.23.", t.Pantalla);
                t.Ejecutar("type txtInput 30", "tap imgAceptar");
                Assert.Contains("El descuento pronto pago ha sido actualizado.", t.Pantalla);
                Assert.Contains("[TextView tvDescPP] 30.00", t.Pantalla);
            }
        }

        [Fact]
        public void Job60_61_NotaDeDebito_AgregarEditarYQuitar()
        {
            using (var t = Recibo())
            {
                // The debit-note form refuses 300 and shows 255.00 as the limit; 100 is then
                // accepted.
                t.Ejecutar("tap tabNDs", "menu mnu_recibo_agregar", "item lvNotasDebito 0", "type txtMtoPagar 300", "tap imgViewAceptar");
                Assert.Contains("255.00", t.Pantalla);
                t.Ejecutar("type txtMtoPagar 100", "tap imgViewAceptar", "back");
                Assert.Contains("[TextView txtLabelNDs] NDS (1)", t.Pantalla);
                Assert.Contains("[TextView tvPago] 100.00", t.Pantalla);
                // Editing the note line to 255 makes the row show 250.00 in tvMtoND.
                t.Ejecutar("tap listViewNDs 0 layItem", "type txtMtoPagar 255", "tap imgViewAceptar");
                Assert.Contains("[TextView tvMtoND] 250.00", t.Pantalla);
                t.Ejecutar("tap listViewNDs 0 imgCmdBorrar", "button positive");
                Assert.Contains("[TextView txtLabelNDs] NDS\n", t.Pantalla);
                using (var db = t.Db())
                    Assert.Empty(db.Table<SccReciboDetND>());
            }
        }

        [Fact]
        public void Job62_63_NotaDeCredito_AgregarYQuitar()
        {
            using (var t = Recibo())
            {
                // The credit note is added before any invoice, so the receipt header must already
                // be saved. The check below compares ReciboIdLocal with the header's IdLocal.
                t.Ejecutar("tap tabNCs", "menu mnu_recibo_agregar", "item lvNotasCredito 0", "button positive", "back");
                Factura(t, 0, "4896");
                using (var db = t.Db())
                    Assert.Equal(db.Table<SccReciboColector>().Single().IdLocal, db.Table<SccReciboDetNC>().Single().ReciboIdLocal);
                Assert.Contains("[TextView txtLabelNCs] NCS (1)", t.Pantalla);
                Assert.Contains("[TextView tvMtoNC] 300.00", t.Pantalla);
                // The 300.00 credit note is subtracted from the paid invoices: 4,896.00 − 300.00 =
                // 4,596.00, and removing it restores 4,896.00.
                Assert.Contains("[TextView tvMtoNeto] 4,596.00", t.Pantalla);
                t.Ejecutar("tap tabNCs", "tap listViewNCs 0 imgCmdBorrar", "button positive");
                Assert.Contains("[TextView tvMtoNeto] 4,896.00", t.Pantalla);
                using (var db = t.Db())
                    Assert.Empty(db.Table<SccReciboDetNC>());

                // A note without a number prints its reference on the receipt.
                using (var db = t.Db())
                    db.Execute("update CCNotaCreditoDTO set Numero = ?, Referencia = ?", null, 77);
                t.Ejecutar("tap tabNCs", "menu mnu_recibo_agregar", "item lvNotasCredito 0", "button positive", "back");
                Efectivo(t);
                // With the note re-added, Efectivo covers what remains. The send is confirmed and
                // its number acknowledged, which prints the receipt.
                t.Ejecutar("menu mnu_recibo_enviar", "button positive", "button positive");
                Assert.Contains("REF77", t.Impreso);
            }
        }

        [Fact]
        public void Job65_FormaPago_EditarYQuitar()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "1000");
                var ayer = DateTime.Today.AddDays(-1);
                // Form index 3 is dated by txtFecha instead of the check date, here set to
                // yesterday so the edit form shows it back in dd/MM/yyyy.
                t.Ejecutar("tap tabPago", "menu mnu_recibo_agregar", "type txtMtoPagar 600", "select spinFormaPago 3", "select spinEntidadBancaria 1",
                    "type txtNumero 9", "tap txtFecha", "date " + ayer.ToString("yyyy-MM-dd"), "tap imgAceptar");
                Assert.Contains("[TextView tvMtoTotal] 600.00", t.Pantalla);
                t.Ejecutar("tap listViewPago 0 layItem");
                Assert.Contains("Editar Pago", t.Pantalla);
                Assert.Contains("[EditText txtFecha] \"" + ayer.ToString("dd/MM/yyyy"), t.Pantalla);
                Assert.Contains("[EditText txtMtoPagar] \"600.00", t.Pantalla);
                // Back to córdobas: the balance left for this payment.
                t.Ejecutar("select spinMoneda 1", "select spinMoneda 0", "tap imgAceptar");
                // The payment is first 600 of a 1000 invoice. After toggling the currency it
                // becomes 1,000.00.
                Assert.Contains("[TextView tvMtoTotal] 1,000.00", t.Pantalla);
                t.Ejecutar("tap listViewPago 0 imgCmdBorrar", "button positive");
                Assert.Contains("[TextView tvMtoTotal] 0.00", t.Pantalla);
                using (var db = t.Db())
                    Assert.Empty(db.Table<SccReciboDetFormaPago>());

                // From dollars to another foreign currency: that currency's rate of today.
                t.Datos.Catalogos["Moneda"].Add(new MobileDataModel.ValorCatalogo { Id = 3, Codigo = "EUR", Descripcion = "Euros" });
                t.Datos.Tasas.Add(new MobileDataModel.TasaCambio { CodMoneda = "EUR", Fecha = SelridorServer.Datos.Hoy, Tasa = 40 });
                t.Ejecutar("menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar", "menu home", "menu nav_recibos", "menu menu_add",
                    "tap layNombreCliente", "item VClientes_ListView 0");
                Factura(t, 0, "1000");
                // Moving from dollars to the new currency takes its rate, and the 1000 still owed
                // becomes 1000 / 40 = 25.00.
                t.Ejecutar("tap tabPago", "menu mnu_recibo_agregar", "select spinMoneda 1", "select spinMoneda 2");
                Assert.Contains("[EditText txtTasa] \"40.00\"", t.Pantalla);
                Assert.Contains("[EditText txtMtoPagar] \"25.00\"", t.Pantalla);
            }
        }

        [Fact]
        public void Job66_67_PagarTodo_YPagarMonto()
        {
            using (var t = Recibo())
            {
                // Paying everything adds both invoices and the open debit note at their balances.
                t.Ejecutar("menu mnu_recibo_pagar_todo", "button positive");
                Assert.Contains("[TextView txtLabelFacturas] FACS (2)", t.Pantalla);
                Assert.Contains("[TextView txtLabelNDs] NDS (1)", t.Pantalla);
                // An amount of zero is refused. An amount of 5000 replaces the lines so invoice
                // payments sum to exactly 5000 and the debit note is dropped.
                t.Ejecutar("menu mnu_recibo_pagar_monto", "type txtInput 0", "tap imgAceptar");
                Assert.Contains("!El monto debe ser mayor que cero", t.Pantalla);
                t.Ejecutar("type txtInput 5000", "tap imgAceptar");
                Assert.Contains("El pago del monto especificado ha sido aplicado.", t.Pantalla);
                Assert.Contains("[TextView txtLabelFacturas] FACS (2)", t.Pantalla);
                Assert.Contains("[TextView txtLabelNDs] NDS\n", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal(5000m, db.Table<SccReciboDetFactura>().ToList().Sum(x => x.Monto));
            }
        }

        [Fact]
        public void Job68_69_70_DescuentoOcasional_SolicitarAutorizarYQuitar()
        {
            using (var t = Recibo())
            {
                // A discount request is refused while the receipt pays no overdue invoice; paying
                // 90001 in full lets it through.
                t.Ejecutar("menu mnu_recibo_solic_desc_oca");
                Assert.Contains("Debe cancelar al menos una factura vencida", t.Pantalla);
                t.Ejecutar("button positive");
                Factura(t, 0, "4896");
                t.Ejecutar("menu mnu_recibo_solic_desc_oca", "type txtInput cliente puntual", "tap imgAceptar");
                Assert.Contains("La solicitud ha sido enviada exitosamente.", t.Pantalla);
                // The request appears on the server with the typed notes, and sd is changed below
                // to simulate the back office's answers.
                var sd = Assert.Single(t.Datos.SolicitudesDescuento);
                Assert.Equal("cliente puntual", sd.Notas);

                // Applying checks the request's state each time: pending gives not-authorized and
                // DENEGADA gives denied.
                t.Ejecutar("button positive", "menu mnu_recibo_aplic_desc_oca", "type txtPrcVendedor 50", "tap imgAceptar");
                Assert.Contains("La solicitud aún no ha sido autorizada.", t.Pantalla);
                sd.Estado = "DENEGADA";
                t.Ejecutar("button positive", "menu mnu_recibo_aplic_desc_oca", "type txtPrcVendedor 50", "tap imgAceptar");
                Assert.Contains("La solicitud ha sido denegada.", t.Pantalla);
                // Authorizing through the back-office endpoint returns the key that the receipt
                // header then stores in ClaveAutorizaDescOca.
                string clave = t.BackOffice("/backoffice/descuentos/" + sd.Id + "/autorizar");
                t.Ejecutar("button positive", "menu mnu_recibo_aplic_desc_oca", "type txtPrcVendedor 50", "tap imgAceptar");
                Assert.Contains("La aplicación de descuento ocasional ha sido autorizada.", t.Pantalla);
                Assert.Contains("mnu_desaplic_desc_oca", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal(clave, db.Table<SccReciboColector>().Single().ClaveAutorizaDescOca);

                // The per-invoice discount is limited to the authorized 3.00%, so 5 is refused and
                // 3 is kept.
                t.Ejecutar("button positive", "tap listViewFacturas 0 layItem", "type txtPrcDescOca 5", "tap imgAceptar");
                Assert.Contains("que es de 3.00%", t.Pantalla);
                t.Ejecutar("type txtPrcDescOca 3", "tap imgAceptar");
                Assert.Contains("[TextView tvPrcDescOca] 3.00 %", t.Pantalla);

                // Removing the discount resets the invoice to 0.00 % and swaps the menu back to
                // the apply action.
                t.Ejecutar("menu mnu_desaplic_desc_oca", "button positive");
                Assert.Contains("El descuento ocasional ha sido desaplicado.", t.Pantalla);
                Assert.Contains("[TextView tvPrcDescOca] 0.00 %", t.Pantalla);
                Assert.Contains("mnu_recibo_aplic_desc_oca", t.Pantalla);

                t.Ejecutar("button positive", "menu mnu_recibo_solic_desc_oca", "type txtInput otra");
                // With every server account inactive, the next request fails and the phone shows
                // the send error.
                t.Datos.Cuentas.ForEach(c => c.Activo = false);
                Assert.Contains("Error al enviar solicitud.", t.Ejecutar("tap imgAceptar"));
            }
        }

        [Fact]
        public void Job69_DescuentoOcasional_SinConexionConClave()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "4896");
                // Stopping the server makes the apply step ask for an authorization key instead of
                // checking a request.
                t.Servidor.StopAsync().GetAwaiter().GetResult();
                t.Ejecutar("menu mnu_recibo_aplic_desc_oca", "type txtPrcVendedor 50", "tap imgAceptar");
                Assert.Contains("!Favor ingresar clave de autorización.", t.Pantalla);
                // A key typed while offline enables the discount with no error on screen and is
                // stored on the receipt header.
                t.Ejecutar("type txtClave K999", "tap imgAceptar");
                Assert.Contains("La aplicación de descuento ocasional ha sido habilitada.", t.Pantalla);
                Assert.DoesNotContain("error:", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal("K999", db.Table<SccReciboColector>().Single().ClaveAutorizaDescOca);
            }
        }

        [Fact]
        public void Job71_ExonerarYCobrarImpuesto()
        {
            using (var t = Recibo())
            {
                Factura(t, 1, "3461.50");
                // Exonerating asks for confirmation and a document number. That number is stored
                // in AutorizacionDGI and sets the exempt amount for the 3461.50 invoice line to
                // 451.50.
                t.Ejecutar("menu mnu_recibo_exonerar", "button positive", "type txtInput DGI-77", "tap imgAceptar");
                Assert.Contains("El impuesto ha sido exonerado.", t.Pantalla);
                Assert.Contains("[TextView tvMtoExento] 451.50", t.Pantalla);
                Assert.Contains("mnu_recibo_cobrar_imp", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal("DGI-77", db.Table<SccReciboColector>().Single().AutorizacionDGI);
                // The menu then offers charging the tax. Confirming sets the exempt amount back to
                // 0.00 and restores the exonerate action.
                Assert.Contains("¿Confirma que desea cobrar el impuesto?", t.Ejecutar("button positive", "menu mnu_recibo_cobrar_imp"));
                t.Ejecutar("button positive");
                Assert.Contains("[TextView tvMtoExento] 0.00", t.Pantalla);
                Assert.Contains("mnu_recibo_exonerar", t.Pantalla);
            }
        }

        [Fact]
        public void Job72_Notas_SoloLecturaTrasEnviar()
        {
            using (var t = Recibo())
            {
                Factura(t, 0, "4896");
                // Notes are saved on the local receipt header right away, before the receipt is
                // sent.
                t.Ejecutar("menu mnu_recibo_editar_notas", "type txtInput entregar en caja", "tap imgAceptar");
                Assert.Contains("Las notas han sido actualizadas.", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal("entregar en caja", db.Table<SccReciboColector>().Single().Notas);
                Efectivo(t);
                t.Ejecutar("menu mnu_recibo_enviar", "button positive");
                // The sent receipt carries the notes to the server, and after sending the notes
                // action is gone from the menu.
                Assert.Equal("entregar en caja", t.Datos.Recibos.Last().Recibo.Notas);
                Assert.DoesNotContain("mnu_recibo_editar_notas", t.Pantalla);
            }
        }

        [Fact]
        public void Job75_76_DocumentosEnOtrosRecibos_YCosteo()
        {
            using (var t = Recibo())
            {
                // Costing needs at least one invoice line, and the other-receipts query finds
                // nothing while no other receipt holds a document.
                t.Ejecutar("menu mnu_recibo_consultar_costeo");
                Assert.Contains("Debe existir al menos una factura en el recibo", t.Pantalla);
                t.Ejecutar("button positive", "menu mnu_recibo_consultar_docs_otros_rocs");
                Assert.Contains("No hay documentos en otros recibos para este cliente.", t.Pantalla);
                Factura(t, 0, "4896");
                // The first receipt is left saved with 90001. A second receipt for the same client
                // then lists 90001 under documents in other receipts.
                t.Ejecutar("back", "back", "menu menu_add", "tap layNombreCliente", "item VClientes_ListView 0", "menu mnu_recibo_consultar_docs_otros_rocs");
                Assert.Contains("== MainActivity: Documentos en otros recibos ==", t.Pantalla);
                Assert.Contains("90001", t.Pantalla);
                t.Ejecutar("back");
                Factura(t, 0, "3461.50");
                // The costing screen shows 90002, the invoice added at row 0 on this receipt, and
                // a promotions total of 60.20.
                t.Ejecutar("menu mnu_recibo_consultar_costeo");
                Assert.Contains("90002", t.Pantalla);
                Assert.Contains("[TextView txtDescTotalPromociones] 60.20", t.Pantalla);
            }
        }
    }
}
