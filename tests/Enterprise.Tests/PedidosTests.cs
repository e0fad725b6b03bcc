/*
 * Builds orders through the editor on a simulated phone. Tests then check the screen text, the
 * device's SfaPedido, SfaPedidoDetalle and SfaPedidoPromocion rows, and what the fake server in
 * t.Datos received. NuevoPedido opens a new order, picks a client and adds products. Guardar and
 * Enviar finish the order by saving or sending it, and Tabla reads a table from the device
 * database. Tests that change the server's promotions or parameters run a sync first so the device
 * sees the change.
 */
using System.IO;
using System.Linq;
using DorraNex.Database;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Orders: the list and its commands, and the order editor with its sub-screens (jobs 17-25, 27-43).
    /// </summary>
    public class PedidosTests
    {
        // A new order for the client in row `cliente` of the picker, with each (row, quantity) picked in the
        // product selector; left in the editor.
        static void NuevoPedido(Telefono t, int cliente, params (int fila, int cant)[] productos)
        {
            // Always starts from the home menu, so it works from any screen the previous step left
            // open.
            t.Ejecutar("menu home", "menu nav_pedidos", "menu agregarPedido", "tap layNombreCliente", "item VClientes_ListView " + cliente);
            foreach (var (fila, cant) in productos)
                t.Ejecutar("menu action_agregarProducto", "item listViewProductos " + fila, "type txtCantidad " + cant, "tap imgAceptar", "back");
        }

        // Leaves the editor saving, back on the order list.
        static string Guardar(Telefono t) => t.Ejecutar("back", "button positive");

        /// <summary>
        /// Sends from the editor and confirms. The result dialog is still open afterwards, which is
        /// why callers press button negative or positive next.
        /// </summary>
        static string Enviar(Telefono t) => t.Ejecutar("menu action_enviarPedido", "button positive");

        static T[] Tabla<T>(Telefono t) where T : new()
        {
            // Opens the device database per call, so it sees what the app has saved at that
            // moment.
            using (var db = t.Db())
                return db.Table<T>().ToArray();
        }

        [Fact]
        public void Job17_Pedidos_ListaYBusqueda()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                NuevoPedido(t, 2, (2, 3));
                Guardar(t);
                // 1,659.00 = 900.00 for ten of row 0 plus 759.00 for the second order.
                Assert.Contains("[TextView txtCuentaRegistros] 2 Pedidos (1,659.00)", t.Pantalla);
                Assert.Contains("[TextView label_pedido_total] 759.00", t.Pantalla);
                Assert.Contains("<icon_registrado2>", t.Pantalla);

                // Lowercase "paz" matches the upper-case client name, so only the second order is
                // left.
                t.Ejecutar("type txtBuscar paz");
                Assert.Contains("[TextView txtCuentaRegistros] 1 Pedidos (759.00)", t.Pantalla);
                Assert.Contains("DISTRIBUIDORA LA PAZ", t.Pantalla);
                Assert.DoesNotContain("FARMACIA CENTRAL", t.Pantalla);
            }
        }

        [Fact]
        public void Job18_NuevoPedido_EditorVacioQuePideElCliente()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_pedidos", "menu agregarPedido");
                Assert.Contains("== MainActivity: Nuevo pedido ==", t.Pantalla);
                Assert.Contains("[TextView txtTotal] 0.00", t.Pantalla);
                Assert.Contains("[ListView listViewDetalles] 0 filas", t.Pantalla);

                Assert.Contains("Seleccione primero el cliente del pedido.", t.Ejecutar("menu action_agregarProducto"));
                // Dismissing the first dialog and trying to send is refused for the same missing
                // client.
                Assert.Contains("El cliente del pedido no ha sido ingresado.", t.Ejecutar("button positive", "menu action_enviarPedido"));
            }
        }

        [Fact]
        public void Job19_AbrirPedido_MuestraSusLineasYGuardaElCambio()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                t.Ejecutar("tap listViewPedidos 0 layitem");
                Assert.Contains("== MainActivity: Editar pedido ==", t.Pantalla);
                Assert.Contains("[TextView label_det_producto] P001 - ACETAMINOFEN 500 MG X 100 TAB", t.Pantalla);

                // Row 0 of spinCondicion is the cash condition, which is stored as Tipo CO.
                t.Ejecutar("select spinCondicion 0");
                Guardar(t);
                Assert.Equal("CO", Tabla<SfaPedido>(t).Single().Tipo);
            }
        }

        [Fact]
        public void Job20_EliminarPedido_ConfirmadoLoBorra()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                t.Ejecutar("tap listViewPedidos 0 cmddelete");
                Assert.Contains("¿Confirma que desea eliminar el pedido", t.Pantalla);
                t.Ejecutar("button positive");
                Assert.Contains("El pedido ha sido eliminado.", t.Pantalla);
                Assert.Contains("[ListView listViewPedidos] 0 filas", t.Pantalla);
                // Deleting the order also removes its detail lines.
                Assert.Empty(Tabla<SfaPedido>(t));
                Assert.Empty(Tabla<SfaPedidoDetalle>(t));
            }
        }

        [Fact]
        public void Job21_EliminarTodos_SoloLosFinalizados()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                // A saved but unsent order is REGISTRADO, which is not finalized, so there is
                // nothing to delete.
                Assert.Contains("No hay pedidos finalizados que puedan ser eliminados.", t.Ejecutar("menu eliminarTodos"));

                t.Ejecutar("button positive");
                NuevoPedido(t, 2, (2, 3));
                Enviar(t);
                // The sent order was invoiced, so it is the only one removed and the REGISTRADO
                // order stays.
                t.Ejecutar("button negative", "back", "menu eliminarTodos", "button positive");
                Assert.Contains("Los pedidos finalizados han sido eliminados del dispositivo.", t.Pantalla);
                Assert.Equal("REGISTRADO", Tabla<SfaPedido>(t).Single().CodEstado);
            }
        }

        [Fact]
        public void Job22_EnviarDesdeLaLista_QuedaFacturadoEnElServidor()
        {
            using (var t = Telefono.EnInicio())
            {
                // With a printer configured, the send is followed by a print question that the
                // next button answers.
                t.ConfigurarImpresora();
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                t.Ejecutar("tap listViewPedidos 0 cmdenviar", "button positive");
                Assert.Contains("Pedido Enviado", t.Pantalla);
                Assert.Contains("El pedido ha sido facturado.", t.Pantalla);

                var g = t.Datos.Pedidos.Last();
                Assert.Equal("FACTURADO", g.Pedido.CodEstado);
                // Ten of row 0 at 90 each give 900.
                Assert.Equal(900, g.Pedido.Total);
                Assert.Contains("El pedido ha sido enviado a la impresora.", t.Ejecutar("button positive"));
                // The central number from the server is shown padded to six digits.
                Assert.Contains("[TextView label_numcentralpedido] " + g.Pedido.NumeroCentral.ToString().PadLeft(6, '0'), t.Pantalla);
                Assert.Contains("<icon_generado>", t.Pantalla);
                Assert.DoesNotContain("cmdenviar", t.Pantalla);
            }
        }
        [Fact]
        public void Job23_25_AnularPedidoAprobado_TrasRefrescarSuEstado()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                // Any condition text makes the sent order wait for validation instead of being
                // invoiced.
                t.Ejecutar("menu action_condicionesPedido", "type txtPedidoCondicionado Entregar el lunes", "tap btnAceptar");
                Enviar(t);
                Assert.Contains("Estado: Por validar", t.Pantalla);
                Assert.Contains("Causa: Pedido condicionado", t.Pantalla);
                t.Ejecutar("button negative", "back");
                Assert.Contains("<icon_porvalidar2>", t.Pantalla);
                // While the order waits for validation, neither delete nor annul is offered.
                Assert.DoesNotContain("cmddelete", t.Pantalla);
                Assert.DoesNotContain("cmdanulapedido", t.Pantalla);

                var g = t.Datos.Pedidos.Last().Pedido;
                // Approval happens on the fake server's back office, so the device learns of it
                // only on refresh.
                Assert.Equal("APROBADO", t.BackOffice("/backoffice/pedidos/" + g.NumeroMovil + "/aprobar"));
                t.Ejecutar("menu refrescarPedidos");
                Assert.Contains("1 pedidos han sido refrescados.", t.Pantalla);
                t.Ejecutar("button positive", "tap listViewPedidos 0 cmdanulapedido");
                Assert.Contains("¿Confirma que desea anular el pedido", t.Pantalla);
                t.Ejecutar("button positive");
                Assert.Contains("El pedido ha sido anulado", t.Pantalla);
                // g is the server's own order object, so annulling changes the state on the server
                // as well as on the device.
                Assert.Equal("ANULADO", g.CodEstado);
                Assert.Equal("ANULADO", Tabla<SfaPedido>(t).Single().CodEstado);
                Assert.Contains("<icon_anulado2>", t.Ejecutar("button positive"));
            }
        }

        [Fact]
        public void Job25_RefrescarPedidos_SinPendientesAvisa()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                // A saved order that was never sent has nothing to refresh.
                Assert.Contains("No hay pedidos pendientes de refrescarse.", t.Ejecutar("menu refrescarPedidos"));
                t.Ejecutar("button positive");
                NuevoPedido(t, 0, (0, 10));
                t.Ejecutar("menu action_condicionesPedido", "type txtPedidoCondicionado Entregar el lunes", "tap btnAceptar");
                Enviar(t);
                t.Ejecutar("button negative", "back");
                // Clearing the server's orders makes the refresh of the waiting order fail.
                t.Datos.Pedidos.Clear();
                t.Ejecutar("menu refrescarPedidos");
                Assert.Contains("-- diálogo: Error --\nEl pedido no existe en la oficina central.", t.Pantalla);
            }
        }

        [Fact]
        public void Job24_ImprimirPedido_SinImpresoraAvisaYConImpresoraImprime()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Enviar(t);
                t.Ejecutar("button negative", "back", "tap listViewPedidos 0 cmdprint_comando", "button positive");
                Assert.Contains("No se ha configurado ninguna impresora", t.Pantalla);
                // Without a printer nothing is printed, so Impreso stays empty.
                Assert.Equal("", t.Impreso);

                t.ConfigurarImpresora(1);
                t.Ejecutar("menu home", "menu nav_pedidos", "tap listViewPedidos 0 cmdprint_comando", "button positive", "screen");
                Assert.Contains("El pedido ha sido enviado a la impresora.", t.Pantalla);
                Assert.Contains("P001 ACETAMINOFEN", t.Impreso);
                Assert.Contains("900.00", t.Impreso);
                // Zebra: single bytes, in jobs of 10 lines (lines 10 and 11 meet between two).
                Assert.DoesNotContain('\0', t.Impreso);
                Assert.Contains("-\r\nProducto", t.Impreso);
            }
        }

        [Fact]
        public void Job27_FichaYCxCDelClienteDelPedido()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                // cmdgoto opens the client card, and cmdgocxc opens the client's accounts
                // receivable.
                t.Ejecutar("tap listViewPedidos 0 cmdgoto");
                Assert.Contains("== MainActivity: Ficha del cliente ==", t.Pantalla);
                Assert.Contains("[TextView txtCliente] C0001 - SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
                t.Ejecutar("back", "tap listViewPedidos 0 cmdgocxc");
                Assert.Contains("== MainActivity: Cuentas por cobrar ==", t.Pantalla);
                Assert.Contains("SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
            }
        }

        [Fact]
        public void Job28_MisVentas()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_pedidos", "menu miVentas");
                Assert.Contains("== MainActivity: Historial de ventas ==", t.Pantalla);
            }
        }
        [Fact]
        public void Job29_ClienteDelPedido_NoCambiaConProductos()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 2);
                Assert.Contains("[TextView txtCliente] C0002 - PRINCIPAL/DISTRIBUIDORA LA PAZ", t.Pantalla);
                // The client in row 2 brings its own price type into the order.
                Assert.Contains("[TextView txtTipoPrecio] Precio mayorista", t.Pantalla);
                // Once a line exists, tapping the client is refused and the editor stays open.
                t.Ejecutar("menu action_agregarProducto", "item listViewProductos 0", "type txtCantidad 1", "tap imgAceptar", "back", "tap layNombreCliente");
                Assert.Contains("No es posible cambiar el cliente a un pedido que ya tiene productos.", t.Pantalla);
                Assert.Contains("== MainActivity: Editar pedido ==", t.Pantalla);
            }
        }

        [Fact]
        public void Job30_Condicion_ContadoYCredito()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                // Credit is the default condition; choosing row 0 sends and stores CO.
                Assert.Contains("[Spinner spinCondicion] Crédito", t.Pantalla);
                t.Ejecutar("select spinCondicion 0");
                Enviar(t);
                Assert.Equal("CO", t.Datos.Pedidos.Last().Pedido.Tipo);
                Assert.Equal("CO", Tabla<SfaPedido>(t).Single().Tipo);
            }
        }

        [Fact]
        public void Job31_AgregarProductos_ConPrecioYBonificacionDeLasReglas()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 12));
                t.Ejecutar("menu action_agregarProducto");
                // The selector leaves out products already in the order, so P001 is not listed and
                // row 0 is another product.
                Assert.Contains("[ListView listViewProductos] 4 filas", t.Pantalla);
                Assert.DoesNotContain("P001", t.Pantalla);
                t.Ejecutar("item listViewProductos 0", "type txtCantidad 5", "tap imgAceptar", "back");

                Assert.Contains("DETALLES (2)", t.Pantalla);
                // 12 × 90 = 1,080 plus 5 × 150 = 750 gives 1,830; the 12 also earn 1 free unit.
                Assert.Contains("[TextView txtTotal] 1,830.00", t.Pantalla);
                var det = Tabla<SfaPedidoDetalle>(t).OrderBy(x => x.objProductoID).ToArray();
                Assert.Equal((12, 1, 90m), (det[0].CantidadOrdenada, det[0].CantidadBonificada, det[0].Precio));
                Assert.Equal((5, 0, 150m), (det[1].CantidadOrdenada, det[1].CantidadBonificada, det[1].Precio));
                Assert.Equal(1830, Tabla<SfaPedido>(t).Single().Total);
            }
        }

        [Fact]
        public void Job32_EditarLinea_CantidadRechazadaYPrecioEditado()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                t.Ejecutar("tap listViewDetalles 0 layitem", "type txtCantidad 0", "tap imgAceptar");
                Assert.Contains("!La cantidad ordenada debe ser mayor que cero.", t.Pantalla);
                t.Ejecutar("type txtCantidad 24", "tap imgAceptar");
                // At 24 units the bonus rises to 3, and the total is 24 × 90 = 2,160.
                Assert.Contains("[TextView label_det_bonif] 3", t.Pantalla);
                Assert.Contains("[TextView txtTotal] 2,160.00", t.Pantalla);

                t.Ejecutar("tap listViewDetalles 0 layitem", "type txtPrecio 80", "tap imgAceptar");
                // A price of 80 gives 24 × 80 = 1,920, and the lowered price is sent as a
                // special-price cause.
                Assert.Contains("[TextView txtTotal] 1,920.00", t.Pantalla);
                Enviar(t);
                Assert.Contains("Causa: Precio especial", t.Pantalla);
            }
        }

        [Fact]
        public void Job33_EliminarLinea_DesaplicaLasPromociones()
        {
            using (var t = Telefono.EnInicio())
            {
                // The second pick of row 0 is another product, because P001 has already left the
                // list.
                NuevoPedido(t, 0, (0, 12), (0, 1));
                t.Ejecutar("menu action_aplicarPromocion", "item listViewPromos 0", "menu menu_aplicar", "button positive");
                t.Ejecutar("tap listViewDetalles 0 cmddelete");
                Assert.Contains("¿Confirma que desea eliminar el producto 'P001 - ACETAMINOFEN 500 MG X 100 TAB' del pedido?", t.Pantalla);
                t.Ejecutar("button positive");
                // Deleting a line takes every applied promotion off the order, leaving one line at
                // 150.
                Assert.Contains("Las promociones han sido desaplicadas.", t.Pantalla);
                Assert.Contains("DETALLES (1)", t.Pantalla);
                Assert.Contains("[TextView txtTotal] 150.00", t.Pantalla);
                Assert.Contains("[ListView listViewPromos] 0 filas", t.Ejecutar("button positive", "tap tabNotas"));
                Assert.Single(Tabla<SfaPedidoDetalle>(t));
                Assert.Empty(Tabla<SfaPedidoPromocion>(t));
            }
        }

        [Fact]
        public void Job34_LineaFichaDelProductoYCopiarNombre()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (2, 3));
                t.Ejecutar("tap listViewDetalles 0 cmdcopiar");
                Assert.Contains("El nombre del producto ha sido copiado al portapapeles.", t.Pantalla);
                Assert.Contains("portapapeles: P003 - AMOXICILINA 500 MG X 21 CAP", t.Pantalla);
                t.Ejecutar("button positive", "tap listViewDetalles 0 cmdgoto");
                Assert.Contains("== MainActivity: Ficha del producto ==", t.Pantalla);
                Assert.Contains("[TextView txtProveedor] PRV2 - Farma Internacional", t.Pantalla);
            }
        }

        [Fact]
        public void Job35_36_AplicarYQuitarPromociones()
        {
            using (var t = Telefono.EnInicio())
            {
                // PR1 by amount with multiple application: 50 for each full 1,000.
                var pr = t.Datos.Promociones[0];
                (pr.TipoDescuento, pr.AplicacionMultiple, pr.Descuento) = ("M", true, 50);
                t.Ejecutar("menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar");
                NuevoPedido(t, 0, (0, 5));
                // Five units at 90 make 450, below the thousand, so no promotion applies.
                Assert.Contains("No se encontraron promociones aplicables al pedido.", t.Ejecutar("menu action_aplicarPromocion"));
                t.Ejecutar("button positive", "tap listViewDetalles 0 layitem", "type txtCantidad 24", "tap imgAceptar", "menu action_aplicarPromocion");
                Assert.Contains("[TextView txtPromoSelec] PR1 - 5% en compras desde C$ 1,000", t.Pantalla);
                t.Ejecutar("item listViewPromos 0", "menu menu_aplicar", "button positive", "tap tabNotas");
                Assert.Contains("PROMOCIONES (1)", t.Pantalla);
                Assert.Contains("[TextView label_pedido_promocion_codigo] PR1", t.Pantalla);
                var pp = Tabla<SfaPedidoPromocion>(t).Single();
                // At 24 units the order is 2,160, two full thousands, so the discount is 2 × 50 =
                // 100.
                Assert.Equal((1L, 100m), (pp.objPromocionID, pp.Descuento));

                t.Ejecutar("tap listViewPromos 0 cmddelete_pedido_promocion", "button positive");
                Assert.Contains("La promoción ha sido desaplicada.", t.Pantalla);
                Assert.Empty(Tabla<SfaPedidoPromocion>(t));

                t.Ejecutar("button positive", "menu action_aplicarPromocion", "item listViewPromos 0", "menu menu_aplicar", "button positive",
                    "menu action_desaplicarPromociones", "button positive");
                Assert.Contains("Las promociones se han desaplicado correctamente.", t.Pantalla);
                Assert.Contains("[TextView txtLabelNotas] PROMOCIONES\n", t.Pantalla.Replace("\r", ""));
            }
        }

        [Fact]
        public void Job35_PromocionDeProducto_MontoBaseFactorMultipleYSinPremio()
        {
            using (var t = Telefono.EnInicio())
            {
                // PR2 (10 ibuprofen bring 1 amoxicillin) asks for 2,000 of its base products: 10 ibuprofen (1,400)
                // and 10 acetaminophen (900) make an order of 2,300, but only 1,400 is of the base.
                var pr = t.Datos.Promociones[1];
                (pr.MontoBaseUnico, pr.MontoBaseMinimo) = (true, 2000);
                t.Ejecutar("menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar");
                NuevoPedido(t, 0, (1, 10), (0, 10));
                Assert.DoesNotContain("PR2", t.Ejecutar("menu action_aplicarPromocion"));

                // With multiple application and no rule that counts the times, it applies once; the
                // changed promotion is offered after the next sync.
                (pr.MontoBaseUnico, pr.CantidadMinimaBaseUnica, pr.AplicacionMultiple) = (false, false, true);
                t.Datos.PromosProdBase.Single(x => x.PromocionId == 2).CantidadMinima = null;
                t.Ejecutar("back", "menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar");
                NuevoPedido(t, 0, (1, 10));
                t.Ejecutar("menu action_aplicarPromocion", "item listViewPromos 1", "menu menu_aplicar", "button positive");
                Assert.Contains("[TextView label_det_prom] 1\n", t.Pantalla.Replace("\r", ""));

                // A one-premio promotion with no premio configured is applied without one.
                t.Datos.PromosProdPremio.Clear();
                t.Ejecutar("back", "button positive", "menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar");
                NuevoPedido(t, 0, (1, 10));
                t.Ejecutar("menu action_aplicarPromocion", "item listViewPromos 1", "menu menu_aplicar", "button positive", "tap tabNotas");
                Assert.Contains("PROMOCIONES (1)", t.Pantalla);
                // The table holds rows of every order on the device, not only this one, hence two.
                Assert.Equal(2, Tabla<SfaPedidoPromocion>(t).Length);
            }
        }

        [Fact]
        public void Job37_ExonerarYAplicarImpuesto()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0);
                // action_ExonerarISV after the first authorization takes the exemption off again,
                // so the product added next is taxed.
                t.Ejecutar("menu action_ignorarImpuesto", "type txtInput AUT-1", "tap imgAceptar", "menu action_ExonerarISV",
                    "menu action_agregarProducto", "item listViewProductos 2", "type txtCantidad 3", "tap imgAceptar", "back");
                // 99.00 is 15% of the 660.00 subtotal, 3 units at 220.
                Assert.Contains("[TextView txtImpuesto] 99.00", t.Pantalla);
                t.Ejecutar("menu action_ignorarImpuesto", "type txtInput AUT-123", "tap imgAceptar");
                // The new authorization exempts the order, so the tax drops to 0 and the total
                // equals the subtotal.
                Assert.Contains("[TextView txtImpuesto] 0.00", t.Pantalla);
                Assert.Contains("[TextView txtTotal] 660.00", t.Pantalla);
                var p = Tabla<SfaPedido>(t).Single();
                Assert.Equal((true, "AUT-123"), (p.Exento, p.AutorizacionDGI));

                // Exonerating again puts the tax back and offers the tax command once more.
                t.Ejecutar("menu action_ExonerarISV");
                Assert.Contains("[TextView txtImpuesto] 99.00", t.Pantalla);
                Assert.Contains("action_ignorarImpuesto", t.Pantalla);
            }
        }

        [Fact]
        public void Job38_40_NotasYEnvioDesdeElEditor()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0);
                // An order with a client but no lines cannot be sent.
                Assert.Contains("El pedido no tiene detalle de productos.", t.Ejecutar("menu action_enviarPedido"));
                t.Ejecutar("button positive", "menu action_agregarProducto", "item listViewProductos 0", "type txtCantidad 10", "tap imgAceptar", "back");
                t.Ejecutar("menu action_notasPedido", "type txtNotas Llamar antes de entregar", "tap btnAceptar");
                Enviar(t);
                Assert.Contains("El pedido ha sido facturado.", t.Pantalla);

                var g = t.Datos.Pedidos.Last();
                Assert.Equal("Llamar antes de entregar", g.Pedido.Nota);
                Assert.Equal("FACTURADO", g.Pedido.CodEstado);
                Assert.Single(g.Detalles);
                t.Ejecutar("button negative");
                // After sending, the editor shows the central number padded to six digits and no
                // longer offers sending.
                Assert.Contains("[TextView txtNumero] " + g.Pedido.NumeroCentral.ToString().PadLeft(6, '0'), t.Pantalla);
                Assert.DoesNotContain("action_enviarPedido", t.Pantalla);
                Assert.Equal("FACTURADO", Tabla<SfaPedido>(t).Single().CodEstado);
            }
        }

        [Fact]
        public void Job39_Condiciones_LlevanElPedidoAValidacion()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                // Bonus and price requests set both the flags and the requested texts on the
                // server, and the order waits for validation.
                t.Ejecutar("menu action_condicionesPedido", "type txtBonifEspecial 2 extra", "type txtPrecioEspecial P001 a 85", "tap btnAceptar");
                Enviar(t);
                Assert.Contains("Estado: Por validar", t.Pantalla);
                var p = t.Datos.Pedidos.Last().Pedido;
                Assert.Equal((true, "2 extra", true, "P001 a 85"), (p.BonificacionEspecial, p.BonificacionSolicitada, p.PrecioEspecial, p.PrecioSolicitado));
            }
        }

        [Fact]
        public void Job41_ImprimirDesdeElEditor()
        {
            using (var t = Telefono.EnInicio())
            {
                t.ConfigurarImpresora();
                NuevoPedido(t, 0, (0, 10));
                Enviar(t);
                // After the send, the result dialog is dismissed with negative so that printing is
                // started from the editor menu.
                t.Ejecutar("button negative", "menu action_imprimir");
                Assert.Contains("El pedido ha sido enviado a la impresora.", t.Pantalla);
                Assert.Contains("Orden de Pedido", t.Impreso);
                Assert.Contains("P001 ACETAMINOFEN", t.Impreso);
            }
        }

        [Fact]
        public void Job42_FichaYCxCDesdeElEditor()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 2);
                // The client card opens from the menu and from imgFichaCliente; accounts
                // receivable opens from imgCxC.
                Assert.Contains("== MainActivity: Ficha del cliente ==", t.Ejecutar("menu action_fichaCliente"));
                Assert.Contains("DISTRIBUIDORA LA PAZ", t.Pantalla);
                Assert.Contains("== MainActivity: Ficha del cliente ==", t.Ejecutar("back", "tap imgFichaCliente"));
                Assert.Contains("== MainActivity: Cuentas por cobrar ==", t.Ejecutar("back", "tap imgCxC"));
            }
        }

        [Fact]
        public void Job43_SalirDelEditor_GuardaSoloSiConfirmaYHayLineas()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0);
                // An order without lines is not saved even when the save is confirmed.
                Guardar(t);
                Assert.Contains("[ListView listViewPedidos] 0 filas", t.Pantalla);

                NuevoPedido(t, 0, (0, 10));
                // Answering no to the save question keeps the editor open with its changes.
                t.Ejecutar("select spinCondicion 0", "back", "button negative");
                Assert.Contains("== MainActivity: Editar pedido ==", t.Pantalla);
                Guardar(t);
                Assert.Contains("== MainActivity: Pedidos ==", t.Pantalla);
                Assert.Contains("<icon_co>", t.Pantalla);
                Assert.Equal("CO", Tabla<SfaPedido>(t).Single().Tipo);
            }
        }
        [Fact]
        public void Job40_PromocionesObligatorias_NoDejanEnviarSinAplicarlas()
        {
            using (var t = Telefono.EnInicio())
            {
                // Turning this parameter off makes promotions mandatory once the sync brings it to
                // the device.
                t.Datos.Params.Single(x => x.Nombre == "AplicacionPromocionesOpcional").Valor = "false";
                t.Ejecutar("menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar");
                NuevoPedido(t, 0, (0, 12));
                // The order is 12 × 90 = 1,080, so PR1 applies, and sending is refused until it is
                // applied.
                Assert.Contains("Debe aplicarse al menos una promoción al pedido.", t.Ejecutar("menu action_enviarPedido"));
                t.Ejecutar("button positive", "menu action_aplicarPromocion", "item listViewPromos 0", "menu menu_aplicar", "button positive");
                Enviar(t);
                Assert.Contains("El pedido ha sido facturado.", t.Pantalla);
                Assert.Equal("PR1", t.Datos.Pedidos.Last().Promociones.Single().CodigoPromocion);
            }
        }
    }
}
