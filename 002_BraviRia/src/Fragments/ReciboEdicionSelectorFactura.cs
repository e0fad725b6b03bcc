/*
 * Lists the current receipt's customer invoices that aren't on the receipt yet, earliest due date
 * first, with a count and total balance. Inicializar must run before OnCreateView, since the view
 * reads the list it builds. Tapping an invoice opens ReciboEdicionFacDialog; when that dialog
 * reports the invoice added, the invoice leaves the list, the count and total are recalculated,
 * and the dialog fragment is removed by its tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Widget;
using DorraNex;
using DorraNex.ViewModel;
using AndroidX.Fragment.App;
using BraviRia.Adapters;
using BraviRia.Activities;
using MobileDataModel.DTO;
using DorraNex.BL;
using Android.Views;
using DorraNex.Utils;

namespace BraviRia.Fragments
{
    public class ReciboEdicionSelectorFactura : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        private List<FacturaVM> _lista;
        private FacturaReciboSeleccionAdapter adapter;
        private ListView lvFacturas;
        TextView tvCuentaRegistros;
        TextView tvSaldoTotal;
        private FacturaVM _facturaActual;

        /// <summary>
        /// Yields once through a short pool-thread sleep, then loads the invoices for the receipt's
        /// client and branch and drops those whose id already appears among the receipt's invoices,
        /// so none is offered twice.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() => System.Threading.Thread.Sleep(1));

            var lista = CobroBL.TraerFacturasCliente(
                                     Globals.ReciboActual.Cliente.Cliente.IdCliente,
                                     Globals.ReciboActual.Cliente.Cliente.IdSucursal,
                                     true);

            var idsFac = Globals.ReciboActual.Facturas.Select(x => x.Factura.ObjFacturaID).ToList();
            _lista = lista.Where(x=> !idsFac.Contains(x.Id)).Select(x => new FacturaVM() { Factura = x})
                                                        .OrderBy(x=> x.Factura.FechaVencimiento).ToList();

            return true;
        }

        /// <summary>
        /// Constant answers for the host: no authentication, but configuration and sync are
        /// required.
        /// </summary>
        public bool RequiereAutenticacion
        {
            get { return false; }
        }

        public bool RequiereConfig
        {
            get { return true; }
        }

        public bool RequiereSyncro
        {
            get { return true; }
        }

        public int TitleId
        {
            get { return Resource.String.label_edicion_facturas; }
        }

        public bool OnBackPressed()
        {
            return true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.recibo_selegir_factura, null);

            tvCuentaRegistros = view.FindViewById<TextView>(Resource.Id.tvCuentaRegistros);
            // Three invoices with balances 100, 250.5 and 0 show "3 Facturas" and "Saldo Total:
            // 350.50", with separators from the current culture.
            tvCuentaRegistros.Text = string.Format("{0:N0} Facturas", _lista.Count);

            tvSaldoTotal = view.FindViewById<TextView>(Resource.Id.tvSaldoTotal);
            tvSaldoTotal.Text = string.Format("Saldo Total: {0:N2}", _lista.Sum(x => x.Factura.Saldo));

            lvFacturas = view.FindViewById<ListView>(Resource.Id.lvFacturas);
            adapter = new FacturaReciboSeleccionAdapter(inflater, _lista);
            lvFacturas.Adapter = adapter;

            lvFacturas.ItemClick += LvFacturas_ItemClick;

            return view;
        }

        private void LvFacturas_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {            
            // Kept in a field so the callback removes the invoice that was tapped.
            _facturaActual = adapter[e.Position];

            FragmentTransaction ft = FragmentManager.BeginTransaction();
            
            new ReciboEdicionFacDialog(_facturaActual,
                 () => {
                     _lista.Remove(_facturaActual);
                     adapter.SetLista(_lista);
                     tvCuentaRegistros.Text = string.Format("{0:N0} Facturas", _lista.Count);
                     tvSaldoTotal.Text = string.Format("Saldo Total: {0:N2}", _lista.Sum(x => x.Factura.Saldo));

                     // Removes the dialog by the same tag used in Show below, so the two tags must
                     // stay equal.
                     FragmentTransaction ft1 = base.Activity.SupportFragmentManager.BeginTransaction();
                     AndroidX.Fragment.App.Fragment prev1 = base.Activity.SupportFragmentManager.FindFragmentByTag("edit_recibo_fac_dialog");
                     ft1.Remove(prev1);
                     ft1.Commit();
                 }
             ).Show(ft, "edit_recibo_fac_dialog");
        }
    }
}
