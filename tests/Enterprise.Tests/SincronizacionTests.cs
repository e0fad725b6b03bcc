using System;
using System.IO;
using System.Linq;
using DorraNex.Database;
using MobileDataModel.DTO;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Sincronización, Configuración, Preferencias and the printer (jobs 113, 115, 117, 118).
    /// </summary>
    public class SincronizacionTests
    {

        [Fact]
        public void Job113_Sincronizacion_LaPrimeraBajaTodoYAbreLasPantallas()
        {
            // A phone with no prior sync, so the first run has to fetch everything.
            using (var t = Telefono.Nuevo(preparado: false))
            {
                t.ConfigurarConexion();
                t.Ejecutar("type clave_acceso 1111", "tap verificar_clave_acceso",
                    "type user_login vend1", "type password 1234", "tap sign_in_button", "tap btn_sincronizar");
                // A first run cannot choose a partial set: only the images box can be changed.
                Assert.Contains("[CheckBox chkSyncClientes] [x] Clientes (inactivo)", t.Pantalla);
                Assert.Contains("[CheckBox chkSyncImagenes] [ ] Imágenes\n", t.Pantalla);

                // A completed run ends by moving the data to the final tables and offering
                // cmdVolver.
                t.Ejecutar("tap cmdSyncEjecutar");
                Assert.Contains("Productos: ", t.Pantalla);
                Assert.Contains("Datos transferidos a la estructura definitiva", t.Pantalla);
                Assert.Contains("[Button cmdVolver] Volver", t.Pantalla);
                using (var db = t.Db())
                {
                    Assert.NotNull(db.Table<Settings>().First().UltFechaSync);
                    // Every server product lands locally.
                    Assert.Equal(t.Datos.Productos.Count, db.Table<ProductoDTO>().Count());
                }

                t.Ejecutar("tap cmdVolver", "menu home", "menu nav_productos");
                Assert.Contains("== MainActivity: Productos ==", t.Pantalla);
                // Once a sync has run, screens stop asking for one.
                Assert.DoesNotContain("Debe realizar la sincronización", t.Pantalla);
            }
        }

        [Fact]
        public void Sincronizacion_PorGrupoSoloBajaYTransfiereLoElegido()
        {
            using (var t = Telefono.EnInicio())
            {
                // Server-side changes, so the test can tell which groups were fetched.
                t.Datos.Clientes.First(x => x.IdSucursal == 1001).NombreCliente = "FARMACIA RENOVADA";
                t.Datos.Productos[0].Nombre = "PRODUCTO RENOMBRADO";

                // "Todos" ticks and clears the five catalogue boxes; with none left nothing runs.
                t.Ejecutar("menu home", "menu nav_sincronizacion", "check chkSyncTodos", "check chkSyncTodos");
                Assert.Contains("[CheckBox chkSyncParams] [ ] Parámetros", t.Pantalla);
                Assert.Contains("Seleccione al menos un tipo de catálogo a sincronizar.", t.Ejecutar("tap cmdSyncEjecutar"));

                // Only the client group is synced: the client rename arrives, the product rename
                // does not.
                t.Ejecutar("button positive", "check chkSyncClientes", "tap cmdSyncEjecutar");
                Assert.Contains("Documentos de clientes: ", t.Pantalla);
                Assert.DoesNotContain("Productos: ", t.Pantalla);
                using (var db = t.Db())
                {
                    Assert.Equal("FARMACIA RENOVADA", db.Table<ClienteDTO>().First(x => x.IdSucursal == 1001).NombreCliente);
                    Assert.DoesNotContain(db.Table<ProductoDTO>().ToList(), x => x.Nombre == "PRODUCTO RENOMBRADO");
                    // Parameters left from the earlier sync are still there although their box was
                    // cleared.
                    Assert.NotEmpty(db.Table<MobileDataModel.Param>().ToList());
                }
            }
        }

        [Fact]
        public void Sincronizacion_UnPasoFallidoMuestraSuMensajeYNoSeDaPorHecha()
        {
            using (var t = Telefono.EnInicio())
            {
                DateTime? antes;
                using (var db = t.Db())
                    antes = db.Table<Settings>().First().UltFechaSync;
                // Removing a catalogue the step expects makes the "Catálogos básicos" step fail.
                t.Datos.Catalogos.Remove("TipoPrecio");
                t.Datos.Clientes.First(x => x.IdSucursal == 1001).NombreCliente = "FARMACIA RENOVADA";

                t.Ejecutar("menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar");
                Assert.Contains("[TextView txtSyncError] Error en el paso 'Catálogos básicos': Catálogo desconocido: TipoPrecio", t.Pantalla);
                Assert.Contains("[Button cmdVolver] Volver", t.Pantalla);
                // A failed run never reaches the transfer step.
                Assert.DoesNotContain("Datos transferidos", t.Pantalla);
                using (var db = t.Db())
                {
                    // The failure leaves the last sync date unchanged and keeps the local data as
                    // it was: three TipoPrecio rows and the old client name.
                    Assert.Equal(antes, db.Table<Settings>().First().UltFechaSync);
                    Assert.Equal(3, db.Table<TipoPrecio>().Count());
                    Assert.NotEqual("FARMACIA RENOVADA", db.Table<ClienteDTO>().First(x => x.IdSucursal == 1001).NombreCliente);
                }
            }
        }

        [Fact]
        public void Job115_Configuracion_MuestraLosDatosDelDispositivo()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_configuracion");
                // The server address is shown but cannot be edited.
                Assert.Contains("[EditText txtCfgServer] \"" + Telefono.Url + "\" (inactivo)", t.Pantalla);
                Assert.Contains("[EditText txtCfgPIN] \"1111\"", t.Pantalla);
                Assert.Contains("[EditText txtCfgPrefijoIds] \"12\"", t.Pantalla);
                Assert.Contains("[EditText txtCfgEmpresa] \"DP\"", t.Pantalla);
                Assert.Contains("[EditText txtCfgUsuario] \"vend1\"", t.Pantalla);
                Assert.Contains("[Button cmdCfgGuardar]", t.Pantalla);
            }
        }

        [Fact]
        public void Job116_Configuracion_SeGuardaConUnAdministrador()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_configuracion", "type txtCfgUsuario vend2", "tap cmdCfgGuardar",
                    "type txtUsuario vend1", "type txtPassword 1234", "tap cmdLogin");
                // Saving the configuration needs an administrator login, and vend1 is refused.
                Assert.Contains("El usuario debe ser administrador.", t.Pantalla);
                t.Ejecutar("type txtUsuario admin", "type txtPassword admin", "tap cmdLogin");
                Assert.Contains("La configuración ha sido guardada exitosamente.", t.Pantalla);
                using (var db = t.Db())
                    Assert.Equal("vend2", db.Table<Settings>().First().Usuario);
            }
        }

        [Fact]
        public void Job117_118_Preferencias_EligeLaImpresoraEmparejadaYSuTipo()
        {
            using (var t = Telefono.EnInicio())
            {
                // No type is chosen on first open.
                Assert.Contains("[Spinner spinTipoImpresora] Seleccione el Tipo", t.Ejecutar("menu home", "menu nav_preferencias"));
                // The printer is required first, then the type.
                Assert.Contains("Por favor seleccione la impresora.", t.Ejecutar("tap cmdCfgGuardar"));

                t.Ejecutar("button positive", "tap txtPrinter");
                // Tapping txtPrinter lists the printers to pick from.
                Assert.Contains("[TextView label_detalle_config_printer_name] Zebra ZQ520", t.Pantalla);
                t.Ejecutar("item listViewPrinters 0");
                Assert.Contains("[TextView txtPrinter] Zebra ZQ520", t.Pantalla);
                Assert.DoesNotContain("Seleccionar Impresora", t.Pantalla);

                Assert.Contains("Por favor seleccione el tipo de impresora.", t.Ejecutar("tap cmdCfgGuardar"));
                // Type row 2 is saved as "Genérica", and saving returns to Inicio.
                t.Ejecutar("button positive", "select spinTipoImpresora 2", "tap cmdCfgGuardar", "button positive");
                Assert.Contains("== MainActivity: Inicio ==", t.Pantalla);
                using (var db = t.Db())
                {
                    var p = db.Table<PreferenciasDTO>().Single();
                    Assert.Equal(("Zebra ZQ520", "Genérica"), (p.PrinterName, p.TipoImpresora));
                }
                Assert.Contains("[Spinner spinTipoImpresora] Genérica", t.Ejecutar("menu home", "menu nav_preferencias"));
            }
        }
    }
}
