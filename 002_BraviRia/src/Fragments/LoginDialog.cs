/*
 * Prompts for a user name and password and checks them against a login service, reporting success
 * through LoginDoneHandler. With MustBeAdmin false it signs in the seller through AutenticacionBL,
 * pre-fills the seller user name and stores the credentials on success. With MustBeAdmin true it
 * asks App.Srv directly and also requires the user to be an administrator, without storing
 * credentials. Failures stay in the dialog as a message and the progress bar is shown only while
 * the request runs.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using DorraNex.ViewModel;
using AndroidX.Fragment.App;
using Resource = BraviRia.Resource;
using DorraNex.BL;
using DorraNex;
using DorraNex.Service;

namespace BraviRia.Fragments
{
    public class LoginDialog : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Must be set before the view is created, since OnCreateView and the click handler both
        /// branch on it.
        /// </summary>
        public bool MustBeAdmin { get; set; }

        /// <summary>
        /// Raised only after a successful login, so ok is always true when it fires.
        /// </summary>
        public delegate void LoginDone(bool ok, string userName, string pwd);

        public event LoginDone LoginDoneHandler;

        private Button cmdLogin;
        private EditText txtUsuario, txtPassword;
        private TextView txtMsgLogin;
        private Dialog dialog;
        private ProgressBar pbLogin;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.dialog_login, container, false);
            txtUsuario = view.FindViewById<EditText>(Resource.Id.txtUsuario);
            txtPassword = view.FindViewById<EditText>(Resource.Id.txtPassword);
            txtMsgLogin = view.FindViewById<TextView>(Resource.Id.txtMsgLogin);
            pbLogin = view.FindViewById<ProgressBar>(Resource.Id.pbLogin);
            cmdLogin = view.FindViewById<Button>(Resource.Id.cmdLogin);
            cmdLogin.Click += CmdLogin_Click;
            if (!MustBeAdmin)
                txtUsuario.Text = AutenticacionBL.UsuarioVendedor;
            return view;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = base.OnCreateDialog(savedInstanceState);
            dialog.SetTitle("Login");
            return dialog;
        }

        /// <summary>
        /// Checks the user name first and then the password, stopping at the first empty one so
        /// only one field shows an error at a time.
        /// </summary>
        private async void CmdLogin_Click(object sender, System.EventArgs e)
        {
            txtMsgLogin.Text = "";
            if (string.IsNullOrEmpty(txtUsuario.Text))
            {
                txtUsuario.SetError("Ingrese el nombre de usuario.", null);
                return;
            }

            if (string.IsNullOrEmpty(txtPassword.Text))
            {
                txtPassword.SetError("Ingrese la contraseña.", null);
                return;
            }

            // Every path after this point, early returns and a BusinessException included, reaches
            // the finally block, which hides the progress bar again.
            pbLogin.Visibility = ViewStates.Visible;

            try
            {
                GenericListCallResult<MobileDataModel.Usuario> callResult;
                if (MustBeAdmin)
                    callResult = await App.Srv.LoginUser(AutenticacionBL.CodEmpresa, txtUsuario.Text, txtPassword.Text);
                else
                    callResult = await AutenticacionBL.Autenticar(txtUsuario.Text, txtPassword.Text);
                if (!callResult.Ok)
                {
                    txtMsgLogin.Text = callResult.Message;
                    return;
                }

                // Relies on an Ok result holding at least one user in Lista.
                var usuario = callResult.Lista[0];

                if (MustBeAdmin && !usuario.IsAdmin)
                {
                    txtMsgLogin.Text = "El usuario debe ser administrador.";
                    return;
                }

                dialog.Hide();
                if(!MustBeAdmin)
                    AutenticacionBL.SetCredentials(usuario, txtPassword.Text);
                
                if (LoginDoneHandler != null)
                    LoginDoneHandler(true, txtUsuario.Text, txtPassword.Text);
            }
            catch (BusinessException ex)
            {
                // Only BusinessException is turned into a message; other exceptions leave this
                // async void handler.
                txtMsgLogin.Text = ex.Message;
            }
            finally
            {
                pbLogin.Visibility = ViewStates.Invisible;
            }
        }
    }
}
