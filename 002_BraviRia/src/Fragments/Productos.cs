using System;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.ViewModel;
using BraviRia.Helpers;
using BraviRia.Adapters;
using BraviRia.Activities;

namespace BraviRia.Fragments
{
    /// <summary>
    /// Product list. It needs configuration and a finished sync, and each row can open its product
    /// sheet.
    /// </summary>
    public class Productos : AndroidX.Fragment.App.Fragment, ISelridorFragment, IComandosProducto
    {
        /// <summary>
        /// The list is loaded here, before the view exists. OnCreateView reads vm.Lista, so
        /// Inicializar must have run first.
        /// </summary>
        public async Task<bool> Inicializar() {
            vm = new ProductoListadoVM();
            vm.Cargar();
            return true;
        }

        private ProductoListadoVM vm;
        private TextView txtBuscar;
        private ProductosAdapter adapter;
        private TextView txtCuentaRegistros;
        private IMenu _menu;

        /// <summary>
        /// This is async void, so any failure is swallowed here. If the service is unavailable,
        /// nothing is reloaded. The wait dialog is hidden in every case.
        /// </summary>
        private async void RefrescarExistencias() {
            var pd = new WaitDialog(this.Activity, "Refrescando", "Por favor espere...");
            pd.Show();
            try {
                if (await App.Srv.IsServiceAvailable()) {
                    await new SincronizacionCatalogosHelper().TraerExistencias();
                    // The shared product and stock lists are cleared after the new stock is pulled
                    // and before the list is reloaded. Keep this order.
                    DorraNex.Globals.Productos = null;
                    DorraNex.Globals.Existencias = null;
                    vm.Cargar();
                    this.adapter.SetLista(vm.Lista);
                    // N0 uses the current culture. For example, 1234 shows as "1,234 Producto(s)"
                    // under an English locale.
                    this.txtCuentaRegistros.Text = String.Format("{0:N0} Producto(s)", vm.Lista.Count);
                }
            } catch {
                return;
            } finally {
                pd.Hide();
            }
        }

        #region Lifecycle
        public int TitleId {
            get { return Resource.String.menu_productos; }
        }

        public bool RequiereConfig {
            get { return true; }
        }

        public bool RequiereSyncro {
            get { return true; }
        }

        public bool RequiereAutenticacion {
            get { return false; }
        }

        public bool OnBackPressed() {
            return true;
        }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Exactly one of the two stock-filter items is visible, chosen by the current
        /// SoloConExistencia value.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            inflater.Inflate(Resource.Menu.productos_action_menu, menu);
            this._menu = menu;

            this._menu.FindItem(Resource.Id.mnuConExistencia).SetVisible(!this.vm.SoloConExistencia);
            this._menu.FindItem(Resource.Id.mnuQuitarExistencia).SetVisible(this.vm.SoloConExistencia);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                case Resource.Id.mnuRecargar:
                    RefrescarExistencias();
                    return true;
                case Resource.Id.mnuConExistencia:
                    // vm.Lista is read after the filter changes, so the adapter and the count both
                    // show the filtered list.
                    this.vm.SoloConExistencia = true;
                    this.adapter.SetLista(vm.Lista);
                    this.txtCuentaRegistros.Text = String.Format("{0:N0} Producto(s)", vm.Lista.Count);

                    this._menu.FindItem(Resource.Id.mnuConExistencia).SetVisible(false);
                    this._menu.FindItem(Resource.Id.mnuQuitarExistencia).SetVisible(true);
                    return true;
                case Resource.Id.mnuQuitarExistencia:
                    this.vm.SoloConExistencia = false;
                    this.adapter.SetLista(vm.Lista);
                    this.txtCuentaRegistros.Text = String.Format("{0:N0} Producto(s)", vm.Lista.Count); ;

                    this._menu.FindItem(Resource.Id.mnuConExistencia).SetVisible(true);
                    this._menu.FindItem(Resource.Id.mnuQuitarExistencia).SetVisible(false);
                    return true;
            }
            return false;
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // Without HasOptionsMenu, OnCreateOptionsMenu is not called and _menu stays null.
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.fragment_productos, null);
            this.txtCuentaRegistros = view.FindViewById<TextView>(Resource.Id.txtCuentaRegistros);
            this.txtCuentaRegistros.Text = String.Format("{0:N0} Producto(s)", vm.Lista.Count);

            txtBuscar = view.FindViewById<TextView>(Resource.Id.txtBuscar);
            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;

            this.adapter = new ProductosAdapter(inflater, vm.Lista, this);
            ListView listViewProductos = view.FindViewById<ListView>(Resource.Id.listViewProductos);
            listViewProductos.Adapter = this.adapter;
            listViewProductos.ItemClick += ListViewProductos_ItemClick;

            return view;
        }

        private async void ListViewProductos_ItemClick(object sender, AdapterView.ItemClickEventArgs e) {
            // The adapter indexer is used so the position matches the filtered list the adapter
            // currently holds.
            ProductoVM producto = this.adapter[e.Position];
            ProductoFichaVM fichaProducto = new ProductoFichaVM();
            fichaProducto.Producto = producto.Producto;
            fichaProducto.Proveedor = producto.Proveedor;
            // The product reaches FichaProducto through this global, so it must be set before the
            // fragment is shown.
            DorraNex.Globals.ProductoFichaActual = fichaProducto;
            await MainActivity.Main.ShowFragment<FichaProducto>();
        }

        private void TxtBuscar_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e) {
            this.vm.TextoBusqueda = txtBuscar.Text;
            this.adapter.SetLista(vm.Lista);
            this.txtCuentaRegistros.Text = String.Format("{0:N0} Producto(s)", vm.Lista.Count);
        }
        #endregion

        #region Comandos
        /// <summary>
        /// Called by the adapter through IComandosProducto with a row position in the adapter's
        /// current list.
        /// </summary>
        public async void VerFicha(int pos) {
            ProductoVM producto = this.adapter[pos];
            ProductoFichaVM fichaProducto = new ProductoFichaVM();
            fichaProducto.Producto = producto.Producto;
            fichaProducto.Proveedor = producto.Proveedor;
            DorraNex.Globals.ProductoFichaActual = fichaProducto;
            await MainActivity.Main.ShowFragment<FichaProducto>();
        }
        #endregion
    }
}
