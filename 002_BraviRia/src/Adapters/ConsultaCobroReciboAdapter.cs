/*
 * Shows a list of CCobro receipts, one row per receipt with client name, central number, date and
 * receipt total. The list comes in through the constructor or SetLista, and GetView, Count and the
 * indexer all read that same field.
 */
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;

namespace BraviRia.Adapters {
    public class ConsultaCobroReciboAdapter : BaseAdapter<CCobro> {
        private List<CCobro> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<CCobro> lista) {
            _lista = lista;
            // Without this notification the list view keeps showing rows built from the previous
            // list.
            this.NotifyDataSetChanged();
        }

        public ConsultaCobroReciboAdapter(LayoutInflater inflater, List<CCobro> lista) {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count => _lista.Count;

        public override CCobro this[int position] => _lista[position];

        public override Java.Lang.Object GetItem(int position) {
            // Returns null for every position; callers read items through the typed indexer
            // instead.
            return null;
        }

        public override long GetItemId(int position) {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            // Recycled rows are reused as they are, since each bind rewrites all four text fields.
            var view = convertView ?? _inflater.Inflate(Resource.Layout.item_consulta_cobro, parent, false);

            var tvNombreCliente = view.FindViewById<TextView>(Resource.Id.tvCliente);
            var tvNumero = view.FindViewById<TextView>(Resource.Id.tvRecibo);
            var tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha);
            var tvTotal = view.FindViewById<TextView>(Resource.Id.tvMonto);

            var item = _lista[position];
            tvNombreCliente.Text = item.NombreCliente;
            tvNumero.Text = item.NumeroCentral;
            // The date is shown exactly as the string stored on the receipt, with no parsing or
            // reformatting.
            tvFecha.Text = item.Fecha;
            // Invariant N2 formatting: a total of 980 is shown as "980.00", and 15000.256 as
            // "15,000.26".
            tvTotal.Text = item.TotalRecibo.ToString("N2", CultureInfo.InvariantCulture);

            return view;
        }
    }

}
