using System.IO;
using System.Threading.Tasks;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Productos: the list with its search and stock filter, the stock refresh, the product card and its image (jobs 106-109).
    /// </summary>
    public class ProductosTests
    {
        /// <summary>
        /// The caller owns the returned phone and must dispose of it.
        /// </summary>
        private static Telefono EnProductos()
        {
            var t = Telefono.EnInicio();
            t.Ejecutar("menu home", "menu nav_productos");
            return t;
        }

        [Fact]
        public void Job106_Productos_ListaBusquedaYFiltroDeExistencia()
        {
            using (var t = EnProductos())
            {
                Assert.Contains("== MainActivity: Productos ==", t.Pantalla);
                // Five products in the seed, P005 among them.
                Assert.Contains("[TextView txtCuentaRegistros] 5 Producto(s)", t.Pantalla);
                Assert.Contains("[TextView txtCodProducto] P005", t.Pantalla);

                t.Ejecutar("menu mnuConExistencia");
                // P005 is the only one without stock.
                Assert.Contains("[TextView txtCuentaRegistros] 4 Producto(s)", t.Pantalla);
                Assert.DoesNotContain("P005", t.Pantalla);
                Assert.Contains("mnuQuitarExistencia (Mostrar todos)", t.Pantalla);

                // The search looks in code, name and supplier, in any case, within the filtered list.
                t.Ejecutar("type txtBuscar farma");
                Assert.Contains("[TextView txtCuentaRegistros] 2 Producto(s)", t.Pantalla);
                Assert.Contains("P003", t.Pantalla);
                Assert.Contains("P004", t.Pantalla);
                // Each new text replaces the previous search instead of adding to it.
                Assert.Contains("[TextView txtCuentaRegistros] 1 Producto(s)", t.Ejecutar("type txtBuscar ibu"));
                Assert.Contains("[TextView txtCuentaRegistros] 0 Producto(s)", t.Ejecutar("type txtBuscar omep"));

                // Removing the filter keeps the search, so "omep" now finds P005, which has no
                // stock.
                t.Ejecutar("menu mnuQuitarExistencia");
                Assert.Contains("[TextView txtCodProducto] P005", t.Pantalla);
                Assert.Contains("[TextView txtCuentaRegistros] 1 Producto(s)", t.Pantalla);

                // Back from a product's card the search is still in its box and on the list.
                t.Ejecutar("item listViewProductos 0", "back");
                Assert.Contains("[EditText txtBuscar] \"omep\"", t.Pantalla);
                Assert.Contains("[TextView txtCuentaRegistros] 1 Producto(s)", t.Pantalla);
            }
        }

        [Fact]
        public void Job107_Productos_RecargarTraeLasExistenciasDelServidor()
        {
            using (var t = EnProductos())
            {
                t.Ejecutar("menu mnuConExistencia");
                // Changes the server's stock only. The device sees it after the reload.
                t.Datos.Existencias.Find(x => x.IdProducto == 5).Disponible = 40;
                t.Datos.Existencias.Find(x => x.IdProducto == 1).Disponible = 0;

                t.Ejecutar("menu mnuRecargar");
                // Still four rows, but P001 has dropped out at 0 and P005 has come in at 40.
                Assert.Contains("[TextView txtCuentaRegistros] 4 Producto(s)", t.Pantalla);
                Assert.DoesNotContain("P001", t.Pantalla);
                Assert.Contains("[TextView txtExistencia] 40", t.Pantalla);
                Assert.DoesNotContain("Refrescando", t.Pantalla);
                // The reload also stores the new stock in the local table, not only on screen.
                using (var db = t.Db())
                    Assert.Equal(40, db.ExecuteScalar<int>("select Disponible from ExistenciaDTO where IdProducto = 5"));
            }
        }

        [Fact]
        public async Task Job107_Productos_RecargarSinServidorDejaLaLista()
        {
            using (var t = EnProductos())
            {
                // With the server down, the reload must keep the stock already stored and clear
                // its progress text.
                await t.Servidor.StopAsync();
                t.Ejecutar("menu mnuRecargar");
                Assert.Contains("[TextView txtCuentaRegistros] 5 Producto(s)", t.Pantalla);
                Assert.Contains("[TextView txtExistencia] 500", t.Pantalla);
                Assert.DoesNotContain("Refrescando", t.Pantalla);
            }
        }

        [Fact]
        public void Job108_FichaProducto_PreciosBonificacionesLotesYDatos()
        {
            using (var t = Telefono.EnInicio())
            {
                using (var db = t.Db())
                {
                    // Product 3 loses its specialities and gets a blank generic name, which the
                    // card must show as undefined.
                    db.Execute("delete from ProductoEspecialidadDTO where ProductoId = 3");
                    db.Execute("update ProductoDTO set NombreGenerico = ' ' where Id = 3");
                }
                t.Ejecutar("menu home", "menu nav_productos", "item listViewProductos 0");
                Assert.Contains("== MainActivity: Ficha del producto ==", t.Pantalla);
                Assert.Contains("[ImageView imgProducto] <imagen 120x120>", t.Pantalla);
                Assert.Contains("[TextView txtDescProducto] P001 - ACETAMINOFEN 500 MG X 100 TAB", t.Pantalla);
                Assert.Contains("[TextView txtGenerico] Paracetamol", t.Pantalla);
                Assert.Contains("[TextView txtForma] Tableta", t.Pantalla);
                Assert.Contains("[TextView txtAccion] Analgésico", t.Pantalla);
                Assert.Contains("[TextView txtTipo] Medicamento", t.Pantalla);
                Assert.Contains("[TextView txtCategoria] Genérico", t.Pantalla);
                Assert.Contains("[TextView txtEspecialidades] Medicina general", t.Pantalla);
                Assert.Contains("[ListView listViewPrecios] 3 filas", t.Pantalla);
                Assert.Contains("[TextView tvDescripcionPrecio] Precio mayorista", t.Pantalla);
                // The first price row is the wholesale one at 85.00.
                Assert.Contains("[TextView tvPrecio] 85.00", t.Pantalla);

                t.Ejecutar("tap tabBonificaciones");
                Assert.Contains("[ListView listViewBonificaciones] 3 filas", t.Pantalla);
                Assert.Contains("[TextView label_codigo_producto_bonif] B24+3", t.Pantalla);
                // Only the active tab's list is on screen.
                Assert.DoesNotContain("listViewPrecios", t.Pantalla);

                // A swipe to the left over the bonuses goes on to the lots; the lot search matches the number as typed.
                t.Ejecutar("swipe listViewBonificaciones left");
                Assert.Contains("[ListView listViewLotes] 3 filas", t.Pantalla);
                t.Ejecutar("type txtBuscar -B");
                Assert.Contains("[ListView listViewLotes] 1 filas", t.Pantalla);
                Assert.Contains("[TextView tvNumLote] L-P001-B", t.Pantalla);
                // The lot search is case-sensitive, so "-b" finds none of the lots that "-B"
                // finds.
                Assert.Contains("[ListView listViewLotes] 0 filas", t.Ejecutar("type txtBuscar -b"));

                // Without a generic name or specialities the card says so.
                t.Ejecutar("back", "tap listViewProductos 2 cmdFichaProducto");
                Assert.Contains("[TextView txtDescProducto] P003 - AMOXICILINA 500 MG X 21 CAP", t.Pantalla);
                Assert.Contains("[TextView txtGenerico] No Definido", t.Pantalla);
                Assert.Contains("[TextView txtEspecialidades] No Definido", t.Pantalla);
            }
        }

        [Fact]
        public void Job109_ImagenProducto_TamanoCompletoYProductoSinImagen()
        {
            using (var t = EnProductos())
            {
                t.Ejecutar("item listViewProductos 0", "tap imgProducto");
                Assert.Contains("== MainActivity: Imagen del producto ==", t.Pantalla);
                Assert.Contains("[TextView txtDescProducto] P001 - ACETAMINOFEN 500 MG X 100 TAB", t.Pantalla);
                Assert.Contains("[ImageView imgProducto] <imagen 1024x1024>", t.Pantalla);

                // Without a picture, or flagged with one that was not synced, the list shows the placeholder and the card
                // an empty thumbnail that does not open the image.
                using (var db = t.Db())
                    db.Execute("delete from SfaProductoImagen where ProductoId = 2");
                t.Ejecutar("back", "back", "type txtBuscar ibu");
                // The list thumbnail falls back to the placeholder once product 2's image row is
                // gone.
                Assert.Contains("[ImageView imgProducto] <noimagenproducto120x120>", t.Pantalla);
                foreach (var busqueda in new[] { "ibu", "amox" })
                {
                    t.Ejecutar("type txtBuscar " + busqueda, "item listViewProductos 0");
                    Assert.Contains("[ImageView imgProducto]\n", t.Pantalla);
                    // Tapping the empty thumbnail leaves the card on screen instead of opening the
                    // image.
                    Assert.Contains("== MainActivity: Ficha del producto ==", t.Ejecutar("tap imgProducto"));
                    t.Ejecutar("back");
                }
            }
        }
    }
}
