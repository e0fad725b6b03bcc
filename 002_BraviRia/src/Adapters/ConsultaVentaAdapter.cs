/*
 * Shows a list of CVenta sales, one row per sale with zero-padded order number, date, client name
 * and total. The list comes from the constructor or SetLista, which redraws the list view. The
 * padding width is read from the global parameter table on every bind.
 */
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;
using DorraNex;

namespace BraviRia.Adapters {
    public class ConsultaVentaAdapter : BaseAdapter<CVenta> {
        private List<CVenta> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<CVenta> lista) {
            _lista = lista;
            // Asks the list view to call Count and GetView again against the new list.
            this.NotifyDataSetChanged();
        }

        public ConsultaVentaAdapter(LayoutInflater inflater, List<CVenta> lista) {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count => _lista.Count;

        public override CVenta this[int position] => _lista[position];

        public override Java.Lang.Object GetItem(int position) {
            // Returns null for every position; use the typed indexer to read a CVenta.
            return null;
        }

        public override long GetItemId(int position) {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            // Recycled rows are reused unchanged because every text field is rewritten below.
            var view = convertView ?? _inflater.Inflate(Resource.Layout.item_consulta_venta, parent, false);

            var tvNumero = view.FindViewById<TextView>(Resource.Id.tvPedido);
            var tvFecha = view.FindViewById<TextView>(Resource.Id.tvVentaFecha);
            var tvNombreCliente = view.FindViewById<TextView>(Resource.Id.tvCliente);
            var tvTotal = view.FindViewById<TextView>(Resource.Id.tvMonto);

            // The width comes from the CerosRellenoNumPedido parameter: with a value of 6, number
            // 42 becomes "000042"; a number already longer than the width is left as it is, since
            // PadLeft never truncates.
            tvNumero.Text = _lista[position].NumeroCentral.ToString().PadLeft(System.Convert.ToInt32(Globals.Params["CerosRellenoNumPedido"].Valor), '0'); ;
            tvFecha.Text = _lista[position].Fecha;
            tvNombreCliente.Text = _lista[position].NombreCliente;
            // Invariant N2: a total of 2500 shows as "2,500.00".
            tvTotal.Text = _lista[position].Total.ToString("N2", CultureInfo.InvariantCulture);

            return view;
        }
    }

}
