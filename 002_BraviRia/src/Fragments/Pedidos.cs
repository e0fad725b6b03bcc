/*
 * Shows the order list held by the shared listing view model and runs each order action from the
 * options menu, a long-press popup and the public row methods. Inicializar must finish before the
 * view is built, because it loads vm and OnCreateView reads vm right away. Row actions share the
 * currentPosition field: the popup or a public method sets it, and the confirm handlers and Hacer*
 * methods read it later. Server actions check service availability first. If the user is already
 * authenticated they run at once; otherwise a LoginDialog tagged "login_dialog" runs them when
 * login is done, and the handler then removes that dialog.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System;
using Android.Content;
using System.Linq;
using DorraNex.ViewModel;
using DorraNex.BL;
using DorraNex.Service;
using BraviRia.Helpers;
using DorraNex;
using BraviRia.Activities;
using BraviRia.Adapters;
using System.Threading.Tasks;
using Android.Text;

namespace BraviRia.Fragments
{
    public class Pedidos : Fragment, ISelridorFragment, IComandosPedidoListener
    {
        /// <summary>
        /// Shared listing view model taken from Globals; it supplies Lista and TextoBusqueda, and
        /// it stays null until Inicializar has run.
        /// </summary>
        private PedidoListadoVM vm;

        /// <summary>
        /// Assigns vm on a thread-pool task and always reports true; the caller's await resumes
        /// only after the assignment is done.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() =>
            {
                vm = Globals.ListadoPedidos;
            });
            return true;
        }

        public int TitleId => Resource.String.menu_pedidos;

        /// <summary>
        /// Authentication is not demanded here; the server actions below show their own login
        /// dialog when AutenticacionBL.EstaAutenticado is false.
        /// </summary>
        public bool RequiereConfig => true;
        public bool RequiereSyncro => true;
        public bool RequiereAutenticacion => false;

        public bool OnBackPressed()
        {
            return true;
        }

        /// <summary>
        /// The inflated menu is also kept in _menu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.pedidos_menu, menu);
            _menu = menu;
        }

        /// <summary>
        /// Handles only the four ids of pedidos_menu; any other item returns false, so it is not
        /// marked as handled here.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.refrescarPedidos:
                    RefrescarPedidos();
                    return true;
                case Resource.Id.eliminarTodos:
                    EliminarTodos();
                    return true;
                case Resource.Id.miVentas:
                    MisVentas();
                    return true;
                case Resource.Id.agregarPedido:
                    AgregarNuevoPedido();
                    return true;
                default:
                    return false;
            }
        }

        private async void MisVentas()
        {
            await MainActivity.Main.ShowFragment<ConsultaVentas>();
        }

        /// <summary>
        /// Counts orders in the four final states (FACTURADO, ANULADO, ANULADOFACT, RECHAZADO).
        /// With none it shows an alert and no dialog. Otherwise it asks first, with EliminarTodosOK
        /// as the confirm handler and no cancel handler.
        /// </summary>
        private void EliminarTodos()
        {
            var hayFinalizados = vm.Lista.Where(x =>
                   x.Pedido.CodEstado == "FACTURADO" ||
                   x.Pedido.CodEstado == "ANULADO" ||
                   x.Pedido.CodEstado == "ANULADOFACT" ||
                   x.Pedido.CodEstado == "RECHAZADO"
            ).ToList().Count;

            if (hayFinalizados == 0)
            {
                MainActivity.Main.Alert("Alerta", "No hay pedidos finalizados que puedan ser eliminados.");
                return;
            }

            MainActivity.Main.Confirm("Confirmación", "¿Confirma eliminar todos los pedidos finalizados?",
                EliminarTodosOK, null);
        }

        /// <summary>
        /// Filters the same four states again when the user confirms, so it deletes whatever
        /// matches at that moment, not the set counted before.
        /// </summary>
        private void EliminarTodosOK(object sender, DialogClickEventArgs e)
        {
            // The matches are copied to a list first, so the deletions below do not run while a
            // query over the same list is still being enumerated.
            var eliminados = vm.Lista.Where(x =>
                    x.Pedido.CodEstado == "FACTURADO" ||
                    x.Pedido.CodEstado == "ANULADO" ||
                    x.Pedido.CodEstado == "ANULADOFACT" ||
                    x.Pedido.CodEstado == "RECHAZADO"
            ).ToList();

            foreach (var ent in eliminados)
            {
                vm.EliminarPedido(ent);
            }

            // The adapter is rebuilt once, after every deletion is done.
            adapter.SetLista(vm);

            MainActivity.Main.Alert("Aviso", "Los pedidos finalizados han sido eliminados del dispositivo.");
        }

        /// <summary>
        /// Checks run in this order: server reachable, then at least one PORVALIDAR or APROBADO
        /// order, then authentication. Example: with one FACTURADO and two APROBADO orders, two are
        /// refreshable and the flow goes on to the login check.
        /// </summary>
        private async void RefrescarPedidos()
        {
            if (!(await App.Srv.IsServiceAvailable()))
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }

            var pedidosRefrescables = vm.Lista.Where(x =>
                    x.Pedido.CodEstado == "PORVALIDAR" ||
                    x.Pedido.CodEstado == "APROBADO"
            ).ToList();

            if (pedidosRefrescables.Count == 0)
            {
                MainActivity.Main.Alert("Alerta", "No hay pedidos pendientes de refrescarse.");
                return;
            }

            if (AutenticacionBL.EstaAutenticado)
            {
                HacerRefrescarPedidos(true, null, null);
            }
            else
            {
                // Without a session, HacerRefrescarPedidos is subscribed to the dialog's done
                // event, so the refresh starts only after login finishes.
                var mya = (MainActivity)MainActivity.Main;
                var ft = mya.SupportFragmentManager.BeginTransaction();
                var diagLogin = new LoginDialog()
                {
                    MustBeAdmin = false
                };
                diagLogin.LoginDoneHandler += HacerRefrescarPedidos;
                diagLogin.Show(ft, "login_dialog");
            }
        }

        /// <summary>
        /// Removes the login dialog if it is still attached. It then recomputes the refreshable
        /// orders, because the login callback's signature cannot carry the list built in
        /// RefrescarPedidos.
        /// </summary>
        private async void HacerRefrescarPedidos(bool ok, string userName, string pwd)
        {
            var prev = Activity.SupportFragmentManager.FindFragmentByTag("login_dialog");
            if (prev != null)
            {
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }

            var pedidosRefrescables = vm.Lista.Where(x =>
                    x.Pedido.CodEstado == "PORVALIDAR" ||
                    x.Pedido.CodEstado == "APROBADO"
            ).ToList();

            // The finally block hides this dialog on success and on failure, including the early
            // return in the catch.
            WaitDialog pd = new WaitDialog(Activity, "Refrescando Pedidos", "Por favor espere...");
            pd.Show();
            try
            {
                // Orders are refreshed one at a time, in list order. A thrown exception stops the
                // loop, shows its message and skips the list reload and the alert.
                foreach (var pedido in pedidosRefrescables)
                {
                    await vm.RefrescarPedido(pedido);
                }
            }
            catch (Exception ea)
            {
                MainActivity.Main.Alert("Error", ea.Message);
                return;
            }
            finally
            {
                pd.Hide();
            }

            // Reached only when every order refreshed without throwing.
            adapter.SetLista(vm);

            // N0 prints the count with no decimals and the culture's group separator; for example
            // 2 refreshed orders gives "2 pedidos han sido refrescados.".
            MainActivity.Main.Alert("Aviso", $"{pedidosRefrescables.Count:N0} pedidos han sido refrescados.");
        }

        /// <summary>
        /// Clears the current receipt and starts an empty PedidoVM in Globals before the edit
        /// fragment is shown.
        /// </summary>
        private async void AgregarNuevoPedido()
        {
            Globals.ReciboActual = null;
            Globals.PedidoActual = new PedidoVM();
            await MainActivity.Main.ShowFragment<PedidosEdicion>();
        }

        /// <summary>
        /// Like AgregarNuevoPedido, but it leaves Globals.ReciboActual as it is.
        /// </summary>
        private async void DiagLogin_LoginDoneHandler(bool ok, string userName, string pwd)
        {
            Globals.PedidoActual = new PedidoVM();
            await MainActivity.Main.ShowFragment<PedidosEdicion>();
        }

        /// <summary>
        /// These three views are set in OnCreateView; txtCuentaRegistros and adapter are reused by
        /// the search and by every reload.
        /// </summary>
        private TextView txtCuentaRegistros;
        private TextView txtBuscar;
        private PedidosAdapter adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// HasOptionsMenu is set so OnCreateOptionsMenu gets called for this fragment.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            var fragmentView = inflater.Inflate(Resource.Layout.pedidos, null);

            txtCuentaRegistros = fragmentView.FindViewById<TextView>(Resource.Id.txtCuentaRegistros);
            // Header shows the count and the sum of Total. Example: 3 orders totalling 1500.5
            // reads "3 Pedidos (1,500.50)" under an en-US culture.
            txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Pedidos ({vm.Lista.Sum(x => x.Total):N2})";

            txtBuscar = fragmentView.FindViewById<TextView>(Resource.Id.txtBuscar);
            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;

            // The adapter is built over the same vm; later changes reach the list only through
            // adapter.SetLista(vm).
            adapter = new PedidosAdapter(inflater, vm, this);
            fragmentView.FindViewById<ListView>(Resource.Id.listViewPedidos).Adapter = adapter;

            return fragmentView;
        }

        private void FabAgregar_Click(object sender, EventArgs e)
        {
            AgregarNuevoPedido();
        }

        /// <summary>
        /// Adapter index of the order being acted on; the popup and the public methods set it, and
        /// the handlers that run after confirmation or login read it.
        /// </summary>
        private int currentPosition;

        /// <summary>
        /// Stores the pressed position, then shows or hides popup items by state. Example: an
        /// APROBADO order shows refresh and annul and hides delete. A FACTURADO order shows delete
        /// and hides refresh and annul. Send depends on PuedeSerEnviado; edit and customer-file
        /// items are not toggled.
        /// </summary>
        private void ListViewPedidos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            currentPosition = e.Position;
            var ctx = new PopupMenu(Activity, e.View);
            ctx.Inflate(Resource.Menu.pedido_longclick);

            var p = adapter[currentPosition];

            ctx.Menu.FindItem(Resource.Id.refrescarPedidos).SetVisible(p.Pedido.CodEstado == "PORVALIDAR" || p.Pedido.CodEstado == "APROBADO");
            ctx.Menu.FindItem(Resource.Id.puedeEnviarse).SetVisible(p.PuedeSerEnviado());
            ctx.Menu.FindItem(Resource.Id.puedeBorrarse).SetVisible(!(p.Pedido.CodEstado == "PORVALIDAR" || p.Pedido.CodEstado == "APROBADO"));
            ctx.Menu.FindItem(Resource.Id.opcAnulaPedido).SetVisible(p.Pedido.CodEstado == "APROBADO");

            ctx.MenuItemClick += MenuCtx_MenuItemClick;

            ctx.Show();
        }

        /// <summary>
        /// Popup actions pass -1, so the called methods keep the currentPosition stored by the long
        /// click; edit receives that position directly.
        /// </summary>
        private void MenuCtx_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.puedeEditarse:
                    EditarPedido(currentPosition);
                    break;
                case Resource.Id.puedeEnviarse:
                    EnviarPedido(-1);
                    break;
                case Resource.Id.puedeBorrarse:
                    EliminarPedido(-1);
                    break;
                case Resource.Id.puedeVerFicha:
                    VerFichaCliente(-1);
                    break;
                case Resource.Id.refrescarPedidos:
                    RefrescarPedidoActual();
                    break;
                case Resource.Id.opcAnulaPedido:
                    AnularPedido(-1);
                    break;
            }
        }

        /// <summary>
        /// A pos of -1 keeps currentPosition. Only APROBADO orders can be annulled; any other state
        /// gets an alert and no dialog.
        /// </summary>
        public void AnularPedido(int pos)
        {
            if (pos != -1)
            {
                currentPosition = pos;
            }
            var pedido = adapter[currentPosition];

            if (pedido.Pedido.CodEstado != "APROBADO")
            {
                MainActivity.Main.Alert("Alerta", "Sólo se pueden anular pedidos en estado de APROBADO.");
                return;
            }

            MainActivity.Main.Confirm("Anular Pedido", $"¿Confirma que desea anular el pedido '{pedido.Numero}'?",
                (s, e) => AnularPedidoOK(pedido, e), null);
        }

        /// <summary>
        /// The order is read again from adapter[currentPosition], not from sender. A thrown error
        /// shows its message and returns before the list reload, and the finally block still hides
        /// the wait dialog.
        /// </summary>
        private async void AnularPedidoOK(object sender, DialogClickEventArgs e)
        {
            WaitDialog pd = new WaitDialog(Activity, "Anulando Pedido", "Por favor espere...");
            pd.Show();

            try
            {
                var pedido = adapter[currentPosition];
                await vm.AnularPedido(pedido);
            }
            catch (Exception ea)
            {
                MainActivity.Main.Alert("Error", ea.Message);
                return;
            }
            finally
            {
                pd.Hide();
            }

            adapter.SetLista(vm);
            MainActivity.Main.Alert("Aviso", "El pedido ha sido anulado");
        }

        /// <summary>
        /// Returns silently when the order is not PORVALIDAR or APROBADO, which are the same states
        /// for which the popup shows this item.
        /// </summary>
        private async void RefrescarPedidoActual()
        {
            if (!(await App.Srv.IsServiceAvailable()))
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }

            var pedidoActual = adapter[currentPosition];
            if (pedidoActual.Pedido.CodEstado != "PORVALIDAR" && pedidoActual.Pedido.CodEstado != "APROBADO")
            {
                return;
            }

            if (AutenticacionBL.EstaAutenticado)
            {
                HacerRefrescarPedidoActual(true, null, null);
            }
            else
            {
                var mya = (MainActivity)MainActivity.Main;
                var ft = mya.SupportFragmentManager.BeginTransaction();
                var diagLogin = new LoginDialog()
                {
                    MustBeAdmin = false
                };
                diagLogin.LoginDoneHandler += HacerRefrescarPedidoActual;
                diagLogin.Show(ft, "login_dialog");
            }
        }

        /// <summary>
        /// Removes the login dialog if present. The finally block hides the wait dialog whether the
        /// refresh finishes or throws; the reload and the notice run only after a completed
        /// refresh.
        /// </summary>
        private async void HacerRefrescarPedidoActual(bool ok, string userName, string pwd)
        {
            var prev = Activity.SupportFragmentManager.FindFragmentByTag("login_dialog");
            if (prev != null)
            {
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }
            WaitDialog pd = new WaitDialog(Activity, "Refrescando Pedido", "Por favor espere...");
            pd.Show();
            try
            {
                var pedido = adapter[currentPosition];
                await vm.RefrescarPedido(pedido);
            }
            finally
            {
                pd.Hide();
            }

            adapter.SetLista(vm);

            MainActivity.Main.Alert("Aviso", "El pedido ha sido refrescado");
        }

        /// <summary>
        /// The service check runs before pos is applied, so when the server is unreachable
        /// currentPosition is left unchanged. An order that cannot be sent returns with no message.
        /// </summary>
        public async void EnviarPedido(int pos)
        {
            if (!(await App.Srv.IsServiceAvailable()))
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }

            if (pos != -1)
            {
                currentPosition = pos;
            }

            var pedido = adapter[currentPosition];
            if (!pedido.PuedeSerEnviado())
            {
                return;
            }

            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea enviar el pedido al servidor de Selridor?",
                EnviarPedidoOK, null);
        }

        /// <summary>
        /// Runs after the user confirms; from here the send follows the same login-or-direct path
        /// as the refresh actions.
        /// </summary>
        private void EnviarPedidoOK(object sender, DialogClickEventArgs e)
        {
            if (AutenticacionBL.EstaAutenticado)
            {
                HacerEnviarPedido(true, null, null);
            }
            else
            {
                var mya = (MainActivity)MainActivity.Main;
                var ft = mya.SupportFragmentManager.BeginTransaction();
                var diagLogin = new LoginDialog()
                {
                    MustBeAdmin = false
                };
                diagLogin.LoginDoneHandler += HacerEnviarPedido;
                diagLogin.Show(ft, "login_dialog");
            }
        }

        /// <summary>
        /// Loads the order details before sending. A result with Ok false shows "Error" for an
        /// unexpected error and "Alerta" otherwise. A BusinessException shows "Alerta" and any
        /// other exception "Error". Every failure path returns before res is used.
        /// </summary>
        private async void HacerEnviarPedido(bool ok, string userName, string pwd)
        {
            var prev = Activity.SupportFragmentManager.FindFragmentByTag("login_dialog");
            if (prev != null)
            {
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }
            var pedido = adapter[currentPosition];
            pedido.CargarDetalles();
            WaitDialog pd = new WaitDialog(Activity, "Enviando Pedido", "Por favor espere...");
            pd.Show();
            GenericListCallResult<MobileDataModel.DTO.PedidoDTO> res;
            try
            {
                res = await VentasBL.EnviarPedido(pedido);
                if (!res.Ok)
                {
                    if (res.IsUnexpectedError)
                    {
                        MainActivity.Main.Alert("Error", res.Message);
                        return;
                    }
                    else
                    {
                        MainActivity.Main.Alert("Alerta", res.Message);
                        return;
                    }
                }
            }
            catch (BusinessException ea)
            {
                MainActivity.Main.Alert("Alerta", ea.Message);
                return;
            }
            catch (Exception ea)
            {
                MainActivity.Main.Alert("Error", ea.Message);
                return;
            }
            finally
            {
                pd.Hide();
            }

            // Copies id, central number, state and cause from the first returned DTO into the
            // local order, then persists it with SalvarCambios; this needs res.Lista to hold at
            // least one item.
            var d = res.Lista[0];
            pedido.Pedido.Id = d.Id;
            pedido.Pedido.NumeroCentral = d.NumeroCentral;
            pedido.Pedido.CodEstado = d.CodEstado;
            pedido.Pedido.DescEstado = d.DescEstado;
            pedido.Pedido.CodCausaEstado = d.CodCausaEstado;
            pedido.Pedido.DescCausaEstado = d.DescCausaEstado;
            pedido.SalvarCambios();

            adapter.SetLista(vm);

            // A FACTURADO result gets a fixed sentence; any other state lists state and cause on
            // separate lines.
            string m = "";
            if (d.CodEstado == "FACTURADO")
            {
                m = "El pedido ha sido facturado.";
            }
            else
            {
                m = $"Estado: {d.DescEstado}\r\nCausa: {d.DescCausaEstado}";
            }

            // The order is passed as sender, so ImprimirComprobante can cast it back to PedidoVM.
            MainActivity.Main.Confirm("Pedido Enviado", $"{m}\r\n\r\n¿Desea imprimir el comprobante del pedido?",
                (s, e) => ImprimirComprobante(pedido, e), null);
        }

        /// <summary>
        /// Loads details only when none are loaded yet. Printing runs on a thread-pool task, and
        /// the alert runs after that task completes. A BusinessException is shown as a warning and
        /// any other exception as an unknown error.
        /// </summary>
        private async void ImprimirComprobante(object sender, DialogClickEventArgs e)
        {
            try
            {
                var ped = (PedidoVM)sender;
                if (ped.Detalles.Count == 0)
                {
                    ped.CargarDetalles();
                }

                await Task.Run(() =>
                {
                    ped.ImprimirPedido();
                });

                MainActivity.Main.Alert("Aviso", $"El pedido ha sido enviado a la impresora.");

            }
            catch (BusinessException ea)
            {
                MainActivity.Main.Alert("Advertencia", ea.Message);
            }
            catch (Exception ea)
            {
                MainActivity.Main.Alert("Error Desconocido", ea.Message);
            }
        }

        /// <summary>
        /// A pos of -1 keeps currentPosition. Deletion is refused for PORVALIDAR and APROBADO, the
        /// same rule PuedeBorrarse returns.
        /// </summary>
        public void EliminarPedido(int pos)
        {
            if (pos != -1)
            {
                currentPosition = pos;
            }

            var pedido = adapter[currentPosition];

            if (pedido.Pedido.CodEstado == "PORVALIDAR" || pedido.Pedido.CodEstado == "APROBADO")
            {
                MainActivity.Main.Alert("Alerta", "No puede borrar pedidos por validar o aprobados.");
                return;
            }

            MainActivity.Main.Confirm("Eliminar Pedido", $"¿Confirma que desea eliminar el pedido '{pedido.Numero}'?",
                (s, e) => EliminarPedidoOK(pedido, e), null);
        }

        /// <summary>
        /// The order comes in as sender. An ApplicationException from the deletion is shown as a
        /// warning; anything else is shown as an unknown error.
        /// </summary>
        private void EliminarPedidoOK(object sender, DialogClickEventArgs e)
        {
            try
            {
                vm.EliminarPedido((PedidoVM)sender);
                adapter.SetLista(vm);
                MainActivity.Main.Alert("Aviso", "El pedido ha sido eliminado.");
            }
            catch (System.ApplicationException ea)
            {
                MainActivity.Main.Alert("Advertencia", ea.Message);
            }
            catch (Exception ea)
            {
                MainActivity.Main.Alert("Error Desconocido", ea.Message);
            }
        }

        private void ListViewPedidos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            EditarPedido(e.Position);
        }

        /// <summary>
        /// Puts the selected order in Globals with its details loaded before the edit fragment
        /// opens.
        /// </summary>
        public async void EditarPedido(int position)
        {
            Globals.PedidoActual = adapter[position];
            Globals.PedidoActual.CargarDetalles();
            await MainActivity.Main.ShowFragment<PedidosEdicion>();
        }

        /// <summary>
        /// Stores the filter text in vm, rebuilds the adapter, then recomputes the header from
        /// vm.Lista as it stands after that change.
        /// </summary>
        private void TxtBuscar_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            vm.TextoBusqueda = txtBuscar.Text;
            adapter.SetLista(vm);
            txtCuentaRegistros.Text = $"{vm.Lista.Count:N0} Pedidos ({vm.Lista.Sum(x => x.Total):N2})";
        }

        /// <summary>
        /// Uses pos directly and does not change currentPosition.
        /// </summary>
        public void Imprimir(int pos)
        {
            var pedido = adapter[pos];
            MainActivity.Main.Confirm("Confirmación", "¿Confirma que desea imprimir el pedido?",
                (s, e) => ImprimirReciboOK(pedido, e), null);
        }

        /// <summary>
        /// Always reloads details, unlike ImprimirComprobante. Both catch blocks hide the dialog
        /// before the alert, so finally hides it only if it is still showing; on success finally
        /// hides it after the notice.
        /// </summary>
        private async void ImprimirReciboOK(object sender, DialogClickEventArgs e)
        {
            WaitDialog pd = new WaitDialog(Activity,
                "Imprimiendo Pedido", "Por favor espere...");
            pd.Show();
            try
            {
                var pedidoVM = (PedidoVM)sender;
                pedidoVM.CargarDetalles();

                await Task.Run(() =>
                {
                    pedidoVM.ImprimirPedido();
                });

                MainActivity.Main.Alert("Aviso", "El pedido ha sido enviado a la impresora.");

            }
            catch (BusinessException ea)
            {
                pd.Hide();
                MainActivity.Main.Alert("Advertencia", ea.Message);
            }
            catch (Exception ea)
            {
                pd.Hide();
                MainActivity.Main.Alert("Error", $"Error al imprimir.\r\n{ea.Message}");
            }
            finally
            {
                if (pd.IsShowing)
                {
                    pd.Hide();
                }
            }
        }


        /// <summary>
        /// Only the customer part of the order is loaded, enough to build the ClienteFichaVM for
        /// the account screen.
        /// </summary>
        public async void VerCxC(int pos)
        {
            if (pos != -1)
            {
                currentPosition = pos;
            }

            var ped = adapter[currentPosition];
            Globals.PedidoActual = ped;
            // Only the customer is reloaded, for the customer account screen that follows.
            Globals.PedidoActual.CargarDetalles(soloCliente: true);
            Globals.ClienteFichaActual = new ClienteFichaVM(ped.Cliente.Cliente);
            await MainActivity.Main.ShowFragment<ConsultaCxC>();
        }

        /// <summary>
        /// Same steps as VerCxC, but it opens the customer file fragment.
        /// </summary>
        public async void VerFichaCliente(int pos)
        {
            if (pos != -1)
            {
                currentPosition = pos;
            }

            var ped = adapter[currentPosition];
            Globals.PedidoActual = ped;
            Globals.PedidoActual.CargarDetalles(soloCliente: true);
            Globals.ClienteFichaActual = new ClienteFichaVM(ped.Cliente.Cliente);
            await MainActivity.Main.ShowFragment<FichaCliente>();
        }

        /// <summary>
        /// True for every state except PORVALIDAR and APROBADO; the popup's delete item uses the
        /// same rule.
        /// </summary>
        public bool PuedeBorrarse(int pos)
        {
            var ped = adapter[pos];
            return !(ped.Pedido.CodEstado == "PORVALIDAR" || ped.Pedido.CodEstado == "APROBADO");
        }

        public bool PuedeEnviarse(int pos)
        {
            var ped = adapter[pos];
            return ped.PuedeSerEnviado();
        }

        /// <summary>
        /// Every order can be opened for editing, whatever its state.
        /// </summary>
        public bool PuedeEditarse(int pos)
        {
            return true;
        }

        /// <summary>
        /// Only APROBADO orders can be annulled, matching the check in AnularPedido.
        /// </summary>
        public bool PuedeAnularse(int pos)
        {
            var ent = adapter[pos];
            return ent.Pedido.CodEstado == "APROBADO";
        }

        public bool PuedeImprimirse(int pos)
        {
            var ent = adapter[pos];
            return ent.PuedeImprimirse();
        }

        private IMenu _menu;
    }
}
