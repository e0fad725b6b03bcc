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
            t.Ejecutar("menu home", "menu nav_pedidos", "menu agregarPedido", "tap layNombreCliente", "item VClientes_ListView " + cliente);
            foreach (var (fila, cant) in productos)
                t.Ejecutar("menu action_agregarProducto", "item listViewProductos " + fila, "type txtCantidad " + cant, "tap imgAceptar", "back");
        }

        // Leaves the editor saving, back on the order list.
        static string Guardar(Telefono t) => t.Ejecutar("back", "button positive");

        static string Enviar(Telefono t) => t.Ejecutar("menu action_enviarPedido", "button positive");

        static void ConfigurarImpresora(Telefono t)
        {
            t.Ejecutar("menu home", "menu nav_preferencias", "tap txtPrinter", "item listViewPrinters 0",
                "select spinTipoImpresora 2", "tap cmdCfgGuardar", "button positive");
        }

        static T[] Tabla<T>(Telefono t) where T : new()
        {
            using (var db = new SQLiteConnection(Path.Combine(t.Dir, "localdb.db3")))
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
                Assert.Contains("[TextView txtCuentaRegistros] 2 Pedidos (1,659.00)", t.Pantalla);
                Assert.Contains("[TextView label_pedido_total] 759.00", t.Pantalla);
                Assert.Contains("<icon_registrado2>", t.Pantalla);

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
                Assert.Contains("No hay pedidos finalizados que puedan ser eliminados.", t.Ejecutar("menu eliminarTodos"));

                t.Ejecutar("button positive");
                NuevoPedido(t, 2, (2, 3));
                Enviar(t);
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
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
                t.Ejecutar("tap listViewPedidos 0 cmdenviar", "button positive");
                Assert.Contains("Pedido Enviado", t.Pantalla);
                Assert.Contains("El pedido ha sido facturado.", t.Pantalla);

                var g = t.Datos.Pedidos.Last();
                Assert.Equal("FACTURADO", g.Pedido.CodEstado);
                Assert.Equal(900, g.Pedido.Total);
                t.Ejecutar("button negative");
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
                t.Ejecutar("menu action_condicionesPedido", "type txtPedidoCondicionado Entregar el lunes", "tap btnAceptar");
                Enviar(t);
                Assert.Contains("Estado: Por validar", t.Pantalla);
                Assert.Contains("Causa: Pedido condicionado", t.Pantalla);
                t.Ejecutar("button negative", "back");
                Assert.Contains("<icon_porvalidar2>", t.Pantalla);
                Assert.DoesNotContain("cmddelete", t.Pantalla);
                Assert.DoesNotContain("cmdanulapedido", t.Pantalla);

                var g = t.Datos.Pedidos.Last().Pedido;
                g.CodEstado = "APROBADO";
                g.DescEstado = "Aprobado";
                t.Ejecutar("menu refrescarPedidos");
                Assert.Contains("1 pedidos han sido refrescados.", t.Pantalla);
                t.Ejecutar("button positive", "tap listViewPedidos 0 cmdanulapedido");
                Assert.Contains("¿Confirma que desea anular el pedido", t.Pantalla);
                t.Ejecutar("button positive");
                Assert.Contains("El pedido ha sido anulado", t.Pantalla);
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
                Assert.Contains("No hay pedidos pendientes de refrescarse.", t.Ejecutar("menu refrescarPedidos"));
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

                ConfigurarImpresora(t);
                t.Ejecutar("menu home", "menu nav_pedidos", "tap listViewPedidos 0 cmdprint_comando", "button positive");
                Assert.Contains("El pedido ha sido enviado a la impresora.", t.Pantalla);
                Assert.Contains("P001 ACETAMINOFEN", t.Impreso);
                Assert.Contains("900.00", t.Impreso);
            }
        }

        [Fact]
        public void Job27_FichaYCxCDelClienteDelPedido()
        {
            using (var t = Telefono.EnInicio())
            {
                NuevoPedido(t, 0, (0, 10));
                Guardar(t);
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
    }
}

