using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using BraviRia.Helpers;
using DorraNex.Service;
using Java.Interop;
using Java.IO;
using Java.Net;
using System;
using System.Threading.Tasks;

namespace GarmeVan.Helpers
{
    public class App
    {
        public static string AppVersion {
            get {
                Context context = Android.App.Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            }
        }

        public static int VersionInstalada {
            get {
                Context context = Android.App.Application.Context;
                string versionName = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
                // Strips the dots and parses what remains, e.g. "1.2.3" becomes 123. Any non-digit
                // character left in the version name makes int.Parse throw.
                return int.Parse(versionName.Replace(".", ""));
            }
        }

        public static string UrlArchivoActualizacion {
            get {
                string nombreArchivoActualizacion = "GarmeVan.apk";                
                return string.Format("{0}/{1}", SelridorService.SERVICE_URL, nombreArchivoActualizacion);
            }
        }

        public async static Task<string> ObtenerVersionDisponible()
        {
            string versionUrl = string.Format("{0}/{1}", SelridorService.SERVICE_URL, "version_droid.txt");
            var wc = new System.Net.WebClient();
            string versionActualizacion = await wc.DownloadStringTaskAsync(versionUrl);
            return versionActualizacion;
        }

        public static bool PuedeActualizar()
        {
            return true;
        }

        /// <summary>
        /// Every exception is caught here because an async void method has no Task to report it
        /// through.
        /// </summary>
        public async static void DescargarActualizacion(Context contexto)
        {
            string titulo = "Descargando actualización", mensaje = "Por favor espere...", nombreArchivoDescargado = "garmevan.apk";

            try
            {
                // Only a server version strictly greater than the installed one starts a download.
                // A malformed version string or a network failure ends in the catch below.
                if (CompararVersiones(await ObtenerVersionDisponible(), AppVersion) > 0)
                {
                    if (!PuedeActualizar())
                    {
                        AlertDialogHelper.MostrarMensajeAlerta(contexto, "Error",
                            "Se encuentra disponible una actualización del software, pero no se puede instalar porque tiene pedidos pendientes por enviar.");
                        return;
                    }
                    DescargaActualizacionTask tareaActualizacion = new DescargaActualizacionTask(contexto, App.UrlArchivoActualizacion, titulo, mensaje, nombreArchivoDescargado);
                    // The argument is never read by DoInBackground.
                    tareaActualizacion.Execute(new Java.Lang.Object[] { "" });
                    return;
                }
                AlertDialogHelper.MostrarMensajeAlerta(contexto, "Actualización", "Ya tiene instalada la última versión disponible: " + VersionInstalada);
            }
            catch (System.Exception ex)
            {
                AlertDialogHelper.MostrarMensajeAlerta(contexto, "Actualización", "No se ha podido obtener la información del servidor: " + ex.Message);
            }
        }

        /// <summary>
        /// Compares dot-separated numeric parts left to right and returns the sign of the first
        /// difference, so "1.10" is greater than "1.9". A missing part counts as 0, so "1.2" equals
        /// "1.2.0". A non-numeric part throws FormatException.
        /// </summary>
        public static int CompararVersiones(string a, string b)
        {
            string[] pa = a.Trim().Split('.'), pb = b.Trim().Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int va = i < pa.Length ? int.Parse(pa[i]) : 0;
                int vb = i < pb.Length ? int.Parse(pb[i]) : 0;
                if (va != vb) return va.CompareTo(vb);
            }
            return 0;
        }

        private class DescargaActualizacionTask : AsyncTask
        {
            private ProgressDialog _dialogoProgresoDescarga;
            private readonly Context _contexto;
            private readonly string _ruta = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            private int _contador;
            private URL _url;
            private string _titulo;
            private string _mensaje;
            private string _nombreArchivoDescargado;

            public DescargaActualizacionTask(Context contexto, string url, string titulo, string mensaje, string nombreArchivoDescargado) : base()
            {
                _contexto = contexto;
                _url = new URL(url);
                _titulo = titulo;
                _mensaje = mensaje;
                _nombreArchivoDescargado = nombreArchivoDescargado;
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();

                this._dialogoProgresoDescarga = new ProgressDialog(_contexto);
                this._dialogoProgresoDescarga.SetMessage(_mensaje);
                this._dialogoProgresoDescarga.SetTitle(_titulo);
                this._dialogoProgresoDescarga.SetProgressStyle(ProgressDialogStyle.Horizontal);
                // The dialog cannot be dismissed, so the user waits until OnPostExecute hides it.
                this._dialogoProgresoDescarga.SetCancelable(false);
                this._dialogoProgresoDescarga.Show();
            }

            /// <summary>
            /// Returns true on success or the exception message as a string. OnPostExecute tells
            /// the two apart by their type.
            /// </summary>
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                try
                {
                    var conexion = _url.OpenConnection();
                    conexion.ConnectTimeout = 5000;
                    conexion.ReadTimeout = 5000;
                    conexion.Connect();

                    // This connection supplies only the length for the progress bar. The bytes are
                    // read through the separate stream that OpenStream opens below.
                    int TamanyoArchivo = conexion.ContentLength;

                    this._dialogoProgresoDescarga.Max = TamanyoArchivo;

                    var entradaArchivoServidor = new BufferedInputStream(_url.OpenStream(), 8192);

                    // Any earlier download at this path is removed before the new file is written.
                    var archivoLocalExistente = new File(_ruta + "/" + _nombreArchivoDescargado);
                    if (archivoLocalExistente.Exists())
                    {
                        archivoLocalExistente.Delete();
                    }
                    OutputStream archivoLocal = new FileOutputStream(_ruta + "/" + _nombreArchivoDescargado);

                    byte[] data = new byte[1024];

                    // Read returns -1 at end of stream. Only the count actually read is written
                    // and added to the progress.
                    while ((_contador = entradaArchivoServidor.Read(data)) != -1)
                    {
                        archivoLocal.Write(data, 0, _contador);

                        // Report progress operation.
                        this._dialogoProgresoDescarga.IncrementProgressBy(_contador);
                    }

                    archivoLocal.Flush();
                    archivoLocal.Close();
                    entradaArchivoServidor.Close();

                    return true;
                }
                catch (Java.Lang.Exception ex)
                {
                    return ex.Message;
                }
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                _dialogoProgresoDescarga.Hide();

                // A Boolean result means the file was saved, so the package installer is opened on
                // it. Any other result is shown as the error text.
                if (result is Java.Lang.Boolean)
                {
                    if (!((bool)result))
                    {
                        return;
                    }
                    Intent intent = new Intent(Intent.ActionView);
                    Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(_ruta + "/" + _nombreArchivoDescargado));
                    intent.SetDataAndType(uri, "application/vnd.android.package-archive");
                    _contexto.StartActivity(intent);
                }
                else
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(_contexto);
                    builder.SetTitle("Error");
                    builder.SetMessage("Ha ocurrido un problema al descargar la actualización: " + result?.ToString());
                    builder.SetPositiveButton("Aceptar", delegate (object sender, DialogClickEventArgs e) {  });
                    builder.Show();
                }
            }
        }
    }
}
