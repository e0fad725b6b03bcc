using System;
using System.IO;
using System.Linq;
using DorraNex.Database;
using DorraNex.Utils;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Returns: the list, the editor with its header, products and lots, the order brought back,
    /// notes, cost sheet, sending, printing and annulling (jobs 77-90).
    /// </summary>
    public class DevolucionesTests
    {
        /// <summary>
        /// A new return for the first client, damaged goods by credit note, with 5 units of lot
        /// L-P001-C of the first product: the editor is left open.
        /// </summary>
        private static string NuevaDevolucion(Telefono t)
        {
            return t.Ejecutar("menu home", "menu nav_devoluciones", "menu mnuDevolucionNueva",
                "tap layNombreCliente", "item VClientes_ListView 0", "tap tvMotivo", "item lvItems 1", "tap tvTramite", "item lvItems 1",
                "menu dev_edit_menu_producto", "item listViewProductos 0", "tap laySelectLote", "item lvItems 1",
                "type tvDevolver 5", "tap imgAceptar", "back");
        }

        [Fact]
        public void Job77_Devoluciones_ListaYBusqueda()
        {
            using (var t = Telefono.EnInicio())
            {
                using (var db = t.Db())
                {
                    // Totals are summed across both rows: 10.5 + 20 = 30.50.
                    db.Insert(new SivDevolucion { Referencia = 1201, NombreCliente = "C0001 - SUC. NORTE", CodEstado = "REGISTRADA", Fecha = DateTime.Now.ToLong(), Total = 10.5m });
                    db.Insert(new SivDevolucion { Referencia = 1202, NombreCliente = "C0002 - PRINCIPAL", CodEstado = "ENVIADA", NumeroCentral = 8000, Fecha = DateTime.Now.ToLong(), Total = 20 });
                }
                t.Ejecutar("menu home", "menu nav_devoluciones");
                Assert.Contains("[TextView lblCuentaDevs] 2 Devoluciones (30.50)", t.Pantalla);
                // A sent return shows its central number (8000) in the list instead of the local
                // one.
                Assert.Contains("[TextView tvNumero] 8000", t.Pantalla);

                t.Ejecutar("type txtBuscar principal");
                Assert.Contains("[TextView lblCuentaDevs] 1 Devoluciones (20.00)", t.Pantalla);
                Assert.DoesNotContain("SUC. NORTE", t.Pantalla);
                // The search matches the reference as well as the client's name.
                Assert.Contains("[TextView lblCuentaDevs] 1 Devoluciones (10.50)", t.Ejecutar("type txtBuscar 1201"));
            }
        }

        [Fact]
        public void Job78_NuevaDevolucionYNuevaDeVencidos()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_devoluciones", "menu mnuDevolucionNueva");
                Assert.Contains("== MainActivity: Nueva devolución ==", t.Pantalla);
                Assert.Contains("[TextView tvMotivo]", t.Pantalla);
                Assert.Contains("[TextView tvTituloDetalles] PRODUCTOS DEVUELTOS (0)", t.Pantalla);

                // A return of expired goods replaces the reason with the preregister toggle, which
                // starts unchecked.
                t.Ejecutar("back", "menu mnuDevolucionNuevaDevVencido");
                Assert.Contains("== MainActivity: Nueva devolución ==", t.Pantalla);
                Assert.DoesNotContain("tvMotivo]", t.Pantalla);
                Assert.Contains("[TextView tvMotivoPreregistro] ( ) Preregistro", t.Pantalla);
            }
        }

        [Fact]
        public void Job79_AbrirYEditar_CambiaLaCantidadDelLote()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevaDevolucion(t);
                // Reopening the return from the list loads its stored lot back into the detail
                // grid.
                t.Ejecutar("back", "tap listDevoluciones 0 layItem");
                Assert.Contains("== MainActivity: Editar devolución ==", t.Pantalla);
                Assert.Contains("[TextView tvLote] L-P001-C", t.Pantalla);

                t.Ejecutar("tap gridDetalle 0 tvLote", "type tvDevolver 7", "tap imgAceptar");
                // Changing the lot's quantity to 7 recomputes the total (7 × 100 = 700.00) and
                // updates the stored lot row.
                Assert.Contains("[TextView tvTotal] 700.00", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal(7, db.Table<SivDevolucionProductoLote>().Single().CantidadDevuelta);
            }
        }

        [Fact]
        public void Job80_Eliminar_BorraLaDevolucionConSusLineasYLotes()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevaDevolucion(t);
                // Deleting a return also deletes its lines and lots. No orphan rows are left in
                // either child table.
                t.Ejecutar("back", "tap listDevoluciones 0 imgCmdBorrar", "button positive");
                Assert.Contains("La devolución ha sido eliminada.", t.Pantalla);
                Assert.Contains("[TextView lblCuentaDevs] 0 Devoluciones (0.00)", t.Pantalla);
                using (var db = t.Db())
                {
                    Assert.Empty(db.Table<SivDevolucion>().ToList());
                    Assert.Empty(db.Table<SivDevolucionProducto>().ToList());
                    Assert.Empty(db.Table<SivDevolucionProductoLote>().ToList());
                }
            }
        }

        [Fact]
        public void Job81_EnviarDesdeLaLista_AsignaNumeroYSinCoberturaQuedaPendiente()
        {
            using (var t = Telefono.EnInicio())
            {
                // The printer is configured first so that the offline send below can print.
                t.ConfigurarImpresora();
                NuevaDevolucion(t);
                t.Ejecutar("back", "tap listDevoluciones 0 imgCmdEnviar", "button positive");
                Assert.Contains("se le ha asignado el número 8001", t.Pantalla);
                t.Ejecutar("button positive");
                var dev = Assert.Single(t.Datos.Devoluciones);
                Assert.Equal("ENVIADA", dev.Devolucion.CodEstado);
                // The 5 units returned are added to the server's available stock (505). The credit
                // note carries 5 × 100 = 500 under the assigned number.
                Assert.Equal(505, t.Datos.Existencias.First(x => x.IdProducto == 1).Disponible);
                Assert.Contains(t.Datos.NotasCredito, x => x.NumDevolucion == "8001" && x.Monto == 500);

                NuevaDevolucion(t);
                // With the server stopped, the send is offered as pending. Accepting it prints a
                // ticket marked "Pendiente de envio" and flags the newest row OffLine.
                t.Servidor.StopAsync().GetAwaiter().GetResult();
                t.Ejecutar("back", "tap listDevoluciones 0 imgCmdEnviar");
                Assert.Contains("quedará pendiente de enviarse", t.Pantalla);
                t.Ejecutar("button positive");
                Assert.Contains("La devolución ha sido enviada a la impresora.", t.Pantalla);
                Assert.Contains("Pendiente de envio", t.Impreso);
                using (var db = t.Db())
                    Assert.True(db.Table<SivDevolucion>().OrderByDescending(x => x.IdLocal).First().OffLine);
            }
        }

        [Fact]
        public void Job82_ImprimirYReimprimir()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevaDevolucion(t);
                // Printing with no printer configured only warns, and the return stays sent.
                t.Ejecutar("back", "tap listDevoluciones 0 imgCmdEnviar", "button positive", "button positive",
                    "tap listDevoluciones 0 imgCmdPrint", "button positive");
                Assert.Contains("No se ha configurado ninguna impresora", t.Pantalla);

                t.ConfigurarImpresora();
                // Reloading the list after configuring the printer lets the same return be printed
                // again, this time marked REIMPRESION.
                t.Ejecutar("menu home", "menu nav_devoluciones", "tap listDevoluciones 0 imgCmdPrint", "button positive");
                Assert.Contains("La devolución ha sido enviada a la impresora.", t.Pantalla);
                Assert.Contains("REIMPRESION", t.Impreso);
                Assert.Contains("Numero: 8001", t.Impreso);
                Assert.Contains("P001 - ACETAMINOFEN 500 MG", t.Impreso);
                Assert.Contains("Lote L-P001-C", t.Impreso);
            }
        }
    
        [Fact]
        public void Job83_AnularPrerregistro()
        {
            using (var t = Telefono.EnInicio())
            {
                // A preregister only accepts lots close to expiry: lot 0 is rejected and lot 1 is
                // accepted.
                t.Ejecutar("menu home", "menu nav_devoluciones", "menu mnuDevolucionNuevaDevVencido", "tap layNombreCliente", "item VClientes_ListView 0",
                    "tap tvMotivoPreregistro", "tap tvTramite", "item lvItems 1", "menu dev_edit_menu_producto", "item listViewProductos 0",
                    "tap laySelectLote", "item lvItems 0", "type tvDevolver 4", "tap imgAceptar");
                Assert.Contains("En un preregistro solo se aceptan productos próximos a vencerse.", t.Pantalla);
                // Once the return has products, the preregister toggle is locked.
                t.Ejecutar("tap laySelectLote", "item lvItems 1", "tap imgAceptar", "back", "tap tvMotivoPreregistro");
                Assert.Contains("No es posible cambiar este campo cuando la devolución ya tiene productos.", t.Pantalla);

                t.Ejecutar("button positive", "back", "tap listDevoluciones 0 imgCmdEnviar", "button positive");
                // This holds the server's own object, so the assertion after annulling sees the
                // state the server gave it.
                var dev = Assert.Single(t.Datos.Devoluciones).Devolucion;
                Assert.Equal("PREREGISTRADA", dev.CodEstado);
                // Annulling a preregister goes through the server. The return then leaves the
                // list, and the footer drops to zero.
                t.Ejecutar("tap listDevoluciones 0 imgCmdAnular", "button positive");
                Assert.Contains("El prerregistro ha sido anulado en el servidor de Selridor.", t.Pantalla);
                Assert.Contains("[TextView lblCuentaDevs] 0 Devoluciones (0.00)", t.Pantalla);
                Assert.Equal("ANULADA", dev.CodEstado);
            }
        }

        [Fact]
        public void Job84_BorrarEnviadas_DejaLasPendientes()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevaDevolucion(t);
                t.Ejecutar("back", "tap listDevoluciones 0 imgCmdEnviar", "button positive", "button positive");
                NuevaDevolucion(t);
                // Only sent returns are deleted, with their lines. The pending one keeps its
                // single product line.
                t.Ejecutar("back", "menu mnuDevolucionBorrarFinalizados", "button positive");
                Assert.Contains("Se han eliminado 1 devoluciones.", t.Pantalla);
                Assert.Contains("[TextView lblCuentaDevs] 1 Devoluciones (500.00)", t.Pantalla);
                using (var db = t.Db())
                {
                    Assert.Equal("REGISTRADA", db.Table<SivDevolucion>().Single().CodEstado);
                    Assert.Single(db.Table<SivDevolucionProducto>().ToList());
                }
                // A second run with nothing sent to delete reports that and deletes nothing.
                t.Ejecutar("button positive", "menu mnuDevolucionBorrarFinalizados", "button positive");
                Assert.Contains("No hay devoluciones pendientes de eliminar.", t.Pantalla);
            }
        }

        [Fact]
        public void Job85_Encabezado_ClienteMotivoTramiteTipoYNotaInmediata()
        {
            using (var t = Telefono.EnInicio())
            {
                // The header enforces an order: reason needs the client, and procedure needs the
                // reason.
                t.Ejecutar("menu home", "menu nav_devoluciones", "menu mnuDevolucionNueva", "tap tvMotivo");
                Assert.Contains("Seleccione primero el cliente de la devolución.", t.Pantalla);
                t.Ejecutar("button positive", "tap layNombreCliente", "item VClientes_ListView 0", "tap tvTramite");
                Assert.Contains("[TextView tvCliente] C0001 - SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
                Assert.Contains("Seleccione primero el motivo de la devolución.", t.Pantalla);

                // Only damaged goods may be replaced; any other reason is credited.
                t.Ejecutar("button positive", "tap tvMotivo", "item lvItems 2", "tap tvTramite");
                Assert.Contains("[TextView tvTramite] NC", t.Pantalla);
                Assert.DoesNotContain("Tipo Trámite", t.Pantalla);
                // With Reposición the immediate-note toggle does not turn on, and the cost sheet
                // is not offered.
                t.Ejecutar("tap tvMotivo", "item lvItems 1", "tap tvTramite", "item lvItems 0", "tap tvNotaInmediata");
                Assert.Contains("[TextView tvTramite] Reposición", t.Pantalla);
                Assert.Contains("( ) Nota Inmediata", t.Pantalla);
                Assert.DoesNotContain("dev_edit_menu_costo", t.Pantalla);

                // With a credit note the immediate-note toggle turns on, and the cost sheet menu
                // appears.
                t.Ejecutar("tap tvTramite", "item lvItems 1", "tap tvNotaInmediata", "tap tvTipo", "item lvItems 1");
                Assert.Contains("(*) Nota Inmediata", t.Pantalla);
                Assert.Contains("[TextView tvTipo] Parcial", t.Pantalla);
                Assert.Contains("dev_edit_menu_costo", t.Pantalla);
                using (var db = t.Db())
                {
                    // Each header choice is saved as it is made, without an explicit save.
                    var dev = db.Table<SivDevolucion>().Single();
                    Assert.Equal("DAÑADO", dev.CodMotivo);
                    Assert.Equal("NC", dev.TipoTramite);
                    Assert.True(dev.AplicacionInmediata);
                    Assert.Equal(121, dev.Referencia);
                }
            }
        }

        [Fact]
        public void Job86_ProductoConLote_AgregarEditarYBorrar()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_devoluciones", "menu mnuDevolucionNueva", "tap layNombreCliente", "item VClientes_ListView 0",
                    "tap tvMotivo", "item lvItems 1", "menu dev_edit_menu_producto", "item listViewProductos 0", "tap imgAceptar");
                // A product cannot be added without a lot.
                Assert.Contains("toast: Seleccione el lote a devolver.", t.Pantalla);
                t.Ejecutar("tap laySelectLote", "item lvItems 0", "type tvDevolver 5", "tap imgAceptar");
                Assert.Contains("El producto está próximo a vencerse.", t.Pantalla);
                t.Ejecutar("tap laySelectLote", "item lvItems 1", "type tvDevolver  ", "tap imgAceptar");
                Assert.Contains("toast: Ingrese la cantidad a devolver.", t.Pantalla);

                // 12 units at the price from 10 up (90) bring back the bonus of 1 of the scale 12+1.
                t.Ejecutar("type tvDevolver 12", "tap imgAceptar", "back");
                Assert.Contains("[TextView tvBonif] 1", t.Pantalla);
                Assert.Contains("[TextView tvTotal] 990.00", t.Pantalla);

                // A lot typed by hand expires at the end of the month chosen.
                t.Ejecutar("tap gridDetalle 0 imgCmdAddLote", "tap laySelectLote", "item lvItems 2", "type tvNumero LX-9",
                    "tap laySelectMesVence", "item lvItems 11", "tap laySelectAnioVence", "item lvItems 2", "type tvDevolver 3", "tap imgAceptar");
                // The line's quantity adds up its lots: 12 + 3 = 15. Month item 11 and year item 2
                // give 31/12 of this year + 2.
                Assert.Contains("[TextView tvCant] 15", t.Pantalla);
                Assert.Contains("[TextView tvFecha] 31/12/" + (DateTime.Today.Year + 2), t.Pantalla);

                // Deleting a lot reduces the line to the remaining lot's 3 units. Deleting the
                // line then empties the grid and zeroes the total.
                t.Ejecutar("tap gridDetalle 0 imgBorrarLote", "button positive");
                Assert.Contains("[TextView tvCant] 3", t.Pantalla);
                Assert.DoesNotContain("L-P001-C", t.Pantalla);
                t.Ejecutar("tap gridDetalle 0 imgCmdBorrar", "button positive");
                Assert.Contains("PRODUCTOS DEVUELTOS (0)", t.Pantalla);
                Assert.Contains("[TextView tvTotal] 0.00", t.Pantalla);
                // Deleted lots are only flagged Deleted and stay in the table.
                using (var db = t.Db())
                    Assert.Equal(new[] { true, true }, db.Table<SivDevolucionProductoLote>().ToList().Select(x => x.Deleted));
            }
        }

        [Fact]
        public void Job87_DevolverPedidoCompleto_UnaSolaVez()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_devoluciones", "menu mnuDevolucionNueva", "tap layNombreCliente", "item VClientes_ListView 0",
                    "tap tvMotivo", "item lvItems 2", "menu dev_edit_menu_traer", "type tvPedido 9999", "tap imgAceptar");
                // An order or invoice that is not found in this branch is reported, and nothing is
                // added.
                Assert.Contains("No se encontró el pedido o la factura indicada en esta sucursal.", t.Pantalla);

                // Looking up by invoice 90001 finds order 5001 and brings in both of its lines, 33
                // units dispatched.
                t.Ejecutar("button positive", "menu dev_edit_menu_traer", "type tvFactura 90001", "tap imgAceptar");
                Assert.Contains("[TextView tvPedido] 5001", t.Pantalla);
                Assert.Contains("PRODUCTOS DEVUELTOS (2)", t.Pantalla);
                Assert.Contains("[TextView tvTotal] 4,800.00", t.Pantalla);
                Assert.Contains("[TextView tvDespachado] 33", t.Pantalla);

                // The bonus is part of the quantity returned: it goes back to stock once.
                t.Ejecutar("menu dev_edit_menu_enviar", "button positive", "button positive");
                Assert.Equal(533, t.Datos.Existencias.First(x => x.IdProducto == 1).Disponible);
                Assert.Equal(316, t.Datos.Existencias.First(x => x.IdProducto == 2).Disponible);

                // An order can be returned only once: a second return of 5001 is refused.
                t.Ejecutar("back", "menu mnuDevolucionNueva", "tap layNombreCliente", "item VClientes_ListView 0",
                    "tap tvMotivo", "item lvItems 2", "menu dev_edit_menu_traer", "type tvPedido 5001", "tap imgAceptar");
                Assert.Contains("El pedido ya fue devuelto.", t.Pantalla);
            }
        }

        [Fact]
        public void Job88_Notas()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevaDevolucion(t);
                // Notes are written straight to the stored return.
                t.Ejecutar("menu dev_edit_menu_notas", "type txtInput Cajas golpeadas", "tap imgAceptar");
                Assert.Contains("Las notas han sido actualizadas.", t.Pantalla);
                Assert.Contains("[TextView tvNotas] Cajas golpeadas", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal("Cajas golpeadas", db.Table<SivDevolucion>().Single().Nota);
            }
        }

        [Fact]
        public void Job89_Costo_VinetaConNotaInmediata()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevaDevolucion(t);
                // The sticker amount cannot be edited unless the immediate note is on.
                t.Ejecutar("menu dev_edit_menu_costo", "tap devolucion_ec_ve_txt_vineta");
                Assert.DoesNotContain("Monto Viñeta", t.Pantalla);

                t.Ejecutar("back", "tap tvNotaInmediata", "menu dev_edit_menu_costo", "tap devolucion_ec_ve_txt_vineta", "type txtInput 100", "tap imgAceptar");
                // The sales total is the cost total less the sticker amount: 500 − 100 = 400. Both
                // values are stored on save.
                Assert.Contains("[TextView devolucion_ec_cs_txt_total] 500.00", t.Pantalla);
                Assert.Contains("[TextView devolucion_ec_ve_txt_total] 400.00", t.Pantalla);
                t.Ejecutar("menu MenuItemGuardar");
                Assert.Contains("== MainActivity: Editar devolución ==", t.Pantalla);
                using (var db = t.Db())
                {
                    var dev = db.Table<SivDevolucion>().Single();
                    Assert.Equal(100, dev.MontoVinieta);
                    Assert.Equal(400, dev.TotalVen);
                }
            }
        }

        [Fact]
        public void Job90_EnviarEImprimirDesdeElEditorYFichas()
        {
            using (var t = Telefono.EnInicio())
            {
                t.ConfigurarImpresora();
                // A return with no products cannot be sent.
                t.Ejecutar("menu home", "menu nav_devoluciones", "menu mnuDevolucionNueva", "tap layNombreCliente", "item VClientes_ListView 0",
                    "tap tvMotivo", "item lvItems 2", "menu dev_edit_menu_enviar");
                Assert.Contains("La devolución no tiene productos a devolver.", t.Pantalla);

                t.Ejecutar("button positive", "back", "back");
                NuevaDevolucion(t);
                t.Ejecutar("menu dev_edit_menu_enviar", "button positive");
                Assert.Contains("se le ha asignado el número 8001", t.Pantalla);
                Assert.Contains("[TextView tvNumero] 8001", t.Pantalla);
                // Once sent, the editor no longer offers adding products.
                Assert.DoesNotContain("dev_edit_menu_producto", t.Pantalla);

                t.Ejecutar("button positive", "menu dev_edit_menu_imprimir", "button positive");
                Assert.Contains("La devolución ha sido enviada a la impresora.", t.Pantalla);
                Assert.Contains("Numero: 8001", t.Impreso);

                // The product sheet, client sheet and receivables screen open from the editor, and
                // back returns to it.
                Assert.Contains("== MainActivity: Ficha del producto ==", t.Ejecutar("button positive", "tap gridDetalle 0 imgCmdFicha"));
                Assert.Contains("== MainActivity: Ficha del cliente ==", t.Ejecutar("back", "tap imgInfoCliente"));
                Assert.Contains("== MainActivity: Cuentas por cobrar ==", t.Ejecutar("back", "tap imgInfoCxC"));
            }
        }

        [Fact]
        public void Job90_Enviar_ObservaElLoteTecleadoFueraDePolitica()
        {
            using (var t = Telefono.Nuevo())
            {
                // The policy parameter is changed in the local database before signing in, and the
                // sign-in is done here by hand.
                using (var db = t.Db())
                    db.Execute("update Param set Valor = ? where Nombre = ?", "false", "PoliticaVencidosObligatoria");
                // The typed lot uses the first month and year items. The send then reports it as
                // outside the expiry policy.
                t.Ejecutar("type user_login vend1", "type password 1234", "tap sign_in_button",
                    "menu home", "menu nav_devoluciones", "menu mnuDevolucionNuevaDevVencido", "tap layNombreCliente", "item VClientes_ListView 0",
                    "tap tvTramite", "item lvItems 1", "menu dev_edit_menu_producto", "item listViewProductos 0", "tap laySelectLote", "item lvItems 2",
                    "type tvNumero LX-1", "tap laySelectMesVence", "item lvItems 0", "tap laySelectAnioVence", "item lvItems 0",
                    "type tvDevolver 2", "tap imgAceptar", "back", "menu dev_edit_menu_enviar");
                Assert.Contains("El lote LX-1 de P001 - ACETAMINOFEN 500 MG X 100 TAB está fuera de la política de vencimientos.", t.Pantalla);
            }
        }
}
}
