/*
 * Shows the receipts held by a ReciboListadoVM in a ListView through RecibosAdapter. It carries
 * out the per-row actions (edit, delete, send, print, view receivables, view client record) and
 * the options-menu actions (new receipt, refresh from server, purge finished receipts, rate
 * lookup). Row actions take an adapter position, and the state checks read vm.Lista at that same
 * position and compare the receipt's CodEstado with fixed state names. Actions that delete or
 * contact the server first open a confirmation dialog, and its callback does the work; the chosen
 * receipt reaches the callback either through the lambda or through the reciboAEnviar field. Every
 * change to the list ends with adapter.SetLista(vm) and a rebuild of the count-and-total label
 * from vm.Lista, and screens that show one receipt or client receive it through Globals before
 * ShowFragment.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BraviRia.Activities;
using BraviRia.Adapters;
using BraviRia.Helpers;
using DorraNex;
using DorraNex.ViewModel;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BraviRia.Fragments
{
    public class Recibos : AndroidX.Fragment.App.Fragment, ISelridorFragment, IComandosPrincipal
    {
        /// <summary>
        /// List view model. Inicializar creates one, and OnCreateView replaces it with a new
        /// instance; that later instance is the one passed to the adapter.
        /// </summary>
        ReciboListadoVM vm;
        IMenu _menu;
        RecibosAdapter adapter;
        TextView txtBuscar;
        TextView txtCuentaRegistros;

        /// <summary>
        /// Receipt chosen by the last Enviar or Imprimir call. The confirmation callbacks and
        /// ImprimirRecibo read this field when they run, not when the dialog was opened.
        /// </summary>
        ReciboVM reciboAEnviar;

        /// <summary>
        /// Creates the list view model and always returns true; the awaited one-millisecond task
        /// has no other effect.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            //Simulo una carga asíncrona para que no de la advertencia de que el método no es asíncrono.
            await Task.Run(() => { Thread.Sleep(1); });

            vm = new ReciboListadoVM();
            return true;
        }

        public int TitleId => Resource.String.Recibos_ID;

        public bool RequiereConfig => true;
        public bool RequiereSyncro => true;
        public bool RequiereAutenticacion => true;

        public bool OnBackPressed()
        {
            return true;
        }

        /// <summary>
        /// Publishes the row's receipt as Globals.ReciboActual and loads its details before opening
        /// ReciboEdicion.
        /// </summary>
        public async void Editar(int position)
        {
            Globals.ReciboActual = adapter[position];
            Globals.ReciboActual.CargarDetalles();
            await MainActivity.Main.ShowFragment<ReciboEdicion>();
        }

        public void Eliminar(int pos)
        {
            var item = adapter[pos];

            // Only REGISTRADO, ANULADO and PAGADO receipts may be deleted (see PuedeBorrarse). Any
            // other state gets an alert naming that state, and nothing changes.
            if (!PuedeBorrarse(pos))
            {
                MainActivity.Main.Alert("Alerta", $"No puede borrar un recibo en estado '{item.CodEstado}'.");
                return;
            }

            // The lambda passes the receipt itself as the first argument, and EliminarOK casts it
            // back to ReciboVM; the dialog's own sender is discarded.
            MainActivity.Main.Confirm("Eliminar Recibo", $"¿Confirma que desea eliminar el recibo '{item.Recibo.Referencia}'?", (sender, e) => EliminarOK(item, e));
        }

        /// <summary>
        /// Deletes through the view model, then rebinds the adapter and rebuilds the label. An
        /// ApplicationException shows as a warning with its message, and any other exception as an
        /// unknown error; in both cases the list is not rebound.
        /// </summary>
        private void EliminarOK(object sender, DialogClickEventArgs e)
        {
            try
            {
                vm.Eliminar((ReciboVM)sender);
                adapter.SetLista(vm);
                // Label example: 3 receipts totalling 1234.5 give "3 Recibos (1,234.50)". The
                // total always uses invariant grouping and two decimals, while the count uses the
                // current culture.
                txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Recibos ({vm.Lista.Sum(x => x.Recibo.TotalRecibo).ToString("N2", CultureInfo.InvariantCulture)})";
                MainActivity.Main.Alert("Aviso", "El recibo ha sido eliminado.");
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

        public void Anular(int pos)
        {
        }


        public bool PuedeAnularse(int pos)
        {
            return false;
        }

        /// <summary>
        /// Checks the state, then loads details and runs ValidarEnvio before asking for
        /// confirmation, so a receipt that fails validation never reaches the send dialog. A
        /// BusinessException shows as a notice and any other error as Error.
        /// </summary>
        public void Enviar(int pos)
        {
            reciboAEnviar = adapter[pos];

            if (!PuedeEnviarse(pos))
            {
                MainActivity.Main.Alert("Alerta", $"No puede enviarse un recibo en estado '{reciboAEnviar.CodEstado}'.");
                return;
            }

            try
            {
                reciboAEnviar.CargarDetalles();
                reciboAEnviar.ValidarEnvio();
                MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea enviar el recibo al servidor de Selridor?", (sender, e) => EnviarReciboOK(sender, e));
            }
            catch (BusinessException ex)
            {
                MainActivity.Main.Alert("Aviso", ex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", ex.Message);
            }

        }

        /// <summary>
        /// Sends reciboAEnviar while a wait dialog is shown. The boolean from EnviarRecibo decides
        /// whether to print afterwards, and it stays false if sending throws.
        /// </summary>
        private async void EnviarReciboOK(object sender, DialogClickEventArgs e)
        {
            bool imprimir = false;

            WaitDialog pd = new WaitDialog(this.Activity, "Enviando Recibo", "Por favor espere...");
            pd.Show();

            try
            {

                imprimir = await reciboAEnviar.EnviarRecibo();
                pd.Hide();
                
                adapter.SetLista(vm);
                txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Recibos ({vm.Lista.Sum(x => x.Recibo.TotalRecibo).ToString("N2", CultureInfo.InvariantCulture)})";

                // The state after sending picks the message: PAGADO means the server accepted the
                // receipt and gave it a number, and any other state is reported as paid offline
                // and still pending.
                if(reciboAEnviar.Recibo.CodEstado == "PAGADO")
                    MainActivity.Main.Alert("Aviso", $"El recibo ha sido enviado al servidor, se le ha asignado el número {reciboAEnviar.Recibo.Numero}.");
                else
                    MainActivity.Main.Alert("Aviso", "El recibo ha sido pagado offline por falta de covertura o disponibilidad del servidor y quedó pendiente de enviarse.");
            }
            catch (BusinessException ex)
            {
                MainActivity.Main.Alert("Aviso", ex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", ex.Message);
            }
            finally
            {
                // Hides the wait dialog on every path, including the exception paths that never
                // reached the earlier Hide.
                if (pd.IsShowing) pd.Hide();
            }

            // Printing starts only after the send's wait dialog is closed, and it counts as a
            // first print (reimpresion false).
            if (imprimir)
            {
                ImprimirRecibo(false);                
            }
        }

        /// <summary>
        /// Runs the print on a thread-pool thread through Task.Run, so it prints whatever
        /// reciboAEnviar holds at that moment. A BusinessException shows as a warning, and other
        /// errors show behind the prefix "Error al imprimir.".
        /// </summary>
        private async void ImprimirRecibo(bool reimpresion)
        {
            WaitDialog pd = new WaitDialog(this.Activity, "Imprimiendo Recibo", "Por favor espere...");
            pd.Show();

            try
            {
                await Task.Run(() => reciboAEnviar.ImprimirRecibo(reimpresion));

                MainActivity.Main.Alert("Aviso", "El recibo ha sido enviado a la impresora.");
            }
            catch (BusinessException ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Advertencia", ex.Message);
            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", $"Error al imprimir.\r\n{ex.Message}");
            }
            finally
            {
                if (pd.IsShowing) pd.Hide();
            }
        }

        /// <summary>
        /// Reprint path: stores the row's receipt and, once confirmed, loads its details and prints
        /// with reimpresion set to true.
        /// </summary>
        public void Imprimir(int pos)
        {
            reciboAEnviar = adapter[pos];
            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea imprimir el recibo?", (sender, e) => ImprimirReciboOK(sender, e));
        }

        private void ImprimirReciboOK(object sender, DialogClickEventArgs e)
        {
            reciboAEnviar.CargarDetalles();
            ImprimirRecibo(true);
        }

        /// <summary>
        /// VerCxC and VerFicha both set the current receipt with details loaded through argument
        /// true, and both build a ClienteFichaVM from the receipt's client before navigating. They
        /// differ only in the target fragment.
        /// </summary>
        public async void VerCxC(int pos)
        {
            var lista = adapter[pos];

            Globals.ReciboActual = lista;
            Globals.ReciboActual.CargarDetalles(true);
            Globals.ClienteFichaActual = new ClienteFichaVM(lista.Cliente.Cliente);

            await MainActivity.Main.ShowFragment<ConsultaCxC>();
        }

        public async void VerFicha(int pos)
        {
            var lista = adapter[pos];

            Globals.ReciboActual = lista;
            Globals.ReciboActual.CargarDetalles(true);
            Globals.ClienteFichaActual = new ClienteFichaVM(lista.Cliente.Cliente);

            await MainActivity.Main.ShowFragment<FichaCliente>();
        }

        public bool PuedeEditarse(int pos)
        {
            return true; 
        }
        /// <summary>
        /// The state rules read vm.Lista at the given position. Deletable states are REGISTRADO,
        /// ANULADO and PAGADO.
        /// </summary>
        public bool PuedeBorrarse(int pos)
        {
            ReciboVM item = vm.Lista[pos];
            return (item.CodEstado == "REGISTRADO" || item.CodEstado == "ANULADO" || item.CodEstado == "PAGADO");
        }

        /// <summary>
        /// Sendable states are REGISTRADO and PAGADO_OFFLINE, so a receipt paid offline can be sent
        /// again.
        /// </summary>
        public bool PuedeEnviarse(int pos)
        {
            ReciboVM item = vm.Lista[pos];
            return (item.CodEstado == "REGISTRADO" || item.CodEstado == "PAGADO_OFFLINE");
        }

        /// <summary>
        /// Printable states are PAGADO and PAGADO_OFFLINE, meaning only receipts paid online or
        /// offline.
        /// </summary>
        public bool PuedeImprimirse(int pos)
        {
            ReciboVM item = vm.Lista[pos];
            return (item.CodEstado == "PAGADO" || item.CodEstado == "PAGADO_OFFLINE");
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_add, menu);
            _menu = menu;
        }


        /// <summary>
        /// Handles four menu ids; any other item returns false, meaning it was not consumed here.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_add:
                    AgregarNuevoRecibo();
                    return true;

                case Resource.Id.menu_refrescar:
                    RefrescarRecibos();
                    return true;

                case Resource.Id.menu_eliminar_completados:
                    EliminarFinalizados();
                    return true;

                case Resource.Id.menu_consulta_tasas:
                    ConsultarTasas();
                    return true; 
            }

            return false;
        }

        private async void ConsultarTasas()
        {
            await MainActivity.Main.ShowFragment<ConsultaTasas>();
        }

        /// <summary>
        /// Checks server availability first and alerts without showing the wait dialog if the
        /// server is unreachable. r is the count returned by the view model, reported as, for
        /// example, "Se han refrescado 12 recibos.".
        /// </summary>
        private async void RefrescarRecibos()
        {
            if (!(await App.Srv.IsServiceAvailable()))
            {
                MainActivity.Main.Alert("Alerta", "No hay conexión disponible con el servidor Selridor para realizar la operación. Favor inténtelo más tarde.");
                return;
            }

            WaitDialog pd = new WaitDialog(this.Activity, "Refrescando Recibos", "Por favor espere...");
            pd.Show();

            int r = 0;

            try
            {
                r = await vm.RefrescarRecibos();
                adapter.SetLista(vm);
                txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Recibos ({vm.Lista.Sum(x => x.Recibo.TotalRecibo).ToString("N2", CultureInfo.InvariantCulture)})";
                MainActivity.Main.Alert("Aviso", $"Se han refrescado {r:N0} recibos.");
            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", $"Error al refrescar recibos.\r\n{ex.Message}");
            }
            finally
            {
                if (pd.IsShowing) pd.Hide();
            }
        }

        private void EliminarFinalizados()
        {
            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea eliminar los recibos que ya fueron pagados o anulados?", (sender, e) => EliminarFinalizadosOK(sender, e));
        }

        /// <summary>
        /// Purges finished receipts through the view model. The list and label are rebuilt even
        /// when r is 0, and the early return on zero still runs the finally that hides the dialog.
        /// </summary>
        private async void EliminarFinalizadosOK(object sender, DialogClickEventArgs e)
        {
            WaitDialog pd = new WaitDialog(this.Activity, "Eliminando Recibos", "Por favor espere...");
            pd.Show();

            int r = 0;
            try
            { 
                r = await vm.EliminarFinalizados();
                adapter.SetLista(vm);
                txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Recibos ({vm.Lista.Sum(x => x.Recibo.TotalRecibo).ToString("N2", CultureInfo.InvariantCulture)})";

                if (r == 0)
                {
                    MainActivity.Main.Alert("Aviso", "No hay recibos pendientes de eliminar.");
                    return;
                }

                MainActivity.Main.Alert("Aviso", $"Se han eliminado {r:N0} recibos.");
            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", $"Error al eliminar recibos.\r\n{ex.Message}");
            }
            finally
            {
                if (pd.IsShowing) pd.Hide();
            }
        }


        /// <summary>
        /// Clears PedidoActual and sets an empty ReciboVM as the current receipt before opening
        /// ReciboEdicion.
        /// </summary>
        private async void AgregarNuevoRecibo()
        {
            Globals.PedidoActual = null;
            Globals.ReciboActual = new ReciboVM();
            await MainActivity.Main.ShowFragment<ReciboEdicion>();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Setting HasOptionsMenu makes OnCreateOptionsMenu get called. The method then builds a
        /// new view model, fills the label, hooks up the search box and binds the adapter to the
        /// list.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.fragment_recibos, null);
            vm = new ReciboListadoVM();

            txtCuentaRegistros = view.FindViewById<TextView>(Resource.Id.txtCuentaRegistros);
            txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Recibos ({vm.Lista.Sum(x => x.Recibo.TotalRecibo).ToString("N2", CultureInfo.InvariantCulture)})";

            txtBuscar = view.FindViewById<TextView>(Resource.Id.txtBuscar);
            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;

            adapter = new RecibosAdapter(inflater, vm, this);
            var listView = view.FindViewById<ListView>(Resource.Id.recibosListView);
            listView.Adapter = adapter;

            return view;
        }

        /// <summary>
        /// Each edit of the search box stores the text in vm.TextoBusqueda and rebinds the adapter,
        /// then recomputes the label from vm.Lista.
        /// </summary>
        private void TxtBuscar_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            vm.TextoBusqueda = txtBuscar.Text;
            adapter.SetLista(vm);
            txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Recibos ({vm.Lista.Sum(x => x.Recibo.TotalRecibo).ToString("N2", CultureInfo.InvariantCulture)})";
        }
    }
}
