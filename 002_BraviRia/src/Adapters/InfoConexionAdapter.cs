/*
 * Shows a title-less dialog for editing the company code and the web service URL, starting from
 * the stored settings. OnCreateView locks both fields when the local database holds at least one
 * order, collector receipt, return or bank deposit row, and then the accept button only closes the
 * dialog. Otherwise the click handler checks both fields and awaits
 * AutenticacionBL.CambiarInfoConexion. On success it raises InfoConexionCambiada and closes; on
 * failure it shows an error toast and stays open.
 */
using System;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidX.Fragment.App;

using MobileDataModel.DTO;

using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.Utils;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class InfoConexionAdapter : AndroidX.Fragment.App.DialogFragment
    {
        ImageView imgAceptar;
        TextView txtEmpresa;
        TextView txtUrlWS;
        TextView txtMsg;
        ProgressBar progress;

        /// <summary>
        /// Set in OnCreateView when unsent records exist. It makes the accept button close the
        /// dialog without saving anything.
        /// </summary>
        bool noCambio;


        public delegate void InfoConexionCambiadaHandler();

        /// <summary>
        /// Raised only after CambiarInfoConexion completes without throwing. Subscribers are not
        /// called when validation fails or the call throws.
        /// </summary>
        public event InfoConexionCambiadaHandler InfoConexionCambiada;


        /// <summary>
        /// Stored by OnCreateDialog so the click handler can hide and dismiss the dialog.
        /// </summary>
        Dialog dialog;
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);

            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }

        Settings set;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.vwInfoConexion, container, false);


            txtEmpresa = view.FindViewById<TextView>(Resource.Id.vwInfoConexion_txtEmpresa);
            txtUrlWS = view.FindViewById<TextView>(Resource.Id.vwInfoConexion_txtUrlWS);
            txtMsg = view.FindViewById<TextView>(Resource.Id.vwInfoConexion_txtMsg);
            txtMsg.Visibility = ViewStates.Gone;

            progress = view.FindViewById<ProgressBar>(Resource.Id.vwInfoConexion_progress);
            progress.Visibility = ViewStates.Gone;


            set = SettingsBL.GetSettings();
            txtEmpresa.Text = set.Empresa;
            txtUrlWS.Text = set.UrlServer;


            imgAceptar = view.FindViewById<ImageView>(Resource.Id.vwInfoConexion_imgAceptar);
            imgAceptar.Click += ImgAceptar_Click;


            
            // Each table is probed with FirstOrDefault, so a single row in any of the four blocks
            // the change.
            SfaPedido ped = App.Db.Table<SfaPedido>().FirstOrDefault();
            SccReciboColector rec = App.Db.Table<SccReciboColector>().FirstOrDefault();
            SivDevolucion dev = App.Db.Table<SivDevolucion>().FirstOrDefault();
            SccDepositoBanco dep = App.Db.Table<SccDepositoBanco>().FirstOrDefault();

            if (ped != null || rec != null || dev != null || dep != null) //Si hay datos pendientes por enviar, no permitir cambio
            {
                txtMsg.Text = "No es posible cambiar la configuración de conexión ya que existen pedidos, recibos, depósitos o devoluciones en el dispositivo. Envíe y elimine todos estos registros para poder cambiar la configuración.";

                noCambio = true;

                txtEmpresa.Enabled = false;
                txtUrlWS.Enabled = false;
                txtMsg.Visibility = ViewStates.Visible;
            }

            //Mostar el teclado
            ShowSoftKeyboard(txtEmpresa, true);


            return view;
        }

        /// <summary>
        /// Declared async void as an event handler. Errors from the connection change, from
        /// InfoConexionCambiada subscribers and from the success toast are caught below and shown
        /// as a toast.
        /// </summary>
        private async void ImgAceptar_Click(object sender, EventArgs e)
        {
            if (noCambio)
            {
                dialog.Hide();
                dialog.Dismiss();
                return;
            }


            // Blank or whitespace-only values are rejected before the progress bar appears, so
            // nothing is sent.
            if (string.IsNullOrWhiteSpace(txtEmpresa.Text))
            {
                Toast.MakeText(Activity, "El código de la empresa es requerido", ToastLength.Short).Show();
                return;
            }

            if (string.IsNullOrWhiteSpace(txtUrlWS.Text))
            {
                Toast.MakeText(Activity, "La URL del web service es requerida", ToastLength.Short).Show();
                return;
            }


            // The progress bar stays visible across the await and is hidden in finally, whether
            // the call succeeds or fails.
            progress.Visibility = ViewStates.Visible;


            try
            {
                await AutenticacionBL.CambiarInfoConexion(txtEmpresa.Text, txtUrlWS.Text);

                if (InfoConexionCambiada != null)
                    InfoConexionCambiada();
                
                
                Toast.MakeText(Activity, "La información de conexión ha sido cambiada con éxito", ToastLength.Short).Show();


                // The dialog closes only on success. After an exception the user can correct the
                // values and try again.
                dialog.Hide();
                dialog.Dismiss();
            }
            catch (Exception ex)
            {
                Toast.MakeText(Activity, "Ha ocurrido un error: " + ex.Message, ToastLength.Short).Show();
            }
            finally
            {
                progress.Visibility = ViewStates.Gone;
            }
        }




        /// <summary>
        /// Mostrar el teclado inmediatamente después de haberse mostrado la ventana
        /// El teclado no sale si no se usa y además se hace un hilo porque me sale un error de Invoke
        /// </summary>
        void ShowSoftKeyboard(View input, bool selectText)
        {
            // input is cast to EditText, so the view passed in (txtEmpresa here) must be an
            // EditText in the layout, or this throws InvalidCastException.
            if (selectText)
                ((EditText)input).SelectAll();

            // The 100 ms wait runs on a pool thread so the UI thread is never blocked. The
            // keyboard request is then sent back to the UI thread through RunOnUiThread.
            ThreadPool.QueueUserWorkItem(s => 
            {

                Thread.Sleep(100);
                // A fragment detached within those 100 ms has no Activity, and the keyboard is not shown.
                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                { 
                    InputMethodManager inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);

                    inputMethodManager.ShowSoftInput(input, ShowFlags.Implicit);
                });

            });
        }
    }
}
