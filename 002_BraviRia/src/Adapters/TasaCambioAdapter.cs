/*
 * Lists exchange rates, one row per TasaCambio, showing currency code, date and rate with two
 * decimals. Odd and even rows get different background colors. Rows reuse the recycled view but
 * look up their TextViews again on every bind.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MobileDataModel;
using BraviRia.Fragments;
using DorraNex.Database;
using DorraNex.ViewModel;
using System.Globalization;
using DorraNex.Utils;

namespace BraviRia.Adapters
{
    public class TasaCambioAdapter : BaseAdapter<TasaCambio>
    {
        List<TasaCambio> _lista;
        LayoutInflater _inflater;
        
		public void SetLista(List<TasaCambio> lista) 
        {
            _lista = lista;
            this.NotifyDataSetChanged();
        }

        public TasaCambioAdapter(LayoutInflater inflater, List<TasaCambio> lista)
        {
            _inflater = inflater;
            _lista = lista;
        }

        public override int Count
        {
            get { return _lista.Count; }
        }

        public override TasaCambio this[int position]
        {
            get { return _lista[position]; }
        }

        /// <summary>
        /// Returns no Java object; callers get items through the typed indexer. GetItemId is simply
        /// the position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }


 


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            // Only a missing view is inflated; a recycled view is assumed to come from this same
            // layout.
            if (view == null)
                view = _inflater.Inflate(Resource.Layout.list_moneda_item, parent, false);

            TextView tvCodMoneda = view.FindViewById<TextView>(Resource.Id.tvCodMoneda);
            TextView tvFecha = view.FindViewById<TextView>(Resource.Id.tvFecha);
            TextView tvTasa = view.FindViewById<TextView>(Resource.Id.tvTasa);

            tvCodMoneda.Text = _lista[position].CodMoneda;
            tvFecha.Text = _lista[position].Fecha.ToDate().ToString("dd/MM/yyyy");
            // Invariant two-decimal format: a rate of 36.257 shows as "36.26".
            tvTasa.Text = _lista[position].Tasa.ToString("N2", CultureInfo.InvariantCulture);

            // Odd positions get the first color and even positions white. The color is set on
            // every bind, so a recycled row takes the shading of its new position.
            view.SetBackgroundColor(position % 2 == 1 ? Color.ParseColor("#dbe2ea") : Color.ParseColor("#FFFFFF"));

            return view;
        }
    }

}
