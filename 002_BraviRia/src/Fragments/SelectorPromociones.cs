/*
 * Lets the user pick one of the promotions that a PromocionListaVM loads for Globals.PedidoActual
 * and apply it to that order. Inicializar must run before OnCreateView, which reads vm.Promociones
 * to fill the count, the list and the first selection. Selecting a promotion, either the first one
 * by default or one clicked in the list, stores it in promoActual, shows its code and description,
 * and renders its HTML description in a WebView. The apply menu item asks for confirmation, then
 * applies promoActual to the current order and navigates back.
 */
using System;
using System.Threading.Tasks;
using Tar = System.Threading.Tasks;
using Android.Content;
using Android.Media;
using Android.Views;
using Android.Widget;
using BraviRia.Activities;
using BraviRia.Adapters;
using OxyPlot;
using OxyPlot.Xamarin.Android;
using OxyPlot.Series;
using DorraNex;
using MobileDataModel.DTO;
using AndroidX.AppCompat.App;
using Android.Graphics;
using static Android.Provider.MediaStore;
using Android.Media.Session;
using DorraNex.ViewModel;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Webkit;
using AndroidX.Fragment.App;

namespace BraviRia.Fragments
{
    public class SelectorPromociones : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        ListView listViewPromos;
        TextView txtPromoSelec;
        TextView txtPromosAplicables;
        WebView webViewDescripPromo;

        PromocionAdapter promoAdapter;
        PromocionListaVM vm;

        PromocionDTO promoActual;

        IMenu _menu;

        public bool RequiereAutenticacion => false;
        public bool RequiereConfig => true;
        public bool RequiereSyncro => true;

        public int TitleId => Resource.String.SelectorPromocion_ID;

        public async Task<bool> Inicializar()
        {
            vm = new PromocionListaVM();
            vm.Cargar(Globals.PedidoActual);
            return true;
        }

        public bool OnBackPressed()
        {
            return true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {            
            inflater.Inflate(Resource.Menu.menu_aplicar, menu);
            _menu = menu;
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_aplicar:
                    AplicarPromocion();
                    return true; 
            }

            return false;
        }

        private void AplicarPromocion()
        {
            // With an empty promotion list nothing is ever selected, so the apply action does
            // nothing.
            if(promoActual == null) return;

            AlertDialog.Builder alert = new AlertDialog.Builder(this.Activity);
            alert.SetTitle("Confirmación");
            alert.SetMessage($"¿Confirma que desea aplicar la promoción '{promoActual.Codigo} - {promoActual.Descripcion}'?");
            alert.SetPositiveButton("ACEPTAR", (sender, e) => AplicarPromocionOk(sender, e));
            // A null listener means CANCELAR only closes the dialog.
            alert.SetNegativeButton("CANCELAR", (IDialogInterfaceOnClickListener)null);
            alert.Create().Show();
        }

        private void AplicarPromocionOk(object sender, DialogClickEventArgs e)
        {
            // Applies the selection to the order held in Globals.PedidoActual, then returns to the
            // previous screen.
            Globals.PedidoActual.AplicarPromocion(promoActual);            
            MainActivity.Main.GoBack();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.fragment_selector_promocion, null);

            txtPromosAplicables = view.FindViewById<TextView>(Resource.Id.txtPromosAplicables);
            listViewPromos = view.FindViewById<ListView>(Resource.Id.listViewPromos);
            txtPromoSelec = view.FindViewById<TextView>(Resource.Id.txtPromoSelec);
            webViewDescripPromo = view.FindViewById<WebView>(Resource.Id.webViewDescripPromo);

            txtPromoSelec.Text = "";

            txtPromosAplicables.Text = $"Promociones Aplicables ({vm.Promociones.Count:N0})";

            promoAdapter = new PromocionAdapter(inflater, vm.Promociones);
            listViewPromos = view.FindViewById<ListView>(Resource.Id.listViewPromos);
            listViewPromos.Adapter = promoAdapter;
            listViewPromos.ItemClick += ListViewPromos_ItemClick;

            // Preselects the first promotion so the description pane is filled and Apply works
            // without a click. The adapter's Current highlight is not set here.
            if (vm.Promociones.Count > 0)
            {
                SeleccionarPromocion(vm.Promociones[0]);
            }

            return view;
        }

        /// <summary>
        /// Updates the adapter's highlighted row and redraws the list so the new selection shows.
        /// </summary>
        private void ListViewPromos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            SeleccionarPromocion(vm.Promociones[e.Position]);
            promoAdapter.Current = e.Position;
            promoAdapter.NotifyDataSetChanged();
        }

        private void SeleccionarPromocion(PromocionDTO promocionDTO)
        {
            promoActual = promocionDTO;
            txtPromoSelec.Text = $"{promoActual.Codigo} - {promoActual.Descripcion}";

            // Lowercase accented vowels become numeric character references, for example "válido"
            // becomes "v&#225;lido". Other characters, such as ñ or uppercase accented letters,
            // pass through unchanged.
            var htmlData1 = promoActual.DescripcionPromocion.Replace("á", "&#225;").Replace("é", "&#233;").Replace("í", "&#237;").Replace("ó", "&#243;").Replace("ú", "&#250;");
            var codHtml = $"<html><body>{htmlData1}</body></html>";
            webViewDescripPromo.LoadDataWithBaseURL(null, codHtml, "text/html", "UTF-8", null);
            webViewDescripPromo.Reload();
        }
    }
}
