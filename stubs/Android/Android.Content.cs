// Stand-in for Android.Content (Mono.Android): Context, Intent, dialog callbacks and the clipboard, as plain state.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";
        public const string BluetoothService = "bluetooth";

        // Service name -> class of this assembly that stands in for it (one instance each).
        static readonly Dictionary<string, string> _clasesServicio = new Dictionary<string, string> {
            { InputMethodService, "Android.Views.InputMethods.InputMethodManager" },
            { ClipboardService, "Android.Content.ClipboardManager" },
            { ConnectivityService, "Android.Net.ConnectivityManager" },
            { TelephonyService, "Android.Telephony.TelephonyManager" },
            { WifiService, "Android.Net.Wifi.WifiManager" },
        };
        static readonly Dictionary<string, Java.Lang.Object> _servicios = new Dictionary<string, Java.Lang.Object>();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (_servicios)
            {
                if (!_servicios.TryGetValue(name, out var servicio) && _clasesServicio.TryGetValue(name, out var clase))
                {
                    var tipo = typeof(Context).Assembly.GetType(clase);
                    servicio = tipo == null ? null : (Java.Lang.Object)Activator.CreateInstance(tipo, true);
                    _servicios[name] = servicio;
                }
                return servicio;
            }
        }

        public virtual void StartActivity(Type type)
        {
            Dispositivo.IniciarActividad(type, this as Android.App.Activity);
        }

        public virtual void StartActivity(Intent intent)
        {
            // A package archive opened for viewing goes to the package installer, which asks to install it.
            if (intent.Action == Intent.ActionView && intent.Type == "application/vnd.android.package-archive")
                Dispositivo.Registrar("instalador: ¿Desea instalar esta aplicación? " + intent.Data);
            else
                Dispositivo.Registrar("intent: " + intent.Action + " " + intent.Data + " " + intent.Type);
        }

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instancia;

        public string PackageName => Android.Content.PM.PackageManager.Instancia.Paquete;

        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instancia;
    }

    public class ContextWrapper : Context { }

    public class ContentResolver : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) { Action = action; }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public class ClipData : Java.Lang.Object
    {
        public string Label { get; private set; }
        public string Text { get; private set; }

        public static ClipData NewPlainText(string label, string text) => new ClipData { Label = label, Text = text };
    }

    public class ClipboardManager : Java.Lang.Object
    {
        ClipData _clip;

        public ClipData PrimaryClip
        {
            get => _clip;
            set
            {
                _clip = value;
                Dispositivo.Registrar("portapapeles: " + value?.Text);
            }
        }
    }
}
