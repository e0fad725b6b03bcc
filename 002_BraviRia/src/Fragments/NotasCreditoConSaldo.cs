/*
 * Shows the current client's credit notes that still carry a balance: the client name, the summed
 * amount and a list of the notes. Inicializar takes the client from Globals.ClienteFichaActual,
 * and OnCreateView reads it, so Inicializar has to run first.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using MobileDataModel.DTO;
using BraviRia.Activities;
using BraviRia.Adapters;
using DorraNex;
using DorraNex.ViewModel;

namespace BraviRia.Fragments
{
    public class NotasCreditoConSaldo : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        /// <summary>
        /// Null until Inicializar runs; OnCreateView dereferences it without a check.
        /// </summary>
        ClienteFichaVM cliente = null;
        NotaCreditoAdapter adapter = null;
         
        public async System.Threading.Tasks.Task<bool> Inicializar()
        {
            cliente = Globals.ClienteFichaActual;
            return true;
        }
        /// <summary>
        /// Resource id of this screen's title.
        /// </summary>
        public int TitleId => Resource.String.notasCreditoConSaldo;
        public bool RequiereConfig => true;
        public bool RequiereSyncro => true;
        public bool RequiereAutenticacion => false;

        /// <summary>
        /// Always returns true.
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
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            View rootView = inflater.Inflate(Resource.Layout.fragment_notasCreditoConSaldo, null);
            var txtCliente = rootView.FindViewById<TextView>(Resource.Id.txtCliente);
            var txtSaldo = rootView.FindViewById<TextView>(Resource.Id.txtSaldo);
            var txtMonto = rootView.FindViewById<TextView>(Resource.Id.txtMontoF);
            var txtDias = rootView.FindViewById<TextView>(Resource.Id.txtDias);

            
            txtCliente.Text = cliente.NombreCliente;
            // Sums Monto over every note with a balance, in two-decimal format: notes of 100.5 and
            // 20 give "120.50" (separators follow the current culture), and an empty list gives
            // "0.00".
            txtSaldo.Text = cliente.NCsConSaldo.Sum(x => x.Monto).ToString("N2");
            // The adapter receives the same list that is summed above, so the total and the rows
            // match.
            adapter = new NotaCreditoAdapter(inflater, cliente.NCsConSaldo);


            var lst = rootView.FindViewById<ListView>(Resource.Id.ListViewOrdenes);
            lst.Adapter = adapter;
            lst.ItemClick += ListViewFacturas_ItemClick;
            
            return rootView;
        }

        private void ListViewFacturas_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
        }
    }
}
