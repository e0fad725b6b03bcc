/*
 * Lets the user pick a client from the same searchable client list, then returns to the previous
 * screen. OnCreateView loads the view model, connects search, tap and long-press, focuses the
 * search box and shows the keyboard. A tap passes the client to ClienteSeleccionado when it is
 * set. Otherwise the client is written into Globals.PedidoActual and Globals.ReciboActual,
 * whichever are non-null. In every case the tap hides the keyboard and calls GoBack. A long-press
 * opens a popup menu whose ficha item opens the client record. Its position is stored in
 * currentPosition because the menu event does not carry it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MobileDataModel;
using BraviRia.Activities;
using BraviRia.Adapters;
using DorraNex;
using DorraNex.ViewModel;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BraviRia.Fragments
{
    public class ClientesSelector : AndroidX.Fragment.App.Fragment, ISelridorFragment, IComandosClientes
    {
        ClienteListadoVM vm;
        TextView txtBuscar;
        ClientesAdapter adapter;
        TextView txtCuentaRegistros;
        /// <summary>
        /// When set, a tap hands the chosen ClienteVM to this callback instead of writing it into
        /// the current pedido or recibo.
        /// </summary>
        private Action<ClienteVM> _clienteSeleccionado;
        public Action<ClienteVM> ClienteSeleccionado { get { return _clienteSeleccionado; } set { _clienteSeleccionado = value; } }

        public async Task<bool> Inicializar()
        {
            return true;
        }

        public int TitleId { get { return Resource.String.x_fragment_selectorClientes_title; } }
        public bool RequiereConfig { get { return true; } }
        public bool RequiereSyncro { get { return true; } }
        public bool RequiereAutenticacion { get { return false; } }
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
            var view = inflater.Inflate(Resource.Layout.VistaClientes, null);

            vm = new ClienteListadoVM();
            vm.Cargar();

            txtCuentaRegistros = view.FindViewById<TextView>(Resource.Id.VClientes_txtCuentaRegistros);
            txtCuentaRegistros.Text = string.Format("{0:N0} Clientes", vm.ListaClientes.Count);

            txtBuscar = view.FindViewById<TextView>(Resource.Id.VClientes_txtBuscar);
            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;

            adapter = new ClientesAdapter(inflater, vm.ListaClientes, this);
            var listView = view.FindViewById<ListView>(Resource.Id.VClientes_ListView);
            listView.Adapter = adapter;
            listView.ItemClick += ListViewClientes_ItemClick;
            // Unlike Clientes, a long-press is handled here too, giving access to the client
            // record without selecting the client.
            listView.ItemLongClick += ListViewClientes_ItemLongClick;

            // The search box takes focus before the keyboard is requested, so typing goes straight
            // into the filter.
            txtBuscar.RequestFocus();
            ShowSoftKeyboard(txtBuscar, true);
            return view;
        }

        /// <summary>
        /// With selectText true, the input must really be an EditText at runtime, or the cast
        /// throws.
        /// </summary>
        private void ShowSoftKeyboard(View input, bool selectText)
        {
            if (selectText)
            {
                ((EditText)input).SelectAll();
            }

            // The 100 ms wait runs on a thread-pool thread so the UI thread is not blocked. The
            // keyboard call is then sent back through RunOnUiThread.
            ThreadPool.QueueUserWorkItem(s => {
                Thread.Sleep(100);
                // A fragment detached within those 100 ms has no Activity, and the keyboard is not shown.
                var activity = this.Activity;
                if (activity == null)
                {
                    return;
                }
                activity.RunOnUiThread(() =>
                {
                    InputMethodManager keyboard = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                    keyboard.ShowSoftInput(input, ShowFlags.Implicit);
                });
            });
        }

        private void ListViewClientes_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // PopupMenu item events give no list position, so the long-pressed position is kept
            // here for MenuCtx_MenuItemClick to read.
            currentPosition = e.Position;
            PopupMenu menuCtx = new PopupMenu(Activity, e.View);
            menuCtx.Inflate(Resource.Menu.menu_contextual_clientes);
            menuCtx.MenuItemClick += MenuCtx_MenuItemClick;
            menuCtx.Show();
        }
        /// <summary>
        /// Shared by the long-press and menu handlers. It holds the last long-pressed position and
        /// is read against the adapter's list at the moment the menu item is chosen.
        /// </summary>
        int currentPosition;

        private async void MenuCtx_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // Only the ficha menu item does anything. Any other item is ignored.
            if (e.Item.ItemId == Resource.Id.menuCliente_ficha)
            {
                Globals.ClienteFichaActual = new ClienteFichaVM(adapter[currentPosition].Cliente);
                await MainActivity.Main.ShowFragment<FichaCliente>();
            }
        }

        private void ListViewClientes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var cliente = adapter[e.Position];
            // The callback takes precedence. Without it, both a current pedido and a current
            // recibo receive the client when both exist.
            if (_clienteSeleccionado != null)
            {
                _clienteSeleccionado(cliente);
            }
            else
            {
                if (Globals.PedidoActual != null)
                {
                    Globals.PedidoActual.SetCliente(cliente);
                }

                if (Globals.ReciboActual != null)
                {
                    Globals.ReciboActual.Cliente = cliente;
                }
            }

            // The keyboard is hidden with the search box's window token before GoBack, so it does
            // not stay open over the previous screen.
            InputMethodManager keyboard = (InputMethodManager)MainActivity.Main.GetSystemService(Context.InputMethodService);
            keyboard.HideSoftInputFromWindow(txtBuscar.WindowToken, 0);

            MainActivity.Main.GoBack();
        }

        private void TxtBuscar_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            vm.TextoBusqueda = txtBuscar.Text;
            adapter.SetLista(vm.ListaClientes);
            txtCuentaRegistros.Text = string.Format("{0:N0} Clientes", vm.ListaClientes.Count);
        }

        public async void VerFichaCliente(int pos)
        {
            Globals.ClienteFichaActual = new ClienteFichaVM(adapter[pos].Cliente);
            await MainActivity.Main.ShowFragment<FichaCliente>();
        }

        public async void VerCxC(int pos)
        {
            Globals.ClienteFichaActual = new ClienteFichaVM(adapter[pos].Cliente);
            await MainActivity.Main.ShowFragment<ConsultaCxC>();
        }

        public async void VerVencidos(int pos)
        {
            // When the service is unavailable, the method alerts and leaves ClienteFichaActual
            // unchanged.
            if (!await DorraNex.App.Srv.IsServiceAvailable())
            {
                MainActivity.Main.Alert("Alerta", "La operación no puede ser realizada ya que está fuera de cobertura o el servidor no está disponible.");
                return;
            }
            Globals.ClienteFichaActual = new ClienteFichaVM(adapter[pos].Cliente);
            await MainActivity.Main.ShowFragment<ConsultaVencidos>();
        }
    }
}
