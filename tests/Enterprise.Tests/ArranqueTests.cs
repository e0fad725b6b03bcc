/*
 * Drives a simulated phone through start, key, sign-in and menu screens with text commands, and
 * asserts on the rendered screen text in t.Pantalla. Telefono.Nuevo gives a fresh device; unless
 * preparado is false, it is already set up with a saved user. Telefono.EnInicio is used where a
 * test starts from the main screen. Each test disposes its phone through using. Commands such as
 * "tap", "type", "menu", "back" and "button positive" act on views named by their ids. t.Datos
 * exposes the fake server's data so tests can check what reached it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DorraNex.Database;
using DorraNex.Utils;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Start, connection settings, access key, sign-in, navigation and the Inicio dashboard (jobs 1, 3-5, 7-10, 12, 13).
    /// </summary>
    public class ArranqueTests
    {
        [Fact]
        public void Job01_Arranque_MuestraLaClaveDeAccesoEnUnTelefonoNuevoYElIngresoConElUsuarioGuardado()
        {
            // An unprepared device has no access key yet, so the login screen shows the key field
            // and no user field.
            using (var t = Telefono.Nuevo(preparado: false))
            {
                Assert.Contains("== LoginActivity", t.Pantalla);
                Assert.Contains("[AutoCompleteTextView clave_acceso]", t.Pantalla);
                Assert.DoesNotContain("user_login", t.Pantalla);
            }
            // A prepared device skips the key and fills the user field with the saved login vend1.
            using (var t = Telefono.Nuevo())
            {
                Assert.Contains("[AutoCompleteTextView user_login] \"vend1\"", t.Pantalla);
                Assert.DoesNotContain("clave_acceso", t.Pantalla);
            }
        }

        [Fact]
        public void Job05_Conexion_SinUrlSeRechazaYConUrlQuedaGuardada()
        {
            using (var t = Telefono.Nuevo(preparado: false))
            {
                // Accepts the first dialog; the seven logo taps must come before fabCnn in this
                // sequence for the connection form to be reached.
                t.Ejecutar("button positive");
                for (int i = 0; i < 7; i++)
                    t.Ejecutar("tap logoImage");
                // The typed value is blank, which the form rejects as a missing URL.
                t.Ejecutar("tap fabCnn", "type vwInfoConexion_txtUrlWS  ", "tap vwInfoConexion_imgAceptar");
                Assert.Contains("toast: La URL del web service es requerida", t.Pantalla);
                t.Ejecutar("type vwInfoConexion_txtUrlWS " + Telefono.Url, "tap vwInfoConexion_imgAceptar");
                Assert.Contains("toast: La información de conexión ha sido cambiada con éxito", t.Pantalla);
                // Key 1111 is the one the fake server accepts, as Job03 also shows.
                t.Ejecutar("type clave_acceso 1111", "tap verificar_clave_acceso");

                // The next start checks the version against the server that was set.
                var pantalla = new Android.Consola(typeof(BraviRia.Resource).Assembly, t.Dir).Iniciar();
                Assert.DoesNotContain("Error descargando el archivo de versiones", pantalla);
                Assert.Contains("user_login", pantalla);
            }
        }

        [Fact]
        public void Job03_ClaveDeAcceso_VaciaRechazadaYAceptada()
        {
            using (var t = Telefono.Nuevo(preparado: false))
            {
                // Sets the server URL so that the access key can be checked against it.
                t.ConfigurarConexion();
                Assert.Contains("toast: Favor ingresar clave de acceso.", t.Ejecutar("tap verificar_clave_acceso"));
                // A wrong key shows its message in msg_login rather than in a toast.
                Assert.Contains("[TextView msg_login] Clave de acceso inválida.", t.Ejecutar("type clave_acceso 9999", "tap verificar_clave_acceso"));
                t.Ejecutar("type clave_acceso 1111", "tap verificar_clave_acceso");
                Assert.Contains("[LinearLayout layoutLoginForm]", t.Pantalla);
                Assert.DoesNotContain("layoutEscribirClaveAcceso", t.Pantalla);
            }
        }

        [Fact]
        public void Job04_Ingreso_ContrasenaErradaYCorrectaConAvisoDeDocumentosSinEnviar()
        {
            using (var t = Telefono.Nuevo())
            {
                // The order goes straight into the device database, dated five days back and still
                // REGISTRADO, so sign-in finds one unsent document to report.
                using (var db = t.Db())
                    db.Insert(new SfaPedido { CodEstado = "REGISTRADO", Fecha = DateTime.Today.AddDays(-5).ToInt(), NumeroMovil = 4, Total = 150 });

                t.Ejecutar("type user_login vend1", "type password mala", "tap sign_in_button");
                Assert.Contains("[TextView msg_login] Usuario o contraseña incorrectos.", t.Pantalla);

                t.Ejecutar("type password 1234", "tap sign_in_button");
                Assert.Contains("== MainActivity: Inicio ==", t.Pantalla);
                // Polls up to 50 times at 100 ms, about five seconds, because the notice can reach
                // the server after Inicio has appeared.
                for (int i = 0; i < 50 && t.Datos.Avisos.Count == 0; i++)
                    Thread.Sleep(100);
                var aviso = Assert.Single(t.Datos.Avisos);
                Assert.Equal("vend1", aviso.Vendedor);
                Assert.Single(aviso.Documentos);

                // Offline the password is checked against the kept one, which is not kept as typed.
                using (var db = t.Db())
                    Assert.DoesNotContain("1234", db.Table<Settings>().First().Password);
                // With the server stopped, the restarted app has to check the password offline.
                t.Servidor.StopAsync().GetAwaiter().GetResult();
                var app = new Android.Consola(typeof(BraviRia.Resource).Assembly, t.Dir);
                app.Iniciar();
                app.Ejecutar("type password mala");
                Assert.Contains("Contraseña incorrecta.", app.Ejecutar("tap sign_in_button"));
                app.Ejecutar("type password 1234");
                Assert.Contains("== MainActivity: Inicio ==", app.Ejecutar("tap sign_in_button"));
            }
        }

        [Fact]
        public void Job07_09_10_Menu_CadaEntradaAbreSuPantalla()
        {
            using (var t = Telefono.EnInicio())
            {
                // Each entry is opened from the home menu and must show its own title; the last
                // entry returns to Inicio.
                foreach (var (item, titulo) in new[] { ("nav_pedidos", "Pedidos"), ("nav_recibos", "Recibos"), ("nav_depositos", "Depósitos"),
                    ("nav_devoluciones", "Devoluciones"), ("nav_clientes", "Clientes"), ("nav_productos", "Productos"),
                    ("nav_sincronizacion", "Sincronización"), ("nav_configuracion", "Configurar dispositivo"), ("nav_preferencias", "Preferencias"), ("nav_inicio", "Inicio") })
                {
                    t.Ejecutar("menu home", "menu " + item);
                    Assert.Contains("== MainActivity: " + titulo + " ==", t.Pantalla);
                }
            }
        }

        [Fact]
        public void Job07_Menu_SinSincronizarPideLaSincronizacion()
        {
            using (var t = Telefono.Nuevo(preparado: false))
            {
                t.ConfigurarConexion();
                // Signs in without ever synchronizing, so opening orders sends the user back to
                // Inicio with the request to sync.
                t.Ejecutar("type clave_acceso 1111", "tap verificar_clave_acceso",
                    "type user_login vend1", "type password 1234", "tap sign_in_button", "menu home", "menu nav_pedidos");
                Assert.Contains("Debe realizar la sincronización", t.Pantalla);
                Assert.Contains("== MainActivity: Inicio ==", t.Pantalla);
            }
        }

        [Fact]
        public void Job08_13_Inicio_CuentaLosDocumentosPorEstado()
        {
            using (var t = Telefono.Nuevo())
            {
                using (var db = t.Db())
                {
                    // Two REGISTRADO orders (100 + 50.50 = 150.50), one FACTURADO order, and one
                    // PAGADO receipt, all dated today.
                    db.Insert(new SfaPedido { CodEstado = "REGISTRADO", Fecha = DateTime.Today.ToInt(), Total = 100 });
                    db.Insert(new SfaPedido { CodEstado = "REGISTRADO", Fecha = DateTime.Today.ToInt(), Total = 50.5m });
                    db.Insert(new SfaPedido { CodEstado = "FACTURADO", Fecha = DateTime.Today.ToInt(), Total = 20 });
                    db.Insert(new SccReciboColector { CodEstado = "PAGADO", Fecha = DateTime.Now.ToLong(), TotalRecibo = 75 });
                }
                t.Ejecutar("type user_login vend1", "type password 1234", "tap sign_in_button");

                Assert.Contains("[TextView tvCantEL] 2", t.Pantalla);
                Assert.Contains("[TextView tvMtoEL] 150.50", t.Pantalla);
                Assert.Contains("[TextView tvCantFA] 1", t.Pantalla);
                // tvCantTT counts all three orders whatever their state; the receipt is counted
                // apart in the _R fields.
                Assert.Contains("[TextView tvCantTT] 3", t.Pantalla);
                Assert.Contains("[TextView tvCantPA_R] 1", t.Pantalla);
                Assert.Contains("[TextView tvMtoPA_R] 75.00", t.Pantalla);
                Assert.Contains("Elaboración=2", t.Pantalla);
            }
        }

        [Fact]
        public void Job12_Atras_VuelveYAlFinalSaleDeLaAplicacion()
        {
            using (var t = Telefono.EnInicio())
            {
                // Back from Clientes returns to Inicio.
                t.Ejecutar("menu home", "menu nav_clientes", "back");
                Assert.Contains("== MainActivity: Inicio ==", t.Pantalla);
                // Inicio itself is on the back stack: Back takes it off, and the next Back asks.
                t.Ejecutar("back", "back");
                Assert.Contains("¿Confirma que desea salir de la aplicación?", t.Pantalla);
                // Confirming leaves the app, so no MainActivity screen remains.
                t.Ejecutar("button positive");
                Assert.DoesNotContain("== MainActivity", t.Pantalla);
            }
        }
    }
}
