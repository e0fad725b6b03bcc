/*
 * Shows the list of loaded clients with a live search box and a count of matching clients, and
 * opens client screens from the list. OnCreateView builds the view model, loads it, and connects
 * the counter, the search box and the adapter to its ListaClientes, so every handler depends on
 * OnCreateView having run first. Opening a client, from an item tap or from VerFichaCliente,
 * VerCxC or VerVencidos, stores a new ClienteFichaVM for the client at that adapter position in
 * Globals.ClienteFichaActual and then shows the target fragment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DorraNex;
using DorraNex.ViewModel;
using DorraNex.BL;
using BraviRia.Adapters;
using BraviRia.Activities;

namespace BraviRia.Fragments
{
    public class Clientes : AndroidX.Fragment.App.Fragment, ISelridorFragment, IComandosClientes
    {
        /// <summary>
        /// Created in OnCreateView. Setting TextoBusqueda and then reading ListaClientes gives the
        /// list that the adapter and the counter show.
        /// </summary>
        ClienteListadoVM vm;
        TextView txtBuscar;
        ClientesAdapter adapter;
        TextView txtCuentaRegistros;

        public async Task<bool> Inicializar()
        {
            return true;
        }

        public int TitleId { get { return Resource.String.x_fragment_clientes_title; } }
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
            // Cargar runs before anything reads ListaClientes, so the first count and the adapter
            // both start from the loaded list.
            vm.Cargar();

            txtCuentaRegistros = view.FindViewById<TextView>(Resource.Id.VClientes_txtCuentaRegistros);
            // N0 groups thousands with no decimals in the current culture, so 1234 clients shows
            // as "1,234 Clientes" in an en-US culture.
            txtCuentaRegistros.Text = string.Format("{0:N0} Clientes", vm.ListaClientes.Count);

            txtBuscar = view.FindViewById<TextView>(Resource.Id.VClientes_txtBuscar);
            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;

            // The fragment passes itself to the adapter, along with the inflater and the current
            // list.
            adapter = new ClientesAdapter(inflater, vm.ListaClientes, this);
            var listView = view.FindViewById<ListView>(Resource.Id.VClientes_ListView);
            listView.Adapter = adapter;
            listView.ItemClick += ListViewClientes_ItemClick;

            return view;
        }

        private async void ListViewClientes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The client is stored in Globals before ShowFragment is awaited, so it is already set
            // when the fragment is shown.
            Globals.ClienteFichaActual = new ClienteFichaVM(adapter[e.Position].Cliente);
            await MainActivity.Main.ShowFragment<FichaCliente>();
        }

        private void TxtBuscar_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            // TextoBusqueda is set before ListaClientes is read again. The adapter and the counter
            // then both reflect the new filter.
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
            // Vencidos needs the server. When the service check fails, the method alerts and
            // returns before ClienteFichaActual is changed.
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
