/*
 * Opens the deposit list on a simulated phone and creates deposits through the editor, attaching a
 * photo file written into the phone's directory. Tests check both the screen text and the
 * SccDepositoBanco rows read back from the device database. Nuevo fills the editor with a bank
 * row, currency row, amount and slip number, attaches the photo through the camera command and
 * saves. Guardados reads the stored rows back. Sending goes to the fake server in t.Datos; its
 * Depositos and Cuentas lists let tests check what arrived or make a send fail.
 */
using System;
using System.IO;
using System.Linq;
using DorraNex.Database;
using SQLite;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Bank deposits with the slip's photo: list and search, new, edit and delete, delete the sent
    /// ones, send (jobs 91-95).
    /// </summary>
    public class DepositosTests
    {
        // A 1x1 PNG: the slip's photo the camera or gallery hands back.
        private static readonly byte[] Foto = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");

        [Fact]
        public void Job91_Depositos_ListaYBusqueda()
        {
            using (var t = EnDepositos())
            {
                Assert.Contains("[TextView depositos_txt_count] 0 Depósitos (0.00)", t.Pantalla);
                // A córdoba deposit of 150.50 and a dollar deposit of 100. The list total adds the
                // amounts as typed, 150.50 + 100 = 250.50, not the national amounts.
                Nuevo(t, 1, 0, "150.50", "MIN-1");
                Nuevo(t, 2, 1, "100", "MIN-2");
                Assert.Contains("[TextView depositos_txt_count] 2 Depósitos (250.50)", t.Pantalla);
                // The newest goes first.
                Assert.InRange(t.Pantalla.IndexOf("BAC Credomatic"), 0, t.Pantalla.IndexOf("Banco de la Producción"));

                // Lowercase "bac" matches the upper-case bank name, so the search ignores case and
                // keeps only the dollar deposit.
                t.Ejecutar("type editTextBuscar bac");
                Assert.Contains("[TextView depositos_txt_count] 1 Depósitos (100.00)", t.Pantalla);
                Assert.DoesNotContain("Banco de la Producción", t.Pantalla);
                Assert.Contains("[ListView listView] 0 filas", t.Ejecutar("type editTextBuscar zzz"));
                // A blank search shows every deposit again.
                Assert.Contains("2 Depósitos (250.50)", t.Ejecutar("type editTextBuscar  "));
            }
        }

        [Fact]
        public void Job92_NuevoDeposito_EnDolaresConFotoYEnCordobas()
        {
            using (var t = EnDepositos())
            {
                // Bank row 2 with currency row 1 fills the rate field with today's dollar rate,
                // 36.62.
                t.Ejecutar("menu MenuItemNuevoDeposito", "select spinEntidadBancaria 2", "select spinMoneda 1");
                Assert.Contains("[EditText txtTasa] \"36.62\"", t.Pantalla);
                // The photo command sets the file the camera hands back, so it must come before
                // imgCamera is tapped.
                t.Ejecutar("type txtMtoPagar 100", "type txtMinuta MIN-7", "photo " + Path.Combine(t.Dir, "minuta.png"), "tap imgCamera");
                // National amount is 100 × 36.62 = 3,662.00.
                Assert.Contains("[EditText txtMontoPagarNac] \"3,662.00\"", t.Pantalla);
                Assert.Contains("[ImageView imageMinutaChk] <imagen 1x1>", t.Pantalla);

                t.Ejecutar("tap imgAceptar");
                Assert.DoesNotContain("Agregar Depósito", t.Pantalla);
                // An unsent deposit shows LOCAL as its number; its reference is 121, padded to
                // eight digits.
                Assert.Contains("[TextView tvNumero] LOCAL", t.Pantalla);
                Assert.Contains("[TextView tvReferencia] 00000121", t.Pantalla);
                var d = Assert.Single(Guardados(t));
                // Estado P is pending, and objEntidadID 2 is the bank picked from row 2.
                Assert.Equal(("P", 2L, 36.62m, 100m, 3662m, "MIN-7"), (d.Estado, d.objEntidadID, d.TasaCambio, d.Monto, d.MontoNacional, d.NumeroMinuta));
                // The stored image is the photo's bytes as hexadecimal text.
                Assert.Equal(Convert.ToHexString(Foto), d.Imagen, ignoreCase: true);

                // In córdobas the amount is the national amount, without conversion.
                t.Ejecutar("menu MenuItemNuevoDeposito", "select spinEntidadBancaria 1", "type txtMtoPagar 150.50");
                Assert.Contains("[EditText txtTasa] \"0.10\" (inactivo)", t.Pantalla);
                Assert.Contains("[EditText txtMontoPagarNac] \"150.50\"", t.Pantalla);
                t.Ejecutar("type txtMinuta MIN-1", "photo " + Path.Combine(t.Dir, "minuta.png"), "tap imgCamera", "tap imgAceptar");
                d = Guardados(t).Single(x => x.NumeroMinuta == "MIN-1");
                Assert.Equal((150.50m, 150.50m), (d.Monto, d.MontoNacional));

                // From dollars to another foreign currency: that currency's rate of today.
                t.Datos.Catalogos["Moneda"].Add(new MobileDataModel.ValorCatalogo { Id = 3, Codigo = "EUR", Descripcion = "Euros" });
                t.Datos.Tasas.Add(new MobileDataModel.TasaCambio { CodMoneda = "EUR", Fecha = SelridorServer.Datos.Hoy, Tasa = 40 });
                t.Ejecutar("menu home", "menu nav_sincronizacion", "tap cmdSyncEjecutar", "menu home", "menu nav_depositos",
                    "menu MenuItemNuevoDeposito", "select spinMoneda 1", "type txtMtoPagar 100", "select spinMoneda 2");
                // Switching from dollars to the new currency takes its rate of 40, so 100 × 40 =
                // 4,000.00.
                Assert.Contains("[EditText txtTasa] \"40.00\"", t.Pantalla);
                Assert.Contains("[EditText txtMontoPagarNac] \"4,000.00\"", t.Pantalla);
            }
        }

        [Fact]
        public void Job92_NuevoDeposito_DatosFaltantesSeRechazanYNadaSeGuarda()
        {
            using (var t = EnDepositos())
            {
                // Checks run one at a time, each message showing only once the earlier field is
                // fixed; the bank is checked first.
                t.Ejecutar("menu MenuItemNuevoDeposito", "tap imgAceptar");
                Assert.Contains("toast: Seleccione la entidad bancaria.", t.Pantalla);
                t.Ejecutar("select spinEntidadBancaria 2", "select spinMoneda 1", "type txtMtoPagar  ", "tap imgAceptar");
                Assert.Contains("!Ingrese el monto del depósito.", t.Pantalla);
                // Typing a valid amount clears the amount error at once.
                Assert.DoesNotContain("!Ingrese el monto del depósito.", t.Ejecutar("type txtMtoPagar 100"));
                Assert.Contains("!Ingrese el número de minuta.", t.Ejecutar("tap imgAceptar"));
                Assert.Contains("!La fecha del documento no debe ser mayor a la fecha actual.",
                    t.Ejecutar("type txtMinuta MIN-8", "type txtFecha " + DateTime.Today.AddDays(1).ToString("dd/MM/yyyy"), "tap imgAceptar"));
                Assert.Contains("!La tasa de cambio no puede ser cero.",
                    t.Ejecutar("type txtFecha " + DateTime.Today.ToString("dd/MM/yyyy"), "type txtTasa 0", "tap imgAceptar"));
                // With every field valid, only the missing photo blocks the save, and nothing has
                // been stored yet.
                Assert.Contains("toast: Favor capturar o adjuntar foto de la minuta de depósito.", t.Ejecutar("type txtTasa 36.62", "tap imgAceptar"));
                Assert.Empty(Guardados(t));

                // Pointing the photo command at a file that was never written makes the gallery
                // fail.
                Assert.Contains("Ha ocurrido un error al acceder a la galería", t.Ejecutar("photo " + Path.Combine(t.Dir, "falta.png"), "tap imgAtach"));
                // After the error is dismissed, attaching the written file from the gallery lets
                // the save go through.
                t.Ejecutar("button positive", "photo " + Path.Combine(t.Dir, "minuta.png"), "tap imgAtach", "tap imgAceptar");
                Assert.Contains("1 Depósitos (100.00)", t.Pantalla);
                Assert.Single(Guardados(t));
            }
        }

        [Fact]
        public void Job93_Deposito_EditarYEliminar()
        {
            using (var t = EnDepositos())
            {
                Nuevo(t, 2, 1, "100", "MIN-3");
                // Tapping the row opens the editor on the saved deposit.
                t.Ejecutar("tap listView 0 layItem");
                Assert.Contains("[TextView lblTitulo] Editar Depósito", t.Pantalla);
                Assert.Contains("[EditText txtReferencia] \"00000121\"", t.Pantalla);
                t.Ejecutar("type txtMtoPagar 200", "tap imgAceptar");
                Assert.Contains("1 Depósitos (200.00)", t.Pantalla);
                var d = Assert.Single(Guardados(t));
                // The edit keeps the reference and recomputes the national amount: 200 × 36.62 =
                // 7,324.
                Assert.Equal((121, 200m, 7324m), (d.Referencia, d.Monto, d.MontoNacional));

                // The delete question quotes the reference without padding, as '121'.
                t.Ejecutar("tap listView 0 imgCmdBorrar");
                Assert.Contains("¿Confirma que desea eliminar el depósito '121'?", t.Pantalla);
                // Cancelling leaves the deposit in place.
                Assert.Contains("1 Depósitos (200.00)", t.Ejecutar("button negative"));
                t.Ejecutar("tap listView 0 imgCmdBorrar", "button positive");
                Assert.Contains("El depósito ha sido eliminado.", t.Pantalla);
                Assert.Contains("0 Depósitos (0.00)", t.Pantalla);
                Assert.Empty(Guardados(t));
            }
        }

        [Fact]
        public void Job94_Depositos_EliminarEnviados()
        {
            using (var t = EnDepositos())
            {
                Nuevo(t, 1, 0, "50", "MIN-4");
                // Sending asks for confirmation and then shows a result, so two buttons are
                // pressed; the deposit ends up sent.
                t.Ejecutar("tap listView 0 imgCmdEnviar", "button positive", "button positive");
                Nuevo(t, 2, 1, "100", "MIN-5");
                // Only sent deposits are removed, so the pending MIN-5 stays.
                t.Ejecutar("menu MenuItemEliminarEnviados", "button positive");
                Assert.Contains("Se han eliminado 1 depósitos del dispositivo.", t.Pantalla);
                Assert.Contains("1 Depósitos (100.00)", t.Pantalla);
                Assert.Equal("MIN-5", Assert.Single(Guardados(t)).NumeroMinuta);
            }
        }

        [Fact]
        public void Job95_Deposito_EnviarAsignaElNumeroDelServidor()
        {
            using (var t = EnDepositos())
            {
                Nuevo(t, 2, 1, "100", "MIN-6");
                t.Ejecutar("tap listView 0 imgCmdEnviar");
                Assert.Contains("¿Confirma que desea enviar el depósito al servidor de Selridor?", t.Pantalla);
                t.Ejecutar("button positive");
                // The message pads the local reference 121 to 000121 and the server's number 1 to
                // 000001.
                Assert.Contains("El depósito '000121' ha sido enviado. Se ha asignado el numero '000001' en el servidor.", t.Pantalla);
                Assert.Contains("[TextView tvNumero] 000001", t.Pantalla);
                // Once sent, the row loses its send command.
                Assert.DoesNotContain("imgCmdEnviar", t.Pantalla);

                var d = Assert.Single(Guardados(t));
                // Estado becomes E and Numero holds the number the server gave.
                Assert.Equal(("E", 1), (d.Estado, d.Numero));
                var s = Assert.Single(t.Datos.Depositos);
                Assert.Equal((121, 1, "MIN-6", 100m), (s.Referencia, s.Numero, s.NumeroMinuta, s.Monto));
                // The server received the same hexadecimal image text that the device stores.
                Assert.Equal(d.Imagen, s.Imagen);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task Job95_Deposito_RechazadoOFueraDeCoberturaQuedaPendiente()
        {
            using (var t = EnDepositos())
            {
                Nuevo(t, 2, 1, "100", "MIN-9");
                // Changing the account's password on the fake server makes the send fail at login.
                t.Datos.Cuentas.First(x => x.Usuario.Login == "vend1").Password = "otra";
                t.Ejecutar("tap listView 0 imgCmdEnviar", "button positive");
                Assert.Contains("Usuario o contraseña incorrectos.", t.Pantalla);
                Assert.Contains("[TextView tvNumero] LOCAL", t.Pantalla);
                // A rejected send leaves the deposit pending with number 0, and nothing reaches
                // the server.
                Assert.Equal(("P", 0), Guardados(t).Select(x => (x.Estado, x.Numero)).Single());
                Assert.Empty(t.Datos.Depositos);

                // With the server stopped, the send cannot connect and the deposit stays pending.
                await t.Servidor.StopAsync();
                t.Ejecutar("button positive", "tap listView 0 imgCmdEnviar");
                Assert.Contains("fuera de cobertura o el servidor no está disponible", t.Pantalla);
                Assert.Equal("P", Guardados(t).Single().Estado);
            }
        }

        private static Telefono EnDepositos()
        {
            var t = Telefono.EnInicio();
            // The photo is written into the phone's directory so that the photo command can point
            // at it.
            File.WriteAllBytes(Path.Combine(t.Dir, "minuta.png"), Foto);
            t.Ejecutar("menu home", "menu nav_depositos");
            return t;
        }

        // Banks: 1 Banco de la Producción, 2 BAC Credomatic; currencies: 0 Córdobas, 1 Dólares.
        private static void Nuevo(Telefono t, int banco, int moneda, string monto, string minuta)
        {
            t.Ejecutar("menu MenuItemNuevoDeposito", "select spinEntidadBancaria " + banco, "select spinMoneda " + moneda,
                "type txtMtoPagar " + monto, "type txtMinuta " + minuta, "photo " + Path.Combine(t.Dir, "minuta.png"), "tap imgCamera", "tap imgAceptar");
        }

        private static SccDepositoBanco[] Guardados(Telefono t)
        {
            // Opens the device database on each call, so the rows reflect what the app has saved
            // at that moment.
            using (var db = t.Db())
                return db.Table<SccDepositoBanco>().ToArray();
        }
    }
}
