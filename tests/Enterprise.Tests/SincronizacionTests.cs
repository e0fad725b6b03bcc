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
    /// Sincronización, Configuración, Preferencias and the printer (jobs 10, 113, 115, 117, 118).
    /// </summary>
    public class SincronizacionTests
    {

        [Fact]
        public void Job10_Menu_SincronizacionConfiguracionYPreferencias()
        {
            using (var t = Telefono.EnInicio())
            {
                Assert.Contains("[Button cmdSyncEjecutar] Sincronizar", t.Ejecutar("menu home", "menu nav_sincronizacion"));
                Assert.Contains("[EditText txtCfgServer]", t.Ejecutar("menu home", "menu nav_configuracion"));
                Assert.Contains("[Spinner spinTipoImpresora] Seleccione el Tipo", t.Ejecutar("menu home", "menu nav_preferencias"));
            }
        }

        [Fact]
        public void Job113_Sincronizacion_LaPrimeraBajaTodoYAbreLasPantallas()
        {
            using (var t = Telefono.Nuevo(preparado: false))
            {
                t.ConfigurarConexion();
                t.Ejecutar("type clave_acceso 1111", "tap verificar_clave_acceso",
                    "type user_login vend1", "type password 1234", "tap sign_in_button", "tap btn_sincronizar");
                // A first run cannot choose a partial set: only the images box can be changed.
                Assert.Contains("[CheckBox chkSyncClientes] [x] Clientes (inactivo)", t.Pantalla);
                Assert.Contains("[CheckBox chkSyncImagenes] [ ] Imágenes\n", t.Pantalla);

                t.Ejecutar("tap cmdSyncEjecutar");
                Assert.Contains("Productos: ", t.Pantalla);
                Assert.Contains("Datos transferidos a la estructura definitiva", t.Pantalla);
                Assert.Contains("[Button cmdVolver] Volver", t.Pantalla);
                using (var db = t.Db())
                {
                    Assert.NotNull(db.Table<Settings>().First().UltFechaSync);
                    Assert.Equal(t.Datos.Productos.Count, db.Table<ProductoDTO>().Count());
                }

                t.Ejecutar("tap cmdVolver", "menu home", "menu nav_productos");
                Assert.Contains("== MainActivity: Productos ==", t.Pantalla);
                Assert.DoesNotContain("Debe realizar la sincronización", t.Pantalla);
            }
        }

        [Fact]
        public void Sincronizacion_PorGrupoSoloBajaYTransfiereLoElegido()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Datos.Clientes.First(x => x.IdSucursal == 1001).NombreCliente = "FARMACIA RENOVADA";
                t.Datos.Productos[0].Nombre = "PRODUCTO RENOMBRADO";

                // "Todos" ticks and clears the five catalogue boxes; with none left nothing runs.
                t.Ejecutar("menu home", "menu nav_sincronizacion", "check chkSyncTodos", "check chkSyncTodos");
                Assert.Contains("[CheckBox chkSyncParams] [ ] Parámetros", t.Pantalla);
                Assert.Contains("Seleccione al menos un tipo de catálogo a sincronizar.", t.Ejecutar("tap cmdSyncEjecutar"));

                t.Ejecutar("button positive", "check chkSyncClientes", "tap cmdSyncEjecutar");
                Assert.Contains("Documentos de clientes: ", t.Pantalla);
                Assert.DoesNotContain("Productos: ", t.Pantalla);
                using (var db = t.Db())
                {
                    Assert.Equal("FARMACIA RENOVADA", db.Table<ClienteDTO>().First(x => x.IdSucursal == 1001).NombreCliente);
                    Assert.DoesNotContain(db.Table<ProductoDTO>().ToList(), x => x.Nombre == "PRODUCTO RENOMBRADO");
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
                t.Datos.Catalogos.Remove("TipoPrecio");
                t.Datos.Clientes.First(x => x.IdSucursal == 1001).NombreCliente = "FARMACIA RENOVADA";

                t.Ejecutar("menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar");
                Assert.Contains("[TextView txtSyncError] Error en el paso 'Catálogos básicos': Catálogo desconocido: TipoPrecio", t.Pantalla);
                Assert.DoesNotContain("cmdVolver", t.Pantalla);
                Assert.DoesNotContain("Datos transferidos", t.Pantalla);
                using (var db = t.Db())
                {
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
                Assert.Contains("[EditText txtCfgServer] \"" + Telefono.Url + "\" (inactivo)", t.Pantalla);
                Assert.Contains("[EditText txtCfgPIN] \"1111\"", t.Pantalla);
                Assert.Contains("[EditText txtCfgPrefijoIds] \"12\"", t.Pantalla);
                Assert.Contains("[EditText txtCfgEmpresa] \"DP\"", t.Pantalla);
                Assert.Contains("[EditText txtCfgUsuario] \"vend1\"", t.Pantalla);
                Assert.DoesNotContain("cmdCfgGuardar", t.Pantalla);
            }
        }

        [Fact]
        public void Job117_Preferencias_EligeLaImpresoraEmparejada()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_preferencias", "tap cmdCfgGuardar");
                Assert.Contains("Por favor seleccione la impresora.", t.Pantalla);

                t.Ejecutar("button positive", "tap txtPrinter");
                Assert.Contains("[TextView label_detalle_config_printer_name] Zebra ZQ520", t.Pantalla);
                t.Ejecutar("item listViewPrinters 0");
                Assert.Contains("[TextView txtPrinter] Zebra ZQ520", t.Pantalla);
                Assert.DoesNotContain("Seleccionar Impresora", t.Pantalla);
            }
        }

        [Fact]
        public void Job118_Preferencias_TipoYGuardarLuegoSeImprimeUnPedido()
        {
            using (var t = Telefono.EnInicio())
            {
                t.Ejecutar("menu home", "menu nav_preferencias", "tap txtPrinter", "item listViewPrinters 0", "tap cmdCfgGuardar");
                Assert.Contains("Por favor seleccione el tipo de impresora.", t.Pantalla);
                t.Ejecutar("button positive", "select spinTipoImpresora 2", "tap cmdCfgGuardar", "button positive");
                Assert.Contains("== MainActivity: Inicio ==", t.Pantalla);
                using (var db = t.Db())
                {
                    var p = db.Table<PreferenciasDTO>().Single();
                    Assert.Equal(("Zebra ZQ520", "Genérica"), (p.PrinterName, p.TipoImpresora));
                    db.Insert(new SfaPedido { CodEstado = "APROBADO", Fecha = DateTime.Today.ToInt(), NumeroMovil = 5, NombreCliente = "FARMACIA CENTRAL", objSucursalID = 1001, Total = 100 });
                }
                Assert.Contains("[Spinner spinTipoImpresora] Genérica", t.Ejecutar("menu home", "menu nav_preferencias"));

                t.Ejecutar("menu home", "menu nav_pedidos", "tap listViewPedidos 0 cmdprint_comando", "button positive");
                Assert.Contains("El pedido ha sido enviado a la impresora.", t.Pantalla);
                // The Zebra path sends UTF-16; the type is read once a process, so either may run here.
                var impreso = t.Impreso.Replace("\0", "");
                Assert.Contains("Orden de Pedido", impreso);
                Assert.Contains("Cliente: FARMACIA CENTRAL", impreso);
            }
        }

        [Fact]
        public void Impresion_SinImpresoraEnPreferenciasAdvierteYNoImprime()
        {
            using (var t = Telefono.EnInicio())
            {
                using (var db = t.Db())
                    db.Insert(new SfaPedido { CodEstado = "APROBADO", Fecha = DateTime.Today.ToInt(), NumeroMovil = 5, objSucursalID = 1001, Total = 100 });
                t.Ejecutar("menu home", "menu nav_pedidos", "tap listViewPedidos 0 cmdprint_comando", "button positive");
                Assert.Contains("No se ha configurado ninguna impresora en las preferencias.", t.Pantalla);
                Assert.Equal("", t.Impreso);
            }
        }
    }
}
