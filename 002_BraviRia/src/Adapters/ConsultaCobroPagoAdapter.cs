/*
 * Shows a list of CFormaPago payment lines, one row per entry with payment form, currency, amount
 * and national-currency amount. The caller builds it with an inflater and a list, and can later
 * swap in a new list with SetLista. Count, the indexer and GetView all read that one list field,
 * so whatever list was set last is what gets drawn.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;

namespace BraviRia.Adapters {
    public class ConsultaCobroPagoAdapter : BaseAdapter<CFormaPago> {
        private List<CFormaPago> _lista;
        private LayoutInflater _inflater;

        public void SetLista(List<CFormaPago> lista) {
            _lista = lista;
            // Assigning the field alone leaves the old rows on screen; notifying makes the list
            // view ask for Count and GetView again.
            this.NotifyDataSetChanged();
        }

        public ConsultaCobroPagoAdapter(LayoutInflater inflater, List<CFormaPago> lista) {
            _inflater = inflater;
            _lista = lista;
        }

        /// <summary>
        /// Reads the list directly, so the list passed in must not be null.
        /// </summary>
        public override int Count => _lista.Count;

        public override CFormaPago this[int position] => _lista[position];

        public override Java.Lang.Object GetItem(int position) {
            // Returns null for every position; the typed indexer above is the way to read a
            // CFormaPago.
            return null;
        }

        public override long GetItemId(int position) {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            // A recycled row is reused without clearing because all four texts below are
            // overwritten on every call.
            var view = convertView ?? _inflater.Inflate(Resource.Layout.item_consulta_cobapag, parent, false);

            var tvFormaPag = view.FindViewById<TextView>(Resource.Id.tvFormaPag);
            var tvTipoMoneda = view.FindViewById<TextView>(Resource.Id.tvMoneda);
            var tvMonto = view.FindViewById<TextView>(Resource.Id.tvMonto);
            var tvMontoTasa = view.FindViewById<TextView>(Resource.Id.tvMontoTasa);

            var item = _lista[position];
            tvFormaPag.Text = item.DescFormaPago;
            tvTipoMoneda.Text = item.DescMoneda;
            // N2 with the invariant culture gives comma grouping and two decimals whatever the
            // device locale, e.g. 1234.5 becomes "1,234.50".
            tvMonto.Text = item.Monto.ToString("N2", CultureInfo.InvariantCulture);
            tvMontoTasa.Text = item.MontoNacional.ToString("N2", CultureInfo.InvariantCulture);

            return view;
        }
    }

}
