/*
 * Lists DocEnRecibo entries, showing type, number, amount and reference on every row, plus an
 * invoice section (invoice type, date, due date, balance) only when the type is exactly "Factura".
 * Rows are recycled without a holder, so the child views are looked up again on each bind, and row
 * ids are simply list positions.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DorraNex.BL;
using DorraNex.ViewModel;

namespace BraviRia.Adapters
{
    public class DocEnOtroRocAdapter : BaseAdapter<DocEnRecibo>
    {
        List<DocEnRecibo> _lista;

        Android.Views.LayoutInflater _inflater;

        public void SetLista(List<DocEnRecibo> lista)
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public DocEnOtroRocAdapter(Android.Views.LayoutInflater inflater, List<DocEnRecibo> lista) : base()
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count { get { return _lista.Count; } }

        public override DocEnRecibo this[int position]
        {
            get { return _lista[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // No Java object is returned for items; callers that need an entry use the typed
            // indexer instead.
            return null;
        }

        public override long GetItemId(int position)
        {
            // The position serves as the id, so ids follow order and change when the list is
            // reordered or replaced.
            var id = position;

            return id;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            View row = convertView;
            if (row == null)
            {
                row = _inflater.Inflate(Resource.Layout.item_devenotroroc, parent, false);
            }

            TextView tvTipoDoc = row.FindViewById<TextView>(Resource.Id.tvTipoDoc);
            TextView tvNoDoc = row.FindViewById<TextView>(Resource.Id.tvNoDoc);
            TextView tvMonto = row.FindViewById<TextView>(Resource.Id.tvMonto);
            TextView tvReferencia = row.FindViewById<TextView>(Resource.Id.tvReferencia);


            tvTipoDoc.Text = _lista[position].TipoDoc;
            tvNoDoc.Text = _lista[position].NumDocumento;
            tvMonto.Text = _lista[position].Monto.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            // Referencia is printed with its own ToString, without a format or culture.
            tvReferencia.Text = _lista[position].Referencia.ToString();

            LinearLayout layTipoFac = row.FindViewById<LinearLayout>(Resource.Id.layTipoFac);

            // The comparison is exact and case-sensitive, so any other spelling hides the invoice
            // section. The else branch shows it again on recycled rows that had it hidden.
            if (_lista[position].TipoDoc != "Factura")
            {
                layTipoFac.Visibility = ViewStates.Gone;
            }
            else
            {
                layTipoFac.Visibility = ViewStates.Visible;

                TextView tvTipoFac = row.FindViewById<TextView>(Resource.Id.tvTipoFac);
                TextView tvFecha = row.FindViewById<TextView>(Resource.Id.tvFecha);
                TextView tvFechaVence = row.FindViewById<TextView>(Resource.Id.tvFechaVence);
                TextView tvSaldo = row.FindViewById<TextView>(Resource.Id.tvSaldo);

                tvTipoFac.Text = _lista[position].TipoFac;
                // Both dates use two-digit years, for example 05/03/24, unlike the four-digit
                // format used for lot expiry.
                tvFecha.Text = DorraNex.Utils.DateHelper.ToDate(_lista[position].Fecha).ToString("dd/MM/yy");
                tvFechaVence.Text = DorraNex.Utils.DateHelper.ToDate(_lista[position].FechaVence).ToString("dd/MM/yy");
                tvSaldo.Text = _lista[position].Saldo.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
            }


            return row;
        }

    }
}
