using System;
using System.IO;
using System.Linq;
using MobileDataModel.DTO;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Clientes, the client card and the client and seller queries (jobs 52, 96-105, 110-112).
    /// </summary>
    public class ClientesTests
    {
        /// <summary>
        /// The caller owns the returned phone and must dispose of it, as each test does with using.
        /// </summary>
        private static Telefono EnClientes()
        {
            var t = Telefono.EnInicio();
            t.Ejecutar("menu home", "menu nav_clientes");
            return t;
        }

        [Fact]
        public void Job096_Clientes_ListaYBusqueda()
        {
            using (var t = EnClientes())
            {
                Assert.Contains("[TextView VClientes_txtCuentaRegistros] 3 Clientes", t.Pantalla);
                // "sur" matches one of the three clients. "c0002" in lower case must still find
                // code C0002, and blank text restores all three.
                t.Ejecutar("type VClientes_txtBuscar sur");
                Assert.Contains("[TextView VClientes_txtCuentaRegistros] 1 Clientes", t.Pantalla);
                Assert.Contains("SUC. SUR/FARMACIA CENTRAL", t.Pantalla);
                t.Ejecutar("type VClientes_txtBuscar c0002");
                Assert.Contains("PRINCIPAL/DISTRIBUIDORA LA PAZ", t.Pantalla);
                Assert.DoesNotContain("FARMACIA CENTRAL", t.Pantalla);
                t.Ejecutar("type VClientes_txtBuscar zzz");
                Assert.Contains("[ListView VClientes_ListView] 0 filas", t.Pantalla);
                t.Ejecutar("type VClientes_txtBuscar ");
                Assert.Contains("[TextView VClientes_txtCuentaRegistros] 3 Clientes", t.Pantalla);
            }
        }

        [Fact]
        public void Job097_FichaCliente_DatosSaldosYNotas()
        {
            using (var t = EnClientes())
            {
                t.Ejecutar("item VClientes_ListView 0");
                Assert.Contains("== MainActivity: Ficha del cliente ==", t.Pantalla);
                Assert.Contains("[TextView txtCliente] C0001 - SUC. NORTE/FARMACIA CENTRAL", t.Pantalla);
                Assert.Contains("[TextView txtPrecio] Precio de venta (lista)", t.Pantalla);
                // Available credit on the card is 50,000 − 8,261.50 = 41,738.50, leaving notes
                // out, unlike the Cuentas por cobrar screen.
                Assert.Contains("[TextView txtSaldo] 8,261.50", t.Pantalla);
                Assert.Contains("[TextView txtDisponible] 41,738.50", t.Pantalla);
                Assert.Contains("[TextView txtDescuento] PRV1: 3.00%", t.Pantalla);
                Assert.Contains("[TextView txtSaldoNotasDebito] 250.00", t.Pantalla);
                t.Ejecutar("tap tabNotas");
                Assert.Contains("[ListView listViewNotasCliente] 2 filas", t.Pantalla);
                Assert.Contains("Cliente puntual en sus pagos.", t.Pantalla);
            }
        }

        [Fact]
        public void Job098_FichaCliente_FacturasYNotasConSaldo()
        {
            using (var t = EnClientes())
            {
                // Only the local copy changes. The card balance drops by 4,000, from 8,261.50 to
                // 4,261.50, and the 90001 change is the whole difference.
                using (var db = t.Db())
                    db.Execute("update FacturaDTO set Saldo = ? where NoFactura = ?", 800, "90001");
                t.Ejecutar("item VClientes_ListView 0", "tap txtSaldo");
                Assert.Contains("== MainActivity: Facturas con saldo ==", t.Pantalla);
                Assert.Contains("[TextView txtSaldo] 4,261.50", t.Pantalla);
                Assert.Contains("[ListView lvListaFacturas] 2 filas", t.Pantalla);
                Assert.Contains("[TextView tvNoFactura] 90002", t.Pantalla);
                t.Ejecutar("back", "tap txtSaldoNotasCredito");
                Assert.Contains("[TextView itemNotaCredito_tvNumero] NC-0001", t.Pantalla);
                t.Ejecutar("back", "tap txtSaldoNotasDebito");
                Assert.Contains("[TextView itemNotaDebito_tvNumero] ND-0001", t.Pantalla);
                Assert.Contains("[TextView itemNotaDebito_tvSaldo] 250.00", t.Pantalla);
            }
        }

        [Fact]
        public void Job099_SincronizarCliente_TraeLosSaldosDelServidor()
        {
            using (var t = EnClientes())
            {
                // These edits are made to the server's data, not the local database, so only the
                // sync can bring 800 and 0 onto the phone.
                t.Datos.Facturas.First(x => x.NoFactura == "90001").Saldo = 800;
                t.Datos.NotasDebito.First(x => x.Numero == "ND-0001").Saldo = 0;
                t.Ejecutar("item VClientes_ListView 0", "menu nav_ficha_cliente_sincronizar");
                Assert.Contains("La sincronización ha finalizado.", t.Pantalla);
                t.Ejecutar("button positive");
                Assert.Contains("[TextView txtSaldo] 4,261.50", t.Pantalla);
                Assert.Contains("[TextView txtSaldoNotasDebito] 0.00", t.Pantalla);
                // The synced balance must also be written to the local table, not only shown.
                using (var db = t.Db())
                    Assert.Equal(800m, db.Table<FacturaDTO>().ToList().Single(x => x.NoFactura == "90001").Saldo);
            }
        }

        [Fact]
        public void Job099_102_104_SinServidor_AvisaYNoCambiaDePantalla()
        {
            using (var t = EnClientes())
            {
                t.Ejecutar("item VClientes_ListView 0");
                // The server stays down for the rest of the test, so every action below must fail
                // with the out-of-coverage notice.
                t.Servidor.StopAsync().GetAwaiter().GetResult();
                foreach (var m in new[] { "nav_ficha_cliente_sincronizar", "nav_ficha_cliente_consulta_pedidos" })
                {
                    t.Ejecutar("menu " + m);
                    Assert.Contains("fuera de cobertura", t.Pantalla);
                    t.Ejecutar("button positive");
                    Assert.Contains("== MainActivity: Ficha del cliente ==", t.Pantalla);
                }
                // The invoice detail also needs the server, and the failure must leave the user on
                // Cuentas por cobrar.
                t.Ejecutar("back", "tap VClientes_ListView 0 imgCmdCxC", "item listViewFacturas 0");
                Assert.Contains("fuera de cobertura", t.Pantalla);
                Assert.Contains("== MainActivity: Cuentas por cobrar ==", t.Pantalla);
            }
        }

        [Fact]
        public void Job100_CxC_FacturasNotasYDisponible()
        {
            using (var t = EnClientes())
            {
                t.Ejecutar("tap VClientes_ListView 0 imgCmdCxC");
                Assert.Contains("== MainActivity: Cuentas por cobrar ==", t.Pantalla);
                Assert.Contains("[TextView txtLabelFacturas] FACTURAS (2)", t.Pantalla);
                Assert.Contains("[TextView txtLabelNCs] NCS (1)", t.Pantalla);
                Assert.Contains("[TextView txtLabelNDs] NDS (1)", t.Pantalla);
                // Limit 50,000 - invoices 8,261.50 - debit notes 250 + credit notes 300.
                Assert.Contains("[TextView txt_consulta_cxc_disponible] 41,788.50", t.Pantalla);
                Assert.Contains("[TextView cliItemList_tvSaldoTotal] 4,896.00", t.Pantalla);
            }
        }

        [Fact]
        public void Job101_CxC_FiltroPorFechasYSaldoPendiente()
        {
            using (var t = EnClientes())
            {
                // The switch toggles. The first check turns the pending-balance filter off, and
                // the second check turns it back on.
                t.Ejecutar("tap VClientes_ListView 0 imgCmdCxC", "tap imgFiltros", "tap layRecibosFacsDocFechaDesde",
                    "date " + DateTime.Today.AddDays(-100).ToString("yyyy-MM-dd"), "check switchFiltroConSaldo", "tap imgRecibosFacsDocAceptar");
                // Without the pending-balance filter the paid invoice comes too.
                Assert.Contains("[TextView txtLabelFacturas] FACTURAS (3)", t.Pantalla);
                Assert.Contains("89990", t.Pantalla);
                t.Ejecutar("tap imgFiltros", "check switchFiltroConSaldo", "tap layRecibosFacsDocFechaDesde",
                    "date " + DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd"), "tap imgRecibosFacsDocAceptar");
                // With a ten-day window and the filter on, only invoice 90002 and no debit notes
                // remain.
                Assert.Contains("[TextView txtLabelFacturas] FACTURAS (1)", t.Pantalla);
                Assert.Contains("[TextView txtLabelNDs] NDS (0)", t.Pantalla);
                Assert.Contains("90002", t.Pantalla);
            }
        }

        [Fact]
        public void Job102_ConsultaFactura_Detalle()
        {
            using (var t = EnClientes())
            {
                t.Ejecutar("tap VClientes_ListView 0 imgCmdCxC", "item listViewFacturas 0");
                Assert.Contains("== MainActivity: Consulta de factura ==", t.Pantalla);
                Assert.Contains("[TextView tvFactura] 90001", t.Pantalla);
                Assert.Contains("[TextView tvDetalles] DETALLES DE LA FACTURA (2)", t.Pantalla);
                Assert.Contains("[TextView tvDetalle] IBUPROFENO 400 MG X 50 TAB", t.Pantalla);
                Assert.Contains("[TextView tvTotal] 2,100.00", t.Pantalla);
            }
        }

        [Fact]
        public void Job103_Vencidos_ListaEImpresion()
        {
            using (var t = EnClientes())
            {
                t.Ejecutar("tap VClientes_ListView 0 imgCmdVencido");
                Assert.Contains("== MainActivity: Productos vencidos ==", t.Pantalla);
                Assert.Contains("(3 productos, 3 lotes)", t.Pantalla);
                Assert.Contains("[TextView tvLote] L-P002-A", t.Pantalla);
                // The lot expired ten days ago, so days to expiry is −10, matching the printed row
                // below.
                Assert.Contains("[TextView tvDpv] -10", t.Pantalla);
                t.Ejecutar("menu action_print");
                Assert.Contains("No se ha configurado ninguna impresora", t.Pantalla);

                // After the printer is set, the screen is opened again from the menu before
                // printing.
                t.ConfigurarImpresora();
                t.Ejecutar("menu home", "menu nav_clientes", "tap VClientes_ListView 0 imgCmdVencido", "menu action_print");
                Assert.Contains("Cliente : SUC. NORTE/FARMACIA CENTRAL", t.Impreso);
                var vence = DateTime.Today.AddDays(-10).ToString("dd/MM/yy");
                // The print layout uses fixed-width columns, so the spacing in this line must
                // match exactly.
                Assert.Contains("L-P002-A      " + vence + " 5001          -10      20", t.Impreso);
            }
        }

        [Fact]
        public void Job104_105_PedidosRecientesYProductosMasComprados()
        {
            using (var t = EnClientes())
            {
                t.Ejecutar("item VClientes_ListView 0", "menu nav_ficha_cliente_consulta_pedidos");
                Assert.Contains("== MainActivity: Pedidos recientes ==", t.Pantalla);
                Assert.Contains("[ListView lvDetalle] 3 filas", t.Pantalla);
                Assert.Contains("[TextView label_estadoreciente] Por validar", t.Pantalla);
                Assert.Contains("[TextView label_causaestado] Precio especial", t.Pantalla);

                t.Ejecutar("back", "menu nav_ficha_productos_mas_comprados");
                Assert.Contains("== MainActivity: Productos más comprados ==", t.Pantalla);
                Assert.Contains("[ListView lvDetalle] 4 filas", t.Pantalla);
                var filas = t.Pantalla.Substring(t.Pantalla.IndexOf("[ListView lvDetalle]"));
                // P001 must appear and come before P004. The lower bound 0 fails if P001 is
                // absent.
                Assert.InRange(filas.IndexOf("P001"), 0, filas.IndexOf("P004"));
                Assert.Contains("[TextView tvCant] 30", filas);
            }
        }

        [Fact]
        public void Job110_Ventas_PeriodosRangoEImpresion()
        {
            using (var t = Telefono.EnInicio())
            {
                t.ConfigurarImpresora();
                t.Ejecutar("menu home", "menu nav_inicio", "tap imgVentas", "menu action_hoy");
                Assert.Contains("[TextView tvInfo] No hay ventas registradas.", t.Pantalla);
                Assert.Contains("No hay registros para imprimir", t.Ejecutar("menu action_print"));

                // The first button closes the nothing-to-print message. Refreshing a range with no
                // start date must ask for one.
                t.Ejecutar("button positive", "menu action_rangofechas", "tap imgRefrescar");
                Assert.Contains("Seleccione la fecha inicial.", t.Pantalla);
                t.Ejecutar("button positive", "tap layFechaDesde", "date " + DateTime.Today.AddDays(-90).ToString("yyyy-MM-dd"), "tap imgRefrescar");
                // vend2's invoiced order and the order still to validate are left out.
                Assert.Contains("[TextView tvInfo] 4 pedidos facturados.", t.Pantalla);
                Assert.Contains("[TextView tvTotal] 14,061.50", t.Pantalla);

                t.Ejecutar("menu action_print");
                Assert.Contains("El listado ha sido enviado a la impresora.", t.Pantalla);
                // The client name is cut to its first 20 characters to fit the printed column.
                Assert.Contains("5003    " + DateTime.Today.AddDays(-20).ToString("dd/MM/yy") + " SUC. SUR/FARMACIA CE   1,200.00", t.Impreso);
                Assert.Contains("Total:      14,061.50", t.Impreso);
            }
        }

        [Fact]
        public void Job111_Cobros_RecibosFormasDePagoEImpresion()
        {
            using (var t = Telefono.EnInicio())
            {
                // A dollar receipt from three days ago: outside the day, inside a week's range.
                t.Datos.Recibos.Add(new SelridorServer.ReciboGuardado
                {
                    Vendedor = "vend1",
                    Recibo = new ReciboColectorDTO { Numero = 7002, Fecha = long.Parse(DateTime.Today.AddDays(-3).ToString("yyyyMMdd") + "100000"), TotalRecibo = 3662, NombreCliente = "PRINCIPAL/DISTRIBUIDORA LA PAZ", CodEstado = "PAGADO" },
                    FormasPago = { new ReciboDetFormaPagoDTO { CodFormaPago = "EFEC", DescFormaPago = "Efectivo", CodMoneda = "USD", DescMoneda = "Dólares", Monto = 100, MontoNacional = 3662 } }
                });
                t.ConfigurarImpresora();
                // The day view shows only today's receipt 7001, not the one from three days ago.
                t.Ejecutar("menu home", "menu nav_inicio", "tap imgCartera", "menu action_cobro_dia");
                Assert.Contains("[TextView txtLabelCobros] RECIBOS (1)", t.Pantalla);
                Assert.Contains("[TextView tvRecibo] 7001", t.Pantalla);

                t.Ejecutar("menu action_cobro_filtrosAvanzados", "tap layCobroConsultaFechaDesde", "date " + DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"),
                    "tap imgCobroConsultaRefrescar", "tap tabPagos");
                Assert.Contains("[TextView txtLabelCobros] RECIBOS (2)", t.Pantalla);
                // The range header uses day and month without leading zeros.
                Assert.Contains("Cobro del " + DateTime.Today.AddDays(-7).ToString("d/M/yyyy") + " al " + DateTime.Today.ToString("d/M/yyyy"), t.Pantalla);
                Assert.Contains("[TextView tvMoneda] Dólares", t.Pantalla);
                // 1,200 from receipt 7001 plus 3,662 from the dollar receipt = 4,862.
                Assert.Contains("[TextView tvTotalConsultaCobroPagos] TOTAL: 4,862.00", t.Pantalla);

                t.Ejecutar("menu action_imprimir");
                Assert.Contains("7001    " + DateTime.Today.ToString("dd/MM/yy") + " SUC. NORTE/FARMACIA    1,200.00", t.Impreso);
                // The currency name is printed as "Dolare", cut to six characters and without the
                // accent.
                Assert.Contains("Efectivo       Dolare       100.00      3,662.00", t.Impreso);
            }
        }

        [Fact]
        public void Job52_112_TasasDeCambioDesdeRecibos()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_recibos", "menu menu_consulta_tasas");
                Assert.Contains("== MainActivity: Tasas de cambio ==", t.Pantalla);
                // Carriage returns are removed so that the multi-line match does not depend on the
                // line endings of the screen dump. The rate 36.62 is the one behind 3,662 = 100
                // USD.
                Assert.Contains("[TextView tvCodMoneda] USD\n        [TextView tvFecha] " + DateTime.Today.ToString("dd/MM/yyyy") + "\n        [TextView tvTasa] 36.62", t.Pantalla.Replace("\r", ""));
            }
        }
    }
}
