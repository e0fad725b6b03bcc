/*
 * Lets a device be set up against the Selridor server. On creation it fills the form from the
 * stored settings; when there are none it shows the default service URL. Pressing save checks the
 * required fields and tests the server connection. It then asks for an administrator login, once
 * per fragment instance. After that SalvarConfig runs with the administrator's credentials swapped
 * in: it confirms the user exists, gets the device prefix and the maximum document numbers, and
 * stores everything. The login state and credentials live in fields shared between the click
 * handler, the dialog callback and SalvarConfig.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using MobileDataModel;
using BraviRia.Activities;
using DorraNex;
using DorraNex.BL;
using DorraNex.Service;

namespace BraviRia.Fragments
{
    public class Config : Fragment, ISelridorFragment
    {
        LinearLayout layCfgAplicacion;
        EditText txtCfgServer;
        EditText txtCfgPIN;
        EditText txtCfgPrefijoIds;
        EditText txtCfgEmpresa;
        EditText txtCfgUsuario;
        Button cmdCfgGuardar;
        ProgressBar progressBarCfg;
        LoginDialog diagLogin;

        private Context ctx;
        /// <summary>
        /// Set only by a successful login in DiagLogin_LoginDoneHandler, and never reset here, so
        /// later saves from the same fragment instance go straight to SalvarConfig without the
        /// dialog.
        /// </summary>
        private bool adminAutenticado;
        /// <summary>
        /// Holds "user||password||company"; for example user "adm" with company "E1" gives
        /// "adm||&lt;password&gt;||E1". It stays null until the first successful admin login.
        /// </summary>
        private string credsAdmin;

        /// <summary>
        /// No setup is needed, so this completes at once with true.
        /// </summary>
        public async Task<bool> Inicializar() => true;

        public int TitleId => Resource.String.title_configurarDispositivo;

        /// <summary>
        /// This fragment declares no need for prior configuration, synchronisation or
        /// authentication.
        /// </summary>
        public bool RequiereConfig => false;

        public bool RequiereSyncro => false;

        public bool RequiereAutenticacion => false;

        public bool OnBackPressed()
        {
            return true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fragment_config, null);
            ctx = view.Context;

            layCfgAplicacion = view.FindViewById<LinearLayout>(Resource.Id.layCfgAplicacion);
            // The application section stays hidden unless the stored prefix is greater than zero.
            layCfgAplicacion.Visibility = ViewStates.Gone;

            // s is null when nothing has been stored yet, so every read below guards against it.
            var s = SettingsBL.GetSettings();

            txtCfgServer = view.FindViewById<EditText>(Resource.Id.txtCfgServer);
            // Starts with the service default and is replaced by the stored URL when settings
            // exist; the field is disabled, so the URL cannot be edited here.
            txtCfgServer.Text = SelridorService.SERVICE_URL;
            if (s != null)
            {
                txtCfgServer.Text = s.UrlServer;
            }
            txtCfgServer.Enabled = false;

            txtCfgPIN = view.FindViewById<EditText>(Resource.Id.txtCfgPIN);
            txtCfgPIN.Text = s?.CustomDeviceId;

            txtCfgPrefijoIds = view.FindViewById<EditText>(Resource.Id.txtCfgPrefijoIds);
            // A prefix of 0 or less counts as not yet assigned and leaves the field empty.
            if (s != null && s.PrefijoIds > 0)
            {
                txtCfgPrefijoIds.Text = s.PrefijoIds.ToString();
                layCfgAplicacion.Visibility = ViewStates.Visible;
            }

            txtCfgEmpresa = view.FindViewById<EditText>(Resource.Id.txtCfgEmpresa);
            if (s != null && !String.IsNullOrWhiteSpace(s.Empresa))
            {
                txtCfgEmpresa.Text = s.Empresa;
            }

            txtCfgUsuario = view.FindViewById<EditText>(Resource.Id.txtCfgUsuario);
            if (s != null && !String.IsNullOrWhiteSpace(s.Empresa))
            {
                txtCfgUsuario.Text = s.Usuario;
            }

            progressBarCfg = view.FindViewById<ProgressBar>(Resource.Id.progressBarCfg);

            cmdCfgGuardar = view.FindViewById<Button>(Resource.Id.cmdCfgGuardar);
            cmdCfgGuardar.Click += CmdCfgGuardar_Click;
            cmdCfgGuardar.Visibility = ViewStates.Visible;

            return view;
        }

        private void CmdCfgGuardar_Click(object sender, EventArgs e)
        {
            // The progress bar is hidden again only by the outer catch or by SalvarConfig's
            // finally block.
            progressBarCfg.Visibility = ViewStates.Visible;

            try
            {
                // The fields are checked in order: server, company, then user. The first blank one
                // gets an error and the handler stops.
                if (String.IsNullOrWhiteSpace(txtCfgServer.Text))
                {
                    txtCfgServer.SetError("Ingrese la dirección del servidor de Selridor.", null);
                    return;
                }
                if (String.IsNullOrWhiteSpace(txtCfgEmpresa.Text))
                {
                    txtCfgEmpresa.SetError("Ingrese el código de empresa del usuario al que será asignado el dispositivo.", null);
                    return;
                }
                if (String.IsNullOrWhiteSpace(txtCfgUsuario.Text))
                {
                    txtCfgUsuario.SetError("Ingrese el nombre del usuario al que será asignado el dispositivo.", null);
                    return;
                }

                // The current service URL is kept so it can be put back if the connection check
                // fails; the check below may change SelridorService.SERVICE_URL.
                var urlAnt = SelridorService.SERVICE_URL;
                // The company code is set before the connection check. It stays set even when the
                // check fails, and it is later used in credsAdmin.
                AutenticacionBL.CodEmpresa = txtCfgEmpresa.Text;
                try
                {
                    App.Srv.CheckServiceConnection();
                }
                catch (BusinessException be)
                {
                    txtCfgServer.SetError(be.Message, null);
                    SelridorService.SERVICE_URL = urlAnt;
                    return;
                }
                catch (Exception)
                {
                    txtCfgServer.SetError("No fue posible conectar con el servidor. Por favor verifique.", null);
                    SelridorService.SERVICE_URL = urlAnt;
                    return;
                }

                if (adminAutenticado)
                {
                    SalvarConfig();
                }
                else
                {
                    // The save continues asynchronously in DiagLogin_LoginDoneHandler once the
                    // admin dialog reports back.
                    var transaction = FragmentManager.BeginTransaction();
                    diagLogin = new LoginDialog();
                    diagLogin.MustBeAdmin = true;
                    diagLogin.LoginDoneHandler += DiagLogin_LoginDoneHandler;
                    diagLogin.Show(transaction, "login_dialog");
                }
            }
            catch (Exception)
            {
                progressBarCfg.Visibility = ViewStates.Invisible;
                return;
            }
        }

        /// <summary>
        /// Runs when the login dialog finishes. It dismisses the dialog and also removes the
        /// fragment tagged "login_dialog". When ok is false nothing is saved.
        /// </summary>
        private void DiagLogin_LoginDoneHandler(bool ok, string userName, string pwd)
        {
            diagLogin.Dismiss();
            FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("login_dialog");
            transaction.Remove(prev);
            transaction.Commit();

            //Obtener el administrador
            if (ok)
            {
                adminAutenticado = true;
                credsAdmin = $"{userName}||{pwd}||{AutenticacionBL.CodEmpresa}";
                SalvarConfig();
            }
        }

        /// <summary>
        /// SalvarConfig swaps the admin credentials into AutenticacionBL for the server calls, then
        /// checks the user, gets the prefix and the maximum ids, in that order. The previous
        /// credentials are restored in finally on every path.
        /// </summary>
        private async void SalvarConfig()
        {
            // The caller's credentials are kept so that the finally block can put them back
            // whether the save succeeds, returns early or throws.
            var creds = AutenticacionBL.Credentials;
            AutenticacionBL.Credentials = credsAdmin;

            try
            {
                var res = await App.Srv.GetDatosUsuario(txtCfgUsuario.Text);
                // A failed call, a null list or an empty list all count as the user not being
                // found.
                if (!res.Ok || res.Lista == null || res.Lista.Count == 0)
                {
                    txtCfgUsuario.SetError($"No se pudo encontrar al usuario '{txtCfgUsuario.Text}' en el servidor.", null);
                    return;
                }

                // The prefix comes back as text and is converted with Convert.ToInt32 below. A
                // non-numeric value throws, and the catch reports it in the error dialog.
                var res1 = await App.Srv.GetDevicePrefix(txtCfgPIN.Text);
                if (!res1.Ok)
                {
                    txtCfgPIN.SetError(res1.Message, null);
                    return;
                }
                txtCfgPrefijoIds.Text = res1.Data;

                var s = SettingsBL.GetSettings();
                // When no settings exist yet, they are created first so there is an object to
                // fill.
                if (s == null)
                {
                    SettingsBL.Inicializar();
                    s = SettingsBL.GetSettings();
                }

                s.PrefijoIds = Convert.ToInt32(txtCfgPrefijoIds.Text);
                s.Empresa = txtCfgEmpresa.Text;
                s.Usuario = txtCfgUsuario.Text;
                s.UrlServer = txtCfgServer.Text;
                s.DeviceId = txtCfgPIN.Text;
                AutenticacionBL.PrefijoIds = s.PrefijoIds.ToString();

                //Obtenemos los numeradores maximos
                var resp = await App.Srv.GetMaxIds();
                // A failed call is turned into an exception, so the catch below reports it. Only
                // the first list entry is read.
                if (!resp.Ok)
                {
                    throw new Exception(resp.Message);
                }
                s.MaxIdDevNV = resp.Lista[0].MaxIdDevolucion;
                s.MaxIdDevVen = resp.Lista[0].MaxIdDevolucionVen;
                s.MaxIdNC = resp.Lista[0].MaxIdNC;
                s.MaxIdPedido = resp.Lista[0].MaxIdPedido;
                s.MaxIdRecibo = resp.Lista[0].MaxIdRecibo;

                // Saving is reached only after all three server calls succeed; any early return or
                // exception skips it.
                SettingsBL.GuardarSettings(s);

                AutenticacionBL.InitAppInfo();

                var diag = new Android.App.AlertDialog.Builder(ctx);
                diag.SetTitle("Alerta");
                diag.SetMessage("La configuración ha sido guardada exitosamente.");
                // Accepting the success dialog navigates back through MainActivity.
                diag.SetPositiveButton("ACEPTAR", delegate
                {
                    MainActivity.Main.GoBack();
                });
                diag.Create().Show();
            }
            catch (Exception ex)
            {
                var diag = new Android.App.AlertDialog.Builder(ctx);
                diag.SetTitle("Error");
                diag.SetMessage($"Ha ocurrido un error al salvar la configuración: {ex.Message}.");
                diag.SetPositiveButton("OK", delegate { });
                diag.Create().Show();
            }
            finally
            {
                // Runs after early returns as well, so the credentials and the progress bar are
                // always restored here.
                AutenticacionBL.Credentials = creds;
                progressBarCfg.Visibility = ViewStates.Invisible;
            }
        }
    }
}
