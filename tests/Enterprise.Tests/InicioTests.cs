using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorraNex.Database;
using DorraNex.Utils;
using MobileDataModel.DTO;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The update check at start and Inicio's actions: refreshing order and receipt states, and the cards' jumps (jobs 2, 14-16).
    /// </summary>
    public class InicioTests
    {
        /// <summary>
        /// A new console over the same folder stands in for restarting the app, so the update check
        /// runs again.
        /// </summary>
        private static string Reiniciar(Telefono t)
        {
            return new Android.Consola(typeof(BraviRia.Resource).Assembly, t.Dir).Iniciar();
        }

        [Fact]
        public void Job02_Actualizacion_VersionNuevaSeDescargaYSePideInstalar()
        {
            using (var t = Telefono.Nuevo())
            {
                // When the server offers no newer version, the start shows neither an installer
                // nor a dialog.
                var pantalla = Reiniciar(t);
                Assert.DoesNotContain("instalador", pantalla);
                Assert.DoesNotContain("diálogo", pantalla);

                t.Datos.VersionDroid = "beta";
                // A version string that is not a number reports the download error and leaves no
                // installer file behind.
                Assert.Contains("Error descargando el archivo de versiones.", Reiniciar(t));
                Assert.False(File.Exists(Path.Combine(t.Dir, "garmevan.apk")));

                t.Datos.VersionDroid = "1.0.1";
                pantalla = Reiniciar(t);
                // A newer version is downloaded into the phone's folder and offered for install.
                // The login screen still appears.
                Assert.Contains("instalador: ¿Desea instalar esta aplicación? file://" + Path.Combine(t.Dir, "garmevan.apk"), pantalla);
                Assert.True(File.Exists(Path.Combine(t.Dir, "garmevan.apk")));
                Assert.Contains("user_login", pantalla);

                // The earlier download is removed so that 1.1 has to be fetched again, and 1.1 is
                // offered as newer too.
                File.Delete(Path.Combine(t.Dir, "garmevan.apk"));
                t.Datos.VersionDroid = "1.1";
                Assert.Contains("instalador: ¿Desea instalar esta aplicación?", Reiniciar(t));
            }
        }

        [Fact]
        public void Job14_Inicio_RefrescaLosEstadosDePedidos()
        {
            using (var t = Telefono.Nuevo())
            {
                // The local approved order is matched on the server by its mobile number (4242).
                using (var db = t.Db())
                    db.Insert(new SfaPedido { CodEstado = "APROBADO", Fecha = DateTime.Today.ToInt(), NumeroMovil = 4242, Total = 300 });
                t.Datos.Pedidos.Add(new SelridorServer.PedidoGuardado { Vendedor = "vend1",
                    Pedido = new PedidoDTO { Id = 42, NumeroMovil = 4242, NumeroCentral = 9042, CodEstado = "RECHAZADO", DescEstado = "Rechazado", Total = 300 } });
                t.Ejecutar("type user_login vend1", "type password 1234", "tap sign_in_button");
                Assert.Contains("[TextView tvCantAP] 1", t.Pantalla);

                // Refreshing copies the server's state and central number into the local order,
                // and the card counts and the per-state totals move with it.
                t.Ejecutar("tap imgRefreshPedidos");
                Assert.Contains("[TextView tvCantAP] 0", t.Pantalla);
                Assert.Contains("[TextView tvCantRE] 1", t.Pantalla);
                Assert.Contains("Aprobado=0, Rechazado=300", t.Pantalla);
                using (var db = t.Db())
                {
                    var p = db.Table<SfaPedido>().Single();
                    Assert.Equal(("RECHAZADO", 9042), (p.CodEstado, p.NumeroCentral));
                    db.Insert(new SfaPedido { CodEstado = "APROBADO", Fecha = DateTime.Today.ToInt(), NumeroMovil = 4343, Total = 100 });
                }
                // An approved local order the server does not know (4343) makes the refresh report
                // an error.
                t.Ejecutar("tap imgRefreshPedidos");
                Assert.Contains("Error al refrescar pedidos.\r\nEl pedido no existe en la oficina central.", t.Pantalla);
            }
        }

        [Fact]
        public void Job15_Inicio_RefrescaLosEstadosDeRecibos()
        {
            using (var t = Telefono.Nuevo())
            {
                using (var db = t.Db())
                {
                    // Only receipt 77 exists on the server, so only it is refreshed. Receipt 78
                    // stays as it is and still counts under tvCantEL_R.
                    db.Insert(new SccReciboColector { Id = 77, CodEstado = "PAGADO", Fecha = DateTime.Now.ToLong(), TotalRecibo = 500 });
                    db.Insert(new SccReciboColector { Id = 78, CodEstado = "REGISTRADO", Fecha = DateTime.Now.ToLong(), TotalRecibo = 20 });
                }
                t.Datos.Recibos.Add(new SelridorServer.ReciboGuardado { Vendedor = "vend1",
                    Recibo = new ReciboColectorDTO { Id = 77, ObjEstadoID = 3, CodEstado = "ANULADO", DescEstado = "Anulado", TotalRecibo = 500 } });
                t.Ejecutar("type user_login vend1", "type password 1234", "tap sign_in_button", "tap imgRefreshRecibos");

                Assert.Contains("Se han refrescado 1 recibos.", t.Pantalla);
                Assert.Contains("[TextView tvCantPA_R] 0", t.Pantalla);
                Assert.Contains("[TextView tvCantAN_R] 1", t.Pantalla);
                Assert.Contains("[TextView tvCantEL_R] 1", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal("ANULADO", db.Table<SccReciboColector>().Single(x => x.Id == 77).CodEstado);
            }
        }

        [Fact]
        public void Job16_Inicio_LasTarjetasLlevanASusListasYConsultas()
        {
            using (var t = Telefono.EnInicio())
            {
                // Each card opens its own screen, and back always returns to Inicio.
                foreach (var (img, titulo) in new[] { ("imgPedidos", "Pedidos"), ("imgRecibos", "Recibos"), ("imgDevoluciones", "Devoluciones"),
                    ("imgVentas", "Historial de ventas"), ("imgCartera", "Consulta de cobros") })
                {
                    t.Ejecutar("tap " + img);
                    Assert.Contains("== MainActivity: " + titulo + " ==", t.Pantalla);
                    t.Ejecutar("back");
                    Assert.Contains("== MainActivity: Inicio ==", t.Pantalla);
                }
            }
        }

        [Fact]
        public async Task Inicio_SinPendientesOSinServidorAvisaYNoCambiaNada()
        {
            using (var t = Telefono.EnInicio())
            {
                // With no pending orders, the refresh only warns. With no receipts to refresh, it
                // reports 0.
                t.Ejecutar("tap imgRefreshPedidos");
                Assert.Contains("No hay pedidos pendientes de refrescarse.", t.Pantalla);
                t.Ejecutar("button positive", "tap imgRefreshRecibos");
                Assert.Contains("Se han refrescado 0 recibos.", t.Pantalla);
                t.Ejecutar("button positive");

                await t.Servidor.StopAsync();
                // With the server down, these three actions warn about coverage and stay on
                // Inicio. "screen" redraws the screen before the check.
                foreach (var img in new[] { "imgRefreshPedidos", "imgVentas", "imgCartera" })
                {
                    t.Ejecutar("tap " + img, "screen");
                    Assert.Contains("fuera de cobertura o el servidor no está disponible", t.Pantalla);
                    Assert.Contains("== MainActivity: Inicio ==", t.Pantalla);
                    t.Ejecutar("button positive");
                }
                // The receipts refresh reports the lost server with a different message.
                t.Ejecutar("tap imgRefreshRecibos");
                Assert.Contains("No hay conexión disponible con el servidor Selridor", t.Pantalla);
            }
        }
    }
}
