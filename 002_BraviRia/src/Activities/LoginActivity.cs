/*
 * Drives start-up and sign-in. OnCreate initialises the core, points authentication at its server,
 * starts an update check and initialises the app; any failure is reported in a dialog whose button
 * closes the task. Stored settings then decide which panel appears: without a saved device key
 * only the access-key panel is shown, and once the server accepts a key it is saved and the login
 * form replaces that panel. Signing in authenticates the typed user and password, sends pending
 * document notifications and opens MainActivity. Seven taps on the logo reveal a button that opens
 * the connection-info dialog, whose change event reloads settings and clears the form.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using BraviRia.Adapters;
using DorraNex;
using DorraNex.BL;
using BraviRia.Helpers;
using BraviRia.Fragments;

using Android.Views;
using GarmeVan.Helpers;

namespace BraviRia.Activities
{
    [Activity(Label = "Selridor", Icon = "@drawable/Icon", Theme = "@style/LoginTHeme", MainLauncher = false, LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LoginActivity : BaseActivity
    {
        private Android.Widget.Button sign_in_button;
        private Android.Widget.ProgressBar login_progress;
        private Android.Widget.AutoCompleteTextView user_login;
        private Android.Widget.EditText password;
        private Android.Widget.TextView msg_login;
        private Google.Android.Material.FloatingActionButton.FloatingActionButton fabCnn;
        private Android.Widget.ImageView logoImage;

        /// <summary>
        /// Loaded in OnCreate and reloaded after a connection change; it can be null until the
        /// first access key is saved.
        /// </summary>
        private DorraNex.Database.Settings set;
        /// <summary>
        /// Logo taps since fabCnn was last revealed; reset to 0 on the seventh tap.
        /// </summary>
        private int cuentaClicksLogo = 0;

        private Android.Widget.LinearLayout layoutLoginForm;
        private Android.Widget.LinearLayout layoutClaveAcceso;

        private Android.Widget.TextView tvMensajeIngreso;
        private Android.Widget.Button verificar_clave_acceso;
        private Android.Widget.AutoCompleteTextView clave_acceso;
        /// <summary>
        /// Original text of tvMensajeIngreso, kept so it can be restored once the access key is
        /// accepted.
        /// </summary>
        private string msgLogin;
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.layoutLoginForm = FindViewById<Android.Widget.LinearLayout>(Resource.Id.layoutLoginForm);
            // Both panels start hidden; the settings check below makes exactly one of them
            // visible.
            layoutLoginForm.Visibility = ViewStates.Gone;
            this.layoutClaveAcceso = FindViewById<Android.Widget.LinearLayout>(Resource.Id.layoutEscribirClaveAcceso);
            layoutClaveAcceso.Visibility = ViewStates.Gone;

            try
            {
                AppHelper.InicializarAppCore();
                AutenticacionBL.InitServerURL();

                // Descargar Actualizacion
                Actualizar();
                
                // Actualizar is async void and is not awaited, so it returns at its first await
                // and InicializarApp runs while the version check may still be pending.
                AppHelper.InicializarApp();
            }
            catch (System.Exception ex)
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);

                builder.SetMessage(string.Format("Ha ocurrido un error inesperado al incializar la aplicación. \r\nDetalles del error:\r\n{0}", ex.Message));
                builder.SetTitle("Error");
                // FinishAffinity closes this activity and the ones below it in the task; Show does
                // not block, so the rest of OnCreate still runs after the dialog appears.
                builder.SetPositiveButton("Aceptar", (e, p) => FinishAffinity());
                // Cerrar aplicacion
                builder.Show();
            }

            set = SettingsBL.GetSettings();

            // A missing settings object and a blank CustomDeviceId are treated alike: the access
            // key must be entered first.
            if (set == null || string.IsNullOrWhiteSpace(set.CustomDeviceId))
            {
                layoutClaveAcceso.Visibility = ViewStates.Visible;
                tvMensajeIngreso = this.FindViewById<Android.Widget.TextView>(Resource.Id.tvMsjIngreso);
                msgLogin = tvMensajeIngreso.Text;
                tvMensajeIngreso.Text = "Para poder iniciar sesión, debe primero ingresar su clave única de acceso, la cual le será proveída por el área de informática de la empresa. Si aún no tiene esta clave, debe solicitarla.";
            }
            else
            {
                layoutLoginForm.Visibility = ViewStates.Visible;
            }


            logoImage = this.FindViewById<Android.Widget.ImageView>(Resource.Id.logoImage);
            logoImage.Click += LogoImage_Click;


            sign_in_button = this.FindViewById<Android.Widget.Button>(Resource.Id.sign_in_button);
            sign_in_button.Click += Sign_in_button_Click;

            login_progress = this.FindViewById<Android.Widget.ProgressBar>(Resource.Id.login_progress);
            login_progress.Visibility = ViewStates.Gone;

            user_login = this.FindViewById<Android.Widget.AutoCompleteTextView>(Resource.Id.user_login);
            password = this.FindViewById<Android.Widget.EditText>(Resource.Id.password);

            msg_login = this.FindViewById<Android.Widget.TextView>(Resource.Id.msg_login);
            msg_login.Visibility = ViewStates.Gone;


            fabCnn = this.FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.fabCnn);
            fabCnn.Click += FabCnn_Click;
            // Stays hidden until LogoImage_Click reveals it.
            fabCnn.Visibility = ViewStates.Gone;

            verificar_clave_acceso = this.FindViewById<Android.Widget.Button>(Resource.Id.verificar_clave_acceso);
            verificar_clave_acceso.Click += Verificar_clave_acceso_Click;

            clave_acceso = this.FindViewById<Android.Widget.AutoCompleteTextView>(Resource.Id.clave_acceso);

            // Prefills the stored user name and moves focus to the password field, so only the
            // password needs typing.
            if (set != null)
            {
                if ((!string.IsNullOrWhiteSpace(set.Usuario)))
                {
                    user_login.Text = set.Usuario;
                    password.RequestFocus();
                }
            }
        }

        private async void Verificar_clave_acceso_Click(object sender, EventArgs e)
        {
            // Whitespace-only input counts as empty and never reaches the server.
            if (string.IsNullOrWhiteSpace(clave_acceso.Text))
            {
                Android.Widget.Toast.MakeText(this, "Favor ingresar clave de acceso.", Android.Widget.ToastLength.Short).Show();
                return;
            }

            this.login_progress.Visibility = ViewStates.Visible;
            this.msg_login.Visibility = ViewStates.Gone;

            Android.Views.InputMethods.InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
            // Closes the soft keyboard of the window that holds the password field.
            imm.HideSoftInputFromWindow(password.WindowToken, 0);

            try
            {
                var clave_acceso = this.clave_acceso.Text.Trim();

                // The trimmed key, e.g. " ABC " becomes "ABC", is checked by the server; a failed
                // result shows its message and leaves the key unsaved.
                var result = await DorraNex.App.Srv.CheckDevicePrefix(clave_acceso);

                if (!result.Ok)
                {
                    msg_login.Text = result.Message;
                    msg_login.Visibility = ViewStates.Visible;
                    return;
                }

                // Guarda la clave ingresada
                if (set == null)
                    set = new DorraNex.Database.Settings();
                // Settings are created when none exist so the key can be stored; the saved key is
                // what OnCreate checks on the next start.
                set.CustomDeviceId = clave_acceso;
                // Guarda en el objeto.
                SettingsBL.GuardarSettings(set);

                // Restores the text replaced in OnCreate before switching to the login form.
                tvMensajeIngreso.Text = this.msgLogin;
                this.layoutClaveAcceso.Visibility = ViewStates.Gone;
                this.layoutLoginForm.Visibility = ViewStates.Visible;
            }
            catch (System.Exception ex)
            {
                msg_login.Text = $"Error Desconocido:\n\n{ex.Message}";
                msg_login.Visibility = ViewStates.Visible;
            }
            finally
            {
                // Runs on every path, including the early return after a rejected key, so the
                // progress bar is always hidden afterwards.
                this.login_progress.Visibility = ViewStates.Gone;
            }
        }

        private void LogoImage_Click(object sender, EventArgs e)
        {
            // Taps one to six only count; the seventh shows fabCnn and resets the count to 0.
            cuentaClicksLogo++;
            if (cuentaClicksLogo >= 7)
            {
                fabCnn.Visibility = ViewStates.Visible;
                cuentaClicksLogo = 0;
            }
        }

        private void FabCnn_Click(object sender, EventArgs e)
        {
            var tTran = SupportFragmentManager.BeginTransaction();

            var dialog = new InfoConexionAdapter();
            dialog.InfoConexionCambiada += Dialog_InfoConexionCambiada;
            // Shown through the support fragment manager under the tag info_cnn_dialog; its
            // InfoConexionCambiada event reaches Dialog_InfoConexionCambiada.
            dialog.Show(tTran, "info_cnn_dialog");
        }

        private void Dialog_InfoConexionCambiada()
        {
            // The change saved new settings; the copy kept since OnCreate is saved again with the access key.
            set = SettingsBL.GetSettings();
            // Clears the form so credentials typed for the previous connection are not reused.
            user_login.Text = "";
            password.Text = "";
            user_login.RequestFocus();
        }

        private async void Sign_in_button_Click(object sender, EventArgs e)
        {
            this.login_progress.Visibility = ViewStates.Visible;
            this.msg_login.Visibility = ViewStates.Gone;

            Android.Views.InputMethods.InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(password.WindowToken, 0);

            try
            {
                var result = await AutenticacionBL.Autenticar(user_login.Text, password.Text);

                if (result.Ok)
                {
                    // Pending document notifications are sent only after a successful
                    // authentication, just before MainActivity starts.
                    AutenticacionBL.EnviarNotifsDocsSinEnviar();

                    this.StartActivity(typeof(MainActivity));
                }
                else
                {
                    // The failure message from the authentication result is shown in place;
                    // finally still hides the progress bar.
                    msg_login.Text = result.Message;
                    msg_login.Visibility = ViewStates.Visible;

                    return;
                }
            }
            catch (System.Exception ex)
            {
                msg_login.Text = $"Error Desconocido:\n\n{ex.Message}";
                msg_login.Visibility = ViewStates.Visible;
            }
            finally
            {
                this.login_progress.Visibility = ViewStates.Gone;
            }
        }

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_login;
            }
        }

        //Metodos para Actualizar
        private async void Actualizar() 
        {
            // Checks connectivity, fetches the available version and starts the download only when
            // CompararVersiones returns a positive value; without a connection it returns
            // silently.
            try
            {
                //Verificar si existe conexion a internet
                var conectado = Helpers.Conectividad.EstaConectado(Android.App.Application.Context); //Verificar si el dispositivo esta conectado
                //Si no esta conectado, regresar
                if (!conectado) { return; } 

                ////Obtener version del ultimo archivo de actualizacion que este habilitado para descarga
                var versionDisponible = await GarmeVan.Helpers.App.ObtenerVersionDisponible();

                //Obtener la version Instalada encontrada al iniciar la aplicación
                var versionInstalada = GarmeVan.Helpers.App.AppVersion;

                // Si la version disponible es mayor a la version instalada, descargar archivo
                if (GarmeVan.Helpers.App.CompararVersiones(versionDisponible, versionInstalada) > 0)
                {
                    GarmeVan.Helpers.App.DescargarActualizacion(this);
                }

            }
            catch(Exception ex)
            {
                // Any failure in the check, including the version fetch, produces a generic alert
                // and does not stop start-up.
                AlertDialogHelper.MostrarMensajeAlerta(this, "Error", "Error descargando el archivo de versiones.");
            }
        }
    }
}
