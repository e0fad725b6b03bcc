/*
 * Shows the deposit list held in Globals.ListadoDepositos in a ListView, with a search box and a
 * header that shows the deposit count and the sum of their amounts. Inicializar must finish before
 * OnCreateView, because the view reads vm.Lista straight away. Menu commands add a deposit or
 * delete those already sent; the adapter calls back into Editar, Eliminar and Enviar for row
 * commands. After each change the same three steps follow: reload vm, give it to the adapter and
 * rebuild the header text. Eliminar, Enviar and HacerEnviarDeposito share the currentPosition
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Text;
using DorraNex.ViewModel;
using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using BraviRia.Adapters;
using BraviRia.Activities;

namespace BraviRia.Fragments
{
    public class Depositos : AndroidX.Fragment.App.Fragment, ISelridorFragment, IComandosDepositoListener
    {
        /// <summary>
        /// Gets the shared view model from Globals on a pool thread and always returns true.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() =>
                    {
                        vm = Globals.ListadoDepositos;
                    });

            return true;
        }

        private DorraNex.ViewModel.DepositoBancoListadoVM vm;
        private TextView txtBuscar;
        private DepositosAdapter adapter;
        private TextView txtCuentaRegistros;

        /// <summary>
        /// Resource id of the screen title, exposed through ISelridorFragment.
        /// </summary>
        public int TitleId => Resource.String.menu_depositos;

        public bool RequiereConfig => true;

        public bool RequiereSyncro => true;

        public bool RequiereAutenticacion => false;

        public bool OnBackPressed()
        {
            return true;
        }

        // Asignada en OnCreateOptionsMenu
        private IMenu _menu;
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.depositos_menu, menu);
            _menu = menu;
        }

        /// <summary>
        /// Only the two ids below are handled; any other item returns false so the default menu
        /// handling still runs.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.MenuItemNuevoDeposito:
                    AgregarNuevo();
                    return true;

                case Resource.Id.MenuItemEliminarEnviados:
                    EliminarEnviados();
                    return true;
            }

            return false;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must be set so OnCreateOptionsMenu is called and the deposit menu appears.
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.depositos, null);

            txtCuentaRegistros = view.FindViewById<TextView>(Resource.Id.depositos_txt_count);
            // Count and sum use current-culture formats, so 3 deposits adding up to 1500.5 show "3
            // Depósitos (1,500.50)" in an English culture.
            txtCuentaRegistros.Text = string.Format("{0:N0} Depósitos ({1:N2})", vm.Lista.Count, vm.Lista.Sum(x => x.Monto));

            txtBuscar = (TextView)view.FindViewById(Resource.Id.editTextBuscar);
            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;


            // The fragment passes itself as the IComandosDepositoListener, so row buttons end up
            // in Editar, Eliminar, Enviar and the Puede... checks.
            adapter = new DepositosAdapter(inflater, vm, this);

            ListView lvi = (ListView)view.FindViewById(Resource.Id.listView);
            lvi.Adapter = adapter;

            return view;
        }

        /// <summary>
        /// Runs on every text change, so the adapter list and the header totals always follow the
        /// current search text.
        /// </summary>
        private void TxtBuscar_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            // Aplica la busqueda cuando escribe
            vm.TextoBusqueda = txtBuscar.Text;
            adapter.SetLista(vm);
            // The header is rebuilt from vm.Lista after the search text is set, so it shows
            // whatever the view model now holds.
            txtCuentaRegistros.Text = string.Format("{0:N0} Depósitos ({1:N2})", vm.Lista.Count, vm.Lista.Sum(x => x.Monto));
        }

        #region Comandos de la cabecera
        private void AgregarNuevo()
        {
            var ft = this.FragmentManager.BeginTransaction();

            // The callback runs when the dialog ends: it reloads from storage, refreshes the
            // adapter and header, then removes the dialog by the tag it was shown with.
            var dialog = new DepositoEdicionDialogo(() =>
                     {
                         vm.Cargar();
                         adapter.SetLista(vm);
                         // Recalcula los totales del encabezado
                         txtCuentaRegistros.Text = string.Format("{0:N0} Depósitos ({1:N2})", vm.Lista.Count, vm.Lista.Sum(x => x.Monto));

                         var trans = Activity.SupportFragmentManager.BeginTransaction();
                         // The tag must match the one passed to Show below, or FindFragmentByTag
                         // finds nothing to remove.
                         AndroidX.Fragment.App.Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_deposito_dialog");
                         trans.Remove(prev);
                         trans.Commit();
                     });

            dialog.Show(ft, "edit_deposito_dialog");
        }

        private void EliminarEnviados()
        {
            MainActivity.Main.Confirm("Eliminar Depósitos Enviados",
            "¿Confirma que desea eliminar los depósitos que ya fueron enviados al servidor?",
            EliminarDepositosEnviadosOK, null);
        }

        /// <summary>
        /// Deletes every sent deposit through DepositosBL, reloads the list, then reports how many
        /// were removed; business errors (ApplicationException) and any other error are shown as
        /// separate alerts.
        /// </summary>
        private void EliminarDepositosEnviadosOK(object p, DialogClickEventArgs e)
        {
            try
            {
                int cuenta = DepositosBL.EliminarDepositosEnviados();

                vm.Cargar();
                adapter.SetLista(vm);

                // Recalcula los totales del encabezado
                txtCuentaRegistros.Text = string.Format("{0:N0} Depósitos ({1:N2})", vm.Lista.Count, vm.Lista.Sum(x => x.Monto));

                MainActivity.Main.Alert("Aviso", $"Se han eliminado {cuenta} depósitos del dispositivo.");
            }
            catch (ApplicationException ex)
            {
                MainActivity.Main.Alert("Advertencia", ex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
            }
        }
        #endregion

        #region Comandos de las lineas
        /// <summary>
        /// Opens the edit dialog for the deposit at this adapter position; the list is reloaded
        /// only when the dialog reports changes, but the dialog is removed in both cases.
        /// </summary>
        public void Editar(int position)
        {
            // Recupera el depósito
            DepositoBancoVM Deposito = adapter[position];

            var ft = this.FragmentManager.BeginTransaction();
            var dialog = new DepositoEdicionDialogo(Deposito, (huboCambios) =>
            {
                if (huboCambios)
                {
                    vm.Cargar();
                    adapter.SetLista(vm);
                    // Recalcula los totales del encabezado
                    txtCuentaRegistros.Text = string.Format("{0:N0} Depósitos ({1:N2})", vm.Lista.Count, vm.Lista.Sum(x => x.Monto));
                }
                    
                var trans = Activity.SupportFragmentManager.BeginTransaction();
                AndroidX.Fragment.App.Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("edit_deposito_dialog");
                trans.Remove(prev);
                trans.Commit();
            });
            dialog.Show(ft, "edit_deposito_dialog");
        }

        /// <summary>
        /// Last row position given to Eliminar or Enviar; a later call with -1 reuses it, and
        /// HacerEnviarDeposito reads it after login.
        /// </summary>
        int currentPosition;

        /// <summary>
        /// A position of -1 means "use the last stored position" instead of a new row.
        /// </summary>
        public void Eliminar(int pos)
        {
            if (pos != -1)
                currentPosition = pos;

            // Recupera el Deposito
            DepositoBancoVM Deposito = adapter[currentPosition];

            MainActivity.Main.Confirm("Eliminar Depósito",
            $"¿Confirma que desea eliminar el depósito '{Deposito.Referencia}'?",
            (sender, e) => EliminarDepositoOK(Deposito, e), null);
        }

        /// <summary>
        /// sender is always the deposit passed from Eliminar's lambda, not the dialog.
        /// </summary>
        private void EliminarDepositoOK(object sender, DialogClickEventArgs e)
        {
            try
            {
                vm.EliminarDeposito((DepositoBancoVM)sender);
                vm.Cargar();
                adapter.SetLista(vm);
                // Recalcula los totales del encabezado
                txtCuentaRegistros.Text = string.Format("{0:N0} Depósitos ({1:N2})", vm.Lista.Count, vm.Lista.Sum(x => x.Monto));

                MainActivity.Main.Alert("Aviso", "El depósito ha sido eliminado.");
            }
            catch (ApplicationException ex)
            {
                MainActivity.Main.Alert("Advertencia", ex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
            }
        }

        /// <summary>
        /// Checks that the service is reachable before anything else, so no position is stored and
        /// no confirmation is asked when offline.
        /// </summary>
        public async void Enviar(int pos)
        {
            if (!await App.Srv.IsServiceAvailable())
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }

            if (pos != -1)
                currentPosition = pos;

            // Rows that cannot be sent are skipped without any message.
            if (!adapter[currentPosition].PuedeSerEnviado())
                return;

            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea enviar el depósito al servidor de Selridor?", EnviarDepositoOK, null);
        }

        /// <summary>
        /// When already authenticated the send starts at once; otherwise the login dialog runs
        /// HacerEnviarDeposito through LoginDoneHandler when it is done.
        /// </summary>
        private void EnviarDepositoOK(object sender, DialogClickEventArgs e)
        {
            // Si ya esta autenticado, envia el depósito
            if (AutenticacionBL.EstaAutenticado)
            {
                HacerEnviarDeposito(true, null, null);
                return;
            }

            var ft = ((FragmentActivity)MainActivity.Main).SupportFragmentManager.BeginTransaction();
            LoginDialog loginDialog = new LoginDialog() { MustBeAdmin = false };
            loginDialog.LoginDoneHandler += this.HacerEnviarDeposito;
            loginDialog.Show(ft, "login_dialog");
        }

        /// <summary>
        /// Matches the LoginDoneHandler signature so it can be the login callback; when called
        /// directly there is no login dialog and prev is null.
        /// </summary>
        private async void HacerEnviarDeposito(bool ok, string userName, string pwd)
        {
            // remueve el login_dialog del lugar donde lo coloco Android
            AndroidX.Fragment.App.Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("login_dialog");
            if (prev != null)
            {
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }

            // The deposit reference is taken before the list reloads, so Numero can be read from
            // it after the send.
            DepositoBancoVM deposito = adapter[currentPosition];
            var pd = new Helpers.WaitDialog(Activity, "Enviando Depósito", "Por favor espere...");
            pd.Show();
            try
            {
                await deposito.EnviarDeposito();
            }
            catch (BusinessException ex)
            {
                MainActivity.Main.Alert("Alerta", ex.Message);
                return;
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", ex.Message);
                return;
            }
            finally
            {
                // The wait dialog is hidden on success and on both error paths; the error paths
                // then return before the list is refreshed.
                pd.Hide();
            }

            // Refresca la lista
            vm.Cargar();
            adapter.SetLista(vm);

            // Pads the numbers with zeros on the left to the configured width: with a width of 6,
            // a Referencia of 42 becomes "000042"; longer values are kept whole.
            int cerosRelleno = Convert.ToInt32(Globals.Params["CerosRellenoNumPedido"].Valor);
            string referenciaTexto = deposito.Referencia.ToString().PadLeft(cerosRelleno, '0');
            string numeroTexto = deposito.Numero.ToString().PadLeft(cerosRelleno, '0');

            MainActivity.Main.Alert("Depósito Enviado",
                    "El depósito '" + referenciaTexto + "' ha sido enviado. Se ha asignado el numero '" + numeroTexto + "' en el servidor.");
        }

        /// <summary>
        /// Every row can be deleted and edited; only sending depends on the deposit's state.
        /// </summary>
        public bool PuedeBorrarse(int pos)
        {
            return true;
        }

        public bool PuedeEnviarse(int pos)
        {
            return adapter[pos].PuedeSerEnviado();
        }

        public bool PuedeEditarse(int pos)
        {
            return true;
        }
        #endregion

    }
}
