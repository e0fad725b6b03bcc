/*
 * Lists the device's returns in a searchable grid and runs per-row actions keyed by list position:
 * edit, delete, send, print, cancel a pre-registration, and open the client's account or client
 * card. OnCreateView builds a fresh DevolucionListadoVM and binds it to a DevolucionAdapter that
 * receives this fragment. Every action that changes data calls adapter.SetLista(vm) and recomputes
 * the count-and-total label. Send, print and cancel work in two steps. The public method stores
 * the chosen row in devAEnviar and asks for confirmation, and the matching OK handler acts on
 * whatever row that field holds when the user answers. Navigation hands the row to the next
 * fragment through Globals.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using MobileDataModel.DTO;
using BraviRia.Activities;
using BraviRia.Adapters;
using BraviRia.Helpers;
using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.ViewModel;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BraviRia.Fragments
{
    public class Devoluciones : AndroidX.Fragment.App.Fragment, ISelridorFragment, IComandosPrincipal
    {
        /// <summary>
        /// The Puede... checks index vm.Lista directly while the actions index the adapter. Both
        /// rely on the adapter showing the same list in the same order, which is why the code calls
        /// SetLista(vm) after every change.
        /// </summary>
        private DevolucionListadoVM vm;
        IMenu _menu;
        private DevolucionAdapter adapter;
        private TextView txtBuscar;
        private TextView txtCuentaRegistros;
        /// <summary>
        /// The row chosen by Enviar, Imprimir or Anular. It is read later by EnviarDevolucionOK,
        /// ImprimirDevolucionOK, AnularOK and ImprimirDevolucion, so each of those acts on the most
        /// recently selected row.
        /// </summary>
        private DevolucionVM devAEnviar;



        public async Task<bool> Inicializar()
        {
            // Awaits a trivial task so the method can be async to satisfy ISelridorFragment; the
            // view model it builds here is replaced in OnCreateView.
            await Task.Run(() => Thread.Sleep(1));
            vm = new DevolucionListadoVM();
            return true;
        }

        public int TitleId => Resource.String.TitleMenuDevoluciones;

        public bool RequiereConfig => true;

        public bool RequiereSyncro => true;

        public bool RequiereAutenticacion => true;

        public bool OnBackPressed()
        {
            return true;
        }

        /// <summary>
        /// Publishes the row as the current return and loads its detail lines before switching to
        /// the editor, so DevolucionEdicion finds it in Globals.DevolucionActual.
        /// </summary>
        public async void Editar(int position)
        {
            Globals.DevolucionActual = adapter[position];
            Globals.DevolucionActual.CargarDetalles();
            await MainActivity.Main.ShowFragment<DevolucionEdicion>();
        }

        /// <summary>
        /// Offline and pre-registered returns are refused with an alert that names the state. Any
        /// other row goes through a confirmation dialog before EliminarOK runs.
        /// </summary>
        public void Eliminar(int pos)
        {
            var d = adapter[pos];

            if (!PuedeBorrarse(pos))
            {
                MainActivity.Main.Alert("Alerta", string.Format("No puede borrar una devolución en estado '{0}'.", d.Devolucion.CodEstado));
                return;
            }

            // The lambda passes the captured row d as the sender argument, and EliminarOK casts it
            // back to DevolucionVM.
            MainActivity.Main.Confirm("Eliminar Devolución", string.Format("¿Confirma que desea eliminar la devolución '{0}'?", d.Devolucion.Referencia), (sender, e) => { EliminarOK(d, e); });
        }

        /// <summary>
        /// The list and label are refreshed only after vm.Eliminar succeeds. An
        /// ApplicationException is shown as a warning with its own message, and anything else as an
        /// unknown error.
        /// </summary>
        private void EliminarOK(object sender, DialogClickEventArgs e)
        {
            try
            {
                vm.Eliminar((DevolucionVM)sender);

                adapter.SetLista(vm);
                // Example: three returns totalling 1234.5 give "3 Devoluciones (1,234.50)". The
                // invariant culture fixes the total's separators regardless of device locale,
                // while the count uses the current culture.
                txtCuentaRegistros.Text = string.Format("{0:N0} Devoluciones ({1})", vm.Lista.Count, vm.Lista.Sum(x => x.Total).ToString("N2", CultureInfo.InvariantCulture));

                MainActivity.Main.Alert("Aviso", "La devolución ha sido eliminada.");
            }
            catch (ApplicationException aex)
            {
                MainActivity.Main.Alert("Advertencia", aex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error Desconocido", ex.Message);
            }
        }

        /// <summary>
        /// A row already in state ENVIADA is refused. Otherwise a wait dialog stays up while
        /// details are loaded and the send is validated. A false result from ValidarEnvio ends the
        /// method silently, and finally still closes the dialog.
        /// </summary>
        public async void Enviar(int pos)
        {
            devAEnviar = adapter[pos];

            if (!PuedeEnviarse(pos))
            {
                MainActivity.Main.Alert("Alerta", string.Format("No puede enviarse una devolución en estado '{0}'.", devAEnviar.Devolucion.CodEstado));
                return;
            }

            WaitDialog pd = new WaitDialog(Activity, "Comprobando Envío", "Por favor espere...");
            pd.Show();

            try
            {
                devAEnviar.CargarDetalles();

                if (!await devAEnviar.ValidarEnvio())
                    return;

                string msg = "¿Confirma que desea enviar la devolución al servidor de Selridor?";

                // The confirmation text starts as the plain question and is replaced if the return
                // would be left pending for lack of coverage. Later, online observations overwrite
                // either text.
                if (await devAEnviar.CheckQuedaraPendienteEnvio())
                {
                    msg = "La devolución no será enviada por falta de cobertura\r\nEl comprobante será impreso y quedará pendiente de enviarse.\r\n\r\n¿Desea continuar?";
                }

                if (await devAEnviar.PuedeEmitirseOnline())
                {
                    var INFO = await DevolucionesBL.GetObservacionesDevol(devAEnviar);
                    if (!string.IsNullOrEmpty(INFO))
                    {
                        // Server text marks line breaks with ".LF.", so "A.LF.B" becomes "A", a
                        // new line, "B", followed by the question.
                        msg = INFO.Replace(".LF.", "\r\n") + "\r\n ¿Confirma que desea enviar la devolución al servidor de Selridor?";
                    }
                }

                // Closed before the confirmation appears, so finally finds IsShowing false and
                // does not hide it a second time.
                pd.Hide();

                MainActivity.Main.Confirm("Confirmación", msg, (sender, e) =>
                {
                    EnviarDevolucionOK(sender, e);
                });
            }
            catch (BusinessException bex)
            {
                MainActivity.Main.Alert("Aviso", bex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", ex.Message);
            }
            finally
            {
                if (pd.IsShowing)
                    pd.Hide();
            }
        }


        /// <summary>
        /// Sends the stored row and refreshes the list. The boolean from EnviarDevolucion decides
        /// whether to print afterwards. Printing runs after finally, so an exception leaves
        /// imprimir false and nothing is printed. The false argument marks a first print, not a
        /// reprint.
        /// </summary>
        private async void EnviarDevolucionOK(object sender, DialogClickEventArgs e)
        {
            bool imprimir = false;
            var d = devAEnviar.Devolucion;

            WaitDialog pd = new WaitDialog(Activity, "Enviando Devolución", "Por favor espere...");
            pd.Show();
            try
            {
                imprimir = await devAEnviar.EnviarDevolucion();

                pd.Hide();
                adapter.SetLista(vm);
                txtCuentaRegistros.Text = string.Format("{0:N0} Devoluciones ({1})", vm.Lista.Count, vm.Lista.Sum(x => x.Total).ToString("N2", CultureInfo.InvariantCulture));

                // Only the ENVIADA outcome gets a message with the assigned central number. Any
                // other resulting state shows nothing here.
                if (devAEnviar.Devolucion.CodEstado == "ENVIADA")
                {
                    MainActivity.Main.Alert("Aviso", string.Format("La devolución ha sido enviada al servidor, se le ha asignado el número {0}.", devAEnviar.Devolucion.NumeroCentral));
                }
            }
            catch (BusinessException bex)
            {
                MainActivity.Main.Alert("Aviso", bex.Message);
            }
            catch (Exception ex)
            {
                MainActivity.Main.Alert("Error", ex.Message);
            }
            finally
            {
                if (pd.IsShowing)
                    pd.Hide();
            }

            if (imprimir)
            {
                ImprimirDevolucion(false);
            }
        }

        /// <summary>
        /// Print from the list is confirmed first. ImprimirDevolucionOK then loads details and
        /// prints with reimpresion set to true.
        /// </summary>
        public void Imprimir(int pos)
        {
            devAEnviar = adapter[pos];

            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea imprimir la devolución?", (object sender, DialogClickEventArgs e) =>
            {
                ImprimirDevolucionOK(sender, e);
            });
        }


        private void ImprimirDevolucionOK(object sender, DialogClickEventArgs e)
        {
            devAEnviar.CargarDetalles();

            ImprimirDevolucion(true);
        }


        /// <summary>
        /// Example: a row in state ENVIADA prints, and so does an offline row in any state. An
        /// online row that has not been sent does not.
        /// </summary>
        public bool PuedeImprimirse(int pos)
        {
            var e = vm.Lista[pos].Devolucion;

            return e.CodEstado == "ENVIADA" || e.OffLine;
        }


        /// <summary>
        /// devAEnviar.Imprimir runs on a thread-pool thread via Task.Run, so the wait dialog stays
        /// responsive. Exceptions thrown there surface at the await and are shown as alerts.
        /// </summary>
        private async void ImprimirDevolucion(bool reimpresion)
        {
            WaitDialog pd = new WaitDialog(Activity, "Imprimiendo Devolución", "Por favor espere...");
            pd.Show();
            try
            {
                await Task.Run(() => {
                    devAEnviar.Imprimir(reimpresion);
                });
                MainActivity.Main.Alert("Aviso", "La devolución ha sido enviada a la impresora.");
            }
            catch (BusinessException bex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Advertencia", bex.Message);
            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", "Error al imprimir.\r\n" + ex.Message);
            }
            finally
            {
                if (pd.IsShowing)
                    pd.Hide();
            }
        }

        /// <summary>
        /// Publishes the row and its loaded details, then builds a client-card view model from the
        /// row's client before opening the accounts-receivable screen.
        /// </summary>
        public async void VerCxC(int pos)
        {
            var e = adapter[pos];

            Globals.DevolucionActual = e;
            Globals.DevolucionActual.CargarDetalles(true);

            Globals.ClienteFichaActual = new ClienteFichaVM(e.Cliente.Cliente);

            await MainActivity.Main.ShowFragment<ConsultaCxC>();
        }

        /// <summary>
        /// Same preparation as VerCxC, but opens the client card instead.
        /// </summary>
        public async void VerFicha(int pos)
        {
            var e = adapter[pos];

            Globals.DevolucionActual = e;
            Globals.DevolucionActual.CargarDetalles(true);

            Globals.ClienteFichaActual = new ClienteFichaVM(e.Cliente.Cliente);

            await MainActivity.Main.ShowFragment<FichaCliente>();
        }

        public void Anular(int pos)
        {
            devAEnviar = adapter[pos];

            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea anular el prerregistro?", (object sender, DialogClickEventArgs e) =>
            {
                AnularOK(sender, e);
            });

        }

        /// <summary>
        /// Loads details before asking the view model to cancel the pre-registration. The success
        /// alert is shown before the list and label are refreshed. A BusinessException is shown
        /// with its own message.
        /// </summary>
        private async void AnularOK(object sender, DialogClickEventArgs e)
        {
            WaitDialog pd = new WaitDialog(Activity, "Anulando prerregistro", "Por favor espere...");
            pd.Show();

            try
            {
                devAEnviar.CargarDetalles();

                await vm.AnularPrerregistro(devAEnviar);

                MainActivity.Main.Alert("Aviso", "El prerregistro ha sido anulado en el servidor de Selridor.");

                adapter.SetLista(vm);
                txtCuentaRegistros.Text = string.Format("{0:N0} Devoluciones ({1})", vm.Lista.Count, vm.Lista.Sum(x => x.Total).ToString("N2", CultureInfo.InvariantCulture));
            }
            catch (BusinessException bex)
            {
                MainActivity.Main.Alert("Aviso", bex.Message);
            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", "Error al imprimir.\r\n" + ex.Message);
            }
            finally
            {
                if (pd.IsShowing)
                    pd.Hide();
            }
        }


        /// <summary>
        /// Every row can be edited.
        /// </summary>
        public bool PuedeEditarse(int pos)
        {
            return true;
        }

        /// <summary>
        /// Example: an online row in state ENVIADA can be deleted. A PREREGISTRADA row or any
        /// offline row cannot.
        /// </summary>
        public bool PuedeBorrarse(int pos)
        {
            var e = vm.Lista[pos].Devolucion;

            return !e.OffLine && e.CodEstado != "PREREGISTRADA";
        }


        /// <summary>
        /// Only a PREREGISTRADA row with NumeroCentral above zero qualifies. A pre-registered row
        /// whose number is 0 cannot be cancelled.
        /// </summary>
        public bool PuedeAnularse(int pos)
        {
            var e = vm.Lista[pos].Devolucion;

            return e.CodEstado == "PREREGISTRADA" && e.NumeroCentral > 0;
        }

        /// <summary>
        /// Any row not yet ENVIADA qualifies, including pre-registered and offline ones.
        /// </summary>
        public bool PuedeEnviarse(int pos)
        {
            var e = vm.Lista[pos].Devolucion;

            return e.CodEstado != "ENVIADA";
        }




        /// <summary>
        /// Called because OnCreateView sets HasOptionsMenu to true.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {            
            inflater.Inflate(Resource.Menu.devoluciones_menu, menu);
            _menu = menu;
        }


        /// <summary>
        /// Returns true for the four handled menu ids. Any other id returns false so other handlers
        /// can process it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.mnuDevolucionNueva:
                    AgregarNuevaDevolucion(false);
                    return true;

                case Resource.Id.mnuDevolucionNuevaDevVencido:
                    // The two new-return entries differ only in the deVencido flag passed to the
                    // DevolucionVM constructor.
                    AgregarNuevaDevolucion(true);
                    return true;

                case Resource.Id.mnuDevolucionBorrarFinalizados:
                    EliminarFinalizados();
                    return true;

                case Resource.Id.mnuDevolucionTasas:
                    ConsultarTasas();
                    return true;
                   
                default:
                    return false;
            }
        }


        private async void ConsultarTasas()
        {
            await MainActivity.Main.ShowFragment<ConsultaTasas>();

        }

        private void EliminarFinalizados()
        {
            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea eliminar las devoluciones que ya fueron enviadas?", (sender, e) => { EliminarFinalizadosOK(sender, e); });
        }
        /// <summary>
        /// res is the number of sent returns the view model removed, and 0 produces the
        /// nothing-to-delete message. Every exception is shown with the same error prefix.
        /// </summary>
        private async void EliminarFinalizadosOK(object sender, DialogClickEventArgs e)
        {
            WaitDialog pd = new WaitDialog(Activity, "Eliminando Devoluciones", "Por favor espere...");
            pd.Show();

            int res = 0;

            try
            {
                res = await vm.EliminarEnviadas();

                adapter.SetLista(vm);
                txtCuentaRegistros.Text = string.Format("{0:N0} Devoluciones ({1})", vm.Lista.Count, vm.Lista.Sum(x => x.Total).ToString("N2", CultureInfo.InvariantCulture));

                if (res == 0)
                    MainActivity.Main.Alert("Aviso", "No hay devoluciones pendientes de eliminar.");
                else
                    MainActivity.Main.Alert("Aviso", string.Format("Se han eliminado {0:N0} devoluciones.", res));

            }
            catch (Exception ex)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", "Error al eliminar devoluciones.\r\n" + ex.Message);
            }
            finally
            {
                if (pd.IsShowing)
                    pd.Hide();
            }
        }

        /// <summary>
        /// Replaces the current return with a new empty one before opening the editor, so the
        /// editor does not reuse the previous selection.
        /// </summary>
        private async void AgregarNuevaDevolucion(bool deVencido)
        {
            Globals.DevolucionActual = null;
            Globals.DevolucionActual = new DevolucionVM(deVencido);

            await MainActivity.Main.ShowFragment<DevolucionEdicion>();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);            
        }

        /// <summary>
        /// Builds a new DevolucionListadoVM each time the view is created, replacing the one from
        /// Inicializar. The adapter, label and search box are all bound to this instance.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            HasOptionsMenu = true;

            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.devoluciones_grid_view, null);

            vm = new DevolucionListadoVM();

            txtCuentaRegistros = view.FindViewById<TextView>(Resource.Id.lblCuentaDevs);
            txtCuentaRegistros.Text = string.Format("{0:N0} Devoluciones ({1})", vm.Lista.Count, vm.Lista.Sum(x => x.Total).ToString("N2", CultureInfo.InvariantCulture));

            txtBuscar = view.FindViewById<TextView>(Resource.Id.txtBuscar);
            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;

            adapter = new DevolucionAdapter(inflater, vm, this);

            ListView listView = view.FindViewById<ListView>(Resource.Id.listDevoluciones);
            listView.Adapter = adapter;

            return view;
        }

        /// <summary>
        /// Sets the search text on the view model, then rebuilds the adapter and label from
        /// vm.Lista. The count and total therefore describe whatever the view model lists after the
        /// search is applied.
        /// </summary>
        private void TxtBuscar_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            vm.TextoBusqueda = txtBuscar.Text;
            adapter.SetLista(vm);
            txtCuentaRegistros.Text = string.Format("{0:N0} Devoluciones ({1})", vm.Lista.Count, vm.Lista.Sum(x => x.Total).ToString("N2", CultureInfo.InvariantCulture));
        }
    }
}
