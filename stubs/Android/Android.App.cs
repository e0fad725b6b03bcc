// Stand-in for Android.App (Mono.Android): activities with their lifecycle, dialogs and AsyncTask, run on the
// stand-in's UI thread; dialogs are plain state the device console shows and answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        internal View Contenido;
        internal readonly Menu MenuOpciones = new Menu();

        public string Title { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            var atributo = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
            Title = atributo?.Label;
        }

        protected virtual void OnResume() { }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed()
        {
            Finish();
        }

        internal void Crear()
        {
            // Always null here; Android passes saved state when it recreates an activity.
            OnCreate(null);
            OnResume();
            ReconstruirMenu();
        }

        internal void Reanudar()
        {
            OnResume();
        }

        internal virtual void ReconstruirMenu()
        {
            MenuOpciones.Clear();
        }

        public void SetContentView(int layoutResID)
        {
            Contenido = Dispositivo.Inflar(this, layoutResID, null, false);
        }

        public T FindViewById<T>(int id) where T : View => (T)Contenido?.Buscar(id);

        public void SetTitle(int titleId)
        {
            Title = Dispositivo.Recursos.Cadena(titleId);
        }

        public void RunOnUiThread(Action action)
        {
            Dispositivo.EnUi(action);
        }

        public void Finish()
        {
            Dispositivo.EnUi(() => Dispositivo.Terminar(this));
        }

        public void FinishAffinity()
        {
            Dispositivo.EnUi(() => {
                Dispositivo.Actividades.Clear();
                lock (Dispositivo.Dialogos)
                    Dispositivo.Dialogos.Clear();
            });
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Context Contexto;
        internal View Contenido;
        internal AndroidX.Fragment.App.DialogFragment Fragmento;

        public Dialog(Context context)
        {
            Contexto = context;
        }

        public string Titulo { get; private set; }

        public Window Window { get; } = new Window();

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public void SetTitle(string title)
        {
            Titulo = title;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        internal void SetContentView(View view)
        {
            Contenido = view;
        }

        public virtual void Show()
        {
            IsShowing = true;
            lock (Dispositivo.Dialogos)
                if (!Dispositivo.Dialogos.Contains(this))
                    Dispositivo.Dialogos.Add(this);
        }

        public void Hide()
        {
            IsShowing = false;
            lock (Dispositivo.Dialogos)
                Dispositivo.Dialogos.Remove(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            lock (Dispositivo.Dialogos)
                Dispositivo.Dialogos.Remove(this);
            var fragmento = Fragmento;
            Fragmento = null;
            // As on Android, the dialog's fragment is removed later (its onDismiss commits the removal).
            if (fragmento != null)
                Dispositivo.Publicar(() => fragmento.FragmentManager?.Quitar(fragmento));
        }

        public void Cancel()
        {
            // Only dismisses here; Android also notifies the cancel listener.
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal string Mensaje;
        internal readonly Dictionary<int, EventHandler<DialogClickEventArgs>> Botones = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
        internal readonly Dictionary<int, string> TextosBoton = new Dictionary<int, string>();

        public AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message)
        {
            Mensaje = message;
        }

        internal void PonerBoton(int cual, string texto, EventHandler<DialogClickEventArgs> manejador)
        {
            TextosBoton[cual] = texto;
            Botones[cual] = manejador;
        }

        internal static EventHandler<DialogClickEventArgs> Manejador(IDialogInterfaceOnClickListener escucha) =>
            escucha == null ? null : (s, e) => escucha.OnClick((IDialogInterface)s, e.Which);

        /// <summary>The console presses a button (-1 positive, -2 negative, -3 neutral).</summary>
        internal void Pulsar(int cual)
        {
            var manejador = Botones.GetValueOrDefault(cual);
            // Dismisses before the handler runs; Android runs the click listener first, then
            // dismisses.
            Dismiss();
            manejador?.Invoke(this, new DialogClickEventArgs(cual));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialogo;

            public Builder(Context context)
            {
                _dialogo = new AlertDialog(context);
            }

            public Builder SetTitle(string title) { _dialogo.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialogo.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialogo.PonerBoton(-1, text, handler); return this; }
            public AlertDialog Create() => _dialogo;
            public AlertDialog Show() { _dialogo.Show(); return _dialogo; }
        }
    }

    public enum ProgressDialogStyle { Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public ProgressDialogStyle Estilo { get; private set; }

        public int Max { get; set; }

        public int Progress { get; set; }

        public void SetProgressStyle(ProgressDialogStyle style)
        {
            Estilo = style;
        }

        public void IncrementProgressBy(int diff)
        {
            // Not clamped here; Android keeps progress between 0 and Max.
            Progress += diff;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        internal readonly IOnDateSetListener Escucha;
        internal readonly DateTime Fecha;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            Escucha = listener;
            Fecha = new DateTime(year, month + 1, dayOfMonth);
        }

        /// <summary>The console picks a date: the listener gets the month counted from 0, as on Android.</summary>
        internal void Elegir(DateTime fecha)
        {
            Dismiss();
            Escucha?.OnDateSet(new DatePicker(Contexto), fecha.Year, fecha.Month - 1, fecha.Day);
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    /// <summary>OnPreExecute on the UI thread, DoInBackground on a worker, OnPostExecute back on the UI thread.</summary>
    public abstract class AsyncTask : Java.Lang.Object
    {
        protected AsyncTask() { }

        protected virtual void OnPreExecute() { }

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);

        protected virtual void OnPostExecute(Java.Lang.Object result) { }

        /// <summary>
        /// A second Execute on the same task runs it again here, where Android throws
        /// IllegalStateException. Tasks also run concurrently here, unlike Android's default serial
        /// executor.
        /// </summary>
        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            var ui = Dispositivo.Ui;
            ui?.OperationStarted();
            Dispositivo.EnUi(() => {
                OnPreExecute();
                Task.Run(() => DoInBackground(@params)).ContinueWith(t => Dispositivo.Publicar(() => {
                    try
                    {
                        OnPostExecute(t.Result);
                    }
                    finally
                    {
                        ui?.OperationCompleted();
                    }
                }));
            });
            return this;
        }
    }
}
