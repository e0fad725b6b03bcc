/*
 * Shows a simple alert with the given title and message and one "Aceptar" button; its handler is
 * empty, so tapping it only closes the dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace BraviRia.Helpers
{
    public class AlertDialogHelper
    {
        public static void MostrarMensajeAlerta(Context contexto, string titulo, string mensaje)
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(contexto);
            alert.SetMessage(mensaje);
            alert.SetTitle(titulo);
            alert.SetPositiveButton("Aceptar", (senderAlert, args) =>
            {
            });

            alert.Show();
        }
    }
}
