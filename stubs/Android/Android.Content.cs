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

        // Service name -> the one instance that stands in for it.
        static readonly Dictionary<string, Java.Lang.Object> _servicios = new Dictionary<string, Java.Lang.Object> {
            { InputMethodService, new Android.Views.InputMethods.InputMethodManager() },
            { ClipboardService, new ClipboardManager() },
            { ConnectivityService, new Android.Net.ConnectivityManager() },
            { TelephonyService, new Android.Telephony.TelephonyManager() },
            { WifiService, new Android.Net.Wifi.WifiManager() },
        };

        public virtual Java.Lang.Object GetSystemService(string name) => _servicios.GetValueOrDefault(name);

        public virtual void StartActivity(Type type)
        {
            Dispositivo.IniciarActividad(type, this as Android.App.Activity);
        }

        /// <summary>
        /// No activity is resolved here: an intent nothing handles is only logged, where Android
        /// throws ActivityNotFoundException.
        /// </summary>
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
    }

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

    public interface IDialogInterface { }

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
        public string Text { get; private set; }

        /// <summary>
        /// The label is dropped; Android keeps it in the clip's description.
        /// </summary>
        public static ClipData NewPlainText(string label, string text) => new ClipData { Text = text };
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
