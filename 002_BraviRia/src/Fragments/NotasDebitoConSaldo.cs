/*
 * Shows the current client's debit notes that still carry a balance, with the client name, three
 * totals and a list of the notes. Inicializar copies the client from Globals.ClienteFichaActual,
 * and OnCreateView reads it, so Inicializar must run before the view is built.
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
    public class NotasDebitoConSaldo : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        /// <summary>
        /// Null until Inicializar runs; OnCreateView uses it without a check.
        /// </summary>
        ClienteFichaVM cliente = null;
        NotaDebitoAdapter adapter = null;
         
        public async System.Threading.Tasks.Task<bool> Inicializar()
        {
            cliente = Globals.ClienteFichaActual;
            return true;
        }
        public int TitleId => Resource.String.notasDebitoConSaldo;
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

            View rootView = inflater.Inflate(Resource.Layout.fragment_notasDebitoConSaldo, null);
            var txtCliente = rootView.FindViewById<TextView>(Resource.Id.txtCliente);
            var txtSaldo = rootView.FindViewById<TextView> (Resource.Id.txtSaldo);
            var txtMonto = rootView.FindViewById<TextView>(Resource.Id.txtMontoF);
            var txtDias = rootView.FindViewById<TextView>(Resource.Id.txtDias);

            
            txtCliente.Text = cliente.NombreCliente;
            // The three totals each enumerate NDsConSaldo again. For notes with Monto 300 and 200
            // and Saldo 100 and 50, txtSaldo shows "500.00" (summed Monto), txtMonto shows
            // "350.00" (Monto minus Saldo) and txtDias shows "150.00" (summed Saldo); with no
            // notes all three show "0.00".
            txtSaldo.Text = cliente.NDsConSaldo.Sum(x => x.Monto).ToString("N2");
            txtMonto.Text = (cliente.NDsConSaldo.Sum(x => x.Monto) - cliente.NDsConSaldo.Sum(x => x.Saldo)).ToString("N2");
            txtDias.Text = cliente.NDsConSaldo.Sum(x => x.Saldo).ToString("N2"); 
            // The rows and the totals come from the same list.
            adapter = new NotaDebitoAdapter(inflater, cliente.NDsConSaldo);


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
