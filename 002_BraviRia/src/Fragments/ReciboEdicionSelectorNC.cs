/*
 * Lists the current receipt's customer credit notes not yet on the receipt, in the order the query
 * returns them, with a count and total amount. Inicializar fills the list and must finish before
 * OnCreateView reads it. Tapping a note asks for confirmation; on accept the note is added to
 * ReciboActual in the background behind a wait dialog. Only if that succeeds is the note removed
 * from the list and the count and total recalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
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
using BraviRia.Helpers;

namespace BraviRia.Fragments
{
    public class ReciboEdicionSelectorNC : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        private List<NotaCreditoVM> _lista;
        private NotaCreditoReciboSeleccionAdapter adapter;
        private ListView lvNotasCredito;
        TextView tvCuentaRegistros;
        TextView tvSaldoTotal;
        private NotaCreditoVM _ncActual;

        /// <summary>
        /// After a short pool-thread sleep, loads the client and branch credit notes and filters
        /// out those whose id already matches a credit note on the receipt, so one can't be added
        /// twice.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() => System.Threading.Thread.Sleep(1));

            var lista = CobroBL.TraerNCsCliente(
                                     Globals.ReciboActual.Cliente.Cliente.IdCliente,
                                     Globals.ReciboActual.Cliente.Cliente.IdSucursal);

            var idsNCs = Globals.ReciboActual.NCs.Select(x => x.NC.ObjNotaCreditoID).ToList();
            _lista = lista.Where(x=> !idsNCs.Contains(x.Id)).Select(x => new NotaCreditoVM() { NC = x}).ToList();

            return true;
        }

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
            get { return Resource.String.label_edicion_nota_credito; }
        }

        public bool OnBackPressed()
        {
            return true;
        }

        

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.recibo_seleccion_notas_credito, null);

            tvCuentaRegistros = view.FindViewById<TextView>(Resource.Id.tvCuentaRegistros);
            tvCuentaRegistros.Text = string.Format("{0:N0} Notas de Crédito", _lista.Count);

            tvSaldoTotal = view.FindViewById<TextView>(Resource.Id.tvSaldoTotal);
            // The total sums each note's Monto, while the invoice and debit-note screens sum
            // Saldo.
            tvSaldoTotal.Text = string.Format("Total: {0:N2}", _lista.Sum(x => x.NC.Monto));

            lvNotasCredito = view.FindViewById<ListView>(Resource.Id.lvNotasCredito);
            adapter = new NotaCreditoReciboSeleccionAdapter(inflater, _lista);
            lvNotasCredito.Adapter = adapter;

            lvNotasCredito.ItemClick += LvNotasCredito_ItemClick;

            return view;
        }

        private void LvNotasCredito_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {            
            // Read from _lista by position; the adapter is built on and refreshed with this same
            // list object.
            _ncActual = _lista[e.Position];

            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);

            builder.SetTitle("Confirmación");
            builder.SetMessage("¿Confirma que desea agregar la nota de crédito al recibo?");
            builder.SetPositiveButton("ACEPTAR", AgregarNCOk);
            // Cancel has no handler and just closes the confirmation.
            builder.SetNegativeButton("CANCELAR", (EventHandler<DialogClickEventArgs>)null);

            builder.Create().Show();
        }

        /// <summary>
        /// _ncActual still holds the note tapped before the confirmation.
        /// </summary>
        private async void AgregarNCOk(object ss, DialogClickEventArgs ee)
        {
            var pd = new WaitDialog(Activity, "Procesando", "Por favor espere...");
            pd.Show();
            var agregada = false;
            try
            {
                await Task.Run(() =>
                {
                    // A non-empty error means the receipt rejected the note; agregada stays false
                    // and the list is left as it is.
                    var error = DorraNex.Globals.ReciboActual.AgregarNC(_ncActual);

                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        MainActivity.Main.Alert("Alerta", error);
                        return;
                    }
                    agregada = true;
                });
            }
            finally
            {
                // The wait dialog is hidden even if the add throws.
                pd.Hide();
            }

            // After the await, the list and labels change only for a note that was added.
            if (!agregada)
                return;

            _lista.Remove(_ncActual);
            adapter.SetLista(_lista);
            tvCuentaRegistros.Text = string.Format("{0:N0} Notas de Crédito", _lista.Count);
            tvSaldoTotal.Text = string.Format("Total: {0:N2}", _lista.Sum(x => x.NC.Monto));
        }
    }
}
