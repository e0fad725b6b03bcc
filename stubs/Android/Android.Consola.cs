// The device console (no Mono.Android type; it stands in for the phone's touch screen): starts the app's
// launcher activity on the stand-in and runs one command a line, answering with the screen text.
//   var consola = new Android.Consola(typeof(SomeAppType).Assembly, dataDir);  // dataDir becomes HOME (the storage)
//   consola.Iniciar();                       // starts the [Activity(MainLauncher = true)] class, returns the screen
//   string pantalla = consola.Ejecutar("tap btnEntrar");
//   consola.Run(Console.In, Console.Out);    // the same, line by line, until "quit"
// Commands: tap ID · type ID TEXT · check ID · item LIST N · longitem LIST N · tap LIST N ID · select SPINNER N ·
// menu ITEMID (options, navigation or popup menu; "menu home" is the Home button) · button positive|negative|neutral ·
// choose N · date YYYY-MM-DD · photo FILE · swipe ID left|right · back · screen · quit. Positions count from 0;
// IDs are the resource id names. Views of an open dialog come first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.Navigation;

namespace Android
{
    public sealed class Consola
    {
        /// <summary>Longest wait for the app to settle after a command; and how long a running async method may stay silent.</summary>
        static readonly TimeSpan Espera = TimeSpan.FromSeconds(30), Quieto = TimeSpan.FromSeconds(5);

        readonly Assembly _app;

