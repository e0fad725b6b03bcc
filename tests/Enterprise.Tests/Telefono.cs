using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests
{
    /// <summary>
    /// A phone for one test: the server replacement started fresh from its seed on this run's
    /// loopback port, and the app started on the stand-in device from a copy of a storage folder
    /// that was set up once (connection, access key, sign-in and a full sync), as a person does it.
    /// </summary>
    public sealed class Telefono : IDisposable
    {
        private static readonly int Puerto = PuertoLibre();
        public static readonly string Url = "http://127.0.0.1:" + Puerto;
        private static string _preparado;

        public WebApplication Servidor { get; private set; }
        public SelridorServer.Datos Datos { get; private set; }
        public Android.Consola Consola { get; private set; }
        public string Dir { get; private set; }
        public string Pantalla { get; private set; }

        /// <summary>
        /// A phone whose storage is new (nothing set up) or a copy of the set-up one, at the login form.
        /// </summary>
        public static Telefono Nuevo(bool preparado = true)
        {
            var t = new Telefono();
            t.Dir = Path.Combine(Path.GetTempPath(), "enterprise-tests", Guid.NewGuid().ToString("N"));
            if (preparado)
                Copiar(Preparado(), t.Dir);
            t.Arrancar();
            return t;
        }

        /// <summary>
        /// A set-up phone, signed in as vend1 and on the main screen.
        /// </summary>
        public static Telefono EnInicio()
        {
            var t = Nuevo();
            t.Ejecutar("type user_login vend1", "type password 1234", "tap sign_in_button");
            Assert.Contains("MainActivity", t.Pantalla);
            return t;
        }

        private void Arrancar()
        {
            Servidor = SelridorServer.Servidor.Crear(new[] { "--urls", Url });
            Servidor.StartAsync().GetAwaiter().GetResult();
            Datos = Servidor.Services.GetRequiredService<SelridorServer.Datos>();
            DorraNex.Globals.LimpiarCaches();
            // The printer type is kept for the app's process, which this phone starts afresh.
            typeof(BraviRia.Helpers.Printer).GetField("_isZebra", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Consola = new Android.Consola(typeof(BraviRia.Resource).Assembly, Dir);
            Pantalla = Consola.Iniciar();
        }

        /// <summary>
        /// Runs the commands in order; the screen after the last one is kept in Pantalla.
        /// </summary>
        public string Ejecutar(params string[] comandos)
        {
            foreach (var c in comandos)
                Pantalla = Consola.Ejecutar(c);
            return Pantalla;
        }

        /// <summary>
        /// The phone's own database, as the app leaves it.
        /// </summary>
        public SQLiteConnection Db()
        {
            return new SQLiteConnection(Path.Combine(Dir, "localdb.db3"));
        }

        /// <summary>
        /// Chooses the paired printer, of type "Genérica" (2) or "Zebra" (1), in Preferencias.
        /// </summary>
        public void ConfigurarImpresora(int tipo = 2)
        {
            Ejecutar("menu home", "menu nav_preferencias", "tap txtPrinter", "item listViewPrinters 0",
                "select spinTipoImpresora " + tipo, "tap cmdCfgGuardar", "button positive");
        }

        /// <summary>
        /// A back-office step on the server: a POST to one of its /backoffice/ routes; answers its text.
        /// </summary>
        public string BackOffice(string ruta)
        {
            using (var http = new HttpClient())
            {
                var r = http.PostAsync(Url + ruta, null).GetAwaiter().GetResult();
                string texto = r.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                Assert.True(r.IsSuccessStatusCode, texto);
                return texto;
            }
        }

        public string Impreso
        {
            get { var f = Path.Combine(Dir, "printer.txt"); return File.Exists(f) ? File.ReadAllText(f) : ""; }
        }

        public void Dispose()
        {
            Consola.Ejecutar("screen");
            Servidor.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)Servidor).Dispose();
        }

        private static string Preparado()
        {
            if (_preparado != null)
                return _preparado;
            var t = new Telefono { Dir = Path.Combine(Path.GetTempPath(), "enterprise-tests", "preparado-" + Guid.NewGuid().ToString("N")) };
            t.Arrancar();
            try
            {
                t.ConfigurarConexion();
                t.Ejecutar("type clave_acceso 1111", "tap verificar_clave_acceso",
                    "type user_login vend1", "type password 1234", "tap sign_in_button",
                    "tap btn_sincronizar", "check chkSyncImagenes", "tap cmdSyncEjecutar");
                // On a busy machine a step may stay silent longer than the console waits.
                for (int i = 0; i < 10 && !t.Pantalla.Contains("Datos transferidos"); i++)
                    t.Ejecutar("screen");
                Assert.Contains("Datos transferidos", t.Pantalla);
            }
            finally
            {
                t.Dispose();
            }
            _preparado = t.Dir;
            return _preparado;
        }

        /// <summary>
        /// Points the app at the server: the update check's error is closed, 7 taps on the logo
        /// show the connection button, and the dialog takes the server's address.
        /// </summary>
        public string ConfigurarConexion()
        {
            if (Pantalla.Contains("botones: positive"))
                Ejecutar("button positive");
            for (int i = 0; i < 7; i++)
                Ejecutar("tap logoImage");
            return Ejecutar("tap fabCnn", "type vwInfoConexion_txtUrlWS " + Url, "tap vwInfoConexion_imgAceptar");
        }

        private static void Copiar(string origen, string destino)
        {
            Directory.CreateDirectory(destino);
            foreach (var f in Directory.GetFiles(origen))
                File.Copy(f, Path.Combine(destino, Path.GetFileName(f)));
        }

        private static int PuertoLibre()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }
    }
}
