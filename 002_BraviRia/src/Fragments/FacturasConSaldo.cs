/*
 * Shows the current client's name, three invoice totals and a list of that client's invoices with
 * a balance. Inicializar copies Globals.ClienteFichaActual into cliente, which OnCreateView then
 * reads. Inicializar must therefore run before the view is created, or cliente is still null. The
 * ISelridorFragment members return fixed values: a title resource and requirement flags.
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

using MobileDataModel.DTO;
using DorraNex.Database;
using AndroidX.Fragment.App;

namespace BraviRia.Fragments
{
    public class FacturasConSaldo : Fragment, ISelridorFragment
    {
        private ClienteFichaVM cliente;
        private FacturaAdapter adapter;

        /// <summary>
        /// Completes synchronously and always returns true; it only captures the current client.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            cliente = Globals.ClienteFichaActual;
            return true;
        }

        /// <summary>
        /// The title string resource reported through ISelridorFragment.
        /// </summary>
        public int TitleId
        {
            get
            {
                return Resource.String.FacturasPT;
            }
        }

        /// <summary>
        /// Fixed flag values reported through ISelridorFragment.
        /// </summary>
        public bool RequiereConfig
        {
            get
            {
                return true;
            }
        }

        public bool RequiereSyncro
        {
            get
            {
                return true;
            }
        }

        public bool RequiereAutenticacion
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true on every call.
        /// </summary>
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
            base.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.screenfacturas, null);

            TextView txtCliente = view.FindViewById<TextView>(Resource.Id.txtCliente);
            TextView txtSaldo = view.FindViewById<TextView>(Resource.Id.txtSaldo);
            TextView txtEnMora = view.FindViewById<TextView>(Resource.Id.txtEnMora);
            TextView txtTotalFac = view.FindViewById<TextView>(Resource.Id.txtTotalFac);

            txtCliente.Text = cliente.NombreCliente;
            // The totals are formatted with N2 in the current culture, unlike the invariant
            // formatting used elsewhere.
            txtSaldo.Text = cliente.FacturasConSaldo.Sum(x => x.Saldo).ToString("N2");
            txtTotalFac.Text = cliente.FacturasConSaldo.Sum(x => x.TotalFacturado).ToString("N2");
            // This shows total invoiced minus balance. For example, a total of 1000 and a balance
            // of 300 show 700.00.
            txtEnMora.Text = (cliente.FacturasConSaldo.Sum(x => x.TotalFacturado) -
                cliente.FacturasConSaldo.Sum(x => x.Saldo)).ToString("N2");
           
            // The adapter lists the same FacturasConSaldo collection that the totals above are
            // summed from.
            adapter = new FacturaAdapter(inflater, cliente.FacturasConSaldo);
            ListView lvListaFacturas = view.FindViewById<ListView>(Resource.Id.lvListaFacturas);
            lvListaFacturas.Adapter = adapter;
            lvListaFacturas.ItemClick += ListViewFacturas_ItemClick;

            return view;
        }
        private void ListViewFacturas_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
        }
    }
}