        public Consola(Assembly app, string directorioDatos)
        {
            _app = app;
            Directory.CreateDirectory(directorioDatos);
            System.Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(directorioDatos));
            // The Personal folder (where the app keeps its database) is the documents folder on Linux.
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(directorioDatos));
            Dispositivo.Ui?.Detener();
            Dispositivo.Actividades.Clear();
            lock (Dispositivo.Dialogos)
                Dispositivo.Dialogos.Clear();
            Dispositivo.Emergente = null;
            Dispositivo.TomarRegistro();
            Dispositivo.FotoPendiente = null;
            Dispositivo.Recursos = new Recursos(app);
            Dispositivo.Ui = new BucleUi();
        }

        public string Iniciar()
        {
            var lanzador = _app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("La aplicación no tiene actividad MainLauncher.");
            Dispositivo.IniciarActividad(lanzador, null);
            return Pantalla();
        }

        public void Run(TextReader entrada, TextWriter salida)
        {
            salida.WriteLine(Iniciar());
            string linea;
            while ((linea = entrada.ReadLine()) != null && linea.Trim() != "quit")
                salida.WriteLine(Ejecutar(linea));
        }

        public string Ejecutar(string linea)
        {
            var partes = linea.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length == 0 || partes[0] == "screen")
                return Pantalla();
            if (partes[0] == "quit")
                return "";
            if (partes[0] == "photo" && partes.Length > 1)
            {
                Dispositivo.FotoPendiente = Path.GetFullPath(linea.Trim().Substring(6).Trim());
                return Pantalla();
            }
            string error = null;
            Dispositivo.Ui.Send(_ => {
                try
                {
                    error = Orden(partes, linea);
                }
                catch (Exception ex)
                {
                    var causa = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    Dispositivo.Registrar("error: " + causa.GetType().Name + ": " + causa.Message);
                }
            }, null);
            return (error == null ? "" : "? " + error + "\n") + Pantalla();
        }

        /// <summary>Runs one command on the UI thread; returns a short error, or null.</summary>
        static string Orden(string[] p, string linea)
        {
            int N(int i) => int.TryParse(p.ElementAtOrDefault(i), out int n) ? n : throw new FormatException("falta un número");
            switch (p[0])
            {
                case "tap" when p.Length == 2:
                    {
                        var vista = Buscar(p[1]);
                        if (vista == null) return "no se ve " + p[1];
                        return Pulsar(vista);
                    }
                case "tap" when p.Length == 4:
                    {
                        if (!(Buscar(p[1]) is AdapterView lista)) return "no hay lista " + p[1];
                        if (N(2) < 0 || N(2) >= lista.Count) return "no hay fila " + p[2];
                        var vista = Visibles(lista.Fila(N(2))).FirstOrDefault(v => v.IdNombre == p[3]);
                        return vista == null ? "no se ve " + p[3] + " en la fila" : Pulsar(vista);
                    }
                case "type" when p.Length >= 2:
                    {
                        if (!(Buscar(p[1]) is TextView texto)) return "no se ve el campo " + p[1];
                        if (!texto.Enabled) return p[1] + " está inactivo";
                        int inicio = linea.IndexOf(p[1], linea.IndexOf("type") + 4) + p[1].Length;
                        texto.Teclear(linea.Substring(Math.Min(inicio + 1, linea.Length)));
                        return null;
                    }
                case "check" when p.Length == 2:
                    {
                        if (!(Buscar(p[1]) is CompoundButton marca)) return "no se ve la casilla " + p[1];
                        if (!marca.Enabled) return p[1] + " está inactivo";
                        marca.Checked = !marca.Checked;
                        marca.PerformClick();
                        return null;
                    }
                case "item":
                case "longitem":
                    {
                        if (!(Buscar(p.ElementAtOrDefault(1)) is AdapterView lista)) return "no hay lista " + p.ElementAtOrDefault(1);
                        if (N(2) < 0 || N(2) >= lista.Count) return "no hay fila " + p[2];
                        if (p[0] == "item") lista.PulsarElemento(N(2)); else lista.PulsarLargoElemento(N(2));
                        return null;
                    }
                case "select":
                    {
                        if (!(Buscar(p.ElementAtOrDefault(1)) is AbsSpinner selector)) return "no hay lista desplegable " + p.ElementAtOrDefault(1);
                        if (N(2) < 0 || N(2) >= selector.Count) return "no hay opción " + p[2];
                        if (!selector.Enabled) return p[1] + " está inactivo";
                        selector.SetSelection(N(2));
                        return null;
                    }
                case "menu" when p.Length == 2:
                    return Menu(p[1]);
                case "button" when p.Length == 2:
                    {
                        int cual = p[1] switch { "positive" => -1, "negative" => -2, "neutral" => -3, _ => 0 };
                        if (!(Arriba() is AlertDialog alerta) || !alerta.TextosBoton.ContainsKey(cual)) return "no hay botón " + p[1];
                        alerta.Pulsar(cual);
                        return null;
                    }
                case "choose" when p.Length == 2:
                    {
                        // The app's dialogs have no item lists; its only list of choices is the popup menu.
                        var elementos = Dispositivo.Emergente?.Elementos.Elementos.Where(e => e.IsVisible).ToList();
                        if (elementos == null || N(1) < 0 || N(1) >= elementos.Count) return "no hay opción " + p[1];
                        Dispositivo.Emergente.Elegir(elementos[N(1)]);
                        return null;
                    }
                case "date" when p.Length == 2:
                    {
                        if (!(Arriba() is DatePickerDialog fecha)) return "no hay selector de fecha abierto";
                        fecha.Elegir(DateTime.ParseExact(p[1], "yyyy-MM-dd", CultureInfo.InvariantCulture));
                        return null;
                    }
                case "swipe" when p.Length == 3:
                    {
                        var vista = Buscar(p[1]);
                        if (vista == null || !vista.TieneToque) return "no se puede deslizar " + p[1];
                        vista.Deslizar(p[2] == "left" ? -300 : 300);
                        return null;
                    }
                case "back":
                    {
                        if (Dispositivo.Emergente != null)
                            Dispositivo.Emergente = null;
                        else if (Arriba() is Dialog dialogo)
                        {
                            if (dialogo.Cancelable) dialogo.Cancel();
                        }
                        else if (Cajon() is DrawerLayout cajon && cajon.Abierto)
                            cajon.CloseDrawers();
                        else
                            Dispositivo.Actual?.OnBackPressed();
                        return null;
                    }
            }
            return "orden desconocida: " + linea.Trim();
        }

        static string Pulsar(View vista)
        {
            if (!vista.Enabled) return vista.IdNombre + " está inactivo";
            // As on Android, a touch a view does not take goes to the nearest parent that does.
            var toque = vista;
            while (!(toque is CompoundButton) && !toque.TieneClick && toque.Padre != null && !(toque is AdapterView))
                toque = toque.Padre;
            if (toque.TieneClick)
                vista = toque;
            if (vista is CompoundButton marca)
                marca.Checked = !marca.Checked;
            else if (!vista.TieneClick)
                return vista.IdNombre + " no responde a un toque";
            vista.PerformClick();
            return null;
        }

        static string Menu(string id)
        {
            var actividad = Dispositivo.Actual;
            if (Dispositivo.Emergente is PopupMenu emergente)
            {
                var elegido = emergente.Elementos.Elementos.FirstOrDefault(e => e.IdNombre == id && e.IsVisible);
                if (elegido == null) return "el menú emergente no tiene " + id;
                emergente.Elegir(elegido);
                return null;
            }
            if (id == "home")
            {
                (actividad as FragmentActivity)?.ElegirMenu(new ElementoMenu { ItemId = Android.Resource.Id.Home, IdNombre = "home" });
                return null;
            }
            var elemento = actividad?.MenuOpciones.Elementos.FirstOrDefault(e => e.IdNombre == id && e.IsVisible);
            if (elemento != null)
            {
                if (actividad is FragmentActivity fragmentos) fragmentos.ElegirMenu(elemento); else actividad.OnOptionsItemSelected(elemento);
                return null;
            }
            foreach (var navegacion in Todas(actividad?.Contenido).OfType<NavigationView>())
            {
                elemento = navegacion.Elementos.Elementos.FirstOrDefault(e => e.IdNombre == id && e.IsVisible);
                if (elemento != null)
                {
                    navegacion.Elegir(elemento);
                    return null;
                }
            }
            return "no hay opción de menú " + id;
        }

        static Dialog Arriba()
        {
            lock (Dispositivo.Dialogos)
                return Dispositivo.Dialogos.LastOrDefault(d => d.IsShowing);
        }

        static DrawerLayout Cajon() => Todas(Dispositivo.Actual?.Contenido).OfType<DrawerLayout>().FirstOrDefault();

        /// <summary>A visible view by id name: the top dialog's first, then the activity's.</summary>
        static View Buscar(string id)
        {
            if (id == null) return null;
            List<Dialog> dialogos;
            lock (Dispositivo.Dialogos)
                dialogos = Dispositivo.Dialogos.Where(d => d.IsShowing).Reverse().ToList();
            return dialogos.Select(d => d.Contenido).Append(Dispositivo.Actual?.Contenido)
                .SelectMany(Visibles).FirstOrDefault(v => v.IdNombre == id);
        }

        static IEnumerable<View> Todas(View vista)
        {
            if (vista == null) yield break;
            yield return vista;
            if (vista is ViewGroup grupo)
                foreach (var hijo in grupo.Hijos.ToList())
                    foreach (var v in Todas(hijo))
                        yield return v;
        }

        /// <summary>The view and its descendants that show: not Gone or Invisible, and no closed drawer.</summary>
        static IEnumerable<View> Visibles(View vista)
        {
            if (vista == null || vista.Visibility != ViewStates.Visible) yield break;
            yield return vista;
            if (vista is ViewGroup grupo)
                foreach (var hijo in grupo.Hijos.ToList())
                    if (!(grupo is DrawerLayout cajon && !cajon.Abierto && DrawerLayout.EsCajon(hijo)))
                        foreach (var v in Visibles(hijo))
                            yield return v;
        }

        /// <summary>The texts a row or view shows, joined (a spinner's chosen row).</summary>
        internal static string Texto(View vista) =>
            string.Join(" ", Visibles(vista).OfType<TextView>().Select(t => t.Text).Where(t => t.Length > 0));

        string Pantalla()
        {
            Dispositivo.Ui.Esperar(Espera, Quieto);
            var sb = new StringBuilder();
            Dispositivo.Ui.Send(_ => Dibujar(sb), null);
            foreach (var nota in Dispositivo.TomarRegistro())
                sb.AppendLine(nota);
            return sb.ToString().TrimEnd();
        }

        static void Dibujar(StringBuilder sb)
        {
            var actividad = Dispositivo.Actual;
            if (actividad == null)
            {
                sb.AppendLine("(no hay actividad: la aplicación está cerrada)");
                return;
            }
            sb.AppendLine("== " + actividad.GetType().Name + (string.IsNullOrEmpty(actividad.Title) ? "" : ": " + actividad.Title) + " ==");
            Vista(sb, actividad.Contenido, 0);
            var opciones = actividad.MenuOpciones.Elementos.Where(e => e.IsVisible && e.IdNombre != null).ToList();
            if (opciones.Count > 0)
                sb.AppendLine("menú: " + string.Join(", ", opciones.Select(e => e.IdNombre + " (" + e.Titulo + ")")));
            if (Cajon() is DrawerLayout cajon && cajon.Abierto)
                foreach (var navegacion in Todas(cajon).OfType<NavigationView>())
                    sb.AppendLine("navegación: " + string.Join(", ", navegacion.Elementos.Elementos.Where(e => e.IsVisible).Select(e => e.IdNombre + " (" + e.Titulo + ")")));
            List<Dialog> dialogos;
            lock (Dispositivo.Dialogos)
                dialogos = Dispositivo.Dialogos.Where(d => d.IsShowing).ToList();
            foreach (var dialogo in dialogos)
            {
                string clase = dialogo is ProgressDialog ? "espera" : dialogo is DatePickerDialog ? "fecha" : "diálogo";
                sb.AppendLine("-- " + clase + (dialogo.Titulo == null ? "" : ": " + dialogo.Titulo) + " --");
                if (dialogo is AlertDialog alerta)
                {
                    if (alerta.Mensaje != null) sb.AppendLine(alerta.Mensaje);
                    if (alerta is ProgressDialog progreso && progreso.Estilo == ProgressDialogStyle.Horizontal)
                        sb.AppendLine(progreso.Progress + "/" + progreso.Max);
                    if (alerta is DatePickerDialog fecha)
                        sb.AppendLine(fecha.Fecha.ToString("yyyy-MM-dd"));
                    if (alerta.TextosBoton.Count > 0)
                        sb.AppendLine("botones: " + string.Join(", ", alerta.TextosBoton.OrderBy(b => b.Key).Reverse()
                            .Select(b => (b.Key == -1 ? "positive" : b.Key == -2 ? "negative" : "neutral") + " (" + b.Value + ")")));
                }
                Vista(sb, dialogo.Contenido, 1);
            }
            if (Dispositivo.Emergente != null)
                sb.AppendLine("-- menú emergente: " + string.Join(", ", Dispositivo.Emergente.Elementos.Elementos.Where(e => e.IsVisible)
                    .Select((e, i) => i + ") " + e.IdNombre + " (" + e.Titulo + ")")) + " --");
        }

        static void Vista(StringBuilder sb, View vista, int nivel)
        {
            if (vista == null || vista.Visibility != ViewStates.Visible)
                return;
            string estado = vista.Estado();
            if (vista.IdNombre != null || !string.IsNullOrEmpty(estado) && !(vista is ViewGroup))
            {
                sb.Append(new string(' ', nivel * 2)).Append('[').Append(vista.GetType().Name);
                if (vista.IdNombre != null) sb.Append(' ').Append(vista.IdNombre);
                sb.Append(']');
                if (!string.IsNullOrEmpty(estado)) sb.Append(' ').Append(estado.TrimEnd().Replace("\n", "\n" + new string(' ', nivel * 2 + 4)));
                if (!vista.Enabled) sb.Append(" (inactivo)");
                sb.AppendLine();
                nivel++;
            }
            if (vista is AdapterView lista && !(vista is AbsSpinner))
            {
                for (int i = 0; i < lista.Count && i < 200; i++)
                {
                    sb.Append(new string(' ', nivel * 2)).Append('#').Append(i).AppendLine();
                    Vista(sb, lista.Fila(i), nivel + 1);
                }
            }
            if (vista is ViewGroup grupo)
                foreach (var hijo in grupo.Hijos.ToList())
                    if (!(grupo is DrawerLayout cajon && !cajon.Abierto && DrawerLayout.EsCajon(hijo)))
                        Vista(sb, hijo, nivel);
        }
    }
}
