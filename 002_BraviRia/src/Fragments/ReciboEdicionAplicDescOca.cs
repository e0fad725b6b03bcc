/*
 * Collects the percentage a seller assumes of an occasional discount and, when that percentage is
 * below 100, gets an authorization key before reporting back. OnCreateView shows the key field
 * only in offline mode. The accept handler checks the percentage, then takes the key either from
 * that field (offline) or from VerificarAutorizacionDesc, which asks the current receipt's view
 * model (online). The key is kept in _clave and passed, with the mode and the percentage, to the
 * constructor's callback after the dialog closes.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.TextField;
using BraviRia.Activities;
using DorraNex;
using DorraNex.BL;
using DorraNex.ViewModel;
using DorraNex.Utils;
using BraviRia.Helpers;

namespace BraviRia.Fragments
{
    public class ReciboEdicionAplicDescOca : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Read from Globals.ReciboActual at construction, so the online check works against the
        /// receipt that was current when the dialog was built.
        /// </summary>
        ReciboVM vm;

        Dialog dialog;

        EditText txtPrcVendedor;
        TextInputLayout tiClave;
        EditText txtClave;
        ImageView imgAceptar;

        /// <summary>
        /// Called with the offline flag, the checked percentage and the key, only after the dialog
        /// is dismissed; it is never called when the online check fails.
        /// </summary>
        Action<bool, decimal, string> _accionAceptar;

        bool _offline;

        /// <summary>
        /// Stays null when the percentage is exactly 100, because no authorization step runs then.
        /// </summary>
        string _clave;

        public ReciboEdicionAplicDescOca(bool offline, Action<bool, decimal, string> accionAceptar)
        {
            _offline = offline;
            _accionAceptar = accionAceptar;
            vm = Globals.ReciboActual;
        }

        public override Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.ReciboEdicionAplicDescOca_Fragment, container, false);

            txtPrcVendedor = view.FindViewById<EditText>(Resource.Id.txtPrcVendedor);
            tiClave = view.FindViewById<TextInputLayout>(Resource.Id.tiClave);
            txtClave = view.FindViewById<EditText>(Resource.Id.txtClave);

            // Hidden by default and shown only offline, the one mode where the user must type the
            // key.
            tiClave.Visibility = ViewStates.Gone;

            if (_offline)
            {
                tiClave.Visibility = ViewStates.Visible;
            }

            imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgAceptar);

            imgAceptar.Click += CmdAceptar_Click;

            txtPrcVendedor.RequestFocus();
            ShowSoftKeyboard(txtPrcVendedor, true);

            return view;
        }

        private void ShowSoftKeyboard(Android.Views.View input, bool selectText)
        {
            if (selectText)
            {
                ((EditText)input).SelectAll();
            }

            // Waits 100 ms on a pool thread, then posts the keyboard request back to the UI
            // thread; if the fragment has no activity by then, nothing is shown.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                System.Threading.Thread.Sleep(100);

                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(() =>
                {
                    (activity.GetSystemService(Context.InputMethodService) as InputMethodManager).ShowSoftInput(input, ShowFlags.Implicit);
                });
            });
        }

        async void CmdAceptar_Click(object sender, EventArgs e)
        {
            if(string.IsNullOrWhiteSpace(txtPrcVendedor.Text))
            { 
                txtPrcVendedor.SetError("Ingrese el porcentaje asumido.", null);
                txtPrcVendedor.RequestFocus();
                return;
            }

            decimal prc = 0;

            try
            {
                // Invariant culture fixes '.' as the decimal point, so "12.5" becomes 12.5 on any
                // device locale; text that cannot be parsed lands in the catch and is flagged.
                prc = decimal.Parse(txtPrcVendedor.Text, NumberStyles.Currency, CultureInfo.InvariantCulture);
            }
            catch
            {
                txtPrcVendedor.SetError("Formato inválido. Favor verificar.", null);
                txtPrcVendedor.RequestFocus();
                return;
            }

            if(prc < 0)
            {
                txtPrcVendedor.SetError("El porcentaje debe ser mayor o igual a cero.", null);
                txtPrcVendedor.RequestFocus();
                return;
            }
            else if (prc > 100)
            {
                txtPrcVendedor.SetError("El porcentaje debe ser menor o igual a 100.", null);
                txtPrcVendedor.RequestFocus();
                return;
            }

            // Only a share below 100 needs authorization: 40 offline requires a typed key, while
            // 100 goes straight to dismissal and calls back with a null key.
            if(prc < 100)
            {
                if(_offline)
                {
                    if (string.IsNullOrWhiteSpace(txtClave.Text))
                    {
                        txtClave.SetError("Favor ingresar clave de autorización.", null);
                        txtClave.RequestFocus();
                        return;
                    }

                    _clave = txtClave.Text.Trim();
                }
                else
                {
                    // A failed or refused online check closes the dialog without calling the
                    // callback, so the caller's state is left as it was.
                    if(!await VerificarAutorizacionDesc())
                    { 
                        dialog.Hide();
                        dialog.Dismiss();
                        return;
                    }
                }
            }

            dialog.Hide();
            dialog.Dismiss();

            _accionAceptar?.Invoke(_offline, prc, _clave);
        }

        async Task<bool> VerificarAutorizacionDesc()
        {
            string clave = null;

            WaitDialog pd = new WaitDialog(Activity, "Verificando Autorización", "Por favor espere...");
            pd.Show();

            try
            {
                // Any exception from the view model becomes an alert and a false result; the
                // finally block still hides the wait dialog if it is showing.
                clave = await vm.VerificarAutorizacionDescOca();
            }
            catch(Exception ex)
            {
                pd.Hide();

                MainActivity.Main.Alert("Aviso", "Error desconocido.\r\n" + ex.Message);

                return false;
            }
            finally
            {
                if (pd.IsShowing)
                {
                    pd.Hide();
                }
            }

            // Each of these four reserved values raises its own alert and fails; any other
            // returned value is taken as the granted key and stored in _clave for the accept
            // handler.
            if(clave == "0")
            {
                MainActivity.Main.Alert("Aviso", "No se ha solicitado autorización.");

                return false;
            }
            else if(clave == "1")
            {
                MainActivity.Main.Alert("Aviso", "La solicitud aún no ha sido autorizada. Por favor vuelva a intentarlo en un momento.");

                return false;
            }
            else if (clave == "2")
            {
                MainActivity.Main.Alert("Aviso", "Error de procesamiento en el servidor.");

                return false;
            }
            else if (clave == "3")
            {
                MainActivity.Main.Alert("Aviso", "La solicitud ha sido denegada.");

                return false;
            }

            _clave = clave;

            return true;
        }
    }
}
