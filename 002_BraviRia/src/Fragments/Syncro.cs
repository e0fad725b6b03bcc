/*
 * Lets the user pick which catalog groups to download, runs the synchronization, and shows
 * progress and a log. The run button checks that at least one group is ticked. If AutenticacionBL
 * reports no session it shows LoginDialog; otherwise it calls HacerSincronizacion, which can also
 * be reached from the login callback. HacerSincronizacion builds the step list from
 * SincronizacionCatalogosHelper.Pasos group by group, appends a final transfer step, and awaits
 * EjecutarProceso while the helper's events update the step text, the log and the progress bar.
 * The ISelridorFragment members return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using BraviRia.Activities;
using DorraNex.BL;

namespace BraviRia.Fragments
{
    public class Syncro : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        LinearLayout laySyncHeader;
        CheckBox chkSyncParams;
        CheckBox chkSyncBasicos;
        CheckBox chkSyncClientes;
        CheckBox chkSyncProductos;
        CheckBox chkSyncPromos;
        CheckBox chkSyncImagenes;
        CheckBox chkSyncTodos;
        Button cmdSyncEjecutar;
        ProgressBar pbSync;
        TextView txtSyncDescPaso;
        TextView txtSyncLog;
        TextView txtSyncError;

        Button cmdVolver;
        LoginDialog diagLogin;

        public async Task<Boolean> Inicializar()
        {
            return true;
        }

        public int TitleId
        {
            get { return Resource.String.title_activity_syncro; }
        }

        public Boolean RequiereConfig
        {
            get 
            {
                return true;
            }
        }

        public Boolean RequiereSyncro
        {
            get
            {
                return false;
            }
        }

        public Boolean RequiereAutenticacion
        {
            get
            {
                return true;
            }
        }

        public Boolean OnBackPressed()
        {
            return true;
        }

        /// <summary>
        /// Context of the inflated view, kept so CmdSyncEjecutar_Click can build its alert dialog.
        /// </summary>
        Context ctx;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.frag_syncro, null);

            ctx = view.Context;

            laySyncHeader = view.FindViewById<LinearLayout>(Resource.Id.laySyncHeader);
            chkSyncParams = view.FindViewById<CheckBox>(Resource.Id.chkSyncParams);
            chkSyncBasicos = view.FindViewById<CheckBox>(Resource.Id.chkSyncBasicos);
            chkSyncClientes = view.FindViewById<CheckBox>(Resource.Id.chkSyncClientes);
            chkSyncProductos = view.FindViewById<CheckBox>(Resource.Id.chkSyncProductos);
            chkSyncPromos = view.FindViewById<CheckBox>(Resource.Id.chkSyncPromos);
            chkSyncImagenes = view.FindViewById<CheckBox>(Resource.Id.chkSyncImagenes);
            chkSyncTodos = view.FindViewById<CheckBox>(Resource.Id.chkSyncTodos);
            cmdSyncEjecutar = view.FindViewById<Button>(Resource.Id.cmdSyncEjecutar);
            pbSync = view.FindViewById<ProgressBar>(Resource.Id.pbSync);
            txtSyncDescPaso = view.FindViewById<TextView>(Resource.Id.txtSyncDescPaso);
            txtSyncLog = view.FindViewById<TextView>(Resource.Id.txtSyncLog);
            txtSyncError = view.FindViewById<TextView>(Resource.Id.txtSyncError);
            cmdVolver = view.FindViewById<Button>(Resource.Id.cmdVolver);

            // The progress bar, step text, log, error text and back button stay hidden until a run
            // starts; before that only the header with the checkboxes shows.
            txtSyncDescPaso.Visibility = ViewStates.Gone;
            txtSyncLog.Visibility = ViewStates.Gone;
            pbSync.Visibility = ViewStates.Gone;
            txtSyncError.Visibility = ViewStates.Gone;

            cmdSyncEjecutar.Click += CmdSyncEjecutar_Click;

            cmdVolver.Visibility = ViewStates.Gone;
            cmdVolver.Click += CmdVolver_Click;

            chkSyncTodos.CheckedChange += ChkSyncTodos_CheckedChange;

            // When the settings hold no last sync date, every group box except chkSyncImagenes is
            // disabled, and so is the "all" box.
            if (!DorraNex.BL.SettingsBL.GetSettings().UltFechaSync.HasValue)
            {
                chkSyncBasicos.Enabled = chkSyncClientes.Enabled = chkSyncParams.Enabled = false;
                chkSyncProductos.Enabled = chkSyncPromos.Enabled = chkSyncTodos.Enabled = false;
            }

            return view;
        }

        private void ChkSyncTodos_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Copies the "all" state onto five group boxes. chkSyncImagenes is not among them and
            // keeps its own state.
            chkSyncProductos.Checked = chkSyncPromos.Checked = chkSyncParams.Checked = chkSyncClientes.Checked = chkSyncBasicos.Checked = e.IsChecked;
        }

        private void CmdVolver_Click(object sender, EventArgs e)
        {
            MainActivity.Main.GoBack();
        }

        private void CmdSyncEjecutar_Click(object sender, EventArgs e)
        {
            // chkSyncTodos is not part of this test; it counts only through the boxes it has
            // ticked.
            if (!chkSyncBasicos.Checked && !chkSyncClientes.Checked && !chkSyncParams.Checked
                && !chkSyncProductos.Checked && !chkSyncPromos.Checked && !chkSyncImagenes.Checked)
            {
                AlertDialog.Builder builderAlert = new AlertDialog.Builder(ctx);
                builderAlert.SetTitle("Alerta");
                builderAlert.SetMessage("Seleccione al menos un tipo de catálogo a sincronizar.");
                builderAlert.SetPositiveButton("ACEPTAR", (EventHandler<DialogClickEventArgs>)null);
                builderAlert.Create().Show();
                return;
            }


            // Without a session the run waits: the login dialog is shown under the tag
            // "login_dialog", and DiagLogin_LoginDoneHandler continues the run if the login
            // succeeds.
            if (!AutenticacionBL.EstaAutenticado)
            {
                //Autenticar
                AndroidX.Fragment.App.FragmentTransaction ft = FragmentManager.BeginTransaction();

                diagLogin = new LoginDialog();
                diagLogin.MustBeAdmin = false;
                diagLogin.LoginDoneHandler += DiagLogin_LoginDoneHandler;

                diagLogin.Show(ft, "login_dialog");

                return; 
            }

           HacerSincronizacion();

        }

        /// <summary>
        /// Removes the dialog by the same tag it was shown with, whatever the outcome. A failed
        /// login leaves the screen as it was and starts no run.
        /// </summary>
        private void DiagLogin_LoginDoneHandler(bool ok, string userName, string pwd)
        {
            AndroidX.Fragment.App.FragmentTransaction fragTransaction = Activity.SupportFragmentManager.BeginTransaction();
            AndroidX.Fragment.App.Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("login_dialog");
            fragTransaction.Remove(prev);
            fragTransaction.Commit();

            if (ok)
            {
                HacerSincronizacion();
            }

        }

        private async void HacerSincronizacion()
        {           

            // Clears the output of any earlier run and resets the progress, so a second run starts
            // with an empty log.
            txtSyncDescPaso.Text = "";
            txtSyncError.Text = "";
            txtSyncLog.Text = "";
            pbSync.Progress = 0;

            // Se ocultan los controles
            laySyncHeader.Visibility = ViewStates.Gone;
            txtSyncDescPaso.Visibility = ViewStates.Visible;
            txtSyncLog.Visibility = ViewStates.Visible;
            pbSync.Visibility = ViewStates.Visible;
            txtSyncError.Visibility = ViewStates.Gone;
            cmdVolver.Visibility = ViewStates.Gone;

            SincronizacionCatalogosHelper sh = new SincronizacionCatalogosHelper();

            try
            {
                // Holds the full step count only until listPasos is built; it is overwritten below
                // with the count of the selected steps.
                pbSync.Max = sh.Pasos.Count;

                sh.InicioEjecucionPaso += Sh_InicioEjecucionPaso;
                sh.FinEjecucionPaso += Sh_FinEjecucionPaso;
                sh.InicioEjecSubPaso += sh_InicioEjecSubPaso;

                DateTime tStart = DateTime.Now;

                List<SincroMethodInfo> listPasos = new List<SincroMethodInfo>();

                // Steps are appended in this fixed group order (params, basicos, clientes,
                // productos, promos, images), and each group keeps the order it has in sh.Pasos,
                // whichever box was ticked first.
                if (chkSyncParams.Checked)
                    listPasos.AddRange(sh.Pasos.Where(x => x.Tipo == TipoCatalogo.Params));

                if (chkSyncBasicos.Checked)
                    listPasos.AddRange(sh.Pasos.Where(x => x.Tipo == TipoCatalogo.Basicos));

                if (chkSyncClientes.Checked)
                    listPasos.AddRange(sh.Pasos.Where(x => x.Tipo == TipoCatalogo.Clientes));

                if (chkSyncProductos.Checked)
                    listPasos.AddRange(sh.Pasos.Where(x => x.Tipo == TipoCatalogo.Productos));

                if (chkSyncPromos.Checked)
                    listPasos.AddRange(sh.Pasos.Where(x => x.Tipo == TipoCatalogo.Promociones));

                if (chkSyncImagenes.Checked)
                    listPasos.AddRange(sh.Pasos.Where(x => x.Tipo == TipoCatalogo.Imagenes));

                // The step that moves data out of the temporary tables is always appended last, so
                // it runs after every download step chosen above. It is added even when only
                // images are selected.
                listPasos.Add(new SincroMethodInfo
                {
                    Method = new SincroMethod(sh.TransferirDeTablasTemporales),
                    DescripcionCatalogo = "Transferencia de temporal",
                    DescripcionInicioEjecucion = "Transfiriendo datos temporales a estructura definitiva",
                    Tipo = TipoCatalogo.Basicos
                });

                // Max counts the transfer step too. For example, ticking params with 2 steps and
                // clientes with 3 steps gives 2 + 3 + 1 = 6, and each successful step moves the
                // bar forward by one.
                pbSync.Max = listPasos.Count;

                // chkSyncTodos.Checked is passed as the second argument. After the await, the
                // method continues on the UI synchronization context it started on, so the lines
                // below can update the views.
                Boolean ret = await (sh.EjecutarProceso(listPasos, chkSyncTodos.Checked));

                DateTime tEnd = DateTime.Now;

                txtSyncDescPaso.Visibility = ViewStates.Gone;                
                pbSync.Visibility = ViewStates.Gone;

                // On a false result the header and the back button are shown again. The only
                // feedback is what the step handlers wrote.
                if (ret)
                {
                    // N0 rounds the elapsed seconds to a whole number; for example, 12.6 seconds
                    // is shown as 13.
                    txtSyncLog.Text += String.Format("\nProceso ejecutado en {0:N0} segundos.", (tEnd - tStart).TotalSeconds);
                    cmdVolver.Visibility = ViewStates.Visible;
                }
                else
                {
                    laySyncHeader.Visibility = ViewStates.Visible;
                    cmdVolver.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                // sh.PasoActual names the step that was running when the exception escaped. The
                // header is shown again, but unlike the false-result case the back button stays
                // hidden.
                txtSyncError.Text = String.Format("Ha ocurrido un error en el proceso de sincronización en el paso '{0}': {1}", sh.PasoActual, ex.Message);

                txtSyncError.Visibility = ViewStates.Visible;

                laySyncHeader.Visibility = ViewStates.Visible;
                txtSyncDescPaso.Visibility = ViewStates.Gone;
                pbSync.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Description of the step in progress, kept so that sub-step messages can be shown as
        /// "step (sub-step)".
        /// </summary>
        String pasoActual;

        void Sh_InicioEjecucionPaso(String descripcionPaso)
        {
            pasoActual = descripcionPaso;
            txtSyncDescPaso.Text = descripcionPaso;
        }

        void sh_InicioEjecSubPaso(String descripcion)
        {
            // For example, step "Clientes" with sub-step "2/5" shows "Clientes (2/5)".
            txtSyncDescPaso.Text = String.Format("{0} ({1})", pasoActual, descripcion);
        }

        void Sh_FinEjecucionPaso(SincroMethodResult result)
        {
            // Only successful steps move the bar forward, so a failed step leaves it short of Max.
            // A failed step's message replaces the error text instead of being appended to it.
            if (result.Ok)
            {
                txtSyncLog.Text += String.Format("{0}\n", result.Mensage);
                pbSync.Progress++;
            }
            else
            {
                txtSyncError.Text = result.Mensage;
                txtSyncError.Visibility = ViewStates.Visible;
            }
        }

    }
}
