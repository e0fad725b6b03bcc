// Stand-in for the Android runtime itself (no Mono.Android type): the phone's one UI thread with its
// SynchronizationContext, the activity stack, the open dialogs, the screen log, the app's resources
// (its Resource class and res/ XML) and the layout inflater.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
    internal static class Dispositivo
    {
        internal static BucleUi Ui;
        internal static Recursos Recursos = new Recursos(null);
        internal static readonly List<Activity> Actividades = new List<Activity>();
        internal static readonly List<Dialog> Dialogos = new List<Dialog>();
        internal static PopupMenu Emergente;
        internal static string FotoPendiente;
        static readonly List<string> _registro = new List<string>();

        internal static Activity Actual => Actividades.LastOrDefault();

        internal static void Registrar(string linea)
        {
            lock (_registro)
                _registro.Add(linea);
        }

        internal static List<string> TomarRegistro()
        {
            lock (_registro)
            {
                var lineas = _registro.ToList();
                _registro.Clear();
                return lineas;
            }
        }

        /// <summary>Runs on the UI thread at once when already there, otherwise posts to it.</summary>
        internal static void EnUi(Action accion)
        {
            if (Ui == null || Thread.CurrentThread == Ui.Hilo)
                accion();
            else
                Ui.Post(_ => accion(), null);
        }

        internal static void Publicar(Action accion)
        {
            if (Ui == null)
                accion();
            else
                Ui.Post(_ => accion(), null);
        }

        internal static void IniciarActividad(Type tipo, Activity desde)
        {
            Publicar(() => {
                var actividad = (Activity)Activator.CreateInstance(tipo);
                if (desde != null && desde.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    Actividades.Remove(desde);
                Actividades.Add(actividad);
                actividad.Crear();
            });
        }

        internal static void Terminar(Activity actividad)
        {
            bool eraActual = actividad == Actual;
            Actividades.Remove(actividad);
            lock (Dialogos)
                Dialogos.RemoveAll(d => d.Contexto == actividad);
            if (eraActual && Actual != null)
                Actual.Reanudar();
        }

        internal static View Inflar(Context contexto, int layout, ViewGroup padre, bool adjuntar)
        {
            var vista = CrearVista(contexto, Recursos.Layout(layout));
            if (padre != null && adjuntar)
                padre.AddView(vista);
            return vista;
        }

        static readonly Dictionary<string, Type> _tiposVista = typeof(View).Assembly.GetTypes()
            .Where(t => typeof(View).IsAssignableFrom(t) && t.IsPublic && !t.IsAbstract)
            .SelectMany(t => new[] { t.FullName.ToLowerInvariant(), t.Namespace is "Android.Widget" or "Android.Views" or "Android.Webkit" ? t.Name.ToLowerInvariant() : null }
                .Where(n => n != null).Select(n => (n, t)))
            .GroupBy(p => p.n).ToDictionary(g => g.Key, g => g.First().t);

        static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        static readonly XNamespace _app = "http://schemas.android.com/apk/res-auto";

        static View CrearVista(Context contexto, XElement e)
        {
            string nombre = e.Name.LocalName;
            if (nombre == "include")
                return CrearVista(contexto, Recursos.Xml("layout", ((string)e.Attribute("layout")).Split('/')[1]));
            string clave = nombre.ToLowerInvariant();
            if (clave.StartsWith("com."))
                clave = clave.Substring(4);
            // An unknown tag becomes a FrameLayout or plain View here, where Android's
            // LayoutInflater throws InflateException.
            if (!_tiposVista.TryGetValue(clave, out var tipo))
                tipo = e.HasElements ? typeof(FrameLayout) : typeof(View);
            var vista = (View)Activator.CreateInstance(tipo, contexto);

            string A(string atributo) => (string)e.Attribute(_android + atributo);
            string id = A("id");
            if (id != null)
            {
                vista.IdNombre = id.Substring(id.IndexOf('/') + 1);
                vista.Id = Recursos.IdDe(vista.IdNombre);
            }
            vista.LayoutGravity = A("layout_gravity");
            switch (A("visibility"))
            {
                case "gone": vista.Visibility = ViewStates.Gone; break;
                case "invisible": vista.Visibility = ViewStates.Invisible; break;
            }
            if (A("enabled") == "false")
                vista.Enabled = false;
            if (vista is TextView texto)
            {
                if (A("text") != null)
                    texto.Text = Recursos.Valor(A("text"));
                if (A("hint") != null)
                    texto.Hint = Recursos.Valor(A("hint"));
            }
            if (vista is Google.Android.Material.TextField.TextInputLayout entrada && A("hint") != null)
                entrada.Hint = Recursos.Valor(A("hint"));
            if (vista is CompoundButton marca && A("checked") == "true")
                marca.Checked = true;
            if (vista is Google.Android.Material.Navigation.NavigationView navegacion && (string)e.Attribute(_app + "menu") != null)
                new MenuInflater(contexto).Inflate(Recursos.IdDe("menu", ((string)e.Attribute(_app + "menu")).Split('/')[1]), navegacion.Elementos);
            if (vista is ViewGroup grupo)
                foreach (var hijo in e.Elements())
                    grupo.AddView(CrearVista(contexto, hijo));
            return vista;
        }
    }

    /// <summary>
    /// The app's Resource class (found by reflection in its assembly) and the res/ folder beside the host's binaries.
    /// </summary>
    internal sealed class Recursos
    {
        readonly Dictionary<int, (string clase, string nombre)> _nombres = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string, string), int> _valores = new Dictionary<(string, string), int>();
        readonly Dictionary<string, XElement> _xml = new Dictionary<string, XElement>();
        readonly Dictionary<(string, string), XElement> _valoresXml = new Dictionary<(string, string), XElement>();
        int _siguienteId = -2;

        internal static string Carpeta => Path.Combine(AppContext.BaseDirectory, "res");

        internal Recursos(Assembly app)
        {
            var clase = app?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            if (clase != null)
                foreach (var anidada in clase.GetNestedTypes())
                    foreach (var campo in anidada.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int valor = (int)campo.GetValue(null);
                        _nombres[valor] = (anidada.Name, campo.Name);
                        _valores[(anidada.Name, campo.Name)] = valor;
                    }
            foreach (var archivo in new[] { "strings", "colors", "arrays" })
            {
                string ruta = Path.Combine(Carpeta, "values", archivo + ".xml");
                if (File.Exists(ruta))
                    foreach (var e in XDocument.Load(ruta).Root.Elements())
                        _valoresXml[(e.Name.LocalName, (string)e.Attribute("name"))] = e;
            }
        }

        internal string Nombre(int id) => _nombres.TryGetValue(id, out var n) ? n.nombre : null;

        internal int IdDe(string nombre) => IdDe("Id", nombre);

        internal int IdDe(string clase, string nombre)
        {
            clase = char.ToUpperInvariant(clase[0]) + clase.Substring(1);
            lock (_valores)
            {
                if (!_valores.TryGetValue((clase, nombre), out int valor))
                {
                    valor = _valores.FirstOrDefault(p => p.Key.Item1 == clase && string.Equals(p.Key.Item2, nombre, StringComparison.OrdinalIgnoreCase)).Value;
                    if (valor == 0)
                    {
                        valor = _siguienteId--;
                        _nombres[valor] = (clase, nombre);
                    }
                    _valores[(clase, nombre)] = valor;
                }
                return valor;
            }
        }

        internal XElement Xml(string carpeta, string nombre)
        {
            string ruta = Path.Combine(Carpeta, carpeta, nombre.ToLowerInvariant() + ".xml");
            lock (_xml)
            {
                if (!_xml.TryGetValue(ruta, out var raiz))
                {
                    if (!File.Exists(ruta))
                        throw new FileNotFoundException("Falta el recurso " + carpeta + "/" + nombre.ToLowerInvariant() + ".xml");
                    _xml[ruta] = raiz = XDocument.Load(ruta).Root;
                }
                return raiz;
            }
        }

        internal XElement Layout(int id) => Xml("layout", Nombre(id) ?? id.ToString());

        internal XElement Menu(int id) => Xml("menu", Nombre(id) ?? id.ToString());

        XElement ValorXml(string tipo, int id) =>
            _valoresXml.TryGetValue((tipo, Nombre(id) ?? ""), out var e) ? e : null;

        internal string Cadena(int id) => ValorXml("string", id)?.Value ?? Nombre(id);

        internal string[] Arreglo(int id) =>
            (ValorXml("string-array", id) ?? ValorXml("array", id))?.Elements("item").Select(i => Valor(i.Value)).ToArray() ?? new string[0];

        internal string ColorHex(int id) => ValorXml("color", id)?.Value.Trim() ?? "#000000";

        /// <summary>A literal attribute value, or the text of the @string/name it points at.</summary>
        internal string Valor(string valor)
        {
            if (valor != null && valor.StartsWith("@string/"))
                return _valoresXml.TryGetValue(("string", valor.Substring(8)), out var e) ? e.Value : valor.Substring(8);
            return valor;
        }
    }

    /// <summary>
    /// The UI thread: runs what is posted to it, one at a time, and counts async void methods still running
    /// (OperationStarted/OperationCompleted), so the console knows when the screen has settled.
    /// </summary>
    internal sealed class BucleUi : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> _cola = new BlockingCollection<(SendOrPostCallback, object)>();
        int _enCola, _operaciones;
        long _ultimo = DateTime.UtcNow.Ticks;
        internal readonly Thread Hilo;

        internal BucleUi()
        {
            Hilo = new Thread(Correr) { IsBackground = true, Name = "UI" };
            Hilo.Start();
        }

        void Correr()
        {
            SetSynchronizationContext(this);
            // The app runs in the phone's locale, Spanish (Nicaragua); the threads and tasks it starts inherit it.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("es-NI");
            foreach (var (accion, estado) in _cola.GetConsumingEnumerable())
            {
                // On Android an uncaught exception on the UI thread ends the app; here it is
                // logged and the loop goes on.
                try
                {
                    accion(estado);
                }
                catch (Exception ex)
                {
                    var error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    string linea = error.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
                    Dispositivo.Registrar("error: " + error.GetType().Name + ": " + error.Message + (linea == null ? "" : " (" + linea + ")"));
                }
                finally
                {
                    Interlocked.Exchange(ref _ultimo, DateTime.UtcNow.Ticks);
                    Interlocked.Decrement(ref _enCola);
                }
            }
        }

        /// <summary>
        /// After Detener a post is dropped without notice, unlike the base SynchronizationContext,
        /// which queues every post to the thread pool.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            if (_cola.IsAddingCompleted)
                return;
            Interlocked.Increment(ref _enCola);
            Interlocked.Exchange(ref _ultimo, DateTime.UtcNow.Ticks);
            try
            {
                _cola.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref _enCola);
            }
        }

        /// <summary>
        /// The base class runs the callback on the calling thread; this one runs it on the UI
        /// thread and blocks the caller until it finishes.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Hilo)
            {
                d(state);
                return;
            }
            using (var hecho = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { hecho.Set(); } }, state);
                hecho.Wait();
            }
        }

        /// <summary>
        /// Returns this same instance, where the base class makes a new context, so every copy
        /// shares the queue and counters.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        internal void Detener() => _cola.CompleteAdding();

        /// <summary>
        /// The base methods do nothing; here they count running async void methods for Esperar.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref _operaciones);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operaciones);

        /// <summary>
        /// Waits until nothing is queued and no async void method is running for a short quiet time; a running one
        /// with nothing posted for <paramref name="quieto"/> counts as waiting on the user. Never longer than <paramref name="limite"/>.
        /// </summary>
        internal void Esperar(TimeSpan limite, TimeSpan quieto)
        {
            var fin = DateTime.UtcNow + limite;
            while (DateTime.UtcNow < fin)
            {
                var calma = DateTime.UtcNow - new DateTime(Interlocked.Read(ref _ultimo), DateTimeKind.Utc);
                if (Volatile.Read(ref _enCola) == 0 && calma > TimeSpan.FromMilliseconds(150) && (Volatile.Read(ref _operaciones) <= 0 || calma > quieto))
                    return;
                Thread.Sleep(10);
            }
        }
    }
}

namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Home = 0x0102002c;
        }

        public sealed partial class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}
