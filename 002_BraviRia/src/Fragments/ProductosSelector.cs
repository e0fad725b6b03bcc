using System;
using System.Collections.Generic;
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
    /// Product picker. Picking a row hands the product to ProductoSeleccionado. The list is loaded
    /// for the given Origen.
    /// </summary>
    public class ProductosSelector : AndroidX.Fragment.App.Fragment, ISelridorFragment, IComandosProducto
    {
        /// <summary>
        /// Must be set before OnCreateView, which loads the list with it. Refreshing reloads with
        /// the same value.
        /// </summary>
        public string Origen {
            get;
            set;
        }

        /// <summary>
        /// Receives the chosen product and an action to run once it has been added. That action
        /// drops the product from the list.
        /// </summary>
        private Action<ProductoVM, Action> _productoSeleccionado;
        public Action<ProductoVM, Action> ProductoSeleccionado {
            get { return _productoSeleccionado; }
            set { _productoSeleccionado = value; }
        }

        private ProductoListadoVM vm;
        private TextView txtBuscar;
        private ProductosAdapter adapter;
        private TextView txtCuentaRegistros;
        private ListView listViewProductos;
        private IMenu _menu;
        private int currentPosition;

        #region Lifecycle

        public bool RequiereAutenticacion {
            get { return false; }
        }

        public bool RequiereConfig {
            get { return true; }
        }

        public bool RequiereSyncro {
            get { return true; }
        }

        public int TitleId {
            get { return Resource.String.menu_seleccionarProductos; }
        }

        public bool OnBackPressed() {
            return true;
        }

        private async void RefrescarExistencias() {
            var pd = new WaitDialog(this.Activity, "Refrescando", "Por favor espere...");
            pd.Show();
            try {
                if (await App.Srv.IsServiceAvailable()) {
                    await new SincronizacionCatalogosHelper().TraerExistencias();
                    DorraNex.Globals.Productos = null;
                    DorraNex.Globals.Existencias = null;
                    vm.Cargar(Origen);
                    this.adapter.SetLista(vm.Lista);
                    this.txtCuentaRegistros.Text = String.Format("{0:N0} Producto(s)", vm.Lista.Count);
                }
            } catch {
                return;
            } finally {
                pd.Hide();
            }
        }

        /// <summary>
        /// Does no work. Loading waits until OnCreateView so an Origen set after construction is
        /// used.
        /// </summary>
        public async Task<bool> Inicializar() {
            return true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            inflater.Inflate(Resource.Menu.productos_action_menu, menu);
            this._menu = menu;

            // Relies on vm, which is created in OnCreateView.
            this._menu.FindItem(Resource.Id.mnuConExistencia).SetVisible(!this.vm.SoloConExistencia);
            this._menu.FindItem(Resource.Id.mnuQuitarExistencia).SetVisible(this.vm.SoloConExistencia);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                case Resource.Id.mnuRecargar:
                    RefrescarExistencias();
                    return true;
                case Resource.Id.mnuConExistencia:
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

        public override void OnResume() {
            base.OnResume();
        }

        /// <summary>
        /// Handlers and the adapter are attached only after OnCreateView has created the list and
        /// search box.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);

            txtBuscar.AfterTextChanged += TxtBuscar_AfterTextChanged;

            listViewProductos.ItemClick += ListViewProductos_ItemClick;
            listViewProductos.ItemLongClick += ListViewProductos_ItemLongClick;

            this.listViewProductos.Adapter = this.adapter;
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            this.HasOptionsMenu = true;
            vm = new ProductoListadoVM();
            vm.Cargar(Origen);
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fragment_productos, null);
            this.txtCuentaRegistros = view.FindViewById<TextView>(Resource.Id.txtCuentaRegistros);
            this.txtCuentaRegistros.Text = String.Format("{0:N0} Producto(s)", vm.Lista.Count);

            txtBuscar = view.FindViewById<TextView>(Resource.Id.txtBuscar);
            listViewProductos = view.FindViewById<ListView>(Resource.Id.listViewProductos);
            adapter = new ProductosAdapter(inflater, vm.Lista, this);

            // The search box gets focus and the keyboard as soon as the screen opens.
            txtBuscar.RequestFocus();
            ShowSoftKeyboard(txtBuscar, true);
            
            return view;
        }

        /// <summary>
        /// When selectText is true, input must be an EditText or the cast throws. The keyboard is
        /// requested 100 ms later on the UI thread. Nothing happens if the fragment has lost its
        /// activity by then.
        /// </summary>
        private void ShowSoftKeyboard(Android.Views.View input, bool selectText) {
            if (selectText) {
                ((EditText)input).SelectAll();
            }
            System.Threading.ThreadPool.QueueUserWorkItem(s => {
                System.Threading.Thread.Sleep(100);
                var activity = Activity;
                if (activity == null)
                    return;
                activity.RunOnUiThread(() => {
                    (activity.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager)
                    .ShowSoftInput(input, Android.Views.InputMethods.ShowFlags.Implicit);
                });
            });
        }

        private void ListViewProductos_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e) {
            // The long-clicked position is kept for the popup menu handler, which runs later.
            this.currentPosition = e.Position;
            PopupMenu menuCtx = new PopupMenu(this.Activity, e.View);
            menuCtx.Inflate(Resource.Menu.productos_popup_menu);
            menuCtx.MenuItemClick += MenuCtx_MenuItemClick;
            menuCtx.Show();
        }

        private async void MenuCtx_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e) {
            switch (e.Item.ItemId) {
                case Resource.Id.mnuFichaProducto:
                    ProductoVM producto = this.adapter[currentPosition];
                    ProductoFichaVM fichaProducto = new ProductoFichaVM();
                    fichaProducto.Producto = producto.Producto;
                    fichaProducto.Proveedor = producto.Proveedor;
                    DorraNex.Globals.ProductoFichaActual = fichaProducto;
                    await MainActivity.Main.ShowFragment<FichaProducto>();
                    break;
            }
        }

        private ProductoVM _productoActual;
        private void ListViewProductos_ItemClick(object sender, AdapterView.ItemClickEventArgs e) {
            // The clicked product is kept so the completion action removes the same product.
            this._productoActual = this.adapter[e.Position];

            // Without a callback, a click only records the product.
            if (_productoSeleccionado != null) {
                _productoSeleccionado(_productoActual, Dialog_ProductoNuevoAgregado);
            }

            var trans = this.Activity.SupportFragmentManager.BeginTransaction();
        }

        /// <summary>
        /// Removes the added product so it is no longer offered. Then it closes the quantity dialog
        /// by tag, which must match the tag that dialog is shown with.
        /// </summary>
        private void Dialog_ProductoNuevoAgregado() {
            this.vm.EliminarProducto(_productoActual);
            this.adapter.SetLista(vm.Lista);

            var trans = this.Activity.SupportFragmentManager.BeginTransaction();
            var prev = this.Activity.SupportFragmentManager.FindFragmentByTag("edit_cant_dialog");
            if (trans != null) {
                trans.Remove(prev);
            }
            trans.Commit();
        }

        private async void MostrarFicha(int position) {
            ProductoVM producto = this.adapter[position];
            ProductoFichaVM fichaProducto = new ProductoFichaVM();
            fichaProducto.Producto = producto.Producto;
            fichaProducto.Proveedor = producto.Proveedor;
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
