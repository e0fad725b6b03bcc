/*
 * Lists the current receipt's customer debit notes not yet on the receipt, with a count and total
 * balance, from the list Inicializar builds before OnCreateView runs. Tapping a note opens
 * ReciboEdicionNotaDebitoDialog in add mode, where the amount to pay is entered. When the dialog
 * reports the note added to the receipt, the note is dropped from the list, the count and total
 * are recalculated, and the dialog fragment is removed by its tag.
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
    public class ReciboEdicionSelectorND : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        private List<NotaDebitoVM> _lista;
        private NotaDebitoReciboSeleccionAdapter adapter;
        private ListView lvNotasDebito;
        TextView tvCuentaRegistros;
        TextView tvSaldoTotal;
        private NotaDebitoVM _ndActual;

        /// <summary>
        /// Yields once through a short sleep on a pool thread, then loads the client and branch
        /// debit notes and skips any whose id already matches a debit note on the receipt.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() => System.Threading.Thread.Sleep(1));

            var lista = CobroBL.TraerNDsCliente(
                                     Globals.ReciboActual.Cliente.Cliente.IdCliente,
                                     Globals.ReciboActual.Cliente.Cliente.IdSucursal);

            var idsNDs = Globals.ReciboActual.NDs.Select(x => x.ND.ObjNotaDebitoID).ToList();
            _lista = lista.Where(x=> !idsNDs.Contains(x.Id)).Select(x => new NotaDebitoVM() { ND = x}).ToList();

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
            get { return Resource.String.label_edicion_nota_debito; }
        }

        public bool OnBackPressed()
        {
            return true;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.recibo_seleccion_notas_debito, null);

            tvCuentaRegistros = view.FindViewById<TextView>(Resource.Id.tvCuentaRegistros);
            tvCuentaRegistros.Text = string.Format("{0:N0} Notas de Débito", _lista.Count);

            tvSaldoTotal = view.FindViewById<TextView>(Resource.Id.tvSaldoTotal);
            // Total balance of the listed notes without interest, which the dialog adds per note.
            tvSaldoTotal.Text = string.Format("Saldo Total: {0:N2}", _lista.Sum(x => x.ND.Saldo));

            lvNotasDebito = view.FindViewById<ListView>(Resource.Id.lvNotasDebito);
            adapter = new NotaDebitoReciboSeleccionAdapter(inflater, _lista);
            lvNotasDebito.Adapter = adapter;

            lvNotasDebito.ItemClick += LvNotasDebito_ItemClick;

            return view;
        }

        private void LvNotasDebito_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {            
            // The tapped note goes to the dialog's add constructor and is remembered for removal
            // in the callback.
            _ndActual = adapter[e.Position];

            FragmentTransaction ft = FragmentManager.BeginTransaction();

            // The callback runs only after AgregarND accepts; a rejected amount keeps the note in
            // this list.
            new ReciboEdicionNotaDebitoDialog(_ndActual,
                () => {
                     _lista.Remove(_ndActual);
                     adapter.SetLista(_lista);
                     tvCuentaRegistros.Text = string.Format("{0:N0} Notas de Débito", _lista.Count);
                     tvSaldoTotal.Text = string.Format("Saldo Total: {0:N2}", _lista.Sum(x => x.ND.Saldo));

                     FragmentTransaction ft1 = base.Activity.SupportFragmentManager.BeginTransaction();
                     // The tag must match the one passed to Show below.
                     AndroidX.Fragment.App.Fragment prev1 = base.Activity.SupportFragmentManager.FindFragmentByTag("edit_recibo_nd_dialog");
                     ft1.Remove(prev1);
                     ft1.Commit();
                })
            .Show(ft, "edit_recibo_nd_dialog");
        }
    }
}
